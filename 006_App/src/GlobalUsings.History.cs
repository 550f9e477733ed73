// Names the history loader's files (App/Messaging/BusinessLogic.cs, SocketConnector.History.cs) give types that
// stand elsewhere under other names: the instrument of a request (Trading.Orders.IInstrument) and the description
// of a history (018 TradeHistory.HistoryDescription).
global using Instrument = Trading.Orders.IInstrument;
global using HistoryDescription = TradeHistory.HistoryDescription;
