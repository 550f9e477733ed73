namespace Charting
{
    /// <summary>
    /// The profile's own state under the names its period-by-period subclass (VolumeProfileIndicator)
    /// gives it: the price extremes of the built profile, the custom price step and the bar store
    /// the profile is built from.
    /// </summary>
    public partial class VolumeProfileRenderer
    {
    }
}
