namespace PortfolioViews
{
    /// <summary>
    /// A metric card of the portfolio metrics panel made from one computed metric (App.Portfolio.MetricsCalculator's
    /// PortfolioMetricValue): the card shows the metric's formatted value, and its close button removes that metric
    /// from the panel's list.
    /// </summary>
    public class PortfolioCard : MetricCardModel
    {
        public PortfolioCard(global::App.Portfolio.PortfolioMetricValue metricValue)
        {
            if (metricValue != null)
            {
                PortfolioMetrics = metricValue.Metrics;
                Value = metricValue.FormattedValue;
            }
        }
    }
}
