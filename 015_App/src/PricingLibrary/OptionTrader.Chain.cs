using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using Trading.Orders;

namespace PricingLibrary
{
	/// <summary>
	/// The chain the option chain table shows: the underlying's expiration series (and which one is
	/// shown), their strikes, the at-the-money and selected strikes, the underlier's quote, the row
	/// colouring and the notices the table listens to.
	/// </summary>
	public partial class OptionTrader
	{
		private SeriesList seriesList;

		private Action<StrikeInfo> strikeInfoHandlers;

		private Action toolsUnloadedHandlers;

		private Action<InstrumentDayBarMessage> dayBarHandlers;

		private Action<SeriesMarksChange> seriesMarksHandlers;

		private Action<IInstrument> instrumentsLoadedHandlers;

		private readonly List<IInstrument> quoteInstruments = new List<IInstrument>();

		private readonly Dictionary<Action, Action<PriceSource>> pricingHandlers = new Dictionary<Action, Action<PriceSource>>();

		/// <summary>The underlying's expiration series; marking one with notification tells the series listeners.</summary>
		public SeriesList __nb05cd79731d106b710779472
		{
			get
			{
				if (seriesList == null)
				{
					seriesList = new SeriesList(mark => seriesMarksHandlers?.Invoke(new SeriesMarksChange(mark)));
				}
				return seriesList;
			}
		}

		/// <summary>The underlier: the option root's base instrument (the root itself when it names none).</summary>
		private IInstrument Underlier
		{
			get { return underlying?.ForwardBaseInstrument ?? underlying; }
		}

		/// <summary>The underlier's last level-1 quote (null before any).</summary>
		public Quote1Message __n587d5e202003d0acdc649b6b
		{
			get { return Underlier?.LastQuote; }
		}

		/// <summary>The underlier's last price for the trader's account (NaN without an underlying).</summary>
		public double __n4136a2263b2adfa3d51027cd()
		{
			if (Underlier?.Level1 == null)
			{
				return double.NaN;
			}
			return Underlier.Level1.getLastPrice(account, true);
		}

		/// <summary>The chain rows are coloured by moneyness from the underlier's quote.</summary>
		public ChainColoring __nfef77236fd56758092d5b9a8()
		{
			return ChainColoring.__nf257cd8ea64f72a458c93ab7;
		}

		/// <summary>The highlight ranges for the other colouring; none are set in this trader (null: nothing highlighted).</summary>
		public HighlightData __n0882cf3116796945683b7179()
		{
			return null;
		}

		/// <summary>The chain centres the selected strike.</summary>
		public StrikeScrolling __n3fbcd42ea98cbd2ad51c9c7e()
		{
			return StrikeScrolling.Centered;
		}

		/// <summary>The strikes of the first series carrying the mark, by strike price.</summary>
		public List<StrikePriceSettings> __n63a6b2419ddbf7d5b3edf41e(SeriesMarks mark, __nc04e75d718285a2c8476035a kind)
		{
			List<SeriesItem> marked = __nb05cd79731d106b710779472.__nd2cbd1e9763a96b8615ff62b(mark);
			if (marked.Count == 0)
			{
				return new List<StrikePriceSettings>();
			}
			return __nd2b2927c6fa6ca0d5da50a9d(marked[0].__n0a230322a202323c3b399276).OrderBy(s => s.StrikePrice).ToList();
		}

		/// <summary>The strikes of one expiration series of the underlying.</summary>
		public List<StrikePriceSettings> __nd2b2927c6fa6ca0d5da50a9d(OrderTypes.ExpiryDate series)
		{
			if (underlying == null || series == null)
			{
				return new List<StrikePriceSettings>();
			}
			return underlying.GetAllStrikePricesSettings(series);
		}

		/// <summary>
		/// The at-the-money strikes of the shown series: the strike nearest the underlier's last
		/// price (both, when two are equally near); none without a price.
		/// </summary>
		public List<decimal> __n89394aca6353851d162b5299()
		{
			List<decimal> result = new List<decimal>();
			double price = __n4136a2263b2adfa3d51027cd();
			if (double.IsNaN(price) || price <= 0)
			{
				return result;
			}
			List<double> strikes = __n63a6b2419ddbf7d5b3edf41e(SeriesMarks.__nc4ecb2b206252f90abfd9359, __nc04e75d718285a2c8476035a.__nf3968d99e705275792ba9632)
				.Select(s => s.StrikePrice).Distinct().ToList();
			if (strikes.Count == 0)
			{
				return result;
			}
			double best = strikes.Min(s => Math.Abs(s - price));
			foreach (double strike in strikes)
			{
				if (Math.Abs(Math.Abs(strike - price) - best) < 1e-9)
				{
					result.Add((decimal)strike);
				}
			}
			return result;
		}

		/// <summary>
		/// The selected strikes: the edited option's strike when it is one of the shown strikes,
		/// else the at-the-money ones.
		/// </summary>
		public List<decimal> __n6154ce3102db868a86e03f50(__nc04e75d718285a2c8476035a kind)
		{
			List<StrikePriceSettings> strikes = __n63a6b2419ddbf7d5b3edf41e(SeriesMarks.__nc4ecb2b206252f90abfd9359, kind);
			if (editInstrument != null && strikes.Any(s => Math.Abs(s.StrikePrice - editInstrument.StrikePrice) < 1e-9))
			{
				return new List<decimal> { (decimal)editInstrument.StrikePrice };
			}
			return __n89394aca6353851d162b5299();
		}

		/// <summary>The row index of the first selected strike in the shown strike list (0 when there is none).</summary>
		public int __n9539aa26969fc2ab82a163d7(__nc04e75d718285a2c8476035a kind)
		{
			List<decimal> selected = __n6154ce3102db868a86e03f50(kind);
			if (selected.Count == 0)
			{
				return 0;
			}
			List<StrikePriceSettings> strikes = __n63a6b2419ddbf7d5b3edf41e(SeriesMarks.__nc4ecb2b206252f90abfd9359, kind);
			int index = strikes.FindIndex(s => (decimal)s.StrikePrice == selected[0]);
			return index < 0 ? 0 : index;
		}

		/// <summary>A chain row's state changed (a strike's row, by series, version and strike).</summary>
		public void __n726fe5e209243d490beeff95(Action<StrikeInfo> handler)
		{
			strikeInfoHandlers += handler;
		}

		public void __ncd5b0313757df66d657a534f(Action<StrikeInfo> handler)
		{
			strikeInfoHandlers -= handler;
		}

		/// <summary>The tools working on chain rows were unloaded: the rows go back to their plain state.</summary>
		public void __n859c76eb037956fe8b70e59a(Action handler)
		{
			toolsUnloadedHandlers += handler;
		}

		public void __n933c35cd6144633533770bff(Action handler)
		{
			toolsUnloadedHandlers -= handler;
		}

		/// <summary>A day bar of a chain instrument reached the trader (newQuote).</summary>
		public void __n4a956029b3545e23c739f94c(Action<InstrumentDayBarMessage> handler)
		{
			dayBarHandlers += handler;
		}

		public void __n849330a73ee0c39afef50dfe(Action<InstrumentDayBarMessage> handler)
		{
			dayBarHandlers -= handler;
		}

		/// <summary>The series marks changed (a series chosen for the chain).</summary>
		public void __n41f4210bc4b83a78fd3cb663(Action<SeriesMarksChange> handler)
		{
			seriesMarksHandlers += handler;
		}

		public void __n1a06baefa67f60cfe5d6c9e8(Action<SeriesMarksChange> handler)
		{
			seriesMarksHandlers -= handler;
		}

		/// <summary>The pricing basis of the chain changed (the price source the option prices are read from).</summary>
		public void __n26c75a7ec5dd7051240b43b4(Action handler)
		{
			if (handler == null)
			{
				return;
			}
			Action<PriceSource> wrapper;
			lock (pricingHandlers)
			{
				if (pricingHandlers.ContainsKey(handler))
				{
					return;
				}
				wrapper = source => handler();
				pricingHandlers[handler] = wrapper;
			}
			SubscribePriceSourceChanged(wrapper);
		}

		public void __n23b2d91b84550b16e5e97e1e(Action handler)
		{
			Action<PriceSource> wrapper;
			lock (pricingHandlers)
			{
				if (handler == null || !pricingHandlers.TryGetValue(handler, out wrapper))
				{
					return;
				}
				pricingHandlers.Remove(handler);
			}
			UnsubscribePriceSourceChanged(wrapper);
		}

		/// <summary>The underlying's options were loaded (the chain is rebuilt for it).</summary>
		public void __n2e2b1576411fe308c5799623(Action<IInstrument> handler)
		{
			instrumentsLoadedHandlers += handler;
		}

		public void __nc161fc848dc43e28153287ef(Action<IInstrument> handler)
		{
			instrumentsLoadedHandlers -= handler;
		}

		/// <summary>
		/// Reloads the underlying's series and tells the chain its options are loaded and each strike's row ready
		/// (its quantity cell takes a paper). While updates run the trader listens (newQuote) to the level-1 quotes
		/// of the underlier and of the chain's options; the previous chain's are dropped.
		/// </summary>
		private void ReloadChain()
		{
			__nb05cd79731d106b710779472.Load(underlying?.GetAllExpDates());
			UnsubscribeChainQuotes();
			if (underlying == null)
			{
				return;
			}
			instrumentsLoadedHandlers?.Invoke(underlying);
			quoteInstruments.Add(Underlier);
			foreach (OrderTypes.ExpiryDate series in underlying.GetAllExpDates() ?? new List<OrderTypes.ExpiryDate>())
			{
				foreach (StrikePriceSettings strike in __nd2b2927c6fa6ca0d5da50a9d(series))
				{
					quoteInstruments.Add(strike.CallEnabled ? FindInstrument(strike.TradableIdCall) : null);
					quoteInstruments.Add(strike.PutEnabled ? FindInstrument(strike.TradableIdPut) : null);
					strikeInfoHandlers?.Invoke(new StrikeInfo(series, strike.StrikeVersion, (decimal)strike.StrikePrice));
				}
			}
			quoteInstruments.RemoveAll(x => x == null || !updating);
			quoteInstruments.ForEach(x => x.SubscribeQuoteRequestListener(this));
		}

		private void UnsubscribeChainQuotes()
		{
			quoteInstruments.ForEach(x => x.UnsubscribeQuoteRequestListener(this));
			quoteInstruments.Clear();
		}

		private void OnChainQuote(QuoteMessage quote)
		{
			if (quote is InstrumentDayBarMessage dayBar)
			{
				dayBarHandlers?.Invoke(dayBar);
			}
		}
	}
}
