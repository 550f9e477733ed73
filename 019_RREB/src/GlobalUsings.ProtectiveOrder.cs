// The order as the panels, the order entry and the chart name it, declared nowhere under that name:
// the class the order cache (TradeHistory.PositionOrderCache) holds.
global using Order = OrderTypes.ProtectiveOrder;
