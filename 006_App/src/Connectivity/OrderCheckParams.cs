/*
 * Input to a check: the order, its current quote and the price side to read.
 */
using CashPricing;
using PriceSide = Builder.OrderTriggerMode;
using Quote = Charting.QuoteSnapshot;

namespace Connectivity
{
	internal class OrderCheckParams
	{
		public Order Order;

		public Quote MarketQuote;

		public PriceSide Side;
	}
}
