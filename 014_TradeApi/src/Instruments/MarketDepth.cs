using System;
using System.Collections.Generic;
using Charting3;
using com.TalnoNor.Trading.cache;
using InstrumentInfo = Trading.Orders.IInstrument;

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
		internal MarketDepth(InstrumentInfo instrument)
		{
			this.instrument = instrument;
		}

		bool setAsks()
		{
			var res = GetBook();
			if (res == null)
				return false;

			// Bound to the account that is current at the first call; later account changes do not
			// re-bind it.
			asks = res.GetAskBook(TradeHistory.TradeApplication.Instance.Session.SelectedAccount);
			return true;
		}

		bool setBids()
		{
			var res = GetBook();
			if (res == null)
				return false;

			bids = res.GetBidBook(TradeHistory.TradeApplication.Instance.Session.SelectedAccount);
			return true;
		}

		List<Quotes.Level2> GetSortedCollectin(QuoteCacheBase l2Coll, DepthAggregate aggregate)
		{
			AxisSide t = aggregate == DepthAggregate.ByOrder ? AxisSide.Unaggregated : AxisSide.AggregateSameLevel;
			var sorted = l2Coll.GetSortedItems();
			// ByOrder returns the raw entries; any other option merges them into one entry per
			// price level.
			if (t != AxisSide.Unaggregated)
				sorted = QuoteCacheBase.Aggregate(sorted, t);
			var res = new List<Quotes.Level2>();
			for (int i = 0; i < sorted.Count; i++)
			{
				res.Add(new Quotes.Level2(instrument, sorted[i].QuoteMessage));
			}
			return res;
		}

		/// <summary>
		/// The level 2 book of the instrument in the program's quote caches, null when there is none.
		/// </summary>
		SpreadBook GetBook()
		{
			return instrument == null ? null : TradeHistory.TradeApplication.Instance?.TradeManager?.GetLevel2Cash(instrument.InstrumentDescription);
		}

		InstrumentInfo instrument;
		QuoteCacheBase asks;
		QuoteCacheBase bids;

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
