namespace OptimizerCharts
{
    /// <summary>How the optimizer panel's chart draws the results: a line, a histogram or points.</summary>
    public enum OptimizationChartType
    {
        Line,
        Histogram,
        Point
    }
}
