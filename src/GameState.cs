/*
 * Game phases; Player switches to Finished when it touches the finish area.
 */
namespace QuateRo
{
    public enum GameState
    {
        MainMenu,
        Playing,
        Pause,
        Finished
    }
}
