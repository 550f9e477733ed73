using System.Reflection;

namespace com.TalnoNor.Trading.cache.Tools
{
    /// <summary>
    /// Tool groups. None is declared last and has the value 7, not 0.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum DataCacheToolGroup
    {
        Trend,
        Geometry,
        Fibonacci,
        Gann,
        Patterns,
        ElliottWaves,
        Misc,
        None,
        // The chart panel's context menu groups its studies by these (after None, so the drawing
        // groups keep their numbers).
        MovingAverages,
        Oscillators,
        Volatility,
        Volume,
        Levels,
        Statistics,
        Custom,
        // The drawing tool bar's groups the list lacks: the price levels, the time lines and the measuring
        // windows (after the studies' groups, so the numbers stay).
        Price,
        Time,
        Measure
    }

    /// <summary>
    /// Tool types numbered implicitly from 0 in declaration order. Add new members only at the end
    /// so the existing numbers stay the same.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum DataCacheToolToolType
    {
        TradingTool,
        HorizontalLine,
        VerticalLine,
        Line,
        Rectangle,
        Triangle,
        Polygon,
        Circle,
        Ellipse,
        AndrewsPitchFork,
        PriceChannel,
        FibonacciRetracement,
        FibonacciExpansion,
        FibonacciArc,
        FibonacciSpiral,
        FibonacciEllipse,
        FibonacciFans,
        FibonacciPhiChannel,
        FibonacciTimeGoal,
        FibonacciTimeZone,
        GannLine,
        GannFan,
        GannGrid,
        InfoLine,
        Symbol,
        Text,
        Arrow,
        Uncpecified,
        Label,
        LineByAngle,
        RegressionChanel,
        ABCPatern,
        PPZ,
        TopBottomPattern,
        ButterflyGartley,
        CustomVolumeProfile,
        LineArrow,
        PriceLabel,
        ElliottImpulse,
        ElliottCorrection,
        ElliottTriangle,
        ElliottTripleCombo,
        ElliottDoubleCombo,
        LongPosition,
        ShortPosition,
        // the value chart beside the volume profile (the data tool the analysis menu's profile entry toggles)
        ValueChart,
        // The studies the chart panel's context menu offers under its Tools groups (moving
        // averages, oscillators, volatility, volume, trend, levels, statistics, custom).
        Sma, Ema, Wma, Hma, Vwma, Smma,
        Rsi, Macd, Stochastic, Cci, Momentum,
        Atr, BollingerBands, KeltnerChannel, DonchianChannel, StandardDeviation, Envelopes, ParabolicSar, Adx, Aroon,
        Obv, VolumeProfile, Vwap,
        Ichimoku, SuperTrend, ZigZag, LinearRegression,
        Pivots, FibonacciLevels, HighLow, OpenRange, SessionLevels,
        Correlation, Spread, Ratio, Beta,
        Script, Formula,
        // The hot keys' tools the list above lacks: a horizontal and a vertical ray (a line from the clicked
        // point to one side) and the free-hand pencil.
        HorizontalRay, VerticalRay, Pencil,
        // The drawing tool bar's tools the list lacks (spelled as the tool bar names them): the highlighter pen,
        // a channel of two free lines, the expansion fans, speed lines, the Gann square (free and fixed range)
        // and three-point angle, the equilibrium line and its trend channel, cyclic lines, a wave, and the
        // calendar and price measuring windows.
        Highlighter, DisjointedChannel, ExpansionFan, InverseExpansionFan, Speedlines,
        GaneSquare, GaneSquareFixedRange, ThreePointGaneAngle, LineOfEquilibriumTrendChannel, LineOfEquilibrium,
        Cyclic, Wave, CalendarWindow, PriceMeasureWindow
    }
}
