/*
 * Stores one VWAP sample keyed by a tick count, with size, volume and trade counts. ToString shows
 * the ticks as a DateTime next to the VWAP and size.
 */
namespace MarketData
{
    public class VwapPoint
    {
        private long dateTime;

        public long Ticks { get => dateTime; set => dateTime = value; }

        private double vwap;
        public double Vwap { get => vwap; set => vwap = value; }

        private double size;
        public double Size { get => size; set => size = value; }

        private long volume;
        public long Volume { get => volume; set => volume = value; }

        private long trades;
        public long Trades { get => trades; set => trades = value; }

        /// <summary>
        /// Volume and Trades are not set here and start at zero.
        /// </summary>
        public VwapPoint(long dateTimeTicks, double vwap = 0, double size = 0)
        {
            Ticks = dateTimeTicks;
            Vwap = vwap;
            Size = size;
        }

        public override string ToString()
        {
            // Ticks must lie within the DateTime tick range, or the DateTime constructor throws
            // ArgumentOutOfRangeException.
            return $"{new System.DateTime(Ticks)}. VWAP = {Vwap}; Size = {Size}";
        }
    }
}
