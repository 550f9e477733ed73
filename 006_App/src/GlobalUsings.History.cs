// Names the history loader's files (App/Messaging/BusinessLogic.cs, SocketConnector.History.cs) give types that
// stand elsewhere under other names: the instrument of a request (Trading.Orders.IInstrument), the trace of a
// history request (App.Messaging.TraceLog), the full log's listeners (App.Content2.ContentRegistry).
global using StaticParamsMessage = Trading.Orders.IInstrument;
global using Instrument = Trading.Orders.IInstrument;
global using Log = App.Messaging.TraceLog;
global using FullLogSettings = App.Content2.ContentRegistry;
// The level of a logged error and of a notice (018 cr.LogLevel, cr.MessageKind).
global using LogSeverity = cr.LogLevel;
global using NoticeLevel = cr.MessageKind;
// The history reload id request and its answer (018 Connections.TradeMessage2: the history params, the request id and the
// answer; Trading.History.ReloadHistoryId) and the description of a history (018 TradeHistory.HistoryDescription).
global using GetReloadHistoryRequestIdMsg = Connections.TradeMessage2;
global using ReloadHistoryIdInfo = Trading.History.ReloadHistoryId;
global using HistoryDescription = TradeHistory.HistoryDescription;
// A part of a report answer (code 473, made by the decoder as 018 App.Alerts.ReportGroupResponseMessage; the report
// service gathers the parts and the report is built from them).
global using FinalizableMessage = App.Alerts.ReportGroupResponseMessage;
