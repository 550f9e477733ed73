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

        public double Round(double price)
        {
            return System.Math.Round(System.Math.Round(price / PointSize) * PointSize, 8);
        }
    }
}
