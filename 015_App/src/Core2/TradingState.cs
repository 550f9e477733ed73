using System.Collections.Generic;

namespace Core2
{
    /// <summary>
    /// The trading state of a simulated account (a back test's): its working orders and its open positions, which the
    /// builder re-prices on every quote of their instrument.
    /// </summary>
    public class TradingState
    {
        private readonly List<OrderTypes.ProtectiveOrder> orders = new List<OrderTypes.ProtectiveOrder>();
        private readonly List<OrderTypes.Position2> positions = new List<OrderTypes.Position2>();

        /// <summary>The account's working orders.</summary>
        public List<OrderTypes.ProtectiveOrder> GetOrders()
        {
            return orders;
        }

        /// <summary>The account's open positions.</summary>
        public List<OrderTypes.Position2> GetPositions()
        {
            return positions;
        }
    }
}
