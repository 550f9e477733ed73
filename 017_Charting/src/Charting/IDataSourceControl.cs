namespace Charting
{
    /// <summary>
    /// A control that shows where the chart's data come from.
    /// </summary>
    public interface IDataSourceControl
    {

    }
}
