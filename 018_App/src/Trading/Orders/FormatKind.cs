/*
 * Five format kinds, numbered 0 to 4 in declaration order.
 */
namespace Trading.Orders
{
    public enum FormatKind
    {
        FormatKindValue0,

        FormatKindValue1,

        FormatKindValue2,

        FormatKindValue3,

        FormatKindValue4
    }
}
