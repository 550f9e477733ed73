/*
 * Decides whether a limit order fills against the current quote, reading order.FilledQuantity as
 * the limit level: standard orders compare it with the ask or last trade from below, others with
 * the bid or last trade from above. Sides other than BidAsk also need a last trade, whose size
 * caps the fill.
 */
using com.TalnoNor.Trading.message;
using CashPricing;
using PriceSide = Builder.OrderTriggerMode;
using Quote = Charting.QuoteSnapshot;

namespace Connectivity
{
	internal class LimitOrderCheck : OrderCheckBase
	{
		public LimitOrderCheck(IOrderStore emulator)
			:base(emulator)
		{
		}

		public override OrderCheckResult Evaluate(OrderCheckParams orderParams)
		{
			Order order = orderParams.Order;
			Quote quote = orderParams.MarketQuote;
			Quote1Message bidAsk = quote.Quote1;
			PriceSide side = orderParams.Side;
			LinkState priceSource = ((side != PriceSide.BidAsk) ? LinkState.Connected : LinkState.Disconnected);
			if (side == PriceSide.BidAsk)
			{
				// On the BidAsk side the quote alone decides and the whole quantity is offered.
				// Example: a standard order with level 1.20 fills when the ask is 1.19.
				return new OrderCheckResult((order.IsStandard ? (bidAsk.Ask <= order.FilledQuantity) : (bidAsk.Bid >= order.FilledQuantity)), order.Quantity, priceSource);
			}
			if (quote.Quote3 == null)
			{
				return null;
			}
			FillPrice fillPrice = GetQuotePrice(orderParams);
			if (fillPrice == null)
			{
				return null;
			}
			double price = fillPrice.Price;
			// Only a side other than BidAsk and Trades can also fill on a bid/ask crossing.
			bool bidAskReached = side != PriceSide.Trades && (order.IsStandard ? (bidAsk.Ask <= order.FilledQuantity) : (bidAsk.Bid >= order.FilledQuantity));
			bool priceReached = (order.IsStandard ? (price <= order.FilledQuantity) : (price >= order.FilledQuantity));
			// Past this check the flag returned at the end is always true, since a last trade
			// equal to the level also satisfies priceReached.
			if (bidAskReached && price != order.FilledQuantity)
			{
				return new OrderCheckResult(bidAskReached, order.Quantity, LinkState.Disconnected);
			}
			if (!bidAskReached && !priceReached)
			{
				return null;
			}
			double size = quote.Quote3.Size;
			OrderCheckResult policyResult = CheckPartialFill(orderParams);
			if (policyResult != null)
			{
				return policyResult;
			}
			double amount = order.Quantity;
			// Example: quantity 5 against a trade size of 2 leaves 3 on the order, resends it with
			// message 27 and fills 2.
			if (order.Quantity > size)
			{
				order.Quantity -= size;
				Engine.SendSystemMessage(27, order, quote);
				amount = size;
			}
			return new OrderCheckResult(priceReached, amount, priceSource);
		}

		/// <summary>
		/// Per-revision fill rules; null for any other Revision, so Evaluate applies its own size
		/// cap.
		/// </summary>
		private OrderCheckResult CheckPartialFill(OrderCheckParams orderParams)
		{
			Order order = orderParams.Order;
			Quote quote = orderParams.MarketQuote;
			double amount = order.Quantity;
			double size = quote.Quote3.Size;
			LinkState priceSource = ((orderParams.Side != PriceSide.BidAsk) ? LinkState.Connected : LinkState.Disconnected);
			// Revision 10010 fills what the trade size allows, shrinking the order and cancelling
			// it by its Currency key when size falls short.
			if (order.Revision == 10010)
			{
				if (order.Quantity > size)
				{
					order.Quantity -= size;
					Engine.CancelOrder(order.Currency, quote, null);
					amount = size;
				}
				return new OrderCheckResult(openPosition: true, amount, priceSource);
			}
			// Revision 11000 cancels and returns a not-open result when size falls short;
			// otherwise it fills the whole quantity.
			if (order.Revision == 11000)
			{
				if (order.Quantity > size)
				{
					Engine.CancelOrder(order.Currency, quote, null);
					return new OrderCheckResult(openPosition: false, size, priceSource);
				}
				return new OrderCheckResult(openPosition: true, order.Quantity, priceSource);
			}
			return null;
		}
	}
}
