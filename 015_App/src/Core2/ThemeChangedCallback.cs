namespace Core2
{
	/// <summary>
	/// A handler run after every theme switch (any parameterless delegate, as ThemeChangedHandler), as the chart
	/// panel reloads its icons.
	/// </summary>
	public delegate void ThemeChangedCallback();
}
