// The parameters of an OCO order's second leg as the order ticket, the order types and the order
// messages name them (ConditionSet), declared nowhere under that name.
global using ConditionSet = Trading.Orders.OrderTemplate;
