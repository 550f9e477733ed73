// The quantity and lot helpers (format a quantity in lots or units, lot step, limits) as the panels
// and the order entry name them, declared nowhere under that name. (TradeHistory.PriceFormatter, a
// price formatter inside namespace TradeHistory, is another class.)
global using PriceFormatter = Trading.Orders.LotLimits;
