// Stand-in for the broker's trading server: one instrument it offers.
namespace TradeServer
{
    internal class StandInInstrument
    {
        public int InstrumentId;
        public long TradableId;
        public string Name;
        public string Exp1;
        public string Exp2;
        public string Description;
        public double PointSize;
        public long LotSize;
        public double StartPrice;

        /// <summary>
        /// Half the spread, in points.
        /// </summary>
        public int HalfSpreadPoints;

        /// <summary>
        /// The largest step of the walk, in points.
        /// </summary>
        public int StepPoints;

        /// <summary>
        /// The instrument type's code on the wire (1 forex, 2 equity, 4 option).
        /// </summary>
        public byte Type = 1;

        /// <summary>
        /// An option's underlying (its InstrumentId; -1 for other instruments), strike, side and expiration.
        /// </summary>
        public int UnderlyingId = -1;
        public double Strike;
        public bool Put;
        public System.DateTime Expiry;

        /// <summary>
        /// An equity's quarterly dividend a share, in its second currency (0: it pays none).
        /// </summary>
        public double Dividend;

        /// <summary>
        /// An equity's shares outstanding (0: none): its market capitalization is their value at the price.
        /// </summary>
        public long Shares;

        public double Round(double price)
        {
            return System.Math.Round(System.Math.Round(price / PointSize) * PointSize, 8);
        }
    }
}
