namespace Screens
{
    /// <summary>The page a panel's settings screen opens on (its column manager and alerts are pages too).</summary>
    public enum DefaultPage
    {
        General,
        Alerts,
        AllPrice,
        BarPattern,
        BarStatistics,
        ChartOE,
        ChartTSGroup,
        ChartTimeAndSales,
        Colors,
        DataBox,
        Filters,
        InfoWindow,
        OptionChain,
        Options,
        OptionsAnalyzer,
        PredefinedFilters,
        Seasonality,
        Sizes,
        VWAP,
        View,
        VisualTrading,
        VolatilityLab,
        Volume,
        VolumeDots,
        VolumeProfile,
        Default = General,
        Sesonality = Seasonality,
        SettingsTab = General,
        Columns = General,
        AlertsActive = Filters,
        AlertsHidden = Alerts
    }
}
