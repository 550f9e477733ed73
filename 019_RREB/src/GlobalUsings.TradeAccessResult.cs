// The result of a trading-permission check (allowed, or denied with a reason) as the panels and
// the order entry name it, declared nowhere under that name.
global using ValidationResult = TradeHistory.TradeAccessResult;
