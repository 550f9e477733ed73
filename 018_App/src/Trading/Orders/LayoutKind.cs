/*
 * Two names share 4 and no member has the value 2, so converting 4 back to text may give either
 * name.
 */
namespace Trading.Orders
{
    public enum LayoutKind
    {
        LayoutKindValue0,

        LayoutKindValue1,

        LayoutKindValue4 = 4,

        LayoutKindValue3 = 3,

        LayoutKindValue4Alt = 4,

        LayoutKindValue5 = 5,

        LayoutKindValue6 = 6
    }
}
