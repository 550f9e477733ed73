namespace com.TalnoNor.Trading.AdvancedChartNamespace
{
    /// <summary>
    /// The chart panel's names of two drawing modes the enum holds: the horizontal line and the ruler (the
    /// measuring tool).
    /// </summary>
    public static class AdvancedChartDrawingTypeNames
    {
        extension(AdvancedChartDrawingType)
        {
            public static AdvancedChartDrawingType Horizontal => AdvancedChartDrawingType.HorizontalLine;
            public static AdvancedChartDrawingType Ruler => AdvancedChartDrawingType.Measure;
        }
    }
}
