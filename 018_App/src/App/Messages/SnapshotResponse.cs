/*
 * Market snapshot message for one instrument, tagged with the snapshot response code by its
 * constructor. Price and volume fields start as NaN rather than zero, so a field the sender never
 * set can be told apart from a real zero.
 */
using com.TalnoNor.Trading.message;

namespace App.Messages
{
    public class SnapshotResponse : Message
    {
        public SnapshotResponse()
        {
            Code = CODE_GET_SNAPSHOT_RESPONSE;
        }

        /// <summary>
        /// InstrumentId starts at 0 and Symbol at null, and neither is checked.
        /// </summary>
        private int instrumentId;
        public int InstrumentId
        {
            get { return instrumentId; }
            set { instrumentId = value; }
        }
        private string symbol;
        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }
        /// <summary>
        /// Test for an unset value with double.IsNaN, because NaN compares unequal to everything,
        /// itself included, so bid == double.NaN is always false. Arithmetic on an unset field
        /// yields NaN; for example, Ask - Bid is NaN when either side is missing.
        /// </summary>
        private double bid = double.NaN;
        public double Bid
        {
            get { return bid; }
            set { bid = value; }
        }
        private double ask = double.NaN;
        public double Ask
        {
            get { return ask; }
            set { ask = value; }
        }
        private double last = double.NaN;
        public double Last
        {
            get { return last; }
            set { last = value; }
        }
        private double high = double.NaN;
        public double High
        {
            get { return high; }
            set { high = value; }
        }
        private double low = double.NaN;
        public double Low
        {
            get { return low; }
            set { low = value; }
        }
        private double open = double.NaN;
        public double Open
        {
            get { return open; }
            set { open = value; }
        }
        private double close = double.NaN;
        public double Close
        {
            get { return close; }
            set { close = value; }
        }
        private double volume = double.NaN;
        public double Volume
        {
            get { return volume; }
            set { volume = value; }
        }
        private double turnover = double.NaN;
        public double Turnover
        {
            get { return turnover; }
            set { turnover = value; }
        }
        private double openInterest = double.NaN;
        public double OpenInterest
        {
            get { return openInterest; }
            set { openInterest = value; }
        }
        /// <summary>
        /// Unlike the prices, this has no marker value: it stays at default(DateTime), which is
        /// DateTime.MinValue, until set.
        /// </summary>
        private System.DateTime timestamp;
        public System.DateTime Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }
    }
}
