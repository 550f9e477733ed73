namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        // No row that GetDetailValue reads is left for the last template row: a key of its own.
        private const string TradingKey40 = "InstrumentDetailsPanel.TradingKey40";
        private const string ScheduleKey = "InstrumentDetailsPanel.Schedule";
    }
}
