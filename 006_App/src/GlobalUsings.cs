// Names that mean the same class in every file of the plug-in and are declared nowhere.
global using MessageProcessor2 = App.Trading.Gateway.ZaltalixGateway;
// The vendor contract the terminal loads the plug-in through (018 Connections): the plug-in's own names for it.
global using IVendorStream = Connections.ConnectionEndpoint;
global using IVendorBase = Connections.TradeSession;
global using IQuoteStream = Connections.IQuoteSession;
global using IHistoryProvider = Connections.VendorConnection2;
global using IMessageListener = App.Alerts.ConnectionBase;
global using ConnectResult = Connections.StatusBase;
global using ConnectParams = Connections.ParamsBase;
global using VendorMessageHandler = Connections.ConnectionMessageHandler;
global using MessageSndRcvHandler = Connections.TraceMessageHandler;
global using MessageKind = com.TalnoNor.Trading.util.MessageFlow;
global using VendorMessageBase = Connections.TerminalMessage;
global using OrderResult = Connections.OrderResult;
global using CancelOrderRequest = App.Messages.GroupedOrderMessage;
global using ReplaceOrderRequest = App.Messages.ModifyOrderMessage;
global using ClosePositionRequest = App.Messages.OrderDetailsMessage;
global using HistoryItem = Charting3.BaseInterval;
global using IHistoryCacheHost = Trading.History.IReloadHistoryProvider;
global using ReloadHistoryIdCache = Trading.History.ReloadRequestTracker;
// The settings one stream connects with, by the session's and the socket's name for them.
global using ConnectionParameters = App.Trading.Gateway.ConnectionSettings;
// The per-server processor, by the name the history loader and the session-less requests give it.
global using SessionLessContext = App.Trading.Gateway.ZaltalixGateway;
