using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;

namespace com.TalnoNor.Trading.controls.element
{
	/// <summary>
	/// Stand-in for the trading lock window the status bar's lock button opens (a WPF window in the original): a plain
	/// confirmation that locks or unlocks the user's trading lock. The server's password lock (one-time password) is
	/// not lifted here: that needs the password the original window asks for, so the window only says trading is
	/// locked. Returns true when the user confirmed a change, false otherwise.
	/// </summary>
	public static class UnlockTradingScreenWPF
	{
		public static bool? ShowDialogScreen(Rectangle buttonBounds)
		{
			string lockText = Charting.Localization2.Translate("NewStatusBar.TradingLockPanelForStatusBar.LockTooltip");
			string unlockText = Charting.Localization2.Translate("NewStatusBar.TradingLockPanelForStatusBar.UnlockTooltip");
			if (Utils.IsEnabled)
			{
				MessageBox.Show(unlockText, global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			bool locked = Utils.IsOverrideActive;
			DialogResult answer = MessageBox.Show(locked ? unlockText : lockText, global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
			if (answer != DialogResult.OK)
			{
				return false;
			}
			Utils.IsOverrideActive = !locked;
			return true;
		}
	}
}
