// The trading-permission checks (may this account place, modify, cancel, close ...) as the panels
// and the order entry name them, declared nowhere under that name.
global using AccountFilterEvaluator = TradeHistory.TradeAllowance;
