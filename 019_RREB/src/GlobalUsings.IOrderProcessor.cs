// The order ticket as the order entry names it (its order processor, declared nowhere under that
// name): the order that the ticket builds and submits through the order executor.
global using IOrderProcessor = OrderTypes.OrderTicket;
