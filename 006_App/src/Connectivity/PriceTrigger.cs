using CashPricing;
using PriceSide = Builder.OrderTriggerMode;
using Quote = Charting.QuoteSnapshot;
using com.TalnoNor.Trading.message;

namespace Connectivity
{
    /// <summary>
    /// Decides whether a pending order's trigger price has been reached by the current quote.
    /// </summary>
    class PriceTrigger : OrderCheckBase
    {
        public PriceTrigger(IOrderStore emulator) : base(emulator) { }

        public override OrderCheckResult Evaluate(OrderCheckParams orderParams)
        {
            Order cashOrder = orderParams.Order;
            Quote quotes = orderParams.MarketQuote;
            PriceSide orderSide = orderParams.Side;
            Quote1Message quote;
            if (orderSide == PriceSide.BidAsk)
            {
                quote = quotes.Quote1;
                // Bid/ask mode reads Quote1: a standard order fires once Ask is at or above its
                // price, otherwise once Bid is at or below it.
                return new OrderCheckResult(cashOrder.IsStandard ? (quote.Ask >= cashOrder.Price) : (quote.Bid <= cashOrder.Price), cashOrder.Quantity, LinkState.Disconnected);
            }
            else
            {
                // Without a last trade there is nothing to compare, so null is returned rather
                // than a result.
                if (quotes.Quote3 == null) return null;
                double price = quotes.Quote3.Price;
                // In trades mode the last trade price decides, and the fill takes its price from
                // the last trade.
                return new OrderCheckResult(cashOrder.IsStandard ? (price >= cashOrder.Price) : (price <= cashOrder.Price), cashOrder.Quantity, orderSide == PriceSide.BidAsk ? LinkState.Disconnected : LinkState.Connected);
            }
        }
    }
}
