namespace Charting
{
    /// <summary>
    /// The chart reads its model's instrument under another name.
    /// </summary>
    public partial class ChartSettings
    {
        /// <summary>The chart's instrument.</summary>
        public Trading.Orders.IInstrument SymbolItem => this.Instrument;

        /// <summary>The back tester points its chart at a test's instrument and account with these (the properties' setters).</summary>
        public void SetInstrument(Trading.Orders.IInstrument instrument) { this.Instrument = instrument; }
        public void SetAccount(com.TalnoNor.Trading.cache.Account account) { this.Account = account; }

        /// <summary>
        /// Whether the chart allows its alerts and its volume dots (the panel settings screen shows
        /// their pages only then): the chart's allowed-actions check, as for its other actions.
        /// </summary>
        public bool IsAlertsAllowed() { return this.isChartAllowed == null || this.isChartAllowed(ChartActionType.Alerts); }
        public bool IsVolumeDotsAllowed() { return this.isChartAllowed == null || this.isChartAllowed(ChartActionType.VolumeDots); }
    }
}
