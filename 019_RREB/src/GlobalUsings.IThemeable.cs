// Resources.IThemeable under its name, for the files that do not import its namespace.
global using IThemeable = Resources.IThemeable;
