/*
 * Presents one protective order as a row of a sortable order table. getValue yields a raw cell
 * value for each column number, getColumnLabel turns that value into display text, and GetDataType
 * and GetColumnParams describe how each column sorts and whether it is shown. Column numbers tie
 * together the three static tables built in the static constructor (columnDataTypes, columnParams,
 * menuOrder) and the case numbers in getValue and getColumnLabel, so all of them must keep the
 * same order. Assigning CurrentOrder moves the change subscription to the new order and resolves
 * its balance asset, and each later order change reaches registered listeners through fireUpdate.
 * Dispose detaches the row from its order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AccountSelection;
using Instruments2;
using Resources;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using __n4d80dd8dc7a3ceea6b23e7e1;
using ApplicationHost = Charting.UserSession;

using PriceCalculator = Charting.PriceUtils;
namespace Accounts
{
    public partial class OrderTableModel : TableItemBase, ITableItem2.ITableItem, MarketDepth.IQuickTableRow, IDisposable, App.Grid.IMenuSortable
    {
        /// <summary>
        /// False when no order is bound; the `== true` turns the null from the conditional call
        /// into false instead of a nullable result.
        /// </summary>
        public bool IsOvernightTradingHours => CurrentOrder?.IsOvernightSession() == true;

        /// <summary>
        /// Builds a row tied to an explicit data cache, which GetColumnParams checks before
        /// accountData when it decides whether the bind-to column is visible. CurrentOrder must be
        /// assigned before LoadUserGroupName runs, because that method reads the order's account,
        /// user and data cache.
        /// </summary>
        public OrderTableModel(TradeHistory.DataCache2 baseDataCache, OrderTypes.ProtectiveOrder order, SessionSettings sessionSettings) : base(sessionSettings)
        {
            accountData = global::Charting.UserSession.Current;
            itemListeners = new ArrayList(10);
            // Holds a single empty key, so GetHeaderValue and GetHeaderColumnLabel only accept
            // column 0; any other index throws from the array access.
            headerKeys = new string[1] { "" };
            CurrentOrder = order;
            dataCache = baseDataCache;
            LoadUserGroupName();
        }

        /// <summary>
        /// Builds a row against a given session rather than a data cache. accountData is first set
        /// to the current session and then replaced by multiCache. dataCache is not assigned here,
        /// so whenever it stays null, GetColumnParams takes the accountData branch for the bind-to
        /// column.
        /// </summary>
        public OrderTableModel(ApplicationHost multiCache, OrderTypes.ProtectiveOrder order, SessionSettings sessionSettings) : base(sessionSettings)
        {
            accountData = global::Charting.UserSession.Current;
            itemListeners = new ArrayList(10);
            headerKeys = new string[1] {
                ""
            };
            CurrentOrder = order;
            accountData = multiCache;
            LoadUserGroupName();
        }

        /// <summary>
        /// Resolves the display name of the order owner's user group, which getValue returns for
        /// column 30. The lookup needs the order, its account, the account's user and the account's
        /// data cache; if any of them is missing, the name is set to an empty string.
        /// </summary>
        private void LoadUserGroupName()
        {
            if (currentOrder != null && currentOrder.GetAccount() != null && currentOrder.GetAccount().User != null && currentOrder.GetAccount().DataCache != null)
            {
                App.Alerts.GroupMessage groupItem = currentOrder.GetAccount().DataCache.OrderCache.FindGroup(currentOrder.GetAccount().User.GroupId);
                // When the group id has no match in the order cache, userGroupName keeps its
                // previous value and is not reset.
                if (groupItem != null)
                {
                    userGroupName = groupItem.GroupName;
                }
            }
            else
            {
                userGroupName = "";
            }
        }

        /// <summary>
        /// Takes the account from the bound order and returns null when no order is bound.
        /// </summary>
        public override Account GetCurrentAccount()
        {
            if (currentOrder != null)
            {
                return currentOrder.GetAccount();
            }

            return null;
        }

        /// <summary>
        /// Returns BaseInstrument, the same instrument getColumnLabel passes to
        /// LotLimits.FormatVolume; most cells read GetInstrument() instead.
        /// </summary>
        public override Trading.Orders.IInstrument GetCurrentInstrument()
        {
            if (currentOrder != null)
            {
                return currentOrder.BaseInstrument;
            }

            return null;
        }

        /// <summary>
        /// The setter keeps the change subscription and balanceAsset in step with the bound order,
        /// so the order should always be replaced through this property rather than through the
        /// field.
        /// </summary>
        public OrderTypes.ProtectiveOrder CurrentOrder {
            get {
                return currentOrder;
            }
            set
            {
                // Unsubscribing the outgoing order stops it from raising fireUpdate on this row.
                // Reassigning the same order removes the handler and adds it back, so it ends with
                // a single subscription.
                if (currentOrder != null)
                {
                    currentOrder.RemoveChangedHandler(OnOrderChanged);
                }

                currentOrder = value;
                if (currentOrder != null)
                {
                    currentOrder.AddChangedHandler(OnOrderChanged);
                }

                // balanceAsset is resolved once for each assignment. The last argument to
                // GetAssetBalance is true when the side code is 10000. It ends up null when the
                // order, its account or its instrument is missing, when the instrument has no
                // DataCache, or when no balance or asset is found; getColumnLabel column 32 then
                // formats with the account instead.
                if (currentOrder != null && currentOrder.GetAccount()!=null && currentOrder.GetInstrument() != null)
                {
                    AssetBalance assetBalance = currentOrder.GetInstrument().DataCache?.GetAssetBalance(currentOrder.GetAccount(), currentOrder.GetInstrument(), currentOrder.GetSide() == 10000);
                    balanceAsset = assetBalance != null && assetBalance.Asset != null ? assetBalance.Asset : null;
                }
                else
                {
                    balanceAsset = null;
                }
            }
        }

        /// <summary>
        /// Any change event from the bound order triggers a full row refresh for all listeners; the
        /// sender and event data are not inspected.
        /// </summary>
        private void OnOrderChanged(object sender, EventArgs e)
        {
            fireUpdate();
        }

        /// <summary>
        /// columnDataTypes covers columns 0 to 50 while columnParams defines 54 columns, so columns
        /// 51 to 53 and any extra column beyond the table sort as Object.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < columnDataTypes.Length)
            {
                return columnDataTypes[columnIndex];
            }

            return QuickTableComparingType.Object;
        }

        /// <summary>
        /// Returns the raw value behind one cell. Its type varies by column: string, double,
        /// DateTime, or null for some columns. When no order is bound, most columns give an empty
        /// string, 0.0, NaN or DateTime.MinValue, and getColumnLabel relies on those values to show
        /// blanks.
        /// </summary>
        public virtual object getValue(int column)
        {
            // Extra columns beyond the static table are served from ExtraValues only when that
            // dictionary has the key. Otherwise they reach the switch and fall to the default
            // empty string.
            if (column >= columnParams.Length && ExtraValues.ContainsKey(column))
            {
                return ExtraValues[column];
            }

            switch (column)
            {
                // Columns without a case, such as 21 and 22, give an empty string.
                default:
                    return "";
                case 0:
                    if (currentOrder == null)
                    {
                        return "";
                    }

                    return currentOrder.GetInstrument().DisplayName;
                case 1:
                    if (currentOrder == null)
                    {
                        return "";
                    }

                    return currentOrder.GetActionText(false, false, SessionSettings);
                case 2:
                    // Columns 2 and 3 return the same creation time converted to local time for
                    // the order's data cache. getColumnLabel shows only the date for column 2 and
                    // only the time for column 3.
                    return ((currentOrder != null) ? SessionSettings.ToLocalTime(currentOrder.GetCreationTime(), currentOrder.GetDataCache()) : DateTime.MinValue);
                case 3:
                    return ((currentOrder != null) ? SessionSettings.ToLocalTime(currentOrder.GetCreationTime(), currentOrder.GetDataCache()) : DateTime.MinValue);
                case 4:
                    {
                        if (currentOrder == null)
                        {
                            return "";
                        }

                        // Order type 10031 with a real bind id (neither "-1" nor empty) shows the
                        // translated marketCloseFor text followed by that id. Every other order
                        // shows its mapped type name.
                        if (currentOrder.GetOrderType() == 10031 && currentOrder.GetBindToId() != "-1" && currentOrder.GetBindToId() != "")
                        {
                            return Charting.Localization2.Translate("general.trading.marketCloseFor") + " " + currentOrder.GetBindToId();
                        }

                        return OrderTypes.OrderTypeMapper.GetOrderTypeName(currentOrder.GetOrderType(), null);
                    }
                case 5:
                    {
                        double num = 0.0;
                        if (currentOrder != null)
                        {
                            // The sign follows the side code: 10000 gives +1, any other side gives
                            // -1. Example: a quantity of 3 with LotSize 100 and IsQuantityInLots
                            // off gives 300, or -300 for another side; with IsQuantityInLots on it
                            // gives 3 or -3.
                            int num2 = ((currentOrder.GetSide() == 10000) ? 1 : (-1));
                            num = (SessionSettings.IsQuantityInLots ? currentOrder.GetQuantity() : (currentOrder.GetQuantity() * currentOrder.GetInstrument().LotSize)) * (double)num2;
                        }

                        return num;
                    }
                case 6:
                    // Utils chooses which price to show from the order type, the price and the
                    // stop price. A NaN result becomes 0.0 so the column sorts numerically, which
                    // is why getColumnLabel recomputes the price to tell a missing price from a
                    // real zero.
                    return Utils.ReplaceNaN((currentOrder != null) ? Utils.GetOrderPrice(currentOrder.GetOrderType(), currentOrder.GetPrice(), currentOrder.GetStopPrice()) : double.NaN, 0.0);
                case 7:
                    return Utils.ReplaceNaN((currentOrder != null) ? Utils.GetStopPrice(currentOrder.GetOrderType(), currentOrder.GetPrice(), currentOrder.GetStopPrice()) : double.NaN, 0.0);
                case 8:
                    // getColumnLabel treats -1.0 here as "not available" and shows the translated
                    // N/A text.
                    return ((currentOrder != null) ? currentOrder.AveragePrice : 0.0);
                case 9:
                    {
                        if (currentOrder == null)
                        {
                            return string.Empty;
                        }

                        return Charting.ActiveTradeManager.FormatTif(currentOrder.GetTimeInForce(), currentOrder.GetExpirationDate(), currentOrder.GetDataCache());
                    }
                case 10:
                    if (currentOrder != null)
                    {
                        if (!SessionSettings.IsQuantityInLots)
                        {
                            // Filled quantity is multiplied by LotSize unless quantities are shown
                            // in lots. Example: 2 filled with LotSize 1000 gives 2000; the same
                            // rule applies to columns 11 and 35.
                            return currentOrder.GetFilledQuantity() * currentOrder.GetInstrument().LotSize;
                        }

                        return currentOrder.GetFilledQuantity();
                    }

                    return 0.0;
                case 11:
                    if (currentOrder != null)
                    {
                        if (!SessionSettings.IsQuantityInLots)
                        {
                            return currentOrder.GetRemainingQuantity() * currentOrder.GetInstrument().LotSize;
                        }

                        return currentOrder.GetRemainingQuantity();
                    }

                    return 0.0;
                case 12:
                    return "";
                case 13:
                    if (currentOrder == null)
                    {
                        return "";
                    }
                    return currentOrder.GetRoute();
                case 14:
                    return "";
                case 15:
                    if (currentOrder == null)
                    {
                        return "";
                    }

                    return currentOrder.GetId();
                case 16:
                    // Gives null rather than an empty string when the order or account is missing;
                    // getColumnLabel's generic tail turns that null into an empty string.
                    return currentOrder?.GetAccount()?.AccountLogin;
                case 17:
                    if (currentOrder == null)
                    {
                        return "";
                    }

                    return currentOrder.GetTraderId();
                case 18:
                    if (currentOrder == null)
                    {
                        return "";
                    }

                    return currentOrder.GetRemoteId();
                case 19:
                    return "";
                case 20:
                    // The instrument's route name is shown only once the instrument has a last
                    // quote; before that the cell is empty.
                    if (currentOrder != null && currentOrder.GetInstrument() != null && currentOrder.GetInstrument().LastQuote != null)
                    {
                        return currentOrder.GetInstrument().RouteName;
                    }

                    return "";
                case 23:
                    if (currentOrder != null)
                    {
                        // The two nested checks amount to this: a bind id of "-1" gives an empty
                        // string, and any other bind id, including an empty one, is returned as it
                        // is.
                        if (!(currentOrder.GetBindToId() != "-1"))
                        {
                            if (!(currentOrder.GetBindToId() != "-1"))
                            {
                                return "";
                            }

                            return currentOrder.GetBindToId();
                        }

                        return currentOrder.GetBindToId();
                    }

                    return "";
                case 24:
                    if (currentOrder == null)
                    {
                        return "";
                    }

                    return currentOrder.GetComments();
                case 25:
                    if (currentOrder != null && currentOrder.GetInstrument() != null && currentOrder.GetDataCache() != null)
                    {
                        return Utils.GetInstrumentTypeName(currentOrder.GetInstrument());
                    }

                    return "";
                case 26:
                    if (currentOrder != null)
                    {
                        Account account2 = currentOrder.GetAccount();
                        if (account2 != null)
                        {
                            return account2.UserLogin;
                        }

                        return "";
                    }

                    return "";
                case 27:
                    if (string.IsNullOrEmpty(currentOrder?.GetInstrument()?.Description))
                    {
                        return string.Empty;
                    }

                    return currentOrder.GetInstrument().Description;
                case 28:
                    return currentOrder?.GetInstrument()?.TradingExchange ?? string.Empty;
                case 29:
                    if (currentOrder != null)
                    {
                        if (currentOrder.HasGroupId())
                        {
                            return currentOrder.GetGroupId().ToString();
                        }

                        return "";
                    }

                    return "";
                case 30:
                    // The CurrentOrder setter does not call LoadUserGroupName, so assigning a
                    // different order leaves this name as it was.
                    if (userGroupName != null)
                    {
                        return userGroupName;
                    }

                    return "";
                case 31:
                    if (currentOrder == null)
                    {
                        return "";
                    }

                    return OrderTypes.OrderStatusMapper.GetOrderStatusText(currentOrder.GetOrderStatus());
                case 32:
                    // The profit flag here comes from PositionRow.HasAdminAccess, while
                    // getColumnLabel column 32 always passes true, so the sort value and the shown
                    // text can come from different profit calls.
                    return (currentOrder != null) ? currentOrder.GetProfitInCurrency(PositionRow.HasAdminAccess) : 0.0;
                case 33:
                    // Only a positive strike price is returned; zero or negative values become
                    // 0.0, which getColumnLabel shows as blank.
                    if (currentOrder != null && currentOrder.GetStrikePrice() > 0.0)
                    {
                        return currentOrder.GetStrikePrice();
                    }

                    return 0.0;
                case 34:
                    DateTime dateTime = DateTime.MinValue;
                    if (currentOrder != null && currentOrder.GetInstrument() != null)
                    {
                        // Options and warrants use MaturityDate; every other instrument type uses
                        // ExpDateReal.
                        dateTime = ((currentOrder.GetInstrument().InstrType == InstrumentTypeEnum.OPTIONS || currentOrder.GetInstrument().InstrType == InstrumentTypeEnum.WARRANT) ? currentOrder.GetInstrument().MaturityDate : currentOrder.GetInstrument().ExpDateReal);
                    }

                    // Only years after 2000 are converted to local time. Anything else, including
                    // the MinValue left when no order is bound, returns MinValue, which
                    // getColumnLabel shows as blank. currentOrder is never null here, because a
                    // missing order keeps the year at 1.
                    if (dateTime.Year > 2000)
                    {
                        return SessionSettings.ToLocalTime(dateTime, currentOrder.GetDataCache());
                    }

                    return DateTime.MinValue;
                case 35:
                    if (currentOrder != null)
                    {
                        if (!SessionSettings.IsQuantityInLots)
                        {
                            return currentOrder.GetDisclosedQuantity() * currentOrder.GetInstrument().LotSize;
                        }

                        return currentOrder.GetDisclosedQuantity();
                    }

                    return 0.0;
                case 36:
                    if (currentOrder == null)
                    {
                        return "";
                    }

                    return currentOrder.GetExternalOrderId();
                case 37:
                    {
                        // The translation key is the fixed prefix followed by the external status
                        // value. An order without an external status gives an empty string.
                        if (currentOrder == null || !currentOrder.GetExternalStatus().HasValue)
                        {
                            return "";
                        }

                        return Charting.Localization2.Translate("panel.orders.ExternalOrderStatus_" + currentOrder.GetExternalStatus());
                    }
                case 38:
                    if (currentOrder == null)
                    {
                        return "";
                    }

                    return currentOrder.GetOcoGroupId();
                case 39:
                    return (currentOrder != null) ? currentOrder.GetAverageFillPrice() : 0.0;
                case 40:
                    return "";
                case 41:
                    // Columns 41 to 44, 49 and 50 give NaN when no order is bound, and
                    // getColumnLabel turns NaN into an empty string.
                    return (currentOrder != null) ? currentOrder.GetStopLossPrice() : double.NaN;
                case 42:
                    return (currentOrder != null) ? currentOrder.GetTakeProfitPrice() : double.NaN;
                case 43:
                    return (currentOrder != null) ? currentOrder.GetStopLossOffset() : double.NaN;
                case 44:
                    return (currentOrder != null) ? currentOrder.GetTakeProfitOffset() : double.NaN;
                case 45:
                    if (currentOrder?.GetInstrument() != null)
                    {
                        return CachedInstrument.GetProductTypeName(currentOrder.GetInstrument(), currentOrder.ProductCategory);
                    }
                    return "";
                case 46:
                    return "";
                case 49:
                    return (currentOrder != null) ? currentOrder.GetStopLossLimitPrice() : double.NaN;
                case 50:
                    return (currentOrder != null) ? currentOrder.GetStopLossLimitOffset() : double.NaN;
                case 47:
                    return "";
                case 48:
                    return "";
                case 51:
                    if (currentOrder == null) return null;
                    // Leverage is returned only when the margin type for this account, instrument
                    // and product category is CPW. Otherwise the result is null, which
                    // getColumnLabel shows as the translated N/A text.
                    MarginTypes marginType = RiskPlan.GetCalculateMarginType(currentOrder.GetAccount(), currentOrder.GetInstrument(), currentOrder.ProductCategory);
                    if (marginType == MarginTypes.CPW) return currentOrder.GetLeverage();
                    else return null;
                case 52:
                    return currentOrder?.Comment ?? string.Empty;
                case 53:
                    return currentOrder?.GetStrategyId() ?? string.Empty;

            }
        }

        /// <summary>
        /// Does no null check on the order; ItemId and ToString check for null before calling it.
        /// </summary>
        public static string GetOrderId(OrderTypes.ProtectiveOrder order)
        {
            return order.GetId();
        }

        /// <summary>
        /// Empty string while no order is bound; otherwise the order's id.
        /// </summary>
        public virtual string ItemId
        {
            get
            {
                if (currentOrder == null)
                {
                    return "";
                }

                return GetOrderId(currentOrder);
            }
        }

        /// <summary>
        /// Counts only the static columns; extra columns served from ExtraValues and ExtraLabels
        /// are not included.
        /// </summary>
        public virtual int ColumnCount()
        {
            return columnParams.Length;
        }

        /// <summary>
        /// ArrayList.Contains compares by Equals, so registering the same listener twice keeps one
        /// entry and fireUpdate calls it once.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (!itemListeners.Contains(listener))
            {
                itemListeners.Add(listener);
            }
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (itemListeners.Contains(listener))
            {
                itemListeners.Remove(listener);
            }
        }

        /// <summary>
        /// Gets the raw value from getValue, returns it through the out parameter, and turns it
        /// into display text for the column. Cases that break out of the switch use the shared
        /// tail: null becomes an empty string, anything else uses ToString. For extra columns the
        /// label comes from ExtraLabels and the value from ExtraValues, so ExtraValues must also
        /// hold the key or the lookup throws.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            if (column >= columnParams.Length && ExtraLabels.ContainsKey(column))
            {
                o = ExtraValues[column];
                return ExtraLabels[column];
            }

            o = getValue(column);
            switch (column)
            {
                default:
                    // With an order and instrument bound, the value's runtime type picks the
                    // format: strings pass through, int and double go through the instrument's
                    // formatPrice, and DateTime uses its default ToString.
                    if (currentOrder != null && currentOrder.GetInstrument() != null)
                    {
                        if (o is string)
                        {
                            return o.ToString();
                        }

                        if (o is int)
                        {
                            return currentOrder.GetInstrument().formatPrice((int)o);
                        }

                        if (o is double)
                        {
                            return currentOrder.GetInstrument().formatPrice((double)o, true);
                        }

                        if (o is DateTime)
                        {
                            return ((DateTime)o).ToString();
                        }
                    }

                    if (o == null)
                    {
                        return "";
                    }

                    return o.ToString();
                case 1:
                    return o.ToString();
                case 2:
                    // Year below 1000 catches the DateTime.MinValue that getValue returns when no
                    // order is bound.
                    if (((DateTime)o).Year < 1000)
                    {
                        return "";
                    }

                    return ((DateTime)o).ToShortDateString();
                case 3:
                    return ((DateTime)o).ToLongTimeString();
                case 4:
                    {
                        // A non-empty stop description takes priority. Otherwise the switch breaks
                        // and the type text from getValue is shown through the shared tail.
                        string text = OrderTypes.OrderTypeMapper.GetStopDescription(currentOrder);
                        if (!string.IsNullOrEmpty(text))
                        {
                            return text;
                        }

                        break;
                    }
                case 5:
                    {
                        double num = 0.0;
                        if (currentOrder != null)
                        {
                            // Unlike getValue, the label uses the quantity without the side sign.
                            // Example: a sort value of -300 is displayed as the formatted volume
                            // for 300.
                            num = ((SessionSettings.IsQuantityInLots ? currentOrder.GetQuantity() : (currentOrder.GetQuantity() * currentOrder.GetInstrument().LotSize)));
                            return Trading.Orders.LotLimits.FormatVolume(currentOrder.BaseInstrument, num, SessionSettings.IsQuantityInLots, currentOrder.ProductCategory);
                        }

                        return num.ToString();
                    }
                case 10:
                case 11:
                    {
                        // A double goes through LotLimits.FormatVolume with the order's instrument
                        // and product category. An int goes through Utils.QuantityFormat, and any
                        // other value falls to the shared tail.
                        if (o is double && currentOrder != null)
                        {
                            return Trading.Orders.LotLimits.FormatVolume(currentOrder.BaseInstrument, (double)o, SessionSettings.IsQuantityInLots, currentOrder.ProductCategory);
                        }

                        if (o is int)
                        {
                            return Utils.QuantityFormat.Format((long)(int)o);
                        }

                        break;
                    }
                case 6:
                    {
                        if (currentOrder != null)
                        {
                            // The price is recomputed instead of using the cell value, because
                            // getValue has already replaced NaN with 0.0; a NaN here becomes an
                            // empty cell, and a real price gets the trigger decoration from
                            // SLTPTriggerParameters.
                            double a2 = Utils.GetOrderPrice(currentOrder.GetOrderType(), currentOrder.GetPrice(), currentOrder.GetStopPrice());
                            if (!double.IsNaN(a2))
                            {
                                return SLTPTriggerParameters.FormatPrice(currentOrder.GetInstrument().formatPrice(a2, true), currentOrder.PriceTrigger);
                            }

                            return string.Empty;
                        }

                        return string.Empty;
                    }
                case 7:
                    {
                        if (currentOrder != null)
                        {
                            double a = Utils.GetStopPrice(currentOrder.GetOrderType(), currentOrder.GetPrice(), currentOrder.GetStopPrice());
                            if (!double.IsNaN(a))
                            {
                                return SLTPTriggerParameters.FormatPrice(currentOrder.GetInstrument().formatPrice(a, true), currentOrder.PriceTrigger);
                            }

                            return string.Empty;
                        }

                        return string.Empty;
                    }
                case 8:
                    // Shows N/A when no order is bound, when the value is not a double, or when it
                    // equals the -1.0 marker.
                    if (currentOrder == null || !(o is double) || (double)o == -1.0)
                    {
                        return Charting.Localization2.Translate("general.N_A");
                    }

                    return currentOrder.GetInstrument().formatPrice((double)o, true);
                case 23:
                    {
                        OrderTypes.ProtectiveOrder linkedOrder = null;
                        // The bind id is looked up first among open orders and then in history. A
                        // match shows that order's id; otherwise the cell falls back to the bind
                        // id text from getValue.
                        if (currentOrder != null && currentOrder.GetDataCache() != null)
                        {
                            linkedOrder = currentOrder.GetDataCache().OpenOrdersCache.FindOrder(currentOrder.GetBindToId());
                            if (linkedOrder == null)
                            {
                                linkedOrder = currentOrder.GetDataCache().OpenOrdersCache.FindHistoryOrder(currentOrder.GetBindToId());
                            }
                        }

                        if (linkedOrder == null)
                        {
                            return (string)o;
                        }

                        return linkedOrder.GetId();
                    }
                case 32:
                    {
                        if (currentOrder != null && currentOrder.GetInstrument() != null && currentOrder.GetAccount() != null)
                        {
                            // Profit is formatted with the balance asset resolved in the
                            // CurrentOrder setter, or with the account's formatter when no asset
                            // was found.
                            if (balanceAsset == null)
                            {
                                return currentOrder.GetAccount().formatTruncatePrice(currentOrder.GetProfitInCurrency(true));
                            }

                            return balanceAsset.formatTruncatePrice(currentOrder.GetProfitInCurrency(true));
                        }

                        return "";
                    }
                case 33:
                    // The cast is valid because getValue returns a double for column 33 in every
                    // branch; 0.0 and below give a blank cell.
                    if ((double)o > 0.0)
                    {
                        if (currentOrder != null && currentOrder.GetInstrument() != null)
                        {
                            return currentOrder.GetInstrument().formatPrice((double)o, true);
                        }

                        return o.ToString();
                    }

                    return "";
                case 34:
                    if ((DateTime)o != DateTime.MinValue)
                    {
                        return ((DateTime)o).ToShortDateString();
                    }

                    return "";
                case 35:
                    // Disclosed quantity is blanked when the trade-allowance check rejects this
                    // order type and time in force for the instrument.
                    if (currentOrder != null && !TradeHistory.TradeAllowance.IsDurationAllowed(currentOrder.GetOrderType(), currentOrder.GetTimeInForce(), currentOrder.GetInstrument()))
                    {
                        return "";
                    }

                    if (o is double && currentOrder != null)
                    {
                        return Trading.Orders.LotLimits.FormatVolume(currentOrder.BaseInstrument, (double)o, SessionSettings.IsQuantityInLots, currentOrder.ProductCategory);
                    }

                    if (o is long)
                    {
                        return Utils.QuantityFormat.Format((long)o);
                    }

                    break;
                case 39:
                    // An average fill price of exactly 0.0 is shown as blank, as is a missing
                    // order or instrument.
                    if (currentOrder?.GetInstrument() == null || currentOrder.GetAverageFillPrice() == 0.0)
                    {
                        return string.Empty;
                    }

                    return currentOrder.GetInstrument().formatPrice(currentOrder.GetAverageFillPrice(), true);
                case 41:
                case 42:
                case 49:
                    {
                        // NaN gives a blank cell. Column 41 is decorated with the stop-loss
                        // trigger, 42 with the take-profit trigger, and 49 is returned as a plain
                        // formatted price.
                        double num = (double)o;
                        if (double.IsNaN(num))
                        {
                            return string.Empty;
                        }

                        if (currentOrder != null && currentOrder.GetInstrument() != null)
                        {
                            string text3 = currentOrder.GetInstrument().formatPrice(num, true);
                            if (column == 41)
                            {
                                return SLTPTriggerParameters.FormatPrice(text3, currentOrder.StopLossTrigger);
                            }

                            if (column == 42)
                            {
                                return SLTPTriggerParameters.FormatPrice(text3, currentOrder.TakeProfitTrigger);
                            }

                            return text3;
                        }

                        return num.ToString();
                    }
                case 43:
                case 50:
                    {
                        double num2 = (double)o;
                        if (double.IsNaN(num2))
                        {
                            return string.Empty;
                        }

                        if (CurrentOrder != null && CurrentOrder.GetInstrument() != null)
                        {
                            Trading.Orders.IInstrument ownedInstrument = CurrentOrder.GetInstrument();
                            // The stop-loss offset mode stored with the order is used when
                            // present; otherwise the instrument's general offset mode is used. The
                            // offset is converted into that mode, formatted, given the mode's
                            // suffix, and decorated with the stop-loss trigger; columns 43 and 50
                            // both use the stop-loss trigger.
                            OffsetModeView offsetModeView = PriceCalculator.GetStopLossOffsetMode(ownedInstrument, CurrentOrder.SlTpHolder) ?? PriceCalculator.GetOffsetMode(ownedInstrument);
                            return SLTPTriggerParameters.FormatPrice(PriceCalculator.FormatOffset(PriceCalculator.ConvertOffset(num2, ownedInstrument, offsetModeView), ownedInstrument, offsetModeView) + " " + PriceCalculator.GetOffsetSuffix(offsetModeView), CurrentOrder.StopLossTrigger);
                        }

                        return num2.ToString();
                    }
                case 44:
                    {
                        double num3 = (double)o;
                        if (double.IsNaN(num3))
                        {
                            return string.Empty;
                        }

                        if (CurrentOrder != null && CurrentOrder.GetInstrument() != null)
                        {
                            Trading.Orders.IInstrument instrument = CurrentOrder.GetInstrument();
                            // Same steps as the stop-loss offset, but using the take-profit offset
                            // mode and the take-profit trigger.
                            OffsetModeView offsetModeView = PriceCalculator.GetTakeProfitOffsetMode(instrument, CurrentOrder.SlTpHolder) ?? PriceCalculator.GetOffsetMode(instrument);
                            return SLTPTriggerParameters.FormatPrice(PriceCalculator.FormatOffset(PriceCalculator.ConvertOffset(num3, instrument, offsetModeView), instrument, offsetModeView) + " " + PriceCalculator.GetOffsetSuffix(offsetModeView), CurrentOrder.TakeProfitTrigger);
                        }

                        return num3.ToString();
                    }
                case 47:
                    return "";
                case 48:
                    return "";
                case 51:
                    return o?.ToString() ?? Charting.Localization2.Translate("general.N_A");
            }

            // Shared tail for cases that break out of the switch: null becomes an empty string,
            // anything else uses ToString.
            if (o == null)
            {
                return "";
            }

            return o.ToString();
        }

        /// <summary>
        /// Calls updateItem on every registered listener with this row. An exception from any
        /// listener ends the loop silently, so the listeners after it are not notified for that
        /// update.
        /// </summary>
        public virtual void fireUpdate()
        {
            try
            {
                IEnumerator enumerator = itemListeners.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    ((IItemListener)enumerator.Current).updateItem(this);
                }
            }
            catch
            {
            }
        }

        protected virtual string GetHeaderValue(int column)
        {
            return headerKeys[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            // Translates the header key for the column; with the single empty key, only column 0
            // resolves.
            return Charting.Localization2.Translate(GetHeaderValue(column));
        }

        public bool IsHighlighted
        {
            get
            {
                return isHighlighted;
            }
            set
            {
                isHighlighted = value;
            }
        }

        /// <summary>
        /// Returns the static entry for column i, with the menu position and the visibility rules
        /// applied. The checks are independent and run in order, so a later rule can override an
        /// earlier one for the same column. Columns not named below keep whatever Hidden value the
        /// entry already carries.
        /// </summary>
        public virtual ColumnParams GetColumnParams(int i)
        {
            ColumnParams result = columnParams[i];
            // The menu position is looked up by header key, so columns whose key is absent from
            // menuOrder get 1000.
            result.MenuIndex = GetMenuIndex(result.HeaderKey);
            if (i == 21 || i == 22)
            {
                result.Hidden = true;
            }

            // The bind-to column follows the FUNCTION_BINDEDORDERS rule. It is taken from the data
            // cache when one was supplied, otherwise from accountData.
            if (i == 23)
            {
                if (dataCache != null)
                {
                    if (!dataCache.Rules.IsAllowed("FUNCTION_BINDEDORDERS"))
                    {
                        result.Hidden = true;
                    }
                    else
                    {
                        result.Hidden = false;
                    }
                }
                else if (!accountData.IsFunctionAllowed("FUNCTION_BINDEDORDERS"))
                {
                    result.Hidden = true;
                }
                else
                {
                    result.Hidden = false;
                }
            }

            // These columns are hidden unconditionally, as are 21, 22, 24, 32, 47 and 48 further
            // down.
            switch (i)
            {
                case 12:
                case 14:
                case 17:
                case 18:
                case 19:
                case 20:
                    result.Hidden = true;
                    break;
            }

            if (i == 13)
            {
                // The route column stays visible for users with the positions-admin function or
                // when the terminal runs in dealer mode.
                result.Hidden = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN") && !TradeHistory.TerminalModeState.IsDealer;
            }

            if (i == 24)
            {
                result.Hidden = true;
            }

            if (i == 6 || i == 7 || i == 8)
            {
                result.IsPrice = true;
            }

            // The current user and the users-admin check are evaluated on every call, even though
            // only column 30 uses the result.
            User currentUser = global::Charting.UserSession.Current.DCache.GetUsers().GetCurrentUser();
            bool flag = global::Charting.UserSession.Current.IsAllowedForUser("FUNCTION_USERSADMIN", currentUser);
            // The user-group column is changed only when accountData is set; without it, the
            // entry's own Hidden value stands.
            if (i == 30 && accountData != null)
            {
                result.Hidden = !flag;
            }

            if (i == 29)
            {
                // The group-id column is visible for positions admins or when the current
                // account's user is a MAM user; the null-conditional passes null to IsMamUser when
                // no account is current.
                result.Hidden = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN") && !TradeHistory.TradeAllowance.IsMamUser(global::Charting.UserSession.Current.GetAccountCache().GetCurrentAccount()
                    ?.User);
            }

            if (i == 32)
            {
                result.Hidden = true;
            }

            if (i == 38)
            {
                result.Hidden = !global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_ADVANCED_OCO_MODE");
            }
            if (i == 45)
            {
                // includeAssetCurrency controls column 45; column 46 below is hidden only while
                // theoreticalPnlOn is set.
                result.Hidden = !Utils.includeAssetCurrency;
            }

            if (i == 46 && Utils.theoreticalPnlOn)
            {
                result.Hidden = true;
            }

            if (i == 47)
            {
                result.Hidden = true;
            }

            if (i == 48)
            {
                result.Hidden = true;
            }
            // The offset columns and the stop-loss-limit price are hidden when the session
            // restricts protective orders. Columns 41 and 42 are not covered by this rule.
            if (i == 43 || i == 44 || i == 49 || i == 50)
            {
                result.Hidden = global::Charting.UserSession.Current.IsRestricted("PROTECTIVE_ORDERS");
            }

            if (i == 52)
            {
                // The care-comment column is visible when either the care-orders rule or the
                // builder function is allowed; column 53 needs the builder rule alone.
                result.Hidden = !global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_CARE_ORDERS") &&
                !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_BUILDER");
            }

            if (i == 53)
            {
                result.Hidden = !global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_BUILDER");
            }

            return result;
        }

        public bool NeedSortMenu => true;

        /// <summary>
        /// Returns the key's position in menuOrder, or 1000 so that unlisted columns sort after all
        /// listed ones. Example: "panel.orders.symbol" gives 3, while "panel.orders.Comments" gives
        /// 1000.
        /// </summary>
        public int GetMenuIndex(string headerKey)
        {
            if (menuOrder.Contains(headerKey))
            {
                return menuOrder.IndexOf(headerKey);
            }

            return 1000;
        }

        /// <summary>
        /// Column 32 totals get the session's base currency appended; the other columns use the
        /// base formatting unchanged.
        /// </summary>
        public override string FormatTotal(double result, int column)
        {
            string text = base.FormatTotal(result, column);
            if (column == 32)
            {
                return text + " " + global::Charting.UserSession.Current.BaseCurrency;
            }

            return text;
        }

        public override string ToString()
        {
            if (currentOrder != null)
            {
                return currentOrder.GetId();
            }

            return base.ToString();
        }

        /// <summary>
        /// Unsubscribes from the order and clears the field directly rather than through
        /// CurrentOrder, so balanceAsset and userGroupName keep their last values. The registered
        /// listeners are left in place.
        /// </summary>
        public void Dispose()
        {
            if (currentOrder != null)
            {
                currentOrder.RemoveChangedHandler(OnOrderChanged);
            }

            currentOrder = null;
        }

        /// <summary>
        /// Builds the shared per-column tables. A column's number is its index in columnParams, and
        /// the same number must match the slot in columnDataTypes and the case labels in getValue
        /// and getColumnLabel.
        /// </summary>
        static OrderTableModel()
        {
            // One entry per column from 0 to 50, in column order; GetDataType answers Object for
            // anything beyond.
            columnDataTypes = new QuickTableComparingType[]
            {
                QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.DateTime, QuickTableComparingType.DateTime, QuickTableComparingType.String,
                QuickTableComparingType.Quantity, QuickTableComparingType.Object, QuickTableComparingType.Object, QuickTableComparingType.Object, QuickTableComparingType.String,
                QuickTableComparingType.Object, QuickTableComparingType.Object, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String,
                QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String,
                QuickTableComparingType.String, QuickTableComparingType.Object, QuickTableComparingType.Object, QuickTableComparingType.String, QuickTableComparingType.String,
                QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String,
                QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Object, QuickTableComparingType.Object, QuickTableComparingType.DateTime,
                QuickTableComparingType.Object, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Object,
                QuickTableComparingType.String, QuickTableComparingType.Object, QuickTableComparingType.Object, QuickTableComparingType.Object, QuickTableComparingType.Object,
                QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Object,
                QuickTableComparingType.Object
            };

            // The first argument is the header key, which GetMenuIndex matches against menuOrder
            // by exact string, and the position in this array is the column number used everywhere
            // else.
            columnParams = new ColumnParams[]
            {
                new ColumnParams("panel.orders.symbol", 65, ColumnAlignment.Left, true, true, true, false, true, 0.0, 30, ColumnAlignment2.Symbol, true),
                new ColumnParams("panel.orders.action", 65, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Side, true),
                new ColumnParams("panel.orders.date", 65, ColumnAlignment.Center, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.time", 65, ColumnAlignment.Center, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.type", 65, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.quantity", 65, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnAlignment2.Quantity, true),
                new ColumnParams("panel.orders.price", 65, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.orders.StopPrice", 65, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.orders.CurrentPrice", 65, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Price, false),
                new ColumnParams("panel.orders.TIF", 65, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.QuantityFilled", 65, ColumnAlignment.Right, true, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.QuantityRemaining", 65, ColumnAlignment.Right, true, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Event", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Route", 65, ColumnAlignment.Left, false, false, true, false, false, 0.0, int.MaxValue, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Token", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Reference", 65, ColumnAlignment.Left, false, false, false, false, true, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Account", 65, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.TraderID", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.RemoteID", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Ct_Ahead", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Market", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.SL", 65, ColumnAlignment.Right, false, false, false, true, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.TP", 65, ColumnAlignment.Right, false, false, false, true, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.BindTo", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Comments", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Instr_Type", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Login", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.symbolDescription", 65, ColumnAlignment.Left, true, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.ExchangeTrading", 65, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.GroupId", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.UserGroup", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Status", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.InitReq", 70, ColumnAlignment.Right, true, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.StrikePrice", 70, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.orders.ExpirationDate", 70, ColumnAlignment.Center, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.disclosedQty", 65, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.ExternalOrderId", 65, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.ExternalOrderStatus", 65, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.OCOGrouID", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.AvgFilledPrice", 65, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.orders.Comment", 65, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.SL_Price", 65, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.orders.TP_Price", 65, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.orders.SL_Offset", 65, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.orders.TP_Offset", 65, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.orders.ProductType", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.Cancel", 65, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.SpreadId", 65, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.SpreadName", 65, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.SLL_Price", 65, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.orders.SLL_Offset", 65, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, false),
                new ColumnParams("panel.orders.Leverage", 65, ColumnAlignment.Center, false, false, true, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.CareComment", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
                new ColumnParams("panel.orders.StrategyId", 65, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnAlignment2.None, true)
            };

            // Sets the order of columns in the column menu; the strings must match the header keys
            // in columnParams exactly, or the column falls to position 1000.
            menuOrder = new List<string>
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
                "panel.orders.AvgFilledPrice",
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
    }
}
