using System.Collections.Generic;
using TradeHistory;

namespace Core2
{
    /// <summary>
    /// The margin request of the order entry and the MAM manager on a connection's data cache: the
    /// requirement the server works out for the order the parameters describe (GetTotalMargin), with
    /// the account it is for. The callers ask for one order at a time; the first parameters are
    /// taken. The order is priced at its expected execution price, else its own price, else the
    /// group's deal price; its type is the order type, else the group's price type, else market.
    /// </summary>
    public static class MarginCalculations
    {
        public static MarginResult CalculateMargin(this DataCache2 cache, List<MarginParameters> parameters, MarginCalcMode mode)
        {
            if (cache == null || parameters == null || parameters.Count == 0 || parameters[0] == null)
            {
                return null;
            }
            MarginParameters p = parameters[0];
            double orderPrice = p.SmallestTick > 0 ? p.SmallestTick : (p.Price > 0 ? p.Price : p.DealPrice.GetValueOrDefault());
            int orderType = p.OrderType != 0 ? p.OrderType : (p.PriceType != 0 ? p.PriceType : 10031);
            PriceRange range = cache.GetTotalMargin(p.Account, p.Instrument, p.Amount, p.DefaultSide, orderPrice, orderType, p.LimitValue, p.ProductType);
            return new MarginResult(range, p.Account);
        }
    }
}
