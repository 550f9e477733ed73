using Charting;

namespace TradingIdeas2
{
    /// <summary>
    /// What the idea card's chart switches off on its chart control under the card's names: the
    /// session breaks are the chart's day separators (the vertical lines between trading days).
    /// </summary>
    internal static class IdeaChartNames
    {
        extension(AdvancedChartControl chart)
        {
            internal SessionBreaks SessionBreaksWindow => new SessionBreaks(chart);
        }

        /// <summary>The day separators of a chart, shown or hidden.</summary>
        internal sealed class SessionBreaks
        {
            private readonly AdvancedChartControl chart;

            public SessionBreaks(AdvancedChartControl chart)
            {
                this.chart = chart;
            }

            public bool Visible
            {
                get { return chart.TimeScaleSettings != null && chart.TimeScaleSettings.DaySeparatorsVisible; }
                set
                {
                    if (chart.TimeScaleSettings == null)
                        return;
                    chart.TimeScaleSettings.DaySeparatorsVisible = value;
                    chart.RequestRedraw();
                }
            }
        }
    }
}
