using ChartIndicator = Indicators.IndicatorBase;

namespace Charting
{
    /// <summary>
    /// A vector indicator drawn on the chart (the chart's AddIndicator makes one for each).
    /// </summary>
    public partial class ColoredIndicator
    {
        /// <summary>
        /// The indicator keeps no colours, so its lines start with the default colours, as after
        /// ReplaceIndicator.
        /// </summary>
        public ColoredIndicator(ChartIndicator indicator, AdvancedChartControl chart)
            : base(chart, indicator.SeparateWindow)
        {
            cob = indicator;
            int lines = indicator.Data != null ? indicator.Data.Length : 0;
            coc = new int[lines];
            for (int lineIndex = 0; lineIndex < coc.Length; lineIndex++)
                coc[lineIndex] = lineIndex < cof.Length ? cof[lineIndex] : cof[0];
        }
    }
}
