namespace Charting
{
    /// <summary>
    /// How the cells of a cluster chart are filled: not at all, by the volume of the selected
    /// mode, by the number of trades, or by the sign of the delta.
    /// </summary>
    public enum ClusterColorScheme
    {
        NoSchema = 0,
        BySelectedVolume = 1,
        ByTradesVolume = 2,
        ByDelta = 3,
    }
}
