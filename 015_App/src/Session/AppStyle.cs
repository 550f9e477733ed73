namespace Session
{
	/// <summary>
	/// The program's theme (App.Runtime.ThemeManager: its current theme and its theme-change handlers) under the name the
	/// dividends table and the option chain reach it by.
	/// </summary>
	public static class AppStyle
	{
		public static App.Runtime.ThemeManager GetInstance()
		{
			return App.Runtime.ThemeManager.GetInstance();
		}

		/// <summary>
		/// The theme's fonts and colours as the certificate and order-modify screens reach them (Get().Fonts(),
		/// GetCurrent().Theme.Colors): AppHost.AppContext2, the program's theme facade with those two members.
		/// </summary>
		public static AppHost.AppContext2 Get()
		{
			return AppHost.AppContext2.GetInstance();
		}

		public static AppHost.AppContext2 GetCurrent()
		{
			return AppHost.AppContext2.GetInstance();
		}

		/// <summary>A closed outline of the rectangle with the given corners rounded by the radius (ThemeManager.CreateRoundedPath).</summary>
		public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedRectanglePath(System.Drawing.Rectangle rect, int radius, App.Runtime.ResourceFlags corners, bool isFill)
		{
			return App.Runtime.ThemeManager.CreateRoundedPath(rect, radius, corners, isFill);
		}
	}
}
