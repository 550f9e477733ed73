namespace Charting
{
    /// <summary>
    /// The colour settings of the main price renderer whose visibility depends on the chart
    /// style (AdvancedChartRenderer.GetVisibleDataStyles).
    /// </summary>
    public enum ChartPropertyKind
    {
        chart_barsColor,
        chart_wickColor,
        chart_bodyColor,
        chart_dojiColor,
        chart_solidPriceColor,
        chart_lastPriceLineColor,
        chart_BidLineColor,
        chart_AskLineColor,
        chart_forestLatestPeriodLineColor,
        chart_histogramLineColor,
    }
}
