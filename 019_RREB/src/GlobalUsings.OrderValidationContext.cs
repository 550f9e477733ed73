// What an order entry hands an order type (018's OrderDetails under the entries' names), as the entries and panels name it.
global using OrderValidationContext = OrderEntry.OrderValidationContext;
