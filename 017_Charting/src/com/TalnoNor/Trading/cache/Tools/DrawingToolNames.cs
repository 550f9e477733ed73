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
            // The hot keys' "stationary" tools are the same drawings (the tool stays chosen for the next one; that
            // mode is the tool bar's, not the tool's), the move key takes no drawing tool (the pointer moves the
            // objects), and the two rays and the pencil are tools of their own (appended to the enum).
            public static DataCacheToolToolType MOVE => DataCacheToolToolType.Uncpecified;
            public static DataCacheToolToolType STATIONARY_LINE => DataCacheToolToolType.Line;
            public static DataCacheToolToolType STATIONARY_RECTANGLE => DataCacheToolToolType.Rectangle;
            public static DataCacheToolToolType STATIONARY_VERTICAL => DataCacheToolToolType.VerticalLine;
            public static DataCacheToolToolType STATIONARY_LABEL => DataCacheToolToolType.Label;
            public static DataCacheToolToolType STATIONARY_PITCHFORK => DataCacheToolToolType.AndrewsPitchFork;
            public static DataCacheToolToolType STATIONARY_ELLIPSE => DataCacheToolToolType.Ellipse;
            public static DataCacheToolToolType STATIONARY_CIRCLE => DataCacheToolToolType.Circle;
            public static DataCacheToolToolType STATIONARY_PENCIL => DataCacheToolToolType.Pencil;
            public static DataCacheToolToolType HORIZONTAL_RAY => DataCacheToolToolType.HorizontalRay;
            public static DataCacheToolToolType VERTICAL_RAY => DataCacheToolToolType.VerticalRay;
            // The drawing tool bar's names of tools the list holds: the callout is the label (text with a pointer),
            // the parallelogram a four-point polygon, the expansion retracement the Fibonacci expansion, and the
            // Fibonacci-Gann fan and grid the Gann fan and grid.
            public static DataCacheToolToolType Callout => DataCacheToolToolType.Label;
            public static DataCacheToolToolType Parallelogram => DataCacheToolToolType.Polygon;
            public static DataCacheToolToolType ExpansionRetracement => DataCacheToolToolType.FibonacciExpansion;
            public static DataCacheToolToolType FiboGaneFan => DataCacheToolToolType.GannFan;
            public static DataCacheToolToolType FiboGaneGrid => DataCacheToolToolType.GannGrid;
        }

        extension(DataCacheToolGroup)
        {
            public static DataCacheToolGroup DrawShape => DataCacheToolGroup.Geometry;
            public static DataCacheToolGroup DrawRetracement => DataCacheToolGroup.Fibonacci;
            public static DataCacheToolGroup DrawGann => DataCacheToolGroup.Gann;
            public static DataCacheToolGroup DrawElliottWaves => DataCacheToolGroup.ElliottWaves;
            // The pen group (pencil, highlighter, line, text, callout, arrow) is the trend group of lines and notes.
            public static DataCacheToolGroup CreateChartPen => DataCacheToolGroup.Trend;
            public static DataCacheToolGroup DrawPrice => DataCacheToolGroup.Price;
            public static DataCacheToolGroup DrawTime => DataCacheToolGroup.Time;
            public static DataCacheToolGroup GMeasureWindow => DataCacheToolGroup.Measure;
        }
    }
}
