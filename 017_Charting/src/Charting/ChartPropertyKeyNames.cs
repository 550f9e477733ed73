namespace Charting
{
    /// <summary>
    /// The chart property the statistics charts' chart type commands set, under their names (ChartType, the series'
    /// Settings): the drawing type.
    /// </summary>
    public static class ChartPropertyKeyNames
    {
        extension(ChartPropertyKey)
        {
            public static ChartPropertyKey ChartType => ChartPropertyKey.DrawingType;

            public static ChartPropertyKey Settings => ChartPropertyKey.DrawingType;
        }
    }
}
