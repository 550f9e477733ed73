namespace ChartStyles
{
    public interface IAdvancedChartBase
    {
    }
}
