// Names that mean RefreshHandler everywhere in the terminal and are declared nowhere under that name.
global using RefreshHandler = AdvancedControls.RefreshHandler;
