using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderEntry2;

namespace OrderEntry
{
	/// <summary>
	/// Controls of the order entry that its pieces name differently: the time-in-force combo the
	/// designer piece creates as tiffButtonList (its handlers are tiffButtonList_*) is _tifCombo and
	/// tifComboBox elsewhere; the power-of-attorney combo the designer piece lays out as
	/// powerOfAttorneyList is powerOfAttorneyComboBox where its value is read.
	/// </summary>
	public partial class AdvancedOrderEntry
	{
		protected AdvancedComboBox powerOfAttorneyList = new AdvancedComboBox();

		// The symbol lookup the construction piece creates as symbolsLookup.
		protected AccountLookup.AdvancedSymbolLookup symbolSelector
		{
			get { return symbolsLookup; }
		}

		protected LeverageListControl leverageControl
		{
			get { return advancedConditionsControl; }
		}

		// The symbol and account of the previous pass (ApplySymbolChange / ApplyAccountChange update them
		// after the order types are refreshed), under the names the parameter restore compares them by.
		protected global::Trading.Orders.IInstrument LatestSymb
		{
			get { return previousSymbol; }
		}

		protected com.TalnoNor.Trading.cache.Account LatestAccount
		{
			get { return previousAccount; }
		}

		// The order-type parameters kept per order type (storedOrderTypeProperties), which a symbol
		// switch clears.
		protected System.Collections.Generic.Dictionary<int, System.Collections.ArrayList> orderTypeParamsCache
		{
			get { return storedOrderTypeProperties; }
		}

		protected AdvancedLabel accountRiskLabel
		{
			get { return primaryPositionSizingRiskLabel; }
		}

		// The other risk measure (cash or percentage) and its derived value, beside the account risk.
		protected AdvancedLabel riskTypeLabel
		{
			get { return secondaryPositionSizingRiskLabel; }
		}

		protected AdvancedLabel riskResultLabel
		{
			get { return secondaryPositionSizingRiskResultLabel; }
		}

		// The overnight-execution switch the designer piece creates as overnightExecutionControl.
		protected OvernightExecutionControl overnightExecutionCheckBox
		{
			get { return overnightExecutionControl; }
		}

		/// <summary>The session settings the entry was created with (its constructor's argument).</summary>
		protected SessionSettings currentSessionSettings
		{
			get { return sessionSettings; }
		}

		/// <summary>
		/// The order is being sent: the builder's busy state (its BusyChanged, which SetControlsBlocked
		/// follows), under the name the modify screen reads before enabling its Modify button.
		/// </summary>
		public bool IsBusy => controlsBlocked;

		/// <summary>
		/// The login of the account the next PopulateAccounts selects (the order entry panel hands
		/// it the first linked account before populating).
		/// </summary>
		public string abxi
		{
			get { return selectedAccountLogin; }
			set { selectedAccountLogin = value; }
		}

		/// <summary>
		/// Asks for the margin/risk figures to be worked out again (= RequestRecalculation: only
		/// flags the request), as the chart panel does on each of its recalculations.
		/// </summary>
		public void Recalculate() { RequestRecalculation(); }

		/// <summary>
		/// Raised when the entry's Cancel button is pressed (before its dialog closes), so a host that
		/// shows the entry in a form of its own (the chart's order ticket) closes it.
		/// </summary>
		public event System.Action CancelRequested;
		public static bool CanChangeCloseReverseOrder => limitOrderButtonsVisible;

		/// <summary>
		/// Shows the symbol a linked panel sends: its instrument is looked up in the session's
		/// instrument cache (loaded when not held yet) and set in the symbol box (SetSymbol); a
		/// symbol that is not found leaves the entry as it is.
		/// </summary>
		public async System.Threading.Tasks.Task ChangeInstrumentAsync(LorbeVik.Cache.Instruments.InstrumentDescription symbol)
		{
			var instrument = await global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentAsync(symbol);
			if (instrument != null)
			{
				SetSymbol(instrument);
			}
		}
	}
}
