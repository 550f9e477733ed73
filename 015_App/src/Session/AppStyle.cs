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

		/// <summary>A closed outline of the rectangle with the given corners rounded by the radius (ThemeManager.CreateRoundedPath).</summary>
		public static System.Drawing.Drawing2D.GraphicsPath CreateRoundedRectanglePath(System.Drawing.Rectangle rect, int radius, App.Runtime.ResourceFlags corners, bool isFill)
		{
			return App.Runtime.ThemeManager.CreateRoundedPath(rect, radius, corners, isFill);
		}
	}
}
