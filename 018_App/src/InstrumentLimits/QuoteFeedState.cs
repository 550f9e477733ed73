/*
 * Feed states. NotDefined is another name for Unknown (-1), and no member has the value 7.
 */
namespace InstrumentLimits
{
    public enum QuoteFeedState
    {
        Unknown = -1,
        NotDefined = Unknown,
        Idle = 0,
        Connecting = 1,
        Connected = 2,
        Authenticated = 3,
        Ready = 4,
        Degraded = 5,
        Recovering = 6,
        Closed = 8,
    }
}
