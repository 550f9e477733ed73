namespace Scalper2
{
    /// <summary>
    /// How the ladder scrolls by itself: Auto (it follows the price, the ladder's default), None (not at all),
    /// Up / Down (a dragged order is beyond the bottom / top visible row, so the ladder scrolls that way) or
    /// MouseHovering (the mouse is over the trading column, so the ladder holds still under it).
    /// </summary>
    internal enum AutoScrollMode
    {
        Auto,
        None,
        Up,
        Down,
        MouseHovering,
        // The control's name of Auto (the ladder centres itself on the price).
        AutoCenter = Auto
    }
}
