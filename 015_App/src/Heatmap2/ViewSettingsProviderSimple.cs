namespace Heatmap2
{
    /// <summary>A holder that hands the heatmap's controls their view settings (colours, fonts, labels).</summary>
    internal interface ViewSettingsProviderSimple
    {
        HeatmapSettings ViewSettings { get; }
    }
}
