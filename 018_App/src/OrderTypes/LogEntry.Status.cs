namespace OrderTypes
{
    /// <summary>
    /// The event log panel's reading of an entry: its status (none until something sets one; the market-data
    /// notices are sent with Bid / DecimalPercent) and whether its text is already plain text rather than a
    /// localization key (the entries here are keys: false).
    /// </summary>
    public partial class LogEntry
    {
        public Instruments2.EventStatus Status;

        public bool IsPlainText() => false;
    }
}
