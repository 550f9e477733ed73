/*
 * Defines the row type for a close-all-positions table. Each row wraps one order or position,
 * keeps a checked flag, and serves display labels, raw values, comparison types and column
 * parameters for the column indexes 0 to 10. The constructor subscribes to the wrapped object's
 * PropertyChanged event, and fireUpdate passes every such change, and every change to the checked
 * state, to the registered item listeners. Dispose removes that subscription and drops the order.
 * The quantity, profit/loss, order type and total texts read the current user's data cache or the
 * order's own cache, so they depend on that state at the moment they are asked for.
 */
namespace Panels{
    using HotKeys;
    using AccountsPanel;
    using Contracts;
    using Calendar;
    using Localization;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.util;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

public class CloseAllPositionsView : UserControl, System.IDisposable {
    /// <summary>
    /// A column index means the same column in dataTypes, columns, getValue and getColumnLabel, so
    /// adding a column means extending all four together.
    /// </summary>
    public class CloseAllPositionRow : ItemBase, IQuickTableItem, System.IDisposable {
        /// <summary>
        /// Comparison type per column, returned by GetDataType. Columns 3 (quantity), 4 (basis) and
        /// 8 (profit/loss) are numeric and column 7 is date-time, matching what getValue returns
        /// for them.
        /// </summary>
        private static QuickTableComparingType[] dataTypes = new QuickTableComparingType[] {
            QuickTableComparingType.ctString,
            QuickTableComparingType.ctString,
            QuickTableComparingType.ctString,
            QuickTableComparingType.ctNumeric,
            QuickTableComparingType.ctNumeric,
            QuickTableComparingType.ctString,
            QuickTableComparingType.ctString,
            QuickTableComparingType.ctDateTime,
            QuickTableComparingType.ctNumeric,
            QuickTableComparingType.ctString,
            QuickTableComparingType.ctString
        };

        /// <summary>
        /// Column definitions keyed by localization resource names. ColumnCount reports this
        /// array's length (11), and GetColumnParams indexes it directly, so an index of 11 or more
        /// throws.
        /// </summary>
        private static ColumnParams[] columns = new ColumnParams[] {
            new ColumnParams("screen.CloseAllPosition.column.marked", 50, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("screen.CloseAllPosition.column.instrument", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("screen.CloseAllPosition.column.account", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("screen.CloseAllPosition.column.quantity", 70, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("screen.CloseAllPosition.column.basis", 70, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("screen.CloseAllPosition.column.PositionNo", 70, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("screen.CloseAllPosition.column.operation", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("screen.CloseAllPosition.column.DateTime", 70, ColumnAlignment.Center, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("screen.CloseAllPosition.column.ProfitLoss", 70, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("screen.CloseAllPosition.column.orderType", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("screen.CloseAllPosition.column.productType", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnFormat.Default, true)
        };

        /// <summary>
        /// Set to null by Dispose, after which getValue returns null and getColumnLabel returns an
        /// empty string.
        /// </summary>
        private Order order;
        private SessionSettings sessionSettings;
        /// <summary>
        /// Backs CheckedState and is the raw value of column 0.
        /// </summary>
        private bool active;
        /// <summary>
        /// Only the operation label in column 6 reads this flag, to choose the localization key
        /// prefix.
        /// </summary>
        private bool isOrder;
        /// <summary>
        /// Notified by fireUpdate; addItemListener keeps the entries unique.
        /// </summary>
        private List<IItemListener> listeners;

        /// <summary>
        /// Subscribes to PropertyChanged only when position is non-null, and Dispose guards its
        /// unsubscribe the same way.
        /// </summary>
        public CloseAllPositionRow(Order position, SessionSettings settings, bool active, bool inIsOrder) : base(settings) {
            this.active = true;
            this.listeners = new List<IItemListener>();
            this.order = position;
            this.sessionSettings = settings;
            this.active = active;
            this.isOrder = inIsOrder;
            if (position != null) {
                position.PropertyChanged += new EventHandler(this.OnPositionChanged);
            }
        }

        /// <summary>
        /// Any property change of the wrapped order makes the listeners refresh this row.
        /// </summary>
        private void OnPositionChanged(object sender, EventArgs e) {
            this.fireUpdate();
        }

        /// <summary>
        /// Calls updateItem on each listener in registration order, passing this row.
        /// </summary>
        public virtual void fireUpdate() {
            for (int a = 0; a < this.listeners.Count; a++) {
                this.listeners[a].updateItem(this);
            }
        }

        /// <summary>
        /// Indeterminate is never returned. Setting any value other than Checked clears the flag,
        /// so Indeterminate becomes Unchecked, and the setter fires an update even when the value
        /// is unchanged.
        /// </summary>
        public override CheckState CheckedState {
            get {
                if (!this.active) {
                    return CheckState.Unchecked;
                }
                return CheckState.Checked;
            }
            set {
                this.active = value == CheckState.Checked;
                this.fireUpdate();
            }
        }

        /// <summary>
        /// Unsubscribes with a new delegate over the same method, which .NET event removal matches
        /// by target and method. A second call does nothing because order is already null, and the
        /// listeners stay registered.
        /// </summary>
        public void Dispose() {
            if (this.order != null) {
                this.order.PropertyChanged -= new EventHandler(this.OnPositionChanged);
                this.order = null;
            }
        }

        /// <summary>
        /// Falls back to the client id, so the row still has an identifier when the cache Id is
        /// null or empty.
        /// </summary>
        public string ItemId {
            get {
                if (!string.IsNullOrEmpty(((DataCacheBusinessObject)this.order).Id)) {
                    return ((DataCacheBusinessObject)this.order).Id;
                }
                return this.order.GetClientId();
            }
        }

        public int ColumnCount() {
            return CloseAllPositionsView.CloseAllPositionRow.columns.Length;
        }

        /// <summary>
        /// A listener that is already present is not added again, so it is notified only once per
        /// update.
        /// </summary>
        public void addItemListener(IItemListener listener) {
            if (!this.listeners.Contains(listener)) {
                this.listeners.Add(listener);
            }
        }

        public void removeItemListener(IItemListener listener) {
            if (this.listeners.Contains(listener)) {
                this.listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Returns the display text and hands back the raw getValue result through value, so one
        /// call yields both. A disposed row yields an empty string and null, and indexes outside 0
        /// to 10 return null text.
        /// </summary>
        public string getColumnLabel(int column, out object value) {
            if (this.order == null) {
                value = null;
                return "";
            }
            value = this.getValue(column);
            switch (column) {
                case 0:
                   // Column 0 shows the boolean flag as text, True or False.
                   return value.ToString();
                case 1:
                   return this.order.Instrument.DisplayName;
                case 2:
                   return this.order.GetAccount().ToString();
                case 3:
                    // Re-reads the raw value, which is Amount in lot mode and otherwise Amount
                    // times LotSize, for example 2 lots of size 1000 give 2000. The cache
                    // formatter is told which mode applies.
                    object a = this.getValue(column);
                    if (this.order != null) {
                        return ((DataCacheBusinessObject)this.order).DataCache.FormatQuantity(this.order.Instrument, (double)a, DateFormatter.IsLotMode(), this.order.ProductType);
                    }if (DateFormatter.IsLotMode()) {
                        return ((double)a).ToString();
                    }
                    return ((double)a).ToString("N0");
                case 4:
                   return this.order.Instrument.formatPrice(this.order.Price, true);
                case 5:
                   return this.order.GetPositionId();
                case 6:
                    // Positions add a position. segment to the key. An order yields
                    // general.trading. followed by the operation key, while a position yields
                    // general.trading.position. followed by it.
                    string b = "general.trading.";
                    if (!this.isOrder) {
                        b += "position.";
                    }return Localizer.text(b + OperationTypeNames.GetKey(this.order.GetOperation()));
                case 7:
                   return this.getValue(column).ToString();
                case 8:
                    if (this.order is IPosition) {
                        // Uses the user's cache FIFO setting, the same as getValue, so the label
                        // and the sorted value agree.
                        return this.order.GetAccount().formatTruncatePrice(((IPosition)this.order).GetProfitLoss(AppContext2.AppContext.CurrentUser().Cache.isFIFO));
                    }return "";
                case 9:
                    // This column checks whether the row is a stop-loss or take-profit leg of the
                    // order it is bound to only when FUNCTION_SLTP is allowed for the account.
                    // Otherwise, or when no bound order is found, it shows the row's own order
                    // type.
                    if (((DataCacheBusinessObject)this.order).DataCache.GetPermissions().IsAllowed("FUNCTION_SLTP", this.order.GetAccount())) {
                        Order boundOrder = null;
                        try {
                            // Looks up the order named by BindTo among active orders, then among
                            // archived ones. Any exception from either lookup is caught and leaves
                            // boundOrder null.
                            boundOrder = ((DataCacheBusinessObject)this.order).DataCache.GetOrderStore().FindActive(this.order.BindTo);
                            if (boundOrder == null) {
                                boundOrder = ((DataCacheBusinessObject)this.order).DataCache.GetOrderStore().FindArchived(this.order.BindTo);
                            }
                        } catch {
                        }if (boundOrder != null) {
                            // The checks run in order: a matching trailing-stop stop loss, then
                            // any matching stop loss, then a matching take profit. A leg matches
                            // when its position id equals this row's position id.
                            if (boundOrder.GetStopLossOrder() != null && boundOrder.GetStopLossOrder().GetPositionId() == this.order.GetPositionId() && boundOrder.GetStopLossOrder().GetOrderType() == OrderTypeId.TrailingStop) {
                                return OrderFormatter.FormatOrderType(OrderTypeId.TrailingStop, null);
                            }if (boundOrder.GetStopLossOrder() != null && boundOrder.GetStopLossOrder().GetPositionId() == this.order.GetPositionId()) {
                                return OrderFormatter.FormatOrderType(OrderTypeId.StopLoss, null);
                            }if (boundOrder.GetTakeProfitOrder() != null && boundOrder.GetTakeProfitOrder().GetPositionId() == this.order.GetPositionId()) {
                                return OrderFormatter.FormatOrderType(OrderTypeId.TakeProfit, null);
                            }
                        }
                    }return OrderFormatter.FormatOrderType(this.order.GetOrderType(), null);
                case 10:
                    return NumberFormat.FormatProductType(this.order.GetInstrumentDetails(), this.order.ProductType);
                default:
                   return null;
            }
        }

        /// <summary>
        /// Any index past the dataTypes array falls back to numeric comparison, so only columns 0
        /// to 10 get their listed type.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
        public override QuickTableComparingType GetDataType(int columnIndex) {
            if (columnIndex < CloseAllPositionsView.CloseAllPositionRow.dataTypes.Length) {
                return CloseAllPositionsView.CloseAllPositionRow.dataTypes[columnIndex];
            }
            return QuickTableComparingType.ctNumeric;
        }

        /// <summary>
        /// Returns the raw value behind each cell: a bool for column 0 and a double for columns 3
        /// and 8. Column 3 must stay a boxed double, because getColumnLabel unboxes it with a
        /// (double) cast. A disposed row returns null for every column.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
        public object getValue(int column) {
            if (this.order == null) {
                return null;
            }
            switch (column) {
                case 0:
                   return this.active;
                case 1:
                   return this.order.Instrument.ToString();
                case 2:
                   return this.order.GetAccount().ToString();
                case 3:
                    if (!DateFormatter.IsLotMode()) {
                        // Outside lot mode the quantity is in units, for example 0.5 lots with a
                        // LotSize of 100000 give 50000.
                        return this.order.Amount * this.order.GetInstrumentDetails().LotSize;
                    }return this.order.Amount;
                case 4:
                   return this.order.Price;
                case 5:
                   return this.order.GetPositionId();
                case 6:
                   return this.order.GetOperationText(true, false, null);
                case 7:
                   // The order time is converted with the order's own data cache rather than the
                   // current user's cache.
                   return TimeZoneConverter.ToLocalTime(this.order.GetTime(), ((DataCacheBusinessObject)this.order).DataCache);
                case 8:
                    if (this.order is IPosition) {
                        // Rows that are not positions get 0, so column 8 still has a double while
                        // its label stays empty.
                        return ((IPosition)this.order).GetProfitLoss(AppContext2.AppContext.CurrentUser().Cache.isFIFO);
                    }return 0d;
                case 9:
                   // Unlike the label, this value never substitutes a stop-loss or take-profit
                   // type, so the value can differ from the label for bound legs.
                   return OrderFormatter.FormatOrderType(this.order.GetOrderType(), null);
                case 10:
                   return this.order.ProductType;
                default:
                   return null;
            }
        }

        public ColumnParams GetColumnParams(int i) {
            // Columns 4, 5, 7 and 8 get IsHideable set from whether the current user is allowed
            // FUNCTION_FIFO_POSITIONS before the entry is returned.
            ColumnParams a = CloseAllPositionsView.CloseAllPositionRow.columns[i];
            if (i == 4 || i == 5 || i == 7 || i == 8) {
                a.IsHideable = AppContext2.AppContext.CurrentUser().Cache.IsFunctionAllowed("FUNCTION_FIFO_POSITIONS");
            }return a;
        }

        /// <summary>
        /// Only the profit/loss total (column 8) gets a currency code appended after a space. In
        /// FIFO mode that is the base currency of the first entry in the cache's currency list,
        /// otherwise the account currency. Other columns return the base text unchanged.
        /// </summary>
        public override string FormatTotal(double result, int column) {
            string a = base.FormatTotal(result, column);
            if (column == 8) {
                DataCache2 cache = AppContext2.AppContext.CurrentUser().Cache;
                string b;
                if (cache.isFIFO) {
                    b = cache.DCache.getCurrenciesList(true, true)[0].BaseCurrency;
                } else {
                    b = cache.DCache.AccountCurrency;
                }return a + " " + b;
            }return a;
        }
    }
}
}
