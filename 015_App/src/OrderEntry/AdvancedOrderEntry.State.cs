using AccountLookup;
using com.TalnoNor.Trading.cache;
using Instruments2;
using LorbeVik.Cache.Instruments;
using OrderSymbol = Trading.Orders.IInstrument;

namespace OrderEntry
{
	/// <summary>
	/// Whether the chosen instrument may be sold and bought on the chosen account, and the symbol and
	/// account chosen before the last change (a real switch clears the values tied to them).
	/// </summary>
	public partial class AdvancedOrderEntry
	{
		private bool isSellAllowed;
		private bool isBuyAllowed;
		private OrderSymbol previousSymbol;
		private Account previousAccount;

		// The asset balances the current operation and account trade from (handed to the SL/TP panel
		// and the quantity input), whether trailing stops are allowed for the symbol and account, and
		// the login of the account chosen last.
		private AssetBalance operationAssetBalance;
		private AssetBalance accountAssetBalance;
		protected bool isAllowTS;
		private string selectedAccountLogin;

		// The entry's own id (a new guid per entry, set by the constructor) and whether its
		// controls are blocked while an order is being sent (SetControlsBlocked).
		private string instanceId;
		private bool controlsBlocked;
		// The entry is loading (SetLoadingState: set by the constructor, cleared once the account data
		// has loaded); the layouts hide the submit row meanwhile.
		protected bool isLoading;

		// The last level-1 quote of the symbol, the latest quote kept for the next tick, and when
		// a fresh quote was asked for (a reply within a second refreshes the advanced controls).
		private com.TalnoNor.Trading.message.Quote1Message lastQuote;
		private com.TalnoNor.Trading.message.QuoteMessage pendingQuote;
		private System.DateTime? quoteRequestTime;

		// The session and its settings the constructor receives (the session's data caches, the
		// order-entry settings it listens to).
		protected Charting.UserSession app;
		private SessionSettings sessionSettings;

		// The position-size calculator the constructor creates (priceCalculator); the sizing piece
		// names it positionSizeCalculator.
		private Pricing.PriceCalculator priceCalculator;
	}
}
