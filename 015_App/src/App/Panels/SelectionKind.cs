namespace App.Panels
{
    /// <summary>What the rows of a panel are: watchlist instruments, positions or orders.</summary>
    public enum SelectionKind
    {
        Watchlist,
        Position,
        Order
    }
}
