/*
 * Four player animations whose order matches the spritesheet rows and frame counts in Player.
 */
namespace QuateRo
{
    public enum AnimationType
    {
        IdleRight,
        IdleLeft,
        RunRight,
        RunLeft
    }
}
