using System;
using System.Collections.Generic;

namespace Trading.Orders
{
    /// <summary>
    /// The quote repository for an instrument.
    /// </summary>
    public class InstrumentSeriesCache
    {
        private hv.MarketDataSource quoteCache;
        public List<av.cmj> PrimaryQuotes;
        public List<av.cmj> SecondaryQuotes;

        public InstrumentSeriesCache(hv.MarketDataSource quoteCache)
        {
            this.quoteCache = quoteCache;
            PrimaryQuotes = new List<av.cmj>();
            SecondaryQuotes = new List<av.cmj>();
        }

        /// <summary>
        /// Calls alpk on every quote in both lists and skips null entries. The lists themselves
        /// keep their contents.
        /// </summary>
        internal void ResetQuotes()
        {
            foreach (var quote in PrimaryQuotes)
            {
                quote?.alpk();
            }
            foreach (var quote in SecondaryQuotes)
            {
                quote?.alpk();
            }
        }

        public av.cmj GetOrCreateQuote(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription, av.cnv timeFrameInfo)
        {
            List<av.cmj> list = null;
            // A time frame whose amfg is 4 is kept in the secondary list; every other time frame
            // goes to the primary list.
            if (timeFrameInfo.amfg == 4)
            {
                list = SecondaryQuotes;
            }
            else
            {
                list = PrimaryQuotes;
            }

            av.cmj quote = null;
            // Linear search: a quote matches when its instrument equals the one asked for and
            // av.cnv.amga accepts both time frames. The first match wins, so a duplicate further
            // down the list is never returned.
            foreach (var listQuote in list)
            {
                if (listQuote.baku.Equals(instrumentDescription) && av.cnv.amga(listQuote.almi, timeFrameInfo))
                {
                    quote = listQuote;
                    break;
                }
            }

            if (quote == null)
            {
                // When the source's wft.axlm equals the one held by hv.AppContext.axju, a new
                // quote goes to the front of the list instead of the end. Lookups and
                // CollectQuotes then reach it first.
                var isMonExchange = hv.AppContext.axju != null &&
                                    quoteCache != null &&
                                    quoteCache.wft != null &&
                                    quoteCache.wft.axlm == hv.AppContext.axju.ugo;

                if (timeFrameInfo.banw != av.cnu.BanTNone)
                {
                    quote = av.coj.amkq(instrumentDescription, quoteCache, timeFrameInfo, true);

                    if (isMonExchange) list.Insert(0, quote);
                    else list.Add(quote);
                }
                else if (timeFrameInfo.banu == (int)av.cni.BanuOrderBook)
                {
                    quote = new av.cou(instrumentDescription, quoteCache, timeFrameInfo, true);

                    if (isMonExchange) list.Insert(0, quote);
                    else list.Add(quote);
                }
                else
                {
                    quote = new av.cmj(instrumentDescription, quoteCache, timeFrameInfo, false, false);

                    if (isMonExchange) list.Insert(0, quote);
                    else list.Add(quote);
                }

                // Always passes PrimaryQuotes, even when the new quote went into SecondaryQuotes.
                hv.MarketDataSource.wgg(instrumentDescription, timeFrameInfo, PrimaryQuotes);
            }
            return quote;
        }

        /// <summary>
        /// Adds the quotes kept for the given service to the provided notification list;
        /// restricted quotes are added only during the main session.
        /// </summary>
        /// <param name="notifyList">List of <see cref="ap.IQuoteListener"/></param>
        internal void CollectQuotes(int service, List<ap.IQuoteListener> notifyList, com.TalnoNor.Trading.cache.SessionPeriod currentSession)
        {
            // Only the VtspHtspFull service reads the primary list; every other service value
            // reads the secondary list.
            var repo = service == (int)hv.InstrumentEvent.VtspHtspFull ?
                PrimaryQuotes : SecondaryQuotes;

            for (var count = 0; count < repo.Count; count++)
            {
                var quote = repo[count];

                // A quote with almh set is added only when the current session is the main day
                // period. A null session leaves those quotes out.
                if (!quote.almh ||
                    (currentSession != null && currentSession.DayPeriod == com.TalnoNor.Trading.cache.DayPeriods.MAIN))
                {
                    notifyList.Add(quote);
                }
            }
        }
    }
}
