/*
 * Triggers stop orders once the price reaches order.Price, at or above it for standard orders and
 * at or below it otherwise. Triggering sets SourceId to 10030, so later dispatches go to
 * LimitOrderCheck, which reads FilledQuantity as the level.
 */
using com.TalnoNor.Trading.message;
using CashPricing;
using PriceSide = Builder.OrderTriggerMode;
using Quote = Charting.QuoteSnapshot;

namespace Connectivity
{
	internal class StopTriggerCheck : OrderCheckBase
	{
		public StopTriggerCheck(IOrderStore emulator)
			:base(emulator)
		{
		}

		public override OrderCheckResult Evaluate(OrderCheckParams orderParams)
		{
			Order order = orderParams.Order;
			Quote quote = orderParams.MarketQuote;
			PriceSide side = orderParams.Side;
			if (side == PriceSide.BidAsk)
			{
				bool filled = false;
				Quote1Message bidAsk = quote.Quote1;
				if ((order.IsStandard && bidAsk.Ask >= order.Price) || (!order.IsStandard && bidAsk.Bid <= order.Price))
				{
					order.SourceId = 10030;
					// On the BidAsk side the triggering quote fills at once if it already meets
					// the limit level; otherwise message 27 resends the converted order.
					filled = ((order.IsStandard && bidAsk.Ask <= order.FilledQuantity) || (!order.IsStandard && bidAsk.Bid >= order.FilledQuantity));
					if (!filled)
					{
						Engine.SendSystemMessage(27, order, quote);
					}
				}
				return new OrderCheckResult(filled, order.Quantity, LinkState.Disconnected);
			}
			// Other sides never fill on the triggering quote, only convert and resend.
			bool openPosition = false;
			double price = quote.Quote3.Price;
			if ((order.IsStandard && price >= order.Price) || (!order.IsStandard && price <= order.Price))
			{
				order.SourceId = 10030;
				Engine.SendSystemMessage(27, order, quote);
			}
			return new OrderCheckResult(openPosition, order.Quantity, (side != PriceSide.Trades) ? LinkState.Disconnected : LinkState.Connected);
		}
	}
}
