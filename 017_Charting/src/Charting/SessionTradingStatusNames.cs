namespace Charting
{
    /// <summary>The session's trading status under the chart panel's name for it.</summary>
    public static class SessionTradingStatusNames
    {
        extension(UserSession session)
        {
            public SessionTradingStatus TradingStatus => new SessionTradingStatus(session);
        }
    }
}
