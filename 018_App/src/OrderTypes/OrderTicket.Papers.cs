namespace OrderTypes
{
	using HistoryRequests2;
	using TradeHistory;
	using com.TalnoNor.Trading.cache;

	/// <summary>
	/// The ticket under the names the option paper book fills it by before it stages each paper
	/// (PrepareOrders) and sends them all (Submit(parameters)).
	/// </summary>
	public partial class OrderTicket
	{

		/// <summary>
		/// A paper's cash amount and its permission to trade the instrument outside the trading hours;
		/// they stay with the staged order (the order message this ticket builds has no field for them).
		/// </summary>
		public double? CashQuantity { get; set; }

		public bool? ExtraFlag { get; set; }

		/// <summary>Prepare with the client settings of the user's session settings.</summary>
		public bool PrepareRequest(SessionSettings settings, bool priceRequired = true)
		{
			return Prepare(settings?.Client, priceRequired);
		}
	}
}
