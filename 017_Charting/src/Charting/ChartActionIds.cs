namespace Charting
{
    /// <summary>The price lines of the price-lines menu (ChartProperty.PriceLines details).</summary>
    public enum ActionId
    {
        ShowHighLow = 0,
        ShowPrevCloseLine = 1,
        ShowSettlementPrice = 2,
        ShowPrevSettlementPrice = 3,
        // The visibility state of an element's own action (the time-to-next-bar countdown's).
        Visibility = 4,
    }
}
