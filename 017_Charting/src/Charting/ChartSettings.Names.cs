namespace Charting
{
    /// <summary>
    /// The chart reads its model's instrument under another name.
    /// </summary>
    public partial class ChartSettings
    {
        /// <summary>
        /// How the chart shows its series' values: as they are (Regular), or multiplied or
        /// divided by the series' factor (DataMode.Multiply / Divide, the series settings'
        /// converters). Regular unless a view sets it.
        /// </summary>
        public DataMode Mode { get; set; } = DataMode.Regular;

        /// <summary>The server does not allow the charts' volume bars (the main form sets it from FUNCTION_CHART_VOLUME_BARS on every reload).</summary>
        public static bool VolumeBarsDisabled { get; set; }

        public void SetTimeFrame(Parties.TimeFrame timeFrame)
        {
            if (this.selection != null && timeFrame != null)
                this.CurrentSelection = this.selection.CopyWith(timeFrame.Period, this.selection.HistoryType);
        }
        public void SetHistoryType(int historyType)
        {
            if (this.selection != null)
                this.CurrentSelection = this.selection.CopyWith(this.selection.Period, historyType);
        }

        public bool IsAlertsAllowed() { return this.isChartAllowed == null || this.isChartAllowed(ChartActionType.Alerts); }
        public bool IsVolumeDotsAllowed() { return this.isChartAllowed == null || this.isChartAllowed(ChartActionType.VolumeDots); }
    }
}
