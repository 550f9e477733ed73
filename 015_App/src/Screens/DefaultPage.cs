namespace Screens
{
    /// <summary>
    /// The page a panel's settings screen opens on (its column manager and alerts are pages too). The chart's actions
    /// name a page by its number (ChartActionProcessor: 8 the info window, 9 all-price, 10 the volume profile,
    /// 11 bar statistics, 12 volume, 13 seasonality, 14 time and sales, 15 bar pattern, 18 the VWAP).
    /// </summary>
    public enum DefaultPage
    {
        General,
        Alerts,
        ChartOE,
        ChartTSGroup,
        Colors,
        DataBox,
        Filters,
        OptionChain,
        InfoWindow = 8,
        AllPrice = 9,
        VolumeProfile = 10,
        BarStatistics = 11,
        Volume = 12,
        Seasonality = 13,
        ChartTimeAndSales = 14,
        BarPattern = 15,
        Options = 16,
        Sizes = 17,
        VWAP = 18,
        View = 19,
        OptionsAnalyzer,
        PredefinedFilters,
        VisualTrading,
        VolatilityLab,
        VolumeDots,
        Default = General,
        Sesonality = Seasonality,
        SettingsTab = General,
        Columns = General,
        AlertsActive = Filters,
        AlertsHidden = Alerts
    }
}
