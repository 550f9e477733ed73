// Names that mean IThemeable everywhere in the terminal and are declared nowhere under that name.
global using IThemeable = Resources.IThemeable;
global using IThemeAware = Resources.IThemeable;
