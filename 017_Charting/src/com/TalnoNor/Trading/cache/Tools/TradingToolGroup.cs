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
        None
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
        ValueChart
    }
}
