namespace App.Portfolio
{
    using System.Drawing;
    using System.Windows.Forms;
    using App.Panels;
    using Controls2;
    using com.TalnoNor.Trading.controls.AdvancedStyle;

    partial class PortfolioReturnsPanel
    {
        // The controls the constructor creates and InitializeComponent lays out: the top strip with the
        // range selector and the return details button (its two menu items), and the content area with
        // the chart, the splitter and the statistics table's panel.
        private Panel topPanel;
        private Panel contentPanel;
        private Panel chartPanel;
        private AdvancedSplitter splitter;
        private Panel tablePanel;
        private AdvancedComboBox rangeSelector;
        private AdvancedButton returnDetailsButton;
        private ChartActionMenuItem portfolioReturnsStatistics;
        private ChartActionMenuItem assetReturnsStatistics;
        private PortfolioReturnsChartPanel portfolioReturnsChartPanel;

        /// <summary>The account whose returns the panel shows (SelectedAccount).</summary>
        private com.TalnoNor.Trading.cache.Account selectedAccount;

        /// <summary>The asset returns item's warning icon and text (theme and language dependent).</summary>
        private Image assetsWarningImage;
        private string assetsWarningText;
    }
}
