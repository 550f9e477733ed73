// Names that mean TooltipManager everywhere in the terminal and are declared nowhere under that name.
global using TooltipManager = TooltipTypes.TooltipManager;
