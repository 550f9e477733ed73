using System.Windows.Forms;

namespace Screens
{
	/// <summary>
	/// The program's look for the menus and tool strips: once the main window has applied its theme, every
	/// menu, context menu and tool strip is drawn by the themed renderer (App.Runtime.ThemedMenuRenderer),
	/// which takes its colours from the current theme.
	/// </summary>
	internal static class LookAndFeel
	{
		public static void Load()
		{
			ToolStripManager.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
		}
	}
}
