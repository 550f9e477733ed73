using System.Collections;

namespace AccountImport
{
	/// <summary>
	/// The advanced parameters of an order type: the items of the session's order type of that id (the shared
	/// set the order entries show), which the basket import fills in place.
	/// </summary>
	internal sealed class OrderParams
	{
		private OrderParams(ArrayList items)
		{
			Items = items ?? new ArrayList();
		}

		public ArrayList Items { get; private set; }

		public static OrderParams Get(int orderTypeId)
		{
			OrderTypes.OrderTypeBase orderType = global::Charting.UserSession.Current.OrderTypes?.GetOrderTypeById(orderTypeId);
			return new OrderParams(orderType?.Properties);
		}
	}
}
