namespace Session
{
	/// <summary>
	/// The program's theme (App.Runtime.ThemeManager: its current theme and its theme-change handlers) under the name the
	/// dividends table and the option chain reach it by.
	/// </summary>
	public static class AppStyle
	{
	}
}
