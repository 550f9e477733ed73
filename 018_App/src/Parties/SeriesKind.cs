namespace Parties
{
    /// <summary>
    /// What a time frame builds beside plain bars: the study its chart mode carries (clusters or a
    /// market profile, Charting3.SeriesType of the mode), as the time-frame editor tells them apart.
    /// </summary>
    public enum SeriesKind
    {
        Default,
        Cluster,
        MarketProfile
    }
}
