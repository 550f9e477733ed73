using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;

namespace TradeHistory
{
    /// <summary>
    /// The advanced order entry's checks under its names: the accounts' market-data subscription
    /// (no account of this server carries a subscription state, so every account passes), the
    /// general new-order check of the request (= Evaluate), and proxy instruments (none here: an
    /// instrument whose buy or sell is not allowed keeps that side off).
    /// </summary>
    public partial class TradeAllowance
    {
        public static TradeAccessResult CheckSubscription(List<Account> accounts)
        {
            return TradeAccessResult.CreateAllowed();
        }

        public static bool IsProxyInstrument(IInstrument instrument, Account account)
        {
            return false;
        }

        /// <summary>
        /// The position passes the new-order check of its account on its instrument (the positions panel
        /// subscribes quotes only for the rows that do); false for none.
        /// </summary>
        public static TradeAccessResult EvaluatePosition(OrderTypes.Position2 position)
        {
            if (position == null || position.Account == null)
                return TradeAccessResult.Create();
            return Evaluate(new AccountFilter(new List<Account> { position.Account }, position.Instrument, 10031, position.ProductCategory));
        }

        /// <summary>Any of the orders (nulls skipped) passes the new-order check of its account for its type.</summary>
        public static TradeAccessResult EvaluateOrders(OrderTypes.ProtectiveOrder[] orders)
        {
            TradeAccessResult last = TradeAccessResult.Create();
            if (orders == null)
                return last;
            foreach (OrderTypes.ProtectiveOrder order in orders)
            {
                if (order == null || order.Account == null)
                    continue;
                last = Evaluate(new AccountFilter(new List<Account> { order.Account }, order.Instrument, order.OrderType, order.ProductCategory));
                if (last.IsAllowed)
                    return last;
            }
            return last;
        }

        /// <summary>The order's price may be set, by its action and state flags: only while no restriction is flagged (0).</summary>
        public static bool HasSetPriceFlag(int actionFlags, int stateFlags) => actionFlags == 0;

        /// <summary>
        /// The instrument's market is closed to trading now: it has no tradable session period (the positions panel's
        /// menu negates it, offering place order, Modify and Quick SL/TP only while the market trades).
        /// </summary>
        public static bool IsMarketOpen(IInstrument instrument, Account account)
        {
            return instrument == null || global::Trading.Orders.CachedInstrument.GetTradableSessions(instrument).Count == 0;
        }

        /// <summary>An order of the account on the instrument may be bound to another order or position (wherever both are known).</summary>
        public static bool IsBindSupported(IInstrument instrument, Account account) => instrument != null && account != null;

        /// <summary>Panels of inactive workspaces load their data only when shown.</summary>
        public static bool AllowLoadOnDemand() => true;

        /// <summary>The account may not trade the instrument (its trading is off, or the instrument is closed to it).</summary>
        public static bool IsInstrumentBlocked(IInstrument instrument, Account account)
        {
            return !com.TalnoNor.Trading.util.Utils.CanPlaceOrders(instrument, account);
        }

        /// <summary>The account's orders may be placed under a power of attorney: the function is on and the account names attorneys.</summary>
        public static bool AllowPowerOfAttorney(IInstrument instrument, Account account)
        {
            return account != null && OrderTypes.PowerOfAttorneyService.IsPowerOfAttorneyEnabled() && OrderTypes.PowerOfAttorneyService.GetPoaUsers(account).Count > 0;
        }

        /// <summary>The position's product type may be changed: the account's plan offers another product type for the instrument.</summary>
        public static TradeAccessResult GetProductTypeModifyState(OrderTypes.Position2 position)
        {
            if (position == null)
                return TradeAccessResult.Create();
            List<ProductType> types = RiskPlan.GetAvailableProductTypes(position.Account, position.Instrument);
            foreach (ProductType type in types)
            {
                if (type != position.ProductCategory)
                    return TradeAccessResult.CreateAllowed();
            }
            return TradeAccessResult.Create();
        }
    }
}
