// The order an order entry fills in and sends, as the entries, the market depth and the position import name it
// without its namespace (their files import Instruments2, not Trading.Orders).
global using OrderBuilder = Trading.Orders.OrderBuilder;
