
/*
 * The fields an order ticket carries: instrument, account and position; price, stop price, amount,
 * side, order type and time in force; days to expire and product type. Leverage and
 * IsAllowOTHTrading are nullable and settable.
 */
using com.TalnoNor.Trading.cache;

namespace Trading.Orders
{
    public interface IOrderTicket
    {
        OrderTypes.Position2 Position { get; }

        IInstrument RealInstrument { get; }

        double Price { get; set; }

        double StopPrice { get; set; }

        int TimeInForce { get; set; }

        int BuySell { get; set; }

        double Amount { get; set; }

        int OrderType { get; set; }

        int DaysToExpire { get; }

        bool Analyze { get; set; }

        Account Account { get; }

        ProductType ProductType { get; set; }

        short? Leverage { get; set; }

        /// <summary>
        /// Nullable and settable here, whereas IInstrument.IsAllowOTHTrading is a read-only plain
        /// bool.
        /// </summary>
        bool? IsAllowOTHTrading { get; set; }
    }
 
}
