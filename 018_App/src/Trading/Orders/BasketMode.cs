/*
 * Two basket modes, 0 and 1; the default is 0.
 */
namespace Trading.Orders
{
    public enum BasketMode
    {
        BasketModeValue0,

        BasketModeValue1
    }
}
