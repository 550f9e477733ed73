/*
 * Sets up the backtester chart panel. It trims the chart toolbar, narrows the symbol box, adds a
 * totals element to the main chart area and installs an AutoTradingPanel as the trading-tools
 * renderer. RecalculateTotal refreshes that element after the base recalculation, and
 * UpdatePadding removes the left and right padding but keeps the top and bottom.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Charting;
using Core2;
using Optimization;
using Resources;
using AppContext = Core2.AppContext;

namespace App.Panels
{
    internal class BuilderBacktesterPanel : BuilderPanels.BuilderBackTesterPanel
    {
        private BacktestTotalsElement totalsElement;
        public override string PanelHeader => Localizer.GetString("panel.TSL.AdvancedChart");

        /// <summary>
        /// Removes the order entry, alerts and templates actions, and the symbol, time frame,
        /// trade, alerts and news toolbar buttons. The casts require ToolBarConfig to be a
        /// dictionary whose ToolBar entry is an ArrayList, and otherwise they throw.
        /// </summary>
        internal BuilderBacktesterPanel(ScriptRunner tester, AppContext app, string symbol, bool isSatelite, bool hideMenuItems, bool UseInTSL)
            : base(tester, app, symbol, isSatelite, hideMenuItems, UseInTSL)
        {
            ((Dictionary<ChartActionType, object>)Chart.ToolBarConfig).Remove(ChartActionType.OrderEntry);
            ((Dictionary<ChartActionType, object>)Chart.ToolBarConfig).Remove(ChartActionType.Alerts);
            ((Dictionary<ChartActionType, object>)Chart.ToolBarConfig).Remove(ChartActionType.Templates);
            ((ArrayList)((Dictionary<ChartActionType, object>)Chart.ToolBarConfig)[ChartActionType.ToolBar]).Remove(ToolBarType.Symbol);
            ((ArrayList)((Dictionary<ChartActionType, object>)Chart.ToolBarConfig)[ChartActionType.ToolBar]).Remove(ToolBarType.TimeFrame);
            ((ArrayList)((Dictionary<ChartActionType, object>)Chart.ToolBarConfig)[ChartActionType.ToolBar]).Remove(ToolBarType.Trade);
            ((ArrayList)((Dictionary<ChartActionType, object>)Chart.ToolBarConfig)[ChartActionType.ToolBar]).Remove(ToolBarType.Alerts);
            ((ArrayList)((Dictionary<ChartActionType, object>)Chart.ToolBarConfig)[ChartActionType.ToolBar]).Remove(ToolBarType.News);
            symbolBox.Width = 120;
            totalsElement = new BacktestTotalsElement(Chart);
            // The element is added to the main area here, and its Refresh is driven from
            // RecalculateTotal.
            Chart.MainArea.Elements.Add((ChartElement)totalsElement);
        }

        protected override void InitTradingToolsRenderer(AppContext app)
        {
            // The renderer gets the chart's own TradingTools as its storage, so the strategy's
            // orders and positions land in the tools this chart draws; Initialize runs on the
            // installed renderer right after.
            Chart.TradingTools.SetRenderer((ITradingToolsRenderer)new AutoTradingPanel(app, Chart.TradingTools));
            Chart.TradingTools.GetRenderer().Initialize(app);
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            // totalsElement is assigned only in the constructor body, so a call before that finds
            // it null and skips the refresh.
            totalsElement?.Refresh();
        }

        internal override void UpdatePadding()
        {
            base.UpdatePadding();
            // The base top and bottom padding are kept and the horizontal padding is set to zero.
            SetPanelPadding(new Padding(0, PanelPadding.Top, 0, PanelPadding.Bottom));
        }

        public override string ToString()
        {
            return "TSL_BUILDERBACKTESTERPANEL";
        }
    }
}
