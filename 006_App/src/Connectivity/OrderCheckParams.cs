using AdditionalProperties;
using CashPricing;
using static AdditionalProperties.PlacedFrom;

namespace Connectivity
{
	/// <summary>
	/// Input for one fill check.
	/// </summary>
	internal class OrderCheckParams
	{
		public Order Order;

		public Quote MarketQuote;

		/// <summary>
		/// Decides whether to price from bid/ask or from the last trade.
		/// </summary>
		public PriceSide Side;
	}
}
