/*
 * Presents one OrderHistory record as a row of an order-book grid whose columns are defined by the
 * static columns array, with indexes 0 to 31. getValue returns a typed raw value per column, which
 * the grid can compare using the matching comparingTypes entry from GetDataType. getColumnLabel
 * takes that value and turns it into display text, using the order's instrument for price, volume
 * and amount formatting. GetColumnParams and GetMenuIndex supply layout, default visibility and
 * sort-menu position. Callers can attach extra columns past the static set through the public
 * override dictionaries, and the row has no usable values unless a non-null order is supplied.
 */
using Core2;
using Pricing;
using Instruments2;
using Resources;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using System;
using System.Collections;
using System.Collections.Generic;
using OrderExecutionHelper = OrderTypes.OrderStatusMapper;
using InstrumentInfo = Trading.Orders.IInstrument;
using ApplicationHost = Charting.UserSession;
using InstrumentExpiration = com.TalnoNor.Trading.cache.Asset;
using ProfitLossCalculator = Accounts.TradeSums;

namespace Accounts
{
    public class OrderBookRow : TableItemBase, ITableItem2.ITableItem, App.Grid.IMenuSortable
    {
        /// <summary>
        /// Besides storing the order, this constructor resolves the instrument's two expiry assets
        /// by looking up the Exp1 and Exp2 names in the current session's DCache, not in the
        /// dataCache argument. Either asset stays null when the order, its instrument or that cache
        /// is missing. They are kept for formatting the bought and sold columns.
        /// </summary>
        public OrderBookRow(ApplicationHost dataCache, OrderHistory ordHist, SessionSettings sessionSettings)
                : base(sessionSettings)
        {
            itemKey = "";
            listeners = new ArrayList();
            headerValues = new String[] { "" };
            orderHistory = ordHist;
            // The static counter is shared by both constructors and incremented before use, so the
            // first row created gets key "1", the next "2", and so on; this replaces the empty key
            // set above.
            itemKey = "" + ++instanceCounter;
            this.dataCache = dataCache;
            InstrumentExpiration instrumentExpiration1 = orderHistory != null && orderHistory.Instrument != null && global::Charting.UserSession.Current.DCache != null ? global::Charting.UserSession.Current.DCache.FindAssetByName(orderHistory.Instrument.Exp1) : null;
            InstrumentExpiration cacheExpiration = orderHistory != null && orderHistory.Instrument != null && global::Charting.UserSession.Current.DCache != null ? global::Charting.UserSession.Current.DCache.FindAssetByName(orderHistory.Instrument.Exp2) : null;
            this.expiryOne = instrumentExpiration1;
            this.expiryTwo = cacheExpiration;
        }

        /// <summary>
        /// Unlike the other constructor, this one stores the cache in fallbackDataCache and
        /// resolves no expiry assets, so expiryOne and expiryTwo stay null for rows built here.
        /// </summary>
        public OrderBookRow(TradeHistory.DataCache2 dataCache, OrderHistory ordHist, SessionSettings sessionSettings) : base(sessionSettings)
        {
            this.itemKey = "";
            this.listeners = new ArrayList();
            this.headerValues = new string[]
            {
                ""
            };
            this.orderHistory = ordHist;
            this.itemKey = "" + (++instanceCounter);
            this.fallbackDataCache = dataCache;
        }

        public OrderHistory Order
        {
            get
            {
                return this.orderHistory;
            }
        }

        /// <summary>
        /// Returns null when the row has no order, and the order's Account otherwise, which may
        /// itself be null.
        /// </summary>
        public override Account GetCurrentAccount()
        {
            if (this.orderHistory != null)
            {
                return this.orderHistory.Account;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the row has no order; the order's Instrument may also be null when it
        /// could not be resolved.
        /// </summary>
        public override InstrumentInfo GetCurrentInstrument()
        {
            if (this.orderHistory != null)
            {
                return this.orderHistory.Instrument;
            }
            return null;
        }

    

        public String ItemId
        {
            get
            {
                return itemKey;
            }
        }

        /// <summary>
        /// Counts only the static columns, so override columns are never included by callers that
        /// loop up to this count.
        /// </summary>
        public int ColumnCount()
        {
            return columns.Length;
        }
        /// <summary>
        /// Adding a listener that is already registered does nothing, so each listener appears at
        /// most once.
        /// </summary>
        public void addItemListener(AccountSelection.IItemListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        /// <summary>
        /// Removing a listener that was never added is a no-op.
        /// </summary>
        public void removeItemListener(AccountSelection.IItemListener listener)
        {
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// comparingTypes holds 31 entries while columns holds 32, so the leverage column (31) and
        /// any override column past the array fall back to numeric comparison.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {

            if (columnIndex < comparingTypes.Length)
            {
                return comparingTypes[columnIndex];
            }
            else
            {
                return QuickTableComparingType.COMPARE_NUM;
            }
        }

        /// <summary>
        /// Most cases dereference orderHistory without a null check, so a row built with a null
        /// order throws for them; only some cases guard it. Override values are used only for
        /// indexes at or past the static column count, so an override can never replace a built-in
        /// column.
        /// </summary>
        public virtual Object getValue(int column) {
            if (column >= columns.Length && valueOverrides.ContainsKey(column)) {
                return valueOverrides[column];
            }
            switch (column) {
            // Falls back to the stored account text when the account object could not be resolved.
            case 0: // '\0'
                if (orderHistory.Account == null) {
                    return orderHistory.AccountStr;
                } else {
                    return orderHistory.Account.AccountLogin;
                }

            case 1: // '\001'
                // An unresolved instrument shows the stored instrument text, or an empty string
                // when that is also null.
                return orderHistory.Instrument == null ? orderHistory.InstrumentStr ?? "" : orderHistory.Instrument.DisplayName;

            case 2: // '\002'
                // A side of 0 means no side is set and shows blank; any other value is translated
                // through a "general.trading." key built from the side name.
                if (orderHistory.BuySell == 0) {
                    return "";
                } else {
                    return Charting.Localization2.Translate("general.trading." + Charting.ActiveTradeManager.GetOrderSideName(orderHistory.BuySell));
                }

            case 3: // '\003'
                // A missing event is reported as UNKNOWN rather than left null.
                return OrderExecutionHelper.GetExecutionTypeText(orderHistory.Event == null ? OrderExecutionType.UNKNOWN : orderHistory.Event.Value);

            case 4: // '\004'
                return Charting.Localization2.Translate(orderHistory.Message);

            case 5: // '\005'
                // Sorting uses only the numeric part before the first dash, e.g. "1234-2" gives
                // 1234. Text that does not parse yields 0 because TryParse writes 0 on failure.
                // The label for this column still shows the full order number.
                String aaID = orderHistory.OrderNumber.Split(new char[] { '-' })[0];
                int ID = 0;
                int.TryParse(aaID, out ID);
                return ID;
            case 6: // '\006'
                // An order type of 0 is shown blank instead of being mapped to a name.
                if (orderHistory.OrderType == 0) {
                    return "";
                } else {
                    return OrderTypes.OrderTypeMapper.GetOrderTypeName(orderHistory.OrderType, null);
                }
            case 7: // '\007'
                // With no order, NaN is passed in along with 0 as the default for
                // Utils.ValueOrDefault.
                return Utils.ValueOrDefault(orderHistory != null ? Utils.GetOrderPrice(orderHistory.OrderType, orderHistory.Price, orderHistory.StopLimit) : double.NaN, 0d);
            case 8: // '\b'
                // Only side 10000 keeps the quantity positive; every other side, including 0,
                // makes it negative. E.g. quantity 3 with lot size 100, quantities not in lots and
                // side not 10000 gives -300.
                int i = orderHistory.BuySell != 10000 ? -1 : 1;
                return (SessionSettings.IsQuantityInLots || GetCurrentInstrument() == null ? orderHistory.Quantity : orderHistory.Quantity * GetCurrentInstrument().LotSize) * i;
            case 9: // '\t'
                // A stored route name takes precedence. Otherwise the route is looked up by id
                // among the session's routes, and if no route is found the numeric id is shown as
                // text.
                if (!String.IsNullOrEmpty(orderHistory.Route)) {
                    return orderHistory.Route;
                }
                Route route = global::Charting.UserSession.Current.GetRoutes().FindRouteById(orderHistory.RouteId);
                if (route == null) {
                    return orderHistory.RouteId.ToString();
                } else {
                    return route.Name;
                }

            case 10: // '\n'
                return orderHistory.RemoteId;
            case 11: // '\013'
                // Time and date both go through the session's local-time conversion using the
                // order's own data cache. The label for column 11 later casts this value back to
                // DateTime.
                return SessionSettings.ToLocalTime(orderHistory.Time, orderHistory.DataCache);
            case 12: // '\f'
                return SessionSettings.ToLocalTime(orderHistory.Date, orderHistory.DataCache);
            case 13: // '\r'
                // Commodity futures never show a time in force, whatever value the order carries.
                if (orderHistory.Instrument != null && orderHistory.Instrument.InstrType == InstrumentTypeEnum.COMMODITY_FUTURES)
                {
                    return String.Empty;
                }
                
                if (orderHistory.TimeInForce == 0) {
                    return String.Empty;
                }
                else
                {
                    return Charting.ActiveTradeManager.FormatTif(orderHistory.TimeInForce, orderHistory.ExpireAt, orderHistory.DataCache);
                }


            case 14: // '\016'
                return orderHistory.TraderId;
            case 15: // '\017'
                // Same pattern as the price column, but picks the stop price from order type,
                // price and stop limit.
                return Utils.ValueOrDefault(orderHistory != null ? Utils.GetStopPrice(orderHistory.OrderType, orderHistory.Price, orderHistory.StopLimit) : double.NaN, 0d);
                
            case 16: // '\020'
                Account account = GetCurrentAccount();
                if (account != null)
                    return account.UserLogin;
                else
                return "";

            case 17:
                // The type name is derived from the instrument only when both the instrument and
                // the order's data cache are present. Otherwise it falls back to a category built
                // from the stored instrument type.
                if (orderHistory != null)
                {
                    if (orderHistory.Instrument != null && orderHistory.DataCache != null)
                    {
                        return Utils.GetInstrumentTypeName(orderHistory.Instrument);
                    }
                    else
                    {
                        return Utils.GetInstrumentCategory(orderHistory.InstrumentType, false);
                    }
                }
                return "";

            // Bought and sold use the same quantity and price with opposite side flags, so exactly
            // one of the two is computed for the order's own side. Without an instrument both
            // return 0.
            case 18: // '\022'
                if (orderHistory != null && orderHistory.Instrument != null)
                    return ProfitLossCalculator.GetSideAmount(orderHistory.BuySell == 10000, orderHistory.Quantity, orderHistory.Price, orderHistory.Instrument);
                else
                return 0;

            case 19: // '\023'
                if (orderHistory != null && orderHistory.Instrument != null)
                    return ProfitLossCalculator.GetSideAmount(!(orderHistory.BuySell == 10000), orderHistory.Quantity, orderHistory.Price, orderHistory.Instrument);
                else
                return 0;

            case 20: // '\024'
                // Non-positive strike prices are reported as 0.0, which the label then renders
                // blank.
                if (orderHistory != null && orderHistory.StrikePrice > 0)
                    return orderHistory.StrikePrice;
                else
                return 0.0;

            case 21: // '\025'
                // Options use the maturity date and every other type uses ExpDateReal.
                // DateTime.MinValue means no date, which the label turns into an empty cell.
                DateTime dd = DateTime.MinValue;
                if (orderHistory != null && orderHistory.Instrument != null) {
                    dd = 
                        orderHistory.Instrument.InstrType == InstrumentTypeEnum.OPTIONS
                        || orderHistory.Instrument.InstrType == InstrumentTypeEnum.OPTIONS ?
                        orderHistory.Instrument.MaturityDate :
                        orderHistory.Instrument.ExpDateReal;
                }
                if (orderHistory != null) {
                    if (dd != default(DateTime)) {
                        return SessionSettings.ToLocalTime(dd, orderHistory.DataCache);
                    }
                }
                return DateTime.MinValue;

            case 22: // '\026'
                // Disclosed, remaining and filled quantities are multiplied by the lot size unless
                // quantities are shown in lots or the instrument is unresolved.
                if (SessionSettings.IsQuantityInLots || orderHistory.Instrument == null) {
                    return orderHistory.DisclosedQty;
                } else {
                    return orderHistory.DisclosedQty * orderHistory.Instrument.LotSize;
                }

            case 23: // '\027'
                if (!SessionSettings.IsQuantityInLots && orderHistory.Instrument != null) {
                    return orderHistory.RemainingQuantity * orderHistory.Instrument.LotSize;
                } else {
                    return orderHistory.RemainingQuantity;
                }

            case 24: // '\030'
                if (!SessionSettings.IsQuantityInLots && orderHistory.Instrument != null) {
                    return orderHistory.FilledQuantity * orderHistory.Instrument.LotSize;
                } else {
                    return orderHistory.FilledQuantity;
                }

            case 25: // '\031'
                // Product type names need a resolved instrument; without one the cell is blank.
                if (orderHistory?.Instrument != null) {
                    return CachedInstrument.GetProductTypeName(orderHistory.Instrument, orderHistory.ProductType);
                } else {
                    return "";
                }

            case 26: // '\032'
                if (orderHistory == null || orderHistory.ExternalId == null) {
                    return "";
                } else {
                    return orderHistory.ExternalId;
                }

            // Spread id (27) and spread name (29) always return empty here, and GetColumnParams
            // hides both by default.
            case 27: // '\033'
                return "";

            case 28: // '\034'
                if (orderHistory != null) {
                    // The instrument's trading exchange wins; the order's stored exchange is used
                    // when the instrument is missing or its value is null.
                    return orderHistory.Instrument?.TradingExchange ?? orderHistory.Exchange;
                } else {
                    return String.Empty;
                }

            case 29: // '\035'
                return "";

            case 30: // '\036'
                return orderHistory?.Description;
            case 31: // '\037'
                // Leverage is only reported for orders whose margin type resolves to
                // COLLATERAL_POSITION. The null returned otherwise is shown as a translated "N/A"
                // label.
                if (orderHistory == null || RiskPlan.GetCalculateMarginType(orderHistory.Account, orderHistory.Instrument, orderHistory.ProductType) != MarginTypes.COLLATERAL_POSITION) {
                    return null;
                } else {
                    return orderHistory.Leverage;
                }

            default:
                return "";
            }
        }

        /// <summary>
        /// Produces display text and also hands back the raw value through o. Columns with a
        /// special rule return from their own branch. The rest fall through to the generic
        /// formatting at the end, which formats ints, doubles and dates through the instrument when
        /// there is one.
        /// </summary>
        public virtual String getColumnLabel(int column, out Object o) {
            // For an override index with a label override, the override label is returned directly
            // without calling getValue.
            if (column >= columns.Length && labelOverrides.ContainsKey(column)) {
                o = valueOverrides[column];
                return labelOverrides[column];
            }
            o = getValue(column);
            // Account text is returned directly and null becomes empty, so the label is never null
            // here.
            if (column == 0) {
                if (orderHistory.Account != null) {
                    return orderHistory.Account.AccountLogin ?? String.Empty;
                } else {
                    return orderHistory.AccountStr ?? String.Empty;
                }
            }
            if (column == 1) {
                if (orderHistory == null) {
                    return o.ToString();
                } else if (orderHistory.Instrument != null && orderHistory.Instrument.IsHideRouteMode) {
                    return CachedInstrument.RemoveRoute(o.ToString());
                } else {
                    return o.ToString();
                }
            }
            if (column == 5) {
                return orderHistory.OrderNumber;
            }
            // Prefers the order-type text found in the open-orders cache by order number. If the
            // cache or entry is missing and the text is empty, the string raw value falls through
            // to the generic branch.
            if (column == 6) {
                String ot = OrderTypeText.FromOrderTypeEntry(orderHistory.DataCache?.OpenOrdersCache.FindOrderType(orderHistory.OrderNumber));
                if (!String.IsNullOrEmpty(ot)) {
                    return ot;
                }
            }
            // The label recomputes the price instead of using o, so a missing price shows blank
            // rather than the 0 default from getValue. With an instrument, the price is formatted
            // to its precision.
            if (column == 7) {
                double price = orderHistory != null ? Utils.GetOrderPrice(orderHistory.OrderType, orderHistory.Price, orderHistory.StopLimit) : double.NaN;
                if (!double.IsNaN(price)) {
                    if (orderHistory?.Instrument == null) {
                        return price.ToString();
                    } else {
                        return orderHistory.Instrument.formatPricePrecision(price);
                    }
                } else {
                    return String.Empty;
                }
            }

            // The quantity is recomputed unsigned here, so the label shows no minus sign for sells
            // even though the sorted value is negative. Volume formatting applies only when the
            // order has an FDataCache.
            if (column == 8) {
                double d = SessionSettings.IsQuantityInLots || orderHistory.Instrument == null ? orderHistory.Quantity : orderHistory.Quantity * orderHistory.Instrument.LotSize;
                if (orderHistory.FDataCache != null) {
                    return Trading.Orders.LotLimits.FormatVolume(orderHistory.Instrument, d, SessionSettings.IsQuantityInLots, orderHistory.ProductType);
                } else {
                    return d.ToString();
                }
            }
            if (column == 11) {
                return ((DateTime) getValue(column)).ToLongTimeString();
            }
        

            // Mirrors the price column: the stop price is recomputed, NaN gives blank, and with an
            // instrument it is formatted to its precision.
            if (column == 15) {
                double avgPrice = orderHistory != null ? Utils.GetStopPrice(orderHistory.OrderType, orderHistory.Price, orderHistory.StopLimit) : double.NaN;
                if (!double.IsNaN(avgPrice)) {
                    if (orderHistory?.Instrument == null) {
                        return avgPrice.ToString();
                    } else {
                        return orderHistory.Instrument.formatPricePrecision(avgPrice);
                    }
                } else {
                    return String.Empty;
                }
            }

            if (column == 18) {
                // A zero order price shows "-" for both bought and sold. Without an instrument the
                // stored Bought and Sold values are shown as they are.
                if (orderHistory.Price == 0) {
                    return "-";
                }
                if (orderHistory.Instrument == null) {
                    return orderHistory.Bought;
                }
                // The expiry assets resolved in the constructor are passed here; for rows built
                // with the second constructor they are null.
                return ProfitLossCalculator.FormatSideAmount(Convert.ToDouble(o), orderHistory.BuySell == 10000, orderHistory.Instrument, expiryOne, expiryTwo);
            }

            if (column == 19) {

                if (orderHistory.Price == 0) {
                    return "-";
                }

                if (orderHistory.Instrument == null) {
                    return orderHistory.Sold;
                }
                return ProfitLossCalculator.FormatSideAmount(Convert.ToDouble(o), orderHistory.BuySell != 10000, orderHistory.Instrument, expiryOne, expiryTwo);
            }

            if (column == 20) {
                // Only positive strikes get text, formatted through the instrument when there is
                // one; getValue reports non-positive strikes as 0.0, so those cells are blank.
                if (Convert.ToDouble(o) > 0) {
                    if (orderHistory != null && orderHistory.Instrument != null) {
                        return orderHistory.Instrument.formatPrice(Convert.ToDouble(o), true);
                    } else
                        return o.ToString();
                }
                else {
                    return "";
                }
            }


            if (column == 21) {
                // MinValue marks a missing expiration and shows blank; other dates show as a short
                // date.
                if ((DateTime) o != DateTime.MinValue) {
                    return ((DateTime) o).ToShortDateString();
                }
                return "";
            }

         

            if (column == 22) {
                if ((orderHistory != null)) {
                    // Disclosed quantity is blanked unless the order is type 10031 or a limit
                    // type, and TIF is 10011 on an instrument that is neither futures, stock nor
                    // CFD. An unresolved instrument also blanks the cell.
                    if ((orderHistory.OrderType != 10031 && !OrderExecutionHelper.IsLimitOrderType(orderHistory.OrderType)) || !(orderHistory.TimeInForce == 10011 && orderHistory.Instrument != null &&
                            orderHistory.Instrument.InstrType != InstrumentTypeEnum.FUTURES  && orderHistory.Instrument.InstrType!= InstrumentTypeEnum.EQUITIES  && !orderHistory.Instrument.IsCfd)) {
                        return "";
                    }
                }

                // A double goes through volume formatting when an FDataCache exists and an int
                // through the quantity formatter. Any other type, or a double without FDataCache,
                // falls through to the generic formatting below.
                if (o is double && orderHistory != null && orderHistory.FDataCache != null) {
                    return Trading.Orders.LotLimits.FormatVolume(orderHistory.Instrument, (double) o, SessionSettings.IsQuantityInLots, orderHistory.ProductType);
                } else if (o is int) {
                    return Utils.QuantityFormat.Format((int) o);
                }
            }

            if (column == 31 && o == null ) {
                return Charting.Localization2.Translate("general.N_A");
            }

            // Generic formatting: with an instrument, ints and doubles are formatted as prices and
            // dates by DateTime.ToString. Without an instrument the value's own ToString is used,
            // and null always becomes an empty string.
            if (orderHistory != null && orderHistory.Instrument != null) {
                if (o is string) {
                    return o.ToString();
                } else if (o is Int32) {
                    return orderHistory.Instrument.formatPrice((Int32) o);
                } else if (o is double) {
                    return orderHistory.Instrument.formatPrice((double) o, true);
                } else if (o is DateTime) {
                    return ((DateTime) o).ToString();
                }
            }
            if (o == null) {
                return "";
            }
            return o.ToString();
        }

        /// <summary>
        /// Both constructors fill headerValues with a single empty entry, so only index 0 is in
        /// range here.
        /// </summary>
        protected virtual String GetHeaderValue(int column)
        {
            return headerValues[column];
        }

       

        protected virtual String GetHeaderColumnLabel(int column)
        {
            return Charting.Localization2.Translate(GetHeaderValue(column));
        }

        public bool IsHighlighted
        {
            get
            {
                return highlightFlag;
            }
            set
            {
                highlightFlag = value;
            }
        }

        /// <summary>
        /// Copies layout from the static column definition and sets its menu index from columnKeys,
        /// then applies per-column rules. Column 7 is marked as a price. Message, remote id, trader
        /// id, time, spread id and spread name are hidden by default.
        /// </summary>
        public virtual AccountSelection.ColumnParams GetColumnParams(int i) {
            AccountSelection.ColumnParams par = columns[i];
            par.MenuIndex = GetMenuIndex(par.HeaderKey);
            if (i == 7) {
                par.IsPrice = true;
            }
            if (i == 4 || i == 10) {
                par.IsHideByDefault = true;
            }
            if (i == 9) {
                // The route column is shown by default only when the session allows
                // FUNCTION_POSITIONSADMIN or the terminal is in trade mode.
                par.IsHideByDefault = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null) && !TradeHistory.TerminalModeState.IsTrade;
            }
            if (i == 14) {
                par.IsHideByDefault = true;
            }
            if (i == 25) {
                // Product type is shown by default only when product types are in use.
                par.IsHideByDefault = !Utils.ShowProductType;
            }
            if (i == 11) {
                par.IsHideByDefault = true;
            }
            if (i == 27) {
                par.IsHideByDefault = true;
            }
            if (i == 29) {
                par.IsHideByDefault = true;
            }
            return par;
        }

        public bool NeedSortMenu
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Position comes from columnKeys, not from the column index. Headers missing from that
        /// list get 1000 and sort after all listed ones; for example "panel.OrderBook.Message" is
        /// not listed and gets 1000.
        /// </summary>
        public int GetMenuIndex(String headerKey)
        {
            if (columnKeys.Contains(headerKey))
                return columnKeys.IndexOf(headerKey);
            return 1000;
        }

        /// <summary>
        /// Labels of all static columns are joined with no separator; override columns are not
        /// included because the loop stops at ColumnCount.
        /// </summary>
        public String BuildRowText()
        {
            String str = "";
            Object value;
            for (int i = 0; i < ColumnCount(); i++)
            {
                str = str + this.getColumnLabel(i, out value);
            }
            return str;
        }

        private ApplicationHost dataCache { get; }
        
        private TradeHistory.DataCache2 fallbackDataCache
        {
            get;
        }

        /// <summary>
        /// Static and shared by every row, and only ever incremented, so keys stay unique among
        /// rows created in this process.
        /// </summary>
        private static int instanceCounter;

        /// <summary>
        /// Keyed by column index; consulted only for indexes at or past columns.Length.
        /// </summary>
        public Dictionary<int, object> valueOverrides = new Dictionary<int, object>();

        public Dictionary<int, string> labelOverrides = new Dictionary<int, string>();

        /// <summary>
        /// The order this row displays; nearly every column reads it, and most of them expect it to
        /// be non-null.
        /// </summary>
        public OrderHistory orderHistory;

        public String itemKey;

        public ArrayList listeners;

        /// <summary>
        /// Resolved once in the first constructor and not refreshed afterwards.
        /// </summary>
        public InstrumentExpiration expiryOne;

        public InstrumentExpiration expiryTwo;

        /// <summary>
        /// Indexed by column number in the same order as columns; e.g. order number (5) compares as
        /// an id and time, date and expiration (11, 12, 21) compare as creation time.
        /// </summary>
        public static QuickTableComparingType[] comparingTypes = new QuickTableComparingType[] { QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_ID, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_NUM, QuickTableComparingType.COMPARE_STR_NUM, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_CREATIONTIME, QuickTableComparingType.COMPARE_CREATIONTIME, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_NUM, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_NUM, QuickTableComparingType.COMPARE_NUM, QuickTableComparingType.COMPARE_NUM, QuickTableComparingType.COMPARE_CREATIONTIME, QuickTableComparingType.COMPARE_NUM, QuickTableComparingType.COMPARE_NUM, QuickTableComparingType.COMPARE_NUM, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR, QuickTableComparingType.COMPARE_STR };

        public string[] headerValues;

        public bool highlightFlag = false;

        /// <summary>
        /// The array position of each entry is the column index used by getValue, getColumnLabel,
        /// comparingTypes and GetColumnParams, so inserting or reordering entries shifts every
        /// index-based rule.
        /// </summary>
        public static AccountSelection.ColumnParams[] columns = new AccountSelection.ColumnParams[]
        {
            new AccountSelection.ColumnParams("panel.OrderBook.Account", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Instrument", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, true, true, false, true, 0.0, 30, AccountSelection.ColumnAlignment2.INSTRUMENT, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Action", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.SIDE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Event", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Message", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.OrderNumber", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, false, false, true, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Type", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Price", 70, AccountSelection.ColumnAlignment.COLUMN_RIGHT, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, false),
            new AccountSelection.ColumnParams("panel.OrderBook.Quantity", 70, AccountSelection.ColumnAlignment.COLUMN_RIGHT, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.QUANTITY, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Route", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, false, false, false, 0.0, int.MaxValue, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.RemoteID", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Time", 70, AccountSelection.ColumnAlignment.COLUMN_CENTER, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Date", 70, AccountSelection.ColumnAlignment.COLUMN_CENTER, false, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.TIF", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.TraderID", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.StopPrice", 70, AccountSelection.ColumnAlignment.COLUMN_RIGHT, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, false),
            new AccountSelection.ColumnParams("panel.OrderBook.Login", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.instrType", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Bought", 70, AccountSelection.ColumnAlignment.COLUMN_RIGHT, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, false),
            new AccountSelection.ColumnParams("panel.OrderBook.Sold", 70, AccountSelection.ColumnAlignment.COLUMN_RIGHT, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, false),
            new AccountSelection.ColumnParams("panel.OrderBook.StrikePrice", 70, AccountSelection.ColumnAlignment.COLUMN_RIGHT, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, false),
            new AccountSelection.ColumnParams("panel.OrderBook.ExpirationDate", 70, AccountSelection.ColumnAlignment.COLUMN_CENTER, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.DislocedQty", 40, AccountSelection.ColumnAlignment.COLUMN_RIGHT, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.ReminingQuantity", 70, AccountSelection.ColumnAlignment.COLUMN_RIGHT, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.FilledQuantity", 70, AccountSelection.ColumnAlignment.COLUMN_RIGHT, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.ProductType", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.ExternalID", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.SpreadId", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.ExchangeTrading", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.SpreadName", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Description", 70, AccountSelection.ColumnAlignment.COLUMN_LEFT, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
            new AccountSelection.ColumnParams("panel.OrderBook.Leverage", 70, AccountSelection.ColumnAlignment.COLUMN_CENTER, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NONE, true),
        };
        /// <summary>
        /// Defines sort-menu order only; it lists 22 of the 32 headers, and the rest get menu index
        /// 1000 from GetMenuIndex.
        /// </summary>
        protected static List<String> columnKeys = new List<String>()
        {
            "panel.OrderBook.Account", 
            "panel.OrderBook.Login", 
            "panel.OrderBook.Route", 
            "panel.OrderBook.Instrument", 
            "panel.OrderBook.instrType", 
            "panel.OrderBook.OrderNumber", 
            "panel.OrderBook.Action", 
            "panel.OrderBook.Type", 
            "panel.OrderBook.Price", 
            "panel.OrderBook.Quantity", 
            "panel.OrderBook.Date", 
            "panel.OrderBook.Time", 
            "panel.OrderBook.Event", 
            "panel.OrderBook.TIF", 
            "panel.OrderBook.StopPrice", 
            "panel.OrderBook.TraderID", 
            "panel.OrderBook.Bought", 
            "panel.OrderBook.Sold", 
            "panel.OrderBook.StrikePrice", 
            "panel.OrderBook.ExpirationDate", 
            "panel.OrderBook.ReminingQuantity", 
            "panel.OrderBook.FilledQuantity", 
        };
    }
}
