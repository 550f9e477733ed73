// Names that mean IPanelProvider everywhere in the terminal and are declared nowhere under that name.
global using IPanelProvider = App.Panels.IPanelProvider;
