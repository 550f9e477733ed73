using RssManagement;

namespace Charting
{
	/// <summary>
	/// The main window as the application context hands it to the panels (a piece of its own: the rest of
	/// the context does not depend on the main window).
	/// </summary>
	public partial class AppContext
	{
		/// <summary>
		/// The main window (null until it is made): the panels' and the settings screens' way to it.
		/// </summary>
		public static Screens.MainForm MainWindow
		{
			get { return Screens.MainForm.HasInstance ? Screens.MainForm.Instance : null; }
		}

		/// <summary>
		/// The GUI timer's tick of the window the context's panels are docked in (the main window's GuiTick1);
		/// a handler added before the main window exists is not kept.
		/// </summary>
		public event AdvancedControls.RefreshHandler GuiTick1
		{
			add
			{
				Screens.MainForm window = MainWindow;
				if (window != null)
				{
					window.GuiTick1 += value;
				}
			}
			remove
			{
				Screens.MainForm window = MainWindow;
				if (window != null)
				{
					window.GuiTick1 -= value;
				}
			}
		}

		/// <summary>
		/// The script IDE's program (EvoCode.exe beside the terminal) the main window starts; empty
		/// when it is not installed there.
		/// </summary>
		public static string EvoCodePath
		{
			get
			{
				string path = System.IO.Path.Combine(Charting.AppConfig.ApplicationFolder, Charting.AppConfig.MainExeName);
				return System.IO.File.Exists(path) ? path : string.Empty;
			}
		}

		/// <summary>
		/// The algo trader's settings ("algoTrader..." entries of program.ini), taken once from the
		/// first settings list the main window reads.
		/// </summary>
		public static System.Collections.ArrayList algoTraderProperties;
	}
}
