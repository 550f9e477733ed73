namespace Charting
{
    /// <summary>
    /// The levels of a Fibonacci drawing: opens the drawing's settings, where its levels are set,
    /// through the chart action pipeline as the settings button does. Shown for Fibonacci
    /// drawings only.
    /// </summary>
    class DrawingToolbarFibonacciButton : ToolbarButtonBase
    {
        protected override string ImageKey { get { return "fibonacci"; } }
        protected override string TooltipKey { get { return "fibonacci"; } }

        public override bool IsVisible { get { return Chart != null && Chart.Tool is ChartTools2.FibonacciToolBase; } }

        public override void ProcessAction()
        {
            ChartAction action = ChartAction.Create(Charting.ChartActionType.SETTINGS, Chart, true);
            renderer.m_advancedChart.ActionProcessor.ProcessAdvancedChartAction(action, false);
        }
    }
}
