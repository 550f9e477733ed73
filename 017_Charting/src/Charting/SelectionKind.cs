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
        VolumeProfile = Profile,
        Base = 4,
        Range = 5,
        Volume = 6,
        Renko = 7,
        TimeTick = 8,
        Bar = 9,
        MarketProfile = 10,
    }
}
