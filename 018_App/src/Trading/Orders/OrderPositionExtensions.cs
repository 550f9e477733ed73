/*
 * Returns a ProtectiveOrder's TimeInForce as quantity, otherwise 0 (including null).
 */
namespace Trading.Orders
{
    public static class OrderPositionExtensions
    {
        public static int GetQuantity(this OrderPosition ordPos) => (ordPos as ProtectiveOrder)?.TimeInForce ?? 0;
    }
}
