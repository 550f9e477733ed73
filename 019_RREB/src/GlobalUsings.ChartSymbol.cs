// Names that mean ChartSymbol everywhere in the terminal and are declared nowhere under that name.
global using ChartSymbol = App.Panels.ChartSymbol;
