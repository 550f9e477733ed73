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
        Custom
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
        Script, Formula
    }
}
