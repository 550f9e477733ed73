/*
 * Adapts an order or position object to an eleven-column table row for the close-all-positions
 * panel. The constructor stores the item and subscribes to its Updated event. Each change then
 * flows through OnItemChanged and fireUpdate to every registered IItemListener. getValue supplies
 * raw per-column values for sorting and totals, while getColumnLabel turns the same columns into
 * display text. The static columns and columnTypes arrays give the per-column layout and
 * comparison type. Dispose detaches the event and clears the item, after which labels become empty
 * and values null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AccountSelection;
using com.TalnoNor.Trading.util;
using ApplicationHost = Charting.UserSession;

namespace App.Panels
{
    public partial class CloseAllPositionsPanel : UserControl, IDisposable, IDetailsPanelProvider
    {
        public partial class CloseAllPositionRow : Accounts.TableItemBase, ITableItem2.ITableItem, IDisposable
        {
            // ReSharper disable once TooManyDependencies
            public CloseAllPositionRow(OrderTypes.PositionBase baseOrderPosition,
                TradeHistory.SessionSettings settings, bool active, bool inIsOrder)
                : base(settings)
            {
                isChecked = true;
                listeners = new List<IItemListener>();
                item = baseOrderPosition;
                rowSettings = settings;
                // The row's initial mark comes from the active argument; CheckedState and column 0
                // reflect it.
                isChecked = active;
                isOrder = inIsOrder;
                // A null item is allowed: no event is attached, and every later getValue and
                // getColumnLabel call short-circuits to null or an empty label.
                if (baseOrderPosition != null)
                    baseOrderPosition.Updated += OnItemChanged;
            }

            /// <summary>Отправить событие изменения.</summary>
            private void OnItemChanged(object sender, EventArgs e)
            {
                // Any change raised by the underlying order or position is turned into a row
                // update for all listeners, so the table can redraw this row.
                fireUpdate();
            }
            /// <summary>
            /// Отправляет слушателям уведомления о том, что данная запись таблицы изменилась.
            /// </summary>
            public virtual void fireUpdate()
            {
                // Listeners are called in the order they were added; addItemListener guarantees
                // each appears once.
                for (var i = 0; i < listeners.Count; i++)
                    listeners[i].updateItem(this);
            }
            /// <value>
            /// Помечена ли запись таблицы.
            /// </value>
            public override CheckState CheckedState
            {
                // Only Checked and Unchecked are ever reported; the row never returns
                // Indeterminate.
                get => isChecked ? CheckState.Checked : CheckState.Unchecked;
                set
                {
                    // Any state other than Checked, including Indeterminate, clears the mark;
                    // listeners are notified even when the value did not change.
                    isChecked = value == CheckState.Checked;
                    fireUpdate();
                }
            }
            /// <summary>Освободить ресурсы.</summary>
            public void Dispose()
            {
                // A second Dispose call returns here, and clearing item makes the row report empty
                // labels and null values from then on.
                if (item == null) return;
                item.Updated -= OnItemChanged;
                item = null;
            }
            /// <value>
            /// Идентификатор записи таблицы.
            /// </value>
            public string ItemId => item.GetId();

            /// <summary>
            /// Вернуть количество полей, имеющихся у данной записи таблицы.
            /// </summary>
            /// <returns>Количество полей, имеющихся у данной записи таблицы.</returns>
            public int ColumnCount()
            {
                // The row always has the eleven columns declared in columns, which index 0 to 10
                // in getValue, getColumnLabel and columnTypes.
                return columns.Length;
            }
            /// <summary>Добавить слушатель.</summary>
            /// <param name="listener">Добавляемый слушатель.</param>
            public void addItemListener(IItemListener listener)
            {
                // Duplicate registrations are ignored, so one listener gets a single updateItem
                // per change.
                if (!listeners.Contains(listener))
                    listeners.Add(listener);
            }
            /// <summary>Удалить слушатель.</summary>
            /// <param name="listener">Удаляемый слушатель.</param>
            public void removeItemListener(IItemListener listener)
            {
                // Removing a listener that was never added does nothing.
                if (listeners.Contains(listener))
                    listeners.Remove(listener);
            }
            /// <summary>
            /// Вернуть строковое представление поля записи таблицы по его индексу,
            /// <param name="column">Индекс поля.</param>
            /// <param name="value">Выходной параметр, в него передается значение поля.</param>
            /// </summary>
            public string getColumnLabel(int column, out object value)
            {
                // With no item, the out value is null and the label empty for every column.
                if (item == null)
                {
                    value = null;
                    return "";
                }
                // The raw value is fetched first so the out parameter is set on every path below,
                // whatever the column.
                value = getValue(column);
                switch (column)
                {
                    case 0:
                        // Column 0 shows the boxed isChecked bool as its ToString text.
                        return value.ToString();
                    case 1:
                        // The label uses the instrument's DisplayName, while getValue returns the
                        // instrument's ToString for sorting.
                        return item.Instrument.DisplayName;
                    case 2:
                        return item.GetAccount().ToString();
                    case 3:
                        // Column 3's value is already converted by getValue: when quantities are
                        // not shown in lots it is quantity times LotSize, for example 2 lots of
                        // size 100 gives 200. FormatVolume then formats it using the lot flag and
                        // product category.
                        object _ = getValue(column);
                        return item != null
                                   ? global::Trading.Orders.LotLimits.FormatVolume(
                                       item.Instrument, (double)_, SessionSettings.IsQuantityInLots,
                                       item.ProductCategory)
                                   : (SessionSettings.IsQuantityInLots
                                          ? ((double)_).ToString()
                                          : ((double)_).ToString("N0"));

                    case 4:
                        // The open price is formatted by the instrument's own formatPrice.
                        return item.Instrument.formatPrice(item.GetOpenPrice(), true);
                    case 5:
                        return item.GetId();
                    case 6:
                        // The translation key is built from "general.trading." plus the side key.
                        // Positions (isOrder false) get an extra "position." segment, so the same
                        // side can have different text for orders and positions.
                        var resStr =
                            "general.trading.";
                        if (!isOrder) resStr += "position.";
                        return
                            global::Charting.Localization2.Translate(resStr +
                                Resources.AppTitles.GetSideKey(
                                    item.GetSide()));
                    case 7:
                        // Shows the open time already converted to local time by getValue.
                        return getValue(column).ToString();
                    case 8:
                        // Only Position2 items have an open value. It is formatted with the
                        // account's formatTruncatePrice, and every other item shows an empty cell.
                        return item is OrderTypes.Position2 ? item.GetAccount().formatTruncatePrice(((OrderTypes.Position2)item).GetOpenValue(true)) : "";
                    case 9:
                        {
                            // When the SL/TP function is allowed for the account, a protective
                            // order is named by its role on the order or position it is bound to.
                            // Otherwise the generic type name below is used.
                            if (item.GetConnection().Rules.IsAllowed("FUNCTION_SLTP",
                                item.GetAccount()))
                            {
                                var a = item as OrderTypes.ProtectiveOrder;
                                if (a != null)
                                {
                                    OrderTypes.PositionBase order = null;
                                    try
                                    {
                                        // The bound id is looked up among open orders first, then
                                        // among positions. Any exception is swallowed, leaving
                                        // order null so the code falls through to the generic
                                        // name.
                                        order =
                                            item.GetConnection().OpenOrdersCache.FindOrder(a.GetBoundPositionId());
                                        if (order == null)
                                        {
                                            order =
                                                item.GetConnection().OpenOrdersCache.FindPosition(
                                                    a.GetBoundPositionId());
                                        }
                                    }
                                    catch
                                    {

                                    }
                                    var inOrder = order as OrderTypes.Position2;
                                    if (inOrder != null)
                                    {
                                        // The partial-fill stop-loss check must come before the
                                        // plain stop-loss check, since both match the same id. In
                                        // the reverse order, partial-fill stops would always be
                                        // named OCO_SL.
                                        if (inOrder.GetStopLossOrder() != null && inOrder.GetStopLossOrder().GetId() == item.GetId() && inOrder.GetStopLossOrder().GetOrderType() == Instruments2.OrderType.OCO_SL_PARTIAL_FILL)
                                            return OrderTypes.OrderTypeMapper.GetOrderTypeName(Instruments2.OrderType.OCO_SL_PARTIAL_FILL, null);
                                        if (inOrder.GetStopLossOrder() != null && inOrder.GetStopLossOrder().GetId() == item.GetId())
                                            return OrderTypes.OrderTypeMapper.GetOrderTypeName(Instruments2.OrderType.OCO_SL, null);
                                        // An item matching neither leg of the bound order falls
                                        // through to the generic protective-order name below.
                                        if (inOrder.GetTakeProfitOrder() != null && inOrder.GetTakeProfitOrder().GetId() == item.GetId())
                                            return OrderTypes.OrderTypeMapper.GetOrderTypeName(Instruments2.OrderType.OCO_PL, null);
                                    }
                                }
                            }
                            // Fallback: a protective order is labelled with its own order type
                            // name. Any other item reaches the empty string after this block.
                            var b = item as OrderTypes.ProtectiveOrder;
                            if (b != null)
                                return OrderTypes.OrderTypeMapper.GetOrderTypeName(b.GetOrderType(), null);

                        }
                        return string.Empty;
                    case 10:
                        // The product type text combines the instrument info with the item's
                        // product category.
                        return CachedInstrument.FormatProductType(item.GetInstrumentInfo(), item.ProductCategory);
                    default:
                        // Indices outside 0 to 10 yield a null label; their out value is also null
                        // from getValue's default case.
                        return null;
                }
            }
            /// <summary>
            /// Вернуть тип поля записи таблицы по его индексу.
            /// </summary>
            /// <param name="columnIndex">Индекс поля.</param>
            /// <returns>Тип поля записи таблицы.</returns>
            public override QuickTableComparingType GetDataType(int columnIndex)
            {
                // Indices beyond columnTypes sort as DOUBLE instead of throwing.
                return columnIndex < columnTypes.Length ? columnTypes[columnIndex] : QuickTableComparingType.DOUBLE;
            }
            /// <summary>
            /// Вернуть оригинальное значение поля.
            /// </summary>
            /// <param name="column">Индекс поля.</param>
            /// <returns>Оригинальное значение поля.</returns>
            public object getValue(int column)
            {
                // Without an item every column's raw value is null, matching the empty labels in
                // getColumnLabel.
                if (item == null) return null;
                switch (column)
                {
                    case 0:
                        // Column 0's raw value is the mark itself, so sorting groups marked and
                        // unmarked rows.
                        return isChecked;
                    case 1:
                        return item.Instrument.ToString();
                    case 2:
                        return item.GetAccount().ToString();
                    case 3:
                        // When not in lots, the quantity is expressed in units: for example 3 lots
                        // with LotSize 1000 gives 3000. In lots it is returned unchanged.
                        return !SessionSettings.IsQuantityInLots ? item.GetQuantity() * item.GetInstrumentInfo().LotSize : item.GetQuantity();
                    case 4:
                        return item.GetOpenPrice();
                    case 5:
                        return item.GetId();
                    case 6:
                        // The side word (buy/sell), with the expiry and strike for an option.
                        return item.GetDescription(true, false, null);
                    case 7:
                        // The open time is converted to local time using the session settings and
                        // the item's connection.
                        return SessionSettings.ToLocalTime(item.GetOpenTime(), item.GetConnection());
                    case 8:
                        {
                            var ipp = item as OrderTypes.Position2;
                            // The open value follows the session's account-currency setting.
                            // Non-Position2 items return 0.0, which keeps column 8 numeric for
                            // DOUBLE sorting and totals.
                            if (ipp != null) return ipp.GetOpenValue(global::Charting.UserSession.Current.ShowInAccountCurrency);
                        }
                        return 0.0d;
                    case 9:
                        var oco = item as OrderTypes.ProtectiveOrder;
                        // Protective orders yield their type name as a string; other items yield
                        // the boxed int -1.
                        return oco != null ? (object)OrderTypes.OrderTypeMapper.GetOrderTypeName(oco.GetOrderType(), null) : -1;
                    case 10:
                        // Column 10's raw value is the product category, while its label is the
                        // formatted product type.
                        return item.ProductCategory;
                    default:
                        return null;
                }
            }
            /// <summary>
            /// Параметры отображения указанного поля.
            /// </summary>
            /// <param name="i">Индекс поля.</param>
            /// <returns>Параметры отображения указанного поля.</returns>
            public ColumnParams GetColumnParams(int i)
            {
                ColumnParams col = columns[i];
                // Basis, PositionNo, DateTime and ProfitLoss (indices 4, 5, 7, 8) are hidden
                // exactly when FIFO positions are allowed, and shown otherwise. Other columns keep
                // their declared settings. An index outside 0 to 10 throws
                // IndexOutOfRangeException.
                if (i == 4 || i == 5 || i == 7 || i == 8)
                {
                    col.Hidden =
                           global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_FIFO_POSITIONS");
                }

                return col;
            }
            /// <summary>
            /// Отформатировать числовое значение с учетом колонки.
            /// </summary>
            /// <param name="result">Число, которое необходимо форматировать в строку.</param>
            /// <param name="column">Колонка, с учетом настроек которой необходимо форматировать.</param>
            /// <returns>Строка содержащая отформатированное число.</returns>
            public override string FormatTotal(double result, int column)
            {
                // Only the ProfitLoss total (column 8) gets a currency suffix after a space. When
                // ShowInAccountCurrency is set, it uses the first filtered account's currency;
                // otherwise it uses the session's base currency.
                string resultString = base.FormatTotal(result, column);
                if (column == 8)
                {
                    ApplicationHost settings =
                        global::Charting.UserSession.Current;
                    return resultString + ' ' + (settings.ShowInAccountCurrency
                               ? settings.DCache.AccountCache.GetFilteredAccounts(true, true, false)[0]
                                     .Currency
                               : settings.DCache.BaseCurrency);
                }
                return resultString;

            }
            /// <value>
            /// Массив параметров отображения полей.
            /// </value>
            private static readonly ColumnParams[] columns =
                {
                    new ColumnParams("screen.CloseAllPosition.column.marked", 50, ColumnAlignment.DATA_CELL,
                               false, true, false, false, false, 0.0d, 30, ColumnAlignment2.NO, true),
                    new ColumnParams("screen.CloseAllPosition.column.instrument", 70, ColumnAlignment.DATA_CELL,
                               false, true, true, false, false, 0.0d, 30, ColumnAlignment2.NO, true),
                    new ColumnParams("screen.CloseAllPosition.column.account", 70, ColumnAlignment.DATA_CELL,
                                false, true, true, false, false, 0.0d, 30, ColumnAlignment2.NO, true),
                    new ColumnParams("screen.CloseAllPosition.column.quantity", 70, ColumnAlignment.EDIT_AMOUNT,
                               true, true, false, false, false, 0.0d, 30, ColumnAlignment2.NO, true),
                      new ColumnParams("screen.CloseAllPosition.column.basis", 70, ColumnAlignment.EDIT_AMOUNT,
                               false, true, false, false, false, 0.0d, 30, ColumnAlignment2.NO, true),
                    new ColumnParams("screen.CloseAllPosition.column.PositionNo", 70, ColumnAlignment.DATA_CELL,
                               false, true, false, false, false, 0.0d, 30, ColumnAlignment2.NO, true),
                    new ColumnParams("screen.CloseAllPosition.column.operation", 70, ColumnAlignment.DATA_CELL,
                               false, true, true, false, false, 0.0d, 30, ColumnAlignment2.NO, true),
                    new ColumnParams("screen.CloseAllPosition.column.DateTime", 70, ColumnAlignment.NUMERIC_DATA_CELL,
                               false, true, false, false, false, 0.0d, 30, ColumnAlignment2.NO, true),
                       new ColumnParams("screen.CloseAllPosition.column.ProfitLoss", 70, ColumnAlignment.EDIT_AMOUNT,
                               true, true, false, false, false, 0.0d, 30, ColumnAlignment2.NO, true),
                     new ColumnParams("screen.CloseAllPosition.column.orderType", 70, ColumnAlignment.DATA_CELL,
                               false, true, true, false, false, 0.0d, 30, ColumnAlignment2.NO, true),
                      new ColumnParams("screen.CloseAllPosition.column.productType", 70, ColumnAlignment.DATA_CELL,
                               false, true, true, false, false, 0.0d, 30, ColumnAlignment2.NO, true)
                };
            /// <value>
            /// Массив типов полей таблицы для сортировки.
            /// </value>
            private static readonly QuickTableComparingType[] columnTypes = new[] { QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.INT, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.STRING };
        }
    }
}
