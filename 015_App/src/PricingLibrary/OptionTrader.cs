using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using ChartStyles;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using Trading.Orders;

namespace PricingLibrary
{
	/// <summary>
	/// The option trader's model behind the option trader panel: the trading account, the
	/// underlying and the instrument being edited, the quote fan-out to the chain rows and the paper
	/// book, the calculation settings (price basis, risk-free rate, lots) and the chain's colours.
	/// The chain asks it for option instruments by tradable id on the underlying's route; the
	/// chain's selection is handed back to the panel as an expiration/strike setting.
	/// </summary>
	public partial class OptionTrader : IDisposable, App.Alerts.IQuoteListener
	{
		private const string PriceSourceKey = "OptionsTrader.PriceSource";

		private const string RiskFreeRateKey = "OptionsTrader.RiskFreeRate";

		private const string ShowLotsKey = "OptionsTrader.ShowLots";

		private const string SymbolKey = "MDTopPanel.symbolsLookup.SelectedItems";

		private Account account;

		private CachedInstrument underlying;

		private IInstrument editInstrument;

		private int selectedIndex;

		private PriceSource priceSource = PriceSource.Mid;

		private double riskFreeRate;

		private bool showLots;

		private bool updating;

		private Action<InstrDateSettings> dateSettingsHandlers;

		private Action<PriceSource> priceSourceHandlers;

		private Action<Account> accountHandlers;

		/// <summary>The edited instrument changed: the option root the trader took (null when none).</summary>
		public event Action<IInstrument> EditInstrumentChanged;

		/// <summary>A level-1 quote of an option or of the underlying reached the trader.</summary>
		public event Action<Quote1Message> Q1Changed;

		public event Action<Quote1Message> Quote1Received;

		public event Action<Quote3Message> Quote3Received;

		public event Action<PaperState> PaperStateChanged;

		/// <summary>A calculation setting (rate, price basis, underlying) changed: greeks must be recomputed.</summary>
		public event Action ParametersChanged;

		public event Action<bool> ShowLotsChanged;

		public Color AtmStrikeColor { get; set; }

		public Color StdColor { get; set; }

		public Color StdColorX2 { get; set; }

		public Color ChainAtmStrikeColor { get; set; }

		public Color ChainStdColor { get; set; }

		public Color InTheMoneyColor { get; set; } = Color.FromArgb(40, 60, 90);

		public Color OutOfTheMoneyColor { get; set; } = Color.Empty;

		/// <summary>The instrument a new paper starts from before its real option is resolved: the edited instrument, else the underlying.</summary>
		public IInstrument ayto
		{
			get { return editInstrument ?? underlying; }
		}

		public bool ShowLots
		{
			get { return showLots; }
			set
			{
				if (showLots == value)
				{
					return;
				}
				showLots = value;
				ShowLotsChanged?.Invoke(value);
			}
		}

		public PriceSource PriceSource
		{
			get { return priceSource; }
			set
			{
				if (priceSource == value)
				{
					return;
				}
				priceSource = value;
				priceSourceHandlers?.Invoke(value);
				ParametersChanged?.Invoke();
			}
		}

		public double RiskFreeRate
		{
			get { return riskFreeRate; }
			set
			{
				if (riskFreeRate == value)
				{
					return;
				}
				riskFreeRate = value;
				ParametersChanged?.Invoke();
			}
		}

		public Account GetAccount()
		{
			return account;
		}

		/// <summary>The accounts linked panels receive: the trader's one account, or none.</summary>
		public List<Account> GetAccounts()
		{
			return account == null ? null : new List<Account> { account };
		}

		public void SetAccount(Account account)
		{
			if (this.account == account)
			{
				return;
			}
			this.account = account;
			PaperPositionCache.TradingAccount = account;
			accountHandlers?.Invoke(account);
			ParametersChanged?.Invoke();
		}

		/// <summary>Subscribes to the trader's account changes (the chain re-reads its account).</summary>
		public void SubscribeAccountChanged(Action<Account> handler)
		{
			accountHandlers += handler;
		}

		/// <summary>Unsubscribes from the trader's account changes.</summary>
		public void UnsubscribeAccountChanged(Action<Account> handler)
		{
			accountHandlers -= handler;
		}

		/// <summary>The tradable underlying whose quotes price the chain: the option root's underlier.</summary>
		public CachedInstrument GetUnderlying()
		{
			return Underlier as CachedInstrument;
		}

		public IInstrument GetUnderlier()
		{
			return Underlier;
		}

		/// <summary>The instrument the option panels compare their rows with: the underlying.</summary>
		public IInstrument GetCurrentInstrument()
		{
			return underlying;
		}

		public IInstrument GetEditInstrument()
		{
			return editInstrument;
		}

		public int GetSelectedIndex()
		{
			return selectedIndex;
		}

		/// <summary>
		/// A new underlying, which becomes the edited instrument; the chain is reloaded when updates
		/// run.
		/// </summary>
		public void SetInstrument(CachedInstrument instrument)
		{
			if (instrument == null || ReferenceEquals(instrument, underlying))
			{
				return;
			}
			underlying = instrument;
			// The paper book follows the option root (its expirations) and the root's underlier.
			PaperPositionCache.OptionSeries = instrument.ForwardBaseInstrument;
			PaperPositionCache.Underlier = instrument;
			selectedIndex = 0;
			SetEditInstrument(instrument);
			ParametersChanged?.Invoke();
			if (updating)
			{
				Reload(true);
			}
		}

		public void SetEditInstrument(IInstrument instrument)
		{
			if (ReferenceEquals(editInstrument, instrument))
			{
				return;
			}
			editInstrument = instrument;
			EditInstrumentChanged?.Invoke(instrument);
		}

		/// <summary>An option of the underlying's chain, found by tradable id on the underlying's route; null when there is no underlying.</summary>
		public IInstrument FindInstrument(string tradableId)
		{
			if (underlying == null || string.IsNullOrEmpty(tradableId))
			{
				return null;
			}
			return underlying.DataCache?.Instruments.GetInstrumentByTradableRoute(tradableId, underlying.RouteId);
		}

		public void SubscribeDateSettings(Action<InstrDateSettings> handler)
		{
			dateSettingsHandlers += handler;
		}

		public void UnsubscribeDateSettings(Action<InstrDateSettings> handler)
		{
			dateSettingsHandlers -= handler;
		}

		/// <summary>The chain's selected expiration and strike go to the panel, which opens the order for it.</summary>
		public void InstrumentForOrder(InstrDateSettings settings)
		{
			if (settings == null)
			{
				return;
			}
			dateSettingsHandlers?.Invoke(settings);
		}

		public void SubscribePriceSourceChanged(Action<PriceSource> handler)
		{
			priceSourceHandlers += handler;
		}

		public void UnsubscribePriceSourceChanged(Action<PriceSource> handler)
		{
			priceSourceHandlers -= handler;
		}

		/// <summary>A quote of a chain row: level-1 quotes go to the Q1 listeners, level-3 to the book's.</summary>
		public void newQuote(QuoteMessage quote)
		{
			if (quote is Quote1Message q1)
			{
				Q1Changed?.Invoke(q1);
				Quote1Received?.Invoke(q1);
			}
			else if (quote is Quote3Message q3)
			{
				Quote3Received?.Invoke(q3);
			}
			OnChainQuote(quote);
		}

		public void SetPaperState(PaperState state)
		{
			PaperStateChanged?.Invoke(state);
		}

		/// <summary>Starts the updates once the panel is shown; the chain is loaded for the current underlying.</summary>
		public void StartUpdates()
		{
			if (updating)
			{
				return;
			}
			updating = true;
			Reload(true);
		}

		/// <summary>
		/// Reloads the chain: the edited instrument goes back to the underlying when <paramref name="full"/>
		/// is set, and the listeners recompute with the current parameters.
		/// </summary>
		public void Reload(bool full)
		{
			if (full)
			{
				SetEditInstrument(underlying);
			}
			ReloadChain();
			ParametersChanged?.Invoke();
		}

		/// <summary>The trader's calculation settings saved with the panel (the panel saves the symbol itself).</summary>
		public ArrayList Properties
		{
			get
			{
				ArrayList list = new ArrayList();
				list.Add(new PropertyItem(PriceSourceKey, priceSource.ToString(), 3, "property.hidden"));
				list.Add(new PropertyItem(RiskFreeRateKey, riskFreeRate.ToString(CultureInfo.InvariantCulture), 3, "property.hidden"));
				list.Add(new PropertyItem(ShowLotsKey, showLots, 4, "property.hidden"));
				return list;
			}
		}

		/// <summary>
		/// Restores the settings <see cref="Properties"/> saved and the underlying of the symbol the panel saved;
		/// a missing or unreadable value keeps the current one.
		/// </summary>
		public void callBack(ArrayList properties)
		{
			if (properties == null)
			{
				return;
			}
			PropertyItem item = PropertyItem.Find(properties, PriceSourceKey);
			PriceSource source;
			if (item != null && Enum.TryParse(Convert.ToString(item.Value), out source))
			{
				PriceSource = source;
			}
			item = PropertyItem.Find(properties, RiskFreeRateKey);
			double rate;
			if (item != null && double.TryParse(Convert.ToString(item.Value), NumberStyles.Float, CultureInfo.InvariantCulture, out rate))
			{
				RiskFreeRate = rate;
			}
			item = PropertyItem.Find(properties, ShowLotsKey);
			if (item != null && item.Value is bool lots)
			{
				ShowLots = lots;
			}
			item = PropertyItem.Find(properties, SymbolKey);
			if (item != null && item.Value is string symbol)
			{
				SetInstrument(global::Charting.UserSession.Current.GetInstrumentCache().GetOptionInstrumentAsync(CachedInstrument.ParseDescription(symbol)).Result as CachedInstrument);
			}
		}

		/// <summary>The key of a chain row: expiration, series version and strike.</summary>
		public static string MakeStrikeKey(DateTime expirationDate, string version, decimal strike)
		{
			return expirationDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "_" + (version ?? string.Empty) + "_" + strike.ToString(CultureInfo.InvariantCulture);
		}

		public virtual void Dispose()
		{
			updating = false;
			UnsubscribeChainQuotes();
			DisposePapers();
			dateSettingsHandlers = null;
			priceSourceHandlers = null;
			accountHandlers = null;
			EditInstrumentChanged = null;
			Q1Changed = null;
			Quote1Received = null;
			Quote3Received = null;
			PaperStateChanged = null;
			ParametersChanged = null;
			ShowLotsChanged = null;
			strikeInfoHandlers = null;
			toolsUnloadedHandlers = null;
			dayBarHandlers = null;
			seriesMarksHandlers = null;
			instrumentsLoadedHandlers = null;
			editInstrument = null;
			underlying = null;
		}

		partial void DisposePapers();
	}
}
