namespace Charting
{
    /// <summary>
    /// How the volume bars are coloured: like their price bar, by the change from the bar before,
    /// in one fixed colour, or against the volume's moving average (in the order of the setting's
    /// combo).
    /// </summary>
    public enum VolumeColoringMode
    {
        ByBar = 0,
        ByDifference = 1,
        Fixed = 2,
        ByMovingAverage = 3
    }
}
