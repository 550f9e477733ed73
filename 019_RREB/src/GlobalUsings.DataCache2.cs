// The other names of TradeHistory.DataCache2.
global using DataCache = TradeHistory.DataCache2;
global using DataCache2 = TradeHistory.DataCache2;
