/*
 * Market orders fill in full as soon as a price can be read; OrderCheckBase holds the shared order
 * store and the default price lookup that subclasses use or override. The base lookup reads the
 * last trade for every side except BidAsk, while the market override reads the last trade only for
 * Trades and the bid/ask for all other sides.
 */
using com.TalnoNor.Trading.message;
using CashPricing;
using PriceSide = Builder.OrderTriggerMode;
using Quote = Charting.QuoteSnapshot;

namespace Connectivity
{
	internal class MarketOrderCheck : OrderCheckBase
	{
		public MarketOrderCheck(IOrderStore emulator)
			:base(emulator)
		{
		}

		public override OrderCheckResult Evaluate(OrderCheckParams orderParams)
		{
			Order order = orderParams.Order;
			FillPrice fillPrice = GetQuotePrice(orderParams);
			if (fillPrice == null)
			{
				return null;
			}
			// The quote's size is not consulted; the whole order quantity is filled.
			return new OrderCheckResult(openPosition: true, order.Quantity, fillPrice.PriceSource);
		}

		protected override FillPrice GetQuotePrice(OrderCheckParams orderParams)
		{
			Quote quote = orderParams.MarketQuote;
			Order order = orderParams.Order;
			if (orderParams.Side == PriceSide.Trades)
			{
				if (quote == null || quote.Quote3 == null)
				{
					return null;
				}
				return new FillPrice
				{
					Price = quote.Quote3.Price,
					PriceSource = LinkState.Connected
				};
			}
			Quote1Message bidAsk = quote.Quote1;
			double price = (order.IsStandard ? bidAsk.Ask : bidAsk.Bid);
			return new FillPrice
			{
				Price = price,
				PriceSource = LinkState.Disconnected
			};
		}
	}
	internal abstract class OrderCheckBase
	{
		/// <summary>
		/// Order store from the constructor, used by subclasses to send messages and cancel orders.
		/// </summary>
		protected IOrderStore Engine;

		public abstract OrderCheckResult Evaluate(OrderCheckParams orderParams);

		public OrderCheckBase(IOrderStore emulator)
		{
			Engine = emulator;
		}

		protected virtual FillPrice GetQuotePrice(OrderCheckParams orderParams)
		{
			Quote quote = orderParams.MarketQuote;
			Order order = orderParams.Order;
			double price;
			LinkState priceSource;
			// Last-trade prices are tagged Connected and bid/ask prices Disconnected; a missing
			// message yields null, which callers treat as no fill.
			if (orderParams.Side != PriceSide.BidAsk)
			{
				Quote3Message lastTrade = quote.Quote3;
				if (lastTrade == null)
				{
					return null;
				}
				price = lastTrade.Price;
				priceSource = LinkState.Connected;
			}
			else
			{
				Quote1Message bidAsk = quote.Quote1;
				if (bidAsk == null)
				{
					return null;
				}
				price = (order.IsStandard ? bidAsk.Ask : bidAsk.Bid);
				priceSource = LinkState.Disconnected;
			}
			return new FillPrice
			{
				Price = price,
				PriceSource = priceSource
			};
		}
	}
}
