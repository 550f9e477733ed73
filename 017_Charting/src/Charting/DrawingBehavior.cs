namespace Charting
{
    /// <summary>
    /// Whether the chart's drawings follow the same drawings on the other charts of the instrument.
    /// </summary>
    public enum DrawingBehavior
    {
        Synchronized = 0,
        Expert = 1,
        Linked = 2,
        iac = 3,
        iad = 4,
    }
}
