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
    }
}
