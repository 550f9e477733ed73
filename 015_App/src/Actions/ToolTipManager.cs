using System.Windows.Forms;

namespace Actions
{
	/// <summary>
	/// The program's tooltip window (AdvancedControls.ToolTipForm, the one instance), as the script data edit form asks
	/// whether a tooltip is showing before it closes on losing activation.
	/// </summary>
	public static class ToolTipManager
	{
		public static Form ToolTip
		{
			get { return AdvancedControls.ToolTipForm.Instance; }
		}
	}
}
