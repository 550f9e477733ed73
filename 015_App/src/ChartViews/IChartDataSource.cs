namespace ChartViews
{
    /// <summary>
    /// The size of a chart view's data: Count, the points along the x axis (the axis series'
    /// values, which the control divides the view's width by); Length, the number of series (the
    /// slices of the instruments' count chart).
    /// </summary>
    public interface IChartDataSource
    {
        int Count { get; }

        int Length { get; }
    }
}
