namespace Charting
{
    /// <summary>
    /// A chart that can stand in a panel of its own.
    /// </summary>
    public interface ChartPanel
    {

    }
}
