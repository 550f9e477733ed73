namespace OrderEntry
{
	/// <summary>The order entry controls' subscription to theme changes, under the name they call it by.</summary>
	internal static class ThemeManagerExtensions
	{
		/// <summary>Registers a handler the theme manager calls after each theme change (AddThemeChangedHandler).</summary>
		public static void ThemeChanged(this App.Runtime.ThemeManager manager, System.Delegate handler)
		{
			manager.AddThemeChangedHandler(handler);
		}
	}
}
