using com.TalnoNor.Trading.message;
using CashPricing;
using AdditionalProperties;
using static AdditionalProperties.PlacedFrom;

namespace Connectivity
{
	/// <summary>
	/// Market orders always fill in full at whatever price the quote gives.
	/// </summary>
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
			return new OrderCheckResult(openPosition: true, order.Quantity, fillPrice.PriceSource);
		}

		/// <summary>
		/// The last-trade side needs a trade quote; the other sides read bid/ask with no null
		/// check.
		/// </summary>
		protected override FillPrice GetQuotePrice(OrderCheckParams orderParams)
		{
			Quote quote = orderParams.MarketQuote;
			Order order = orderParams.Order;
			if (orderParams.Side == PriceSide.__n7b62a3e10bb3b32b5e06f277)
			{
				if (quote == null || quote.__n418bdb6b9d3f29067871685b == null)
				{
					return null;
				}
				return new FillPrice
				{
					Price = quote.__n418bdb6b9d3f29067871685b.Price,
					PriceSource = LinkState.gs
				};
			}
			Quote1Message bidAsk = quote.__ncfbda24f23bef6e1891c9db5;
			// Standard orders fill at the ask, the rest at the bid.
			double price = (order.IsStandard ? bidAsk.Ask : bidAsk.Bid);
			return new FillPrice
			{
				Price = price,
				PriceSource = LinkState.gr
			};
		}
	}
	/// <summary>
	/// Base for per-type fill checks; null from Evaluate means nothing fills on this quote.
	/// </summary>
	internal abstract class OrderCheckBase
	{
		protected IOrderStore Engine;

		public abstract OrderCheckResult Evaluate(OrderCheckParams orderParams);

		public OrderCheckBase(IOrderStore emulator)
		{
			Engine = emulator;
		}

		/// <summary>
		/// The bid/ask side uses the ask for standard orders and the bid for the rest; every other
		/// side uses the last trade.
		/// </summary>
		protected virtual FillPrice GetQuotePrice(OrderCheckParams orderParams)
		{
			Quote quote = orderParams.MarketQuote;
			Order order = orderParams.Order;
			double price;
			LinkState priceSource;
			if (orderParams.Side != PriceSide.__n57036ee2a3bfd178eb01dd50)
			{
				Quote3Message lastTrade = quote.__n418bdb6b9d3f29067871685b;
				if (lastTrade == null)
				{
					return null;
				}
				price = lastTrade.Price;
				priceSource = LinkState.gs;
			}
			else
			{
				Quote1Message bidAsk = quote.__ncfbda24f23bef6e1891c9db5;
				if (bidAsk == null)
				{
					return null;
				}
				price = (order.IsStandard ? bidAsk.Ask : bidAsk.Bid);
				priceSource = LinkState.gr;
			}
			return new FillPrice
			{
				Price = price,
				PriceSource = priceSource
			};
		}
	}
}
