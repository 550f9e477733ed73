namespace Charting
{
    /// <summary>
    /// Shows or hides the chart's cross-hair while a drawing is edited; checked while it is shown.
    /// </summary>
    class DrawingToolbarCrosshairButton : ToolbarButtonBase, IStateful
    {
        protected override string ImageKey { get { return "crosshair"; } }
        protected override string TooltipKey { get { return "crosshair"; } }

        public bool State
        {
            get
            {
                CrossHairRenderer crosshair = renderer?.m_advancedChart?.GridRenderer;
                return crosshair != null && crosshair.Visible;
            }
        }

        public override void ProcessAction()
        {
            CrossHairRenderer crosshair = renderer?.m_advancedChart?.GridRenderer;
            if (crosshair == null)
                return;
            crosshair.Visible = !crosshair.Visible;
            renderer.m_advancedChart.Invalidate();
        }
    }
}
