using com.TalnoNor.Trading.cash;

namespace Charting
{
    /// <summary>
    /// The value formats of a series (SeriesValueFormat.PriceType; the bar snap's switch): the
    /// prices as they are, through the scale's converter, the line-break chart's values.
    /// </summary>
    public enum SeriesPriceFormat
    {
        Main = 0,
        Secondary = 1,
        ThreeLinesBreak = 2,
    }
}
