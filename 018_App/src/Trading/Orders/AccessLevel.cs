/*
 * Five access levels, numbered 0 to 4 in declaration order.
 */
namespace Trading.Orders
{
    public enum AccessLevel
    {
        AccessLevelValue0,

        AccessLevelValue1,

        AccessLevelValue2,

        AccessLevelValue3,

        AccessLevelValue4
    }
}
