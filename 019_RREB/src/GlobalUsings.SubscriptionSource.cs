// The other names of TradeHistory.SubscriptionSource.
global using SubscriptionMode = TradeHistory.SubscriptionSource;
global using QuoteSubscriptionMode = TradeHistory.SubscriptionSource;
