// Names that mean AdvancedPanel everywhere in the terminal and are declared nowhere under that name.
global using AdvancedPanel = AdvancedControls.AdvancedPanel;
