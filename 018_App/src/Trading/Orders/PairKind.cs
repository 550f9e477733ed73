/*
 * Two pair kinds, 0 and 1; the default is 0.
 */
namespace Trading.Orders
{
    public enum PairKind
    {
        PairKindValue0,

        PairKindValue1
    }
}
