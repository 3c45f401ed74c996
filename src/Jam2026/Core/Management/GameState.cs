/*
 * Game-wide modes with explicit values, from Roaming at 0 to Dead at 4.
 */
namespace Jam2026.Core.Management
{
    public enum GameState
    {
        Roaming = 0,
        MaskView = 1,
        Hiding = 2,
        Paused = 3,
        Dead = 4
    }
}
