namespace OrderTypes
{
	using System.Collections.Generic;
	using App.Messages;
	using Charting;
	using Dialogs;
	using TradeHistory;
	using com.TalnoNor.Trading.util;

	/// <summary>
	/// Asks the user before a strategy places, cancels or closes, while order confirmation is on
	/// (Utils.SilentConfirmation, the switch the order ticket reads; the dialog's "show next time"
	/// box turns it off). With confirmation off every action goes ahead, and so does every action of a
	/// back test (an instrument of the TESTER route: the simulated server's orders).
	/// </summary>
	public class TradeActionConfirmer
	{
		public static readonly TradeActionConfirmer Instance = new TradeActionConfirmer();

		public bool ConfirmPlaceOrder(TradeActionRequest request)
		{
			if (request == null || request.Instrument == null)
			{
				return false;
			}
			string text = string.Format("{0} {1} {2} {3}",
				ActiveTradeManager.GetOrderSideName(request.Side ?? 10000),
				request.Quantity ?? 0d,
				request.Instrument.ShortName,
				request.Price.HasValue ? request.Instrument.formatPrice(request.Price.Value, true) : string.Empty);
			return Ask(text, "screen.confirmation.PlaceOrder.Message", "screen.confirmation.PlaceOrder", request.Instrument, request.Account);
		}

		public bool ConfirmCancelOrder(ProtectiveOrder order, ActiveTradeManager.PlacedFrom placedFrom)
		{
			if (order == null)
			{
				return false;
			}
			return Ask(order.PositionId + " " + order.InstrumentDisplayName, "screen.confirmation.CancelOrder.Message", "screen.confirmation.CancelOrder", order.Instrument, order.Account);
		}

		public bool ConfirmCancelPosition(Position2 position, double lots, ActiveTradeManager.PlacedFrom placedFrom)
		{
			if (position == null)
			{
				return false;
			}
			return Ask(position.PositionId + " " + position.InstrumentDisplayName, "screen.confirmation.ModifyPosition.Message", "screen.confirmation.ModifyPosition", position.Instrument, position.Account);
		}

		/// <summary>
		/// The close requests of all positions of an account.
		/// </summary>
		public bool ConfirmCancelOrders(List<OrderDetailsMessage> positions, DataCache2 dataCache)
		{
			if (positions == null || positions.Count == 0)
			{
				return false;
			}
			List<string> ids = new List<string>();
			foreach (OrderDetailsMessage position in positions)
			{
				ids.Add(position.Comment);
			}
			return Ask(string.Join(", ", ids), "screen.confirmation.ModifyPosition.Message", "screen.confirmation.ModifyPosition", null, positions[0].Account);
		}

		private static bool Ask(string what, string messageKey, string captionKey, IInstrument instrument, com.TalnoNor.Trading.cache.Account account)
		{
			if (!Utils.SilentConfirmation || (instrument != null && instrument.RouteName == LorbeVik.Cache.Routes.RouteNames.TESTER.ToString()))
			{
				return true;
			}
			bool showNext = Utils.SilentConfirmation;
			bool confirmed = MessageBoxes.ShowMessageThreadSafe(Localization2.Translate(messageKey) + " " + what, Localization2.Translate(captionKey), PromptButtons.YesNo, ref showNext, instrument, account) == PromptResult.Yes;
			Utils.SilentConfirmation = showNext;
			return confirmed;
		}
	}
}
