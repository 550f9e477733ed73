/*
 * Presents a portfolio of instruments as one trading session, deriving its state from the member
 * instruments on every read instead of from calendar messages. Trading is blocked exactly when the
 * base instrument's session blocks it. A current period is reported only while every member
 * instrument is in the same part of the trading day. The Id -1 and fixed name passed to the base
 * constructor are the same for every combined session.
 */
using com.TalnoNor.Trading.cache;
using System.Collections.Generic;

namespace OrderTypes
{
    using Session = com.TalnoNor.Trading.cache.Session;
	internal class CombinedSession : Session
	{
		private readonly Trading.Orders.PortfolioInstrument multiInstrument;

		/// <summary>
		/// Falls back to the shared Session.Empty when the portfolio has no base instrument, so
		/// callers always receive an object to read from.
		/// </summary>
		public Session InstrumentSession
		{
			get {
                if (this.multiInstrument.BaseInstrument == null)
                    return Session.Empty;
                else
                    return this.multiInstrument.BaseInstrument.Session;
            }
        }

        public CombinedSession(Trading.Orders.PortfolioInstrument syntetic) : base(-1, "MultiInstrumentSession") {
			this.multiInstrument = syntetic;
		}

		public override SessionPeriod CurrentSessionPeriod {
			get {
                List<IInstrument> list = this.multiInstrument.instruments;
                // A portfolio with no instruments has no common period.
                if(list == null || list.Count == 0) {
                    return null;
                }
                SessionPeriod sessionPeriod = list[0].Session.CurrentSessionPeriod;
                if(sessionPeriod == null) {
                    return null;
                }
                DayPeriods dayPeriod = list[0].Session.CurrentSessionPeriod.DayPeriod;
                bool ok = true;
                // Every member must have a non-null period whose DayPeriod equals the first
                // member's. For example, BEFORE_MARKET, BEFORE_MARKET, AFTER_MARKET sets ok to
                // false and returns null. When all members agree, the period returned belongs to
                // the last instrument, not the first.
                for(int i = 1; i < list.Count; i++) {
                    sessionPeriod = list[i].Session.CurrentSessionPeriod;
                    ok &= (sessionPeriod != null && dayPeriod == sessionPeriod.DayPeriod);
                }
                if(!ok) {
                    return null;
                }
                return sessionPeriod;
            }
		}

        public override bool BlockTrading
        {
            // Delegates to the base instrument's session and treats a missing value as not
            // blocked.
            get { return InstrumentSession?.BlockTrading ?? false; }
        }
    }
}
