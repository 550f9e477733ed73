namespace OrderEntry
{
	/// <summary>
	/// The order entry's options, submit state and margin calculator, which its handlers update under
	/// these names: the options hold the care flags and the skip switches; the submit state is shown
	/// on the buy and sell side buttons; the margin calculator hands its recalculation to this
	/// entry's own margin request (RequestRecalculation). The two are made on first use.
	/// </summary>
	public partial class AdvancedOrderEntry
	{
		private readonly OrderEntryOptions orderOptions = new OrderEntryOptions();

		// The toolbar the other rendering docks at the entry's side (with its side panel): this
		// entry builds none, so it stays null and the layout gives it no width.
		private System.Windows.Forms.Control sideToolbar;

		// The order-type list is hidden while it holds no type (none allowed): RefreshOrderTypes
		// reads it before and after rebuilding the list to tell when the types come back.
		private bool orderTypesHidden => orderTypeComboBox == null || orderTypeComboBox.Items.Count == 0;

		// The entry modifies an existing order or position (the modify panels' kinds).
		private bool isModifyMode => OrderEntryPanelType == OrderEntryPanelKind.MODIFY || OrderEntryPanelType == OrderEntryPanelKind.ModifyPosition;

		private OrderSubmitState submitState;

		private OrderSubmitState submitPanel
		{
			get { return submitState ?? (submitState = new OrderSubmitState(() => buySideCheckBox, () => sellSideCheckBox)); }
		}

		// The entry's own state flags: the last quote gave no spread (noQuote); the parameters are being
		// re-read for the account (IsProcessAccountProps) from a saved layout (customSaveLayoutLabel).
		// checkTradingStatus (re-read the trading status when a quote has no prices), isAlgoOrder
		// (an order handed out is an algo order) and forceFullUpdate (an order-type change rebuilds
		// all defaults) are off: nothing in this entry switches them on.
		private bool noQuote;
		private bool IsProcessAccountProps;
		private string customSaveLayoutLabel;
		private bool checkTradingStatus;
		private bool isAlgoOrder;
		private bool forceFullUpdate;

		// The two-tone separator strip the wider layouts draw under the disclosed-quantity row; this
		// entry's layout keeps it hidden (UpdateControls) and themes it with the window's separator
		// colours.
		private readonly AdvancedControls.AdvancedPanel separatingPanel = new AdvancedControls.AdvancedPanel();

		private MarginRecalculation marginRecalculation;

		private MarginRecalculation marginCalculator
		{
			get { return marginRecalculation ?? (marginRecalculation = new MarginRecalculation(() => RequestRecalculation(false))); }
		}
	}
}
