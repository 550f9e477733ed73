namespace Charting
{
    /// <summary>
    /// The theme and language passes the chart panel hands its chart as the scripts' chart host: the chart control
    /// restyles and relabels itself (a host that is no chart control has nothing to restyle).
    /// </summary>
    public static class ChartHostThemeNames
    {
        public static void ThemeChanged(this IChartHost host)
        {
            (host as AdvancedChartBase)?.ThemeChanged();
        }

        public static void Localize(this IChartHost host)
        {
            (host as AdvancedChartBase)?.Localize();
        }
    }
}
