using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.AutoTrading
{
    using Resources = global::Localization.Localizer;

    /// <summary>
    /// The trading system list's layout: the strategies on the left under the add button, the selected strategy's
    /// performance (its chart and its statistics) on the right, and its positions, trades, orders, order book and log
    /// in the tabs below. Each area is a container the panel fills with its table or sub-panel. The docking layout
    /// the panel saves with the workspace (DockSettings) is kept as given and handed back when the panel is saved.
    /// </summary>
    public class AutoTradingLayout : UserControl
    {
        private readonly SplitContainer mainSplit;
        private readonly SplitContainer rightSplit;

        public AutoTradingLayout()
        {
            mainSplit = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Vertical, SplitterDistance = 218, FixedPanel = FixedPanel.Panel1 };
            rightSplit = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, FixedPanel = FixedPanel.Panel2 };

            AddStrategyButton = new AdvancedButton { Dock = DockStyle.Top, Height = 24, Style = AdvancedButtonStyle.Standard };
            StrategiesContainer = new Panel { Dock = DockStyle.Fill };
            mainSplit.Panel1.Controls.Add(StrategiesContainer);
            mainSplit.Panel1.Controls.Add(AddStrategyButton);

            PerformanceContainer = new Panel { Dock = DockStyle.Fill };
            StatisticsContainer = new Panel { Dock = DockStyle.Fill };
            PerformanceTabs = new AdvancedTabStrip { Dock = DockStyle.Top, Height = 25 };
            PerformanceTabs.TabItems.Add(new AdvancedTabItem(string.Empty) { AllowClose = false, AttachedControl = PerformanceContainer });
            PerformanceTabs.TabItems.Add(new AdvancedTabItem(string.Empty) { AllowClose = false, AttachedControl = StatisticsContainer });
            rightSplit.Panel1.Controls.Add(PerformanceContainer);
            rightSplit.Panel1.Controls.Add(StatisticsContainer);
            rightSplit.Panel1.Controls.Add(PerformanceTabs);

            PositionsContainer = new Panel { Dock = DockStyle.Fill };
            TradeHistoryContainer = new Panel { Dock = DockStyle.Fill };
            OrdersContainer = new Panel { Dock = DockStyle.Fill };
            OrderBookContainer = new Panel { Dock = DockStyle.Fill };
            LogContainer = new Panel { Dock = DockStyle.Fill };
            BottomTabs = new AdvancedTabStrip { Dock = DockStyle.Top, Height = 25 };
            // The tab order is the one UpdateTabTitles names: positions, trades, orders, order book, log.
            foreach (Panel container in new[] { PositionsContainer, TradeHistoryContainer, OrdersContainer, OrderBookContainer, LogContainer })
            {
                BottomTabs.TabItems.Add(new AdvancedTabItem(string.Empty) { AllowClose = false, AttachedControl = container });
                rightSplit.Panel2.Controls.Add(container);
            }
            rightSplit.Panel2.Controls.Add(BottomTabs);

            mainSplit.Panel2.Controls.Add(rightSplit);
            Controls.Add(mainSplit);

            PerformanceTabs.SelectedTabIndex = 0;
            BottomTabs.SelectedTabIndex = 0;
            Localize();
        }

        public AdvancedButton AddStrategyButton { get; private set; }

        public AdvancedTabStrip PerformanceTabs { get; private set; }

        public AdvancedTabStrip BottomTabs { get; private set; }

        public Panel StrategiesContainer { get; private set; }

        public Panel PerformanceContainer { get; private set; }

        public Panel StatisticsContainer { get; private set; }

        public Panel PositionsContainer { get; private set; }

        public Panel TradeHistoryContainer { get; private set; }

        public Panel OrdersContainer { get; private set; }

        public Panel OrderBookContainer { get; private set; }

        public Panel LogContainer { get; private set; }

        /// <summary>The saved docking layout (the panel's dockSettings property).</summary>
        public XmlNode DockSettings { get; set; }

        public void Localize()
        {
            AddStrategyButton.Text = global::Charting.Localization2.Translate("screen.StrategyParams.AddStrategy");
            PerformanceTabs.TabItems[0].Text = global::Charting.Localization2.Translate("panels.AutoTradingPanel.Performance");
            PerformanceTabs.TabItems[1].Text = global::Charting.Localization2.Translate("panels.AutoTradingPanel.Statistics");
        }

        public void ThemeChanged()
        {
            PerformanceTabs.Invalidate();
            BottomTabs.Invalidate();
        }

        /// <summary>Lays the splitters out once the layout has its size: the bottom tabs take a third of the height.</summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (rightSplit.Height > 90 && rightSplit.SplitterDistance > rightSplit.Height - 45)
                rightSplit.SplitterDistance = rightSplit.Height * 2 / 3;
        }

        /// <summary>
        /// Lets go of the saved docking layout when the panel is destroyed; the sub-panels stay in their containers, so
        /// they are disposed with the panel.
        /// </summary>
        public void Cleanup()
        {
            DockSettings = null;
        }
    }
}
