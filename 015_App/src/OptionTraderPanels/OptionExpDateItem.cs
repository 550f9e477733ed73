/*
 * Represents one option contract, defined by an expiration, a strike and a put/call flag, as a row
 * of a quick table. getValue yields the raw value for each of 25 column indexes, and
 * getColumnLabel turns that value into display text. Prices come from the last level-1 quote that
 * UpdateQuote stores and from the resolved instrument. Implied volatility and the greeks are
 * solved on every request from the underlying price, an effective option price chosen by the
 * trader's price source, the days to expiration and the interest rate. Under single-user licensing
 * the constructor resolves the instrument and forwards its new quotes to the owning OptionTrader,
 * and Dispose removes that subscription.
 */
using OptionTraderPanels;
using System.Collections.Generic;
using System;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using HotKeys;
using AccountsPanel;
using OrderEntry;
using Contracts;
using Calendar;
using Localization;
using OptionTrading;

namespace OptionTraderPanels
{

    public partial class OptionExpDateItem : ItemBase, IQuickTableItem, IDisposable, IQuickTableModel
    {
        /// <summary>
        /// Owning trader that supplies the price source, account, underlying, root instrument and
        /// interest rate; Dispose sets it to null.
        /// </summary>
        private OptionTrader optionTrader;

        /// <summary>
        /// Becomes true on the first UpdateQuote call, whatever the quote type. Until then
        /// getColumnLabel shows "---" for every column of a loaded item.
        /// </summary>
        private bool quoteReceived;

        /// <summary>
        /// Kept as a decimal and converted to double only when it is passed to the option solvers.
        /// </summary>
        private decimal strike;

        private string itemId;

        /// <summary>
        /// Only ever compared with zero: the result of putCall == 0 is the flag given to each
        /// solver that takes one.
        /// </summary>
        private int putCall;

        /// <summary>
        /// Null until UpdateQuote receives a Quote1Message, so AskPrice, BidPrice, AskSize and the
        /// bid-size column read NaN before that.
        /// </summary>
        private Quote1Message level1Quote;

        private string tradableId;

        private ExpirationSeriesInfo expirationInfo;

        /// <summary>
        /// Resolved only on the single-user constructor path. While it is null, LastPrice, volume
        /// and the day-info columns fall back to NaN or "---".
        /// </summary>
        private Instrument2 instrument;

        /// <summary>
        /// Starts as NotLoaded, and the constructor sets it to Loaded for single-user licensing.
        /// While it is NotLoaded, every label is empty.
        /// </summary>
        private ItemLoadStatus loadStatus;

        /// <summary>
        /// Header keys in menu order. GetMenuIndex uses a key's position in this list, which
        /// differs from the position of its column in Columns.
        /// </summary>
        private static List<string> MenuOrder;

        private static ColumnParams[] Columns;

        /// <summary>
        /// Comparison type per column index, aligned with Columns and with the cases of getValue:
        /// strings for the ID (0), ticker (14) and symbol (24), a date for the last-time column
        /// (23), and doubles for the rest.
        /// </summary>
        private static QuickTableComparingType[] ColumnTypes = new QuickTableComparingType[25]
        {
            QuickTableComparingType.StringComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.StringComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DoubleComparing,
            QuickTableComparingType.DateTimeComparing,
            QuickTableComparingType.StringComparing
        };

        /// <summary>
        /// Option price fed to the volatility solver, chosen by the trader's price source; it is
        /// NaN when the chosen source has no usable value. With Mid, an ask of 2.10 and a bid of
        /// 1.90 give 2.00. An Ask source whose ask is zero or NaN drops into the else branch, where
        /// none of the other source checks match, so it also yields NaN.
        /// </summary>
        public double EffectivePrice
        {
            get
            {
                double result = double.NaN;
                double num = AskPrice;
                double num2 = BidPrice;
                double num3 = LastPrice;
                if (optionTrader.GetPriceSource() == PriceSource.Ask && num != 0.0 && !double.IsNaN(num))
                {
                    result = num;
                }
                else
                {
                    if (optionTrader.GetPriceSource() == PriceSource.Mid && ((num != 0.0 && !double.IsNaN(num)) && (num2 != 0.0 && !double.IsNaN(num2))))
                    {
                        // Entered only when both sides are present; a one-sided book falls through
                        // and the result stays NaN.
                        result = (num + num2) / 2.0;
                        return result;
                    }

                    if (optionTrader.GetPriceSource() == PriceSource.Bid && num2 != 0.0)
                    {
                        result = num2;
                    }
                    else if (optionTrader.GetPriceSource() == PriceSource.Last)
                    {
                        result = num3;
                    }
                }

                return result;
            }
        }

        public double AskPrice
        {
            get
            {
                if (level1Quote != null)
                {
                    return level1Quote.Ask;
                }

                return double.NaN;
            }
        }

        public double BidPrice
        {
            get
            {
                if (level1Quote != null)
                {
                    return level1Quote.Bid;
                }

                return double.NaN;
            }
        }

        public double AskSize
        {
            get
            {
                if (level1Quote != null)
                {
                    return level1Quote.AskSize;
                }

                return double.NaN;
            }
        }

        public double LastBid
        {
            get
            {
                if (level1Quote != null)
                {
                    return level1Quote.Bid;
                }

                return double.NaN;
            }
        }

        /// <summary>
        /// Read from the instrument's level-1 data for the trader's account, not from level1Quote,
        /// so it can have a value before any UpdateQuote call.
        /// </summary>
        public double LastPrice
        {
            get
            {
                if (Instrument != null)
                {
                    return Instrument.Level1.getLastPrice(optionTrader?.GetAccount());
                }

                return double.NaN;
            }
        }

        public double DayInfoValue
        {
            get
            {
                if (Instrument != null)
                {
                    return Instrument.InstrumentDayInfo.GetVolume();
                }

                return double.NaN;
            }
        }

        /// <summary>
        /// Underlying's last price, with NaN mapped to 0.0. A missing underlying or price therefore
        /// reaches CalculateGreeks as a nonpositive value, and the sentinel tuple is returned.
        /// </summary>
        private double UnderlyingPrice
        {
            get
            {
                Instrument2 session = optionTrader.GetUnderlying();
                double lastPriceByInstrumentHistoryType = ((session != null) ? session.Level1.getLastPriceByInstrumentHistoryType(optionTrader?.GetAccount()) : double.NaN);
                if (double.IsNaN(lastPriceByInstrumentHistoryType))
                {
                    return 0.0;
                }

                return lastPriceByInstrumentHistoryType;
            }
        }

        /// <summary>
        /// Last price times size times cross price, all taken from the root instrument. Size is the
        /// lot size when the root quotes in lots and the contract size otherwise. For example, a
        /// last price of 1.50, a lot size of 100 and a cross price of 1.1 give 165. The result is
        /// NaN when the root instrument, the account or the last price is missing.
        /// </summary>
        public double MonetaryValue
        {
            get
            {
                Instrument2 quotingSession = optionTrader.GetRootInstrument();
                if (quotingSession == null)
                {
                    return double.NaN;
                }

                if (optionTrader?.GetAccount() == null)
                {
                    return double.NaN;
                }

                double num = LastPrice;
                if (double.IsNaN(num))
                {
                    return double.NaN;
                }

                double crossPrice = ((CachedInstrument)quotingSession).DataCache.CrossPrices.GetCrossPrice(quotingSession.Exp2, optionTrader.GetAccount().assetBalanceDefault.Asset.Name, PriceType.BUDGET);
                double num2 = ((quotingSession.QuotingType == QuotingType.LOT) ? quotingSession.LotSize : IPosition.GetContractSize(quotingSession));
                return num * num2 * crossPrice;
            }
        }

        /// <summary>
        /// Falls back to 0.0 once Dispose has cleared the trader.
        /// </summary>
        public double InterestRate
        {
            get
            {
                if (optionTrader == null)
                {
                    return 0.0;
                }

                return optionTrader.InterestRate;
            }
        }

        public string TradableId => tradableId;

        public Instrument2 Instrument => instrument;

        /// <summary>
        /// The item id is built from the expiration and the strike only, so putCall plays no part
        /// in it.
        /// </summary>
        public OptionExpDateItem(OptionTrader optionTrader, SessionSettings sessionSettings, ExpirationSeriesInfo expDateSerieInfo, decimal Strike, int putCall, string tradableId)
            : base(sessionSettings)
        {
            loadStatus = ItemLoadStatus.NotLoaded;
            itemId = OptionTrader.Option2ItemId(expDateSerieInfo.exp, Strike);
            this.optionTrader = optionTrader;
            strike = Strike;
            expirationInfo = expDateSerieInfo;
            this.putCall = putCall;
            this.tradableId = tradableId;
            if (Utils.LicenseType == LicenseType.SINGLE_USER)
            {
                loadStatus = ItemLoadStatus.Loaded;
            }

            // The event subscription is made only when the root instrument exists and a non-empty
            // tradable id is given; Dispose removes the handler again.
            if (Utils.LicenseType == LicenseType.SINGLE_USER && optionTrader.GetRootInstrument() != null && !string.IsNullOrEmpty(tradableId))
            {
                instrument = optionTrader.GetInstrument(tradableId);
                if (instrument != null)
                {
                    instrument.NewQuote += OnNewQuote;
                }
            }
        }

        /// <summary>
        /// Handles the instrument's NewQuote event by passing its latest quote, of any validity, to
        /// the trader. It does not update level1Quote itself, and it returns early once Dispose has
        /// cleared the trader.
        /// </summary>
        private void OnNewQuote()
        {
            if (instrument != null)
            {
                if (optionTrader == null)
                {
                    return;
                }

                Quote1Message lastQuote = instrument.GetLastQuote(QuoteValid.ALL);
                if (lastQuote != null)
                {
                    optionTrader.newQuote(lastQuote);
                }
            }
        }

        public string ItemId
        {
            get
            {
                return itemId;
            }
        }

        /// <summary>
        /// Always 25, the length of the static Columns table.
        /// </summary>
        public int ColumnCount()
        {
            return Columns.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// columnIndex must be in the range 0 to 24; any other index is outside the table and
        /// throws.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return ColumnTypes[columnIndex];
        }

        /// <summary>
        /// Returns (iv, delta, gamma, vega, theta, rho). When the underlying price or the effective
        /// price is NaN or not positive, it returns the sentinel (1E-05, -1, 0, 0, 0, 0), which
        /// FormatIv, FormatDelta and FormatGreek render as "---". Nothing is cached, so every call
        /// reruns all the solvers.
        /// </summary>
        private (double, double, double, double, double, double) CalculateGreeks()
        {
            double num = UnderlyingPrice;
            if (double.IsNaN(num) || num <= 0.0)
            {
                return (1E-05, -1.0, 0.0, 0.0, 0.0, 0.0);
            }

            double num2 = EffectivePrice;
            if (double.IsNaN(num2) || num2 <= 0.0)
            {
                return (1E-05, -1.0, 0.0, 0.0, 0.0, 0.0);
            }

            double asset = (double)strike;
            // Whole days to expiration, truncated toward zero, plus one. For example, 2.6 days
            // gives 3, and an expiration half a day in the past gives 0 + 1 = 1.
            int days = (int)(expirationInfo.exp - Utils.GetCurrentTime()).TotalDays + 1;
            // Implied volatility is solved first from the effective price, and each greek below is
            // computed at that volatility. Gamma and vega take no put/call flag.
            double num3 = OptionTraderMath.ivSolver(putCall == 0, 0.0, num, asset, days, num2, InterestRate);
            double quantity = OptionTraderMath.DeltaSolverIV(putCall == 0, 0.0, num, asset, days, num3, InterestRate);
            double num4 = OptionTraderMath.GammaSolverIV(0.0, num, asset, days, num3, InterestRate);
            double quantity2 = OptionTraderMath.VegaSolverIV(0.0, num, asset, days, num3, InterestRate);
            double num5 = OptionTraderMath.ThetaSolverIV(putCall == 0, 0.0, num, asset, days, num3, InterestRate);
            double num6 = OptionTraderMath.RhoSolverIV(putCall == 0, 0.0, num, asset, days, num3, InterestRate);
            return (num3, quantity, num4, quantity2, num5, num6);
        }

        /// <summary>
        /// Raw value per column. Price-like values have NaN mapped to 0.0. Each greek column calls
        /// CalculateGreeks on its own, so building a full row solves the volatility six times. An
        /// index outside 0 to 24 returns null.
        /// </summary>
        public object getValue(int column)
        {
            object result = null;
            switch (column) {
                case 0:
                    result = itemId;
                    break;
                case 1:
                    result = Utils.NaNToValue(LastPrice, 0.0);
                    break;
                case 2:
                    result = CalculateGreeks().Item1;
                    break;
                case 3:
                    if (position == null)
                    {
                        result = 0.0;
                        break;
                    }

                    // Sign of the position: +1 when BuySell equals 10000, and -1 otherwise.
                    int num17 = ((position.BuySell == 10000) ? 1 : (-1));
                    // Under multi-user licensing, or without an instrument, the stored amount is
                    // used as it is, with no lot conversion.
                    if (Utils.LicenseType == LicenseType.MULTI_USER || Instrument == null)
                    {
                        result = position.Amount * (double)num17;
                        break;
                    }

                    // When the user's settings do not show quantities in lots, the amount is
                    // scaled by the lot size in decimal arithmetic. For example, an amount of 2, a
                    // lot size of 100 and a sell side give -200.
                    result = ((AppContext2.AppContext.CurrentUser().GetSettings().MarketQtyInLots()) ? position.Amount : (double)((decimal)position.Amount * (decimal)Instrument.LotSize)) * (double)num17;
                    break;
                case 4:
                    result = CalculateGreeks().Item3;
                    break;
                case 5:
                    result = Utils.NaNToValue(AskPrice, 0.0);
                    break;
                case 6:
                    result = Utils.NaNToValue(BidPrice, 0.0);
                    break;
                case 7:
                    result = Utils.NaNToValue(AskSize, 0.0);
                    break;
                case 8:
                    result = Utils.NaNToValue((level1Quote != null) ? level1Quote.BidSize : double.NaN, 0.0);
                    break;
                case 9:
                    result = CalculateGreeks().Item2;
                    break;
                case 10:
                    result = CalculateGreeks().Item5;
                    break;
                case 11:
                    result = CalculateGreeks().Item4;
                    break;
                case 12:
                    result = InterestRate;
                    break;
                case 13:
                    result = Utils.NaNToValue(DayInfoValue, 0.0);
                    break;
                case 14:
                    result = ticker;
                    break;
                case 15:
                    result = Utils.NaNToValue(MonetaryValue, 0.0);
                    break;
                case 16:
                    result = CalculateGreeks().Item6;
                    break;
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                    // Placeholder values. The labels for these columns are read directly from the
                    // instrument in getColumnLabel.
                    result = 0.0;
                    break;
                case 23:
                    // Placeholder value for the last-time column; its label also comes from the
                    // instrument.
                    result = DateTime.MinValue;
                    break;
                case 24:
                    result = Instrument?.ShortName ?? string.Empty;
                    break;
            }
            return result;
        }

        /// <summary>
        /// NaN shows as "---". Without an instrument the price is printed with four decimals;
        /// otherwise the instrument's own price formatting is used.
        /// </summary>
        private string FormatPrice(double price)
        {
            if (double.IsNaN(price))
            {
                return "---";
            }

            if (Instrument == null)
            {
                return price.ToString("F4");
            }

            return Instrument.formatPrice(price, true);
        }

        /// <summary>
        /// Matches the sentinel volatility from CalculateGreeks exactly. Any other value is shown
        /// as a percentage with three decimals, so 0.25 appears as 25.000 in the culture's percent
        /// format.
        /// </summary>
        private string FormatIv(double iv)
        {
            if (iv == 1E-05)
            {
                return "---";
            }

            return iv.ToString("P3");
        }

        /// <summary>
        /// Zero is treated as missing, so a greek that is truly zero also shows "---".
        /// </summary>
        private string FormatGreek(double greek)
        {
            if (greek == 0.0)
            {
                return "---";
            }

            return NumberFormat.FormatNumber(greek, Utils.GetPrecision(greek, 2, 4));
        }

        /// <summary>
        /// -1 is the sentinel delta from CalculateGreeks; any other value is formatted like the
        /// other greeks.
        /// </summary>
        private string FormatDelta(double greek)
        {
            if (greek == -1.0)
            {
                return "---";
            }

            return NumberFormat.FormatNumber(greek, Utils.GetPrecision(greek, 2, 4));
        }

        /// <summary>
        /// Fills value from getValue before any check, so the caller receives the raw value even
        /// when the label is empty. The checks then run in order: NotLoaded gives an empty label,
        /// and a missing quote or a null value gives "---".
        /// </summary>
        public virtual string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            if (loadStatus == ItemLoadStatus.NotLoaded)
            {
                return string.Empty;
            }

            if (!quoteReceived || value == null)
            {
                return "---";
            }

            // Non-double values leave source at double.MinValue. Only the columns that format
            // value itself, or that read the instrument directly, receive such values.
            double source = double.MinValue;
            if (value is double)
            {
                source = (double)value;
            }

            double num;
            switch (column)
            {
                case 0:
                    return itemId;
                case 1:
                    return FormatPrice(LastPrice);
                case 2:
                    return FormatIv(source);
                case 3:
                    if (Instrument == null)
                    {
                        return source.ToString();
                    }
                    // The default product type for the instrument is used when there is no
                    // position or the quantity is zero; otherwise the position's own product type
                    // is used.
                    ProductType productType = ((position == null || source == 0.0) ? NumberFormat.GetDefaultProductType(Instrument, null) : position.ProductType);
                    return ((CachedInstrument)Instrument).DataCache.FormatQuantity(Instrument, source, DateFormatter.MarketQtyInLots(), productType);
                case 4:
                    return FormatGreek(source);
                case 5:
                    return FormatPrice(source);
                case 6:
                    return FormatPrice(source);
                case 7:
                    // Negative sizes show "---". The "0.####" format drops trailing zeros, so
                    // 12.5000 prints as 12.5.
                    if (!(source >= 0.0))
                    {
                        return "---";
                    }

                    return source.ToString("0.####");
                case 8:
                    if (!(source >= 0.0))
                    {
                        return "---";
                    }

                    return source.ToString("0.####");
                case 9:
                    return FormatDelta(source);
                case 10:
                    return FormatGreek(source);
                case 11:
                    return FormatGreek(source);
                case 12:
                    // This column holds InterestRate, which GetColumnParams always hides; -1 is
                    // shown as "---".
                    if (source == -1.0)
                    {
                        return "---";
                    }

                    return source.ToString("0.####");
                case 13:
                    if (Instrument == null)
                    {
                        return "---";
                    }

                    return Instrument.Level1.strVolume(false);
                case 14:
                    return value.ToString();
                case 15:
                    // getValue always boxes a double here, with NaN mapped to 0, so a missing
                    // monetary value shows "N/A".
                    num = (double)value;
                    if (!(num > 0.0))
                    {
                        return "N/A";
                    }

                    // Reached only with a positive value, which MonetaryValue produces only when
                    // GetAccount returned an account.
                    return optionTrader.GetAccount().assetBalanceDefault.formatTruncatePrice(num);
                case 16:
                    return FormatGreek(source);
                case 17:
                    if (Instrument == null)
                    {
                        return "---";
                    }

                    return Instrument.Level1.strChange(DateFormatter.DayCalculation);
                case 18:
                    if (Instrument == null)
                    {
                        return "---";
                    }

                    return Instrument.Level1.strChangePercent(DateFormatter.DayCalculation, "F2");
                case 19:
                    if (Instrument == null)
                    {
                        return "---";
                    }

                    return Instrument.InstrumentDayInfo.strOpen(DateFormatter.DayCalculation);
                case 20:
                    if (Instrument == null)
                    {
                        return "---";
                    }

                    return Instrument.InstrumentDayInfo.strHigh(DateFormatter.DayCalculation);
                case 21:
                    if (Instrument == null)
                    {
                        return "---";
                    }

                    return Instrument.InstrumentDayInfo.strLow(DateFormatter.DayCalculation);
                case 22:
                    if (Instrument == null)
                    {
                        return "---";
                    }

                    return Instrument.InstrumentDayInfo.strPrevClose(DateFormatter.DayCalculation);
                case 23:
                    if (Instrument == null)
                    {
                        return "---";
                    }

                    // Time of the last level-1 message, passed through the data cache's time
                    // conversion and shown in long time format.
                    return DateFormatter.GetDataCacheTime(Instrument.Level1.getLastMessageTime, ((CachedInstrument)Instrument).DataCache).ToLongTimeString();
            }
            // Covers column 24, the instrument's short name, which may be empty.
            return value.ToString();
        }

        public bool NeedSortMenu => true;

        /// <summary>
        /// Position of the key in MenuOrder, or 1000 for unknown keys so that they sort after every
        /// listed key. For example, Symbol (column 24) gets 0 and ID (column 0) gets 1.
        /// </summary>
        public int GetMenuIndex(string headerKey)
        {
            if (MenuOrder.Contains(headerKey))
            {
                return MenuOrder.IndexOf(headerKey);
            }

            return 1000;
        }

        /// <summary>
        /// Sets MenuIndex on the entry, then applies the visibility rules: column 12 is always
        /// hidden, the ticker column (14) is shown only under multi-user licensing, and columns 17
        /// to 23 are hidden under multi-user licensing.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            ColumnParams result = Columns[i];
            result.MenuIndex = GetMenuIndex(result.HeaderKey);
            if (i == 12)
            {
                result.Hidden = true;
            }

            if (i == 14)
            {
                result.Hidden = Utils.LicenseType != LicenseType.MULTI_USER;
            }

            if (i > 16 && i < 24)
            {
                result.Hidden = Utils.LicenseType == LicenseType.MULTI_USER;
            }

            return result;
        }

        /// <summary>
        /// Stores only level-1 quotes, but every quote type sets quoteReceived.
        /// </summary>
        public void UpdateQuote(QuoteMessage quote)
        {
            if (quote is Quote1Message)
            {
                level1Quote = (Quote1Message)quote;
            }
            quoteReceived = true;
        }

        /// <summary>
        /// Only last (1), ask (5) and bid (6) count as price columns. getValue returns a boxed
        /// double for each of them, with NaN already turned into 0.0, so price can be 0 while no
        /// quote has arrived.
        /// </summary>
        public bool TryGetPrice(int columnIndex, out double price)
        {
            price = 0.0;
            if (columnIndex == 1 || columnIndex == 5 || columnIndex == 6)
            {
                object value = getValue(columnIndex);
                price = (double)value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Detaches the quote handler and drops the trader. EffectivePrice, UnderlyingPrice and
        /// MonetaryValue dereference the trader without a null check, so the item must not be
        /// rendered after this call.
        /// </summary>
        public void Dispose()
        {
            if (instrument != null)
            {
                instrument.NewQuote -= OnNewQuote;
            }
            optionTrader = null;
        }

        /// <summary>
        /// Builds the shared menu-order and column tables once for the type, before any instance
        /// uses them.
        /// </summary>
        static OptionExpDateItem()
        {
            // Symbol comes first in this list even though it is the last entry in Columns, so menu
            // positions run one ahead of the column indexes for columns 0 to 23.
            MenuOrder = new List<string>
            {
                "OptionExpDateItem.Symbol",
                "OptionExpDateItem.ID",
                "OptionExpDateItem.mkt",
                "OptionExpDateItem.iv",
                "OptionExpDateItem.trade",
                "OptionExpDateItem.gamma",
                "OptionExpDateItem.Ask",
                "OptionExpDateItem.Bid",
                "OptionExpDateItem.Ask size",
                "OptionExpDateItem.Bid size",
                "OptionExpDateItem.Delta",
                "OptionExpDateItem.Theta",
                "OptionExpDateItem.Vega",
                "OptionExpDateItem.Open interest",
                "OptionExpDateItem.Volume",
                "OptionExpDateItem.Ticker",
                "OptionExpDateItem.MonetaryValue",
                "OptionExpDateItem.Rho",
                "OptionExpDateItem.Change",
                "OptionExpDateItem.ChangePersent",
                "OptionExpDateItem.Open",
                "OptionExpDateItem.High",
                "OptionExpDateItem.Low",
                "OptionExpDateItem.PrevClose",
                "OptionExpDateItem.LastTime"
            };
            // Each entry's position is the column index used by getValue, getColumnLabel,
            // ColumnTypes and GetColumnParams, so entries must stay in step with those switch
            // cases; Symbol sits at index 24.
            Columns = new ColumnParams[25]
            {
                new ColumnParams("OptionExpDateItem.ID", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.mkt", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.iv", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.trade", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.gamma", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Ask", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Bid", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Ask size", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Bid size", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Delta", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Theta", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Vega", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Open interest", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Volume", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Ticker", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.MonetaryValue", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Rho", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Change", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.ChangePersent", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Open", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.High", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Low", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.PrevClose", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.LastTime", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams("OptionExpDateItem.Symbol", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.String, true)
            };
        }
    }

}
