// A change to an order or position as the modify panels, the chart and the positions panel send it.
global using OrderModifyRequest = OrderEntry.OrderModifyRequest;
