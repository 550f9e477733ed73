using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderEntry2;

namespace OrderEntry
{
	/// <summary>
	/// The parts of the order entry its pieces use and no piece declares: the display mode, the settings source,
	/// the info strips under the inputs, the sections the entry opens at its side (not built in this rendering:
	/// their lines are guarded), the saved advanced parameters, the tag and notify inputs, the focus target and
	/// the pending requests.
	/// </summary>
	public partial class AdvancedOrderEntry
	{
		// The display mode the entry started in (Utils.DefaultDisplayMode).
		private int currentDisplayMode;

		// The commission input and the side sections: not built in this rendering (null; every use is guarded).
		private CommissionControl commissionControl;
		private ExpandablePanel sidePanel;
		private ExpandablePanel advancedEditor;
		private OrderInfoStrip riskInfoPanel;
		private AdvancedControls.AdvancedCheckBox loaSwitch;
		private Control OrderEntryParametersControl;
		private IDisposable spread_Greeks_Urls;
		private IDisposable roundingLotsProvider;

		private TradingIdeas2.ExpiryInfoPanel expiryInfoStrip;

		/// <summary>
		/// The order's expiry line under the inputs (the idea card's expiry row, which reads the order's time in force
		/// and expiry: shown for a date / date-and-time validity; created and added at its first use).
		/// </summary>
		private TradingIdeas2.ExpiryInfoPanel expiryInfoPanel
		{
			get
			{
				if (expiryInfoStrip == null)
				{
					expiryInfoStrip = new TradingIdeas2.ExpiryInfoPanel(() => OrderEntryState) { Name = "expiryInfoPanel" };
					Controls.Add(expiryInfoStrip);
				}
				return expiryInfoStrip;
			}
		}

		private readonly SymbolInfoPanel symbolInfoStrip = new SymbolInfoPanel();

		// The view menu's "show the info block all the time" item and the VWAP strip's real-time switch.
		private readonly ToolStripMenuItem infoBlockMenuItem = new ToolStripMenuItem();
		private readonly AdvancedRadioButton realtimeRadioButton = new AdvancedRadioButton();

		// The route the order types are checked for (none chosen: the order type's default).
		private string _destination;

		// The advanced parameters an order brought (ApplyOrderParameters); PopulateAdvancedControls restores their
		// values when the order type, instrument and account match.
		private OrderValidationContext advancedParamSet;

		// The order's tag (no tag input is laid out in this rendering: the tag is empty).
		private readonly AdvancedTextBox _tagTextBox = new AdvancedTextBox();

		private bool settingsSourceReleased;

		/// <summary>The session's order entry settings the entry follows (none once the entry is disposed).</summary>
		private OrderEntrySettings _settingsSource
		{
			get { return settingsSourceReleased ? null : sessionSettings?.GetOrderEntrySettings(); }
			set { settingsSourceReleased = value == null; }
		}

		// The order is not a basket order.
		private bool orderBasket;

		/// <summary>The instrument the saved layout named (set in the selector by Populate).</summary>
		private LorbeVik.Cache.Instruments.InstrumentDescription restoredSymbol;

		/// <summary>The control focused when no input is named: the quantity.</summary>
		private Control defaultFocusControl => lotsInput;

		/// <summary>The margin recalculation waiting for the next GUI tick.</summary>
		private PendingRequestSet pendingRequests => new PendingRequestSet(() =>
		{
			recalculationPending = false;
			recalculationForced = false;
			marginRequestCancellation?.Cancel();
		});

		/// <summary>Starts the new account's figures (the margin request) in the background.</summary>
		private void StartAsync()
		{
			RequestRecalculation(true);
		}
	}
}
