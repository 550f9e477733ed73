using System;
using System.Collections.Generic;
using com.TalnoNor.Runtime.Script;
using com.TalnoNor.Core;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.instrument;
using LorbeVik.Cache.Account;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.instrument.marketDepth;
using LorbeVik.Cache.Instruments;

namespace TradeApi.Instruments
{
	/// <summary>
	/// Market depth.
	/// </summary>
	public sealed partial class MarketDepth : IDisposable
	{
		/// <summary>
		/// Returns ask level2.
		/// </summary>
		/// <returns>The depth ask.</returns>
		/// <param name="aggregate">If <c>DepthAggregate.ByOrder</c> don't merge.</param>
		public List<Quotes.Level2> DepthAsk(DepthAggregate aggregate = DepthAggregate.ByPriceLevel)
		{
			// The asks are fetched once and then cached; if no aggregator exists yet, an empty
			// list is returned and the fetch is tried again on the next call.
			if (asks == null)
			{
				if(!setAsks())
					return new List<Quotes.Level2>();
			}
			return GetSortedCollectin(asks, aggregate);
		}

		/// <summary>
		/// Returns bid level2.
		/// </summary>
		/// <returns>The depth bid.</returns>
		/// <param name="aggregate">If <c>DepthAggregate.ByOrder</c> don't merge.</param>
		public List<Quotes.Level2> DepthBid(DepthAggregate aggregate = DepthAggregate.ByPriceLevel)
		{
			// Same lazy fetch as DepthAsk, for the bid side.
			if (bids == null)
			{
				if(!setBids())
					return new List<Quotes.Level2>();
			}
			return GetSortedCollectin(bids, aggregate);
		}
		internal MarketDepth(LorbeVik.Cache.Instruments.Instrument instrument)
		{
			this.instrument = instrument;
		}

		bool setAsks()
		{
			var res = MarketDepthAggregatorStandardImpl.getMarketDepthAggregator(instrument);
			if (res == null)
				return false;

			// Bound to the account that is current at the first call; later account changes do not
			// re-bind it.
			asks = res.getAsksContext(StandardReferenceHolder.Instance.StandardReference.AccountCache.GetCurrentAccount());
			return true;
		}

		bool setBids()
		{
			var res = MarketDepthAggregatorStandardImpl.getMarketDepthAggregator(instrument);
			if (res == null)
				return false;

			bids = res.getBidsContext(StandardReferenceHolder.Instance.StandardReference.AccountCache.GetCurrentAccount());
			return true;
		}

		List<Quotes.Level2> GetSortedCollectin(L2Collection l2Coll, DepthAggregate aggregate)
		{
			MarketDepthAggregationType t = aggregate == DepthAggregate.ByOrder ? MarketDepthAggregationType.ORDER : MarketDepthAggregationType.PRICE_LEVEL;
			var sorted = l2Coll.GetByFilter(MarketDepthFilter.NO_FILTER);
			// ByOrder returns the raw entries; any other option merges them into one entry per
			// price level.
			if (t != MarketDepthAggregationType.ORDER)
				sorted = L2Collection.MergeAndGetConsolidatedView(sorted, t, false);
			var res = new List<Quotes.Level2>();
			for (int i = 0; i < sorted.Count; i++)
			{
				res.Add(new Quotes.Level2(instrument, sorted[i].messageData));
			}
			return res;
		}

		/// <summary>
		/// The finalizer only drops references and frees no unmanaged resources.
		/// </summary>
		~MarketDepth()
		{
			((IDisposable)this).Dispose();
		}

		void IDisposable.Dispose()
		{
			// After Dispose, asks and bids are null again, so a later Depth call re-fetches using
			// a null instrument.
			instrument = null;
			asks = bids = null;
		}
	}

}
