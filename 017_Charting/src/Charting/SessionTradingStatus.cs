namespace Charting
{
    /// <summary>
    /// Whether the session may trade, as the chart panel asks before it enables mouse trading: the server allows the
    /// trading function.
    /// </summary>
    public class SessionTradingStatus
    {
        private readonly UserSession session;

        public SessionTradingStatus(UserSession session)
        {
            this.session = session;
        }

        public bool IsEnabled()
        {
            return session != null && session.IsTradingAllowed();
        }
    }
}
