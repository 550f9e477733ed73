/*
 * Callback shape for code notified about a single basket order.
 */
namespace Trading.Orders
{
    public delegate void BasketOrderHandler(BasketOrder basketOrder);
}
