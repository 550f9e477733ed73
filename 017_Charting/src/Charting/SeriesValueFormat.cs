using com.TalnoNor.Trading.cash;

namespace Charting
{
    /// <summary>
    /// How a series' values reach the screen, as the bar snap needs it: the prices as they are
    /// (Main), through the price scale's converter (Secondary: a logarithmic or relative scale),
    /// or as the line-break chart's values (ThreeLinesBreak, converted by the scale the same way).
    /// The components convert a bar's price into the value the window maps.
    /// </summary>
    public class SeriesValueFormat
    {
        private readonly ChartSeries2 series;

        public SeriesValueFormat(ChartSeries2 series)
        {
            this.series = series;
        }

        private ValueConverter ScaleConverter => series?.Settings?.ActiveConverter ?? new ValueConverter();

        public SeriesPriceFormat PriceType
        {
            get
            {
                if (series?.CashItem?.ChartDataType == ChartDataType.ThreeLinesBreak)
                    return SeriesPriceFormat.ThreeLinesBreak;
                return series?.Settings?.ActiveConverter != null ? SeriesPriceFormat.Secondary : SeriesPriceFormat.Main;
            }
        }

        public ValueConverter SecondaryPriceComponent => ScaleConverter;
    }
}
