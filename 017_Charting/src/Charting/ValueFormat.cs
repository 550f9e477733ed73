namespace Charting
{
    /// <summary>
    /// Why the chart loads history: a regular update or a deeper load.
    /// </summary>
    public enum ValueFormat
    {
        GenericUpdate = 0,
        DeepHistory = 1,
    }
}
