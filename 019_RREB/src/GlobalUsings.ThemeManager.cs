// Names that mean ThemeManager everywhere in the terminal and are declared nowhere under that name.
global using ThemeManager = App.Runtime.ThemeManager;
