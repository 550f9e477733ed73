using System.Collections.Generic;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderEntry2;

namespace OrderEntry
{
	/// <summary>
	/// The base panel's rows and controls under the names the position rendering gives them: the
	/// rows laid out (rowTops), the group that holds them, the number row's caption (order number,
	/// or the MAM group id when the position is modified for its group) and the group flag.
	/// </summary>
	public partial class ModifyOrderPanel3
	{
		private Dictionary<OrderPanelRow, int> controlsYCoords => rowTops;
		private GroupPanel panelEditable => mainGroupBox;
		private AdvancedLabel noLabel => orderNumberLabel;
		private bool isPammGroup => isByGroup;
		private bool isGroupModify => isByGroup;
		// The power-of-attorney row: the base panel lays out powerOfAttorneyPanel (full width, like
		// the product-type control) for this panel only, with its caption powerOfAttorneyLbl.
		private GroupPanel scrollableMainPanel => powerOfAttorneyPanel;
		private AdvancedLabel valueLabel => powerOfAttorneyLbl;

		// Held while the product-type confirmation runs; the position-removed handler waits on it,
		// so a removal notice cannot close the panel in the middle of the dialog.
		private readonly System.Threading.SemaphoreSlim waitHandle = new System.Threading.SemaphoreSlim(1);
	}
}
