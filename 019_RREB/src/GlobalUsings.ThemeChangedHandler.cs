// the callback a control registers to hear of a theme change is AppHost.ThemeChangedHandler; most files
// name it without its namespace.
global using ThemeChangedHandler = AppHost.ThemeChangedHandler;
