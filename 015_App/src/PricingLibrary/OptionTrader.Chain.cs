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
		public SeriesList Series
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
		public Quote1Message UnderlierQuote
		{
			get { return Underlier?.LastQuote; }
		}

		/// <summary>The underlier's last price for the trader's account (NaN without an underlying).</summary>
		public double GetUnderlierLastPrice()
		{
			if (Underlier?.Level1 == null)
			{
				return double.NaN;
			}
			return Underlier.Level1.getLastPrice(account, true);
		}

		/// <summary>The chain rows are coloured by moneyness from the underlier's quote.</summary>
		public ChainColoring GetChainColoring()
		{
			return ChainColoring.Moneyness;
		}

		/// <summary>The highlight ranges for the other colouring; none are set in this trader (null: nothing highlighted).</summary>
		public HighlightData GetHighlightData()
		{
			return null;
		}

		/// <summary>The chain centres the selected strike.</summary>
		public StrikeScrolling GetStrikeScrolling()
		{
			return StrikeScrolling.Centered;
		}

		/// <summary>The strikes of the first series carrying the mark, by strike price.</summary>
		public List<StrikePriceSettings> GetMarkedSeriesStrikes(SeriesMarks mark, StrikeKind kind)
		{
			List<SeriesItem> marked = Series.GetMarked(mark);
			if (marked.Count == 0)
			{
				return new List<StrikePriceSettings>();
			}
			return GetSeriesStrikes(marked[0].Series).OrderBy(s => s.StrikePrice).ToList();
		}

		/// <summary>The strikes of one expiration series of the underlying.</summary>
		public List<StrikePriceSettings> GetSeriesStrikes(OrderTypes.ExpiryDate series)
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
		public List<decimal> GetAtTheMoneyStrikes()
		{
			List<decimal> result = new List<decimal>();
			double price = GetUnderlierLastPrice();
			if (double.IsNaN(price) || price <= 0)
			{
				return result;
			}
			List<double> strikes = GetMarkedSeriesStrikes(SeriesMarks.Shown, StrikeKind.All)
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
		public List<decimal> GetSelectedStrikes(StrikeKind kind)
		{
			List<StrikePriceSettings> strikes = GetMarkedSeriesStrikes(SeriesMarks.Shown, kind);
			if (editInstrument != null && strikes.Any(s => Math.Abs(s.StrikePrice - editInstrument.StrikePrice) < 1e-9))
			{
				return new List<decimal> { (decimal)editInstrument.StrikePrice };
			}
			return GetAtTheMoneyStrikes();
		}

		/// <summary>The row index of the first selected strike in the shown strike list (0 when there is none).</summary>
		public int GetSelectedStrikeIndex(StrikeKind kind)
		{
			List<decimal> selected = GetSelectedStrikes(kind);
			if (selected.Count == 0)
			{
				return 0;
			}
			List<StrikePriceSettings> strikes = GetMarkedSeriesStrikes(SeriesMarks.Shown, kind);
			int index = strikes.FindIndex(s => (decimal)s.StrikePrice == selected[0]);
			return index < 0 ? 0 : index;
		}

		/// <summary>A chain row's state changed (a strike's row, by series, version and strike).</summary>
		public void SubscribeStrikeInfo(Action<StrikeInfo> handler)
		{
			strikeInfoHandlers += handler;
		}

		public void UnsubscribeStrikeInfo(Action<StrikeInfo> handler)
		{
			strikeInfoHandlers -= handler;
		}

		/// <summary>The tools working on chain rows were unloaded: the rows go back to their plain state.</summary>
		public void SubscribeToolsUnloaded(Action handler)
		{
			toolsUnloadedHandlers += handler;
		}

		public void UnsubscribeToolsUnloaded(Action handler)
		{
			toolsUnloadedHandlers -= handler;
		}

		/// <summary>A day bar of a chain instrument reached the trader (newQuote).</summary>
		public void SubscribeDayBar(Action<InstrumentDayBarMessage> handler)
		{
			dayBarHandlers += handler;
		}

		public void UnsubscribeDayBar(Action<InstrumentDayBarMessage> handler)
		{
			dayBarHandlers -= handler;
		}

		/// <summary>The series marks changed (a series chosen for the chain).</summary>
		public void SubscribeSeriesMarksChanged(Action<SeriesMarksChange> handler)
		{
			seriesMarksHandlers += handler;
		}

		public void UnsubscribeSeriesMarksChanged(Action<SeriesMarksChange> handler)
		{
			seriesMarksHandlers -= handler;
		}

		/// <summary>The pricing basis of the chain changed (the price source the option prices are read from).</summary>
		public void SubscribePricingChanged(Action handler)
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

		public void UnsubscribePricingChanged(Action handler)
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
		public void SubscribeInstrumentsLoaded(Action<IInstrument> handler)
		{
			instrumentsLoadedHandlers += handler;
		}

		public void UnsubscribeInstrumentsLoaded(Action<IInstrument> handler)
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
			Series.Load(underlying?.GetAllExpDates());
			UnsubscribeChainQuotes();
			if (underlying == null)
			{
				return;
			}
			instrumentsLoadedHandlers?.Invoke(underlying);
			quoteInstruments.Add(Underlier);
			foreach (OrderTypes.ExpiryDate series in underlying.GetAllExpDates() ?? new List<OrderTypes.ExpiryDate>())
			{
				foreach (StrikePriceSettings strike in GetSeriesStrikes(series))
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
