/*
 * Three session statuses, numbered 0 to 2.
 */
namespace Trading.Orders
{
    public enum SessionStatus
    {
        SessionStatusValue0,

        SessionStatusValue1,

        SessionStatusValue2
    }
}
