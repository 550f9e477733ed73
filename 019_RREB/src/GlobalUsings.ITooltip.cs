// Names that mean the main window's notice (Resources.ITooltip: header, text, kind) and are declared nowhere under that name.
global using ITooltipInfo = Resources.ITooltip;
