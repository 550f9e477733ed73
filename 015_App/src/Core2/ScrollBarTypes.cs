namespace Core2
{
    /// <summary>
    /// Declared as the option chain's table names it (OptionChainTable's designer sets its scroll bar's
    /// orientation to ScrollBarTypes.Orientation.Vertical): the holder of the scroll bars' orientation. Only Vertical
    /// is named by a caller; Horizontal is its other side.
    /// </summary>
    public static class ScrollBarTypes
    {
        public enum Orientation
        {
            Vertical = 0,
            Horizontal = 1
        }
    }
}
