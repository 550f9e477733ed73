// Names that mean IDockable everywhere in the terminal and are declared nowhere under that name.
global using IDockable = App.Panels.IDockable;
