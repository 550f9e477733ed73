// Names that mean ILocalizable everywhere in the terminal and are declared nowhere under that name.
global using ILocalizable = Charting.ILocalizable;
global using ILocalizeControl = Charting.ILocalizable;
global using ITerminalLocalizationAware = Charting.ILocalizable;
