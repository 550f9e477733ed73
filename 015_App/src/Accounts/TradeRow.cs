/*
 * Wraps one executed trade as a row of a trade table. getValue turns each column index into a
 * typed value for sorting and totals, and getColumnLabel reuses that value to build the display
 * text. Setting Trade looks up the instrument's two assets in the session cache, and the bought,
 * sold and purchase-price text uses them. Money columns are multiplied by a cross price, by
 * default the trade's open cross price, and are truncated or formatted in a target asset chosen
 * from the account. Static tables built once in the type initializer give each column its sort
 * type, header parameters and menu order, and GetColumnParams adjusts default visibility for the
 * current user's rights.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using AccountSelection;
using Totals = Accounts;

namespace Accounts
{
    public class TradeRow : TableItemBase, ITableItem2.ITableItem, IDisposable, App.Grid.IMenuSortable
    {
        /// <summary>
        /// Column indices into cols and columnTypes. Indices 26 to 29 have no constant, so those
        /// four headers fall to getValue's default and return null, and GetColumnParams hides them
        /// by default.
        /// </summary>
        private const int COL_TRADE_ID = 0;
        private const int COL_ORDER_ID = 1;
        private const int COL_INSTRUMENT = 2;
        private const int COL_ACCOUNT = 3;
        private const int COL_OPERATION = 4;
        private const int COL_AMOUNT = 5;
        private const int COL_PRICE = 6;
        private const int COL_COMMISSION = 7;
        private const int COL_REALIZED_PROFIT_LOSS = 8;
        private const int COL_TIME = 9;
        private const int COL_DATE = 10;
        private const int COL_EXT_ID = 11;
        private const int COL_LOGIN = 12;
        private const int COL_ROUTE = 13;
        private const int COL_EXTERNAL_PRICE = 14;
        private const int COL_PURCHASE_PRICE = 15;
        private const int COL_EXCHANGE = 16;
        private const int COL_ORDER_TYPE = 17;
        private const int COL_INSTR_TYPE = 18;
        private const int COL_NET_P_L = 19;
        private const int COL_BOUGHT = 20;
        private const int COL_SOLD = 21;
        private const int COL_REBATES = 22;
        private const int COL_STRIKE_PRICE = 23;
        private const int COL_EXPIRATION_DATE = 24;
        private const int COL_EXTERNAL_ORDER_ID = 25;
        private const int COL_PRODUCT_TYPE = 30;
        private const int COL_EXTERNAL_TRADE_NO = 31;
        private const int COL_COST_BASE = 32;
        private const int COL_SPREAD_ID = 33;
        private const int COL_EXECUTION_VENUE = 34;
        private const int COL_SPREAD_NAME = 35;
        private const int COL_DESCRIPTION = 36;
        private const int COL_LEVERAGE = 37;

        /// <summary>
        /// Operation codes compared with trade.Operation. Any other code is named by
        /// ActiveTradeManager, and in the signed amount any code other than SIDE_BUY counts as
        /// negative.
        /// </summary>
        private const int SIDE_BUY = 10000;
        private const int SIDE_SELL = 10001;

        /// <summary>
        /// Sort type per column, read by GetDataType; indexed by the column constants, so its order
        /// must follow them.
        /// </summary>
        private static readonly QuickTableComparingType[] columnTypes;
        /// <summary>
        /// Header parameters per column. Its length of 38 is what ColumnCount reports, and also the
        /// point where getValue and getColumnLabel switch to the Extra dictionaries.
        /// </summary>
        private static readonly ColumnParams[] cols;
        /// <summary>
        /// Header keys in the order the column menu lists them; GetMenuIndex turns a key's position
        /// into its menu index.
        /// </summary>
        private static readonly List<string> sortedMenu;

        private Trading.Orders.TradeExecution trade;
        /// <summary>
        /// baseAsset and assetTerm are looked up from the instrument's Exp1 and Exp2 names when
        /// Trade is set. Both are null when there is no trade, no instrument or no session cache.
        /// </summary>
        private Asset baseAsset;
        private Asset assetTerm;
        /// <summary>
        /// When false, money columns use the live cross rate from the instrument's cache instead of
        /// the trade's open cross price; the constructor sets it to true.
        /// </summary>
        private bool useRawPrice;
        /// <summary>
        /// Set from outside; only FormatTotal reads it, to format totals of money columns.
        /// </summary>
        private Asset totalAsset;
        private List<IItemListener> itemListeners;

        public Trading.Orders.TradeExecution Trade
        {
            get
            {
                return trade;
            }
            set
            {
                // The assets are looked up here on each assignment, so replacing the trade
                // refreshes them and assigning null, as Dispose does, clears them.
                this.trade = value;
                bool b = trade == null || trade.Instrument == null || global::Charting.UserSession.Current.DCache == null;
                baseAsset = b ? null : global::Charting.UserSession.Current.DCache.FindAssetByName(Trade.Instrument.Exp1);
                assetTerm = b ? null : global::Charting.UserSession.Current.DCache.FindAssetByName(Trade.Instrument.Exp2);
            }
        }

        public bool UseRawPrice
        {
            get => useRawPrice;
            set => useRawPrice = value;
        }

        public Asset TotalAsset
        {
            get => totalAsset;
            set => totalAsset = value;
        }

        public TradeRow(SessionSettings sessionSettings, Trading.Orders.TradeExecution trade) : base(sessionSettings)
        {
            // Raw pricing is the default, so money values start at the trade's open cross price
            // until a caller turns it off.
            useRawPrice = true;
            itemListeners = new List<IItemListener>();
            // Assigned through the property rather than the field so that the two assets are
            // looked up.
            Trade = trade;
        }

        public override Account GetCurrentAccount()
        {
            return trade?.Account;
        }

        public override Trading.Orders.IInstrument GetCurrentInstrument()
        {
            return trade?.Instrument;
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // The array has 37 entries, so the leverage column (37) and any extra column past it
            // sort as DOUBLE.
            if (columnIndex < columnTypes.Length)
            {
                return columnTypes[columnIndex];
            }
            return QuickTableComparingType.DOUBLE;
        }

        /// <summary>
        /// Null when there is no trade or no trade id.
        /// </summary>
        public string ItemId => trade?.TradeId?.ToString();

        public int ColumnCount()
        {
            return cols.Length;
        }

        public void addItemListener(IItemListener listener)
        {
            // Duplicates are ignored, so a listener is called at most once per NotifyListeners.
            if (!itemListeners.Contains(listener))
            {
                itemListeners.Add(listener);
            }
        }

        public void removeItemListener(IItemListener listener)
        {
            if (itemListeners.Contains(listener))
            {
                itemListeners.Remove(listener);
            }
        }

        public void NotifyListeners()
        {
            // Listeners are called in the order they were added, each receiving this row.
            for (int i = 0; i < itemListeners.Count; i++)
            {
                itemListeners[i].updateItem(this);
            }
        }

        /// <summary>
        /// Returns the typed value behind a column, used for sorting and totals and as the input to
        /// getColumnLabel. Extra columns past cols are served from ExtraValues before the trade is
        /// checked, so they work even without a trade. An index past cols with no ExtraValues key
        /// falls through to the switch and returns null.
        /// </summary>
        public virtual object getValue(int column)
        {
            if (column >= cols.Length && ExtraValues.ContainsKey(column))
            {
                return ExtraValues[column];
            }
            if (trade == null)
            {
                return null;
            }
            var instrument = trade.Instrument;
            // Cross price that money columns multiply by. The live rate from CrossRates is used
            // only when the instrument is non-null, its cache is non-null and useRawPrice is
            // false; otherwise the open cross price is used. A non-null instrument is cast to
            // CachedInstrument, so it must be one.
            double crossPrice = instrument != null && ((CachedInstrument)instrument).DataCache != null && !useRawPrice ?
                ((CachedInstrument)instrument).DataCache.CrossRates.GetCrossPrice(instrument, trade.Operation) :
                (double)trade.OpenCrossPrice;
            switch (column)
            {
                case COL_TRADE_ID:
                    int result;
                    // Only the part before the first hyphen is parsed, so "1234-2" gives 1234 and
                    // sorts as an integer. Text that is not an integer leaves result at 0. The
                    // label shows the full TradeId.
                    Int32.TryParse(trade.TradeId.Split(new[] { '-' })[0], out result);
                    return result;
                case COL_ORDER_ID:
                    return trade.OrderId;
                case COL_INSTRUMENT:
                    {
                        // Falls back from the instrument's display name to the stored instrument
                        // name, then to the tradable id.
                        if (trade.Instrument != null)
                        {
                            return trade.Instrument.DisplayName;
                        }
                        if (!string.IsNullOrEmpty(trade.InstrumentName))
                        {
                            return trade.InstrumentName;
                        }
                        return trade.TradableId;
                    }
                case COL_ACCOUNT:
                    // Empty when the trade has no cache or the account id is not found.
                    var account = trade.DataCache?.AccountCache.GetAccountById(trade.AccountId.ToString());
                    return account?.AccountLogin ?? string.Empty;
                case COL_OPERATION:
                    {
                        if (trade.Operation == SIDE_BUY)
                        {
                            return Charting.Localization2.Translate("panel.watchlist.Buy");
                        }
                        if (trade.Operation == SIDE_SELL)
                        {
                            return Charting.Localization2.Translate("panel.watchlist.Sell");
                        }
                        return Charting.ActiveTradeManager.GetOperationName(trade.Operation);
                    }
                case COL_AMOUNT:
                    // Buys are positive and every other operation is negative. In lots mode, or
                    // with no instrument, the raw amount is used; otherwise it is converted to
                    // units. For example, a sell of 2 lots with a lot size of 100 gives -200.
                    int signFactor = trade.Operation == SIDE_BUY ? 1 : -1;
                    return (SessionSettings.IsQuantityInLots || trade.Instrument == null ?
                              trade.Amount :
                              trade.Amount * trade.Instrument.LotSize) * signFactor;

                case COL_PRICE:
                    return Utils.Round(trade.Price, 0d);
                case COL_COMMISSION:
                    // GetCommission returns a negative cost. TargetAsset, when one is found,
                    // truncates it to that asset's precision.
                    var commission = GetCommission(crossPrice);
                    return TargetAsset?.TruncatePrice(commission) ?? commission;

                case COL_REALIZED_PROFIT_LOSS:
                    // PnL is decimal, so the cross price is converted to decimal before
                    // multiplying: 250 at a cross price of 1.2 gives 300.
                    var realizedProfitLoss = (double)(trade.PnL * (decimal)crossPrice);
                    return TargetAsset?.TruncatePrice(realizedProfitLoss) ?? realizedProfitLoss;

                case COL_TIME:
                    // Time and Date return the same local DateTime; only the label differs, since
                    // Time shows the long time string and Date uses the default ToString. The
                    // session cache is preferred over the trade's own cache for the conversion.
                    return SessionSettings.ToLocalTime(trade.Time, global::Charting.UserSession.Current != null ? global::Charting.UserSession.Current.DCache : trade.DataCache);

                case COL_DATE:
                    return SessionSettings.ToLocalTime(trade.Time, global::Charting.UserSession.Current != null ? global::Charting.UserSession.Current.DCache : trade.DataCache);
                case COL_EXT_ID:
                // Both headers show the same ExtId.
                case COL_EXTERNAL_TRADE_NO:
                    return trade.ExtId;

                case COL_LOGIN:
                    return string.Empty;
                case COL_ROUTE:
                    // Shows the route's name when the session knows the route, and otherwise the
                    // id as text.
                    var route = global::Charting.UserSession.Current.GetRoutes().FindRouteById(trade.RouteId);
                    if (route != null)
                        return route.Name;
                    return trade.RouteId.ToString();
                case COL_EXTERNAL_PRICE:
                    return trade.ExternalPrice;
                case COL_PURCHASE_PRICE:
                    var purchaseValue = GetPurchaseValue(crossPrice);
                    return TargetAsset?.TruncatePrice(purchaseValue) ?? purchaseValue;
                case COL_EXCHANGE:
                    return trade.Instrument?.TradingExchange ?? trade.Exchange;
                case COL_ORDER_TYPE:
                    // An order type of 0 shows as empty.
                    if (trade.OrderType != 0)
                        return OrderTypes.OrderTypeMapper.GetOrderTypeName(trade.OrderType, null);
                    return "";
                case COL_INSTR_TYPE:
                    if (trade.Instrument != null)
                    {
                        return Utils.GetInstrumentTypeName(trade.Instrument);
                    }
                    return Utils.GetInstrumentCategory(trade.InstrumentType, false);
                case COL_NET_P_L:
                    var netPL = (double)(GetNetProfit(trade) * (decimal)crossPrice);
                    return TargetAsset?.TruncatePrice(netPL) ?? netPL;
                case COL_BOUGHT:
                    // With an instrument, TradeSums computes the amount, and this call passes
                    // whether the trade is a buy (the Sold case passes the opposite). Without an
                    // instrument, the stored BoughtAmount is used, or 0 when it is absent.
                    if (instrument != null)
                    {
                        return Totals.TradeSums.GetSideAmount(trade.Operation == SIDE_BUY, trade.Amount, trade.Price, trade.Instrument);
                    }
                    if (trade != null && trade.BoughtAmount.HasValue)
                    {
                        return (double)trade.BoughtAmount.Value;
                    }
                    return 0d;
                case COL_SOLD:
                    if (instrument != null)
                    {
                        // Mirror of the Bought case with the flag negated, falling back to the
                        // stored SoldAmount or 0.
                        return Totals.TradeSums.GetSideAmount(!(trade.Operation == SIDE_BUY), trade.Amount, trade.Price, trade.Instrument);
                    }
                    if (trade != null && trade.SoldAmount.HasValue)
                    {
                        return (double)trade.SoldAmount.Value;
                    }
                    return 0d;
                case COL_REBATES:
                    // Rebates are converted at the same cross price as the other money columns and
                    // then truncated like them.
                    var rebates = trade.Rebates * crossPrice;
                    return TargetAsset?.TruncatePrice(rebates) ?? rebates;
                case COL_STRIKE_PRICE:
                    // A strike of zero or below gives 0, which the label shows as empty.
                    if (trade != null && trade.StrikePrice > 0d)
                    {
                        return trade.StrikePrice;
                    }
                    return 0d;
                case COL_EXPIRATION_DATE:
                    DateTime expirationDate = DateTime.MinValue;
                    if (trade != null && trade.Instrument != null)
                    {
                        // Bonds and T-bills report their maturity date, and other instruments
                        // report ExpDateReal. An unset date equals DateTime.MinValue, the default,
                        // so it is returned as is and the label shows it as empty.
                        expirationDate = trade.Instrument.InstrType == InstrumentTypeEnum.BOND || trade.Instrument.InstrType == InstrumentTypeEnum.TBILL
                            ? trade.Instrument.MaturityDate
                            : trade.Instrument.ExpDateReal;
                    }
                    if (expirationDate != default(DateTime))
                    {
                        return SessionSettings.ToLocalTime(expirationDate, trade.DataCache);
                    }
                    return DateTime.MinValue;
                case COL_EXTERNAL_ORDER_ID:
                    if (trade == null)
                    {
                        return "";
                    }
                    return trade.ExternalOrderId;
                case COL_PRODUCT_TYPE:
                    if (trade.Instrument != null)
                    {
                        return CachedInstrument.GetProductTypeName(trade.Instrument, trade.ProductType);
                    }
                    return "";
                case COL_COST_BASE:
                    // GetCommission is negative for a real commission, so subtracting it adds it:
                    // a purchase value of 10000 with a commission of 3 at cross 1 gives 10003. The
                    // value is not truncated here; the label formats it.
                    return GetPurchaseValue(crossPrice) - GetCommission(crossPrice);
                case COL_SPREAD_ID:
                    // Both spread columns are always empty in this row and hidden by default.
                    return "";
                case COL_EXECUTION_VENUE:
                    return trade.ExecutionVenue;
                case COL_SPREAD_NAME:
                    return "";
                case COL_DESCRIPTION:
                    return trade.Description;
                case COL_LEVERAGE:
                    // Leverage applies only when the risk plan's margin type for this account,
                    // instrument and product type is Leverage. Otherwise the value is null, which
                    // the label turns into N/A.
                    if (trade == null || RiskPlan.GetCalculateMarginType(trade.Account, trade.Instrument, trade.ProductType) != MarginTypes.Leverage)
                    {
                        return null;
                    }
                    return trade.Leverage;

                default:
                    return null;
            }
        }

        /// <summary>
        /// PnL minus commission in the trade's own terms, before any cross price; 0 when there is
        /// no trade.
        /// </summary>
        private static decimal GetNetProfit(Trading.Orders.TradeExecution trade)
        {
            return trade != null ? trade.PnL - trade.Commission : 0;
        }

        /// <summary>
        /// Trade value converted at crossPrice. With an instrument it is price × amount × lot size
        /// × contract factor × face value multiplier × cross price, so 50 × 2 × 100 × 1 × 1 × 1 =
        /// 10000. Without an instrument, a positive Exposure is used, and otherwise price × amount.
        /// The product is passed through decimal, which throws OverflowException when it is NaN,
        /// infinite or outside the decimal range.
        /// </summary>
        private double GetPurchaseValue(double crossPrice)
        {
            var instrument = trade.Instrument;
            if (instrument != null)
            {
                return (double)(decimal)(trade.Price * trade.Amount * instrument.LotSize * OrderTypes.Position2.GetContractFactor(instrument))
                    * instrument.FaceValueMultiplier * crossPrice;
            }
            if (trade.Exposure > 0d)
            {
                return trade.Exposure * crossPrice;
            }
            return (double)(decimal)(trade.Price * trade.Amount) * crossPrice;
        }

        /// <summary>
        /// decimal.MaxValue marks an unknown commission, which the label shows as N/A; it is
        /// returned unchanged as a huge positive double. Any other commission is converted at
        /// crossPrice and negated, so 3 at 1.1 gives -3.3.
        /// </summary>
        private double GetCommission(double crossPrice)
        {
            if (trade.Commission == decimal.MaxValue)
            {
                return (double)trade.Commission;
            }
            return -(double)(trade.Commission * (decimal)crossPrice);
        }

        /// <summary>
        /// Builds the display text for a column and returns the typed value through value. An extra
        /// column needs a key in ExtraLabels and reads ExtraValues with the same key. For trade
        /// columns the value comes from getValue first, and the casts below, such as (double)value
        /// and (DateTime)value, require getValue to box exactly that type for the column.
        /// </summary>
        public virtual string getColumnLabel(int column, out object value)
        {
            if (column >= cols.Length && ExtraLabels.ContainsKey(column))
            {
                value = ExtraValues[column];
                return ExtraLabels[column];
            }
            if (trade == null)
            {
                value = null;
                return "";
            }

            value = getValue(column);

            switch (column)
            {
                case COL_TRADE_ID:
                    return trade.TradeId;

                case COL_AMOUNT:
                    // The label shows the unsigned amount, unlike getValue's signed one, and uses
                    // LotLimits formatting only when the trade has an FDataCache.
                    double amountOfCont = SessionSettings.IsQuantityInLots || trade.Instrument == null ? trade.Amount : trade.Amount * trade.Instrument.LotSize;
                    if (trade.FDataCache != null)
                    {
                        return Trading.Orders.LotLimits.FormatVolume(trade.Instrument, amountOfCont, SessionSettings.IsQuantityInLots, trade.ProductType);
                    }
                    return amountOfCont.ToString();

                case COL_PRICE:
                    // A NaN price shows as empty instead of "NaN".
                    if (double.IsNaN(trade.Price))
                    {
                        return string.Empty;
                    }

                    Trading.Orders.IInstrument extInstr = trade.Instrument;

                    if (extInstr != null)
                    {
                        return extInstr.formatPricePrecision((double)value);
                    }
                    
                    return value.ToString();

                case COL_COMMISSION:
                    if (trade.Commission == decimal.MaxValue)
                    {
                        return Charting.Localization2.Translate("general.N_A");
                    }

                    // The text is recomputed at OpenCrossPrice rather than taken from value. With
                    // useRawPrice false, the shown text and the sorted value can therefore use
                    // different rates.
                    return FormatColumnValue((double)(-trade.Commission * trade.OpenCrossPrice));

                case COL_REALIZED_PROFIT_LOSS:
                    // The double.MaxValue check runs against the computed value; the text is again
                    // recomputed at the open cross price.
                    if ((double)value == double.MaxValue)
                    {
                        return Charting.Localization2.Translate("general.N_A");
                    }

                    return FormatColumnValue((double)(trade.PnL * trade.OpenCrossPrice));

                case COL_TIME:
                    return ((DateTime)value).ToLongTimeString();

                case COL_EXTERNAL_PRICE:
                    {
                        double externalPrice = (double)value;
                        // Both -1 and 0 show as empty.
                        if (externalPrice == -1d || externalPrice == 0d)
                        {
                            return "";
                        }
                        Trading.Orders.IInstrument priceInstrument = trade.Instrument;
                        if (priceInstrument != null)
                        {
                            return priceInstrument.formatPrice(externalPrice, true);
                        }
                        return value.ToString();
                    }

                case COL_PURCHASE_PRICE:
                    if (trade != null && trade.Account != null)
                    {
                        // For a FOR_URS account with an instrument, when AppContext.Instance is
                        // null or the account cache is not the current session, the value is shown
                        // in the term asset at cross price 1, so it is not converted. If that
                        // asset is unknown, the raw value is shown followed by the Exp2 name.
                        // Every other case has the account format the value at the open cross
                        // price.
                        if (trade.Account.AccountType == AccountType.FOR_URS && trade.Instrument != null)
                        {
                            if (Charting.AppContext.Instance == null || trade.Account.DataCache?.AccountCache != global::Charting.UserSession.Current)
                            {
                                if (assetTerm == null)
                                {
                                    return $"{value} {trade.Instrument.Exp2}";
                                }
                                return assetTerm.formatPrice(GetPurchaseValue(1d));
                            }
                        }
                        return trade.Account.formatTruncatePrice(GetPurchaseValue((double)trade.OpenCrossPrice));
                    }
                    return "";

                case COL_NET_P_L:
                    if ((double)value == double.MaxValue)
                    {
                        return Charting.Localization2.Translate("general.N_A");
                    }

                    return FormatColumnValue((double)(GetNetProfit(trade) * trade.OpenCrossPrice));

                case COL_BOUGHT:
                    if (trade != null && trade.Instrument != null)
                    {
                        // With an instrument, the amount is formatted using the base and term
                        // assets looked up in the Trade setter. Without one, the stored Bought
                        // text is used, and then the plain value.
                        return Totals.TradeSums.FormatSideAmount((double)value, trade.Operation == SIDE_BUY, trade.Instrument, baseAsset, assetTerm);
                    }
                    if (trade != null && !string.IsNullOrEmpty(trade.Bought))
                    {
                        return trade.Bought;
                    }
                    return value.ToString();

                case COL_SOLD:
                    if (trade != null && trade.Instrument != null)
                    {
                        return Totals.TradeSums.FormatSideAmount((double)value, !(trade.Operation == SIDE_BUY), trade.Instrument, baseAsset, assetTerm);
                    }
                    if (trade != null && !string.IsNullOrEmpty(trade.Sold))
                    {
                        return trade.Sold;
                    }
                    return value.ToString();

                case COL_REBATES:
                    // Unlike getValue, the label always converts rebates at the open cross price.
                    return FormatColumnValue(trade.Rebates * (double)trade.OpenCrossPrice);

                case COL_STRIKE_PRICE:
                    if ((double)value > 0d)
                    {
                        if (trade != null && trade.Instrument != null)
                        {
                            return trade.Instrument.formatPrice((double)value, true);
                        }
                        return value.ToString();
                    }
                    return "";

                case COL_EXPIRATION_DATE:
                    // MinValue is the unset date and shows as empty; any other date uses the short
                    // date format.
                    if ((DateTime)value != DateTime.MinValue)
                    {
                        return ((DateTime)value).ToShortDateString();
                    }
                    return "";

                case COL_COST_BASE:
                    return FormatColumnValue((double)value);

                case COL_LEVERAGE:
                    // A null leverage, meaning the margin type is not Leverage, shows as N/A.
                    return value?.ToString() ?? Charting.Localization2.Translate("general.N_A");

                default:
                    // Columns with no case here, such as order id, instrument or date, show
                    // value's ToString, and a null value shows as empty.
                    return value?.ToString() ?? "";
            }
        }

        /// <summary>
        /// Formats money in TargetAsset's precision with truncation. When no asset is found it uses
        /// two decimals with group separators in the current culture, so 1234.567 becomes 1,234.57
        /// in an English culture.
        /// </summary>
        private string FormatColumnValue(double valueCrossPr)
        {
            _ = trade.Account;
            Asset targetCurrency = TargetAsset;
            if (targetCurrency != null)
            {
                return targetCurrency.formatTruncatePrice(valueCrossPr);
            }
            else
            {
                return $"{valueCrossPr:N2}";
            }
        }

        public string AssetName => TargetAsset?.Name;

        /// <summary>
        /// Asset that money columns are expressed in. For a FOR_URS account with an instrument,
        /// under the same session condition as the purchase-price label, it is the balance asset
        /// that the commission plan names as target currency for this trade's side. Every other
        /// account uses its default balance asset. The result is null when there is no account or
        /// no default balance.
        /// </summary>
        private Asset TargetAsset
        {
            get
            {
                Account account = trade.Account;
                Asset assetBalanceAssetName = null;
                if (account != null)
                {
                    if (account.AccountType == AccountType.FOR_URS)
                    {
                        if (Charting.AppContext.Instance == null || account.DataCache?.AccountCache != global::Charting.UserSession.Current)
                        {
                            if (trade.Instrument != null)
                            {
                                return trade.Account.GetAssetBalanceByName(CommissionPlan.GetTargetCurrency(account, trade.Instrument, trade.Operation == SIDE_BUY)).Asset;
                            }
                        }
                    }
                    assetBalanceAssetName = account.assetBalanceDefault?.Asset;
                }
                return assetBalanceAssetName;
            }
        }

        public override string FormatTotal(double result, int column)
        {
            // Only these five money columns use TotalAsset, and only when it has been set;
            // everything else goes to the base formatting.
            if (column == COL_COMMISSION || column == COL_REALIZED_PROFIT_LOSS || column == COL_PURCHASE_PRICE || column == COL_NET_P_L || column == COL_REBATES)
            {
                Asset asset = TotalAsset;
                if (asset != null)
                {
                    return asset.formatTruncatePrice(result);
                }
            }
            return base.FormatTotal(result, column);
        }

        /// <summary>
        /// Returns cols[i] after setting its menu position and its default visibility for the
        /// current user. The checks run in order, and a later one overwrites an earlier one for the
        /// same column. ExtID, for example, is first hidden in limited view and then set again from
        /// the users-admin right, so that right decides. Time, both spread columns and columns 26
        /// to 29 are always hidden by default.
        /// </summary>
        public virtual ColumnParams GetColumnParams(int i)
        {
            ColumnParams columnParam = cols[i];
            columnParam.ColumnIndex = GetMenuIndex(columnParam.HeaderKey);
            if (i == COL_EXTERNAL_PRICE)
            {
                User user = global::Charting.UserSession.Current.GetCurrentUser();
                // External price is shown by default only to a user with the broker role; with no
                // current user it is hidden.
                columnParam.IsHideByDefault = user == null || !user.IsRoleBroker();
            }
            if (i == COL_ROUTE)
            {
                // Route is hidden unless the positions-admin function is allowed or the
                // route-column toggle is on.
                columnParam.IsHideByDefault = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null) && !FeatureToggles.IsRouteColumnEnabled();
            }

            if (i == COL_REBATES || i == COL_LOGIN || i == COL_EXT_ID || i == COL_NET_P_L || i == COL_COMMISSION)
            {
                if (Utils.IsLimitedView)
                {
                    columnParam.IsHideByDefault = true;
                }
            }

            if (i == COL_EXT_ID)
            {
                User user = global::Charting.UserSession.Current.DCache.GetUsers().GetCurrentUser();
                bool v = global::Charting.UserSession.Current.IsAllowedForUser("FUNCTION_USERSADMIN", user);
                columnParam.IsHideByDefault = !v;
            }

            if (i == COL_PRODUCT_TYPE)
            {
                columnParam.IsHideByDefault = !Utils.ShowProductType;
            }

            if (i == COL_TIME)
            {
                columnParam.IsHideByDefault = true;
            }

            if (i == COL_SPREAD_ID)
            {
                columnParam.IsHideByDefault = true;
            }

            if (i == COL_SPREAD_NAME)
            {
                columnParam.IsHideByDefault = true;
            }

            if (i > COL_EXTERNAL_ORDER_ID && i < COL_PRODUCT_TYPE)
            {
                columnParam.IsHideByDefault = true;
            }

            if (i == COL_EXECUTION_VENUE)
            {
                // Execution venue is shown when the positions-admin function is allowed or the
                // ForceShow localization flag is set.
                bool isAccountCompanyIndividual = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN") || Localization.Localizer.GetBoolean("panel.NewTrades.ExecutionVenue.ForceShow");
                columnParam.IsHideByDefault = !isAccountCompanyIndividual;
            }

            if (i == COL_PRICE)
            {
                bool isShowAggregatedPrice = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_AGGREGATED_PRICE");
                // The price column's SkipOnMoex is set from the aggregated-price permission.
                columnParam.SkipOnMoex = isShowAggregatedPrice;
            }

            return columnParam;
        }

        public bool NeedSortMenu => true;

        public int GetMenuIndex(string headerKey)
        {
            // The position in sortedMenu is the menu index, so Account is 0 and Instrument is 3.
            // Headers not listed, such as Leverage, get 1000 and come after all listed ones.
            if (sortedMenu.Contains(headerKey))
            {
                return sortedMenu.IndexOf(headerKey);
            }
            return 1000;
        }

        public void Dispose()
        {
            // Goes through the property so that both cached assets are cleared along with the
            // trade.
            Trade = null;
        }

        public override string ToString()
        {
            // Shows the order id, not the trade id, when a trade is set.
            return trade == null ? base.ToString() : trade.OrderId;
        }

        /// <summary>
        /// Builds the three static tables once. cols and columnTypes are indexed by the column
        /// constants, so a new column needs an entry at the same index in both and a case in
        /// getValue. sortedMenu is ordered separately and lists 26 headers.
        /// </summary>
        static TradeRow()
        {
            // Entry n is the sort type of column n, and Amount uses the AMOUNT type.
            columnTypes = new QuickTableComparingType[]
            {
                QuickTableComparingType.INTEGER,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.AMOUNT,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DATE,
                QuickTableComparingType.DATE,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DATE,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT,
                QuickTableComparingType.TEXT
            };

            // Entry n describes column n. The four entries at 26 to 29 are headers with no value
            // case, so they stay empty.
            cols = new ColumnParams[]
            {
                new ColumnParams("panel.NewTrades.TradeID", 75, ColumnAlignment.Left, false, false, false, false, true, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.OrderId", 75, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.Instrument", 75, ColumnAlignment.Left, false, true, true, false, true, 0d, 30, ColumnAlignment2.Instrument, true),
                new ColumnParams("panel.NewTrades.Account", 75, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.Operation", 75, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Side, true),
                new ColumnParams("panel.NewTrades.Amount", 75, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnAlignment2.Amount, true),
                new ColumnParams("panel.NewTrades.Price", 75, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.NewTrades.Commission", 75, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.RealizedProfitLoss", 75, ColumnAlignment.Right, true, false, false, false, false, 0d, 30, ColumnAlignment2.ProfitLoss, true),
                new ColumnParams("panel.NewTrades.Time", 75, ColumnAlignment.Center, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.Date", 70, ColumnAlignment.Center, true, true, true, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.ExtID", 75, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.Login", 75, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.Route", 75, ColumnAlignment.Left, false, false, false, false, false, 0d, int.MaxValue, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.ExternalPrice", 75, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.NewTrades.PurchasePrice", 75, ColumnAlignment.Right, true, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.ExchangeTrading", 75, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.OrderType", 65, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.instrType", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.Net_PL", 75, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnAlignment2.ProfitLoss, true),
                new ColumnParams("panel.NewTrades.Bought", 75, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.NewTrades.Sold", 75, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.NewTrades.Rebates", 75, ColumnAlignment.Right, true, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.StrikePrice", 75, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.NewTrades.ExpirationDate", 70, ColumnAlignment.Center, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.ExternalOrderId", 75, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.TradeIDLabel", 75, ColumnAlignment.Left, false, false, false, false, true, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.Commission.InInstrumentQuotingCurrency", 75, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.RealizedProfitLoss.InInstrumentQuotingCurrency", 75, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.ProfitLoss, true),
                new ColumnParams("panel.NewTrades.Net_PL.InInstrumentQuotingCurrency", 75, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.ProductType", 75, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.ExternalTradeNo", 75, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.CostBase", 75, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.SpreadId", 75, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.Executionvenue", 75, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.SpreadName", 75, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.Description", 75, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.NewTrades.Leverage", 75, ColumnAlignment.Center, false, false, true, false, false, 0d, 30, ColumnAlignment2.None, true)
            };

            // Headers missing here, such as exchange, product type, cost base and leverage, get
            // 1000 from GetMenuIndex and follow these in the menu.
            sortedMenu = new List<string>
            {
                "panel.NewTrades.Account",
                "panel.NewTrades.Login",
                "panel.NewTrades.Route",
                "panel.NewTrades.Instrument",
                "panel.NewTrades.instrType",
                "panel.NewTrades.TradeID",
                "panel.NewTrades.OrderId",
                "panel.NewTrades.ExtID",
                "panel.NewTrades.ExternalTradeNo",
                "panel.NewTrades.Operation",
                "panel.NewTrades.OrderType",
                "panel.NewTrades.Price",
                "panel.NewTrades.Amount",
                "panel.NewTrades.Date",
                "panel.NewTrades.Time",
                "panel.NewTrades.Commission",
                "panel.NewTrades.Rebates",
                "panel.NewTrades.RealizedProfitLoss",
                "panel.NewTrades.Net_PL",
                "panel.NewTrades.PurchasePrice",
                "panel.NewTrades.Bought",
                "panel.NewTrades.Sold",
                "panel.NewTrades.StrikePrice",
                "panel.NewTrades.ExpirationDate",
                "panel.NewTrades.ExternalOrderId",
                "panel.NewTrades.Executionvenue"
            };
        }
    }
}
