// an order book's lookups and subscriptions under the panels' names (OrderBookNames) are called on an order
// book from every part of the program.
global using static TradeHistory.OrderBookNames;
