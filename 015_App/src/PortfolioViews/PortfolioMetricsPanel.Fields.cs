using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.cache.PortfolioManagement;
using Controls2;

namespace PortfolioViews
{
    partial class PortfolioMetricsPanel
    {
        // The metric cards, the splitter above the growth chart, the metrics shown by default and the
        // embedded growth panel (the constructor makes them).
        private App.ModelCards.CardsListControl<MetricCardControl, MetricCardModel> cardsList;
        private AdvancedSplitter horizontalSplitter;
        private List<PortfolioMetrics> defaultMetrics;
        private PortfolioGrowthPanel portfolioGrowthPercentPaneIInstance;

        /// <summary>The account whose metrics are shown (ApplyAccount).</summary>
        private Account accountFiltered;
    }
}
