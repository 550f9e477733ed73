/*
 * A session that stands for all component instruments of a synthetic instrument. It takes its
 * trading block from the session of the synthetic's first source instrument. It reports a current
 * session period only when every component instrument agrees on the day period.
 */
using com.TalnoNor.Trading.cache;
using System.Collections.Generic;
using System.Linq;

namespace Trading.Orders
{
    using Session = com.TalnoNor.Trading.cache.Session;
    //multiple instruments based on syntetic instrument
    class MultiInstrumentSession : Session
    {
        readonly SyntheticInstrument synthetic;

        /// <summary>
        /// The base session is created with id -1 and a fixed name.
        /// </summary>
        public MultiInstrumentSession(SyntheticInstrument syntetic) : base(-1, "MultiInstrumentSession")
        {
            synthetic = syntetic;
        }
        
        public Session SourceSession
        {
            get
            {
                // Without a first source, the Empty session is returned instead of null.
                if (null == synthetic.FirstInstrumentSource)
                {
                    return Empty;
                }

                return synthetic.FirstInstrumentSource.Session;                    
            }             
        }

        //all session periods in this collection are equal
        //if some session period is different of others, the current session period is null
        public override SessionPeriod CurrentSessionPeriod
        {
            get
            {
                List<Instrument> instruments = synthetic.instruments;
                if (null == instruments || 0 == instruments.Count)
                {
                    return null;
                }

                SessionPeriod sessionPeriod = instruments[0].Session.CurrentSessionPeriod;

                if (null == sessionPeriod)
                {
                    return null;
                }

                DayPeriods dayPeriod = instruments[0].Session.CurrentSessionPeriod.DayPeriod;
                bool areEqual = true;

                // The loop keeps going after a mismatch. With day periods A, A, B, areEqual ends
                // false and null is returned; with A, A, A, the third instrument's period is
                // returned.
                for (int index = 1; index < instruments.Count; index++)
                {
                    sessionPeriod = instruments[index].Session.CurrentSessionPeriod;
                    areEqual &= null != sessionPeriod && dayPeriod == sessionPeriod.DayPeriod;
                }

                return areEqual ? sessionPeriod : null;
            }
        }

        public override bool BlockTrading
        {
            get
            {
                // A null source session yields false.
                return SourceSession?.BlockTrading ?? false;
            }
        }
    }
}
