namespace App.Panels
{
    /// <summary>
    /// Terminal modes the chart panel asks the terminal's Utils about, which this terminal has no switch for: single-order
    /// mode (the panel's chart trading is one order at a time), simple mode (orders without SL/TP offsets), and chart
    /// synchronisation (one chart's scroll passed to the others). None of them can be turned on here, so all are off,
    /// as FeatureToggles answers for the modes it does not have.
    /// </summary>
    public static class AdvancedChartPanelModeNames
    {
        extension(com.TalnoNor.Trading.util.Utils)
        {
            public static bool SingleOrderMode => false;

            public static bool SyncCharts => false;

            public static bool IsSimpleMode() => false;
        }
    }
}
