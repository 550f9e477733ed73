using System.Collections.Generic;

namespace Charting
{
	/// <summary>
	/// What the positions panel keeps locally for the selected positions: their borders (protective orders) and
	/// the pending cash orders; nothing is kept locally in this terminal, so both lists are empty.
	/// </summary>
	public class LocalSelectionStore
	{
		public List<OrderTypes.Position2> getBordersForSelectedPositions() => new List<OrderTypes.Position2>();

		public List<OrderTypes.ProtectiveOrder> getSelectedPendingCashOrders() => new List<OrderTypes.ProtectiveOrder>();
	}

	public partial class UserSession
	{
		public LocalSelectionStore getLocalStorageItem() => new LocalSelectionStore();
	}
}
