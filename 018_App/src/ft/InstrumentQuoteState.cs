/*
 * Keeps the quote state for one instrument: the latest three quote messages, a series holder that
 * shares the parent cache, and the listeners registered per service number. Listeners go into a
 * concurrent dictionary whose outer key is the service and whose inner dictionary works as a set.
 * Listener counts can add in a related continuous or non-continuous instrument, whose state is
 * looked up through the parent cache. aqsf resets the series holders and the stored messages.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using LorbeVik.Cache.Instruments;
using ap;
using bk;
using hh;
using hn;

namespace ft
{
	public class InstrumentQuoteState
	{
		private InstrumentDescription instrument;

		private readonly InstrumentSeriesCache holder;

		private ckl instrumentData;

		/// <summary>
		/// Each inner dictionary is used only as a set of listeners, and aqsg always stores null as
		/// the value.
		/// </summary>
		private ConcurrentDictionary<int, ConcurrentDictionary<chc, object>> listeners = new ConcurrentDictionary<int, ConcurrentDictionary<chc, object>>();

		public com.TalnoNor.Trading.message.Quote1Message aqsb;

		public com.TalnoNor.Trading.message.Quote3Message gQAB;

		public com.TalnoNor.Trading.message.InstrumentPricesMessage ggAB;

		private bdi parentCache;

		public InstrumentDescription bble
		{
			get
			{
				return instrument;
			}
			internal set
			{
				instrument = value;
			}
		}

		public InstrumentSeriesCache hAAB => holder;

		public ckl hgAB => instrumentData;
        
		public InstrumentQuoteState(InstrumentDescription instrDescr, bdi parent)
		{
			holder = new InstrumentSeriesCache(parent);
			instrument = instrDescr;
			parentCache = parent;
			instrumentData = new ckl(instrDescr);
		}

		/// <summary>
		/// Runs akch on every series holder through aqry, then drops all three cached messages, so
		/// they read null until new ones are assigned.
		/// </summary>
		internal void aqsf()
		{
			holder.aqry();
			aqsb = null;
			gQAB = null;
			ggAB = null;
		}

		internal bool aqsg(chc listener, int service)
		{
			// GetOrAdd keeps a single set per service when two threads add the first listener
			// for one service at once.
			if (!listeners.TryGetValue(service, out var value))
			{
				value = listeners.GetOrAdd(service, _ => new ConcurrentDictionary<chc, object>());
			}
			// TryAdd returns false when the listener is already in that service's set, so a
			// duplicate is reported and not stored twice.
			return value.TryAdd(listener, null);
		}

		/// <summary>
		/// Returns false for a service that was never registered. An emptied inner set stays in
		/// place, so igAB still lists that service.
		/// </summary>
		internal bool aqsh(chc listener, int service)
		{
			if (!listeners.TryGetValue(service, out var value))
			{
				return false;
			}
			return value.TryRemove(listener, out var _);
		}

		public int hwAB(int service)
		{
			if (!listeners.TryGetValue(service, out var value))
			{
				return 0;
			}
			return value.Count;
		}

		/// <summary>
		/// Adds this instrument's count to the count that the continuous counterpart (or, for a
		/// continuous instrument, the underlying one) has for the same service. A missing
		/// counterpart or missing state adds 0. For example, 2 own listeners plus 3 on the
		/// counterpart gives 5.
		/// </summary>
		public int iAAB(int service)
		{
			int count = hwAB(service);
			cuq related = null;
			if (instrument.HasContiniouse)
			{
				related = parentCache.axxt.axqt.GetInstrumentByTradableIdRouteId(instrument.GetContiniousTradableId(), instrument.RouteId);
			}
			else if (instrument.IsContiniouse)
			{
				related = parentCache.axxt.axqt.GetInstrumentByTradableIdRouteId(instrument.GetCorrectTradableId(), instrument.RouteId);
			}
			if (related != null)
			{
				count += (parentCache.wac(related.InstrumentDescription, bdf.CLI_CLI)?.hwAB(service)).GetValueOrDefault();
			}
			return count;
		}

		public List<chc> iQAB(int quoteType)
		{
			int key = quoteType;
			// Quote type 16 reads the set registered under service 1. Every other type uses its
			// own number as the key.
			if (quoteType == 16)
			{
				key = 1;
			}
			if (!listeners.TryGetValue(key, out var value))
			{
				return new List<chc>();
			}
			List<chc> list = new List<chc>(value.Keys);
			// Listeners that are cju come first. Within each group the comparer returns 0, and
			// List.Sort is unstable, so their order is not kept.
			list.Sort((chc x, chc y) => {
				bool isX = (object)x is cju;
				bool isY = (object)y is cju;
				if (isX && !isY)
				{
					return -1;
				}
				else if (!isX && isY)
				{
					return 1;
				}
				return 0;
			});
			return list;
		}

		public List<int> igAB()
		{
			return listeners.Keys.ToList();
		}
	}
}
