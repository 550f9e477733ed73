// The other names of TradeHistory.SubscriptionFlags.
global using QuoteFlag = TradeHistory.SubscriptionFlags;
global using InstrumentEvent = TradeHistory.SubscriptionFlags;
global using ChartPane = TradeHistory.SubscriptionFlags;
