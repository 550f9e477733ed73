using CashPricing;
using AdditionalProperties;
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
            Quote quotes = orderParams.CurrentQuote;
            PlacedFrom.PriceSide orderSide = orderParams.Side;
            Quote1Message quote;
            if (orderSide == PlacedFrom.PriceSide.Buy)
            {
                quote = quotes.Level1;
                // Buy side reads Level1: a standard order fires once Ask is at or above its price,
                // otherwise once Bid is at or below it.
                return new OrderCheckResult(cashOrder.IsStandard ? (quote.Ask >= cashOrder.Price) : (quote.Bid <= cashOrder.Price), cashOrder.Quantity, LinkState.Primary);
            }
            else
            {
                // Without a last trade there is nothing to compare, so null is returned rather
                // than a result.
                if (quotes.LastTrade == null) return null;
                double price = quotes.LastTrade.Price;
                // Non-buy sides compare against the last trade price; only StopLoss links as
                // Primary, every other side as Secondary.
                return new OrderCheckResult(cashOrder.IsStandard ? (price >= cashOrder.Price) : (price <= cashOrder.Price), cashOrder.Quantity, orderSide == PlacedFrom.PriceSide.StopLoss ? LinkState.Primary : LinkState.Secondary);
            }
        }
    }
}
