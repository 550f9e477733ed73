namespace Trading.Orders
{
    /// <summary>
    /// A chart line a VWAP calculator (VwapIndicator) works for: it hands the calculator its
    /// settings and takes each status change and new point.
    /// </summary>
    public interface ChartRenderer
    {
        MarketData.VwapSettings GetVWAPSettings();

        void UpdateVWAP(MarketData.OperationResult update);
    }
}
