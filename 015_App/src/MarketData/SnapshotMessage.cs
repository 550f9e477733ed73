using System;

namespace MarketData
{
    /// <summary>
    /// The server's snapshot of one instrument's quote (the answer to Connection.SnapshotRequest, for instruments the
    /// user sees in snapshot mode): last, bid and ask with their sizes, the previous close, today's high, low and
    /// volume, and the quote's time. A value the server did not send reads NaN (the snapshot window shows it as N/A);
    /// an empty snapshot reads NaN everywhere.
    /// </summary>
    public class SnapshotMessage : com.TalnoNor.Trading.message.Message
    {
        public double Last = double.NaN;
        public double Bid = double.NaN;
        public double Ask = double.NaN;
        public double LastQty = double.NaN;
        public double BidQty = double.NaN;
        public double AskQty = double.NaN;
        public double Close = double.NaN;
        public double High = double.NaN;
        public double Low = double.NaN;
        public double TotalVolume = double.NaN;
        public DateTime Time;

    }
}
