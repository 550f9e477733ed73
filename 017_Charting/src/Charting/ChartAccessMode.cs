namespace Charting
{
    /// <summary>How far the user may work on a chart: ReadOnly while a back test streams its bars onto it.</summary>
    public enum ChartAccessMode
    {
        ReadOnly = 1
    }
}
