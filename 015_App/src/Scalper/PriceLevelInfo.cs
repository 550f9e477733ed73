using System.Collections.Generic;

namespace Scalper
{
    /// <summary>
    /// The account's orders at one price of the ladder (ScalperControl.GroupOrdersByPrice): the limit and
    /// the stop orders with their quantities (remaining for limit orders, full for stop orders), and whether
    /// a handler moved the level's price (an order being dragged).
    /// </summary>
    public class PriceLevelInfo
    {
        public double Price { get; set; }
        public List<OrderTypes.ProtectiveOrder> LimitOrders { get; set; }
        public List<OrderTypes.ProtectiveOrder> StopOrders { get; set; }
        public double LimitQuantity { get; set; }
        public double StopQuantity { get; set; }
        public bool LimitPriceOverridden { get; set; }
        public bool StopPriceOverridden { get; set; }

        /// <summary>The side of the level's orders (that of the first limit order, else the first stop order); 0 when it has none.</summary>
        public int Side
        {
            get
            {
                if (LimitOrders != null && LimitOrders.Count > 0)
                    return LimitOrders[0].GetSide();
                if (StopOrders != null && StopOrders.Count > 0)
                    return StopOrders[0].GetSide();
                return 0;
            }
        }

        /// <summary>The level's buy orders (shown on the bid side).</summary>
        public List<OrderTypes.ProtectiveOrder> ViewedBidOrders
        {
            get { return OrdersOfSide(10000); }
        }

        /// <summary>The level's sell orders (shown on the ask side).</summary>
        public List<OrderTypes.ProtectiveOrder> ViewedAskOrders
        {
            get { return OrdersOfSide(10001); }
        }

        /// <summary>
        /// A row of the level-2 table made for one working order: its orders, their quantity and whether they
        /// are limit (true) or stop orders.
        /// </summary>
        public List<OrderTypes.ProtectiveOrder> Orders { get; set; }
        public double Quantity { get; set; }
        public bool IsLimit { get; set; }

        private List<OrderTypes.ProtectiveOrder> OrdersOfSide(int side)
        {
            var result = new List<OrderTypes.ProtectiveOrder>();
            foreach (OrderTypes.ProtectiveOrder order in GetAllOrders())
                if (order.GetSide() == side)
                    result.Add(order);
            return result;
        }

        /// <summary>The limit orders, then the stop orders.</summary>
        public IEnumerable<OrderTypes.ProtectiveOrder> GetAllOrders()
        {
            if (LimitOrders != null)
                foreach (OrderTypes.ProtectiveOrder order in LimitOrders)
                    yield return order;
            if (StopOrders != null)
                foreach (OrderTypes.ProtectiveOrder order in StopOrders)
                    yield return order;
        }
    }
}
