namespace Charting
{
    /// <summary>The profile is the view of its custom profile drawing (ChartTools2.CustomVolumeProfile).</summary>
    public partial class CustomVolumeProfile : ChartStyles.ChildRenderer
    {
        /// <summary>The chart and the window the profile draws in (the renderer's own chart and window).</summary>
        private AdvancedChartControl _chart { get { return chart; } set { chart = value; } }
    }
}
