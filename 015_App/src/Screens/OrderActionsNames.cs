using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Orders;

namespace Screens
{
    /// <summary>
    /// The cancel dialog's (OrderActions) names, spelled as it calls them, for the readable members they stand for:
    /// the order's cancel message and the connection it goes through, the account / instrument lock (a cancel then
    /// waits for the dealer), the texts of its answer, the trailing distance in ticks, the order's confirmation rows.
    /// </summary>
    internal static class OrderActionsNames
    {
        extension(OrderTypes.PositionBase position)
        {
            /// <summary>The order or position the change starts from: the order itself.</summary>
            public OrderTypes.PositionBase GetChangeInitiator() => position;
        }

        extension(OrderTypes.ProtectiveOrder order)
        {
            /// <summary>The order's price as its instrument writes it.</summary>
            public string GetFormattedPrice()
            {
                return order.Instrument != null ? order.Instrument.formatPrice(order.GetPrice(), true) : order.GetPrice().ToString();
            }
        }

        extension(Utils)
        {
            /// <summary>
            /// The account or the instrument is locked (by the dealer): an order sent then carries the lock marker
            /// and waits to be confirmed, as the order executor marks it.
            /// </summary>
            public static bool IsAccountOrInstrumentLocked(Trading.Orders.IInstrument instrument, Account account)
            {
                return (account != null && account.LockedBySomebody) || (instrument != null && !string.IsNullOrEmpty(instrument.locked));
            }

            /// <summary>The warning that the orders bound to the cancelled one go with it (their ids).</summary>
            public static string GetBoundOrdersWarning(OrderTypes.ProtectiveOrder order, List<OrderTypes.ProtectiveOrder> boundOrders)
            {
                List<string> ids = new List<string>();
                foreach (OrderTypes.ProtectiveOrder bound in boundOrders)
                {
                    ids.Add(bound.GetId());
                }
                return string.Format(Charting.Localization2.Translate("general.trading.orderCanceling.Warning.boundedOrders"), string.Join(", ", ids));
            }

        }
    }
}
