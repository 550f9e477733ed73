using LorbeVik.Cache.Instruments;

namespace ChartStyles
{
    /// <summary>
    /// The session's price rounding for a drawing, which knows its instrument only by description:
    /// the trading data manager looks the instrument up and rounds to its tick.
    /// </summary>
    public static class UserSessionNames
    {
        public static double RoundPrice(this Charting.UserSession session, InstrumentDescription instrument, double price)
        {
            var manager = session.Manager;
            return manager != null ? manager.RoundPrice(instrument, price) : price;
        }

        /// <summary>The user logged in on the session's connection (its primary account, its pin).</summary>
        public static com.TalnoNor.Trading.cache.User GetUser(this Charting.UserSession session)
        {
            return session.DCache?.LoginInfo?.CurrentUser;
        }

        /// <summary>
        /// The chart hands an indicator to the trading data manager, which calculates it on the
        /// offline or the live quote cache.
        /// </summary>
        public static Indicators.IScriptItem AddIndicator(this Charting.UserSession session, Indicators.IScriptItem indicator, bool offline, bool refreshInNewThread)
        {
            var manager = session.Manager;
            return manager != null ? manager.AddIndicator(indicator, offline, refreshInNewThread) : null;
        }

        public static Indicators.IScriptItem ReplaceIndicator(this Charting.UserSession session, Indicators.IScriptItem indicator, InstrumentDescription instrument, Charting3.TimeFrameInfo timeFrame, bool offline, bool refreshInNewThread)
        {
            var manager = session.Manager;
            return manager != null ? manager.ReplaceIndicator(indicator, instrument, timeFrame, offline, refreshInNewThread) : null;
        }
    }
}
