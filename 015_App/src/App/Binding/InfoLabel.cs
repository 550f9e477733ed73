using System.Drawing;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Binding
{
	/// <summary>
	/// The small info mark the settings form puts at the right of an editor whose setting has an explanation:
	/// the theme's info icon, showing the explanation as a tooltip when the mouse rests on it.
	/// </summary>
	public class InfoLabel : AdvancedLabel
	{
		private const int IconSize = 16;

		public InfoLabel(string infoText)
		{
			AutoSize = false;
			Size = new Size(IconSize, IconSize);
			Image = ThemeManager.Instance.ActiveTheme.GetBitmap("common_icons.icon_info_default.png", false);
			Forms2.ToolTipService.Instance().SetToolTip(this, infoText, false, false);
		}
	}
}
