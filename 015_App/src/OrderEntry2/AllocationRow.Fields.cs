using com.TalnoNor.Trading.controls.element;

namespace OrderEntry2
{
	/// <summary>
	/// The allocation-type text of a MAM group row.
	/// </summary>
	public partial class AllocationRow
	{
		private string allocationType;
	}

	/// <summary>
	/// The status bar's id, the width its panels take together and the panel under the pointer.
	/// </summary>
	public partial class StatusBarControl
	{
		private string guid;
		private int totalWidth;
		private NewStatusBarPanelBase hoveredPanel;

		internal static System.Drawing.Brush TextBrush => defaultTextBrush;

		internal static System.Drawing.Brush HoverTextBrush => defaultTextHoverBrush;
	}
}
