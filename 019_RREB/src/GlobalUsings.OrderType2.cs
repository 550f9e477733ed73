// The order type (its properties, editors and prices) as the order entry and the panels name it,
// declared nowhere under that name: the order type the session's order-type collection holds.
global using OrderType2 = OrderTypes.OrderTypeBase;
