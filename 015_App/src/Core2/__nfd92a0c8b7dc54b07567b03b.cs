namespace Core2
{
    /// <summary>
    /// Hashed, declared as the option chain's table names it (OptionChainTable's designer sets its scroll bar's
    /// orientation to __nbf1d9d4b8f05fb0c5b39ebb0.Vertical): the holder of the scroll bars' orientation. Only Vertical
    /// is named by a caller; Horizontal is its other side.
    /// </summary>
    public static class __nfd92a0c8b7dc54b07567b03b
    {
        public enum __nbf1d9d4b8f05fb0c5b39ebb0
        {
            Vertical = 0,
            Horizontal = 1
        }
    }
}
