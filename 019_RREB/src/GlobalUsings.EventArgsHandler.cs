// Names that mean AdvancedControls.EventArgsHandler (the handler of AdvancedTabStrip.SelectedTabChanged, which
// gets the tab left and the tab selected) everywhere in the terminal and are declared nowhere under that name.
global using TabChangedHandler = AdvancedControls.EventArgsHandler;
