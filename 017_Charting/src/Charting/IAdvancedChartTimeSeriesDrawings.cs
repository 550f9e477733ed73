namespace Charting
{
    /// <summary>
    /// A series drawing of the chart that shows bars over time (the main series as candles or bars): whether it can be
    /// shown (an instrument, bars), and its range: all bars fitted into the window, then following the latest bar.
    /// </summary>
    public interface IAdvancedChartTimeSeriesDrawings
    {
        bool CheckInstrument();

        bool CheckTimeFrame();

        void SetDeafaultRange(ChartWindow area, bool fitAll);

        void ResumeAutoPaning();
    }
}
