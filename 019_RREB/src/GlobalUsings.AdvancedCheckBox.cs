// Names that mean AdvancedCheckBox everywhere in the terminal and are declared nowhere under that name.
global using AdvancedCheckBox = AdvancedControls.AdvancedCheckBox;
