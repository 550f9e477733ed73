/*
 * Supplies the received-by choices for a combo box and resolves the received-by value of an order
 * or change, filling in the fixed value 8 when none is given and the current user may use the
 * dealer-admin function.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using fz;
using hr;

namespace Trading.Orders
{
	public class ReceivedByOptions
	{
		public static bool IsDealerAdmin()
		{
			// Requires TradeApplication.Instance and its TradeManager to be set.
			return TradeHistory.TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_DEALER_ADMIN");
		}

		public static List<Utils.ComboItem> GetReceivedByItems()
		{
			// Items appear in this order, and each shows the enum's description and carries the
			// enum's integer value.
			return new List<Utils.ComboItem>
			{
				new Utils.ComboItem(GetChoiceText(MessengerType.Unspecified), (int)MessengerType.Unspecified),
				new Utils.ComboItem(GetChoiceText(MessengerType.Voice), (int)MessengerType.Voice),
				new Utils.ComboItem(GetChoiceText(MessengerType.Symphony), (int)MessengerType.Symphony),
				new Utils.ComboItem(GetChoiceText(MessengerType.Email), (int)MessengerType.Email),
				new Utils.ComboItem(GetChoiceText(MessengerType.Bloomberg), (int)MessengerType.Bloomberg),
				new Utils.ComboItem(GetChoiceText(MessengerType.ReutersMessenger), (int)MessengerType.ReutersMessenger),
				new Utils.ComboItem(GetChoiceText(MessengerType.ResultOfOptionExpiry), (int)MessengerType.ResultOfOptionExpiry),
				new Utils.ComboItem(GetChoiceText(MessengerType.OptionExercise), (int)MessengerType.OptionExercise),
				new Utils.ComboItem(GetChoiceText(MessengerType.CorporateAction), (int)MessengerType.CorporateAction),
				new Utils.ComboItem(GetChoiceText(MessengerType.TT), (int)MessengerType.TT),
				new Utils.ComboItem(GetChoiceText(MessengerType.CQG), (int)MessengerType.CQG),
				new Utils.ComboItem(GetChoiceText(MessengerType.Other), (int)MessengerType.Other),
				new Utils.ComboItem(GetChoiceText(MessengerType.Realtick), (int)MessengerType.Realtick)
			};
		}

		public static string GetChoiceText(MessengerType choice)
		{
			return global::Core.Enums.EnumDescriptionExtensions.GetDescription<MessengerType>(choice);
		}

		public static int? ResolveReceivedBy(App.Messages.OrderMessageBase pTable)
		{
			// Reads the message's Sequence field as the received-by value.
			return ApplyDefaultReceivedBy(pTable.Sequence);
		}

		public static int? ResolveReceivedBy(OrderTypes.ModifyOrderData mod)
		{
			// A null modifier gives null without the dealer-admin default. The value comes from
			// the change's ReceivedBy.
			return mod == null ? null : ApplyDefaultReceivedBy(mod.ReceivedBy);
		}

		private static int? ApplyDefaultReceivedBy(int? inputReceivedBy)
		{
			// A given value, 0 included, is returned unchanged, and the dealer-admin check runs
			// only for null input. Example: null for a dealer admin gives 8, while null for anyone
			// else stays null.
			return !inputReceivedBy.HasValue && IsDealerAdmin() ? 8 : inputReceivedBy;
		}
	}
}
