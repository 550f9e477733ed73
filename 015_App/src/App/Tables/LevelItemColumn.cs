namespace App.Tables
{
    /// <summary>
    /// The columns of the level-2 depth grid (one bid or ask table of the market depth panel).
    /// The grid's cell text names them by letter (Qty, Mp ...); the names the market depth panel
    /// gives two of them (Size, Source) stand in DepthGridNames.
    /// </summary>
    public enum LevelItemColumn
    {
        // The headers are the depth table's keys (MarketDepth's Level2QuoteItem columns); the market
        // participant, price and size are shown by default.
        [ColumnDescriptor("panel.Level2.Size", 105, true)]
        Qty,
        [ColumnDescriptor("panel.Level2.Price", 55, true)]
        Price,
        [ColumnDescriptor("panel.Level2.MPID", 70, true)]
        Mp,
        [ColumnDescriptor("panel.Level2.TotalVol", 70, false)]
        V,
        [ColumnDescriptor("panel.Level2.NumberOfOrders", 70, false)]
        N,
        [ColumnDescriptor("panel.Level2.Source", 70, false)]
        E,
        [ColumnDescriptor("panel.Level2.Time", 70, false)]
        U,
        [ColumnDescriptor("panel.Level2.AvgPrice", 70, false)]
        AVG,
        [ColumnDescriptor("panel.Level2.DayTradeVolume", 70, false)]
        B,
        [ColumnDescriptor("panel.Level2.Age", 70, false, true)]
        A,
        [ColumnDescriptor("panel.Level2.Number", 70, false)]
        D,
        [ColumnDescriptor("panel.Level2.P", 70, false, true)]
        P,
        [ColumnDescriptor("panel.Level2.Extra", 70, false, true)]
        Extra,
        [ColumnDescriptor("panel.level2.value", 70, false)]
        Value,
        [ColumnDescriptor("panel.level2.Total value", 70, false)]
        TotalValue
    }
}
