using System.Windows.Forms;
using com.TalnoNor.Trading.util;

namespace Positions
{
	/// <summary>
	/// What the positions and orders panels ask of the position's modify / close screen: the position, whether
	/// it opens to modify or to close and what it may do, where the request comes from (panel, placement source,
	/// control to focus), the SL/TP preset and offset of a quick SL/TP, grouping, the quantity checks and the
	/// quantity to close. The panels name some of them twice (ByGroup / IsByGroup, SltpOptions / SltpSelection,
	/// ProductTypeQtySelected / IsProductTypeQty, SourcePanel / Owner): each pair is one value.
	/// </summary>
	public class PositionActionArgs
	{
		public OrderTypes.Position2 Position { get; set; }

		public bool IsModify { get; set; }

		public bool CanModify { get; set; }

		public bool CanClose { get; set; }

		public bool CloseMode { get; set; }

		public Control Owner { get; set; }

		public double Offset { get; set; }

		public bool ByGroup { get; set; }

		public OrderEntry.QuickSlTpParams SltpSelection { get; set; }

		/// <summary>True: the screen opens modal; else beside the panel.</summary>
		public bool ShowDialog { get; set; }

		public bool ProductTypeQtySelected { get; set; }

		public bool CheckQuantity { get; set; }

		public PlacedFrom PlacedFrom { get; set; }

		public string FocusControl { get; set; }

		public bool ShowNextTimeCheckbox { get; set; }

		public bool IgnoreLockTrading { get; set; }

		public double? QuantityToClose { get; set; }
	}
}
