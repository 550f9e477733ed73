// TradeHistory.DataCache2 under its name, for the files that do not import its namespace.
global using DataCache2 = TradeHistory.DataCache2;
