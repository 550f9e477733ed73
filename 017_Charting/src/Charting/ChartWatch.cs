namespace Charting
{
    /// <summary>
    /// An observer of a chart's work (loads, drags, new bars) that the chart reports to when one is
    /// attached (ChartActions); it may also change how new bars are applied.
    /// </summary>
    public interface ChartWatch : System.IDisposable
    {
        void Stop();
        void RaiseWatch(object watchEvent);
        CashApplyResult Apply(ChartSeries2 series, ChartSettings model);
        void BeginDrag();
        void EndDrag();
        /// <summary>The chart's refresh timer ticked.</summary>
        void Tick();
        /// <summary>A new load starts (after Stop): what the observer kept of the last one is dropped.</summary>
        void Reset();
        /// <summary>The view was scrolled to the given first bar, left of the loaded bars: older bars are wanted.</summary>
        void RequestBars(double firstBar);
    }
}
