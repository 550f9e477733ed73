using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Panels
{
	/// <summary>
	/// The ladder view's own parts: the order entry docked at its right, the two toolbar buttons that compress the
	/// spread and show or hide that order entry, and the items of its menu (the column manager and the switches of
	/// the ladder's spread, bars, price labels and day high/low).
	/// </summary>
	internal partial class LadderViewPanel
	{
		private OrderEntry.PortfolioOrderEntryPanel advancedOrderEntryPanel;

		private AdvancedButton compressSpreadButton;
		private AdvancedButton buttonOrderEntry;

		private ChartMenuItem columnManager;
		private ToolStripMenuItem compressSpread;
		private ToolStripMenuItem fullCellBars;
		private ToolStripMenuItem antagonisticSizeBars;
		private ToolStripMenuItem prevSettlementPricePopup;
		private ToolStripMenuItem settlementPricePopup;
		private ToolStripMenuItem dayHighLowPopup;

		// The panel's hotkey actions (GetActions), as the orders and positions panels keep theirs.
		private System.Collections.Generic.List<AccountSelection.ActionInfo> actions;
	}
}
