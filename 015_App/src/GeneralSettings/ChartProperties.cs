namespace GeneralSettings
{
    /// <summary>
    /// The chart settings of program.ini's general properties that the main window keeps
    /// (property.chartProp.*): the height of the chart's range area.
    /// </summary>
    public static class ChartProperties
    {
        public static int rangeHeight;
    }
}
