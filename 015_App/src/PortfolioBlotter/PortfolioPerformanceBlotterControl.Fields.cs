namespace PortfolioBlotter
{
    /// <summary>
    /// The views of the portfolio performance blotter: the tab layout and the summary (metrics), returns and
    /// drawdowns panels in its tabs.
    /// </summary>
    partial class PortfolioPerformanceBlotter
    {
        private BlotterTabs.BlotterTabControl metricsLayout;
        private PortfolioViews.PortfolioMetricsPanel summaryPanel;
        private App.Portfolio.PortfolioReturnsPanel returnsPanel;
        private App.PortfolioDrawDowns.PortfolioDrawDownsPanel drawDownsPanel;
    }
}
