// Names that mean IThemeListener everywhere in the terminal and are declared nowhere under that name.
global using IThemeListener = Drawing.IThemeListener;
