namespace ChartStyles
{
    public interface IChartWindowManager
    {
    }
}
