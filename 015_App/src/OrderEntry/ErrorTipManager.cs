using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace OrderEntry
{
	/// <summary>
	/// The error tips of the order panels' inputs: a tooltip with a title, an icon and the error's text on the input
	/// (shown at once when asked); ClearError takes it away.
	/// </summary>
	public static class ErrorTipManager
	{
		private static readonly ConditionalWeakTable<Control, ToolTip> tips = new ConditionalWeakTable<Control, ToolTip>();

		public static void SetError(Control control, string title, string text, ErrorTipIcon icon, bool showNow)
		{
			if (control == null)
				return;
			ToolTip tip = tips.GetValue(control, c => new ToolTip());
			tip.ToolTipTitle = title ?? string.Empty;
			tip.ToolTipIcon = icon == ErrorTipIcon.Error ? ToolTipIcon.Error : icon == ErrorTipIcon.Warning ? ToolTipIcon.Warning : icon == ErrorTipIcon.Info ? ToolTipIcon.Info : ToolTipIcon.None;
			tip.SetToolTip(control, text);
			if (showNow && control.IsHandleCreated && control.Visible)
				tip.Show(text, control, 0, control.Height);
		}

		public static void ClearError(Control control)
		{
			ToolTip tip;
			if (control == null || !tips.TryGetValue(control, out tip))
				return;
			tip.Hide(control);
			tip.SetToolTip(control, null);
		}
	}
}
