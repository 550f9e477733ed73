namespace BuilderPanels
{
    /// <summary>A trade of the builder's trades list is to be shown on a chart other than the builder's own (its subscribers' chart).</summary>
    public delegate void ViewOnChartHandler(Accounts.TradeRow trade);
}
