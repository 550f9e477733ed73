namespace Scalper2
{
    /// <summary>
    /// How the ladder scrolls by itself: Auto (it follows the price, the ladder's default), None (not at all, while a
    /// dragged order is within the visible rows) or Up / Down (a dragged order is beyond the bottom / top visible row,
    /// so the ladder scrolls that way).
    /// </summary>
    internal enum AutoScrollMode
    {
        Auto,
        None,
        Up,
        Down,
        // The trading columns' name of Auto: the mouse moves over them with no order dragged, or a drag has ended.
        MouseHovering = Auto,
        // The control's name of Auto (the ladder centres itself on the price).
        AutoCenter = Auto
    }
}
