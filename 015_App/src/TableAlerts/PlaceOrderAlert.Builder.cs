namespace TableAlerts
{
    partial class PlaceOrderAlert
    {
        // The order builder the action fills from its settings and places the order with (made in the constructor).
        private OrderBuilder OrderPlacer;
    }
}
