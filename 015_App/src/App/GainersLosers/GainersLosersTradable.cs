namespace App.GainersLosers
{
    /// <summary>
    /// The instrument of a gainers/losers row: its tradable id, the route (exchange code) it trades on
    /// and its symbol (the panel finds the instrument by the first two and reselects rows by the symbol).
    /// </summary>
    public class GainersLosersTradable
    {
        public GainersLosersTradable(long instrumentId, int exchange, string instrumentDescription)
        {
            InstrumentID = instrumentId;
            Exchange = exchange;
            InstrumentDescription = instrumentDescription;
        }

        public long InstrumentID { get; }

        public int Exchange { get; }

        public string InstrumentDescription { get; }
    }
}
