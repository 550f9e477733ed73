/*
 * Builds one strike row of an option table for a single expiry date and put/call side, and turns
 * its option instrument's live quote data into cell values and display text. The constructor
 * resolves the instrument from the tradable id through the option trader and subscribes to its
 * quote event, which hands each new quote back to the trader; Dispose removes that subscription.
 * The table reads raw cells through getValue and text through getColumnLabel, which calls getValue
 * first and then formats by column index. ApplyQuote must run before labels show anything but
 * dashes. Greek columns are recomputed on every read by CalculateGreeks from the mark price, the
 * underlying price and days to expiry, while column layout and sort types live in two static
 * arrays indexed by the same column numbers as the switch statements.
 */
using System;
using System.Linq;
using AccountSelection;
using Accounts;
using ITableItem2;
using PricingLibrary;
using Instruments2;
using Core2;
using OrderEntry2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using BAMB = OrderTypes.ExpiryDate;

namespace OptionTrading
{
	using OptionTrader = PricingLibrary.OptionTrader;
	using PriceSource = PricingLibrary.PriceSource;
	public partial class OptionExpDateItem : TableItemBase, ITableItem, System.IDisposable
	{
		/// <summary>
		/// Picks the price named by the trader's PriceSource. Ask and Mid require nonzero, non-NaN
		/// quotes, Bid only a nonzero one, and Last is taken as is. For Mid with ask 2.10 and bid
		/// 1.90 the result is 2.00. Any other source, or a failed check, leaves NaN, which
		/// CalculateGreeks treats as no usable price.
		/// </summary>
		public double MarkPrice
		{
			get
			{
				double result = double.NaN;
				double ask = this.Ask;
				double bid = this.Bid;
				double last = this.LastPrice;
				if (this.optionTrader.PriceSource == PriceSource.Ask && ask != 0.0 && !double.IsNaN(ask))
				{
					result = ask;
				}
				else if (this.optionTrader.PriceSource == PriceSource.Mid && (ask != 0.0 && !double.IsNaN(ask)) && (bid != 0.0 && !double.IsNaN(bid)))
				{
					// Mid needs both sides; a one-sided book leaves the result NaN.
					result = (ask + bid) / 2.0;
				}
				else if (this.optionTrader.PriceSource == PriceSource.Bid && bid != 0.0)
				{
					result = bid;
				}
				else if (this.optionTrader.PriceSource == PriceSource.Last)
				{
					result = last;
				}
				return result;
			}
		}

		/// <summary>
		/// With no instrument, Ask, Bid, both sizes, last price and volume all return NaN; getValue
		/// passes these through Utils.ValueOrDefault with a default of 0.0.
		/// </summary>
		public double Ask
		{
			get
			{
				return this.instrument?.Level1.getAsk(this.CurrentAccount) ?? double.NaN;
			}
		}

		public double Bid
		{
			get
			{
				return this.instrument?.Level1.getBid(this.CurrentAccount) ?? double.NaN;
			}
		}

		public double AskSize
		{
			get
			{
				return this.instrument?.Level1.getAskSize(true) ?? double.NaN;
			}
		}

		public double BidSize
		{
			get
			{
				return this.instrument?.Level1.getBidSize(true) ?? double.NaN;
			}
		}

		public double LastPrice
		{
			get
			{
				return this.instrument?.Level1.getLastPrice(this.CurrentAccount, true) ?? double.NaN;
			}
		}

		public double Volume
		{
			get
			{
				return this.instrument?.InstrumentDayInfo.CurrentVolume ?? double.NaN;
			}
		}

		private double UnderlyingPrice
		{
			get
			{
				// A missing underlying or a NaN last price both yield 0.0 rather than NaN, so the
				// non-positive check in CalculateGreeks rejects either case.
				double num = this.optionTrader.GetUnderlying()?.Level1.getLastPriceByInstrumentHistoryType(this.CurrentAccount) ?? double.NaN;
				if (double.IsNaN(num))
				{
					return 0.0;
				}
				return num;
			}
		}

		/// <summary>
		/// Last price times contract size times the cross rate between gaib.Exp2 and the account's
		/// default asset name. Stock-quoted underliers use LotSize, others the contract factor.
		/// With last 1.50, lot size 100 and no data cache (the cross rate then defaults to 1.0),
		/// the result is 150. A missing underlier, account or last price gives NaN.
		/// </summary>
		public double MonetaryValue
		{
			get
			{
				Trading.Orders.IInstrument gaib = this.optionTrader.GetUnderlier();
				if (gaib == null)
				{
					return double.NaN;
				}
				if (this.CurrentAccount == null)
				{
					return double.NaN;
				}
				double lastPrice = this.LastPrice;
				if (double.IsNaN(lastPrice))
				{
					return double.NaN;
				}
				double crossPrice = ((CachedInstrument)gaib).DataCache?.CrossRates.GetCrossPrice(gaib.Exp2, this.optionTrader.GetAccount().assetBalanceDefault.Asset.Name, PriceSource2.Account, RateMode.All, null, null) ?? 1.0;
				double num2 = (gaib.QuotingType == QuotingType.Stock) ? gaib.LotSize : OrderTypes.Position2.GetContractFactor(gaib);
				return lastPrice * num2 * crossPrice;
			}
		}

		/// <summary>
		/// Returns the trader's RiskFreeRate, or 0.0 once Dispose has cleared the trader.
		/// CalculateGreeks passes this value as the last argument of every BlackScholes call, and
		/// column 12 shows it.
		/// </summary>
		public double OpenInterest
		{
			get
			{
				if (this.optionTrader == null)
				{
					return 0.0;
				}
				return this.optionTrader.RiskFreeRate;
			}
		}

		public string TradableId
		{
			get
			{
				return this.tradableId;
			}
		}

		public Trading.Orders.IInstrument Instrument
		{
			get
			{
				return this.instrument;
			}
		}

		/// <summary>
		/// Becomes null after Dispose clears optionTrader; the Level1 getters then receive null as
		/// their account argument.
		/// </summary>
		private Account CurrentAccount
		{
			get
			{
				return this.optionTrader?.GetAccount();
			}
		}

		public OptionExpDateItem(OptionTrader optionTrader, SessionSettings sessionSettings, BAMB expDateSerieInfo, string Version, Decimal Strike, int putCall, string tradableId) : base(sessionSettings)
		{
			// rowState is WaitCellDefinition only while the fields below are assigned, and it
			// becomes normal before the constructor returns.
			this.rowState = RowState.WaitCellDefinition;
			// The key combines expiry date, version and strike; putCall is not part of it.
			this.itemId = OptionTrader.MakeStrikeKey(expDateSerieInfo.Date, Version, Strike);
			this.optionTrader = optionTrader;
			this.version = Version;
			this.strike = Strike;
			this.expDateSerieInfo = expDateSerieInfo;
			this.putCall = putCall;
			this.tradableId = tradableId;
			this.rowState = RowState.normal;
			// The instrument is looked up only when the trader has an underlier and a tradable id
			// is given; otherwise it stays null and quote-based properties return NaN.
			if (optionTrader.GetUnderlier() != null && !string.IsNullOrEmpty(tradableId))
			{
				this.instrument = optionTrader.FindInstrument(tradableId);
				if (this.instrument != null)
				{
					// Until Dispose removes this handler, the instrument's event holds a reference
					// to this row.
					this.instrument.NewQuote += new Action(this.OnNewQuote);
				}
			}
		}

		/// <summary>
		/// Forwards to the trader only a quote that GetLastQuote returns for QuoteValid.New. The
		/// guards make a call after Dispose, when optionTrader is null, do nothing.
		/// </summary>
		private void OnNewQuote()
		{
			if (this.instrument == null)
			{
				return;
			}
			if (this.optionTrader == null)
			{
				return;
			}
			Quote1Message lastQuote = this.instrument.GetLastQuote(QuoteValid.New);
			if (lastQuote != null)
			{
				this.optionTrader.newQuote(lastQuote);
			}
		}

		public string ItemId
		{
			get
			{
				return this.itemId;
			}
		}

		/// <summary>
		/// Gives 25, matching cases 0 to 24 in getValue and getColumnLabel and the 25 entries of
		/// dataTypes.
		/// </summary>
		public int ColumnCount()
		{
			return columnParams.Length;
		}

		public void addItemListener(IItemListener listener)
		{
		}

		public void removeItemListener(IItemListener listener)
		{
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			// Indexes the static array directly, so a column outside 0 to 24 throws
			// IndexOutOfRangeException.
			return dataTypes[columnIndex];
		}

		/// <summary>
		/// Each greek column calls this anew, so one row paint can run the implied-volatility solve
		/// up to six times. All six results are NaN when the underlying or mark price is not
		/// positive, or when the solve fails.
		/// </summary>
		private ValueTuple<double, double, double, double, double, double> CalculateGreeks()
		{
			double underlyingPrice = this.UnderlyingPrice;
			if (double.IsNaN(underlyingPrice) || underlyingPrice <= 0.0)
			{
				return new ValueTuple<double, double, double, double, double, double>(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);
			}
			double markPrice = this.MarkPrice;
			if (double.IsNaN(markPrice) || markPrice <= 0.0)
			{
				return new ValueTuple<double, double, double, double, double, double>(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);
			}
			double num = (double)this.strike;
			// Days to expiry are truncated and then raised by one: 2.6 days left gives 3, and 0.4
			// days gives 1. The cast truncates toward zero, so -0.4 days also gives 1.
			int num2 = (int)(this.expDateSerieInfo.Date - Utils.ServerTime).TotalDays + 1;
			// Implied volatility is solved from the mark price first. putCall == 0 supplies the
			// boolean argument, and the other greeks reuse this volatility with the same strike,
			// days and final argument.
			double num3 = BlackScholes.ImpliedVolatility(this.putCall == 0, 0.0, underlyingPrice, num, num2, markPrice, this.OpenInterest);
			if (double.IsNaN(num3))
			{
				return new ValueTuple<double, double, double, double, double, double>(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);
			}
			double num4 = BlackScholes.Delta(this.putCall == 0, 0.0, underlyingPrice, num, num2, num3, this.OpenInterest);
			double num5 = BlackScholes.Gamma(0.0, underlyingPrice, num, num2, num3, this.OpenInterest);
			double num6 = BlackScholes.Vega(0.0, underlyingPrice, num, num2, num3, this.OpenInterest);
			double num7 = BlackScholes.Theta(this.putCall == 0, 0.0, underlyingPrice, num, num2, num3, this.OpenInterest);
			double num8 = BlackScholes.Rho(this.putCall == 0, 0.0, underlyingPrice, num, num2, num3, this.OpenInterest);
			// Tuple order is IV, delta, gamma, vega, theta, rho, read by columns 2, 9, 4, 11, 10
			// and 16.
			return new ValueTuple<double, double, double, double, double, double>(num3, num4, num5, num6, num7, num8);
		}

		/// <summary>
		/// Returns raw cell values by column index. Quote-based doubles go through
		/// Utils.ValueOrDefault with 0.0, while greek columns are returned as computed, NaN
		/// included.
		/// </summary>
		public object getValue(int column)
		{
			switch (column)
			{
			case 0:
				return this.itemId;
			case 1:
				return Utils.ValueOrDefault(this.LastPrice, 0.0);
			case 2:
				return this.CalculateGreeks().Item1;
			case 3:
				if (this.akin == null)
				{
					return 0.0;
				}
				// BuySell equal to 10000 gives a positive sign; any other value makes the quantity
				// negative.
				int num = (this.akin.BuySell == 10000) ? 1 : -1;
				if (this.instrument == null)
				{
					return this.akin.Amount * num;
				}
				// When quantities are counted in lots the amount is used as is; otherwise it is
				// multiplied by LotSize in decimal. An amount of 2 with lot size 100 and a
				// negative sign returns -200.
				double num2 = Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? this.akin.Amount : ((double)((Decimal)this.akin.Amount * (Decimal)this.instrument.LotSize));
				return num2 * (double)num;
			case 4:
				return this.CalculateGreeks().Item3;
			case 5:
				return Utils.ValueOrDefault(this.Ask, 0.0);
			case 6:
				return Utils.ValueOrDefault(this.Bid, 0.0);
			case 7:
				return Utils.ValueOrDefault(this.AskSize, 0.0);
			case 8:
				return Utils.ValueOrDefault(this.BidSize, 0.0);
			case 9:
				return this.CalculateGreeks().Item2;
			case 10:
				return this.CalculateGreeks().Item5;
			case 11:
				return this.CalculateGreeks().Item4;
			case 12:
				return this.OpenInterest;
			case 13:
				return Utils.ValueOrDefault(this.Volume, 0.0);
			case 14:
				return this.akip;
			case 15:
				return Utils.ValueOrDefault(this.MonetaryValue, 0.0);
			case 16:
				return this.CalculateGreeks().Item6;
			case 17:
			// Columns 17 to 22 have no raw value here; getColumnLabel reads their text straight
			// from the instrument.
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
				return 0.0;
			case 23:
				return DateTime.MinValue;
			case 24:
				if (this.instrument?.InstrumentDayInfo == null)
				{
					return 0L;
				}
				// Negative open interest is clamped to 0. The boxed value is a long, and
				// getColumnLabel builds column 24's text from InstrumentDayInfo instead.
				return (this.instrument.InstrumentDayInfo.getOpenInterest() > 0L) ? this.instrument.InstrumentDayInfo.getOpenInterest() : 0L;
			default:
				return null;
			}
		}

		private string FormatPrice(double price)
		{
			if (double.IsNaN(price))
			{
				return "---";
			}
			if (this.instrument == null)
			{
				// Without an instrument the price falls back to four fixed decimals, so 1.5
				// becomes 1.5000.
				return price.ToString("F4");
			}
			return this.instrument.formatPrice(price, true);
		}

		private string FormatVolatility(double iv)
		{
			if (double.IsNaN(iv))
			{
				return "---";
			}
			// P3 scales by 100, so 0.2534 renders as 25.340 with the culture's percent sign.
			return iv.ToString("P3");
		}

		private string FormatGreek(double greek)
		{
			if (double.IsNaN(greek))
			{
				return "---";
			}
			// The decimal places come from Utils.GetDecimalPlaces, which is given the bounds 2 and
			// 4.
			return CachedInstrument.FormatPriceText(greek, Utils.GetDecimalPlaces(greek, 2, 4));
		}

		public virtual string getColumnLabel(int column, out object value)
		{
			// value is filled before any check, so callers get the raw cell even when the label is
			// blank or a dash.
			value = this.getValue(column);
			if (this.rowState == RowState.WaitCellDefinition)
			{
				return string.Empty;
			}
			// Until ApplyQuote has run, every column shows a dash.
			if (!this.hasQuote || value == null)
			{
				return "---";
			}
			// double.MinValue stays when getValue returned a non-double, such as the string in
			// column 0 or the long in column 24.
			double num = double.MinValue;
			if (value is double)
			{
				num = (double)value;
			}
			switch (column)
			{
			case 0:
				return this.itemId;
			case 1:
				return this.FormatPrice(this.LastPrice);
			case 2:
				return this.FormatVolatility(num);
			case 3:
			{
				if (this.instrument == null)
				{
					return num.ToString();
				}
				// An empty or zero quantity is formatted with the instrument's default product
				// type instead of akin's.
				ProductType productType = (this.akin == null || num == 0.0) ? CachedInstrument.GetDefaultProductType(this.instrument, null) : this.akin.ProductType;
				return Trading.Orders.LotLimits.FormatVolume(this.instrument, num, SessionSettings.IsQuantityInLots, productType);
			}
			case 4:
				return this.FormatGreek(num);
			case 5:
				return this.FormatPrice(num);
			case 6:
				return this.FormatPrice(num);
			case 7:
				// The negated comparison also catches NaN, not just negative sizes.
				if (!(num >= 0.0))
				{
					return "---";
				}
				return num.ToString("0.####");
			case 8:
				if (!(num >= 0.0))
				{
					return "---";
				}
				return num.ToString("0.####");
			case 9:
				return this.FormatGreek(num);
			case 10:
				return this.FormatGreek(num);
			case 11:
				return this.FormatGreek(num);
			case 12:
				// A value of exactly -1.0 is shown as a dash.
				if (num == -1.0)
				{
					return "---";
				}
				return num.ToString("0.####");
			case 13:
				if (this.instrument == null)
				{
					return "---";
				}
				return this.instrument.Level1.strVolume(false);
			case 14:
				return value.ToString();
			case 15:
			{
				double num2 = (double)value;
				// Zero, negative and NaN values all show N/A.
				if (!(num2 > 0.0))
				{
					return "N/A";
				}
				return this.optionTrader.GetAccount().assetBalanceDefault.formatTruncatePrice(num2);
			}
			case 16:
				return this.FormatGreek(num);
			case 17:
				if (this.instrument == null)
				{
					return "---";
				}
				return this.instrument.Level1.strChange(this.CurrentAccount);
			case 18:
				if (this.instrument == null)
				{
					return "---";
				}
				return this.instrument.Level1.strChangePercent(this.CurrentAccount, "F2");
			case 19:
				if (this.instrument == null)
				{
					return "---";
				}
				return this.instrument.InstrumentDayInfo.GetOpenPriceText(this.CurrentAccount);
			case 20:
				if (this.instrument == null)
				{
					return "---";
				}
				return this.instrument.InstrumentDayInfo.GetHighPriceText(this.CurrentAccount);
			case 21:
				if (this.instrument == null)
				{
					return "---";
				}
				return this.instrument.InstrumentDayInfo.GetLowPriceText(this.CurrentAccount);
			case 22:
				if (this.instrument == null)
				{
					return "---";
				}
				return this.instrument.InstrumentDayInfo.GetPrevClosePriceText(this.CurrentAccount);
			case 23:
				if (this.instrument == null)
				{
					return "---";
				}
				// The last message time is converted to local time with the instrument's data
				// cache; the cast throws if the instrument is not a CachedInstrument.
				return SessionSettings.ToLocalTime(this.instrument.Level1.getLastMessageTime, ((CachedInstrument)this.instrument).DataCache).ToLongTimeString();
			case 24:
				if (this.instrument == null)
				{
					return "---";
				}
				return this.instrument.InstrumentDayInfo.OpenInterest.ToString();
			default:
				return value.ToString();
			}
		}

		/// <summary>
		/// Changes the shared static entry before returning it, so the Hidden flags apply to every
		/// row. Columns 12 and 14 are hidden and 17 to 23 are shown. Column 3 is shown only when
		/// the session allows FUNCTION_OPTION_TRADER_TEST_ON_PAPER.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			if (i == 12)
			{
				columnParams[i].Hidden = true;
			}
			if (i == 14)
			{
				columnParams[i].Hidden = true;
			}
			if (i > 16 && i < 24)
			{
				columnParams[i].Hidden = false;
			}
			if (i == 3)
			{
				columnParams[i].Hidden = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_OPTION_TRADER_TEST_ON_PAPER");
			}
			return columnParams[i];
		}

		/// <summary>
		/// Only a Quote1Message is stored, but any quote marks the row as having data, so labels
		/// stop showing dashes.
		/// </summary>
		public void ApplyQuote(QuoteMessage quote)
		{
			if (quote is Quote1Message)
			{
				this.lastQuote = (quote as Quote1Message);
			}
			this.hasQuote = true;
		}

		/// <summary>
		/// Only last price, ask and bid (columns 1, 5 and 6) count as prices. Other columns or a
		/// missing instrument return false with price 0.0.
		/// </summary>
		public bool TryGetPrice(int columnIndex, out double price)
		{
			price = 0.0;
			if (this.Instrument == null)
			{
				return false;
			}
			switch (columnIndex)
			{
			case 1:
			case 5:
			case 6:
				break;
			default:
				return false;
			}
			object obj = this.getValue(columnIndex);
			price = (double)obj;
			return true;
		}

		/// <summary>
		/// Removing a newly built delegate works because delegates compare equal by target and
		/// method. Clearing optionTrader makes OnNewQuote return early and CurrentAccount return
		/// null.
		/// </summary>
		public void Dispose()
		{
			if (this.instrument != null)
			{
				this.instrument.NewQuote -= new Action(this.OnNewQuote);
			}
			this.optionTrader = null;
		}

		private readonly string itemId;

		private readonly string version;

		private readonly decimal strike;

		private readonly BAMB expDateSerieInfo;

		/// <summary>
		/// putCall == 0 becomes true for the boolean argument of the BlackScholes calls; any other
		/// value gives false.
		/// </summary>
		private readonly int putCall;

		private readonly string tradableId;

		/// <summary>
		/// Null when no underlier or tradable id was available at construction, or when
		/// FindInstrument found nothing.
		/// </summary>
		private Trading.Orders.IInstrument instrument;

		private bool hasQuote;

		private Quote1Message lastQuote;

		private RowState rowState;

		private OptionTrader optionTrader;

		/// <summary>
		/// Shared by all rows and indexed by column number; GetColumnParams changes Hidden flags on
		/// these instances in place.
		/// </summary>
		private static ColumnParams[] columnParams = new ColumnParams[]
		{
			new ColumnParams("OptionExpDateItem.ID", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.mkt", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.iv", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.trade", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.gamma", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Ask", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Bid", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Ask size", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Bid size", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Delta", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Theta", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Vega", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Open interest", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Volume", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Ticker", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.MonetaryValue", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Rho", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Change", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.ChangePersent", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Open", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.High", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.Low", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.PrevClose", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.LastTime", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.All, true),
			new ColumnParams("OptionExpDateItem.OpenInterest", 70, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.All, true)
		};

		/// <summary>
		/// Sort type per column, parallel to columnParams; its order must stay in step with the
		/// cases in getValue.
		/// </summary>
		private static QuickTableComparingType[] dataTypes = new QuickTableComparingType[]
		{
			QuickTableComparingType.String,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Digit,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.String,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Double,
			QuickTableComparingType.Date,
			QuickTableComparingType.Rate
		};
	}
}
