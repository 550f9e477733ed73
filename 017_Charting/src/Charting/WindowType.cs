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
        Main = 3,
        Indicator = 4,
        /// <summary>The price scale of an overlay's own instrument.</summary>
        Instrument = 5,
        /// <summary>The same scale under the overlay's name for it (an overlay's own instrument).</summary>
        Overlay = Instrument,
    }
}
