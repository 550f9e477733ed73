/*
 * Request kinds are numbered 0 to 11 in order, with None as the default zero value.
 */
namespace AccountSummary
{
    enum RequestKind
    {
        None = 0,
        Login = 1,
        Logout = 2,
        Subscribe = 3,
        Unsubscribe = 4,
        Snapshot = 5,
        Update = 6,
        Refresh = 7,
        Query = 8,
        Cancel = 9,
        Sync = 10,
        Close = 11
    }
}
