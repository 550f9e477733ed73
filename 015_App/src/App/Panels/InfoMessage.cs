using System.Windows.Forms;
using com.TalnoNor.Trading.controls.element;
using OrderEntry2;

namespace App.Panels
{
	/// <summary>
	/// Shows a piece of information (the full logs panel's route, account and symbol details) in the program's
	/// message box.
	/// </summary>
	public static class InfoMessage
	{
		public static void Show(string text)
		{
			AdvancedMessageBox.ShowWithFocus(text, "Info", MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information);
		}
	}
}
