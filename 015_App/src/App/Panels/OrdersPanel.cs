/*
 * Shows an orders table limited to one strategy account. Assigning OrderSource repopulates the
 * table, and GetOrdersList asks that account's data cache for its orders. The add-order handler is
 * overridden to do nothing, so the only other way to add a row is OnOrderMessage. It looks the
 * order up in the session's open-orders cache and calls the base handler directly. The constructor
 * turns off the header, toolbar, status bar, linking, copy and print, and the copy-panel menu item
 * is hidden.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using Core2;
using Instruments2;
using Performance;

using TradeItem = OrderTypes.PositionBase;
using AccountDataCache = TradeHistory.IOrderBook;
using IPerformAccount = Performance.IAccountPerformItems;
namespace App.Panels
{
    // 
    // Summary:
    //     Summary of working Orders
    public class OrdersPanel : Positions.OrdersPanel
    {
        private IAccountPerformItems orderSource;

        public IAccountPerformItems OrderSource
        {
            get
            {
                return orderSource;
            }
            set
            {
                // Every assignment repopulates, including null, which leaves the table empty.
                orderSource = value;
                populate();
            }
        }

        public OrdersPanel()
            : base(AppContext.Instance)
        {
            HasHeader = (ShowToolBar = false);
            AllowLinking = false;
            AllowCopy = false;
            AllowPrintMenuPoint = false;
            IsInitialized = false;
            ShowStatusBar = false;
            // Column index 29 is hidden only when there are at least 30 columns.
            if (PositionStore != null && PositionStore.tableColumns != null && PositionStore.tableColumns.Count > 29)
            {
                PositionStore.tableColumns[29].Hidden = true;
            }
        }

        public override void destroy()
        {
            // With the reference cleared, any later GetOrdersList call returns an empty list.
            orderSource = null;
            base.destroy();
        }

        public void OnOrderMessage(Indicators.IScriptRuntime sender, OpenOrderMessage message)
        {
            if (message == null || FeatureToggles == null)
            {
                return;
            }

            OrderTypes.ProtectiveOrder order = global::Charting.UserSession.Current.DCache.OpenOrdersCache.FindOrder(message.OrderNumber);
            if (order != null)
            {
                // The explicit base call reaches the real handler, because this class's override
                // is empty.
                base.BaseDataCache_AddOrderEvent(order.GetDataCache(), order);
            }
        }

        protected override List<OrderTypes.ProtectiveOrder> GetOrdersList(bool activeOnly)
        {
            if (orderSource == null)
            {
                return new List<OrderTypes.ProtectiveOrder>();
            }

            // Falls back to an empty list when the account has no data cache or GetOrders returns
            // null. The cast throws if BusinessObject is not a DataCacheBusinessObject.
            return ((DataCacheBusinessObject)orderSource.BusinessObject).FDataCache?.OpenOrdersCache.GetOrders(
                orderSource, true) ?? new List<OrderTypes.ProtectiveOrder>();
        }

        public override void preparePopup()
        {
            base.preparePopup();
            if (PopupMenu != null)
            {
                ToolStripMenuItem menuItem = GetMenuCommandById("panel.copypanel");
                if (menuItem != null)
                {
                    menuItem.Visible = false;
                    // The separators in the hidden item's drop-down are updated once it is hidden.
                    ChartActionToolStrip.UpdateSeparators(menuItem.DropDownItems);
                }
            }
        }
        /// <summary>
        /// Ignores every add-order event the data cache raises, which leaves OnOrderMessage as the
        /// path for new rows.
        /// </summary>
        protected override void BaseDataCache_AddOrderEvent(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
        {
        }

        public override string ToString()
        {
            return "TSL_ORDERSPANEL";
        }
    }
}
