using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using OrderEntry2;

namespace PortfolioViews
{
    partial class PortfolioGrowthPanel
    {
        // The date range selector on top and the growth chart below it (the constructor makes them).
        private Panel topPanel;
        private Panel chartPanel;
        private NewTradeSelector portfolioGrowthCharit;
        private PortfolioGrowthChartPanel portfolioGrowthChartInstance;

        /// <summary>The account whose growth is shown (SetAccount).</summary>
        private Account accountFiltered;
    }
}
