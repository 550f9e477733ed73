/*
 * Two delivery kinds, 0 and 1; the default is 0.
 */
namespace Trading.Orders
{
    public enum DeliveryKind
    {
        DeliveryKindValue0,

        DeliveryKindValue1
    }
}
