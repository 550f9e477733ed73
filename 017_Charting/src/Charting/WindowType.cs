namespace Charting
{
    /// <summary>
    /// The kind of a chart window: the main price window or an indicator window.
    /// </summary>
    public enum WindowType
    {
        ChartWindow = 0,
        IndicatorWindow = 1,
        NetMonitorWindow = 2,
        /// <summary>The chart's names for its main and indicator windows (the scales it makes).</summary>
        Main = ChartWindow,
        Indicator = IndicatorWindow,
        /// <summary>The price scale of an overlay's own instrument.</summary>
        Instrument = 5,
        /// <summary>The same scale under the overlay's name for it (an overlay's own instrument).</summary>
        Overlay = Instrument,
    }
}
