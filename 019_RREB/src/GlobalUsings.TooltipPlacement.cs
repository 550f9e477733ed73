// the side a tooltip opens on is AdvancedControls.TooltipPlacement; 015 names it TooltipDirection2.
global using TooltipDirection2 = AdvancedControls.TooltipPlacement;
