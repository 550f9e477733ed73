namespace Core2
{
	/// <summary>
	/// A handler run after every theme switch (the theme context takes any parameterless delegate: ThemeManager's
	/// AddThemeChangedHandler), as the news panel registers its theme resources.
	/// </summary>
	public delegate void ThemeChangedHandler();
}
