/*
 * Thirteen session kinds with no explicit numbers, so they run from 0 to 12 in declaration order.
 */
namespace Trading.Orders
{
    public enum SessionKind
    {
        SessionKindValue0,

        SessionKindValue1,

        SessionKindValue2,

        SessionKindValue3,

        SessionKindValue4,

        SessionKindValue5,

        SessionKindValue6,

        SessionKindValue7,

        SessionKindValue8,

        SessionKindValue9,

        SessionKindValue10,

        SessionKindValue11,

        SessionKindValue12
    }
}
