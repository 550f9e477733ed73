using System;

namespace Instruments2
{
    /// <summary>
    /// The second leg of a two-leg order (a limit order with a linked stop, or a stop-limit placed
    /// as a stop): the linked (stop) leg's order type and validity, the main (limit) leg's type and
    /// validity, the stop-limit offset and the side. -1 (the default) leaves a value to the order
    /// itself. StopOrderType/StopTif are the linked leg's values under the scalper's names.
    /// </summary>
    public class OrderExtension : ICloneable
    {
        private int linkedOrderType = -1;
        private int linkedTif = -1;

        public int MainOrderType { get; set; } = -1;
        public int StopTif { get { return linkedTif; } set { linkedTif = value; } }

        /// <summary>The main (limit) leg's validity.</summary>
        public int LimitTif { get; set; } = -1;

        /// <summary>The distance of a stop-limit's limit from its stop.</summary>
        public double StopLimitOffset { get; set; } = -1.0;

        /// <summary>The order's side (10000 buy, 10001 sell); -1 takes the order's own.</summary>
        public int SideCode { get; set; } = -1;
        public int OrderType { get { return linkedOrderType; } set { linkedOrderType = value; } }

        /// <summary>The linked leg's expiry (MinValue: the leg's validity decides).</summary>
        public DateTime ExpireTime { get; set; } = DateTime.MinValue;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
