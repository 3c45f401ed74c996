/*
 * Player stealth levels: Visible, Hidden or Chased, in that order.
 */
namespace Jam2026.Core.Player
{
    public enum StealthState
    {
        Visible,
        Hidden,
        Chased
    }
}
