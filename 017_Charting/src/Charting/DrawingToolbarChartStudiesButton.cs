namespace Charting
{
    /// <summary>
    /// Adds a study to the chart: the chart's Indicators action with the script lookup, which
    /// lets the user pick an indicator and attaches it (ChartActionProcessor, Indicators).
    /// </summary>
    class DrawingToolbarChartStudiesButton : ToolbarButtonBase
    {
        protected override string ImageKey { get { return "chart_studies"; } }
        protected override string TooltipKey { get { return "chart_studies"; } }

        public override void ProcessAction()
        {
            ChartAction action = ChartAction.Create(Charting.ChartActionType.Indicators, ScreenType.GetScriptLookup, true);
            renderer.m_advancedChart.ActionProcessor.ProcessAdvancedChartAction(action, false);
        }
    }
}
