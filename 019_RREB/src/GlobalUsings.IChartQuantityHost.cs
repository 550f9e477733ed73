// Names that mean IChartQuantityHost everywhere in the terminal and are declared nowhere under that name.
global using IChartQuantityHost = Infrastructure.IChartQuantityHost;
