namespace ChartItems
{
    /// <summary>
    /// A command to a chart (set one of its model's items, ...).
    /// </summary>
    public class ChartCommand<T>
    {
    }
}
