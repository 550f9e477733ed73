/*
 * Presents one trading order as a row of a quick table. A static constructor builds parallel
 * per-column tables (sort types, column parameters and menu order) indexed by the same column
 * numbers that getValue and getColumnLabel switch on. getValue returns a raw value per column for
 * sorting and totals, and getColumnLabel starts from that value to build the display text, falling
 * back to instrument price formatting. Setting Order subscribes OnOrderUpdated to the order so
 * each change reaches the registered listeners through fireUpdate, and Dispose removes that
 * subscription. GetColumnParams decides per column, from permissions and settings, whether it is
 * hidden, filterable or price-formatted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using HotKeys;
using Localization;

namespace AccountsPanel
{
    public partial class OrderRow : ItemBase, Contracts.IQuickTableItem, IDisposable, IQuickTableModel
    {
        /// <summary>
        /// Fills the static per-column tables once for all rows; every table here shares the column
        /// numbering used by getValue, getColumnLabel and GetColumnParams.
        /// </summary>
        static OrderRow()
        {
            // Short aliases so the comparingTypes table below stays readable as one entry per
            // column.
            QuickTableComparingType text = QuickTableComparingType.dt_string;
            QuickTableComparingType number = QuickTableComparingType.dt_int_or_double_not_null;
            QuickTableComparingType date = QuickTableComparingType.dt_datetime;

            // One sort type per column index 0 to 50, matching the columns array and the getValue
            // cases. For example, entries 2 and 3 are dates because getValue returns a converted
            // DateTime for both. Entries 5 to 8 are numbers because those cases return doubles.
            // Entry 9 is text because TIF is formatted to a string.
            comparingTypes = new QuickTableComparingType[]
            {
                text, text, date, date, text, number, number, number, number, text,
                number, number, text, text, text, text, text, text, text, text,
                text, number, number, text, text, text, text, text, text, text,
                text, text, number, number, date, number, text, text, text, number,
                text, number, number, number, number, text, text, text, text, number,
                number
            };

            // A column's index is its position in this array: symbol is 0, BindTo is 23 and
            // SLL_Offset is 50, 51 entries in all. Adding a column means adding it here and in
            // comparingTypes at the same index, then adding a case in getValue and, where needed,
            // in getColumnLabel and GetColumnParams. ColumnCount reports the length of this array.
            columns = new ColumnParams[]
            {
                new ColumnParams("panel.orders.symbol", 65, ColumnAlignment.Left, true, true, true, false, true, 0d, 30, ColumnFormat.Symbol, true),
                new ColumnParams("panel.orders.action", 65, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnFormat.Action, true),
                new ColumnParams("panel.orders.date", 65, ColumnAlignment.Center, false, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.time", 65, ColumnAlignment.Center, false, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.type", 65, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.quantity", 65, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnFormat.Quantity, true),
                new ColumnParams("panel.orders.price", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.Default, false),
                new ColumnParams("panel.orders.StopPrice", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.Default, false),
                new ColumnParams("panel.orders.CurrentPrice", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnFormat.Price, false),
                new ColumnParams("panel.orders.TIF", 65, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.QuantityFilled", 65, ColumnAlignment.Right, true, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.QuantityRemaining", 65, ColumnAlignment.Right, true, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Event", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Route", 65, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Token", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Reference", 65, ColumnAlignment.Left, false, false, false, false, true, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Account", 65, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.TraderID", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.RemoteID", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Ct_Ahead", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Market", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.SL", 65, ColumnAlignment.Right, false, false, false, true, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.TP", 65, ColumnAlignment.Right, false, false, false, true, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.BindTo", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Comments", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Instr_Type", 70, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Login", 70, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.symbolDescription", 65, ColumnAlignment.Left, true, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.ExchangeTrading", 65, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.GroupId", 70, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.UserGroup", 70, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Status", 70, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.InitReq", 70, ColumnAlignment.Right, true, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.StrikePrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnFormat.Default, false),
                new ColumnParams("panel.orders.ExpirationDate", 70, ColumnAlignment.Center, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.disclosedQty", 65, ColumnAlignment.Right, true, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.ExternalOrderId", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.ExternalOrderStatus", 65, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.OCOGrouID", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.AvgFilledPrice", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Comment", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.SL_Price", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnFormat.Default, false),
                new ColumnParams("panel.orders.TP_Price", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnFormat.Default, false),
                new ColumnParams("panel.orders.SL_Offset", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnFormat.Default, false),
                new ColumnParams("panel.orders.TP_Offset", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnFormat.Default, false),
                new ColumnParams("panel.orders.ProductType", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.Cancel", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.SpreadId", 65, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.SpreadName", 65, ColumnAlignment.Left, false, false, true, false, false, 0d, 30, ColumnFormat.Default, true),
                new ColumnParams("panel.orders.SLL_Price", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnFormat.Default, false),
                new ColumnParams("panel.orders.SLL_Offset", 65, ColumnAlignment.Right, false, false, false, false, false, 0d, 30, ColumnFormat.Default, false)
            };

            // Ordering for the column menu, read through GetMenuIndex. Only these 35 keys get a
            // real position (Account is 0, symbol is 3, TP_Offset is 34), and every other column
            // key, such as panel.orders.Event, maps to 1000.
            columnKeys = new List<string>
            {
                "panel.orders.Account",
                "panel.orders.Login",
                "panel.orders.Route",
                "panel.orders.symbol",
                "panel.orders.symbolDescription",
                "panel.orders.Instr_Type",
                "panel.orders.Reference",
                "panel.orders.GroupId",
                "panel.orders.action",
                "panel.orders.type",
                "panel.orders.price",
                "panel.orders.CurrentPrice",
                "panel.orders.quantity",
                "panel.orders.disclosedQty",
                "panel.orders.date",
                "panel.orders.time",
                "panel.orders.QuantityRemaining",
                "panel.orders.QuantityFilled",
                "panel.orders.TIF",
                "panel.orders.StopPrice",
                "panel.orders.SL",
                "panel.orders.TP",
                "panel.orders.InitReq",
                "panel.orders.Status",
                "panel.orders.BindTo",
                "panel.orders.StrikePrice",
                "panel.orders.ExpirationDate",
                "panel.orders.ExternalOrderId",
                "panel.orders.ExternalOrderStatus",
                "panel.orders.SL_Price",
                "panel.orders.SLL_Price",
                "panel.orders.TP_Price",
                "panel.orders.SL_Offset",
                "panel.orders.SLL_Offset",
                "panel.orders.TP_Offset"
            };
        }

        /// <summary>
        /// Keeps baseDataCache as dataCache, so GetColumnParams checks the SL/TP and bound-order
        /// rights through that cache rather than through the permissions field.
        /// </summary>
        public OrderRow(DataCache baseDataCache, Calendar.Order order, AppContext2.SessionSettings sessionSettings) : base(sessionSettings)
        {
            // The permissions field comes from the current user's cache; GetColumnParams uses it
            // when dataCache is null and for the column 30 check.
            permissions = AppContext2.AppContext.CurrentUser().MultiCache;

            // The listener list starts empty; it is filled through addItemListener and walked by
            // fireUpdate.
            listeners = new ArrayList(10);
            headerKeys = new string[] { "" };

            // Order must be assigned before UpdateGroupName, which reads the order's account. The
            // setter also subscribes to updates and resolves the asset.
            Order = order;
            dataCache = baseDataCache;
            UpdateGroupName();
        }

        /// <summary>
        /// Leaves dataCache unset, so the permission-dependent columns in GetColumnParams are
        /// decided by the permissions field, which this constructor ends up setting to the passed
        /// multiCache.
        /// </summary>
        public OrderRow(DataCache multiCache, Calendar.Order order, AppContext2.SessionSettings sessionSettings) : base(sessionSettings)
        {
            permissions = AppContext2.AppContext.CurrentUser().MultiCache;

            listeners = new ArrayList(10);
            headerKeys = new string[] { "" };
            this.Order = order;
            // Replaces the current user's cache assigned a few lines above, so the passed cache is
            // the one used for later permission checks.
            permissions = multiCache;
            UpdateGroupName();
        }

        /// <summary>
        /// Resolves the display name for column 30 from the order account's user group. Every link
        /// must be present: the order, its account, the account's user and the account's DataCache.
        /// If any is missing, the name becomes empty.
        /// </summary>
        private void UpdateGroupName()
        {
            if (order != null && order.GetAccount() != null && order.GetAccount().User != null && ((DataCacheBusinessObject)order.GetAccount()).DataCache != null)
            {

                // The group is looked up by the user's GroupId in the groups of the account's own
                // DataCache; if the lookup returns null, groupName keeps its previous value.
                IOrderEntryView.ComboItem2 acolorsConfig = ((DataCacheBusinessObject)order.GetAccount()).DataCache.GetGroups().GetGroupById(order.GetAccount().User.GroupId);
                if (acolorsConfig != null)
                    groupName = acolorsConfig.GetName();
            }

            else
                groupName = "";

        }

        /// <summary>
        /// Gives the base item the account of the wrapped order, or null once the order is cleared
        /// (for example after Dispose).
        /// </summary>
        public override Account GetCurrentAccount()
        {
            if (order != null)
                return order.GetAccount();

            return null;
        }

        /// <summary>
        /// Returns the order's trading instrument rather than GetInstrument, or null without an
        /// order.
        /// </summary>
        public override Calendar.Instrument2 GetCurrentInstrument()
        {
            if (order != null)
                return order.TradingInstrument;

            return null;
        }


        /// <summary>
        /// Swapping the order moves the update subscription and recomputes the asset used to format
        /// column 32.
        /// </summary>
        public Calendar.Order Order
        {
            get { return order; }

            set
            {
                // Unsubscribing first ensures that a replaced order no longer triggers fireUpdate
                // on this row.
                if (order != null)
                    order.RemoveUpdateHandler(OnOrderUpdated);

                order = value;

                if (order != null)
                    order.AddUpdateHandler(OnOrderUpdated);

                // An asset is looked up only when the order has both an account and an instrument;
                // in every other case it is cleared, and column 32 then formats with the account
                // instead.
                if (order != null && order.GetAccount() != null && order.GetInstrument() != null)
                {
                    // The instrument is cast to CachedInstrument to reach its DataCache. The final
                    // argument is true only when the order side code equals 10000.
                    AssetBalance assetBalance =
                        ((Calendar.CachedInstrument)order.GetInstrument()).DataCache.GetAssetBalance(order.GetAccount(), order.GetInstrument(), order.GetSide() == 10000);
                    asset = (assetBalance != null && assetBalance.Asset != null) ? assetBalance.Asset : null;
                }

                else
                    asset = null;
            }
        }

        /// <summary>
        /// Relays an update from the order to this row's listeners.
        /// </summary>
        private void OnOrderUpdated(object sender, EventArgs e)
        {
            fireUpdate();
        }

        /// <summary>
        /// This method returns the QuoteTable type for the given column (used for sorting).
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Indexes past the table default to numeric sorting. For example, index 60 on a
            // 51-entry table gives dt_int_or_double_not_null.
            return (columnIndex < comparingTypes.Length ? comparingTypes[columnIndex] : QuickTableComparingType.dt_int_or_double_not_null);
        }

        /// <summary>
        /// This method is invoked when a request for a columns value for this item is made.
        /// </summary>
        public virtual object getValue(int column)
        {
            // Columns beyond the fixed 51 can be served from overrideValues; an index with no
            // override falls through the switch and returns an empty string.
            if (column >= columns.Length)
            {
                if (overrideValues.ContainsKey(column) == true)
                {

                    return overrideValues[column];
                }

            }

            // Each case returns the raw value for one column; numeric columns return 0.0 or NaN
            // when there is no order so that sorting and totals still get a number.
            switch (column)
            {
                case 0:
                    {
                        if (order == null)
                            return "";

                        return order.GetInstrument().DisplayName;
                    }
                case 1:
                    {
                        if (order == null)
                            return "";

                        return order.FormatAction(false, false, displaySettings);
                    }
                case 2:
                    {
                        // Date and time columns return the same converted creation time;
                        // getColumnLabel shows the date part for column 2 and the time part for
                        // column 3.
                        return order != null ? displaySettings.ConvertTime(order.GetCreationTime(), order.DataCache) : Utils.GetDefaultDate();
                    }
                case 3:
                    {
                        return order != null ? displaySettings.ConvertTime(order.GetCreationTime(), order.DataCache) : Utils.GetDefaultDate();
                    }
                case 4:
                    {
                        if (order == null)
                            return "";
                        else
                        {
                            // An order of type 10031 that is bound to another order (BindTo is
                            // neither "-1" nor empty) shows a translated prefix followed by the
                            // bound id; all other orders show the plain type name.
                            if (order.GetOrderType() == 10031 && order.BindTo != "-1" && order.BindTo != "")
                                return Localizer.Translate("general.trading.marketCloseFor", displaySettings.CurrentDataCache) + " " + order.BindTo;
                            else
                                return Calendar.OrderFormatter.GetOrderTypeName(order.GetOrderType(), null);

                        }
                    }
                case 5:
                    {
                        double quantity = 0;
                        if (order != null)
                        {

                            // The quantity is signed by side. For example, Amount 2, LotSize 100,
                            // not in lots mode: side code 10000 gives 200, and any other side
                            // gives -200.
                            int quantityordert = order.GetSide() == 10000 ? 1 : -1;
                            quantity = (displaySettings.IsLotsMode() ? order.Amount : order.Amount * order.GetInstrument().LotSize) * quantityordert;
                        }

                        return quantity;
                    }
                case 6:
                    {
                        // Price and stop price both come from GetDisplayPrice, which picks the
                        // value for the requested price type based on the order type.
                        return order != null ? Utils.GetDisplayPrice(order.Price, order.GetStopPrice(), Utils.PriceTypes.Price, order.GetOrderType(), false) : 0.0;
                    }
                case 7:
                    {
                        return order != null ? Utils.GetDisplayPrice(order.Price, order.GetStopPrice(), Utils.PriceTypes.StopPrice, order.GetOrderType(), false) : 0.0;
                    }
                case 8:
                    {
                        // CurrentPrice is passed through unchanged; getColumnLabel treats -1 as a
                        // price that is not available.
                        return order != null ? order.CurrentPrice : 0.0;
                    }
                case 9:
                    {
                        if (order == null)
                            return string.Empty;

                        return TimeInForceFormatter.Format(order.GetTimeInForce(), order.GetExpirationDate(), order.DataCache);
                    }
                case 10:
                    {
                        // Filled and remaining amounts follow the same rule: multiplied by the
                        // instrument lot size unless lots mode is on.
                        if (order != null)
                        {
                            if (!displaySettings.IsLotsMode())
                                return order.GetFilledAmount() * order.GetInstrument().LotSize;
                            else
                                return order.GetFilledAmount();
                        }

                        return 0.0;
                    }
                case 11:
                    {
                        if (order != null)
                        {
                            if (!displaySettings.IsLotsMode())
                                return order.GetRemainingAmount() * order.GetInstrument().LotSize;
                            else
                                return order.GetRemainingAmount();
                        }

                        return 0.0;
                    }
                case 12:
                    {
                        // Columns 12, 14, 19, 40, 46, 47 and 48 have no value of their own and
                        // always return an empty string.
                        return "";
                    }
                case 13:
                    {
                        if (order == null)
                            return "";
                        return order.GetRoute();
                    }
                case 14:
                    {
                        return "";
                    }
                case 15:
                    {
                        if (order == null)
                            return "";
                        return order.GetOrderId();
                    }
                case 16:
                    {
                        // Returns the Account object itself, not text; its label comes from the
                        // generic formatting at the end of getColumnLabel.
                        if (order == null)
                            return null;
                        return order.GetAccount();
                    }
                case 17:
                    {
                        if (order == null) return "";
                        return order.GetTraderId();
                    }
                case 18:
                    {
                        if (order == null) return "";
                        return order.GetRemoteId();
                    }
                case 19:
                    {
                        return "";
                    }
                case 20:
                    {
                        // The route name is shown only when the instrument already has a last
                        // quote.
                        if (order != null && order.GetInstrument() != null && order.GetInstrument().LastQuote != null)
                            return order.GetInstrument().RouteName;
                        return "";
                    }
                case 21:
                    {
                        // SL and TP show the price of the attached stop-loss or take-profit order,
                        // with 0.0 when none is attached.
                        if (order != null && order.GetStopLossOrder() != null)
                            return order.GetStopLossOrder().Price;
                        return 0.0;
                    }
                case 22:
                    {
                        if (order != null && order.GetTakeProfitOrder() != null)
                            return order.GetTakeProfitOrder().Price;
                        return 0.0;
                    }
                case 23:
                    {
                        if (order != null)
                        {
                            // "-1" marks the absence of a link: the bound order id is preferred,
                            // then the parent order id, otherwise an empty string.
                            if (order.BindTo != "-1")
                                return order.BindTo;
                            else if (order.GetParentOrderId() != "-1")
                                return order.GetParentOrderId();
                            else
                                return "";
                        }

                        return "";
                    }
                case 24:
                    {
                        if (order == null)
                            return "";
                        return order.GetComment();
                    }
                case 25:
                    {
                        if (order != null && order.GetInstrument() != null && order.DataCache != null)
                        {
                            return Utils.GetInstrumentTypeName(order.GetInstrument(), displaySettings);
                        }

                        return "";
                    }
                case 26:
                    {
                        if (order != null)
                        {
                            Account ac = order.GetAccount();
                            if (ac != null)
                                return ac.UserLogin;
                            else
                                return "";
                        }

                        return "";
                    }
                case 27:
                    {
                        if (order == null || order.GetInstrument() == null)
                            return "";

                        return order.GetInstrument().getCompanyName();
                    }
                case 28:
                    {
                        // Null-conditional chain: a missing order or instrument, or a null
                        // exchange, gives an empty string.
                        return order?.GetInstrument()?.TradingExchange ?? string.Empty;
                    }
                case 29:
                    {
                        if (order != null)
                        {
                            if (order.HasGroupId())
                                return order.GetGroupId().ToString();
                            return "";
                        }
                        return "";
                    }
                case 30:
                    {
                        // groupName is set by UpdateGroupName only at construction and is not
                        // refreshed when Order changes later.
                        if (groupName != null)
                            return groupName;
                        return "";
                    }
                case 31:
                    {
                        if (order == null)
                            return "";
                        return Calendar.OrderStatusNames.GetName(order.GetStatus());

                    }
                case 32:
                    {
                        // Passes PositionItem.IsEnabledForUser to the requirement calculation;
                        // getColumnLabel recomputes the value with true instead.
                        return order != null ? order.GetInitialRequirement(PositionItem.IsEnabledForUser) : 0.0;
                    }
                case 33:
                    {
                        if (order != null && order.GetStrikePrice() > 0)
                            return order.GetStrikePrice();
                        return 0.0;
                    }
                case 34:
                    {
                        DateTime maturityDate = DateTime.MinValue;
                        // FX and futures use MaturityDate, and other instrument types use
                        // ExpDateReal.
                        if (order != null && order.GetInstrument() != null)
                            maturityDate = (order.GetInstrument().InstrType == InstrumentTypeEnum.FX || order.GetInstrument().InstrType == InstrumentTypeEnum.FUT) ? order.GetInstrument().MaturityDate : order.GetInstrument().ExpDateReal;

                        // Only years after 2000 count as real dates; anything else returns
                        // DateTime.MinValue, which getColumnLabel shows as blank.
                        if (maturityDate.Year > 2000)
                            return displaySettings.ConvertTime(maturityDate, order.DataCache);
                        return DateTime.MinValue;

                    }
                case 35:
                    {
                        if (order != null)
                        {
                            if (!displaySettings.IsLotsMode())
                                return order.GetDisclosedAmount() * order.GetInstrument().LotSize;
                            else
                                return order.GetDisclosedAmount();
                        }

                        return 0.0;
                    }
                case 36:
                    {
                        if (order == null)
                            return "";
                        return order.GetExternalOrderId();
                    }
                case 37:
                    {
                        if (order == null || !order.GetExternalOrderStatus().HasValue)
                            return "";
                        // The status value's ToString is appended to a fixed prefix to form the
                        // translation key; an order without a status gives an empty string.
                        return Localizer.Translate("panel.orders.ExternalOrderStatus_" + order.GetExternalOrderStatus().ToString());
                    }

                case 38:
                    {
                        if (order == null)
                            return "";
                        return order.GetOcoGroupId();
                    }

                case 39:
                    {
                        return order != null ? order.GetAverageFilledPrice() : 0.0;
                    }
                case 40:
                    {
                        return "";
                    }
                case 41:
                    {
                        // NaN marks a missing value in the separate SL/TP price and offset
                        // columns, and getColumnLabel turns it into an empty string.
                        return order != null ? order.GetStopLossPrice() : Double.NaN;
                    }
                case 42:
                    {
                        return order != null ? order.GetTakeProfitPrice() : Double.NaN;
                    }
                case 43:
                    {
                        return order != null ? order.GetStopLossOffset() : Double.NaN;
                    }
                case 44:
                    {
                        return order != null ? order.GetTakeProfitOffset() : Double.NaN;
                    }
                case 45:
                    {
                        if (order?.GetInstrument() != null)
                            return Calendar.NumberFormat.GetProductTypeName(order.GetInstrument(), order.ProductType);
                        return "";
                    }
                case 46:
                    {
                        return "";
                    }

                // Cases 49 and 50 appear before 47 and 48; the order of cases in a switch has no
                // effect.
                case 49:
                    {
                        return order != null ? order.GetStopLossLimitPrice() : Double.NaN;
                    }
                case 50:
                    {
                        return order != null ? order.GetStopLossLimitOffset() : Double.NaN;
                    }
                case 47:
                    {
                        return "";
                    }
                case 48:
                    {
                        return "";
                    }
            }

            // Reached only for column numbers that no case handles, such as those above 50 with no
            // override.
            return "";
        }

        /// <summary>
        /// The row identity is the order id, so two rows for the same order share an ItemId.
        /// </summary>
        public static string GetItemId(Calendar.Order order)
        {
            return order.GetOrderId();
        }

        /// <summary>
        /// Empty once the order is cleared, for example after Dispose.
        /// </summary>
        public virtual string ItemId
        {
            get
            {
                if (order == null)
                    return "";
                return GetItemId(order);
            }
        }

        public virtual int ColumnCount()
        {
            return columns.Length;
        }


        /// <summary>
        /// Duplicate registrations are ignored, so each listener gets at most one updateItem call
        /// per fireUpdate.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
                listeners.Add(listener);
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
                listeners.Remove(listener);
        }

        /// <summary>
        /// Builds the display text for a column. It usually starts from getValue's raw value,
        /// handed back through o. Cases that return settle the text themselves; cases that break,
        /// and columns without a case, go through the generic formatting at the end.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            if (column >= columns.Length)
            {
                if (overrideLabels.ContainsKey(column) == true)
                {
                    // For an override column, o receives the override value and the label text
                    // comes from overrideLabels for the same index.
                    o = overrideValues[column];
                    return overrideLabels[column];
                }
            }

            // o is set before the switch so that even columns without a case give callers their
            // raw value.
            o = getValue(column);
            switch (column)
            {
                case (1):
                    {
                        return o.ToString();
                    }
                case (2):
                    {
                        DateTime date = (DateTime)o;
                        // Dates with a year below 1000 are shown blank; column 3 formats the time
                        // without this check.
                        if (date.Year < 1000)
                            return "";
                        return ((DateTime)o).ToShortDateString();
                    }
                case (3):
                    {
                        return ((DateTime)o).ToLongTimeString();
                    }
                case (4):
                    {
                        // When the order formatter returns nothing, the break falls through to the
                        // generic path, which shows the string from getValue.
                        string ot = Calendar.OrderFormatter.FormatOrderType(order);
                        if (!string.IsNullOrEmpty(ot))
                            return ot;
                        break;
                    }
                case (5):
                    {
                        double quantity = 0;
                        if (order != null)
                        {
                            // Unlike getValue, the label uses the unsigned quantity and formats it
                            // through the order's DataCache with the product type.
                            quantity = displaySettings.IsLotsMode() ? order.Amount : order.Amount * order.GetInstrument().LotSize;
                            return order.DataCache.FormatQuantity(order.TradingInstrument, quantity, displaySettings.IsLotsMode(), order.ProductType);
                        }


                        return quantity.ToString();
                    }
                case (10):
                    {
                        // A double is formatted as a quantity and an int with the integer format;
                        // any other value falls to the generic path.
                        if (o is double && order != null)
                            return order.DataCache.FormatQuantity(order.TradingInstrument, (double)o, displaySettings.IsLotsMode(), order.ProductType);

                        if (o is int)
                            return Utils.IntegerFormat.Format((int)o);

                        break;
                    }
                case (11):
                    {
                        if (o is double && order != null)
                            return order.DataCache.FormatQuantity(order.TradingInstrument, (double)o, displaySettings.IsLotsMode(), order.ProductType);

                        if (o is int)
                            return Utils.IntegerFormat.Format((int)o);

                        break;
                    }
                case (6):
                    {
                        // Recomputes the display price instead of using o, using -1 without an
                        // order; only positive prices are shown, so zero displays as blank.
                        double Pr = order != null ? Utils.GetDisplayPrice(order.Price, order.GetStopPrice(), Utils.PriceTypes.Price, order.GetOrderType(), false) : -1;
                        if (Pr > 0)
                            return order.GetInstrument().formatPrice(Pr, true);
                        return "";
                    }
                case (7):
                    {
                        double Pr = order != null ? Utils.GetDisplayPrice(order.Price, order.GetStopPrice(), Utils.PriceTypes.StopPrice, order.GetOrderType(), false) : -1;
                        if (Pr > 0)
                            return order.GetInstrument().formatPrice(Pr, true);
                        return "";

                    }
                case (8):
                    {
                        // A price of -1, a non-double value or a missing order all show the
                        // translated price-not-available text.
                        if (order != null && o is double && (double)o != -1)
                            return order.GetInstrument().formatPrice((double)o, true);
                        return Localizer.Translate("general.trading.priceNotAvailable");
                    }
                case (21):
                    {
                        // A stop-loss order of type 10034 gets a " (Tr. Stop)" suffix after its
                        // formatted price; non-positive prices are blank.
                        if (order != null && order.GetStopLossOrder() != null && order.GetStopLossOrder().Price > 0)
                            return order.GetInstrument().formatPrice(order.GetStopLossOrder().Price, true) + (order.GetStopLossOrder().GetOrderType() == 10034 ? " (Tr. Stop)" : "");
                        return "";
                    }
                case (22):
                    {
                        if (order != null && order != null && order.GetTakeProfitOrder() != null && order.GetTakeProfitOrder().Price > 0)
                            return order.GetInstrument().formatPrice(order.GetTakeProfitOrder().Price, true);
                        return "";
                    }
                case (23):
                    {
                        Calendar.Order s = null;
                        if (order != null && order.DataCache != null)
                        {
                            // BindTo is tried first as an order id and then as a remote id in the
                            // same cache. A match shows the found order's id; otherwise the raw
                            // value from getValue is shown.
                            s = order.DataCache.GetOrders().FindById(order.BindTo);
                            if (s == null)
                                s = order.DataCache.GetOrders().FindByRemoteId(order.BindTo);
                        }

                        if (s == null)
                            return (string)o;
                        else
                            return s.GetOrderId();
                    }
                case (32):
                    {
                        if (order != null && order.GetInstrument() != null && order.GetAccount() != null)
                        {
                            // Uses the asset resolved in the Order setter when there is one, and
                            // falls back to the account's formatting otherwise.
                            if (asset == null)
                                return order.GetAccount().formatTruncatePrice(order.GetInitialRequirement(true));
                            return asset.formatTruncatePrice(order.GetInitialRequirement(true));
                        }
                        return "";
                    }
                case (33):
                    {
                        // Only positive strike prices are shown; without an instrument the number
                        // is shown with plain ToString.
                        if ((double)o > 0)
                        {
                            if (order != null && order.GetInstrument() != null)
                                return order.GetInstrument().formatPrice((double)o, true);
                            return o.ToString();
                        }
                        return "";
                    }
                case (34):
                    {
                        // DateTime.MinValue, returned both without an order and for years up to
                        // 2000, is shown as blank.
                        if ((DateTime)o == DateTime.MinValue)
                            return "";
                        else
                            return ((DateTime)o).ToShortDateString();
                    }
                case (35):
                    {
                        if (order != null)
                        {
                            // The disclosed amount is shown only when the order type is 10031 or
                            // 10030 and the time-in-force code is 10011, and the instrument is not
                            // a currency pair, common stock or CFD. Every other order shows blank.
                            bool ocondition1 = order.GetOrderType() == 10031 || order.GetOrderType() == 10030;
                            if (!(ocondition1 && order.GetTimeInForce() == 10011 && !(order.GetInstrument().InstrType == InstrumentTypeEnum.CurrencyPair
                                                                                                                            || order.GetInstrument().InstrType == InstrumentTypeEnum.CommonStock
                                                                                                                            || order.GetInstrument().CFD)))
                                return "";
                        }

                        if (o is double && order != null)
                            return order.DataCache.FormatQuantity(order.TradingInstrument, (double)o, displaySettings.IsLotsMode(), order.ProductType);

                        // A long value gets the integer format; values of other types break to the
                        // generic path.
                        if (o is long)
                            return Utils.IntegerFormat.Format((long)o); ;


                        break;
                    }
                case (39):
                    {
                        double ai = order != null ? order.GetAverageFilledPrice() : -1.0;
                        if (ai > 0)
                            return order.GetInstrument().formatPrice(ai, true);
                        else
                            return "";
                    }
                case (41):
                case (42):
                case (49):
                    {
                        // SL, TP and stop-limit prices share one formatting rule: NaN is blank,
                        // otherwise the instrument price format is used.
                        double price = (double)o;
                        if (Double.IsNaN(price))
                            return String.Empty;

                        if (order != null && order.GetInstrument() != null)
                            return order.GetInstrument().formatPrice(price, true);
                        return price.ToString();
                    }
                case (43):
                case (44):
                case (50):
                    {
                        // Offsets go through the instrument's offset formatter instead of the
                        // price formatter.
                        double price = (double)o;
                        if (Double.IsNaN(price))
                            return String.Empty;

                        if (order != null && order.GetInstrument() != null)
                            return order.GetInstrument().formatOffset(price, true, false);
                        return price.ToString();
                    }
                case 47:
                    {
                        return "";
                    }
                case 48:
                    {
                        return "";
                    }
            }
            // Generic fallback: with an instrument, strings pass through and numbers use the price
            // format. Without an instrument, a null becomes empty and anything else uses ToString.
            if (order != null && order.GetInstrument() != null)
            {
                if (o is string)
                    return o.ToString();

                if (o is int)
                    return order.GetInstrument().formatPrice((int)o);

                if (o is double)
                    return order.GetInstrument().formatPrice((double)o, true);

                if (o is DateTime)
                    return ((DateTime)o).ToString();
            }

            if (o == null)
                return "";
            return o.ToString();
        }


        /// <summary>
        /// Calls updateItem on every registered listener in order of registration. An exception
        /// from a listener is swallowed, and listeners after it are not called for that update.
        /// </summary>
        public virtual void fireUpdate()
        {
            try
            {
                IEnumerator iter = listeners.GetEnumerator();
                while (iter.MoveNext())
                    ((IItemListener)iter.Current).updateItem(this);
            }
            catch
            {
            }
        }


        /// <summary>
        /// headerKeys holds a single empty entry, so only column 0 has a header value here.
        /// </summary>
        protected virtual string GetHeaderValue(int column)
        {
            return headerKeys[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Localizer.Translate(GetHeaderValue(column));
        }

        /// <summary>
        /// Flag stored for the table; nothing in this row reads it.
        /// </summary>
        public bool IsHighlighted
        {
            set { isHighlighted = value; }
            get { return isHighlighted; }
        }


        /// <summary>
        /// Returns the stored parameters for column i after adjusting them. Later checks run after
        /// earlier ones, so they take precedence: column 32 is made filterable and then hidden.
        /// </summary>
        public virtual ColumnParams GetColumnParams(int i)
        {
            ColumnParams columnParams = columns[i];
            // The menu position is set from columnKeys on each call, 1000 for keys not in that
            // list.
            columnParams.MenuIndex = GetMenuIndex(columnParams.HeaderKey);

            // The combined SL and TP columns need the FUNCTION_SLTP right, checked through
            // dataCache when it is set and through permissions otherwise.
            if (i == 21 || i == 22)
            {
                if (dataCache != null)
                {
                    bool al = dataCache.GetPermissions().IsAllowed("FUNCTION_SLTP");

                    if (!al)
                        columnParams.Hidden = true;
                    else
                        columnParams.Hidden = false;
                }
                else
                {
                    if (!permissions.IsFunctionAllowed("FUNCTION_SLTP"))
                        columnParams.Hidden = true;
                    else
                        columnParams.Hidden = false;
                }
                // When separate SL/TP columns are in use, these combined columns are hidden even
                // with the right, while columns 41 to 44, 49 and 50 are shown, so at most one of
                // the two sets is visible.
                columnParams.Hidden |= Utils.UseSeparateSlTpColumns();
            }

            // The BindTo column follows the FUNCTION_BINDEDORDERS right, through the same choice
            // between dataCache and permissions.
            if (i == 23)
            {
                if (dataCache != null)
                {
                    bool al = dataCache.GetPermissions().IsAllowed("FUNCTION_BINDEDORDERS");
                    if (!al)
                        columnParams.Hidden = true;
                    else
                        columnParams.Hidden = false;
                }
                else
                {
                    if (!permissions.IsFunctionAllowed("FUNCTION_BINDEDORDERS"))
                        columnParams.Hidden = true;
                    else
                        columnParams.Hidden = false;
                }
            }

            // Columns 12, 14 and 17 to 20 are always hidden.
            if ((i == 12) || (i == 14) || (i >= 17 && i <= 20))
            {
                columnParams.Hidden = true;
            }

            if (i == 13)
            {
                // The route column is visible to position administrators or when branding shows
                // routes.
                columnParams.Hidden = !(AppContext2.AppContext.CurrentUser().MultiCache.IsFunctionAllowed("FUNCTION_POSITIONSADMIN") || AppContext2.BrandingSettings.IsRouteVisible());
            }

            if (i == 24)
            {
                columnParams.Hidden = true;
            }

            if (i == 6 || i == 7 || i == 8)
            {
                columnParams.UsePriceFormat = true;
            }

            // Without display settings, the current user's cache supplies the active user for the
            // users-admin check.
            User user;
            if (displaySettings == null)
                user = AppContext2.AppContext.CurrentUser().MultiCache.DCache.ActiveUser;

            else
                user = displaySettings.ActiveUser;
            // Evaluated for every column, though only column 30 uses the result.
            var isAllowedFunction = AppContext2.AppContext.CurrentUser().MultiCache.IsFunctionAllowedForUser("FUNCTION_USERSADMIN", user);
            // The group name column shows only when the active user has FUNCTION_USERSADMIN; it is
            // left unchanged when permissions is null.
            if (i == 30 && permissions != null)
            {
                columnParams.Hidden = !isAllowedFunction;
            }

            // Marks these columns as filterable; filtering is never turned off here.
            if (i == 31 || i == 32 || i == 5 || i == 11 || i == 23 || i == 1 || i == 21 || i == 22 || i == 4 || i == 35)
            {
                columnParams.AllowFilter = true;
            }

            if (i == 29)
            {
                // The group id column shows for position administrators or for managers of the
                // session user.
                columnParams.Hidden = !AppContext2.AppContext.CurrentUser().MultiCache.HasFunction("FUNCTION_POSITIONSADMIN") && !AppContext2.OrderService.IsManager(AppContext2.AppContext.CurrentUser().GetSessionManager().Session.User);
            }

            if (i == 32)
            {
                columnParams.Hidden = true;
            }

            if (i == 38)
            {
                columnParams.Hidden = !AppContext2.AppContext.CurrentUser().MultiCache.DCache.GetPermissions().isAllowedForMyUser("FUNCTION_ADVANCED_OCO_MODE");
            }

            // The separate SL/TP price and offset columns appear only when separate SL/TP columns
            // are in use.
            if (i == 41 || i == 42 || i == 43 || i == 44 || i == 49 || i == 50)
                columnParams.Hidden = !Utils.UseSeparateSlTpColumns();
            
            if (i == 45)
                columnParams.Hidden = !Utils.ShowProductType;

            // The cancel column is hidden only when the global setting asks for it; otherwise its
            // stored Hidden value stays as it is.
            if (i == 46 && Utils.HideCancelColumn)
                columnParams.Hidden = true;
            
            if (i == 47)
                columnParams.Hidden = true;

            if (i == 48)
                columnParams.Hidden = true;

            return columnParams;
        }

        public bool NeedSortMenu
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the key's position in columnKeys or 1000 for unlisted keys, so unlisted columns
        /// sort after all listed ones.
        /// </summary>
        public int GetMenuIndex(string headerKey)
        {
            if (columnKeys.Contains(headerKey))
                return columnKeys.IndexOf(headerKey);
            return 1000;
        }

        public override string FormatTotal(double result, int column)
        {
            string res = base.FormatTotal(result, column);
            // Totals for column 32 get the current user's commission unit appended after the base
            // formatting.
            if (column == 32)
                return res + " " + AppContext2.AppContext.CurrentUser().MultiCache.CommissionUnit;
            return res;
        }

        /// <summary>
        /// Shows the order id, or the base text once the order is cleared.
        /// </summary>
        public override string ToString()
        {
            if (order != null)
                return order.GetOrderId();
            return base.ToString();
        }

        /// <summary>
        /// Removes the update subscription and clears the order. After that, getValue returns the
        /// no-order defaults, and fireUpdate is no longer triggered by the order.
        /// </summary>
        public void Dispose()
        {
            if (order != null)
                order.RemoveUpdateHandler(OnOrderUpdated);

            order = null;
        }
    }
}
