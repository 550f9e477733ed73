// Names that mean the program's bordered and scrollable panels (016 AdvancedControls) everywhere in the terminal
// and are declared nowhere under those names.
global using BorderedPanel = AdvancedControls.AdvancedPanel;
global using AdvancedControlPanel = AdvancedControls.AdvancedScrollablePanel;
