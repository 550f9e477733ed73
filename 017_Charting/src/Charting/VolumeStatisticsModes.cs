using com.TalnoNor.Trading.cash;

namespace Charting
{
    /// <summary>
    /// A price level's figure for a volume mode (the one the volume profile draws), under the name
    /// the period profile's breakdown reads it by.
    /// </summary>
    public static class VolumeStatisticsModes
    {
        extension(BarStatisticsData level)
        {
            public double GetVolume(GAIB instrument, VolumeMode volumeMode, double customAmount)
            {
                return VolumeProfileRenderer.GetVolumeValue(level, instrument, volumeMode, customAmount);
            }
        }
    }
}
