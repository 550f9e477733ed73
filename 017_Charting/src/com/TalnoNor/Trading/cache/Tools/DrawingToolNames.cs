namespace com.TalnoNor.Trading.cache.Tools
{
    /// <summary>
    /// The chart panel's names of the drawing tools and their groups (the hot keys and the
    /// drawing tool bar), for the tools the chart has. Static names only: the enums' own members
    /// give the names saved and localized (ToString), so no alias values are added to them.
    /// </summary>
    public static class DrawingToolNames
    {
        extension(DataCacheToolToolType)
        {
            public static DataCacheToolToolType TREND => DataCacheToolToolType.Line;
            public static DataCacheToolToolType HORIZONTAL => DataCacheToolToolType.HorizontalLine;
            public static DataCacheToolToolType VERTICAL => DataCacheToolToolType.VerticalLine;
            public static DataCacheToolToolType RECTANGLE => DataCacheToolToolType.Rectangle;
            public static DataCacheToolToolType LABEL => DataCacheToolToolType.Label;
            public static DataCacheToolToolType PITCHFORK => DataCacheToolToolType.AndrewsPitchFork;
            public static DataCacheToolToolType PARALLEL_CHANEL => DataCacheToolToolType.PriceChannel;
            public static DataCacheToolToolType FIBONACCI => DataCacheToolToolType.FibonacciRetracement;
            public static DataCacheToolToolType FIBONACCI_FAN => DataCacheToolToolType.FibonacciFans;
            public static DataCacheToolToolType FIBONACCI_ARC => DataCacheToolToolType.FibonacciArc;
            public static DataCacheToolToolType FiboRetracement => DataCacheToolToolType.FibonacciRetracement;
            public static DataCacheToolToolType FiboArcs => DataCacheToolToolType.FibonacciArc;
            public static DataCacheToolToolType FiboTimeZones => DataCacheToolToolType.FibonacciTimeZone;
            public static DataCacheToolToolType ElliottImpulseWave => DataCacheToolToolType.ElliottImpulse;
            public static DataCacheToolToolType ElliottCorrectionWave => DataCacheToolToolType.ElliottCorrection;
            public static DataCacheToolToolType ElliottTriangleWave => DataCacheToolToolType.ElliottTriangle;
            public static DataCacheToolToolType ElliottTripleCombonationWave => DataCacheToolToolType.ElliottTripleCombo;
            public static DataCacheToolToolType ElliottDoubleCombinationWave => DataCacheToolToolType.ElliottDoubleCombo;
        }

        extension(DataCacheToolGroup)
        {
            public static DataCacheToolGroup DrawShape => DataCacheToolGroup.Geometry;
            public static DataCacheToolGroup DrawRetracement => DataCacheToolGroup.Fibonacci;
            public static DataCacheToolGroup DrawGann => DataCacheToolGroup.Gann;
            public static DataCacheToolGroup DrawElliottWaves => DataCacheToolGroup.ElliottWaves;
        }
    }
}
