// Quote subscription kinds under the names the instrument and quote caches give them.
// Kept apart from GlobalUsings.cs so that these compile (or not) with their own targets.
global using QuoteFlag = TradeHistory.SubscriptionFlags;
global using InstrumentEvent = TradeHistory.SubscriptionFlags;
global using SubscriptionMode = TradeHistory.SubscriptionSource;
global using IQuoteSubscriber = App.Alerts.IListenerBase;
