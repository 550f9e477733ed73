/*
 * Builds the auto-trading UI from table rows for scripts and their parameters, order and position
 * panels limited to one script, and a backtest chart panel. Each script row shows its name plus
 * settings, start/stop, edit and remove buttons, and enables each button from the script's state
 * and the table's active set. Each positions or orders panel lists only the orders or positions of
 * the script assigned to its Strategy property. Its overridden cache handler ignores general cache
 * events, so only events passed in through HandleOrderEvent or HandlePositionEvent reach the base
 * handler. The backtest panel installs AutoTradingPanel as its trading-tool renderer, and
 * AutoTradingPanel sorts the current script's order and position messages into the trading-tool
 * storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using AccountsPanel;
using Backtesting;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Contracts;
using HotKeys;
using Localization;
using Orders2;
using Projects;
using Runtime.Shared;
using ScriptBuilder;
using WidgetKit;
using AppContext = AppContext2.AppContext;

namespace Panels
{
    /// <summary>
    /// A table row for one auto-trading script: the script's name followed by four button columns.
    /// </summary>
    public class AutoTradingItemRow : ItemBase, IQuickTableItem
    {
        /// <summary>
        /// Set to true for every row built here.
        /// </summary>
        public bool isExpandable;
        /// <summary>
        /// A process-wide counter shared by all rows of this class, so the first row gets ItemId
        /// "1", the next "2", and so on. AutoTradingParamRow keeps its own counter, so ids are
        /// unique only within one row type.
        /// </summary>
        private static int ID_CNT = 0;
        public string ItemId
        {
            get { return fId; }
        }
        private String fId;
        private IAutoTradingScript script;

        public AutoTradingItemRow(SessionSettings sett, IAutoTradingScript script)
            : base(sett)
        {
            this.isExpandable = true;
            this.script = script;
            ID_CNT++;
            this.fId = ID_CNT.ToString();
        }

        public int ColumnCount()
        {
            return tableColumns.Length;
        }
        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            // Null values, such as every column when no script is attached, become an empty label.
            return value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Indexes 0 to 4 read from this array, and each slot holds the enum's default value unless
        /// something assigns it.
        /// </summary>
        static QuickTableComparingType[] Types = new QuickTableComparingType[5];

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Any column index past the array's length falls back to STRING comparison.
            if (columnIndex < AutoTradingItemRow.Types.Length)
            {
                return Types[columnIndex];
            }
            return QuickTableComparingType.STRING;
        }

        /// <summary>
        /// Returns the cell content for a column and, as a side effect, sets whether that cell's
        /// button can be pressed, so it must run before the button state is trusted.
        /// </summary>
        public object getValue(int column)
        {
            if (this.script == null)
            {
                return null;
            }
            // The row counts as active when the owning table's ActiveScriptItems holds this row's
            // node.
            var isActive = parentNode.ownerTable.ActiveScriptItems.Contains(parentNode);
            switch (column)
            {
                case 0:
                    return ((InputVariableHelper)script).Name;
                case 1:
                case 4:
                    // Settings and remove stay enabled unless the row is in the active set while
                    // its script reports NotActive.
                    base.parentNode.tableCells[column].canPress = !isActive || script.IsActive != Status.NotActive;
                    return tableColumns[column].displayName;
                case 2:
                    // Start/stop can be pressed only while the row is outside the active set.
                    // While the script is running, the label shows the stop text instead of the
                    // column name.
                    base.parentNode.tableCells[column].canPress = !isActive;

                    if (script.IsActive != Status.NotActive)
                        return Localizer.getCode("panel.AutoTradingItem.stop.descr");
                    else
                        return tableColumns[column].displayName;

                case 3:

                    // The edit button's state changes only when the button exists and the script's
                    // strategy project is found and not disabled. In every other case canPress
                    // keeps its previous value.
                    if (this.parentNode != null && this.parentNode.tableCells[3].button != null)
                    {
                        var npro = AppContext.CurrentUser().FunctionAccess.GetProjectManager().FindProject(((IProjectSource)script).GetProjectName(), ProjectType.Strategy);

                        if (npro != null && !npro.Disabled)
                        {
                            // Example: a script that is NotActive, a user with
                            // FUNCTION_SCRIPT_BUILDER, and the row in the active set gives a
                            // disabled edit button. Changing any one of these three enables it.
                            if (script.IsActive == Status.NotActive && AppContext.CurrentUser().FunctionAccess.IsFunctionAllowed("FUNCTION_SCRIPT_BUILDER") && isActive)
                            {
                                this.parentNode.tableCells[3].canPress = false;
                            }
                            else
                            {
                                this.parentNode.tableCells[3].canPress = true;
                            }
                        }
                    }
                    return Localizer.getCode("panel.MoreActions.ToolTip");
                default:
                    return null;
            }
        }

        public ColumnParams GetColumnParams(int i)
        {
            return tableColumns[i];
        }

        /// <summary>
        /// The name column is 200 wide and the four button columns are 20 each. Their order must
        /// match the case numbers in getValue.
        /// </summary>
        public static ColumnParams[] tableColumns = new ColumnParams[]
        {
            new ColumnParams("panel.AutoTradingItem.Name", 200, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnFormat.None, true),
            new ColumnParams("panel.AutoTradingItem.settings", 20, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnFormat.None, true),
            new ColumnParams("panel.AutoTradingItem.start", 20, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnFormat.None, true),
            new ColumnParams("panel.AutoTradingItem.edit", 20, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnFormat.None, true),
            new ColumnParams("panel.AutoTradingItem.remove", 20, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnFormat.None, true)
        };
    }

    /// <summary>
    /// A two-column table row showing one script parameter's name and its value as text.
    /// </summary>
    public class AutoTradingParamRow : ItemBase, IQuickTableItem, IDisposable
    {
        public string ParamName
        {
            get { return this.param; }
            set { this.param = value; }
        }
        public object ParamValue
        {
            get { return this.paramValue; }
            set { this.paramValue = value; }
        }
        public string ItemId
        {
            get { return fId; }
        }

        /// <summary>
        /// This counter is separate from AutoTradingItemRow's, and every row built by either
        /// constructor increments it.
        /// </summary>
        private static int ID_CNT = 0;
        private String fId;

        private string param;

        private object paramValue;

        public AutoTradingParamRow(SessionSettings sett)
            : base(sett)
        {
            ID_CNT++;
            fId = ID_CNT.ToString();
        }
        public AutoTradingParamRow(SessionSettings sett, string name, object value)
            : base(sett)
        {
            ID_CNT++;
            fId = ID_CNT.ToString();

            param = name;
            paramValue = value;
        }
        public void Dispose()
        {
        }

        public int ColumnCount()
        {
            return tableColumns.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }
        public object getValue(int column)
        {
            // An exception while formatting, such as one thrown by the value's ToString, is logged
            // and shown as an empty cell.
            try
            {
                switch (column)
                {
                    case 0:
                        return param;
                    case 1:
                        // A null value and any column past 1 both display as an empty string.
                        if (paramValue != null)
                        {
                            return paramValue.ToString();
                        }
                        return "";
                    default:
                        return "";
                }
            }
            catch (Exception ex)
            {
                Utils.DumpError(ex);
                return "";
            }
        }

        public virtual string getColumnLabel(int column, out object o)
        {

            o = getValue(column);
            if (o == null)
            {
                return "";
            }
            else
            {
                return o.ToString();
            }
        }

        public ColumnParams GetColumnParams(int i)
        {
            ColumnParams col = tableColumns[i];
            if (i == 2)
                col.Centered = true;
            return col;
        }

        public static ColumnParams[] tableColumns = new ColumnParams[]
        {
            new ColumnParams("panel.AutoTrading.Param", 80, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnFormat.None, true),
            new ColumnParams("panel.AutoTrading.Value", 110, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnFormat.None, true)
        };
    }

    public partial class PositionsPanel : AccountsUi.PositionsPanel
    {
        /// <summary>
        /// The script whose positions this panel lists. Null gives an empty list.
        /// </summary>
        private IAutoTradingScript _activeScript;

        /// <summary>
        /// Sets or gets active script
        /// </summary>
        public IAutoTradingScript Strategy
        {
            get { return _activeScript; }
            set
            {
                // Setting the script calls populate at once, so the grid is rebuilt for the new
                // script.
                _activeScript = value;
                populate();
            }
        }

        public PositionsPanel()
            : base(AppContext.CurrentUser(), true)
        {
            // Turns off colour filtering, pending orders and positions, menu items, the filter and
            // linking, so the panel shows only the script's own positions.
            IncludeTradingToolDataInBuilder = this.IsColourFilter = false;
            this.showPendingOrders = false;
            this.showMenuItems = false;
            this.showFilter = false;
            SupportsLinking = false;
            this.showPendingPositions = false;

            // The Count check keeps index 25 in range before that column is hidden.
            if (SelectionState != null && SelectionState.tableColumns != null && SelectionState.tableColumns.Count > 25)
            {
                SelectionState.tableColumns[25].Hidden = true;
            }
        }

        /// <summary>
        /// The entry point for script position messages. It resolves the id to a predefined
        /// position and calls the base handler directly, because this class's own override ignores
        /// cache events.
        /// </summary>
        public void HandlePositionEvent(OfferIdProvider sender, PositionMessage message)
        {
            if (message == null || FeatureFlags == null)
                return;
            var pos = FeatureFlags.FunctionAccess.GetOrderList().getPredefinedPositionById(message.PositionId);

            if (pos != null)
            {
                base.BaseDataCache_AddPositionEvent(((DataCacheBusinessObject)pos).DataCache, pos);
            }
        }

        /// <summary>
        /// Merges the script module's open positions with its pending ones into one list. With no
        /// script assigned, the result is empty.
        /// </summary>
        protected override List<IPosition> GetPositionList()
        {
            if (_activeScript != null)
            {
                var ordList = ((OrderCacheSource)(object)((DataCacheBusinessObject)_activeScript.DataCache).FDataCache.GetOrderList()).GetPositionListByModule((ScriptModule)_activeScript);
                var ordList1 = ((OrderCacheSource)(object)((DataCacheBusinessObject)_activeScript.DataCache).FDataCache.GetOrderList()).GetPendingPositionListByModule((ScriptModule)_activeScript);

                ordList.AddRange(ordList1);

                return ordList;
            }
            return new List<IPosition>();
        }

        /// <summary>
        /// Hides the copy-panel menu entry and empties its submenu after the base menu is built.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();

            if (toolStrip != null)
            {
                var copyMenu = GetMenuCommandById("panel.copypanel");
                if (copyMenu != null)
                {
                    copyMenu.Visible = false;

                    Grid.AccountToolStrip.Empty(copyMenu.DropDownItems);
                }
            }
        }

        /// <summary>
        /// Left empty so that general cache add events do not add positions that belong to other
        /// sources.
        /// </summary>
        protected override void BaseDataCache_AddPositionEvent(DataCache sender, IPosition position)
        {

        }

        public override void destroy()
        {
            // Clears the script before the base teardown runs.
            _activeScript = null;
            base.destroy();
        }

        public override string ToString()
        {
            return "TSL_POSITIONSPANEL";
        }
    }

    /// <summary>
    /// The order-list counterpart of the positions panel, limited to one script's orders.
    /// </summary>
    public class OrdersPanel : AccountsUi.OrdersPanel
    {
        private IAutoTradingScript _activeScript;

        /// <summary>
        /// Sets a new active script
        /// </summary>
        public IAutoTradingScript Strategy
        {
            get { return _activeScript; }
            set
            {
                _activeScript = value;
                populate();
            }
        }

        public OrdersPanel()
            : base(AppContext.CurrentUser())
        {
            IncludeTradingToolDataInBuilder = this.IsColourFilter = false;
            showPendingOrders = false;
            showMenuItems = false;
            this.showFilter = false;
            SupportsLinking = false;
            this.showPendingPositions = false;

            // The Count check keeps index 29 in range before that column is hidden.
            if (SelectionState != null && SelectionState.tableColumns != null && SelectionState.tableColumns.Count > 29)
            {
                SelectionState.tableColumns[29].Hidden = true;
            }
        }
        public override void destroy()
        {
            _activeScript = null;
            base.destroy();
        }

        /// <summary>
        /// The only path by which an order reaches the base add handler, because the overridden
        /// BaseDataCache_AddOrderEvent below does nothing.
        /// </summary>
        public void HandleOrderEvent(OfferIdProvider sender, OpenOrderMessage message)
        {
            if (message == null || FeatureFlags == null)
                return;
            var order = FeatureFlags.FunctionAccess.GetOrderList().getPredefinedOrderById(message.OrderNumber);
            if (order != null)
            {
                base.BaseDataCache_AddOrderEvent(((DataCacheBusinessObject)order).DataCache, order);
            }
        }

        /// <summary>
        /// Asks the script's order cache for the orders of that module, passing SltpEnabled
        /// through. The activeOnly argument is not used here.
        /// </summary>
        protected override List<Order> GetOrdersList(bool activeOnly)
        {
            if (Strategy == null)
                return new List<Order>();
            return ((OrderCacheSource)(object)((DataCacheBusinessObject)Strategy.DataCache).FDataCache.GetOrderList()).GetOrderListByModule((ScriptModule)Strategy, SltpEnabled);
        }

        public override void preparePopup()
        {
            base.preparePopup();

            if (toolStrip != null)
            {
                var copyMenu = GetMenuCommandById("panel.copypanel");
                if (copyMenu != null)
                {
                    copyMenu.Visible = false;

                    Grid.AccountToolStrip.Empty(copyMenu.DropDownItems);
                }
            }
        }

        protected override void BaseDataCache_AddOrderEvent(DataCache sender, Order order)
        {

        }

        public override string ToString()
        {
            return "TSL_ORDERSPANEL";
        }
    }

    /// <summary>
    /// A backtest chart panel used for a script. It drops the power, MACD profit and line-report
    /// actions and the four equity/balance sub-panels, then docks a TslRestrictorControl on the
    /// main chart panel.
    /// </summary>
    public class BuilderBacktesterPanel : BacktestPanel
    {
        private TslRestrictorControl tslControl;

        /// <summary>
        /// GuiDict must contain a ChartsMainPanel entry holding an ArrayList. Otherwise the indexer
        /// throws, or the as-cast yields null and the Remove call throws.
        /// </summary>
        internal BuilderBacktesterPanel(AsyncState tester, AppContext app, string symbol, bool isSatelite, bool hideMenuItems, bool UseInTSL)
            : base(tester, app, symbol, isSatelite, hideMenuItems, UseInTSL)
        {
            ((Dictionary<ChartActionKind, object>)chartContext.GuiDict).Remove(ChartActionKind.BacktestShowPower);
            ((Dictionary<ChartActionKind, object>)chartContext.GuiDict).Remove(ChartActionKind.BacktestMacdProfit);
            ((Dictionary<ChartActionKind, object>)chartContext.GuiDict).Remove(ChartActionKind.BacktestHideLineReport);

            (((Dictionary<ChartActionKind, object>)chartContext.GuiDict)[ChartActionKind.ChartsMainPanel] as ArrayList).Remove(BacktestPanelId.EquityBalanceProfitPanelId);
            (((Dictionary<ChartActionKind, object>)chartContext.GuiDict)[ChartActionKind.ChartsMainPanel] as ArrayList).Remove(BacktestPanelId.EquityBalanceDrawdownPanelId);
            (((Dictionary<ChartActionKind, object>)chartContext.GuiDict)[ChartActionKind.ChartsMainPanel] as ArrayList).Remove(BacktestPanelId.EquityBalancePowerPanelId);
            (((Dictionary<ChartActionKind, object>)chartContext.GuiDict)[ChartActionKind.ChartsMainPanel] as ArrayList).Remove(BacktestPanelId.EquityBalanceMaxProfitPanelId);

            comboSize.Width = 120;
            tslControl = new TslRestrictorControl(chartContext);
            chartContext.ChartMainPanel.Controls.Add(tslControl);
        }
        protected override void InitTradingToolsRenderer(AppContext app)
        {
            // Registers an AutoTradingPanel as the renderer factory, then initializes whatever
            // getRendererFactory returns with the same app.
            chartContext.localTradingToolManager.addRendererFactory(new AutoTradingPanel(app, chartContext.localTradingToolManager));
            chartContext.localTradingToolManager.getRendererFactory().Init(app);
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();

            // The null check covers a recalculation that runs before the constructor has created
            // tslControl.
            tslControl?.recalculateTotal();
        }
        public override string ToString()
        {
            return "TSL_BUILDERBACKTESTERPANEL";
        }

        public override string PanelHeader
        {
            get { return Localizer.getCode("panel.TSL.AdvancedChart"); }
        }
    }

    /// <summary>
    /// The renderer factory for a script backtest. It listens to the current script's order and
    /// position messages and records matching ones in the trading-tool storage.
    /// </summary>
    public class AutoTradingPanel : BacktestRendererFactory
    {
        public override OfferIdProvider PerfItem
        {
            get => base.PerfItem;
            set
            {
                // Listeners are detached from the old script before PerfItem changes and attached
                // to the new one afterward, so only the current script's events are handled.
                removePositionListener();
                base.PerfItem = value;
                addPositionListener();
            }
        }
        public AutoTradingPanel(AppContext app, TradingToolStorage storage)
            : base(app, storage)
        {

        }

        void addPositionListener()
        {
            // A PerfItem that is not an IAutoTradingScript gets no listeners.
            IAutoTradingScript script = this.perfItem as IAutoTradingScript;
            if (script != null)
            {
                script.AddPositionListener(new PositionDataCacheDelegate(this.localDataCache_AddPositionEvent));
                script.AddOrderListener(new OrderDataCacheDelegate(this.localDataCache_AddOrderEvent));
            }
        }

        void removePositionListener()
        {
            IAutoTradingScript script = this.perfItem as IAutoTradingScript;
            if (script != null)
            {
                // Removal passes new delegates to the same methods, which compare equal to the
                // ones added under .NET delegate equality.
                script.RemovePositionListener(new PositionDataCacheDelegate(this.localDataCache_AddPositionEvent));
                script.RemoveOrderListener(new OrderDataCacheDelegate(this.localDataCache_AddOrderEvent));
            }
        }

        void localDataCache_AddOrderEvent(OfferIdProvider sender, OpenOrderMessage message)
        {
            if (message == null || app == null || storage == null)
            {
                Utils.DumpError("AutoTradingPanel::selectedStrategy_AddOrderEvent::Reason:message == null || fApp == null || storage == null");

                return;
            }
            var order = app.FunctionAccess.GetOrderList().getPredefinedOrderById(message.OrderNumber);
            // Orders for other symbols are dropped. An unresolved id also returns here unless
            // PerfItemSymbol is null.
            if (this.PerfItemSymbol != order?.GetSymbol())
                return;

            // An order is bound when BindTo is neither empty nor "-1".
            var isSlTpOrder = order != null && order.BindTo != "" && order.BindTo != "-1";
            if (order != null)
            {
                if ((order.IsFiltrableEntryOrder() || order is IPosition) || isSlTpOrder) //EntryOrder or Position
                {
                    bool isSL = false;
                    bool isTP = false;

                    // The && parts group before the ||, so an order is treated as a stop loss
                    // either as a bound non-entry order of type 10073 or whenever IsFiltrableStop
                    // is true. The take-profit test below follows the same form with type 10030
                    // and IsFiltrableLimit.
                    if (isSlTpOrder && order.GetOrderType() == 10073 && !order.IsFiltrableEntryOrder() || order.IsFiltrableStop())
                    {
                        isSL = true;
                    }
                    else if (isSlTpOrder && order.GetOrderType() == 10030 && !order.IsFiltrableEntryOrder() || order.IsFiltrableLimit())
                    {
                        isTP = true;
                    }
                    if (isSL || isTP)
                    {
                        // The bound entry order is looked up first among predefined orders and
                        // then among position orders. The order that gets recorded is that parent,
                        // not the SL/TP order itself.
                        Order bindedEntryOrder = app.FunctionAccess.GetOrderList().getPredefinedOrderById(order.BindTo);
                        if (bindedEntryOrder == null)
                            bindedEntryOrder = app.FunctionAccess.GetOrderList().getPositionOrderById(order.BindTo);
                        if (isSL)
                        {
                            this.storage.AddSLOrder(bindedEntryOrder);
                        }
                        else
                        {
                            this.storage.AddTPOrder(bindedEntryOrder);
                        }
                    }
                    else
                    {
                        // Entry orders and positions without an SL/TP role are stored as plain
                        // order positions.
                        this.storage.AddOrderPosition(order);
                    }

                }

            }
        }

        void localDataCache_AddPositionEvent(OfferIdProvider sender, PositionMessage message)
        {
            var pos = this.app.FunctionAccess.GetOrderList().getPredefinedPositionById(message.PositionId);
            // The position is recorded only when its symbol matches the current item's symbol.
            if (this.PerfItemSymbol == ((Order)pos)?.GetSymbol())
                this.storage.AddOrderPosition((Order)pos);
        }

        public override void Subscribe()
        {
            base.Subscribe();
            app.FunctionAccess.GetOrderList().OpenOrder_AddedOrder_AddListener(new OrderEventHandler(OpenOrder_AddedOrder));
            // Amend messages use the same handler as added orders.
            app.FunctionAccess.GetOrderList().OpenOrder_AmendOrder_AddListener(new OrderAmendHandler(OpenOrder_AddedOrder));
            app.FunctionAccess.GetOrderList().OpenPos_positionAdded_addListener(new OrderEventHandler(OpenPos_AddPosition));
            app.FunctionAccess.GetOrderList().OpenPos_positionDeleted_addListener(new OrderEventHandler(OpenPos_DeletePosition));

            // Each listener added here has a matching removal in Unsubscribe, and the two lists
            // must be kept in step.
            app.FunctionAccess.GetConnectorsMonitor().AddConnectorManagerStateChangedListener(new ConnectorStateChangedHandler(OnConnectorManagerStateChanged));
        }

        public override void Unsubscribe()
        {
            base.Unsubscribe();
            app.FunctionAccess.GetOrderList().OpenOrder_AddedOrder_RemoveListener(new OrderEventHandler(OpenOrder_AddedOrder));
            app.FunctionAccess.GetOrderList().OpenOrder_AmendOrder_RemoveListener(new OrderAmendHandler(OpenOrder_AddedOrder));
            app.FunctionAccess.GetOrderList().OpenPos_positionAdded_removeListener(new OrderEventHandler(OpenPos_AddPosition));
            app.FunctionAccess.GetOrderList().OpenPos_positionDeleted_removeListener(new OrderEventHandler(OpenPos_DeletePosition));

            app.FunctionAccess.GetConnectorsMonitor().RemoveConnectorManagerStateChangedListener(new ConnectorStateChangedHandler(OnConnectorManagerStateChanged));
        }
    }
}
