namespace AccountLookup
{
    /// <summary>
    /// How far the symbol lookup's tree is opened: all collapsed, the exchanges opened, or the
    /// exchanges and their instrument types opened.
    /// </summary>
    public enum ExpandMode
    {
        Collapsed,
        Exchanges,
        Types
    }
}
