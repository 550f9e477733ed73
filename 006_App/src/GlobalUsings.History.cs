// The description of a history (018 TradeHistory.HistoryDescription) as the history loader's files
// (App/Messaging/BusinessLogic.cs, SocketConnector.History.cs) name it without its namespace.
global using HistoryDescription = TradeHistory.HistoryDescription;
