namespace Localization
{
	/// <summary>
	/// A component that redraws itself when the theme changes (ThemeChanged), under the name
	/// the chart zoom host, the option chain and the market depth panel list among their bases.
	/// </summary>
	public interface IThemedComponent : Resources.IThemeable
	{
	}
}
