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
        /// <summary>The chart's name for its main window (the scale it makes).</summary>
        Main = ChartWindow,
        /// <summary>
        /// The scale of one of the chart's indicator panes (a plain ChartWindow): it shows the
        /// indicator's own values, not the price series' mode, and is dragged on its own; the
        /// IndicatorWindow scale belongs to a SubWindow.
        /// </summary>
        Indicator = 4,
        /// <summary>The price scale of an overlay's own instrument.</summary>
        Instrument = 5,
        /// <summary>The same scale under the overlay's name for it (an overlay's own instrument).</summary>
        Overlay = Instrument,
    }
}
