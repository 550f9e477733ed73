namespace Charting
{
    /// <summary>
    /// Shows or hides a long/short position drawing's profit and loss levels (its take-profit,
    /// stop-loss and entry prices) on the price scale; checked while they are shown. Shown for
    /// position drawings only.
    /// </summary>
    class DrawingShowProfitLossButton : ToolbarButtonBase, IStateful
    {
        protected override string ImageKey { get { return "show_profit_loss"; } }
        protected override string TooltipKey { get { return "show_profit_loss"; } }

        private ChartTools2.LongShortPositionTool Position => Chart?.Tool as ChartTools2.LongShortPositionTool;

        public override bool IsVisible { get { return Position != null; } }

        public bool State { get { return Position != null && Position.ShowPricesOnPriceScale; } }

        public override void ProcessAction()
        {
            if (Position == null)
                return;
            Position.showPricesOnPriceScale = !Position.ShowPricesOnPriceScale;
            renderer.m_advancedChart.Invalidate();
        }
    }
}
