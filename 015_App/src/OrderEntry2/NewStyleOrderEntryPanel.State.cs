using System;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The order entry's state: which order-mode and position/order buttons it offers and may use,
	/// the chosen expiry, where orders are placed from, the refresh callback and the attached
	/// quantity bar.
	/// </summary>
	partial class NewStyleOrderEntryPanel
	{
		private bool isOcoAllowed;
		private bool showClosePositionsButton;
		private bool showReversePositionsButton;
		private bool showCancelAllButton;
		private bool showCancelBidsButton;
		private bool showCancelAsksButton;
		private bool canCancelSellOrders;
		private bool canCancelBuyOrders;
		private bool canReversePositions;
		private DateTime selectedExpireTime;
		private PlacedFrom orderPlacedFrom;
		private PlacedFrom chartPlacedFrom;
		private Localization.RefreshCallback refreshHandler;
		private OrderEntry.SingleOcoEntryPanel attachedQuantityBar;
	}
}
