// Names the plug-in's files give Trading.History.IReloadHistoryProvider and that are declared nowhere under that name.
global using IHistoryCacheHost = Trading.History.IReloadHistoryProvider;
