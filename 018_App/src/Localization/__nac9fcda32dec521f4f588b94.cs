namespace Localization
{
	/// <summary>
	/// A component that redraws itself when the theme changes (ThemeChanged), under the hashed name
	/// the chart zoom host, the option chain and the market depth panel list among their bases.
	/// </summary>
	public interface __nac9fcda32dec521f4f588b94 : Resources.IThemeable
	{
	}
}
