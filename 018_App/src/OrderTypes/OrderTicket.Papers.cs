namespace OrderTypes
{
	using System.Collections.Generic;
	using HistoryRequests2;
	using TradeHistory;
	using com.TalnoNor.Trading.cache;

	/// <summary>
	/// The ticket under the names the option paper book fills it by, and its way of sending several
	/// papers at once: each paper is prepared on the ticket and staged (PrepareOrders keeps a copy of
	/// the ticket's terms), then Submit(parameters) sends every staged order.
	/// </summary>
	public partial class OrderTicket
	{
		/// <summary>The orders staged for one Submit.</summary>
		public class SubmitParameters
		{
			/// <summary>The papers go to more than one account (set by the book; the accounts come from each ticket).</summary>
			public bool HasMultipleAccounts;

			internal readonly List<OrderTicket> Orders = new List<OrderTicket>();
		}

		public string GroupNames { get => GroupName; set => GroupName = value; }

		public System.DateTime ExpiryDate { get => ExpireDate; set => ExpireDate = value; }

		/// <summary>The market order's allowed slippage (Spread: 0 takes the account's spread price).</summary>
		public double Slippage { get => Spread; set => Spread = value; }

		public ProductType ProductKind { get => ProductType; set => ProductType = value; }

		/// <summary>The stop loss and take profit sent with the order.</summary>
		public OrderTriggerState Mode { get => BracketSettings; set => BracketSettings = value; }

		/// <summary>The OCO legs' settings.</summary>
		public ConditionSet Conditions { get => Modifier; set => Modifier = value; }

		public long OrderId { get => ClientNumber; set => ClientNumber = value; }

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

		/// <summary>Stages the order as the ticket holds it now; the ticket can then be filled anew.</summary>
		public SubmitParameters PrepareOrders(SubmitParameters submitOrderParameters, object oneClickTrading = null, object owner = null)
		{
			submitOrderParameters.Orders.Add((OrderTicket)MemberwiseClone());
			return submitOrderParameters;
		}

		/// <summary>
		/// Sends every staged order; true when there was one and each was sent.
		/// </summary>
		public bool Submit(SubmitParameters submitOrderParameters, bool isAsyncSubmit = true)
		{
			bool submitted = submitOrderParameters.Orders.Count > 0;
			foreach (OrderTicket order in submitOrderParameters.Orders)
			{
				submitted &= order.Submit(null, isAsyncSubmit, null);
			}
			return submitted;
		}
	}
}
