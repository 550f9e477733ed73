/*
 * Represents one watchlist row bound to a trading instrument: getValue produces the raw, sortable
 * value for each column and getColumnLabel turns it into display text, with a column's position
 * equal to its ColumnKind value. ResolveInstrument finds the instrument from the stored
 * description, detaches from the previous one, loads its last quote and trade, and re-attaches
 * quote subscriptions and event handlers. Incoming quotes and instrument events all end in
 * fireUpdate, which pushes the item to each registered listener and marshals to a control's UI
 * thread when needed. Quote subscriptions follow IsDisplayed, and ReleaseSubscriptions, also run
 * by Dispose, marks the item released so later updates are dropped. Static tables define the
 * column layout, sort data types, always-hidden kinds and menu order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using AccountSelection;
using AccountLookup;
using Core2;
using Instruments2;
using Resources;
using WatchlistColumns;
using QuickTableControls;

using ColumnKind = WatchlistColumns.ColumnKind;

using AccountFilter = TradeHistory.AccountFilter;
using SyntheticInstrument = Trading.Orders.SyntheticBasket;
using InstrumentChangedHandler = Trading.Orders.CompletedHandler;
using SearchInstrumentType = Positions.SearchInstrumentType;
using RulesSetType = System.String;
namespace Accounts
{
    using InstrumentCache = App.DataSource.InstrumentCache;
	public partial class WatchlistItem : TableItemBase, ITableItem2.ITableItem, IQuoteListener, IDisposable, App.Grid.IMenuSortable
	{
		/// <summary>
		/// Free-text note for the Comment column; null and empty both show as an empty cell.
		/// </summary>
		private string comment;
		/// <summary>
		/// Identity of the instrument to look up: set by the description constructor, read by
		/// ResolveInstrument for its search, and overwritten from the resolved instrument once one
		/// is found. It also supplies the Instrument column's name while nothing is resolved.
		/// </summary>
		private InstrumentDescription description;
		/// <summary>
		/// Backing field for Instrument; assign through the property so the Update handler moves
		/// with it. ReleaseSubscriptions unhooks the handlers but keeps this reference.
		/// </summary>
		private Trading.Orders.IInstrument instrument;
		/// <summary>
		/// Sequential string id from itemCounter, assigned only by the constructor that takes a
		/// description; the settings-only constructor leaves it null.
		/// </summary>
		private string itemId;
		/// <summary>
		/// Contract day, month and year copied by UpdateContractMonth; the ExpDate cases use them
		/// only while no instrument is resolved. They stay 0 until copied, and a zero month or year
		/// makes getValue give DateTime.MinValue for ExpDate.
		/// </summary>
		private int contractMonth;
		private int contractDay;
		private int contractYear;
		/// <summary>
		/// Listeners notified by fireUpdate; addItemListener and removeItemListener keep it free of
		/// duplicates. The capacity of 10 only presizes the list.
		/// </summary>
		private readonly List<IItemListener> itemListeners;
		/// <summary>
		/// Most recent type 1 message kept by newQuote; ResolveInstrument seeds it from the
		/// instrument, then from the quote cache, or with an empty Quote1Message when neither has
		/// one.
		/// </summary>
		private Quote1Message lastQuote;
		/// <summary>
		/// Most recent type 4 message, stored by newQuote.
		/// </summary>
		private Quote3Message lastTrade;
		/// <summary>
		/// Gates the Date and Time labels, which show N/A while it is false. newQuote (type 1) and
		/// each fireUpdate set it true; ResolveInstrument sets it false after seeding an empty
		/// quote.
		/// </summary>
		private bool hasQuoteTime;

		#region Prop

		public string Comment
		{
			get { return comment; }
			set { comment = value; }
		}

		public InstrumentDescription Description
		{
			get { return description; }
		}

		public Trading.Orders.IInstrument Instrument
		{
			get { return instrument; }
			// Moves the Update handler from the old instrument to the new one, so only the current
			// instrument raises OnInstrumentUpdate for this item; assigning null just detaches.
			protected set
			{
				if (instrument != null)
					instrument.Update -= OnInstrumentUpdate;
				instrument = value;
				if (instrument != null)
					instrument.Update += OnInstrumentUpdate;
			}
		}

		public override bool IsDisplayed
		{
			get { return base.IsDisplayed; }
			set
			{
				// The old value is read before the new one is stored so the quote subscription is
				// toggled only on a real change; setting the same value twice does not subscribe
				// twice.
				bool changed = base.IsDisplayed != value;
				base.IsDisplayed = value;
				if (changed)
				{
					// SetQuoteSubscription does nothing unless IsSubscribed is set and an
					// instrument is resolved, so showing or hiding an unresolved row leaves
					// subscriptions alone.
					SetQuoteSubscription(IsDisplayed);
				}
			}
		}

		/// <summary>
		/// Looked up from the current user session on every read, so the prices and changes from
		/// getValue and getColumnLabel follow whichever account is selected at that moment; no
		/// account is cached here.
		/// </summary>
		private Account MyAccount
		{
			get
			{
				return global::Charting.UserSession.Current.GetAccountSelection().GetCurrentAccount();
			}
		}

		#endregion

		/// <summary>
		/// Raised by the instrument's Update event and forwarded straight to fireUpdate.
		/// </summary>
		private void OnInstrumentUpdate(object sender, EventArgs e)
		{
			fireUpdate();
		}

		/// <summary>
		/// Handler attached to synthetic instruments by ResolveInstrument: re-reads the description
		/// from the instrument and notifies listeners. Nothing happens while no instrument is
		/// resolved.
		/// </summary>
		protected void RefreshInstrument()
		{
			if (Instrument != null)
			{
				description = Instrument?.InstrumentDescription;
				fireUpdate();
			}
		}

		/// <summary>
		/// Hands the resolved instrument to the base class; null until ResolveInstrument finds one.
		/// </summary>
		public override Trading.Orders.IInstrument GetCurrentInstrument()
		{
			return Instrument;
		}

		/// <summary>
		/// Only creates the listener list; instrument, description and id stay unset.
		/// </summary>
		public WatchlistItem(SessionSettings sessionSettings)
			: base(sessionSettings)
		{
			itemListeners = new List<IItemListener>(10);
		}

		/// <summary>
		/// Shared by all items; each description constructor takes the current value and then
		/// increments it, so the first item gets id "0" and the next "1".
		/// </summary>
		private static int itemCounter = 0;
		/// <summary>
		/// Assigns the next id and keeps the description for a later ResolveInstrument; no
		/// instrument is looked up here.
		/// </summary>
		public WatchlistItem(InstrumentDescription instDescr, SessionSettings sessionSettings)
			: this(sessionSettings)
		{
			this.itemId = (itemCounter++).ToString();
			this.description = instDescr;
		}

		/// <summary>
		/// Gives a group key only for the Type column of an option instrument: a nonzero PutCall
		/// maps to the translated put label and zero to the call label. Any other column or
		/// instrument returns null.
		/// </summary>
		public override string GetGroupKey(int i)
		{
			if (i == (int)ColumnKind.Panel_Watchlist_Type && Instrument != null && Instrument.isOptionSymbol())
			{
				if (Instrument.PutCall != 0)
					return Charting.Localization2.Translate("panel.watchlist.Type.Option.Put");
				else
					return Charting.Localization2.Translate("panel.watchlist.Type.Option.Call");
			}

			return null;
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			// Sort type is looked up by column position in columnDataTypes; positions past its
			// end, such as extra columns, fall back to DOUBLE.
			if (columnIndex < columnDataTypes.Length)
				return columnDataTypes[columnIndex];

			return QuickTableComparingType.DOUBLE;
		}

		public virtual string ItemId
		{
			get { return itemId; }
		}

		/// <summary>
		/// Counts only the static columns, not extra columns held in ExtraValues.
		/// </summary>
		public virtual int ColumnCount()
		{
			return columns.Length;
		}

		/// <summary>
		/// A listener already in the list is ignored, so fireUpdate calls each listener once per
		/// update.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
			if (!itemListeners.Contains(listener))
				itemListeners.Add(listener);
		}

		public void removeItemListener(IItemListener listener)
		{
			if (itemListeners.Contains(listener))
				itemListeners.Remove(listener);
		}

		/// <summary>
		/// Notifies listeners that this row changed; quote handlers, instrument events and
		/// ResolveInstrument all end here.
		/// </summary>
		public override void fireUpdate()
		{
			// Once ReleaseSubscriptions has set IsReleased, updates are dropped and no listener is
			// called.
			if (IsReleased)
			{
				return;
			}
			// Any update marks the quote time as known, which lets the Date and Time labels show
			// values.
			hasQuoteTime = true;
			IItemListener currListener = null;
			try
			{
				for (int i = 0; i < itemListeners.Count; i++)
				{
					currListener = itemListeners[i];
					// Listeners that are controls created on another thread are updated through
					// BeginInvoke on their own UI thread. Others are called directly on the
					// calling thread. One listener's exception does not keep the update from the rest.
					try
					{
					if (currListener is Control && ((Control)currListener).InvokeRequired)
						((Control)currListener).BeginInvoke(new ItemUpdateCallback(currListener.updateItem), new object[] { this });
					else
						currListener.updateItem(this);
					}
					catch { }
				}
			}
			catch { }
		}

		/// <summary>
		/// Returns the raw value for a column, used for sorting and as the input to getColumnLabel.
		/// Each case returns a neutral value while no instrument is resolved, mostly 0.0, an empty
		/// string, DateTime.MinValue, or -1.0 for the spread columns.
		/// </summary>
		public virtual object getValue(int column)
		{
			// Positions past the static columns come from ExtraValues when a value is stored
			// there; a position with no stored value falls through to the switch and ends in the
			// default 0.0.
			if (column >= columns.Length &&
				ExtraValues.ContainsKey(column))
				return ExtraValues[column];

			// The integer position is cast straight to ColumnKind, so an entry's position in
			// columns must equal its ColumnKind value.
			switch ((ColumnKind)column)
			{
				case ColumnKind.Panel_Watchlist_Instrument:
					// With no instrument the name comes from the stored description, so an
					// unresolved row still shows the name it was created with; with no description
					// either it is an empty string.
					return Instrument == null ? (description == null ? "" : description.InstrumentName) : Instrument.DisplayName;
				case ColumnKind.field_last:
					// Prices are read for the currently selected account; every rounded price case
					// here passes 0.0 as the second argument to Utils.Round.
					return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.getLastPrice(MyAccount, true), 0.0);
				case ColumnKind.field_last_size:
					// Sizes follow the session's lots setting, so the same quote can show
					// different numbers once that setting changes.
					return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.getLastSize(SessionSettings.IsQuantityInLots), 0.0);
				case ColumnKind.Panel_Watchlist_Date:
				case ColumnKind.Panel_Watchlist_Time:
					// Date and Time share one value: the last message time converted to local time
					// through the session and the instrument's data cache, or DateTime.MinValue
					// when unknown. getColumnLabel picks the date or the time part.
					return Instrument == null || Instrument.Level1.getLastMessageTime == DateTime.MinValue ? DateTime.MinValue : SessionSettings.ToLocalTime(Instrument.Level1.getLastMessageTime, ((CachedInstrument)Instrument).DataCache);
				case ColumnKind.field_bid:
					return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.getBid(MyAccount), 0.0);
				case ColumnKind.field_bid_size:
					return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.getBidSize(SessionSettings.IsQuantityInLots), 0.0);
				case ColumnKind.field_ask:
					return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.getAsk(MyAccount), 0.0);
				case ColumnKind.field_ask_size:
					return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.getAskSize(SessionSettings.IsQuantityInLots), 0.0);
				case ColumnKind.Panel_Watchlist_Change:
					// A null change from Level1 becomes 0.0 instead of being returned as null.
					return Instrument == null ? 0.0 : Instrument.Level1.getChange(MyAccount) ?? 0.0;
				case ColumnKind.Panel_Watchlist_Change_Pr:
					return Instrument == null ? 0.0 : Utils.ValueOrDefault(Instrument.Level1.getChangePercent(MyAccount), 0.0);
				case ColumnKind.Panel_Watchlist_Open:
					return Instrument == null ? 0.0 : Utils.Round(Instrument.InstrumentDayInfo.GetOpenPrice(MyAccount), 0.0);
				case ColumnKind.Panel_Watchlist_High:
					return Instrument == null ? 0.0 : Utils.Round(Instrument.InstrumentDayInfo.GetHighPrice(MyAccount), 0.0);
				case ColumnKind.Panel_Watchlist_Low:
					return Instrument == null ? 0.0 : Utils.Round(Instrument.InstrumentDayInfo.GetLowPrice(MyAccount), 0.0);
				case ColumnKind.Panel_Watchlist_PrevClose:
					return Instrument == null ? 0.0 : Utils.Round(Instrument.InstrumentDayInfo.GetPrevClosePrice(MyAccount), 0.0);
				case ColumnKind.Panel_Watchlist_LotSize:
					// Lot size is an int and is reported only for price-based quoting; other
					// quoting types give 0 here, while getColumnLabel shows Level1's own lot size
					// text for them.
					return Instrument == null ? 0 : (Instrument.QuotingType == QuotingType.PriceBased ? Instrument.LotSize : 0);
				case ColumnKind.Panel_Watchlist_ExpDate:
					{
						// A resolved instrument's expiry is used only when its year is above 2000
						// and its month and day are positive; otherwise the result is
						// DateTime.MinValue.
						if (Instrument != null)
							return Instrument.ExpDateReal.Year > 2000 && Instrument.ExpDateReal.Month > 0 && Instrument.ExpDateReal.Day > 0 ? SessionSettings.ToLocalTime(Instrument.ExpDateReal, ((CachedInstrument)Instrument).DataCache) : DateTime.MinValue;
						// Without an instrument the contract fields are used, and a zero day falls
						// back to the first of the month: contractMonth 3 with contractDay 0 gives
						// day 1 of month 3 in contractYear. A zero month or year gives
						// DateTime.MinValue.
						return (contractMonth > 0 && contractYear > 0) ?
							(contractDay > 0 ? new DateTime(contractYear, contractMonth, contractDay) : new DateTime(contractYear, contractMonth, 1)) :
							DateTime.MinValue;
					}
				case ColumnKind.Panel_Watchlist_Spread:
					// -1.0 marks a missing spread, so it is not confused with a real spread of
					// zero.
					return Instrument == null ? -1.0 : Instrument.Level1.getSpread(MyAccount);
				case ColumnKind.Panel_Watchlist_Spread_Pr:
					return Instrument == null ? -1.0 : Instrument.Level1.getSpreadPercent(MyAccount);
				case ColumnKind.Panel_Watchlist_Descr:
					// Null and empty descriptions both become string.Empty.
					return string.IsNullOrEmpty(Instrument?.Description) ? string.Empty : Instrument.Description;
				case ColumnKind.Panel_Watchlist_Type:
					return Instrument == null ? "" : Utils.GetInstrumentTypeName(Instrument);
				case ColumnKind.Panel_Watchlist_MarketCap:
					return 0.0;
				case ColumnKind.Panel_Watchlist_LastUpdate:
					return Instrument == null ? 0.0 : Instrument.Level1.getLastUpdate;
				case ColumnKind.Panel_Watchlist_IndicativeAuctionPrice:
					return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.getIndicativeAuctionPrice, 0.0);
				case ColumnKind.Panel_Watchlist_CurrentSession:
					return Instrument == null ? Charting.Localization2.Translate("general.N_A") : Instrument.ExchangeSessionName;
				case ColumnKind.Panel_Watchlist_TradingStatus:
					// The status text helper is handed the instrument even when it is null.
					return CachedInstrument.GetInstrumentStatusText(Instrument, SessionSettings);
				case ColumnKind.Panel_Watchlist_Ticks:
					return Instrument == null ? 0.0 : Utils.Round((double)Instrument.InstrumentDayInfo.GetTicks(), 0.0);
				case ColumnKind.field_open_interest:
					{
						// Open interest is returned as a long; a null or non-positive value
						// becomes 0.
						return Instrument?.InstrumentDayInfo?.OpenInterest != null && Instrument.InstrumentDayInfo.OpenInterest > 0L ? Instrument.InstrumentDayInfo.OpenInterest : 0L;
					}
				case ColumnKind.field_settlepx:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.InstrumentDayInfo.SettlementPrice, 0.0);
					}
				case ColumnKind.field_prevsettlepx:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.InstrumentDayInfo.PrevSettlementPrice, 0.0);
					}
				case ColumnKind.field_prevcloseprice:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.InstrumentDayInfo.GetClose(MyAccount), 0.0);
					}
				case ColumnKind.field_marketdata_exchange:
					return Instrument == null ? string.Empty : Instrument.MarketDataExchange;
				case ColumnKind.Panel_Watchlist_Volume:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.InstrumentDayInfo.GetVolume(), 0.0);
					}
				case ColumnKind.Panel_Watchlist_Match_Volume:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.getIndicativeAuctionVolume(SessionSettings.IsQuantityInLots), 0.0);
					}
				case ColumnKind.Panel_Watchlist_Comment:
					// The raw comment is kept with its line breaks; getColumnLabel flattens them
					// for display.
					return !string.IsNullOrEmpty(Comment) ? Comment : string.Empty;
				case ColumnKind.Panel_Watchlist_High_13:
					{
						return Instrument == null ? 0.0 : Instrument.InstrumentDayInfo.High13WeekPrice ?? 0.0;
					}
				case ColumnKind.Panel_Watchlist_Low_13:
					{
						return Instrument == null ? 0.0 : Instrument.InstrumentDayInfo.Low13WeekPrice ?? 0.0;
					}
				case ColumnKind.Panel_Watchlist_High_26:
					{
						return Instrument == null ? 0.0 : Instrument.InstrumentDayInfo.High26WeekPrice ?? 0.0;
					}
				case ColumnKind.Panel_Watchlist_Low_26:
					{
						return Instrument == null ? 0.0 : Instrument.InstrumentDayInfo.Low26WeekPrice ?? 0.0;
					}
				case ColumnKind.Panel_Watchlist_High_52:
					{
						return Instrument == null || !Instrument.InstrumentDayInfo.GetHigh52().HasValue ? 0.0 : Utils.Round(Instrument.InstrumentDayInfo.GetHigh52().Value, 0.0);
					}
				case ColumnKind.Panel_Watchlist_Low_52:
					{
						return Instrument == null || !Instrument.InstrumentDayInfo.GetLow52().HasValue ? 0.0 : Utils.Round(Instrument.InstrumentDayInfo.GetLow52().Value, 0.0);
					}
				case ColumnKind.Panel_Watchlist_ReferencePrice:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.InstrumentDayInfo.ReferencePrice, 0.0);
					}
				case ColumnKind.Panel_Watchlist_TradedValue:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.getTradedValue, 0.0);
					}
				case ColumnKind.Panel_Watchlist_OffExchangeVolume:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.getOffExchangeVolume(SessionSettings.IsQuantityInLots), 0.0);
					}
				case ColumnKind.Panel_Watchlist_OffExchangeValue:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.getOffExchangeValue, 0.0);
					}
				case ColumnKind.Panel_Watchlist_NormalMarketSize:
					{
						return Instrument == null ? string.Empty : Instrument.Level1.getNormalMarketSize;
					}
				case ColumnKind.Panel_Watchlist_Limit_High:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.Limits.HighLimit, 0.0);
					}
				case ColumnKind.Panel_Watchlist_Limit_Low:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.Limits.LowLimit, 0.0);
					}
				case ColumnKind.Panel_Watchlist_CBAuctionStart:
					{
						return Instrument == null ? DateTime.MinValue : Instrument.Level1.CbAuctionStart;
					}
				case ColumnKind.field_auction_end_time:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.AuctionEndTime;
					}
				case ColumnKind.field_avg_price:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.AveragePrice, 0.0);
					}
				case ColumnKind.field_total_buy_qty:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.TotalBuyQuantity, 0.0);
					}
				case ColumnKind.field_hi_oi:
					{
						// The cast to long? gives both branches one type; a boxed non-null long?
						// is a plain boxed long, so getColumnLabel's final check for long matches
						// it.
						return Instrument == null ? (long?)0L : (Instrument.Level1.HighOpenInterest ?? 0L);
					}
				case ColumnKind.field_low_oi:
					{
						return Instrument == null ? (long?)0L : (Instrument.Level1.LowOpenInterest ?? 0L);
					}
				case ColumnKind.field_initiator_price:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.InitiatorPrice, 0.0);
					}
				case ColumnKind.field_initiator_size:
					{
						return Instrument == null ? (long?)0L : (Instrument.Level1.InitiatorSize ?? 0L);
					}
				case ColumnKind.field_initiator_type:
					{
						return Instrument == null ? (int?)0 : (Instrument.Level1.InitiatorType ?? 0);
					}
				case ColumnKind.field_last_traded_time:
					{
						return Instrument == null ? DateTime.MinValue : Utils.Normalize(Instrument.Level1.LastTradedTime);
					}
				case ColumnKind.field_total_sell_qty:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.TotalSellQuantity, 0.0);
					}
				case ColumnKind.field_calc_traded_val:
					{
						return Instrument == null ? 0.0 : Utils.Round(Instrument.Level1.CalculatedTradedValue, 0.0);
					}
				case ColumnKind.field_auction_number:
					{
						return Instrument == null ? (int?)0 : (Instrument.Level1.AuctionNumber ?? 0);
					}
				case ColumnKind.field_auction_status:
					{
						return Instrument == null ? (int?)0 : (Instrument.Level1.AuctionStatus ?? 0);
					}
				case ColumnKind.field_instrument_id:
					{
						// Reads the additional integer stored under the Token key; when the lookup
						// fails the result is 0.
						return Instrument != null && CachedInstrument.TryGetAdditionalInt(Instrument, "Token", out int? token) ? token : 0;
					}
				case ColumnKind.field_display_range:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : CachedInstrument.FormatPriceRange(Instrument);
					}
				case ColumnKind.field_instrument_name:
					{
						// This case and the three after it read named additional strings from the
						// instrument and give string.Empty when the instrument is missing or the
						// key is absent.
						return Instrument == null || !CachedInstrument.TryGetAdditionalString(Instrument, "Instrument name", out string instrumentName) ? string.Empty : instrumentName;
					}
				case ColumnKind.field_market_name:
					{
						return Instrument == null || !CachedInstrument.TryGetAdditionalString(Instrument, "Market type", out string marketName) ? string.Empty : marketName;
					}
				case ColumnKind.field_ext_symbol:
					{
						return Instrument == null || !CachedInstrument.TryGetAdditionalString(Instrument, "Symbol", out string extSymbol) ? string.Empty : extSymbol;
					}
				case ColumnKind.field_series:
					{
						return Instrument == null || !CachedInstrument.TryGetAdditionalString(Instrument, "Series", out string series) ? string.Empty : series;
					}
				case ColumnKind.field_remaining_qty:
					// A null instrument gives 0.0 through the null-coalescing operator.
					return Instrument?.Level1.RemainingQuantity ?? 0.0;
				case ColumnKind.field_remaining_qty_side:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.RemainingQuantitySideStr;
				// These three kinds return null, which getColumnLabel's final branch turns into an
				// empty string.
				case ColumnKind.Panel_Watchlist_Order:
				case ColumnKind.Panel_Watchlist_MarketOrder:
				case ColumnKind.WatchList_ITAdvancedChart:
					return null;
				case ColumnKind.Panel_Watchlist_ExchangeTrading:
					return Instrument == null ? string.Empty : Instrument.TradingExchange;
				case ColumnKind.Panel_Watchlist_LastSource:
					// The venue cases fall back to the translated N/A text when either the
					// instrument or its venue is null.
					return Instrument?.InstrumentDayInfo.GetLastVenue() ?? Charting.Localization2.Translate("panel.watchlist.NA");
				case ColumnKind.Panel_Watchlist_BidSource:
					return Instrument?.InstrumentDayInfo.GetBidVenue() ?? Charting.Localization2.Translate("panel.watchlist.NA");
				case ColumnKind.Panel_Watchlist_AskSource:
					return Instrument?.InstrumentDayInfo.GetAskVenue() ?? Charting.Localization2.Translate("panel.watchlist.NA");
				case ColumnKind.Panel_Watchlist_LPPHighLow:
					// Null when there is no instrument or no Level1.
					return Instrument?.Level1?.strLPPHighLow();
				case ColumnKind.field_current_funding_rate:
					{
						return Instrument == null ? 0.0 : Utils.Round(FundingRateCalculator.GetCurrentFundingRate(MyAccount, Instrument), 0.0);
					}
				case ColumnKind.field_next_funding_settlement:
					return Instrument?.Level1.GetNextFundingSettlement();
				// Any kind without its own case, such as Company, Market or the pre- and
				// post-market columns, gets 0.0.
				default:
					return 0.0;
			}
		}

		/// <summary>
		/// Builds the display text for a column and hands back the raw value through value. Extra
		/// columns use their stored label; otherwise getValue runs first, the switch formats kinds
		/// that need instrument-specific text, and a kind with no case, or a case that breaks, is
		/// formatted by the runtime type of value at the end.
		/// </summary>
		public virtual string getColumnLabel(int column, out object value)
		{
			// An extra column needs an entry in ExtraLabels to take this path; a position without
			// one goes through getValue instead.
			if (column >= columns.Length && ExtraLabels.ContainsKey(column))
			{
				value = ExtraValues[column];
				return ExtraLabels[column];
			}

			// value is computed for every column even where the case below ignores it, so callers
			// get the sort value next to the text.
			value = getValue(column);

			switch ((ColumnKind)column)
			{
				case ColumnKind.Panel_Watchlist_Instrument:
					if (value == null)
						return "";

					return value.ToString();
				case ColumnKind.field_last:
					// While no instrument is resolved these cases show the translated N/A text,
					// where getValue gives 0.0.
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strLastPrice(MyAccount);
				case ColumnKind.field_last_size:
					// Synthetic instruments show N/A for last size too, as they do for Match
					// Volume and ExpDate.
					return Instrument == null || Instrument is SyntheticInstrument ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strLastSize(SessionSettings.IsQuantityInLots);
				case ColumnKind.Panel_Watchlist_Date:
					{
						// value is a DateTime here because getValue returns one for both Date and
						// Time; the text itself is re-read from the instrument's last message
						// time.
						DateTime date = (DateTime)value;
						if (!hasQuoteTime || date == DateTime.MinValue) return Charting.Localization2.Translate("general.N_A");
						return Instrument == null ? date.ToShortDateString() : SessionSettings.ToLocalTime(Instrument.Level1.getLastMessageTime, ((CachedInstrument)Instrument).DataCache).ToShortDateString();
					}
				case ColumnKind.Panel_Watchlist_Time:
					{
						DateTime date = (DateTime)value;
						if (!hasQuoteTime || date == DateTime.MinValue) return Charting.Localization2.Translate("general.N_A");
						return Instrument == null ? date.ToLongTimeString() : SessionSettings.ToLocalTime(Instrument.Level1.getLastMessageTime, ((CachedInstrument)Instrument).DataCache).ToLongTimeString();
					}
				case ColumnKind.field_bid:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strBid(MyAccount, out double bidValue);
				case ColumnKind.field_bid_size:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strBidSize(SessionSettings.IsQuantityInLots);
				case ColumnKind.field_ask:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strAsk(MyAccount, out double askValue);
				case ColumnKind.field_ask_size:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strAskSize(SessionSettings.IsQuantityInLots);
				case ColumnKind.Panel_Watchlist_Change:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strChange(MyAccount);
				case ColumnKind.Panel_Watchlist_Change_Pr:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strChangePercent(MyAccount, "F2");
				case ColumnKind.Panel_Watchlist_Open:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.GetOpenPriceText(MyAccount);
				case ColumnKind.Panel_Watchlist_High:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.GetHighPriceText(MyAccount);
				case ColumnKind.Panel_Watchlist_Low:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.GetLowPriceText(MyAccount);
				case ColumnKind.Panel_Watchlist_PrevClose:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.GetPrevClosePriceText(MyAccount);
				case ColumnKind.Panel_Watchlist_LotSize:
					{
						// Lot size text: no instrument shows N/A, forex shows an empty cell, non
						// price-based quoting shows Level1's lot size text or empty, a synthetic
						// instrument with lot size -1 shows N/A, and anything else prints the
						// integer lot size.
						if (Instrument == null) return Charting.Localization2.Translate("panel.watchlist.NA");

						if (Instrument.InstrType == InstrumentTypeEnum.FOREX)
							return string.Empty;

						if (Instrument.QuotingType != QuotingType.PriceBased)
							return (Instrument.Level1.GetLotSize() ?? string.Empty);

						if (Instrument is SyntheticInstrument && Instrument.LotSize == -1)
							return Charting.Localization2.Translate("panel.watchlist.NA");
						else
							return Instrument.LotSize.ToString();
					}
				case ColumnKind.Panel_Watchlist_Spread:
					{
						double spread = double.NaN;
						// spread starts as NaN and stays NaN when the instrument is null, because
						// the null-conditional call is skipped; otherwise whatever strSpread
						// writes into it decides the outcome, and NaN shows N/A.
						string spreadTk = Instrument?.Level1.strSpread(MyAccount, out spread);
						// Otherwise the spread text is followed by a space and the translated
						// ticks word, so "3" becomes "3 " plus that word.
						return double.IsNaN(spread) ? Charting.Localization2.Translate("panel.watchlist.NA") : spreadTk + " " +
								Charting.Localization2.Translate("panel.watchlist.cell.ticks");
					}
				case ColumnKind.Panel_Watchlist_Spread_Pr:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strSpreadPercent(MyAccount);
				case ColumnKind.Panel_Watchlist_LastUpdate:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strLastUpdate;
				case ColumnKind.Panel_Watchlist_IndicativeAuctionPrice:
					return Instrument == null ?
						Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strIndicativeAuctionPrice;
				case ColumnKind.Panel_Watchlist_Ticks:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.FormatTickCount();
				case ColumnKind.field_open_interest:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.FormatOpenInterest();
					}
				case ColumnKind.field_settlepx:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strSettlementPrice();
					}
				case ColumnKind.field_prevsettlepx:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strPrevSettlementPrice();
					}
				case ColumnKind.field_prevcloseprice:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.StrClose(MyAccount);
					}
				case ColumnKind.Panel_Watchlist_Volume:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strVolume(false);
					}
				case ColumnKind.Panel_Watchlist_Match_Volume:
					if (Instrument == null || Instrument is SyntheticInstrument)
						return Charting.Localization2.Translate("panel.watchlist.NA");

					return Instrument.Level1.strIndicativeAuctionVolume(SessionSettings.IsQuantityInLots);
				case ColumnKind.Panel_Watchlist_MainVolume:
				case ColumnKind.Panel_Watchlist_VolumePreMarket:
				case ColumnKind.Panel_Watchlist_VolumePostMarket:
					{
						// These kinds expect value to be a double, and -1.0 means no data and
						// shows N/A. With a data cache the number uses the instrument's lot number
						// format in US culture; without one it prints with plain ToString.
						double vol = (double)value;
						if (vol != -1.0)
						{
							if (Instrument != null && ((CachedInstrument)Instrument).DataCache != null)
							{
								return Utils.FormatNumber(
									vol,
									Trading.Orders.LotLimits.GetNumberFormat(
										Instrument,
										vol,
										false,
										Utils.US_CULTURE
									),
									null
								);
							}
							else
								return vol.ToString();
						}
						else
							return Charting.Localization2.Translate("panel.watchlist.NA");
					}
				// Price-like pre- and post-market values use the instrument's price format when
				// one is resolved; -1.0 again shows N/A.
				case ColumnKind.Panel_Watchlist_OpenPreMarket:
				case ColumnKind.Panel_Watchlist_ClosePostMarket:
				case ColumnKind.Panel_Watchlist_PreMarketChange:
				case ColumnKind.Panel_Watchlist_ChangeFromOpen:
					{
						double valTypeDouble = (double)value;
						if (valTypeDouble != -1.0)
						{
							string strValue = "";
							if (Instrument != null)
								strValue = Instrument.formatPrice(valTypeDouble, true);
							else
								strValue = value.ToString();

							return strValue;
						}
						else
							return Charting.Localization2.Translate("panel.watchlist.NA");
					}
				// Percent kinds print two decimals, so 1.234 gives "1.23"; a value that is not a
				// double prints as zero with two decimals.
				case ColumnKind.Panel_Watchlist_PreMarketChangePercent:
				case ColumnKind.Panel_Watchlist_ChangeFromOpenPercent:
					if (value is double)
						return ((double)value).ToString("F2");
					return 0.0.ToString("F2");
				// A resolved synthetic instrument shows N/A, and any other resolved instrument
				// formats the DateTime from getValue. Without an instrument, a contract year
				// before the server's current year shows the translated no-expiry text.
				case ColumnKind.Panel_Watchlist_ExpDate:
					if (Instrument != null)
						return Instrument is SyntheticInstrument ? Charting.Localization2.Translate("panel.watchlist.NA") : Utils.FormatDate((DateTime)value);
					else
						return (contractYear >= Utils.ServerTime.Year) ? CachedInstrument.FormatExpirationDate(Instrument, contractDay, contractMonth, contractYear) : Charting.Localization2.Translate("panel.watchlist.No expiry date");
				case ColumnKind.Panel_Watchlist_Comment:
					// Both '\n' and '\r' become spaces so a multi-line comment fits one cell:
					// "a\r\nb" becomes "a", two spaces, then "b".
					return string.IsNullOrEmpty(Comment) ? string.Empty : Comment.Replace('\n', ' ').Replace('\r', ' ');
				case ColumnKind.Panel_Watchlist_High_13:
				case ColumnKind.Panel_Watchlist_Low_13:
				case ColumnKind.Panel_Watchlist_High_26:
				case ColumnKind.Panel_Watchlist_Low_26:
				case ColumnKind.Panel_Watchlist_High_52:
				case ColumnKind.Panel_Watchlist_Low_52:
					{
						// The NaN test runs on the double from getValue, which already turned null
						// prices into 0.0, so a null price reaches here as 0.0 and is formatted as
						// a price, not shown as N/A.
						if (Instrument == null || double.IsNaN((double)value))
							return Charting.Localization2.Translate("panel.watchlist.NA");
						else
							return Instrument.formatPrice((double)value, true);
					}
				// Only synthetic instruments get a fixed description label; others break out of
				// the switch and the description string from getValue is printed by the string
				// branch at the end.
				case ColumnKind.Panel_Watchlist_Descr:
					{
						if (Instrument is SyntheticInstrument)
							return Charting.Localization2.Translate("panel.watchlist.SyntheticSymbol");
						break;
					}
				case ColumnKind.Panel_Watchlist_ReferencePrice:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.InstrumentDayInfo.StrReferencePrice();
					}
				case ColumnKind.Panel_Watchlist_TradedValue:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strTradedValue;
					}
				case ColumnKind.Panel_Watchlist_OffExchangeVolume:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strOffExchangeVolume(SessionSettings.IsQuantityInLots);
					}
				case ColumnKind.Panel_Watchlist_OffExchangeValue:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strOffExchangeValue;
					}
				case ColumnKind.Panel_Watchlist_NormalMarketSize:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.getNormalMarketSize;
					}
				case ColumnKind.Panel_Watchlist_Limit_High:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Limits.FormatUpperLimit();
					}
				case ColumnKind.Panel_Watchlist_Limit_Low:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Limits.FormatLowerLimit();
					}
				case ColumnKind.Panel_Watchlist_CBAuctionStart:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.strCbAuctionStart(SessionSettings.Client);
					}
				case ColumnKind.field_auction_end_time:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.AuctionEndTime;
					}
				case ColumnKind.field_avg_price:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrAveragePrice;
					}
				case ColumnKind.field_total_buy_qty:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrTotalBuyQuantity;
					}
				case ColumnKind.field_hi_oi:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrHighOpenInterest;
					}
				case ColumnKind.field_low_oi:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrLowOpenInterest;
					}
				case ColumnKind.field_initiator_price:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrInitiatorPrice;
					}
				case ColumnKind.field_initiator_size:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrInitiatorSize;
					}
				case ColumnKind.field_initiator_type:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrInitiatorType;
					}
				case ColumnKind.field_last_traded_time:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrLastTradedTime;
					}
				case ColumnKind.field_total_sell_qty:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrTotalSellQuantity;
					}
				case ColumnKind.field_calc_traded_val:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrCalculatedTradedValue;
					}
				case ColumnKind.field_auction_number:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrAuctionNumber;
					}
				case ColumnKind.field_auction_status:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.StrAuctionStatus;
					}
				case ColumnKind.field_instrument_id:
					{
						return Instrument == null || !CachedInstrument.TryGetAdditionalInt(Instrument, "Token", out int? token) ?
							string.Empty : token.ToString();
					}
				case ColumnKind.field_display_range:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : CachedInstrument.FormatPriceRange(Instrument);
					}
				case ColumnKind.field_instrument_name:
					{
						return Instrument == null || !CachedInstrument.TryGetAdditionalString(Instrument, "Instrument name", out string instrumentName) ? string.Empty : instrumentName;
					}
				case ColumnKind.field_market_name:
					{
						return Instrument == null || !CachedInstrument.TryGetAdditionalString(Instrument, "Market type", out string marketName) ? string.Empty : marketName;
					}
				case ColumnKind.field_ext_symbol:
					{
						return Instrument == null || !CachedInstrument.TryGetAdditionalString(Instrument, "Symbol", out string extSymbol) ? string.Empty : extSymbol;
					}
				case ColumnKind.field_series:
					{
						return Instrument == null || !CachedInstrument.TryGetAdditionalString(Instrument, "Series", out string series) ? string.Empty : series;
					}
				case ColumnKind.field_remaining_qty:
					{
						return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.RemainingQuantityStr;
					}
				case ColumnKind.field_current_funding_rate:
					return Instrument == null ? Charting.Localization2.Translate("panel.watchlist.NA") : Instrument.Level1.GetSpreadedFundingRateValueString(MyAccount);
				case ColumnKind.field_next_funding_settlement:
					return Instrument?.Level1.StrNextFundingSettlement ?? Charting.Localization2.Translate("panel.watchlist.NA");
			}

			// Fallback formatting by the runtime type of value, for kinds that return nothing
			// above. Strings print as they are.
			if (value is string)
			{
				if (value == null)
					return "";

				return value.ToString();
			}
			// Long and int values go through the instrument's price formatter when one is
			// resolved; without an instrument they print with ToString.
			if (value is long)
			{
				if (Instrument != null)
					return Instrument.formatPrice((long)value);
				else
					return value.ToString();
			}
			if (value is int)
			{
				if (Instrument != null)
					return Instrument.formatPrice((int)value);
				else
					return value.ToString();
			}
			else if (value is double)
			{
				// Doubles use the instrument's price format; without an instrument they get four
				// decimals, so 0.5 prints as "0.5000".
				if (Instrument != null)
					return Instrument.formatPrice((double)value, true);

				return ((double)value).ToString("F4");
			}
			else if (value is DateTime)
				return ((DateTime)value).ToString();
			else
			{
				if (value == null)
					return "";

				return value.ToString();
			}
		}

		/// <summary>
		/// Entry point for quote messages; null messages are ignored. Type 1 is cast to
		/// Quote1Message and type 4 to Quote3Message, so a message with either type must be of that
		/// class or the cast throws.
		/// </summary>
		public void newQuote(QuoteMessage mess)
		{
			if (mess == null)
				return;
			if (mess.Type == 1)
			{
				lastQuote = (Quote1Message)mess;
				hasQuoteTime = true;
			}
			else if (mess.Type == 4)
			{
				lastTrade = (Quote3Message)mess;
			}
			// Only types 1, 4, 16 and 32 notify listeners; any other type is neither stored nor
			// forwarded.
			if (mess.Type == 1
				|| mess.Type == 4
				|| mess.Type == 16
				|| mess.Type == 32)
				fireUpdate();
		}

		/// <summary>
		/// Handler for the instrument's NewQuote and CbAuctionStartChanged events: fetches the
		/// current last quote and routes it through newQuote, which then fires the update. When no
		/// current quote exists, nothing is fired.
		/// </summary>
		private void OnNewQuote()
		{
			if (Instrument != null)
			{
				Quote1Message quote = Instrument.GetLastQuote(QuoteValid.Current);
				if (quote != null)
					newQuote(quote);
			}
		}

		/// <summary>
		/// A session name change only needs a redraw, since the CurrentSession column reads the
		/// name from the instrument each time.
		/// </summary>
		private void OnExchangeSessionNameUpdated()
		{
			fireUpdate();
		}

		/// <summary>
		/// Copies the contract date from the instrument for the ExpDate fallback; index instruments
		/// and unresolved rows keep whatever values were stored before.
		/// </summary>
		protected void UpdateContractMonth()
		{
			if (Instrument != null &&
				Instrument.InstrType != InstrumentTypeEnum.INDICES)
			{
				contractDay = Instrument.ContractMonthDate.Day;
				contractMonth = Instrument.ContractMonthDate.Month;
				contractYear = Instrument.ContractMonthDate.Year;
			}
		}

		/// <summary>
		/// Unresolved rows print "&lt;Empty&gt;"; resolved rows print the instrument's display
		/// name.
		/// </summary>
		public override string ToString()
		{
			if (Instrument == null)
				return "<Empty>";

			return Instrument.DisplayName;
		}

		/// <summary>
		/// Binds this row to an instrument found from Description by the chosen search, replacing
		/// any earlier one. Detaching comes before the lookup because the subscription helpers act
		/// on the current Instrument; doing it after the lookup would unsubscribe the new
		/// instrument and leave the old one feeding this item. Any exception is swallowed, so a
		/// failure ends the method at that step.
		/// </summary>
		public void ResolveInstrument(SearchInstrumentType searchInstrumentType)
		{
			try
			{
				InstrumentDescription instDescr = Description;
				Quote3Message trade = null;
				if (Instrument != null)
				{
					// The quote request subscription is dropped in any case; the plain quote
					// subscription exists only while the row is displayed, so it is dropped only
					// then.
					SetQuoteRequestSubscription(false);
					if (IsDisplayed)
						SetQuoteSubscription(false);
					// Synthetic instruments carry a RefreshInstrument update handler, removed here
					// and added back at the end for the new instrument.
					SyntheticInstrument synthetic = Instrument as SyntheticInstrument;
					if (synthetic != null)
						((IPortfolioEditor)synthetic).RemoveUpdateHandler(new InstrumentChangedHandler(RefreshInstrument));
					// The quote and session handlers are removed here; the Update handler moves
					// later, inside the Instrument setter.
					Instrument.NewQuote -= OnNewQuote;
					Instrument.Level1.OnCbAuctionStartChanged -= OnNewQuote;
					Instrument.ExchangeSessionNameUpdated -= OnExchangeSessionNameUpdated;
				}
				// BY_ID looks up by tradable id and route; when that fails and the tradable id is
				// a continuous one, the first instrument with the same instrument id flagged as a
				// continuous contract is taken.
				if (searchInstrumentType == SearchInstrumentType.BY_ID)
				{
					Instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(instDescr.TradableId, instDescr.RouteId);
					if (Instrument == null && InstrumentDescription.IsContiniousTradableId(instDescr.TradableId))
						Instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentsById(instDescr.InstrumentId).FirstOrDefault(instr => instr.IsContiniousContract);
				}
				else if (searchInstrumentType == SearchInstrumentType.BY_DESCR)
					Instrument = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(instDescr);

				else if (searchInstrumentType == SearchInstrumentType.BY_EXPIRY)
				{
					// BY_EXPIRY gathers instruments sharing the description's name, sorts them
					// with InstrumentComparer, prefers an exact display-name match and otherwise
					// takes the first after sorting. An empty list, like a search type with no
					// branch, leaves Instrument as it was.
					List<Trading.Orders.IInstrument> instruments = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentsByDisplayName(Description.InstrumentName);
					instruments.Sort(new InstrumentComparer(Description.InstrumentName));
					if (instruments.Count > 0)
					{
						this.Instrument = instruments.Find(x => x.DisplayName == Description.InstrumentName);
						if (this.Instrument == null)
							this.Instrument = instruments[0];

						this.description = Instrument.InstrumentDescription;
					}
				}

				// The last quote comes from the instrument first and from the data cache's quote
				// cache second; the last trade comes only from the quote cache. Without an
				// instrument both are cleared.
				if (Instrument != null)
				{
					description = Instrument?.InstrumentDescription;
					lastQuote = Instrument.GetLastQuote(QuoteValid.Current);
					if (lastQuote == null && ((CachedInstrument)Instrument).DataCache?.ReturnQuoteCache() != null)
						lastQuote = ((CachedInstrument)Instrument).DataCache.ReturnQuoteCache().GetLastQuote(Instrument);
					trade = ((CachedInstrument)Instrument).DataCache?.ReturnQuoteCache()?.GetLastTrade(Instrument?.InstrumentDescription);
				}
				else
				{
					lastQuote = null;
					trade = null;
				}
				// A row counts as subscribed when an instrument was found or the watchlist
				// settings ask to subscribe always; both subscription helpers do nothing while
				// this is false.
				IsSubscribed = Positions.WatchlistSettings.AlwaysSubscribe || Instrument != null;
				// Row can be null while the item is not yet placed in a table.
				Row?.RefreshColumns(this);
				// With no quote, an empty Quote1Message is pushed so listeners redraw, and
				// hasQuoteTime is cleared last because newQuote and fireUpdate both set it; Date
				// and Time then show N/A until real data arrives.
				if (lastQuote == null)
				{
					lastQuote = new Quote1Message();
					UpdateContractMonth();
					newQuote(lastQuote);
					fireUpdate();
					hasQuoteTime = false;
				}
				else
				{
					// The contract date is copied before newQuote and fireUpdate so listeners see
					// the current ExpDate fallback in this update.
					UpdateContractMonth();
					newQuote(lastQuote);
					fireUpdate();
				}
				// The trade goes through newQuote after the quote, so it is stored in lastTrade
				// when its type is 4.
				if (trade != null) newQuote(trade);
				// Subscriptions and handlers are attached only for a resolved, subscribed
				// instrument, mirroring the detach block at the top of the method.
				if (Instrument != null && IsSubscribed)
				{
					SetQuoteRequestSubscription(true);
					if (IsDisplayed)
						SetQuoteSubscription(true);
					SyntheticInstrument synthetic = Instrument as SyntheticInstrument;
					if (synthetic != null)
					{
						((IPortfolioEditor)synthetic).AddUpdateHandler(new InstrumentChangedHandler(RefreshInstrument));
					}
					Instrument.NewQuote += OnNewQuote;
					Instrument.Level1.OnCbAuctionStartChanged += OnNewQuote;
					Instrument.ExchangeSessionNameUpdated += OnExchangeSessionNameUpdated;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Toggles the live quote listener registration; ResolveInstrument and the IsDisplayed
		/// setter call it. It returns without action while IsSubscribed is false or no instrument
		/// is resolved.
		/// </summary>
		private void SetQuoteSubscription(bool isSubscribe)
		{
			if (!IsSubscribed)
				return;

			// The instrument is read once so the null check and the call use the same reference.
			var currInstrument = Instrument;

			if (currInstrument == null)
				return;

			if (isSubscribe)
				currInstrument.SubscribeListener(this, TradeHistory.SubscriptionFlags.Quote, TradeHistory.SubscriptionSource.NoDelay, true);
			else
				currInstrument.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Quote, TradeHistory.SubscriptionSource.NoDelay);
		}

		/// <summary>
		/// Same guards as SetQuoteSubscription, for the quote request listener, which
		/// ResolveInstrument keeps regardless of IsDisplayed.
		/// </summary>
		private void SetQuoteRequestSubscription(bool isSubscribe)
		{
			if (!IsSubscribed)
				return;

			var currInstrument = Instrument;

			if (currInstrument == null)
				return;

			if (isSubscribe)
				currInstrument.SubscribeQuoteRequestListener(this);
			else
				currInstrument.UnsubscribeQuoteRequestListener(this);
		}

		/// <summary>
		/// Detaches this item from its instrument for good; Dispose calls it and any exception is
		/// swallowed.
		/// </summary>
		public void ReleaseSubscriptions()
		{
			try
			{
				// Set first so fireUpdate stops notifying even if a later step throws.
				IsReleased = true;

				// Listener registrations are removed only when the instrument has a data cache and
				// is not persistent; a persistent cached instrument keeps them.
				if (Instrument != null && ((CachedInstrument)Instrument).DataCache != null)
				{
					if (!(Instrument is CachedInstrument) || !((CachedInstrument)(object)Instrument).IsPersistent)
					{
						SetQuoteRequestSubscription(false);
						if (IsDisplayed)
						{
							SetQuoteSubscription(false);
						}
					}
				}

				// Event handlers are removed whether or not the instrument is persistent.
				if (Instrument != null && Instrument is SyntheticInstrument)
				{
					((IPortfolioEditor)(SyntheticInstrument)Instrument).RemoveUpdateHandler(new InstrumentChangedHandler(RefreshInstrument));
				}
				if (Instrument != null)
					Instrument.NewQuote -= OnNewQuote;
				if (Instrument != null)
					Instrument.Level1.OnCbAuctionStartChanged -= OnNewQuote;
				if (Instrument != null)
					Instrument.ExchangeSessionNameUpdated -= OnExchangeSessionNameUpdated;
				// Update is unhooked directly instead of through the setter, so the Instrument
				// reference stays in place after release.
				if (Instrument != null)
					Instrument.Update -= OnInstrumentUpdate;
			}
			catch { }
		}

		/// <summary>
		/// Returns the layout for column position i with its visibility worked out: kinds in
		/// disabledColumns are hidden, the menu index comes from menuOrder, a column whose rule the
		/// current RulesSet disallows is hidden, and ITAdvancedChart is shown only for users whose
		/// extended field matches. The returned object is the element of the static columns array
		/// with these fields set on it.
		/// </summary>
		public virtual ColumnParams GetColumnParams(int i)
		{
			ColumnParams column = columns[i];
			ColumnKind columnKind = (ColumnKind)i;

			column.Hidden = disabledColumns.Contains(columnKind);

			column.MenuIndex = GetMenuIndex(column.HeaderKey);

			RulesSetType rulesSetType = default;
			// RulesSetType is a string alias; a column without a rule keeps the Hidden value set
			// from disabledColumns.
			if (ColumnRules.TryGetRule(columnKind, ref rulesSetType) && !RulesSet.IsColumnAllowed(rulesSetType))
			{
				column.Hidden = true;
				return column;
			}

			if (columnKind == ColumnKind.WatchList_ITAdvancedChart)
			{
				// ITAdvancedChart needs an external link and both a non-empty allow key and value;
				// the user's extended field under that key must then equal the value. A missing
				// account, user, field set or key hides it. Only this column also sets IsShown
				// here.
				bool visible = Positions.WatchlistPanel.ExternalLink != null && !string.IsNullOrEmpty(advancedChartAllowKey) && !string.IsNullOrEmpty(advancedChartAllowValue);
				if (visible)
				{
					Dictionary<string, string> extendedFields = MyAccount?.User?.UserExtendedFields;
					if (extendedFields != null && extendedFields.TryGetValue(advancedChartAllowKey, out string allowValue))
						visible = allowValue == advancedChartAllowValue;
					else
						visible = false;
				}
				column.Hidden = !visible;
				column.IsShown = visible;
				return column;
			}

			return column;
		}

		public bool NeedSortMenu { get { return true; } }

		/// <summary>
		/// Key and value are translated in English, so the comparison in GetColumnParams does not
		/// change with the UI language.
		/// </summary>
		private static readonly string advancedChartAllowKey = Charting.Localization2.TranslateIn("ITAdvancedChart.AllowKey", "en");
		private static readonly string advancedChartAllowValue = Charting.Localization2.TranslateIn("ITAdvancedChart.AllowValue", "en");
		/// <summary>
		/// Sort type per column position, parallel to columns: entry n describes columns[n] and
		/// ColumnKind n. A new column has to be added at the same position in both arrays.
		/// </summary>
		private static readonly QuickTableComparingType[] columnDataTypes = new QuickTableComparingType[]
		{
			QuickTableComparingType.STRING, //Instrument
			QuickTableComparingType.STRING, //Company
			QuickTableComparingType.STRING, //Market
			QuickTableComparingType.DOUBLE, //Last
			QuickTableComparingType.DOUBLE, //LastSize
			QuickTableComparingType.DATE, //Date
			QuickTableComparingType.DATE, //Time
			QuickTableComparingType.DOUBLE, //Main Volume
			QuickTableComparingType.DOUBLE, //Bid
			QuickTableComparingType.DOUBLE, //BidSize
			QuickTableComparingType.DOUBLE, //Ask
			QuickTableComparingType.DOUBLE, //AskSize
			QuickTableComparingType.DOUBLE, //Change
			QuickTableComparingType.DOUBLE, //ChangePr
			QuickTableComparingType.DOUBLE, //Open
			QuickTableComparingType.DOUBLE, //High
			QuickTableComparingType.DOUBLE, //Low
			QuickTableComparingType.DOUBLE, //PrevClose
			QuickTableComparingType.INT, //LotSize
			QuickTableComparingType.DATE, //ExpDate
			QuickTableComparingType.DOUBLE, //Spread
			QuickTableComparingType.DOUBLE, //SpreadPr
			QuickTableComparingType.STRING, //Descr
			QuickTableComparingType.STRING, //Type
			QuickTableComparingType.DOUBLE, //MarketCap
			QuickTableComparingType.DOUBLE, //noQuotes
			QuickTableComparingType.DOUBLE, //IndicativeAuctionPrice
			QuickTableComparingType.STRING, //CurrentSession
			QuickTableComparingType.STRING, //TradingStatus
			QuickTableComparingType.DOUBLE, //OpenPreMarket
			QuickTableComparingType.DOUBLE, //ClosePostMarket
			QuickTableComparingType.LONG, //Ticks
			QuickTableComparingType.LONG, //TicksPreMarket
			QuickTableComparingType.LONG, //TicksPostMarket
			QuickTableComparingType.DOUBLE, //VolumePreMarket
			QuickTableComparingType.DOUBLE, //VolumePostMarket
			QuickTableComparingType.DOUBLE, //PreMarketChange%
			QuickTableComparingType.DOUBLE, //PreMarketChange
			QuickTableComparingType.DOUBLE, //ChangeFromOpen%
			QuickTableComparingType.DOUBLE, //ChangeFromOpen
			QuickTableComparingType.LONG, //OpenInterest
			QuickTableComparingType.DOUBLE, //SettlementPrice
			QuickTableComparingType.DOUBLE, //PrevSettlementPrice
			QuickTableComparingType.DOUBLE, //Close
			QuickTableComparingType.STRING, //ExchangeMarketData
			QuickTableComparingType.DOUBLE, //Volume
			QuickTableComparingType.DOUBLE, //Match Volume
			QuickTableComparingType.STRING, //Comment
			QuickTableComparingType.DOUBLE, //High13
			QuickTableComparingType.DOUBLE, //Low13
			QuickTableComparingType.DOUBLE, //High26
			QuickTableComparingType.DOUBLE, //Low26
			QuickTableComparingType.DOUBLE, //High52
			QuickTableComparingType.DOUBLE, //Low52
			QuickTableComparingType.DOUBLE, //ReferencePrice
			QuickTableComparingType.DOUBLE, //TradedValue
			QuickTableComparingType.DOUBLE, //OffExchangeVolume
			QuickTableComparingType.DOUBLE, //OffExchangeValue
			QuickTableComparingType.STRING, //NormalMarketSize
			QuickTableComparingType.DOUBLE, //Limit.High
			QuickTableComparingType.DOUBLE, //Limit.Low
			QuickTableComparingType.DATE, //CBAuctionStart
			QuickTableComparingType.STRING, //AuctionEndTime
			QuickTableComparingType.DOUBLE, //AveragePrice
			QuickTableComparingType.DOUBLE, //TotalBuyQuantity
			QuickTableComparingType.LONG, //HighOpenInterest
			QuickTableComparingType.LONG, //LowOpenInterest
			QuickTableComparingType.DOUBLE, //InitiatorPrice
			QuickTableComparingType.LONG, //InitiatorSize
			QuickTableComparingType.INT, //InitiatorType
			QuickTableComparingType.DATE, //LastTradedTime
			QuickTableComparingType.DOUBLE, //TotalSellQuantity
			QuickTableComparingType.DOUBLE, //CalculatedTradedValue
			QuickTableComparingType.INT, //AuctionNumber
			QuickTableComparingType.INT, //AuctionStatus
			QuickTableComparingType.INT, //Code
			QuickTableComparingType.STRING, //DailyPriceRange
			QuickTableComparingType.STRING, //InstrumentType
			QuickTableComparingType.STRING, //MarketType
			QuickTableComparingType.STRING, //ExtSymbol
			QuickTableComparingType.STRING, //Series
			QuickTableComparingType.DOUBLE, //RemainingQuantity
			QuickTableComparingType.STRING, //RemainingQuantitySide
			QuickTableComparingType.STRING, //Order
			QuickTableComparingType.STRING, //MarketOrder
			QuickTableComparingType.STRING, //ITAdvancedChart
			QuickTableComparingType.STRING, //ExchangeTrading
			QuickTableComparingType.STRING, //LastSource
			QuickTableComparingType.STRING, //BidSource
			QuickTableComparingType.STRING, //AskSource
			QuickTableComparingType.DOUBLE, //LPPHighLow
			QuickTableComparingType.DOUBLE, //CurrentFundingRate
			QuickTableComparingType.DATE, //NextFundingSettlement
			QuickTableComparingType.DOUBLE, //CommoditySpecOverrideTotalLimit
			QuickTableComparingType.DOUBLE, //CommoditySpecOverrideLimit
			QuickTableComparingType.DOUBLE, //BandSpotOverride
			QuickTableComparingType.DOUBLE, //OpenPnL
			QuickTableComparingType.DOUBLE //OSPG
		};

		#region Declare of columns
		/// <summary>
		/// Layout of each static column in ColumnKind order; ColumnCount returns its length and
		/// getValue treats positions past it as extra columns. RefreshOrderLimits reads cells 83
		/// and 84, which are the Order and MarketOrder entries here, so inserting an entry before
		/// them shifts those positions.
		/// </summary>
		private static readonly ColumnParams[] columns = new ColumnParams[]
		{
			new ColumnParams("panel.watchlist.Instrument", 100, ColumnAlignment.Left, true, true, false, false, false, 0, 30, ColumnAlignment2.Key, true),
			new ColumnParams("panel.watchlist.Company", 110, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Market", 40, ColumnAlignment.Left, false, false, true, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Last", 60, ColumnAlignment.Right, false, true, false, false, true, -1, 30, ColumnAlignment2.Price, true),
			new ColumnParams("panel.watchlist.LastSize", 60, ColumnAlignment.Right, false, false, false, false, false, -1, 30, ColumnAlignment2.Price, true),
			new ColumnParams("panel.watchlist.Date", 60, ColumnAlignment.Center, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Time", 60, ColumnAlignment.Center, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Main Volume", 60, ColumnAlignment.Right, true, true, false, false, true, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Bid", 60, ColumnAlignment.Right, false, false, false, false, false, -1, 30, ColumnAlignment2.Price, true),
			new ColumnParams("panel.watchlist.BidSize", 70, ColumnAlignment.Right, true, false, false, false, false, -1, 30, ColumnAlignment2.Price, true),
			new ColumnParams("panel.watchlist.Ask", 70, ColumnAlignment.Right, false, false, false, false, false, -1, 30, ColumnAlignment2.Price, true),
			new ColumnParams("panel.watchlist.AskSize", 70, ColumnAlignment.Right, true, false, false, false, false, -1, 30, ColumnAlignment2.Price, true),
			new ColumnParams("panel.watchlist.Change", 70, ColumnAlignment.Right, false, false, false, false, false, -1, 30, ColumnAlignment2.Change, true),
			new ColumnParams("panel.watchlist.ChangePr", 70, ColumnAlignment.Right, false, true, false, false, false, -1, 30, ColumnAlignment2.Change, true),
			new ColumnParams("panel.watchlist.Open", 70, ColumnAlignment.Right, false, false, false, false, false, -1, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.High", 70, ColumnAlignment.Right, false, false, false, false, false, -1, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Low", 70, ColumnAlignment.Right, false, false, false, false, false, -1, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.PrevClose", 70, ColumnAlignment.Right, false, false, false, false, false, -1, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.LotSize", 70, ColumnAlignment.Left, false, false, true, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.ExpDate", 70, ColumnAlignment.Center, false, false, true, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Spread", 70, ColumnAlignment.Right, false, false, false, false, false, -1, 30, ColumnAlignment2.Change, true),
			new ColumnParams("panel.watchlist.SpreadPr", 70, ColumnAlignment.Right, false, false, false, false, false, -1, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Descr", 100, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Type", 70, ColumnAlignment.Left, false, false, true, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.MarketCap", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.noQuotes", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.IndicativeAuctionPrice", 70, ColumnAlignment.Right, false, false, false, false, true, -1, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.CurrentSession", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.TradingStatus", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.OpenPreMarket", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.ClosePostMarket", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Ticks", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.TicksPreMarket", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.TicksPostMarket", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.VolumePreMarket", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.VolumePostMarket", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.PreMarketChange%", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.PreMarketChange", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.ChangeFromOpen%", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.ChangeFromOpen", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.OpenInterest", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.SettlementPrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.PrevSettlementPrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Close", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.ExchangeMarketData", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Volume", 60, ColumnAlignment.Right, true, true, false, false, false, -1, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Match Volume", 60, ColumnAlignment.Right, true, false, false, false, false, -1, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Comment", 60, ColumnAlignment.Left, true, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.High13", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Low13", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.High26", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Low26", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.High52", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Low52", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.ReferencePrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.TradedValue", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.OffExchangeVolume", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.OffExchangeValue", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.NormalMarketSize", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Limit.High", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Limit.Low", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.CBAuctionStart", 70, ColumnAlignment.Center, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.AuctionEndTime", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.AveragePrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.TotalBuyQuantity", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.HighOpenInterest", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.LowOpenInterest", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.InitiatorPrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.InitiatorSize", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.InitiatorType", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.LastTradedTime", 70, ColumnAlignment.Center, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.TotalSellQuantity", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.CalculatedTradedValue", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.AuctionNumber", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.AuctionStatus", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Code", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.DailyPriceRange", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.InstrumentType", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.MarketType", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.ExtSymbol", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Series", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.RemainingQuantity", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.RemainingQuantitySide", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.Order", 65, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.MarketOrder", 65, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.ITAdvancedChart", 65, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.ExchangeTrading", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.LastSource", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.BidSource", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.AskSource", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.LPPHighLow", 70, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.CurrentFundingRate", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.NextFundingSettlement", 70, ColumnAlignment.Center, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			// The watchlist panel places these five (ColumnKind 93-97); no row value feeds them yet, so
			// getValue gives them its default 0.0 and they start hidden.
			new ColumnParams("panel.watchlist.CommoditySpecOverrideTotalLimit", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.CommoditySpecOverrideLimit", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.BandSpotOverride", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.OpenPnL", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true),
			new ColumnParams("panel.watchlist.OSPG", 70, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnAlignment2.Default, true)
		};
		#endregion

		/// <summary>
		/// Kinds that GetColumnParams hides in every case, before any rule check.
		/// </summary>
		private static readonly HashSet<ColumnKind> disabledColumns = new HashSet<ColumnKind>()
		{
			ColumnKind.field_prevcloseprice,
			ColumnKind.Panel_Watchlist_MarketCap,
			ColumnKind.Panel_Watchlist_Company,
			ColumnKind.Panel_Watchlist_Market,
			ColumnKind.Panel_Watchlist_OpenPreMarket,
			ColumnKind.Panel_Watchlist_ClosePostMarket,
			ColumnKind.Panel_Watchlist_TicksPreMarket,
			ColumnKind.Panel_Watchlist_TicksPostMarket,
			ColumnKind.Panel_Watchlist_PreMarketChangePercent,
			ColumnKind.Panel_Watchlist_PreMarketChange,
			ColumnKind.Panel_Watchlist_ChangeFromOpenPercent,
			ColumnKind.Panel_Watchlist_ChangeFromOpen,
			ColumnKind.Panel_Watchlist_MainVolume,
			ColumnKind.Panel_Watchlist_VolumePreMarket,
			ColumnKind.Panel_Watchlist_VolumePostMarket
		};

		/// <summary>
		/// Order of headers in the column menu; GetMenuIndex gives each header its position here.
		/// Headers missing from the list, such as the funding or auction columns, get 1000 and so
		/// sort after every listed one.
		/// </summary>
		private static readonly List<string> menuOrder = new List<string>()
		{
			"panel.watchlist.Instrument",
			"panel.watchlist.Descr",
			"panel.watchlist.Type",
			"panel.watchlist.ExchangeMarketData",
			"panel.watchlist.ExchangeTrading",
			"panel.watchlist.LotSize",
			"panel.watchlist.ExpDate",
			"panel.watchlist.noQuotes",
			"panel.watchlist.Date",
			"panel.watchlist.Time",
			"panel.watchlist.Last",
			"panel.watchlist.LastSize",
			"panel.watchlist.LastSource",
			"panel.watchlist.Bid",
			"panel.watchlist.BidSize",
			"panel.watchlist.BidSource",
			"panel.watchlist.Ask",
			"panel.watchlist.AskSize",
			"panel.watchlist.AskSource",
			"panel.watchlist.Spread",
			"panel.watchlist.SpreadPr",
			"panel.watchlist.Main Volume",
			"panel.watchlist.Change",
			"panel.watchlist.ChangePr",
			"panel.watchlist.Open",
			"panel.watchlist.High",
			"panel.watchlist.Low",
			"panel.watchlist.PrevClose",
			"panel.watchlist.OpenInterest",
			"panel.watchlist.Ticks",
			"panel.watchlist.Close",
			"panel.watchlist.IndicativeAuctionPrice",
			"panel.watchlist.Match Volume",
			"panel.watchlist.CurrentSession",
			"panel.watchlist.TradingStatus",
			"panel.watchlist.Volume",
			"panel.watchlist.OpenPreMarket",
			"panel.watchlist.ClosePostMarket",
			"panel.watchlist.TicksPreMarket",
			"panel.watchlist.TicksPostMarket",
			"panel.watchlist.VolumePreMarket",
			"panel.watchlist.VolumePostMarket",
			"panel.watchlist.PreMarketChange%",
			"panel.watchlist.PreMarketChange",
			"panel.watchlist.ChangeFromOpen%",
			"panel.watchlist.ChangeFromOpen",
			"panel.watchlist.SettlementPrice",
			"panel.watchlist.PrevSettlementPrice",
			"panel.watchlist.Company",
			"panel.watchlist.Market",
			"panel.watchlist.MarketCap",
			"panel.watchlist.TradedValue",
			"panel.watchlist.OffExchangeVolume",
			"panel.watchlist.OffExchangeValue",
			"panel.watchlist.NormalMarketSize",
			"panel.watchlist.Limit.High",
			"panel.watchlist.Limit.Low",
			"panel.watchlist.CBAuctionStart",
			"panel.watchlist.Comment",
			"panel.watchlist.ReferencePrice",
			"panel.watchlist.RemainingQuantity",
			"panel.watchlist.RemainingQuantitySide",
			"panel.watchlist.Order",
			"panel.watchlist.MarketOrder",
			"panel.watchlist.ITAdvancedChart"
		};

		/// <summary>
		/// For example "panel.watchlist.Instrument" gives 0, "panel.watchlist.Descr" gives 1 and
		/// "panel.watchlist.High13" gives 1000.
		/// </summary>
		public int GetMenuIndex(string headerKey)
		{
			if (menuOrder.Contains(headerKey))
			{
				return menuOrder.IndexOf(headerKey);
			}
			else
				return 1000;
		}

		/// <summary>
		/// Disposing releases subscriptions and handlers only; listeners added with addItemListener
		/// stay in the list.
		/// </summary>
		public void Dispose()
		{
			ReleaseSubscriptions();
		}

		/// <summary>
		/// Enables or disables the Order and MarketOrder cells from a check-only trade allowance
		/// evaluation per action code, built with the instrument, no account list and the default
		/// product type. Row must be set; unresolved rows are left unchanged.
		/// </summary>
		public void RefreshOrderLimits()
		{
			if (Instrument != null)
			{
				// 83 and 84 are the positions of the Order and MarketOrder entries in columns.
				QuickTableCell orderCell = Row.Cells[83, true];
				QuickTableCell marketOrderCell = Row.Cells[84, true];
				AccountFilter orderFilter = new AccountFilter((List<Account>)null, Instrument, 10030, Utils.DefaultProductType);
				orderFilter.CheckOnly = true;
				TradeHistory.TradeAccessResult orderResult = TradeHistory.TradeAllowance.Evaluate(orderFilter);
				AccountFilter marketOrderFilter = new AccountFilter((List<Account>)null, Instrument, 10031, Utils.DefaultProductType);
				marketOrderFilter.CheckOnly = true;
				TradeHistory.TradeAccessResult marketOrderResult = TradeHistory.TradeAllowance.Evaluate(marketOrderFilter);
				// A restricted result disables its cell; an allowed one enables it.
				orderCell.IsEnabled = !orderResult.IsRestricted;
				orderCell.Restriction = orderResult.IsRestricted ? null : orderResult.Message;
				marketOrderCell.IsEnabled = !marketOrderResult.IsRestricted;
				marketOrderCell.Restriction = marketOrderResult.IsRestricted ? null : marketOrderResult.Message;
			}
		}
	}
}
