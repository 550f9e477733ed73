// Names that mean the session's instrument cache (App.DataSource.InstrumentCache) in the chart, declared nowhere under that name.
global using CalculatorCatalog = App.DataSource.InstrumentCache;
