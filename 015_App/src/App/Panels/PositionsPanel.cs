/*
 * Shows a positions table for one strategy account, listing its open positions and then its closed
 * ones. Assigning PositionSource repopulates the table. The add-position handler is overridden to
 * do nothing, so new rows come through OnPositionMessage. It finds the position by id in the
 * session's open-orders cache and hands it to the base handler. The constructor turns off the
 * header, toolbar, status bar, linking, copy and print and hides one column, and the popup hides
 * the copy-panel item.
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
    //     Positions panel
    public class PositionsPanel : Positions.PositionsPanel
    {
        private IAccountPerformItems positionSource;

        public IAccountPerformItems PositionSource
        {
            get
            {
                return positionSource;
            }
            set
            {
                positionSource = value;
                // Every assignment repopulates, and null gives an empty table.
                populate();
            }
        }

        public void OnPositionMessage(Indicators.IScriptRuntime sender, PositionMessage message)
        {
            if (message == null || FeatureToggles == null)
            {
                return;
            }

            // An id that is not found in the cache adds nothing.
            OrderTypes.Position2 position = global::Charting.UserSession.Current.DCache.OpenOrdersCache.FindPositionById(message.PositionId);
            if (position != null)
            {
                // The explicit base call bypasses this class's empty override.
                base.BaseDataCache_AddPositionEvent(position.GetDataCache(), position);
            }
        }
        public PositionsPanel()
            : base(AppContext.Instance, true)
        {
            HasHeader = (ShowToolBar = false);
            AllowLinking = false;
            AllowCopy = false;
            AllowPrintMenuPoint = false;
            IsInitialized = false;
            ShowStatusBar = false;
            if (PositionStore != null && PositionStore.tableColumns != null && PositionStore.tableColumns.Count > 25)
            {
                // Column index 25 is hidden only when there are at least 26 columns.
                PositionStore.tableColumns[25].Hidden = true;
            }
        }

        protected override List<OrderTypes.Position2> GetPositionList()
        {
            if (positionSource != null)
            {
                AccountDataCache cache = ((DataCacheBusinessObject)positionSource.BusinessObject).FDataCache?.OpenOrdersCache;

                List<OrderTypes.Position2> list = cache.GetOpenPositions(positionSource);
                List<OrderTypes.Position2> collection = cache.GetClosedPositions(positionSource);
                // Example: two open and three closed positions give five rows, with the open ones
                // first.
                list.AddRange(collection);
                return list;
            }

            // With no source the table is empty.
            return new List<OrderTypes.Position2>();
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
                    ChartActionToolStrip.UpdateSeparators(menuItem.DropDownItems);
                }
            }
        }

        /// <summary>
        /// Ignores every add-position event raised by the data cache.
        /// </summary>
        protected override void BaseDataCache_AddPositionEvent(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
        }

        public override void destroy()
        {
            // Cleared before base teardown, so later list requests return an empty list.
            positionSource = null;
            base.destroy();
        }

        public override string ToString()
        {
            return "TSL_POSITIONSPANEL";
        }
    }
}
