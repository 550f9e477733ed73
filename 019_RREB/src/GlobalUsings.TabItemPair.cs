// Names that mean AdvancedControls.TabItemPair (what AdvancedTabStrip.SelectedTabChanged hands its handlers: the
// tab left and the tab selected) everywhere in the terminal and are declared nowhere under that name.
global using TabChangedEventArgs = AdvancedControls.TabItemPair;
