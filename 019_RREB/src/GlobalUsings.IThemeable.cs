// Names that mean IThemeable everywhere in the terminal and are declared nowhere under that name.
global using IThemeable = Resources.IThemeable;
global using IThemeAware = Resources.IThemeable;
global using IThemeChanged = Resources.IThemeable;
global using IHaveThemeChanged = Resources.IThemeable;
global using IThemeSupport = Resources.IThemeable;
global using ISupportThemeChange = Resources.IThemeable;
global using IThemeChangeable = Resources.IThemeable;
global using IThemedControl = Resources.IThemeable;
