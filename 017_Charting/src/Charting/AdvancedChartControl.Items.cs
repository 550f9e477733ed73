using System.Collections.Generic;

namespace Charting
{
    /// <summary>
    /// The chart under the names the chart panel's script reload uses: its items (the indicator renderers), its
    /// windows' manager as its container, its render state (invalidating it redraws the chart) and its release.
    /// </summary>
    public partial class AdvancedChartControl
    {
        public ChartRenderState RenderState => new ChartRenderState(this);
    }

    /// <summary>Whether the chart must draw again: setting Invalidated (NeedsRedraw) asks for a redraw.</summary>
    public sealed class ChartRenderState
    {
        private readonly AdvancedChartControl chart;

        public ChartRenderState(AdvancedChartControl chart)
        {
            this.chart = chart;
        }

        public bool Invalidated
        {
            get { return chart.RenderTimer != null && chart.RenderTimer.Invalidated; }
            set
            {
                if (value)
                    chart.RequestRedraw();
            }
        }
    }
}
