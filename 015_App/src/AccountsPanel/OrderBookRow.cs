/*
 * Adapts one order-history record to a row of the order-book quick table. getValue computes a
 * typed raw value for a column index (strings, ints, doubles, DateTime), which GetDataType pairs
 * with a comparison kind for sorting; getColumnLabel calls getValue and turns the result into
 * display text, with per-column formatting first and a generic type-based fallback at the end.
 * GetColumnParams supplies the static column definition with menu position, language prefix and
 * visibility applied, and GetRowText joins every built-in column's label. Indices at or past the
 * built-in column count are served from the extraValues and extraLabels maps when they hold that
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HotKeys;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Orders;
using LorbeVik.Cache.Instruments;
using System.Drawing.Printing;
using Calendar;
using Contracts;
using Localization;
using static com.TalnoNor.Trading.cache.DataCache;

namespace AccountsPanel
{
    public partial class OrderBookRow : ItemBase, IQuickTableItem, IQuickTableModel
    {
        /// <summary>
        /// Stores the record and the cache, takes the next value of itemCounter as the row id (it
        /// is incremented first, so a counter at 0 yields "1"), and resolves the buy and sell price
        /// formats from the current user's global cache by the instrument's Exp1 and Exp2. Each
        /// format stays null when there is no record, no instrument or no global cache, and
        /// getColumnLabel then falls back to appending Exp1 or Exp2 to the raw number.
        /// </summary>
        public OrderBookRow(DataCache dataCache, com.TalnoNor.Trading.cache.OrderHistory ordHist,
            AppContext2.SessionSettings sessionSettings) :
            base(sessionSettings)

        {
            orderHistory = ordHist;
            itemId = (++itemCounter).ToString();
            dataCacheWithInstr = dataCache;
            buyPriceFormat = orderHistory == null || orderHistory.Instrument == null ||
                  AppContext2.AppContext.CurrentUser().GlobalDC.DCache == null
                ? null
                : AppContext2.AppContext.CurrentUser().GlobalDC.DCache
                    .GetDecF(orderHistory.Instrument.Exp1);
            sellPriceFormat = orderHistory == null || orderHistory.Instrument == null ||
                  AppContext2.AppContext.CurrentUser().GlobalDC.DCache == null
                ? null
                : AppContext2.AppContext.CurrentUser().GlobalDC.DCache
                    .GetDecF(orderHistory.Instrument.Exp2);
        }

        /// <summary>
        /// Same id assignment as the other constructor, but keeps the cache in dataCacheNoInstr and
        /// never resolves price formats, so both stay null and the Bought and Sold labels use the
        /// Exp1 or Exp2 suffix fallback.
        /// </summary>
        public OrderBookRow(DataCache dataCache, com.TalnoNor.Trading.cache.OrderHistory ordHist,
            AppContext2.SessionSettings sessionSettings) :
            base(sessionSettings)
        {
            orderHistory = ordHist;
            itemId = (++itemCounter).ToString();
            this.dataCacheNoInstr = dataCache;
        }

        public com.TalnoNor.Trading.cache.OrderHistory OrderHistory
        {
            get { return orderHistory; }
        }

        /// <summary>
        /// Null when the row has no record, as is GetCurrentInstrument.
        /// </summary>
        public override Account GetCurrentAccount()
        {
            return orderHistory?.Account;
        }

        public override Instrument2 GetCurrentInstrument()
        {
            return orderHistory?.Instrument;
        }

        public string ItemId
        {
            get { return itemId; }
        }

        /// <summary>
        /// Counts only the built-in columns (31); extra columns from extraValues are not included,
        /// so GetRowText never shows them.
        /// </summary>
        public int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// Adding the same listener twice keeps one entry, and removing an absent listener does
        /// nothing.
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
        /// Reads comparingTypes by position; indices past its end, such as extra columns, compare
        /// as typeNone, while a negative index would throw.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return columnIndex < comparingTypes.Length ? comparingTypes[columnIndex] : QuickTableComparingType.typeNone;
        }

        /// <summary>
        /// Returns the raw cell value used for sorting and as the starting point of getColumnLabel.
        /// An extra column is answered from extraValues only when the index is at or past the
        /// built-in count and the map has it; otherwise the switch runs, and an index it does not
        /// know gives an empty string. Many cases dereference orderHistory without a null check, so
        /// a row needs a record for those columns.
        /// </summary>
        public virtual Object getValue(int column)
        {
            if (column >= columns.Length && extraValues.ContainsKey(column))
                return extraValues[column];
            switch (column)
            {
                case 0:
                    // AccountStr can be null here; getColumnLabel turns that into an empty string.
                    return orderHistory.Account == null ? orderHistory.AccountStr : orderHistory.Account.ToString();
                case 1:
                    // Falls back from the instrument's display name to InstrumentStr and then to
                    // an empty string.
                    return orderHistory.Instrument == null ? orderHistory.InstrumentStr == null ? "" : orderHistory.InstrumentStr : orderHistory.Instrument.DisplayName;
                case 2:
                    // BuySell 0 gives an empty cell; any other value is turned into a translation
                    // key under general.trading. through buyOrSell.
                    return
                        orderHistory.BuySell == 0 ? "" :
                         Localizer.Translate("general.trading." + orderHistory.BuySell.buyOrSell(), DateFormatter.DEFAULT_LANG_PREFIX);
                case 3:
                    // A missing Event is treated as 0 before the cast to OrderExecutionType.
                    return
                        OrderEventFormatter.GetEventName(
                            (OrderExecutionType)(orderHistory.Event.HasValue ? (int)orderHistory.Event.Value : 0));
                case 4:
                    return Localizer.Translate(orderHistory.Message);
                case 5:
                    // Keeps the part before the first '-' and parses it, so "12345-2" sorts as
                    // 12345 and an unparsable part such as "A1-2" gives 0; column 5 is typeInt for
                    // this reason, and getColumnLabel shows the full OrderNumber instead. A null
                    // OrderNumber would throw at Split.
                    string orderNumberPart = orderHistory.OrderNumber.Split('-')[0];
                    int orderNumber;
                    int.TryParse(orderNumberPart, out orderNumber);
                    return orderNumber;
                case 6:
                    return
                        orderHistory.OrderType == 0 ? "" :
                        orderHistory.OrderType.toOrderTypeString(null);
                case 7:
                    // Price for the TotalPrice kind from CalculatePriceAggressor, with NaN when
                    // there is no record, passed through NormalizeNumber with 0.0.
                    return
                        Utils.NormalizeNumber(orderHistory != null
                            ? Utils.CalculatePriceAggressor(orderHistory.Price, orderHistory.StopLimit,
                                Utils.PriceTypeEnum.TotalPrice, orderHistory.OrderType, true)
                            : double.NaN, 0.0);
                case 8:
                    // The sign is +1 only when BuySell is 10000 and -1 for every other value,
                    // including 0. Quantity is scaled by LotSize unless the formatter is in forex
                    // mode or the instrument is missing: Quantity 5 with LotSize 100 gives 500 or
                    // -500. The label for this column recomputes the quantity without the sign.
                    int sign = orderHistory.BuySell == 10000 ? 1 : -1;
                    return
                        (DateFormatter.IsForex() || orderHistory.Instrument == null
                            ? orderHistory.Quantity
                            : orderHistory.Quantity * orderHistory.Instrument.LotSize) * sign;
                case 9:
                    // Route text wins; otherwise the id is looked up in the user's route cache,
                    // and an unknown id is shown as its number.
                    if (!string.IsNullOrEmpty(orderHistory.Route))
                        return orderHistory.Route;
                    com.TalnoNor.Trading.cache.Route route =
                        AppContext2.AppContext.CurrentUser().GlobalDC
                            .GetRouteCache().getRoute(orderHistory.RouteId);
                    return route == null ? orderHistory.RouteId.ToString() : route.Name;
                case 10:
                    return orderHistory.RemoteId;
                case 11:
                    return DateFormatter.getTimeWithTimeZone(orderHistory.Time, orderHistory.DataCache);
                case 12:
                    return DateFormatter.getTimeWithTimeZone(orderHistory.Date, orderHistory.DataCache);
                case 13:
                    // Spread instruments and a TimeInForce of 0 both give an empty cell; otherwise
                    // the text depends on ExpireAt and the record's cache.
                    if (orderHistory.Instrument != null && orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_SPREAD)
                        return string.Empty;
                    if (orderHistory.TimeInForce == 0)
                        return string.Empty;
                    return
                        orderHistory.TimeInForce.toTimeInForceString(
                            orderHistory.ExpireAt, orderHistory.DataCache);
                case 14:
                    return orderHistory.TraderId;
                case 15:
                    // Same as column 7 but for the StopLimit price kind.
                    return
                        Utils.NormalizeNumber(orderHistory != null
                            ? Utils.CalculatePriceAggressor(orderHistory.Price, orderHistory.StopLimit,
                                Utils.PriceTypeEnum.StopLimit, orderHistory.OrderType, true)
                            : double.NaN, 0.0);
                case 16:
                    // Login comes from the account, empty when the record has none.
                    var account = GetCurrentAccount();
                    return account != null ? account.UserLogin : "";
                case 17:
                    // The type string also needs the record's DataCache, not only the instrument.
                    if (orderHistory != null && orderHistory.Instrument != null && orderHistory.DataCache != null)
                    {
                        return Utils.getInstrTypeString(orderHistory.Instrument, DateFormatter);
                    }

                    return "";
                case 18:
                    if (orderHistory != null && orderHistory.Instrument != null)
                    {
                        // When BuySell is 10000 this is a quantity, scaled by LotSize only for
                        // percentage quoting; otherwise it is quantity times price times LotSize
                        // (percentage quoting) or the instrument's multiplier. Example with
                        // percentage quoting, LotSize 100, Quantity 10 and Price 50: 1000 on the
                        // 10000 side, 50000 on the other.
                        return
                            orderHistory.BuySell == 10000
                                ? orderHistory.Quantity *
                                  (orderHistory.Instrument.QuotingType ==
                                   QuotingType.QUOTING_TYPE_PERCENTAGE
                                      ? orderHistory.Instrument.LotSize
                                      : 1)
                                : orderHistory.Quantity * orderHistory.Price *
                                  (orderHistory.Instrument.QuotingType ==
                                   QuotingType.QUOTING_TYPE_PERCENTAGE
                                      ? orderHistory.Instrument.LotSize
                                      : IPosition.GetMultiplier(
                                          orderHistory.Instrument));
                    }

                    // An int 0, unlike the values above; the label returns "-" before using it
                    // when the instrument is missing.
                    return 0;
                case 19:
                    if (orderHistory != null && orderHistory.Instrument != null)
                    {
                        // Mirror of column 18: the amount with price on the 10000 side and the
                        // plain quantity on the other, so the same example gives 50000 and 1000.
                        return
                            orderHistory.BuySell == 10000
                                ? orderHistory.Quantity * orderHistory.Price *
                                  (orderHistory.Instrument.QuotingType ==
                                   QuotingType.QUOTING_TYPE_PERCENTAGE
                                      ? orderHistory.Instrument.LotSize
                                      : IPosition.GetMultiplier(
                                          orderHistory.Instrument))
                                : orderHistory.Quantity *
                                  (orderHistory.Instrument.QuotingType ==
                                   QuotingType.QUOTING_TYPE_PERCENTAGE
                                      ? orderHistory.Instrument.LotSize
                                      : 1);
                    }

                    return 0;
                case 20:
                    // Non-positive strikes and a missing record both give 0.0, which the label
                    // shows as an empty cell.
                    if (orderHistory != null && orderHistory.StrikePrice > 0)
                    {
                        return orderHistory.StrikePrice;
                    }

                    return 0.0;
                case 21:
                    // Warrants and structured bonds use MaturityDate, every other type
                    // ExpDateReal. DateTime.MinValue marks no date: it is returned without
                    // time-zone conversion, and getColumnLabel shows it as an empty string.
                    DateTime expirationDate = DateTime.MinValue;
                    if (orderHistory != null && orderHistory.Instrument != null)
                    {
                        expirationDate = (orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_WARRANTS ||
                             orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_STRUCTURED_BOND)
                            ? orderHistory.Instrument.MaturityDate
                            : orderHistory.Instrument.ExpDateReal;
                    }

                    if (expirationDate != DateTime.MinValue)
                    {
                        return DateFormatter.getTimeWithTimeZone(expirationDate, orderHistory.DataCache);
                    }

                    return DateTime.MinValue;
                case 22:
                {
                    // Disclosed, remaining and filled quantities all follow one rule: multiplied
                    // by LotSize unless in forex mode or without an instrument, and unsigned,
                    // unlike column 8.
                    if (DateFormatter.IsForex() || orderHistory.Instrument == null)
                    {
                        return orderHistory.DisclosedQty;
                    }
                    else
                    {
                        return orderHistory.DisclosedQty * orderHistory.Instrument.LotSize;
                    }
                }
                case 23:
                {
                    if (!DateFormatter.IsForex() && orderHistory.Instrument != null)
                    {
                        return orderHistory.RemainingQuantity * orderHistory.Instrument.LotSize;
                    }
                    else
                    {
                        return orderHistory.RemainingQuantity;
                    }
                }
                case 24:
                {
                    if (!DateFormatter.IsForex() && orderHistory.Instrument != null)
                    {
                        return orderHistory.FilledQuantity * orderHistory.Instrument.LotSize;
                    }
                    else
                    {
                        return orderHistory.FilledQuantity;
                    }
                }
                case 25:
                {
                    if (orderHistory?.Instrument != null)
                    {
                        return NumberFormat.GetProductTypeName(orderHistory.Instrument,
                            orderHistory.ProductType);
                    }

                    return "";
                }
                case 26:
                    // A null ExternalId or a missing record both give an empty string.
                    if (orderHistory == null || orderHistory.ExternalId == null)
                    {
                        return "";
                    }
                    else
                    {
                        return orderHistory.ExternalId;
                    }
                case 27:
                    // Columns 27 and 29 always give an empty string here; GetColumnParams also
                    // hides both.
                    return "";
                case 28:
                    return orderHistory?.Instrument?.TradingExchange ?? string.Empty;
                case 29:
                    return "";
                case 30:
                    // May be null; the label's final check turns null into an empty string.
                    return orderHistory?.Description;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns the display text for a column and hands back the raw value through o. A built-in
        /// column with its own branch returns from it; any branch that does not return (column 6
        /// without type text, column 22 with a double and no FDataCache, and every column without a
        /// branch) reaches the generic formatting at the end.
        /// </summary>
        public virtual string getColumnLabel(int column, out Object o)
        {
            // An extra column takes its label from extraLabels and its value from extraValues, so
            // an index present in extraLabels must also be present in extraValues.
            if (column >= columns.Length && extraLabels.ContainsKey(column))
            {
                o = extraValues[column];
                return extraLabels[column];
            }

            // The value is computed first because most branches below format it. Column 0 shows
            // the raw AccountStr when there is no Account object.
            o = getValue(column);
            if (column == 0)
            {
                return orderHistory.Account == null ? orderHistory.AccountStr ?? "" : orderHistory.Account.ToString();
            }
            else if (column == 1)
            {
                // The text is passed through NumberFormat.StripRoute only when the instrument is
                // in hide-route mode.
                if (orderHistory == null)
                    return o.ToString();
                if (orderHistory.Instrument != null && orderHistory.Instrument.IsHideRouteMode)
                {
                    return NumberFormat.StripRoute(o.ToString());
                }

                return o.ToString();
            }
            else if (column == 5)
            {
                // Shows the full order number with any '-' suffix, while the sort value is only
                // the parsed leading part.
                return orderHistory.OrderNumber;
            }
            else if (column == 6)
            {
                // The type is looked up in the record's order-type cache by OrderNumber; an empty
                // text falls through, and the getValue text is then formatted by the generic tail.
                var orderTypeText = OrderFormatter.GetOrderTypeText(
                    orderHistory.DataCache.GetOrdTypeCache().GeTypeByCode(orderHistory.OrderNumber));

                if (!string.IsNullOrEmpty(orderTypeText))
                    return orderTypeText;
            }
            else if (column == 7)
            {
                // Unlike getValue, a missing instrument gives NaN and so an empty cell, because
                // formatPricePrecision is called on the instrument.
                double price =
                    orderHistory?.Instrument != null
                        ? Utils.CalculatePriceAggressor(orderHistory.Price, orderHistory.StopLimit,
                            Utils.PriceTypeEnum.TotalPrice, orderHistory.OrderType, true)
                        : double.NaN;
                if (double.IsNaN(price))
                {
                    return string.Empty;
                }
                else
                {
                    return orderHistory.Instrument.formatPricePrecision(price);
                }
            }
            else if (column == 8)
            {
                // Recomputes the lot-scaled quantity without the sign applied in getValue, so the
                // cell is built from 500 for both sides where the sort value is 500 or -500.
                // formatSize is used when the record has FDataCache, plain ToString otherwise.
                double quantity = DateFormatter.IsForex() || orderHistory.Instrument == null
                    ? orderHistory.Quantity
                    : orderHistory.Quantity * orderHistory.Instrument.LotSize;
                if (orderHistory.FDataCache != null)
                {
                    return orderHistory.FDataCache.formatSize(orderHistory.Instrument, quantity,
                        DateFormatter.IsForex(), orderHistory.ProductType);
                }

                return quantity.ToString();
            }
            else if (column == 11)
            {
                // Calls getValue a second time and casts the result, so that value must be a
                // DateTime; GetColumnParams hides this column.
                return ((DateTime)getValue(column)).ToLongTimeString();
            }
            else if (column == 15)
            {
                // Same handling as column 7 for the StopLimit price kind.
                double stopPrice =
                    orderHistory?.Instrument != null
                        ? Utils.CalculatePriceAggressor(orderHistory.Price, orderHistory.StopLimit,
                            Utils.PriceTypeEnum.StopLimit, orderHistory.OrderType, true)
                        : double.NaN;
                if (double.IsNaN(stopPrice))
                {
                    return string.Empty;
                }
                else
                {
                    return orderHistory.Instrument.formatPricePrecision(stopPrice);
                }
            }
            else if (column == 18)
            {
                // A zero price or a missing instrument shows "-". On the 10000 side the value is a
                // count: futures, option and spread types get a translated contract suffix, spread
                // betting a bet suffix, commodities and crypto the instrument name, corporates a
                // translated securities suffix, and other types the buy format or an Exp1 suffix,
                // so 3 futures show as 3 plus the contract text. The other side holds the amount
                // and uses the sell format or an Exp2 suffix.
                if (orderHistory.Price == 0.0 || orderHistory.Instrument == null)
                {
                    return "-";
                }

                if (orderHistory.BuySell == 10000)
                {
                    if (orderHistory.Instrument.isFutureOrOption() ||
                        orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_OPTFUT ||
                        orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_FUTOPT ||
                        orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_FUTURES ||
                        orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_MTFFUTURES ||
                        orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_SPREAD)
                    {
                        return o.ToString() + " " + Localizer.Translate("Instrument.Futures.contract", DateFormatter.DEFAULT_LANG_PREFIX);
                    }
                    else if (orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_SPREADBETTING)
                    {
                        return o.ToString() + " " + Localizer.Translate("Instrument.Spreadbet.bet", DateFormatter.DEFAULT_LANG_PREFIX);
                    }
                    else if (orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_COMMODITY ||
                             orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_CRYPTO)
                    {
                        return o.ToString() + " " + orderHistory.Instrument.DisplayName;
                    }
                    else if (orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_CORPORATE)
                    {
                        return o.ToString() + " " + Localizer.Translate("Instrument.Corporate.Securities");
                    }
                    else
                    {
                        if (buyPriceFormat == null)
                        {
                            return o.ToString() + " " + orderHistory.Instrument.Exp1;
                        }
                        else
                        {
                            return buyPriceFormat.formatPrice((double)o);
                        }
                    }
                }
                else
                {
                    if (sellPriceFormat == null)
                    {
                        return o.ToString() + " " + orderHistory.Instrument.Exp2;
                    }
                    else
                    {
                        return sellPriceFormat.formatPrice((double)o);
                    }
                }
            }
            else if (column == 19)
            {
                // Mirror of column 18: the 10000 side now holds the amount and uses the sell
                // format or Exp2, and the other side holds the count and gets the instrument-type
                // suffixes.
                if (orderHistory.Price == 0.0 || orderHistory.Instrument == null)
                {
                    return "-";
                }

                if (orderHistory.BuySell == 10000)
                {
                    if (sellPriceFormat == null)
                    {
                        return o.ToString() + " " + orderHistory.Instrument.Exp2;
                    }
                    else
                    {
                        return sellPriceFormat.formatPrice((double)o);
                    }
                }
                else
                {
                    if (orderHistory.Instrument.isFutureOrOption() ||
                        orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_OPTFUT ||
                        orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_FUTOPT ||
                        orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_FUTURES ||
                        orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_MTFFUTURES ||
                        orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_SPREAD)
                    {
                        return o.ToString() + " " + Localizer.Translate("Instrument.Futures.contract", DateFormatter.DEFAULT_LANG_PREFIX);
                    }
                    else if (orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_SPREADBETTING)
                    {
                        return o.ToString() + " " + Localizer.Translate("Instrument.Spreadbet.bet", DateFormatter.DEFAULT_LANG_PREFIX);
                    }
                    else if (orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_COMMODITY ||
                             orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_CRYPTO)
                    {
                        return o.ToString() + " " + orderHistory.Instrument.DisplayName;
                    }
                    else if (orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_CORPORATE)
                    {
                        return o.ToString() + " " + Localizer.Translate("Instrument.Corporate.Securities");
                    }
                    else
                    {
                        if (buyPriceFormat == null)
                        {
                            return o.ToString() + " " + orderHistory.Instrument.Exp1;
                        }
                        else
                        {
                            return buyPriceFormat.formatPrice((double)o);
                        }
                    }
                }
            }
            else if (column == 20)
            {
                // Positive strikes are formatted with the instrument's price format, or with
                // ToString without an instrument; zero gives an empty cell.
                if ((double)o > 0)
                {
                    if (orderHistory != null && orderHistory.Instrument != null)
                    {
                        return orderHistory.Instrument.formatPrice((double)o, true);
                    }

                    return o.ToString();
                }

                return "";
            }
            else if (column == 21)
            {
                // The MinValue marker from getValue becomes an empty cell; other dates show as
                // short date strings.
                if ((DateTime)o != DateTime.MinValue)
                {
                    return ((DateTime)o).ToShortDateString();
                }

                return "";
            }
            else
            {
                if (column == 22)
                {
                    if (orderHistory != null)
                    {
                        // Disclosed quantity shows only for order types 10030/10031 with time in
                        // force 10011, and never for futures, option-on-future or CFD rows. An
                        // unresolved instrument also blanks the cell.
                        if (orderHistory.OrderType != 10031 && orderHistory.OrderType != 10030 ||
                            orderHistory.TimeInForce != 10011 || orderHistory.Instrument == null ||
                            orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_FUTURES ||
                            orderHistory.Instrument.InstrType == InstrumentTypeEnum.IT_OPTFUT || orderHistory.Instrument.CFD)
                        {
                            return "";
                        }
                    }

                    // A double goes through formatSize when FDataCache is available and otherwise
                    // falls to the generic tail; an int is widened to long for formatSizePart.
                    if (o is double)
                    {
                        if (orderHistory != null && orderHistory.FDataCache != null)
                        {
                            return orderHistory.FDataCache.formatSize(orderHistory.Instrument, (double)o,
                                DateFormatter.IsForex(), orderHistory.ProductType);
                        }
                    }
                    else if (o is int)
                    {
                        return Utils.SizeFormat.formatSizePart((long)(int)o);
                    }
                }
            }

            // Generic tail: with an instrument, strings pass through, ints and doubles use the
            // instrument's price format and dates use ToString; without one, null becomes an empty
            // string and anything else uses ToString.
            if (orderHistory != null && orderHistory.Instrument != null)
            {
                if (o is string)
                {
                    return o.ToString();
                }
                else if (o is int)
                {
                    return orderHistory.Instrument.formatPrice((int)o);
                }
                else if (o is double)
                {
                    return orderHistory.Instrument.formatPrice((double)o, true);
                }
                else if (o is DateTime)
                {
                    return ((DateTime)o).ToString();
                }
            }

            if (o == null)
            {
                return "";
            }

            return o.ToString();
        }

        /// <summary>
        /// headerValues has one entry, so only column 0 works here unless a subclass overrides
        /// this.
        /// </summary>
        protected virtual string GetHeaderValue(int column)
        {
            return headerValues[column];
        }

        /// <summary>
        /// Translates whatever key GetHeaderValue returns.
        /// </summary>
        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Localizer.Translate(GetHeaderValue(column));
        }

        public bool ShowHeaders
        {
            get { return showHeader; }
            set { showHeader = value; }
        }

        /// <summary>
        /// Takes the static definition for index i, so an index outside 0 to 30 throws. It sets
        /// MenuIndex from menuKeys, fills a missing LangPrefix from DateFormatter when there is
        /// one, marks 7 as the price column and hides 4, 10, 11, 14, 27 and 29, repeating this on
        /// every call.
        /// </summary>
        public virtual ColumnParams GetColumnParams(int i)
        {
            ColumnParams columnParams = columns[i];
            columnParams.MenuIndex = GetMenuIndex(columnParams.HeaderKey);

            if (columnParams != null && string.IsNullOrEmpty(columnParams.LangPrefix) && DateFormatter != null)
                columnParams.LangPrefix = DateFormatter.DEFAULT_LANG_PREFIX;
            if (i == 7) columnParams.IsPriceColumn = true;
            if (i == 4 || i == 10) columnParams.IsHidden = true;
            // The route column is visible when the user has FUNCTION_POSITIONSADMIN or branding
            // allows it, and hidden only when neither holds.
            if (i == 9)
                columnParams.IsHidden = !AppContext2.AppContext.CurrentUser().GlobalDC
                    .HasAnyPermission("FUNCTION_POSITIONSADMIN", null) &&
                    !BrandingSettings.IsRouteColumnVisible();
            if (i == 14) columnParams.IsHidden = true;
            // Product type is shown only while Utils.isOrderBinary is set.
            if (i == 25) columnParams.IsHidden = !Utils.isOrderBinary;
            if (i == 11) columnParams.IsHidden = true;
            if (i == 27) columnParams.IsHidden = true;
            if (i == 29) columnParams.IsHidden = true;
            return columnParams;
        }

        public bool NeedSortMenu
        {
            get { return true; }
        }

        /// <summary>
        /// Position in menuKeys, so "panel.OrderBook.Price" gives 8; unlisted keys such as
        /// "panel.OrderBook.Message" give 1000, above any list position.
        /// </summary>
        public int GetMenuIndex(string headerKey)
        {
            if (menuKeys.Contains(headerKey))
                return menuKeys.IndexOf(headerKey);
            return 1000;
        }

        /// <summary>
        /// Joins the labels of all built-in columns with no separator, hidden ones included and
        /// extra columns excluded; the raw values are discarded.
        /// </summary>
        public String GetRowText()
        {
            string res = "";
            for (int i = 0; i < ColumnCount(); i++)
            {
                object value;
                res += getColumnLabel(i, out value);
            }

            return res;
        }
    }
}
