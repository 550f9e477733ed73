// the per-state styles a button applies (AdvancedButton.ApplyStyles) are AdvancedControls.ButtonStyleMap;
// the panels name it ButtonStyle2.
global using ButtonStyle2 = AdvancedControls.ButtonStyleMap;
