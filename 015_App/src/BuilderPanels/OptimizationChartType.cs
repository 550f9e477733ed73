namespace BuilderPanels
{
    /// <summary>How the optimizer panel draws the results chart: a line, a histogram or points.</summary>
    internal enum OptimizationChartType
    {
        Line,
        Histogram,
        Point
    }
}
