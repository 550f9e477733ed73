/*
 * Keeps the live quote state of one instrument for the quote cache: the latest level 1, level 3
 * and price messages, a spread book, a series cache for chart data and a registry of listeners
 * keyed by service number. Listeners are added and removed per service with AddListener and
 * RemoveListener, while the count, get and sort methods read copies of that registry, and
 * UnsubscribeAll hands flagged listeners back to a quote cache. CountAllListeners also looks up
 * the paired continuous or non-continuous instrument through the parent cache. RecordQuote and
 * GetQuoteRate feed and read a per-service arrival rate that only counts while
 * QuoteRateTracker.IsEnabled is set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using LorbeVik.Cache;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.message;
using ap;
using av;
using com.TalnoNor.Trading.cache;
using Charting3;
using TradeHistory;

namespace Trading.Orders
{
    /// <summary>
    /// Represents cache data about an instrument.
    /// </summary>
    public class InstrumentQuoteState
    {
        // ===================
        // Instrument properties
        // ===================
        private InstrumentDescription instrument;
        public InstrumentDescription Instrument
        {
            get { return instrument; }
            internal set { instrument = value; }
        }

        // ===================
        // Quote repositories
        // ===================
        private readonly InstrumentSeriesCache seriesCache;
        public InstrumentSeriesCache SeriesCache
        {
            get { return seriesCache; }
        }

        /// <summary>
        /// Maps a service number to a set of listeners; each inner value is the
        /// removeOnWorkspaceChange flag given at registration, which UnsubscribeAll reads.
        /// </summary>
        private readonly ConcurrentDictionary<int, ConcurrentDictionary<IQuoteListener, bool>> listenersByService =
            new ConcurrentDictionary<int, ConcurrentDictionary<IQuoteListener, bool>>();

        private SpreadBook details;

        private readonly QuoteRateTracker rateTracker;

        public SpreadBook Details
        {
            get { return details; }
        }

        // ===================
        // Market depth, level 1 and level 2 messages
        // ===================
        public Quote1Message LastQuote1 = null;
        public Quote3Message LastQuote3 = null;
        public InstrumentPricesMessage LastPrices = null;

        private QuoteCache marketDataSource;


        /// <summary>
        /// parent serves both as the series cache's quote cache and as the source used to find
        /// related instruments in CountAllListeners.
        /// </summary>
        public InstrumentQuoteState(InstrumentDescription instrDescr, QuoteCache parent)
        {
            rateTracker = new QuoteRateTracker();
            seriesCache = new InstrumentSeriesCache(parent);
            instrument = instrDescr;

            marketDataSource = parent;

            details = new SpreadBook(instrDescr);
        }

        // ===================
        // Method
        // ===================
        internal void ResetState()
        {
            // Reset quotes
            seriesCache.ResetQuotes();

            // The cached messages are cleared after the series; the listener registry and the
            // spread book are left as they are.
            LastQuote1 = null;
            LastQuote3 = null;
            LastPrices = null;
        }

        internal bool AddListener(IQuoteListener listener, int service, bool removeOnWorkspaceChange)
        {
            // Threads that race here all receive the same single inner dictionary for the service.
            var listeners = listenersByService.GetOrAdd(service, _ => new ConcurrentDictionary<IQuoteListener, bool>());

            // Returns false when the listener is already registered for this service, and the flag
            // from the first registration is then kept.
            return listeners.TryAdd(listener, removeOnWorkspaceChange);
        }

        internal bool RemoveListener(IQuoteListener listener, int service)
        {
            // An unknown service returns false without creating an inner dictionary.
            if (!listenersByService.TryGetValue(service, out var listeners))
            {
                return false;
            }

            return listeners.TryRemove(listener, out _);
        }

        internal void UnsubscribeAll(QuoteCache quoteController)
        {
            // Keys returns a snapshot of the services, and ToList copies each inner set, so
            // listeners added or removed meanwhile do not disturb the loops.
            var services = listenersByService.Keys;
            foreach (var service in services)
            {
                if (listenersByService.TryGetValue(service, out var listeners))
                {
                    foreach (var listenerKvp in listeners.ToList())
                    {
                        // Only listeners registered with removeOnWorkspaceChange true are passed
                        // on, each with the service cast to SubscriptionFlags; a null
                        // quoteController skips every call, and this method itself removes nothing
                        // from the registry.
                        if (listenerKvp.Value && quoteController != null)
                        {
                            quoteController.UnsubscribeListener(instrument, listenerKvp.Key, (SubscriptionFlags)service, default(SubscriptionSource));
                        }
                    }
                }
            }
        }

        public int CountListeners(int service)
        {
            if (!listenersByService.TryGetValue(service, out var listeners))
            {
                return 0;
            }

            return listeners.Count;
        }

        public int CountAllListeners(int service)
        {
            // The total is this instrument's count for the service plus the count on the related
            // instrument, if one is found. Example: 2 here and 3 on the continuous instrument
            // gives 5.
            var listenersCount = CountListeners(service);

            IInstrument relatedInstrument = null;
            if (instrument.HasContiniouse)
            {
                // Get continuous instrument
                relatedInstrument = marketDataSource.DataProvider.PortfolioStore.FindInstrument(instrument.GetContiniousTradableId(), instrument.RouteId);
            }
            else if (instrument.IsContiniouse)
            {
                // Get non-continuous instrument
                relatedInstrument = marketDataSource.DataProvider.PortfolioStore.FindInstrument(instrument.GetCorrectTradableId(), instrument.RouteId);
            }

            if (relatedInstrument != null)
            {
                // A null entry from the quote cache adds 0. Only one level of pairing is followed,
                // because the related entry's CountListeners is used, not its CountAllListeners.
                listenersCount += marketDataSource.GetOrCreateEntry(relatedInstrument.InstrumentDescription, default(SubscriptionSource))?.CountListeners(service) ?? 0;
            }

            return listenersCount;
        }

        public List<IQuoteListener> GetSortedListeners(int quoteType)
        {
            var service = quoteType;
            if (quoteType == (int)ListenerFlags2.Flag16)
            {
                // CrossTrader uses the level 1 data for subscription
                service = (int)ListenerFlags2.Flag1;
            }

            // A service with no listeners yields a new empty list.
            if (!listenersByService.TryGetValue(service, out var listeners)) return new List<IQuoteListener>();

            // This is a copy of the keys, so sorting or changing it leaves the registry as it is.
            var listenerList = new List<IQuoteListener>(listeners.Keys);
            // Puts chart series (ChartHost) listeners ahead of all other listeners. List.Sort is not stable, so
            // the order within each group is not kept.
            listenerList.Sort((x, y) =>
            {
                var xIsQuote = x is ChartHost;
                var yIsQuote = y is ChartHost;

                if (xIsQuote && !yIsQuote) return -1;
                else if (!xIsQuote && yIsQuote) return 1;
                else return 0; // if both are quotes or neither is a quote
            });

            return listenerList;
        }

        public List<int> GetServices()
        {
            // Lists every service that ever had an AddListener call, including services whose
            // listener sets have since become empty.
            return listenersByService.Keys.ToList();
        }

        /**
         * Returns the list of listeners for this instrument and quote type
         */
        public List<IQuoteListener> GetServiceListeners(int service)
        {
            if (!listenersByService.TryGetValue(service, out var listeners))
            {
                return new List<IQuoteListener>();
            }

            return new List<IQuoteListener>(listeners.Keys);
        }

        /**
         * Records an incoming quote message for rate diagnostics.
         */
        public void RecordQuote(QuoteMessage quote)
        {
            // Ignored unless QuoteRateTracker.IsEnabled is true; quotes are bucketed by their
            // Type.
            rateTracker.RecordQuote(quote);
        }

        /**
         * Returns the current quote rate (quotes per second) for a service.
         */
        public int GetQuoteRate(int service)
        {
            // Gives 0 for a service with no recorded quotes.
            return rateTracker.GetRate(service);
        }
    }
}
