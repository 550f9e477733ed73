using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cash;
using Charting3;
using TradeHistory;

namespace Trading.Orders
{
    /// <summary>
    /// The quote repository for an instrument.
    /// </summary>
    public class InstrumentSeriesCache
    {
        private QuoteCache quoteCache;
        public List<ChartHost> PrimaryQuotes;
        public List<ChartHost> SecondaryQuotes;

        public InstrumentSeriesCache(QuoteCache quoteCache)
        {
            this.quoteCache = quoteCache;
            PrimaryQuotes = new List<ChartHost>();
            SecondaryQuotes = new List<ChartHost>();
        }

        /// <summary>
        /// Clears every series in both lists and skips null entries. The lists themselves
        /// keep their contents.
        /// </summary>
        internal void ResetQuotes()
        {
            foreach (var quote in PrimaryQuotes)
            {
                quote?.Clear();
            }
            foreach (var quote in SecondaryQuotes)
            {
                quote?.Clear();
            }
        }

        public ChartHost GetOrCreateQuote(LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription, TimeFrameInfo timeFrameInfo)
        {
            List<ChartHost> list = null;
            // A time frame whose history type is 4 is kept in the secondary list; every other time frame
            // goes to the primary list.
            if (timeFrameInfo.HistoryType == 4)
            {
                list = SecondaryQuotes;
            }
            else
            {
                list = PrimaryQuotes;
            }

            ChartHost quote = null;
            // Linear search: a quote matches when its instrument equals the one asked for and
            // TimeFrameInfo.AreEqual accepts both time frames. The first match wins, so a duplicate further
            // down the list is never returned.
            foreach (var listQuote in list)
            {
                if (listQuote.InstrumentDescription.Equals(instrumentDescription) && TimeFrameInfo.AreEqual(listQuote.TimeFrame, timeFrameInfo))
                {
                    quote = listQuote;
                    break;
                }
            }

            if (quote == null)
            {
                // When the quote cache's data cache belongs to the application's data manager, a
                // new quote goes to the front of the list instead of the end. Lookups and
                // CollectQuotes then reach it first.
                var isMonExchange = TradeApplication.Instance != null &&
                                    quoteCache != null &&
                                    quoteCache.vendorCatalog != null &&
                                    quoteCache.vendorCatalog.TradeConnection == TradeApplication.Instance.TradeManager;

                if (timeFrameInfo.ChartDataType != ChartDataType.Default)
                {
                    quote = ForwardingChart.CreateChartSource(instrumentDescription, quoteCache, timeFrameInfo, true);

                    if (isMonExchange) list.Insert(0, quote);
                    else list.Add(quote);
                }
                else if (timeFrameInfo.Period == 2011)
                {
                    // A price-range time frame (period 2011) gets the range series, which closes a
                    // bar once its high minus its low reaches the range.
                    quote = new PointAndFigureSeries(instrumentDescription, quoteCache, timeFrameInfo, true);

                    if (isMonExchange) list.Insert(0, quote);
                    else list.Add(quote);
                }
                else
                {
                    quote = new DirectChartSource(instrumentDescription, quoteCache.vendorCatalog?.Instruments.GetInstrument(instrumentDescription), quoteCache, timeFrameInfo);

                    if (isMonExchange) list.Insert(0, quote);
                    else list.Add(quote);
                }

                // Passes the list that the new quote went into.
                QuoteCache.SortCashItems(instrumentDescription, timeFrameInfo, list);
            }
            return quote;
        }

        /// <summary>
        /// Adds the quotes kept for the given service to the provided notification list;
        /// restricted quotes are added only during the main session.
        /// </summary>
        /// <param name="notifyList">List of <see cref="App.Alerts.IQuoteListener"/></param>
        internal void CollectQuotes(int service, List<App.Alerts.IQuoteListener> notifyList, com.TalnoNor.Trading.cache.SessionPeriod currentSession)
        {
            // Only the level-1 service (1) reads the primary list; every other service value
            // reads the secondary list.
            var repo = service == (int)ListenerFlags2.Flag1 ?
                PrimaryQuotes : SecondaryQuotes;

            for (var count = 0; count < repo.Count; count++)
            {
                var quote = repo[count];

                // A series of the main session only is added only when the current session is the
                // main day period. A null session leaves those quotes out.
                if (!quote.TimeFrame.OnlyMainSession ||
                    (currentSession != null && currentSession.DayPeriod == com.TalnoNor.Trading.cache.DayPeriods.MAIN))
                {
                    notifyList.Add(quote);
                }
            }
        }
    }
}
