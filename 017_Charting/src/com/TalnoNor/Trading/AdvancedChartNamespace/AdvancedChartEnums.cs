using System.ComponentModel;
using System.Reflection;

namespace com.TalnoNor.Trading.AdvancedChartNamespace
{
    /// <summary>
    /// Chart drawing types. Each Description holds a resource key rather than display text.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AdvancedChartDrawingType
    {
        [Description("chart.tool.line")] Line = 0,
        [Description("chart.tool.bar")] Bar = 1,
        [Description("chart.tool.candle")] Candle = 2,
        [Description("chart.tool.dot")] Dot = 3,
        [Description("chart.tool.dotline")] DotLine = 4,
        [Description("chart.tool.forest")] Forest = 5,
        [Description("chart.tool.solid")] Solid = 6,
        // A line-like type the bar snap leaves out with the dots and lines (no chart of this
        // program draws it).
        Spiral = 7,

        /// <summary>
        /// The numbering skips 7 and 8, so the explicit values must be kept as they are.
        /// </summary>
        [Description("chart.tool.tictac")] TicTac = 9,
        [Description("chart.tool.kagi")] Kagi = 10,
        [Description("chart.tool.linesbreak")] LinesBreak = 11,
        [Description("chart.tool.renko")] Renko = 12,
        [Description("chart.tool.cluster")] Cluster = 13,
        [Description("chart.tool.profile")] Profile = 14,

        // The chart panel's context menu offers its drawing modes under this type (after the
        // chart types, so their numbers stay): the pointer, the cross-hair and the drawings.
        Pointer = 15,
        Crosshair = 16,
        HorizontalLine = 17,
        VerticalLine = 18,
        Rectangle = 19,
        Ellipse = 20,
        Fibonacci = 21,
        Text = 22,
        Channel = 23,
        Measure = 24,
        Arrow = 25,
        Eraser = 26,

        // The overlay's high-low bars: the bar's range line only, without the open and close
        // ticks (after the drawing modes, so their numbers stay).
        [Description("chart.tool.hilow")] HiLow = 27,

        // The chart panel's drawing layers its drawings list shows (after the overlay style, so the numbers stay):
        // the horizontal lines at the close, high and low price, the best bid/offer lines, the trend line and
        // the ray.
        HorizontalClosePrice = 28,
        HorizontalHighPrice = 29,
        HorizontalLowPrice = 30,
        BestBidOffer = 31,
        TrendLine = 32,
        Ray = 33
    }

    /// <summary>
    /// Members are numbered from 0 in declaration order, so reordering them changes their values.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AdvancedChartEditBarsEnum
    {
        EditBar,
        RemoveBar,
        ResetAllChanges,
        FinishEditing
    }

    /// <summary>
    /// Seasonality errors. None is 0 and is the default value.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum SesonalityErrorEnum
    {
        None,
        HistoryLess,
        WrongPeriod,
        DayHistoryNotAvailable,
        WrongAgregation
    }
}
