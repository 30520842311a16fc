using SFML.Graphics;

namespace QuateRo
{
    /// <summary>
    /// The window that debug drawing would go to.
    /// </summary>
    static class DebugDraw
    {
        public static RenderWindow ActiveWindow { get; set; }
    }
}
