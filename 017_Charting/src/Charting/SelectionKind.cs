namespace Charting
{
    /// <summary>
    /// The kind of data a chart shows: standard bars, clusters, profiles, range or volume bars.
    /// </summary>
    public enum SelectionKind
    {
        Standard = 0,
        Cluster = 1,
        Profile = 2,
        VolumeProfile = 3,
        Base = 4,
        Range = 5,
        Volume = 6,
    }
}
