// The other names of TradeHistory.TradingDataManager.
global using MultiDataCache = TradeHistory.TradingDataManager;
