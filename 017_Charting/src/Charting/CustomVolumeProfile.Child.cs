namespace Charting
{
    /// <summary>The profile is the view of its custom profile drawing (ChartTools2.CustomVolumeProfile).</summary>
    public partial class CustomVolumeProfile : ChartStyles.ChildRenderer
    {
    }
}
