// The other names of TradeHistory.SubscriptionSource.
global using SubscriptionMode = TradeHistory.SubscriptionSource;
