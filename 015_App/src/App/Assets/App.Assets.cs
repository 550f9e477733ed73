/*
 * Defines two row types for quick tables: a fixed two-column name and percent row, and a per-asset
 * row that reads an account's asset data and an instrument's last price. Both return raw cell
 * values from getValue, and getColumnLabel calls getValue first and then formats the result by
 * column. The asset row keeps a cached AssetDataInfo that RefreshAssetInfo reloads from the
 * account. Account snapshot changes for the same asset, and selected quote messages, reach
 * registered item listeners through fireUpdate. Dispose stops further notifications and detaches
 * the quote subscription and the account handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using HotKeys;

namespace App.Assets
{
    /// <summary>
    /// Read-only two-column row: column 0 is the name and column 1 the percentage. Its listener
    /// methods do nothing, so the row never pushes updates.
    /// </summary>
    internal class PointTableItem : AccountsPanel.ItemBase, Contracts.IQuickTableItem
    {
        /// <summary>
        /// Sort type per column; GetDataType treats any index past this array as DOUBLE.
        /// </summary>
        private static readonly QuickTableComparingType[] _dataTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.STRING,
            QuickTableComparingType.DOUBLE
        };

        /// <summary>
        /// Header definitions; their count is the row's column count.
        /// </summary>
        private static readonly ColumnParams[] _headers = new ColumnParams[]
        {
            new ColumnParams("panel.newAccountPerformance.TradePopulation.Name", 40, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.newAccountPerformance.TradePopulation.Percent", 30, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true)
        };

        private string _name;
        private double _percent;

        public string ItemName
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public double Percent
        {
            get
            {
                return _percent;
            }
            set
            {
                _percent = value;
            }
        }

        /// <summary>
        /// Chains to the private constructor first, so the base receives the current user's cache
        /// before name and percent are set.
        /// </summary>
        public PointTableItem(string name, double percent)
            : this()
        {
            this.ItemName = name;
            this.Percent = percent;
        }
        private PointTableItem()
            : base(AppContext2.AppContext.CurrentUser().Cache())
        {
        }

        /// <summary>
        /// Any column index of 2 or more is treated as DOUBLE rather than rejected.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < _dataTypes.Length)
            {
                return _dataTypes[columnIndex];
            }
            return QuickTableComparingType.DOUBLE;
        }

        public string ItemId
        {
            get
            {
                // Derived from GetHashCode, so the id follows this object's hash rather than its
                // name or percent, and distinct rows are not guaranteed distinct ids.
                return GetHashCode().ToString();
            }
        }

        public int ColumnCount()
        {

            return _headers.Length;

        }

        /// <summary>
        /// No-op: this row keeps no listener list, so registrations are dropped.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// value receives the raw cell. Column 1 uses the N format plus a percent sign, so 12.5
        /// gives "12.50%" under a culture with a period decimal separator; other columns use
        /// ToString.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            if (column == 1)
            {
                return string.Format("{0:N}", value) + "%";
            }
            return value.ToString();
        }

        /// <summary>
        /// Only columns 0 and 1 exist; any other index throws NotSupportedException, which
        /// getColumnLabel passes on to its caller.
        /// </summary>
        public object getValue(int column)
        {
            if (column == 0)
            {
                return _name;
            }
            if (column == 1)
            {
                return this._percent;
            }
            throw new NotSupportedException(string.Format("PointTableItem::getValue invalid index : {0}", column));
        }
        /// <summary>
        /// No range check: an index outside the header array throws IndexOutOfRangeException.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return _headers[i];
        }
    }





    /// <summary>
    /// One row per asset of an account. Values come from the Asset, the cached AssetDataInfo and
    /// the Instrument, so columns backed by assetInfo need RefreshAssetInfo to have run first.
    /// </summary>
    public class AssetTableItem : AccountsPanel.ItemBase, Contracts.IQuickTableItem, IQuoteListener, IQuickTableModel, IDisposable
    {
        private static int _idCounter = 0;

        /// <summary>
        /// Column definitions in display order; the array index is the column index used by
        /// getValue, getColumnLabel and GetDataType.
        /// </summary>
        private static readonly ColumnParams[] _spreadHeaders = new ColumnParams[]
        {
            new ColumnParams("panel.Assets.QuickTable.Column.Account", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.AssetName", 100, ColumnAlignment.Left, false, true, false, false, true, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.DefaultSymbol", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.ExchangeTrading", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.StartDayQty", 100, ColumnAlignment.Right, false, true, false, false, true, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.StartDayQtyMargin", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.LiquidityRate", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.Assets.QuickTable.Column.TodayTradedQty", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.AvailableQtySell", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.CurrentPrice", 100, ColumnAlignment.Right, false, true, false, false, false, -1d, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.Assets.QuickTable.Column.CurrentValueSell", 100, ColumnAlignment.Right, false, true, false, false, false, -1d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.SellAsset", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.CurrentQty", 100, ColumnAlignment.Right, false, true, false, false, false, -1d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.CurrentValue", 100, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.Assets.QuickTable.Column.SellExchange", 100, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true)
        };

        /// <summary>
        /// Header keys in menu order. GetMenuIndex returns a header's position here, and this order
        /// differs from the column order from index 11 on: SellExchange is column 14 but menu index
        /// 11, and SellAsset is column 11 but menu index 12.
        /// </summary>
        private static readonly List<string> _headers = new List<string>()
        {
            "panel.Assets.QuickTable.Column.Account",
            "panel.Assets.QuickTable.Column.AssetName",
            "panel.Assets.QuickTable.Column.DefaultSymbol",
            "panel.Assets.QuickTable.Column.ExchangeTrading",
            "panel.Assets.QuickTable.Column.StartDayQty",
            "panel.Assets.QuickTable.Column.StartDayQtyMargin",
            "panel.Assets.QuickTable.Column.LiquidityRate",
            "panel.Assets.QuickTable.Column.TodayTradedQty",
            "panel.Assets.QuickTable.Column.AvailableQtySell",
            "panel.Assets.QuickTable.Column.CurrentPrice",
            "panel.Assets.QuickTable.Column.CurrentValueSell",
            "panel.Assets.QuickTable.Column.SellExchange",
            "panel.Assets.QuickTable.Column.SellAsset",
            "panel.Assets.QuickTable.Column.CurrentQty",
            "panel.Assets.QuickTable.Column.CurrentValue"
        };

        private Instrument2 _instr;
        private string _sellExchange;
        private string _id;
        private Account _account;
        private Asset _asset;
        private AssetDataInfo assetInfo;
        private List<IItemListener> _listeners;
        /// <summary>
        /// Next menu index for a header not found in _headers; it starts at 0 for each row and
        /// grows by one per such lookup.
        /// </summary>
        private int _totalMenuIndexesCounter;

        public Instrument2 Instrument
        {
            get
            {
                return _instr;
            }
            private set
            {
                _instr = value;
            }
        }

        public string SellExchange
        {
            get
            {
                // Lazily defaults to the asset's first sell exchange. If the asset lists none, the
                // value stays null, so the lookup repeats on every read until a non-empty value is
                // set.
                if (string.IsNullOrEmpty(_sellExchange))
                {
                    _sellExchange = _asset.SellExchanges.FirstOrDefault();
                }
                return _sellExchange;
            }
            set
            {
                _sellExchange = value;
            }
        }

        public string ItemId
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// Snapshots of other assets are ignored by reference comparison. For this asset the cached
        /// info is reloaded before listeners are told, so they read the new values.
        /// </summary>
        private void OnAssetSnapshotChanged(Asset asset)
        {
            if (_asset != asset) return;
            RefreshAssetInfo();
            this.fireUpdate();
        }

        /// <summary>
        /// Without an account this does nothing and leaves the previous assetInfo in place.
        /// </summary>
        public void RefreshAssetInfo()
        {
            if (_account != null)
            {
                assetInfo = _account.GetAssetDataInfoByName(_asset.Name);
            }
        }

        /// <summary>
        /// NaN when there is no instrument; getColumnLabel turns NaN into the localized N/A text.
        /// </summary>
        private double price
        {
            get
            {
                if (_instr == null) return double.NaN;
                return _instr.Level1.getLastPrice(_account);
            }
        }
        public bool NeedSortMenu => true;
        /// <summary>
        /// Null messages are ignored, and only message types 1, 4 and 32 trigger a row update. The
        /// row does not read anything else from the message.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            if (message == null) return;
            if (message.Type == 1 || message.Type == 4 || message.Type == 32)
            {
                this.fireUpdate();
            }
        }

        /// <summary>
        /// Skipped after Dispose, so late quotes or snapshots do not reach listeners. Listeners are
        /// called in registration order.
        /// </summary>
        public override void fireUpdate()
        {
            if (_disposed) return;
            for (var i = 0; i < _listeners.Count; i++)
            {
                _listeners[i].updateItem(this);
            }
        }

        /// <summary>
        /// The disposed flag is set first, so any update that arrives during teardown is dropped.
        /// The unsubscribe mask matches the one SubscribeInstrument uses.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            UnsubscribeInstrument(_instr);
            if (_account != null)
            {
                _account.OnUpdateInfoData -= OnAssetSnapshotChanged;
            }

        }
        /// <summary>
        /// Listens for Level1, trade and summary events; a null instrument is ignored.
        /// </summary>
        private void SubscribeInstrument(Instrument2 instr)
        {
            if (instr != null)
            {
                instr.SubscribeListener(this, AppContext2.QuoteEvent.Level1 | AppContext2.QuoteEvent.Trade | AppContext2.QuoteEvent.Summary);
            }
        }

        private void UnsubscribeInstrument(Instrument2 instr)
        {
            if (instr != null)
            {
                instr.UnsubscribeListener(this, AppContext2.QuoteEvent.Level1 | AppContext2.QuoteEvent.Trade | AppContext2.QuoteEvent.Summary);
            }
        }

        /// <summary>
        /// Columns 2 and 3 return null when there is no instrument. Columns 4, 5, 7, 8, 10, 12 and
        /// 13 read assetInfo. Column 11 and any unknown index fall through to null.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                default:
                    break;
                case 0:
                    return _account.AccountLogin;
                case 1:
                    return _asset.Name;
                case 2:
                    if (Instrument == null) return null;
                    return NumberFormat.ToDisplayString(Instrument.DisplayName);
                case 3:
                    if (Instrument == null) return null;
                    return Instrument.TradingExchange;
                case 4:
                    return assetInfo._FreezeAmountBegin;
                case 5:
                    return assetInfo._FreezeMarginBegin;
                case 6:
                    return _asset.LiquidityRate;
                case 7:
                    return assetInfo._TradeAmountBuy;
                case 8:
                    return assetInfo.getAvailableTradeBuy();
                case 9:
                    double val9 = this.price;
                    return val9;
                case 10:
                    // Computed by assetInfo.Summ from the column 8 quantity, the instrument and
                    // the account; getColumnLabel shows a result of -1 as N/A.
                    return assetInfo.Summ(assetInfo.getAvailableTradeBuy(), Instrument, _account);
                case 12:
                    return assetInfo.getAvailableTradeSell();
                case 13:
                    return assetInfo.Summ(assetInfo.getAvailableTradeSell(), Instrument, _account);
                case 14:
                    return SellExchange;
            }
            return null;
        }

        /// <summary>
        /// dval stays 0 unless the value is a boxed double. Columns 7, 8 and 12 are rounded with
        /// the asset's MinChange, or 1 when there is no asset. Column 9 uses the instrument's price
        /// format, and columns 10 and 13 use the format of the account's default balance asset. All
        /// other columns use ToString, or an empty string for null.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            double dval;

            dval = 0;
            if (value is double)
            {
                dval = (double)value;
            }
            switch (column)
            {
                default:
                    if (value != null)
                    {
                        return value.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                // Columns 7 and 8 leave the switch and reach the rounding that follows it.
                case 7: break;
                case 8: break;
                case 12:
                    {
                        return Utils.round(dval, _asset?.MinChange ?? 1).ToString();
                    }
                case 9:
                    {
                        if (double.IsNaN(dval))
                        {
                            return Localization.Localizer.Localize("general.N_A");
                        }
                        else
                        {
                            return Instrument.formatPrice(dval, true);
                        }
                    }
                case 10:
                case 13:
                    if (dval == -1)
                    {
                        return Localization.Localizer.Localize("general.N_A");
                    }
                    return _account.assetBalanceDefault.Asset.formatPrice(dval);
            }

            return Utils.round(dval, _asset?.MinChange ?? 1).ToString();
        }

        /// <summary>
        /// Duplicate registrations are ignored, so each listener is notified once per update.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (_listeners.Contains(listener))
            {
                _listeners.Remove(listener);
            }
        }

        public int ColumnCount()
        {
            return (_spreadHeaders).Length;
        }
        /// <summary>
        /// Sets the menu index for the column's header before returning the definition.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            var column = _spreadHeaders[i];
            column.Menu = GetMenuIndex(column.Header);
            return column;
        }

        /// <summary>
        /// Column 14 and any index outside 0 to 13 take the base class type.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            switch (columnIndex)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 11:
                    return QuickTableComparingType.STRING;
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 12:
                case 13:
                    return QuickTableComparingType.DOUBLE;
                default:
                    return base.GetDataType(columnIndex);
            }
        }

        public int GetMenuIndex(string headerKey)
        {
            if (_headers.Contains(headerKey))
            {
                return _headers.IndexOf(headerKey);
            }
            else
            {
                return _totalMenuIndexesCounter++;
            }
        }

        /// <summary>
        /// This row reports no current account and no current instrument to the base class; both
        /// overrides return null.
        /// </summary>
        public override Account GetCurrentAccount()
        {
            return null;
        }

        public override Instrument2 GetCurrentInstrument()
        {
            return null;
        }
    }
}
