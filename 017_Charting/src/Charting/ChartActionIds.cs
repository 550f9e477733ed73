namespace Charting
{
    /// <summary>The price lines of the price-lines menu (ChartProperty.PriceLines details).</summary>
    public enum ActionId
    {
        ShowHighLow = 0,
        ShowPrevCloseLine = 1,
        ShowSettlementPrice = 2,
        ShowPrevSettlementPrice = 3,
    }
}
