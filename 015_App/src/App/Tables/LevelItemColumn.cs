namespace App.Tables
{
    /// <summary>
    /// The columns of the level-2 depth grid (one bid or ask table of the market depth panel).
    /// The grid's cell text names them by letter (Qty, Mp ...), the market depth panel by what they
    /// show (Size, Source ...): Size is the Qty column (the level's size text) and Source the Mp column
    /// (the market participant id that quoted the level), so those pairs share one value.
    /// </summary>
    public enum LevelItemColumn
    {
        Qty,
        Price,
        Mp,
        V,
        N,
        E,
        U,
        AVG,
        B,
        A,
        D,
        P,
        Extra,
        Value,
        TotalValue,
        Size = Qty,
        Source = Mp
    }
}
