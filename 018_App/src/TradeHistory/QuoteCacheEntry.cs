using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using App.Alerts;
using Charting3;
using com.TalnoNor.Trading.message;
using LorbeVik.Cache.Instruments;

namespace TradeHistory
{
    /// <summary>
    /// What the quote cache keeps of one instrument (tradable id and quote route): its listeners by
    /// service (1 level 1, 2 level 2, 4 trades ...), the last quote, trade and prices message, its
    /// book and its bar series.
    /// </summary>
    public class QuoteCacheEntry
    {
        private readonly QuoteCache owner;
        private readonly ConcurrentDictionary<int, ConcurrentDictionary<IQuoteListener, bool>> listenersByService =
            new ConcurrentDictionary<int, ConcurrentDictionary<IQuoteListener, bool>>();

        public InstrumentDescription Instrument { get; set; }

        public CashItemContainer History { get; }

        public SpreadBook Level2 { get; }

        public Quote1Message LastQuote;
        public Quote3Message LastTrade;
        public InstrumentPricesMessage InstrumentPrices;

        public QuoteCacheEntry(InstrumentDescription instrument, QuoteCache owner)
        {
            this.owner = owner;
            Instrument = instrument;
            History = new CashItemContainer(owner);
            Level2 = new SpreadBook(instrument);
        }

        /// <summary>
        /// Forgets the quotes (a new session of the feed); the listeners stay.
        /// </summary>
        public void Reset()
        {
            History.ResetQuotes();
            LastQuote = null;
            LastTrade = null;
            InstrumentPrices = null;
        }

        /// <summary>
        /// False when the listener is registered for the service already.
        /// </summary>
        public bool AddListener(IQuoteListener listener, int service)
        {
            ConcurrentDictionary<IQuoteListener, bool> listeners = listenersByService.GetOrAdd(service, _ => new ConcurrentDictionary<IQuoteListener, bool>());
            return listeners.TryAdd(listener, true);
        }

        public bool RemoveListener(IQuoteListener listener, int service)
        {
            return listenersByService.TryGetValue(service, out var listeners) && listeners.TryRemove(listener, out _);
        }

        public int GetListenerCount(int service)
        {
            return listenersByService.TryGetValue(service, out var listeners) ? listeners.Count : 0;
        }

        /// <summary>
        /// The listeners of the service here and on the paired entry: a contract with a continuous
        /// contract is paired with it, a continuous contract with its real contract.
        /// </summary>
        public int GetSubscriberCount(int service)
        {
            int count = GetListenerCount(service);
            string pairedTradableId = null;
            if (Instrument.HasContiniouse)
            {
                pairedTradableId = Instrument.GetContiniousTradableId();
            }
            else if (Instrument.IsContiniouse)
            {
                pairedTradableId = Instrument.GetCorrectTradableId();
            }
            if (pairedTradableId != null)
            {
                count += owner.FindEntryOf(pairedTradableId, Instrument.RouteId)?.GetListenerCount(service) ?? 0;
            }
            return count;
        }

        public List<int> GetServices()
        {
            return listenersByService.Keys.ToList();
        }

        /// <summary>
        /// A copy of the listeners of the service; an unknown service gives an empty list.
        /// </summary>
        public List<IQuoteListener> GetListeners(int service)
        {
            return listenersByService.TryGetValue(service, out var listeners) ? listeners.Keys.ToList() : new List<IQuoteListener>();
        }
    }
}
