/*
 * Three spread kinds, with explicit values 0 to 2.
 */
namespace Trading.Orders
{
    public enum SpreadKind
    {
        SpreadKindValue0 = 0,

        SpreadKindValue1 = 1,

        SpreadKindValue2 = 2
    }
}
