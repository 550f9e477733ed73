using System.Collections;

namespace Charting
{
    /// <summary>
    /// Places the order a long/short position drawing describes: the same as the drawing's own
    /// place-order button - the order parameters from the chart's account and instrument, shown
    /// in the order entry screen. Shown for position drawings when trading is allowed.
    /// </summary>
    class DrawingToolbarTradeButton : ToolbarButtonBase
    {
        protected override string ImageKey { get { return "trade"; } }
        protected override string TooltipKey { get { return "trade"; } }

        private ChartTools2.LongShortPositionTool Position => Chart?.Tool as ChartTools2.LongShortPositionTool;

        public override bool IsVisible
        {
            get
            {
                AdvancedChartControl chart = renderer?.m_advancedChart;
                return Position != null && Position.PositionRenderer != null && chart != null
                    && UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING", null)
                    && Position.PositionRenderer.CanPlaceOrder(chart.CurrentAccount, chart.CurrentInstrument);
            }
        }

        public override void ProcessAction()
        {
            AdvancedChartControl chart = renderer?.m_advancedChart;
            if (Position?.PositionRenderer == null || chart == null)
                return;
            bool isLong = Position.ToolType == com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.LongPosition;
            object orderParameters = Position.PositionRenderer.CreateOrderParameters(chart.CurrentAccount, chart.CurrentInstrument, isLong);
            chart.Host.ShowScreen(ScreenType.OrderEntry, new Hashtable { { "orderParameters", orderParameters } });
        }
    }
}
