/*
 * Order states. None is -1, and the values 4 and 7 have no member.
 */
namespace InstrumentLists
{
    public enum OrderState
    {
        None = -1,
        Pending = 0,
        Open = 1,
        PartiallyFilled = 2,
        Filled = 3,
        Cancelled = 5,
        Rejected = 6,
        Expired = 8,
    }
}
