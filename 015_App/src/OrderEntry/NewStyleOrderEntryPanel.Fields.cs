using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderEntry2;

namespace OrderEntry
{
	/// <summary>
	/// The chart order entry's controls and state: the order-mode and quick trading buttons it creates,
	/// the quantity bar attached to it, the order types and actions allowed for the current symbol and
	/// account, and the order entry's controls under the names this panel gives them.
	/// </summary>
	public partial class NewStyleOrderEntryPanel
	{
		protected Panel orderModePanel;
		protected AdvancedButton singleOrderButton;
		protected AdvancedButton ocoOrderButton;
		protected AdvancedButton sellMarketButton;
		protected AdvancedButton buyMarketButton;
		protected AdvancedButton sellBidButton;
		protected AdvancedButton buyAskButton;
		protected AdvancedButton addAskButton;
		protected AdvancedButton addBidButton;
		protected AdvancedButton closePositionsButton;
		protected AdvancedButton reversePositionsButton;
		protected AdvancedButton cancelAllButton;
		protected AdvancedButton cancelAsksButton;
		protected AdvancedButton cancelBidsButton;
		private OrderEntry2.ChartQuantityBarControl chartQuantityBar;

		private bool isTifVisible;
		private bool populatingTifs;
		protected bool isOcoAllowed;
		private bool isOcoDisabled;
		protected bool isMarketAllowed;
		protected bool isLimitAllowed;
		private bool isStopAllowed;
		private bool isStopLimitAllowed;
		private bool canCancelSellOrders;
		private bool canCancelBuyOrders;
		private bool canReversePositions;
		private bool canClosePositions;
		private DateTime expireTime;
	}
}
