namespace BuilderPanels
{
    /// <summary>
    /// The back tester's chart in lite mode starts from a new chart's settings: Utils.GetDefaultSettings() gives the
    /// settings a chart is made with, and ApplyDefaults puts their display choices (drawing style, empty bars, all
    /// sessions) on the chart's own settings; its instrument, period and range stay.
    /// </summary>
    internal static class ChartDefaultsNames
    {
        extension(com.TalnoNor.Trading.util.Utils)
        {
            public static Charting.ChartSettings GetDefaultSettings()
            {
                return new Charting.ChartSettings(null);
            }
        }

        extension(Charting.ChartSettings settings)
        {
            public void ApplyDefaults(Charting.ChartSettings defaults)
            {
                if (defaults == null)
                    return;
                settings.DrawingType = defaults.DrawingType;
                settings.ShowEmptyBars = defaults.ShowEmptyBars;
                settings.ShowAllSessions = defaults.ShowAllSessions;
            }
        }
    }
}
