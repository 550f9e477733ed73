/*
 * Shows one order as a row of a ten-column preview table: active flag, symbol, trading exchange,
 * side, current price, quantity, account, user login, product type and a remove column. The full
 * constructor copies the order's quantity and product type and subscribes the item to the
 * instrument's quotes. Each quote and each change of checked state is pushed to the registered
 * listeners through fireUpdate. getValue and getColumnLabel use the same column numbering as the
 * static column parameter and data type arrays. ConfigureRow styles the cells of a table row that
 * holds such an item, and Dispose ends the quote subscription.
 */
using App.PortfolioManagement.Orders;
using OrderEntry;
using AccountSelection;
using Accounts;
using QuickTableControls;
using System;
using System.Collections.Generic;
using Core2;
using Resources;
using Instruments2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace App.PortfolioManagement.Orders
{
    class OrdersPreviewItem : TableItemBase, ITableItem2.ITableItem, IQuoteListener, IDisposable
    {
        /// <summary>
        /// Listeners told of every update; addItemListener keeps each listener in the list at most
        /// once.
        /// </summary>
        private List<IItemListener> listeners;
        private GAIB instrument;
        private Account account;
        private bool isChecked;
        private double quantity;
        private ProductType productType;
        private IOrderData orderData;
        /// <summary>
        /// Per-item id from the static counter; stays null for items built with the parameterless
        /// constructor.
        /// </summary>
        private string itemId;
        /// <summary>
        /// Shared by all instances and bumped once per full constructor call, so ids start at "1"
        /// and are not reused within a process.
        /// </summary>
        private static int idCounter;
        /// <summary>
        /// Sort type per column, indexed by the same column numbers as columnParams and the
        /// getValue switch; only the current price (4) and quantity (5) columns compare as numbers.
        /// </summary>
        private static readonly QuickTableComparingType[] dataTypes;
        private static readonly ColumnParams[] columnParams;

        static OrdersPreviewItem()
        {
            idCounter = 0;
            // Ten entries, one per column; GetDataType indexes this directly, so a column index
            // outside 0–9 throws.
            dataTypes = new QuickTableComparingType[]
            {
                QuickTableComparingType.String,
                QuickTableComparingType.String,
                QuickTableComparingType.String,
                QuickTableComparingType.String,
                QuickTableComparingType.Double,
                QuickTableComparingType.Double,
                QuickTableComparingType.String,
                QuickTableComparingType.String,
                QuickTableComparingType.String,
                QuickTableComparingType.String
            };
            // The first argument of each entry is a localization key for the column header; the
            // order of entries defines the column numbers used by every switch in this class.
            columnParams = new ColumnParams[]
            {
                new ColumnParams("screen.PortfolioManagement.OrdersPreview.TableItem.Active", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("screen.PortfolioManagement.OrdersPreview.TableItem.Symbol", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Symbol, true),
                new ColumnParams("screen.PortfolioManagement.OrdersPreview.TableItem.TradingExchange", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("screen.PortfolioManagement.OrdersPreview.TableItem.Side", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("screen.PortfolioManagement.OrdersPreview.TableItem.CurrentPrice", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("screen.PortfolioManagement.OrdersPreview.TableItem.Quantity", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("screen.PortfolioManagement.OrdersPreview.TableItem.Account", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("screen.PortfolioManagement.OrdersPreview.TableItem.UserLogin", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("screen.PortfolioManagement.OrdersPreview.TableItem.ProductType", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
                new ColumnParams("screen.PortfolioManagement.OrdersPreview.TableItem.Remove", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, true)
            };
        }

        public GAIB Instrument { get { return instrument; } private set { instrument = value; } }
        public Account Account { get { return account; } private set { account = value; } }
        public bool IsChecked { get { return isChecked; } set { isChecked = value; } }
        public double Quantity { get { return quantity; } set { quantity = value; } }
        public ProductType ProductType { get { return productType; } private set { productType = value; } }
        public IOrderData OrderData { get { return orderData; } private set { orderData = value; } }

        /// <summary>
        /// Leaves itemId, order data, account and instrument unset and subscribes to nothing, so
        /// the column methods cannot be used on such an item.
        /// </summary>
        public OrdersPreviewItem() : base(null)
        {
            listeners = new List<IItemListener>();
            // New rows start checked, so every previewed order is active until the user clears it.
            isChecked = true;
        }

        /// <summary>
        /// orderData is dereferenced here and must not be null; instrument may be null, in which
        /// case no quote subscription is made.
        /// </summary>
        public OrdersPreviewItem(IOrderData orderData, Account account, GAIB instrument, SessionSettings sessionSettings) : base(sessionSettings)
        {
            listeners = new List<IItemListener>();
            isChecked = true;
            idCounter++;
            itemId = (idCounter).ToString();

            OrderData = orderData;
            Account = account;
            Instrument = instrument;
            // Quantity is taken once from the order data; later edits go through the Quantity
            // setter and do not change the order data.
            Quantity = orderData.__n2f8dacb0ce92d9fac07219d6();
            ProductType = orderData.__n867c9f4f202553861135ad0a();

            // Registers this item for quotes on the instrument; Dispose must remove the same pane
            // and mode registration or newQuote keeps firing.
            Instrument?.SubscribeListener(this, ChartPane.OrdersPreview, QuoteSubscriptionMode.Default, true);
        }

        public string ItemId => itemId;

        public void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }
        public int ColumnCount()
        {
            return columnParams.Length;
        }

        /// <summary>
        /// Returns the display text and gives the raw sort value through value, taken from getValue
        /// first, so both always refer to the same column.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return Instrument.DisplayName;
                case 2:
                    return Instrument.TradingExchange;
                case 3:
                    return Localizer.GetString("general.trading." + AppTitles.__n49f9b55b13f8b10258ed3e51(OrderData.__n02d17ee507ca301f3b7244d9()));
                case 4:
                    return Instrument.formatPrice(OrderData.__n6f52a8b3e53f75240b006b37(), true);
                case 5:
                    // The check is written as "not greater than zero" so zero, negative and NaN
                    // quantities all show the N/A text instead of a formatted number.
                    if (!((double)value > 0d))
                    {
                        return Localizer.GetString("general.N_A");
                    }
                    // value here is the quantity from getValue, already scaled by lot size when
                    // the Calculations flag is false.
                    return PriceFormatter.__ne993a624a5a629bd167f922b(Instrument, (double)value, Calculations.__n2e956e9cfed586ad4f1a10a1(), ProductType);
                case 6:
                    return Account.AccountLogin;
                case 7:
                    return Account.UserLogin;
                case 8:
                    return InstrumentFormatter.wwIB(Instrument, OrderData.__n867c9f4f202553861135ad0a());
                case 9:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        /// <summary>
        /// Supplies the raw value used for sorting; its types match dataTypes (a bool for column 0,
        /// doubles for columns 4 and 5, strings otherwise).
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return IsChecked;
                case 1:
                    return Instrument.DisplayName;
                case 2:
                    return Instrument.TradingExchange;
                case 3:
                    return Localizer.GetString("general.trading." + AppTitles.__n49f9b55b13f8b10258ed3e51(OrderData.__n02d17ee507ca301f3b7244d9()));
                case 4:
                    return OrderData.__n6f52a8b3e53f75240b006b37();
                case 5:
                    // When the Calculations flag is false the order quantity is converted to
                    // units; for example a Quantity of 3 with LotSize 100 gives 300.
                    return Calculations.__n2e956e9cfed586ad4f1a10a1() ? Quantity : Quantity * Instrument.LotSize;
                case 6:
                    return Account.AccountLogin;
                case 7:
                    return Account.UserLogin;
                case 8:
                    return InstrumentFormatter.wwIB(Instrument, OrderData.__n867c9f4f202553861135ad0a());
                case 9:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }

        public void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Maps the bool flag to and from the table's check state; in the setter only Checked
        /// counts as true, so Indeterminate clears the flag.
        /// </summary>
        public override System.Windows.Forms.CheckState CheckedState
        {
            get
            {
                return IsChecked ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
            }
            set
            {
                IsChecked = value == System.Windows.Forms.CheckState.Checked;
                // Tells the listeners right away so the table redraws the checkbox.
                fireUpdate();
            }
        }

        /// <summary>
        /// Calls each listener in list order, passing this item.
        /// </summary>
        public override void fireUpdate()
        {
            for (int i = 0; i < listeners.Count; i++)
            {
                listeners[i].updateItem(this);
            }
        }

        /// <summary>
        /// Applies per-cell styles to a row whose item is an OrdersPreviewItem; rows with other
        /// items, or a null row, are left untouched.
        /// </summary>
        public static void ConfigureRow(TableRow row, QuickTable quickTable)
        {
            OrdersPreviewItem orderPreviewTable = row?.rjr as OrdersPreviewItem;
            if (orderPreviewTable == null)
            {
                return;
            }
            GAIB instrument = orderPreviewTable.Instrument;
            ProductType productType = orderPreviewTable.ProductType;
            Account account = orderPreviewTable.Account;
            // Only columns 0, 5 and 9 get a new style; all other cells keep whatever style they
            // already had.
            for (int i = 0; i < quickTable.tableColumns.Count; i++)
            {
                CellStyle cell = null;
                switch (i)
                {
                    case 0:
                        cell = new CellStyle();
                        cell.rgp = 4;
                        break;
                    case 5:
                        cell = new CellStyle();
                        cell.rgp = 1;
                        // The quantity cell's two bounds come from the price formatter for this
                        // instrument, account and product type, converted to decimal for the cell.
                        decimal newMin = (decimal)PriceFormatter.FwMB(instrument, account, productType);
                        decimal newMax = (decimal)PriceFormatter.FgMB(instrument, account, productType);
                        cell.rgt = newMin;
                        cell.rgu = newMax;
                        cell.rgw = PriceFormatter.EQMB(instrument, Core2.AppContext.AppSession().__nd5c86dd62025526d7412c49e().__n2e956e9cfed586ad4f1a10a1(), productType, account);
                        cell.rgv = (decimal)PriceFormatter.EgMB(instrument, productType, account);
                        // Mirrors getValue: when the session's flag is false the value is
                        // multiplied by the lot size, so it is in the same units as the displayed
                        // quantity.
                        if (!Core2.AppContext.AppSession().__nd5c86dd62025526d7412c49e().__n2e956e9cfed586ad4f1a10a1())
                            cell.rgv *= (decimal)instrument.LotSize;
                        break;
                    case 9:
                        cell = new CellStyle();
                        cell.rgp = 174;
                        // The remove cell gets a normal and a hover icon from the current theme.
                        cell.rhi = Core2.AppContext2.Current2().ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                        cell.rhj = Core2.AppContext2.Current2().ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                        row.rjl[i, true].avxf = false;
                        row.rjl[i, true].qwy = cell;
                        break;
                }
                // Shared step that attaches the style chosen in the switch to the row's cell for
                // column i.
                if (cell != null)
                {
                    row.rjl[i, true].avxf = false;
                    row.rjl[i, true].qwy = cell;
                }
            }
        }
        /// <summary>
        /// Indexes dataTypes directly; columnIndex must be in 0–9.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return dataTypes[columnIndex];
        }

        #region Tables events  
        /// <summary>
        /// Any quote for the subscribed instrument triggers a full item update, so the current
        /// price column refreshes with each quote.
        /// </summary>
        public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {
            fireUpdate();
        } 
        #endregion Tables events

        #region IDisposable Support
        /// <summary>
        /// Safe to call when the instrument is null; it removes only the quote registration made in
        /// the constructor and leaves the listener list as it is.
        /// </summary>
        public void Dispose()
        {
            Instrument?.UnsubscribeListener(this, ChartPane.OrdersPreview, QuoteSubscriptionMode.Default);
        }
        #endregion
    }
}
