// The per-connection data cache and the multi-connection manager under the names the program gives them.
// Kept apart from GlobalUsings.cs so that these compile (or not) with their own targets.
global using DataCache = TradeHistory.DataCache2;
global using MultiDataCache = TradeHistory.TradingDataManager;
