namespace Charting
{
    /// <summary>
    /// A drawing model that draws from data it computes itself (regression channel, patterns).
    /// </summary>
    public interface IChartTool
    {

    }
}
