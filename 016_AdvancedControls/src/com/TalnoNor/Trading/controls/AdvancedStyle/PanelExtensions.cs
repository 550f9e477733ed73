using System.Windows.Forms;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
	/// <summary>
	/// The method form the order entry's layout code uses for a plain panel's child controls (the
	/// scrollable panel's own GetControls, its content's controls, wins for it).
	/// </summary>
	public static class PanelExtensions
	{
		public static Control.ControlCollection GetControls(this Panel panel) => panel.Controls;
	}
}
