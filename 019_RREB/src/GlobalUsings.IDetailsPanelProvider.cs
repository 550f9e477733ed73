// Names that mean IDetailsPanelProvider everywhere in the terminal and are declared nowhere under that name.
global using IDetailsPanelProvider = App.Panels.IDetailsPanelProvider;
