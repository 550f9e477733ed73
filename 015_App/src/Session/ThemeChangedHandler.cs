namespace Session
{
	/// <summary>
	/// A handler run after every theme switch (the theme manager takes any parameterless delegate), as the dividends
	/// table reloads its brushes.
	/// </summary>
	public delegate void ThemeChangedHandler();
}
