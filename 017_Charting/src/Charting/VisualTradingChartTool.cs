/*
 * Draws and manages a chart layer of trading objects (order and stop-loss/limit/take-profit lines,
 * position overlays, executed-trade markers and alert lines) and lets the user place orders by
 * clicking on the chart. RepopulateTools rebuilds the whole tool list from the order entry control
 * and the alert manager, while the Add/Remove methods and alert handlers patch single tools, found
 * by ID and exact type through FindTool. The mouse handlers share _mouseLocation, _startPosition
 * and the pending first-click state, which ProcessMouseClick fills and consumes and
 * ResetQuickTrading clears. Properties and callBack round-trip switches and pen styles by string
 * keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;
using TradeOrder = OrderTypes.ProtectiveOrder;
using OrderBase = OrderTypes.PositionBase;
using FXOrder = OrderTypes.PositionBase;
using PositionItem = OrderTypes.Position2;
using TradeItem = OrderTypes.PositionBase;
using ITrade = Trading.Orders.TradeExecution;
using OrderTicket = Charting.QuickOrderTicket;
using StringFormats = Localization.TextFormats;

namespace Charting
{
    public partial class VisualTradingChartTool : ChartToolManager, IAutoscaleSource, IChartElement2, IChartToolOverlay
    {
        /// <summary>
        /// Side and order-type codes used as they stand: SideBuy is compared with the Side of
        /// ProcessingResult results, and the type codes are compared with GetOrderType and
        /// OrderType values and passed to OrderValidator and the quick-order ticket.
        /// </summary>
        private const int SideBuy = 10000;
        private const int OrderTypeLimit = 10030;
        private const int OrderTypeMarket = 10031;
        private const int OrderTypeStopLimit = 10033;
        private const int OrderTypeStop = 10073;
        private const int OrderTypeOtoco = 10076;

        #region var
        //positions
        public bool AutoscalePositions
        {
            get { return _autoscalePositions; }
            set
            {
                _autoscalePositions = value;
            }
        }
        //orders
        public bool AutoscaleOrders
        {
            get { return _autoscaleOrders; }
            set { _autoscaleOrders = value; }
        }
        /// <summary>
        /// Counts as taking part in autoscale when either positions or orders are autoscaled;
        /// assigning sets both flags to the same value.
        /// </summary>
        public override bool UseInAutoscale
        {
            get
            {
                return (this.AutoscalePositions || this.AutoscaleOrders);
            }
            set
            {
                AutoscalePositions = AutoscaleOrders = value;
            }
        }
        /// <summary>
        /// Collects the price range of the visible trading tools for the chart's autoscale and
        /// converts it to the axis scale, returning true in every case. If no tool qualifies, min
        /// stays double.MaxValue and max double.MinValue before the scale conversion.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            min = double.MaxValue;
            max = double.MinValue;

            // OfType drops nulls and non-trading drawings, so only TradingChartTool items are
            // looked at here.
            foreach (var item in _tools.OfType<TradingChartTool>())
            {
                if (item != null)
                {
                    Type type = item.GetType();
                    // Positions are skipped when positions are hidden and order tools when orders
                    // are hidden; the test is on the exact type, so subclasses of these types are
                    // not filtered by it.
                    if (!(!_showPositions && type == typeof(PositionOverlay)) &&
                        !(!_showOrders && type == typeof(OrderChartTool)))
                    {
                        var execitem = item as Charting.TradeMarker;
                        // Trade markers count only once executed; every other tool passes this
                        // check.
                        if (execitem == null || execitem.IsExecuted)
                        {
                            // When labels are not kept on the left side, a tool whose first screen
                            // point lies right of the window's right edge is left out of the
                            // range.
                            if (_showOnLeftSide == false)
                            {
                                if (item.ScreenPoints[0][0] > window.ClientRectangle.Right)
                                    continue;
                            }
                            bool isAlertItem = item is AlertLinePanel;
                            // Non-alert tools count only when AutoscalePositions is on; alert
                            // lines count only when AutoscaleOrders is on. Example: positions off,
                            // orders on, an alert line passes the first test because it is an
                            // alert and the second because orders are on, so it is counted.
                            if (AutoscalePositions || isAlertItem)
                            {
                                if (!(!AutoscaleOrders && isAlertItem))
                                {
                                    if (item.Price > max)
                                        max = item.Price;
                                    if (item.Price < min)
                                        min = item.Price;
                                    // Order lines also stretch the range to their CurrentPrice, so
                                    // both the order price and the current price stay on screen.
                                    TradingOrderLine orderItem = item as TradingOrderLine;
                                    if (orderItem != null)
                                    {
                                        if (orderItem.CurrentPrice > max)
                                            max = orderItem.CurrentPrice;
                                        if (orderItem.CurrentPrice < min)
                                            min = orderItem.CurrentPrice;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The range is found in prices and then mapped to the axis scale: LogLinear uses
            // LogScale, LogLog uses InverseLogScale, and any other scale type keeps raw prices.
            switch (Chart.ScaleSettings.ScaleType)
            {
                case DataMode.LogLinear:
                    min = Chart.ScaleSettings.LogScale.ToScale(min);
                    max = Chart.ScaleSettings.LogScale.ToScale(max);
                    break;
                case DataMode.LogLog:
                    min = Chart.ScaleSettings.InverseLogScale.ToScale(min);
                    max = Chart.ScaleSettings.InverseLogScale.ToScale(max);
                    break;
            }
            return true;
        }

        #region instrument
        /// <summary>
        /// Setting the instrument also hands it to the order entry control and rebuilds every tool,
        /// so the setter needs a non-null _orderEntry.
        /// </summary>
        public override Trading.Orders.IInstrument Instrument
        {
            get { return base.Instrument; }
            set
            {
                base.Instrument = value;
                _orderEntry.Instrument = value;
                RepopulateTools();
            }
        }
        #endregion

        #region account
        /// <summary>
        /// Same as Instrument: the account goes to the order entry control and all tools are
        /// rebuilt; _orderEntry must not be null here.
        /// </summary>
        public Account Account
        {
            get { return _account; }
            set
            {
                _account = value;
                _orderEntry.Account = value;
                RepopulateTools();
            }
        }
        #endregion

        #region Quick trade
        /// <summary>
        /// Turning the buttons off also drops any pending first click of a two-click trade.
        /// </summary>
        public bool ShowQuickTradingButtons
        {
            get { return _showQuickTradingButtons; }
            set
            {
                _showQuickTradingButtons = value;
                if (!_showQuickTradingButtons)
                    ResetQuickTrading();
            }
        }
        public bool AllowQuickOrders
        {
            get { return _allowQuickOrders; }
            set
            {
                _allowQuickOrders = value;
            }
        }
        /// <summary>
        /// Decides whether clicks on the chart place quick orders instead of reaching other tools;
        /// read by Draw, GetCursor and each mouse handler.
        /// </summary>
        public bool IsQuickTradingAvailable
        {
            get
            {
                // A hovered tool that is being moved blocks quick trading; no hovered tool, or one
                // without mouse state, does not.
                bool isQuickTradeEnabled = HoveredTool == null || HoveredTool.MouseState == null || !HoveredTool.MouseState.IsMoving;

                bool isMouseOverItem = HoveredTool != null && HoveredTool is TradingChartTool;
                InstrumentDescription id = Instrument?.InstrumentDescription;
                ProductType prodType = Utils.DefaultProductType;
                OrderChartTool order = HoveredTool as OrderChartTool;
                // The product type for the availability check comes from the hovered order when it
                // is an OrderBase, otherwise the default product type.
                if (order != null && order.Order is OrderBase hoveredOrder)
                    prodType = hoveredOrder.ProductCategory;
                // All must hold: the mouse is not over a trading tool, this layer and the
                // application are not read-only, buttons or quick orders are switched on, a limit
                // or a stop order is allowed for the account and instrument, the main window has a
                // tool manager with nothing hovered in it, and trading limits are off.
                bool allowQuickTrade = !isMouseOverItem && !_isReadOnly && (ShowQuickTradingButtons || AllowQuickOrders) &&
                    (OrderValidator.CheckAvailableTypes(new OrderTypeRequest(new List<Account>() { _account }, Instrument, OrderTypeLimit, prodType)).Allowed ||
                    OrderValidator.CheckAvailableTypes(new OrderTypeRequest(new List<Account>() { _account }, Instrument, OrderTypeStop, prodType)).Allowed) &&
                    Chart?.MainWindow?.ToolManager != null &&
                    Chart.MainWindow.ToolManager.HoveredTool == null &&
                    !Utils.IsReadOnlyMode && !AdvancedChartControl.TradingLimitingEnabled;

                return allowQuickTrade && isQuickTradeEnabled && !Chart.IsLocked;
            }
        }
        #endregion
        /// <summary>
        /// Despite the name, the value is a line-style index: setting it rebuilds the position buy
        /// pen through Utils.ApplyLineStyle; the pen width is set separately in callBack.
        /// </summary>
        public int PositionBuyStyleWidth
        {
            get { return _positionBuyStyleIndex; }
            set
            {
                _positionBuyStyleIndex = value;
                _positionBuyStylePen = Utils.ApplyLineStyle(_positionBuyStylePen, _positionBuyStyleIndex);
            }
        }
        /// <summary>
        /// Style index for the position sell pen, applied to it through Utils.ApplyLineStyle on
        /// each set.
        /// </summary>
        public int PositionSellStyleWidth
        {
            get { return _positionSellStyleIndex; }
            set
            {
                _positionSellStyleIndex = value;
                _positionSellStylePen = Utils.ApplyLineStyle(_positionSellStylePen, _positionSellStyleIndex);
            }
        }
        /// <summary>
        /// Style index for the order buy pen; the same pen also draws buy-side executed-trade paths
        /// and the pending quick-trade line.
        /// </summary>
        public int OrderBuyStyleWidth
        {
            get { return _orderBuyStyleIndex; }
            set
            {
                _orderBuyStyleIndex = value;
                _orderBuyStylePen = Utils.ApplyLineStyle(_orderBuyStylePen, _orderBuyStyleIndex);
            }
        }
        /// <summary>
        /// Style index for the order sell pen, which also draws sell-side trade paths and the
        /// pending sell line.
        /// </summary>
        public int OrderSellStyleWidth
        {
            get { return _orderSellStyleIndex; }
            set
            {
                _orderSellStyleIndex = value;
                _orderSellStylePen = Utils.ApplyLineStyle(_orderSellStylePen, _orderSellStyleIndex);
            }
        }
        //events
        public bool ShowEvents
        {
            get { return _showEvents; }
            set { _showEvents = value; }
        }
        //alerts
        public bool ShowAlerts
        {
            get
            {
                return _showAlerts;
            }
            set
            {
                _showAlerts = value;
            }
        }
        /// <summary>
        /// Replacing the control disposes the old one and passes the current instrument and account
        /// to the new one; a null value throws at the first assignment after the swap.
        /// </summary>
        public OrderEntryControl OrderEntry
        {
            get { return _orderEntry; }
            set
            {
                if (_orderEntry != null)
                {
                    _orderEntry.Dispose();
                }
                _orderEntry = value;
                _orderEntry.Instrument = Instrument;
                _orderEntry.Account = _account;
            }
        }
        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Order pens start with style index 4 and position pens with 0, matching the index fields
        /// (the position ones keep their default 0). The -1 values mark no pending quick trade, and
        /// 5 is the pixel distance that still counts as a click.
        /// </summary>
        public VisualTradingChartTool(ChartStyles.ChartPanelContext advancedChartPanelContext, AdvancedChartControl chart, Charting.AppContext fApp, ChartWindow instanceWindow, ToolPlacementHandler newToolRenderer) :
            base(-1, 0, chart, fApp, newToolRenderer)
        {
            _toolsGroups = new Hashtable();
            _validTrades = new Dictionary<int, List<Charting.TradeMarker>>();
            _validTradesInverted = new Dictionary<int, List<Charting.TradeMarker>>();
            _positionBuyStylePen = Utils.ApplyLineStyle(new Pen(ThemeManager.Instance.ActiveTheme.Colors.BuyColor), 0);
            _positionSellStylePen = Utils.ApplyLineStyle(new Pen(ThemeManager.Instance.ActiveTheme.Colors.SellColor), 0);
            _orderBuyStylePen = Utils.ApplyLineStyle(new Pen(ThemeManager.Instance.ActiveTheme.Colors.BuyColor), 4);
            _orderSellStylePen = Utils.ApplyLineStyle(new Pen(ThemeManager.Instance.ActiveTheme.Colors.SellColor), 4);
            _orderBuyStyleIndex = 4;
            _orderSellStyleIndex = 4;
            _showOrders = true;
            _showPositions = true;
            _showOnLeftSide = true;
            _showAlerts = true;
            _quickTransactionValue = -1;
            _yClick = -1;
            _visualTradingDelta = 5;
            _visible = true;

            _advancedChartPanelContext = advancedChartPanelContext;
            _isTradeListTable = false;
            _instanceWindow = instanceWindow;
            // The order entry control is created here and receives this layer, and it is the
            // source RepopulateTools reads orders, positions and trades from.
            _orderEntry = new OrderEntryControl(fApp, this);
            _orderEntry.ApplyDefaultSettings(fApp);
            this.ShowEvents = false;
        }

        /// <summary>
        /// Runs once for the type: loads the shared quick-trading cursor and registers LoadCursors
        /// so the cursor bitmap is reloaded after a theme change.
        /// </summary>
        static VisualTradingChartTool()
        {
            LoadCursors();
            //update mouse icon after theme change
            ThemeManager.Instance.AddBaseThemeHandler(LoadCursors, false);
        }
        #endregion

        #region subscription
        /// <summary>
        /// The alerts the server creates, changes or deletes reach the chart's alert lines on the
        /// chart's thread.
        /// </summary>
        protected override void Subscribe()
        {
            AlertManagement.AlertManager.Instance.AlertCreated += OnAlertChanged;
            AlertManagement.AlertManager.Instance.AlertModified += OnAlertChanged;
            AlertManagement.AlertManager.Instance.AlertDeleted += OnAlertDeleted;
        }
        protected override void Unsubscribe()
        {
            AlertManagement.AlertManager.Instance.AlertCreated -= OnAlertChanged;
            AlertManagement.AlertManager.Instance.AlertModified -= OnAlertChanged;
            AlertManagement.AlertManager.Instance.AlertDeleted -= OnAlertDeleted;
        }

        /// <summary>
        /// Runs the change on the chart thread through the order entry control; an alert that no
        /// longer passes IsValidAlert (for example moved to another instrument) has its line
        /// removed instead of updated. Once _orderEntry is null the event is dropped.
        /// </summary>
        private void OnAlertChanged(InstrumentAlert alert)
        {
            _orderEntry?.OnChartThread(() => { if (IsValidAlert(alert)) AddOrUpdateAlert(alert); else RemoveAlert(alert); });
        }

        private void OnAlertDeleted(InstrumentAlert alert)
        {
            _orderEntry?.OnChartThread(() => RemoveAlert(alert));
        }

        /// <summary>
        /// Linear search for the first trading tool whose ID equals the given one and whose runtime
        /// type is exactly toolType; a subclass does not match. Errors from reading an item are
        /// swallowed and that item is skipped; null means not found.
        /// </summary>
        internal TradingChartTool FindTool(string ID, Type toolType)
        {
            for (int i = 0; i < _tools.Count; i++)
            {
                try
                {
                    TradingChartTool item = _tools[i] as TradingChartTool;
                    if (item != null && item.ID == ID && item.GetType() == toolType)
                    {
                        return item;
                    }
                }
                catch { }
            }
            return null;
        }
        #endregion

        #region RepopulateTools
        /// <summary>
        /// Throws away every tool and rebuilds the list from scratch; nothing happens until the
        /// order entry control exists and reports ready. Collapsed states saved in _toolsGroups are
        /// cleared as well.
        /// </summary>
        public override void RepopulateTools()
        {
            if (_orderEntry == null ||
                !_orderEntry.IsReady)
                return;

            _toolsGroups.Clear();
            RemoveAllTools();

            // Orders, positions and trades come as untyped lists, so each element is cast to its
            // expected type below and a wrong element type throws.
            ArrayList orders = _orderEntry.GetOrders();
            ArrayList positions = _orderEntry.GetPositions();
            ArrayList trades = _orderEntry.GetTrades();
            List<InstrumentAlert> alerts = AlertManagement.AlertManager.Instance.Alerts;

            // New tools go into a separate list that replaces _tools only at the end.
            List<ChartDrawing> processed = new List<ChartDrawing>();

            for (int i = 0; i < orders.Count; i++)
            {
                TradeOrder order = (TradeOrder)orders[i];
                if (order != null)
                {
                    // Market orders get a line only when they carry a non-zero market stop price;
                    // every other order type always gets one.
                    if (order.GetOrderType() != OrderTypeMarket || ((OrderBase)order).GetMarketStopPrice() != 0d)
                    {
                        var holder = ((OrderBase)order).SlTpHolder;

                        // Stop-limit orders use TradingOrderLine, which also tracks a
                        // CurrentPrice; all other orders use OrderChartTool.
                        if (order.GetOrderType() == OrderTypeStopLimit)
                        {
                            processed.Add(new TradingOrderLine(order, _advancedChartPanelContext, this));
                        }
                        else
                        {
                            processed.Add(new OrderChartTool(order, _advancedChartPanelContext, this));
                        }

                        // An order's own stop-loss, stop-loss-limit and take-profit come from its
                        // SlTpHolder; a stop-loss-limit line is only made when a stop-loss exists,
                        // and the two are linked so they can later be removed together.
                        if (!holder.IsNoStopLoss())
                        {
                            SlTpOrderTool sl = new SlTpOrderTool(order, null, _advancedChartPanelContext, this, SLTPOrder.SL);
                            processed.Add(sl);


                            if (!holder.IsNoStopLossLimit())
                            {
                                SlTpOrderTool slLimit = new SlTpOrderTool(order, null, _advancedChartPanelContext, this, SLTPOrder.SLL);
                                SlTpOrderTool.LinkTools(sl, slLimit);
                                processed.Add(slLimit);
                            }
                        }

                        if (!holder.IsNoTakeProfit())
                            processed.Add(new SlTpOrderTool(order, null, _advancedChartPanelContext, this, SLTPOrder.TP));
                    }
                }
            }

            for (int i = 0; i < positions.Count; i++)
            {
                PositionItem position = (PositionItem)positions[i];
                if (position != null)
                {
                    processed.Add(new PositionOverlay(position, _advancedChartPanelContext, this));

                    // A position's protective orders come from the open-orders cache by position
                    // ID; a stop-loss of stop-limit type gets a second, linked SLL line.
                    foreach (TradeOrder order in position.DataCache.OpenOrdersCache.GetOrdersByPosition(position.PositionId))
                    {
                        if (order.IsSLOrder)
                        {
                            SlTpOrderTool sl = new SlTpOrderTool(position, order, _advancedChartPanelContext, this, SLTPOrder.SL);
                            processed.Add(sl);
                            if (order.GetOrderType() == OrderTypeStopLimit)
                            {
                                SlTpOrderTool slLimit = new SlTpOrderTool(position, order, _advancedChartPanelContext, this, SLTPOrder.SLL);
                                SlTpOrderTool.LinkTools(sl, slLimit);
                                processed.Add(slLimit);
                            }
                        }
                        if (order.IsTPOrder)
                            processed.Add(new SlTpOrderTool(position, order, _advancedChartPanelContext, this, SLTPOrder.TP));
                    }
                }
            }

            for (int i = 0; i < trades.Count; i++)
            {
                ITrade trade = (ITrade)trades[i];

                // Every marker receives the same two dictionaries, which Draw empties each frame,
                // so these fields must keep their instances.
                processed.Add(new Charting.TradeMarker(trade, _validTrades, _validTradesInverted, this));
            }

            // Only alerts passing IsValidAlert (allowed for charts, same instrument, matching
            // account) get a line.
            for (int i = 0; i < alerts.Count; i++)
            {
                var alert = alerts[i];
                if (IsValidAlert(alert))
                    processed.Add(new AlertLinePanel(alert, _advancedChartPanelContext, this));
            }

            _tools = processed;
        }
        #endregion

        #region RemoveAllTools
        /// <summary>
        /// Disposes each tool before clearing the list, so a tool must not be used after this call.
        /// </summary>
        public override void RemoveAllTools()
        {
            foreach (TradingChartTool item in _tools)
            {
                if (item != null)
                {
                    item.Dispose();
                }
            }
            _tools.Clear();
        }
        #endregion

        #region draw
        /// <summary>
        /// Draws the tools, then the connecting paths between executed trades of each order, then
        /// the quick-trade line and labels near the mouse. advParams must be a non-null DrawParams,
        /// since it is cast and dereferenced.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible)
                return;

            DrawParams dp = (DrawParams)advParams;

            //run only on current instrument
            if (!(dp.SeriesRenderer.Series is ChartSeries2))
                return;

            // The shared trade dictionaries start empty each frame, before base.Draw draws the
            // tools.
            _validTrades.Clear();
            _validTradesInverted.Clear();

            base.Draw(gr, window, windowsContainer, advParams);
            try
            {
                // Paths are clipped to the window and the clip is reset in finally, even when
                // drawing throws; errors in this block are swallowed so the quick-trade labels
                // still get drawn.
                gr.SetClip(window.ClientRectangle);
                if (ShowEvents)
                {
                    // Executed markers are grouped by the string form of their trade's OrderId, so
                    // every fill of one order falls in one group.
                    Dictionary<string, List<TradeLink>> groups = new Dictionary<string, List<TradeLink>>();
                    //collect valid trades for drawing
                    foreach (ChartDrawing item in _tools)
                    {
                        var trObj = item as Charting.TradeMarker;
                        if (trObj != null && trObj.IsExecuted)
                        {
                            ITrade trade = trObj.CurrentTrade;
                            List<TradeLink> group = null;
                            if (!groups.TryGetValue(trade.OrderId.ToString(), out group))
                            {
                                groups[trade.OrderId.ToString()] = group = new List<TradeLink>();
                            }
                            TradeLink conn = new TradeLink();
                            conn.X = trObj.ItemX;
                            conn.Y = trObj.ItemY;
                            conn.Id = trade.OrderId.ToString();
                            conn.Side = trade.Side;
                            conn.Status = trade.Status;
                            conn.Date = trade.Time;
                            conn.Buy = trade.Side == OrderSide.Buy;
                            conn.Marker = trObj;

                            group.Add(conn);
                        }
                    }

                    //sort by time for each group
                    foreach (KeyValuePair<string, List<TradeLink>> pair in groups)
                    {
                        List<TradeLink> trades = pair.Value;
                        // A group with a single fill has nothing to connect. Larger groups are
                        // sorted by time and joined point to point; the pen follows the side of
                        // the earlier point of each segment.
                        if (trades.Count > 1)
                        {
                            trades.Sort(MarkerTimeComparer.Instance);
                            int x = trades[0].X, y = trades[0].Y;
                            OrderSide order = trades[0].Side;

                            GraphicsPath path = new GraphicsPath();
                            Pen pen = null;

                            for (int i = 1; i < trades.Count; i++)
                            {
                                pen = order == OrderSide.Buy ? _orderBuyStylePen : _orderSellStylePen;
                                // A segment that ends on a trade with status Full is not added;
                                // reaching it draws the path built so far and starts a new one.
                                // Example: fills A, B (partial) then C (full) give the segment A-B
                                // only.
                                if (trades[i].Status == TradeStatus.Full)
                                {
                                    gr.DrawPath(pen, path);
                                    path.Dispose();
                                    path = new GraphicsPath();
                                }
                                else
                                {
                                    path.AddLine(x, y, trades[i].X, trades[i].Y);
                                }

                                x = trades[i].X;
                                y = trades[i].Y;
                                order = trades[i].Side;
                            }
                            // Draws what is left with the last pen chosen; the pen is set in the
                            // loop, which runs at least once because the group has two or more
                            // entries.
                            gr.DrawPath(pen, path);
                            path.Dispose();
                        }
                    }
                }
            }
            catch { }
            finally
            {
                gr.ResetClip();
            }

            if (IsQuickTradingAvailable)
            {
                // Labels are drawn only while the mouse is inside this window; ProcessMouseLeave
                // moves the stored point to (-1,-1).
                if (window.ClientRectangle.Contains(_mouseLocation))
                {
                    try
                    {
                        string buytxt = null, selltxt = null;
                        Brush buybrush = null, sellbrush = null;
                        Rectangle labelrect;
                        double price = 0;

                        // The value YAxis.PriceToPixel returns for the mouse Y is taken as a price
                        // on the axis scale, mapped back with FromScale in log modes, then rounded
                        // to the instrument's tick.
                        var axisStyle = window.ToolManager.Chart.ScaleSettings != null ? window.ToolManager.Chart.ScaleSettings.ScaleType : DataMode.Normal;
                        switch (axisStyle)
                        {
                            case DataMode.Normal:
                                price = Instrument.roundPrice(window.YAxis.PriceToPixel(_mouseLocation.Y));
                                break;
                            case DataMode.LogLinear:
                                price = Instrument.roundPrice(window.ToolManager.Chart.ScaleSettings.LogScale.FromScale(window.YAxis.PriceToPixel(_mouseLocation.Y)));
                                break;
                            case DataMode.LogLog:
                                price = Instrument.roundPrice(window.ToolManager.Chart.ScaleSettings.InverseLogScale.FromScale(window.YAxis.PriceToPixel(_mouseLocation.Y)));
                                break;
                        }

                        // At or above the ask spread the order style is Limit, strictly between
                        // bid and ask spread it is Between, and otherwise Stop; with no last quote
                        // it is always Stop.
                        var typ = OrderTradeType.Stop;
                        if (Instrument.LastQuote != null && price >= Instrument.LastQuote.AskSpread(_account, Instrument))
                            typ = OrderTradeType.Limit;
                        else if (Instrument.LastQuote != null && price < Instrument.LastQuote.AskSpread(_account, Instrument) && price > Instrument.LastQuote.BidSpread(_account, Instrument))
                            typ = OrderTradeType.Between;
                        else
                            typ = OrderTradeType.Stop;

                        // While a first click is pending, its line is drawn at the stored click Y
                        // across the window, with a price label at the right edge.
                        if (_quickTradeInfo != null)
                        {
                            var lineY = _yClick;
                            Pen line = _orderBuyStylePen;
                            if (_quickTradeInfo.Side != SideBuy)
                                line = _orderSellStylePen;
                            gr.DrawLine(line, window.ClientRectangle.X, lineY, window.ClientRectangle.Right, lineY);

                            // Label width is the text width plus 10 px, but at least 50 px: text
                            // measuring 32.4 gives 50, text measuring 61.7 gives 71 after the
                            // cast.
                            int hwidth = (int)Math.Max(gr.MeasureString(Instrument.formatPrice(_quickTransactionValue, true), TradingChartTool.LabelFont).Width + 10, 50);
                            labelrect = new Rectangle(window.ClientRectangle.Right - hwidth - 3, lineY - 18, hwidth, 16);
                            ThemeManager.DrawButtonFrame(gr, _quickTradeInfo.Side == SideBuy ? TradingChartTool.BuyLineBrush : TradingChartTool.SellLineBrush, null, labelrect, null, AdvancedButtonGroupLocation.Center, true, 7);
                            gr.DrawString(Instrument.formatPrice(_quickTransactionValue, true), TradingChartTool.LabelFont, Brushes.White, labelrect, StringFormats.CenterCenter);
                        }
                        // Despite the names, these are the results for the left and the right
                        // mouse button; each label's colour follows the Side its own result
                        // reports, and an invalid or null result draws no label.
                        ProcessingResult buyTooltip = ProcessingResult.GetTooltipAndPricesForStyle(Instrument, Account, typ, MouseButtons.Left, _quickTradeInfo);
                        ProcessingResult sellTooltip = ProcessingResult.GetTooltipAndPricesForStyle(Instrument, Account, typ, MouseButtons.Right, _quickTradeInfo);
                        if (buyTooltip != null)
                        {
                            if (buyTooltip.IsValid)
                            {
                                buybrush = buyTooltip.Side == SideBuy ? TradingChartTool.BuyBrush : TradingChartTool.SellBrush;
                                buytxt = GetQuickTradeTooltip(buyTooltip);
                            }
                            else
                                buybrush = null;
                        }
                        if (sellTooltip != null)
                        {
                            if (sellTooltip.IsValid)
                            {
                                sellbrush = sellTooltip.Side == SideBuy ? TradingChartTool.BuyBrush : TradingChartTool.SellBrush;
                                selltxt = GetQuickTradeTooltip(sellTooltip);
                            }
                            else
                                sellbrush = null;
                        }
                        if (buybrush != null)
                        {
                            // The left-button label sits left of the cursor and the right-button
                            // label right of it, both 24 px above the mouse.
                            int hwidth = (int)Math.Max(gr.MeasureString(buytxt, TradingChartTool.LabelFont).Width + 10, 50);
                            labelrect = new Rectangle(_mouseLocation.X - hwidth - 10, _mouseLocation.Y - 24, hwidth, 16);
                            ThemeManager.DrawButtonFrame(gr, buybrush, null, labelrect, null, AdvancedButtonGroupLocation.Center, true, 7);
                            gr.DrawString(buytxt, TradingChartTool.LabelFont, Brushes.White, labelrect, StringFormats.CenterCenter);
                        }
                        if (sellbrush != null)
                        {
                            int hwidth = (int)Math.Max(gr.MeasureString(selltxt, TradingChartTool.LabelFont).Width + 10, 50);
                            labelrect = new Rectangle(_mouseLocation.X + 10, _mouseLocation.Y - 24, hwidth, 16);
                            ThemeManager.DrawButtonFrame(gr, sellbrush, null, labelrect, null, AdvancedButtonGroupLocation.Center, true, 7);
                            gr.DrawString(selltxt, TradingChartTool.LabelFont, Brushes.White, labelrect, StringFormats.CenterCenter);
                        }
                        // In drag-trade mode a step counter is shown under the cursor: "1/2"
                        // before the first click, "2/2" once a first click is pending.
                        if (_isDragTradeEnabled)
                        {
                            selltxt = null;
                            if (_quickTradeInfo != null)
                                selltxt = "2/2";
                            else
                                selltxt = "1/2";
                            if (!string.IsNullOrEmpty(selltxt))
                            {
                                labelrect = new Rectangle(_mouseLocation.X + 10, _mouseLocation.Y + 12, 50, 16);
                                ThemeManager.DrawButtonFrame(gr, TradingChartTool.MultiplierBackgroundBrush, null, labelrect, null, AdvancedButtonGroupLocation.Center, true, 7);
                                gr.DrawString(selltxt, TradingChartTool.LabelFont, Brushes.White, labelrect, StringFormats.CenterCenter);
                            }
                        }
                    }
                    catch { }
                }
            }
        }
        #endregion

        #region GetContextMenu
        /// <summary>
        /// Gives a menu only for a left-button click on a trading tool while neither this layer nor
        /// the application is read-only; every other case returns null.
        /// </summary>
        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            if (!_isReadOnly)
            {
                if (HoveredTool is TradingChartTool && e.Button == MouseButtons.Left)
                {
                    if (Utils.IsReadOnlyMode)
                        return null;

                    // A click on a hidden kind of tool falls back to the base menu.
                    if (!_showPositions && HoveredTool.GetType() == typeof(PositionOverlay) ||
                        !_showOrders && HoveredTool.GetType() == typeof(OrderChartTool) ||
                        !ShowEvents && HoveredTool.GetType() == typeof(Charting.TradeMarker))
                    {
                        return base.GetContextMenu(e, chart);
                    }

                    // Refreshes every tool in _allTools before building the menu, then updates the
                    // hovered tool with the hit test of this click.
                    if (_allTools.Count > 0)
                    {
                        foreach (TradingChartTool tool in _allTools)
                        {
                            if (tool != null)
                                tool.Updated();
                        }
                    }

                    HoveredTool.OnMouseMove(chart.HitTestMouse(e));
                    List<Menus.MenuItem> items = new List<Menus.MenuItem>();

                    // A stop-loss line belonging to a position gets a "linked to position" entry
                    // and an order line a "linked to order" entry for its parent order; other
                    // tools get a menu built from an empty item list.
                    SlTpOrderTool i = HoveredTool as SlTpOrderTool;
                    if (i != null &&
                        i.Order is PositionItem && i.SlTpOrder.IsSLOrder)
                    {
                        items.Add(new Menus.MenuItem(ContextMenuFactory.CreateMenuItem(MenuAction.LinkedToPosition, i.Order, true)));
                    }
                    else if (HoveredTool is OrderChartTool)
                    {
                        TradeOrder parentOrder = ((OrderChartTool)HoveredTool).ParentOrder;
                        items.Add(new Menus.MenuItem(ContextMenuFactory.CreateMenuItem(MenuAction.LinkedToOrder, parentOrder, true)));
                    }

                    var menu = new ContextMenuStrip();
                    ChartActionProcessor.BuildContextMenu(menu, items, chart);
                    return menu;
                }
            }
            return null;
        }
        #endregion

        #region SkipTool
        /// <summary>
        /// Disables mouse ownership for trading tools when they are invisible
        /// </summary>
        /// <param name="tool">Skipped tool</param>
        /// <returns>True if tool is invisible, false otherwise</returns>
        public override bool SkipTool(ChartDrawing tool, bool ignoreTimeFrameCheck = false)
        {
            // Tools that are not TradingChartTool are never skipped.
            TradingChartTool item = tool as TradingChartTool;
            if (item != null && !item.Visible)
                return true;

            return false;
        }
        #endregion

        #region RemoveNotSyncTools
        protected override void RemoveNotSyncTools()
        {
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Instrument is cleared while _orderEntry still exists, because the Instrument setter
        /// writes to it and rebuilds the tools; only then is the control disposed and dropped.
        /// </summary>
        public override void Dispose()
        {
            _advancedChartPanelContext = null;

            if (_orderEntry != null)
            {
                Instrument = null;
                _orderEntry.Dispose();
                _orderEntry = null;
            }
            base.Dispose();
        }
        #endregion

        #region GetCursor
        /// <summary>
        /// No cursor while the chart lacks correct data. Inside the window the quick-trading cursor
        /// wins over the hovered tool's own cursor; otherwise the base decides (null).
        /// </summary>
        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            if (!Chart.HasCorrectData)
                return null;

            if (e.CursorInObject != null)
            {
                if (e.CursorInObject.ClientRectangle.Contains(_mouseLocation))
                {
                    if (IsQuickTradingAvailable)
                    {
                        return _quickTradingCursor;
                    }
                    else if (HoveredTool != null && HoveredTool is TradingChartTool)
                    {
                        return ((TradingChartTool)HoveredTool).GetCursor(e);
                    }
                }
            }
            return null;
        }
        #endregion

        #region GetTooltip
        /// <summary>
        /// Delegates to the hovered trading tool only when the mouse is inside the window under the
        /// cursor.
        /// </summary>
        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            if (e.CursorInObject != null)
            {
                if (e.CursorInObject.ClientRectangle.Contains(_mouseLocation))
                {
                    if (HoveredTool != null && HoveredTool is TradingChartTool)
                    {
                        return ((TradingChartTool)HoveredTool).GetTooltip(e);
                    }
                }
            }
            return null;
        }
        #endregion

        #region processSelectionList
        protected override void ProcessSelectionList(int x, int y, Rectangle screenRectangle)
        {
        }
        #endregion

        #region private methods
        #region GetQuickTradeTooltip
        /// <summary>
        /// Picks a translation key from the side and whether the order type is a limit type; when
        /// Utils.IsMwstActive() is on, stop orders are named stop-limit.
        /// </summary>
        private static string GetQuickTradeTooltip(ProcessingResult processingResult)
        {
            string str = string.Empty;

            if (processingResult.Side == SideBuy)
            {
                if (AssetOrderType.IsLimit(processingResult.OrderType))
                {
                    str = "chart.quickTrading.Buy limit";
                }
                else
                {
                    str = Utils.IsMwstActive() ? "chart.quickTrading.Buy stop limit" : "chart.quickTrading.Buy stop";
                }
            }
            else if (AssetOrderType.IsLimit(processingResult.OrderType))
            {
                str = "chart.quickTrading.Sell limit";
            }
            else
            {
                str = Utils.IsMwstActive() ? "chart.quickTrading.Sell stop limit" : "chart.quickTrading.Sell stop";
            }

            return Localization2.Translate(str);
        }
        #endregion

        /// <summary>
        /// Processes mouse down event over the Control.
        /// </summary>
        /// <param name="e">Mouse args.</param>
        /// <returns>True if object has consumed the event.</returns>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            // The press point is stored first; ProcessMouseClick compares it with the release
            // point to tell a click from a drag.
            try
            {
                if (!Chart.HasCorrectData)
                    return false;

                _startPosition = e.Location;

                // With quick trading on inside the window, left and right presses are consumed so
                // no tool starts a drag; the click handler then places the order.
                if (IsQuickTradingAvailable)
                {
                    if (e.CursorInObject != null)
                    {
                        if (e.CursorInObject.ClientRectangle.Contains(_mouseLocation))
                        {
                            if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                            {
                                e.Handled = true;

                                return true;
                            }
                        }
                    }
                }
                // Otherwise hover state is refreshed at the press point before the base handler
                // selects or drags a tool.
                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                {
                    HandleHover(e, e.Location.X, e.Location.Y);
                    return base.ProcessMouseDown(e);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            return false;
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            try
            {
                if (!Chart.HasCorrectData)
                    return false;

                // Every tool gets the move first; _mouseLocation is updated afterwards, before the
                // quick-trading check that reads it through the hover state.
                base.ProcessMouseMove(e);
                //update position when mouse move 
                foreach (ChartDrawing drawingObjet in _tools)
                {
                    drawingObjet.OnMouseMove(e);
                }

                _mouseLocation = e.Location;
                if (IsQuickTradingAvailable)
                {
                    if (e.CursorInObject != null)
                    {
                        if (e.CursorInObject.ClientRectangle.Contains(_mouseLocation))
                        {
                            e.Handled = true;
                            return true;
                        }
                    }
                }
                return false;

            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

            return false;
        }

        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            if (!Chart.HasCorrectData)
                return false;

            // Hover is refreshed on release only when the hovered tool did not move; the tool must
            // have mouse state here.
            if (HoveredTool != null && !HoveredTool.MouseState.IsMoving)
            {
                HandleHover(e, e.Location.X, e.Location.Y);

            }
            return base.ProcessMouseUp(e);
        }

        /// <summary>
        /// Places quick orders: a plain click sends a single order, while drag-trade mode needs two
        /// clicks, the first storing a price and the second sending a linked pair. Errors are
        /// logged and reset any pending first click.
        /// </summary>
        public override bool ProcessMouseClick(ChartHitMouseEventArgs e)
        {
            try
            {
                if (IsQuickTradingAvailable)
                {
                    //check rectangles
                    if (e.CursorInObject != null)
                    {
                        if (e.CursorInObject.ClientRectangle.Contains(_mouseLocation))
                        {
                            // A press and release more than _visualTradingDelta pixels apart on
                            // either axis is a drag, not a click, and places nothing.
                            if (!isMovedByXDelta(_startPosition, e.Location, _visualTradingDelta))
                            {
                                OrderTicket orderOptions = null;
                                //get calculated price according to the Y position
                                double price = e.CursorInObject.YAxis.PriceToPixel(e.Y);
                                //get correct price from selected style
                                DataMode axisStyle = Chart.ScaleSettings != null ? Chart.ScaleSettings.ScaleType : DataMode.Normal;
                                switch (axisStyle)
                                {
                                    case DataMode.LogLinear:
                                        price = Chart.ScaleSettings.LogScale.FromScale(price);
                                        break;
                                    case DataMode.LogLog:
                                        price = Chart.ScaleSettings.InverseLogScale.FromScale(price);
                                        break;
                                }
                                //round calculated price to nearest valid according to instrument description
                                price = Instrument.roundPrice(price);
                                //find style for new order
                                OrderTradeType type = OrderTradeType.Stop;
                                // Same style rule as in Draw, so the order placed matches the
                                // labels shown.
                                if (Instrument.LastQuote != null && price >= Instrument.LastQuote.AskSpread(_account, Instrument))
                                    type = OrderTradeType.Limit;
                                else if (Instrument.LastQuote != null && price < Instrument.LastQuote.AskSpread(_account, Instrument) && price > Instrument.LastQuote.BidSpread(_account, Instrument))
                                    type = OrderTradeType.Between;
                                else
                                    type = OrderTradeType.Stop;
                                //quick trading on mouse click
                                if (_isDragTradeEnabled && _quickTradeInfo == null)
                                {
                                    // First click of a drag trade: the order for the pressed
                                    // button, its price and its pixel Y are kept for the pending
                                    // line and the second click.
                                    _quickTradeInfo = ProcessingResult.GetTooltipAndPricesForStyle(Instrument, Account, type, e.Button, null);
                                    _quickTransactionValue = price;
                                    _yClick = e.Y;
                                }
                                else if (_isDragTradeEnabled && _quickTradeInfo != null)
                                {
                                    //set second index value               
                                    orderOptions = new OrderTicket();
                                    orderOptions.OrderType = new System.Nullable<int>(OrderTypeOtoco);
                                    int firstOrder = OrderTypeStop;
                                    // A first-click stop order becomes stop-limit when
                                    // Utils.IsMwstActive() is on and stop-limit orders are allowed
                                    // for the account and instrument.
                                    if (_quickTradeInfo.OrderType == OrderTypeStop && Utils.IsMwstActive() && OrderValidator.CheckAvailableTypes(new OrderTypeRequest(new List<Account>() { Account }, Instrument, OrderTypeStopLimit, Utils.DefaultProductType)).Allowed)
                                        firstOrder = OrderTypeStopLimit;
                                    else
                                        firstOrder = _quickTradeInfo.OrderType;
                                    OrderLeg secondMultiledgItem = new OrderLeg();
                                    secondMultiledgItem.EntryOrderType = firstOrder;
                                    orderOptions.Leg = secondMultiledgItem;
                                    orderOptions.Side = new System.Nullable<int>(_quickTradeInfo.Side);
                                    orderOptions.OrderPrice = new System.Nullable<double>(_quickTransactionValue);
                                    orderOptions.StopPrice = new System.Nullable<double>(price);
                                    //firstly get valid value for order and then override it
                                    ProcessingResult newTrade = ProcessingResult.GetTooltipAndPricesForStyle(Instrument, Account, type, e.Button, _quickTradeInfo);
                                    // An invalid second leg drops the pending trade and still
                                    // consumes the click.
                                    if (!newTrade.IsValid)
                                    {
                                        //if new trade is invalid reset data
                                        ResetQuickTrading();
                                        return true;
                                    }
                                    else
                                    {
                                        secondMultiledgItem.Side = newTrade.Side;
                                        // The second leg uses the same stop-to-stop-limit rule as
                                        // the first.
                                        int m_orderType = newTrade.OrderType == OrderTypeStop && Utils.IsMwstActive() && OrderValidator.CheckAvailableTypes(new OrderTypeRequest(new List<Account>() { Account }, Instrument, OrderTypeStopLimit, Utils.DefaultProductType)).Allowed ? OrderTypeStopLimit : newTrade.OrderType;
                                        secondMultiledgItem.OrderType = m_orderType;

                                    }
                                }
                                else if (!_isDragTradeEnabled)
                                {
                                    ProcessingResult tooltip = ProcessingResult.GetTooltipAndPricesForStyle(Instrument, Account, type, e.Button, null);
                                    // A null result places nothing, clears pending state and
                                    // leaves the click unconsumed.
                                    if (null == tooltip)
                                    {
                                        ResetQuickTrading();
                                        return false;
                                    }
                                    else
                                    {
                                        orderOptions = new OrderTicket();
                                        orderOptions.OrderType = new System.Nullable<int>(tooltip.OrderType);
                                        orderOptions.Side = new System.Nullable<int>(tooltip.Side);
                                        // Stop and stop-limit orders carry the clicked price as
                                        // the stop price; every other type carries it as the order
                                        // price.
                                        if (tooltip.OrderType == OrderTypeStopLimit || tooltip.OrderType == OrderTypeStop)
                                        {
                                            orderOptions.StopPrice = new System.Nullable<double>(price);
                                        }
                                        else
                                        {
                                            orderOptions.OrderPrice = new System.Nullable<double>(price);
                                        }
                                    }
                                }
                                //check result order
                                if (orderOptions != null)
                                {
                                    //reset after processing
                                    ResetQuickTrading();

                                    ((ChartStyles.IVisualTradingHost)_advancedChartPanelContext).VisualTrading((OrderBase)null, ChartStyles.VisualTradingAction.Default, new ChartStyles.TradingContext() { QuickTradeConfig = orderOptions });
                                }
                                e.Handled = true;
                                return true;

                            }
                        }
                    }
                }
                if (IsQuickTradingAvailable)
                {
                    // A right click that ended away from the press point is consumed while quick
                    // trading is on, so it opens no base menu.
                    if (e.Location != _startPosition && e.Button == MouseButtons.Right)
                        return true;
                }
                // Only left clicks reach the base handler; other buttons return false.
                if (e.Button == MouseButtons.Left)
                {
                    return base.ProcessMouseClick(e);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                ResetQuickTrading();
            }
            return false;

        }

        public override void ProcessMouseLeave(EventArgs e)
        {
            // (-1,-1) marks that there is no mouse position, so no quick-trade labels are drawn.
            _mouseLocation = new Point(-1, -1);
            ResetQuickTrading();
        }
        /// <summary>Switches quick (drag) trading off; true when it was on or a first click was pending.</summary>
        public bool Deactivate()
        {
            // Reports whether drag mode was on or a first click was pending before both are
            // switched off.
            bool wasActive = _isDragTradeEnabled || _quickTradeInfo != null;
            _isDragTradeEnabled = false;
            ResetQuickTrading();
            return wasActive;
        }

        private void ResetQuickTrading()
        {
            // -1 in both the price and the pixel Y means no first click is pending; Draw only
            // reads them while _quickTradeInfo is set.
            _quickTransactionValue = _yClick = -1;
            _quickTradeInfo = null;
        }

        /// <summary>
        /// True when the two points differ by more than delta on either axis. With delta 5,
        /// (100,100) to (104,106) differs by 6 on Y and counts as moved.
        /// </summary>
        private bool isMovedByXDelta(Point startPosition, Point endPosition, double delta)
        {
            double xd = startPosition.X >= endPosition.X ? startPosition.X - endPosition.X : endPosition.X - startPosition.X;
            double yd = startPosition.Y >= endPosition.Y ? startPosition.Y - endPosition.Y : endPosition.Y - startPosition.Y;
            return xd > delta || yd > delta;
        }
        #region private mehtods
        /// <summary>
        /// Shared by all instances through a static field, so a reload replaces the cursor for
        /// every chart.
        /// </summary>
        public static void LoadCursors()
        {
            _quickTradingCursor = new Cursor(ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.cursors.buySellCursor.png", false).GetHicon());
        }


        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Pen colours are reset to the theme's buy and sell colours, replacing colours set
            // through callBack.
            _positionBuyStylePen.Color = _orderBuyStylePen.Color = ThemeManager.Instance.ActiveTheme.Colors.BuyColor;
            _positionSellStylePen.Color = _orderSellStylePen.Color = ThemeManager.Instance.ActiveTheme.Colors.SellColor;
        }
        #endregion

        #region IPropertyOwner Members
        /// <summary>
        /// Method which will collect custom tool properties for properties grid
        /// </summary>
        public override ArrayList Properties
        {
            // Builds the property-grid entries; each name here must match the key callBack reads.
            // An error stops the list where it is and returns what was added so far.
            get
            {
                ArrayList arrayList = base.Properties;
                try
                {
                    ChartStyles.PropertyItem prProp;
                    string tooltip;
                    tooltip = $"#0#{Localization2.Translate("property.SeparatorGroup.OpenPositions")}";
                    // DependentNames tie the style rows to the show-positions switch; they must
                    // match the names of the two rows that follow, one of which has no "property."
                    // prefix.
                    prProp = new ChartStyles.PropertyItem("property.showPositions", _showPositions, 4, "property.Visual Trading");
                    prProp.Tooltip = tooltip;
                    prProp.DependentNames.AddRange(new string[] { "PositionBuyStyleWidth", "property.PositionSellStyleWidth" });
                    prProp.SortIndex = 0;
                    arrayList.Add(prProp);

                    // Each LineStyle carries the pen colour, the style index from the *StyleWidth
                    // property and the pen's width rounded down to an integer.
                    ChartStyles.LineStyle styleHolder = new ChartStyles.LineStyle(_positionBuyStylePen.Color, PositionBuyStyleWidth, (int)_positionBuyStylePen.Width);
                    prProp = new ChartStyles.PropertyItem("PositionBuyStyleWidth", styleHolder, 187, "property.Visual Trading");
                    prProp.Tooltip = tooltip;
                    prProp.IsVisible = _showPositions;
                    prProp.SortIndex = 1;
                    arrayList.Add(prProp);

                    styleHolder = new ChartStyles.LineStyle(_positionSellStylePen.Color, PositionSellStyleWidth, (int)_positionSellStylePen.Width);
                    prProp = new ChartStyles.PropertyItem("property.PositionSellStyleWidth", styleHolder, 187, "property.Visual Trading");
                    prProp.Tooltip = tooltip;
                    prProp.IsVisible = _showPositions;
                    prProp.SortIndex = 2;
                    arrayList.Add(prProp);

                    tooltip = $"#1#{Localization2.Translate("property.SeparatorGroup.ActiveOrders")}";
                    prProp = new ChartStyles.PropertyItem("property.showOrders", _showOrders, 4, "property.Visual Trading");
                    prProp.Tooltip = tooltip;
                    prProp.DependentNames.AddRange(new string[] {
                        "property.OrderBuyStyleWidth",
                        "property.OrderSellStyleWidth",
                    });
                    prProp.SortIndex = 3;
                    arrayList.Add(prProp);

                    styleHolder = new ChartStyles.LineStyle(_orderBuyStylePen.Color, OrderBuyStyleWidth, (int)_orderBuyStylePen.Width);
                    prProp = new ChartStyles.PropertyItem("property.OrderBuyStyleWidth", styleHolder, 187, "property.Visual Trading");
                    prProp.Tooltip = tooltip;
                    prProp.IsVisible = _showOrders;
                    prProp.SortIndex = 4;
                    arrayList.Add(prProp);

                    styleHolder = new ChartStyles.LineStyle(_orderSellStylePen.Color, OrderSellStyleWidth, (int)_orderSellStylePen.Width);
                    prProp = new ChartStyles.PropertyItem("property.OrderSellStyleWidth", styleHolder, 187, "property.Visual Trading");
                    prProp.Tooltip = tooltip;
                    prProp.IsVisible = _showOrders;
                    prProp.SortIndex = 5;
                    arrayList.Add(prProp);

                    tooltip = $"#2#{Localization2.Translate("property.SeparatorGroup.ExecutedOrders")}";
                    prProp = new ChartStyles.PropertyItem("property.showEvents", ShowEvents, 4, "property.Visual Trading");
                    prProp.Tooltip = tooltip;
                    prProp.SortIndex = 10;
                    arrayList.Add(prProp);

                    tooltip = $"#3#{Localization2.Translate("property.SeparatorGroup.additional")}";
                    prProp = new ChartStyles.PropertyItem("ShowVisualTradingOnLeftSide", _showOnLeftSide, 4, "property.Visual Trading");
                    prProp.Tooltip = tooltip;
                    prProp.SortIndex = 20;
                    arrayList.Add(prProp);

                    //Show or hide VT OEP
                    prProp = new ChartStyles.PropertyItem("property.ShowVisualTradingOePanel", _isTradePanelEnabled, 4, "property.Visual Trading");
                    prProp.Description = Localization2.Translate("property.ShowVisualTradingOePanel.Tooltip");
                    prProp.Tooltip = tooltip;
                    prProp.SortIndex = 21;
                    // Disabled when this layer is read-only or trading limits are on.
                    prProp.Enabled = !_isReadOnly && !AdvancedChartControl.TradingLimitingEnabled;
                    arrayList.Add(prProp);

                    prProp = new ChartStyles.PropertyItem("property.ShowAlerts", ShowAlerts, 4, "property.Alerts");
                    prProp.Description = Localization2.Translate("property.ShowAlerts");
                    prProp.SortIndex = 100;
                    prProp.Enabled = !_isReadOnly;
                    arrayList.Add(prProp);
                }
                catch (Exception)
                {
                }
                return arrayList;
            }
        }
        /// <summary>
        /// Method which will fill custom tool properties with values from properties grid
        /// </summary>
        /// <param name="properties">	collection of properties </param>
        public override void callBack(ArrayList properties)
        {
            // Reads values back from the property grid by the keys used in Properties; GetValue's
            // third argument is the fallback, so a missing key keeps the current value. Errors
            // stop the remaining reads and are swallowed.
            try
            {
                //events
                ShowEvents = (bool)ChartStyles.PropertyItem.GetValue(properties, "property.showEvents", ShowEvents);
                //orders
                _showOrders = (bool)ChartStyles.PropertyItem.GetValue(properties, "property.showOrders", _showOrders);
                _showOnLeftSide = (bool)ChartStyles.PropertyItem.GetValue(properties, "ShowVisualTradingOnLeftSide", _showOnLeftSide);
                //alerts
                ShowAlerts = (bool)ChartStyles.PropertyItem.GetValue(properties, "property.ShowAlerts", ShowAlerts) && AlertManagement.AlertManager.Instance.IsEnabled;
                //positions
                _showPositions = (bool)ChartStyles.PropertyItem.GetValue(properties, "property.showPositions", _showPositions);

                //Show or hide VT OEP
                bool? isTradePanelEnabled = (bool?)ChartStyles.PropertyItem.GetValue(properties, "property.ShowVisualTradingOePanel", null);
                if (isTradePanelEnabled.HasValue)
                    _isTradePanelEnabled = isTradePanelEnabled.Value;

                ChartStyles.LineStyle styleProperty;
                styleProperty = (ChartStyles.LineStyle)ChartStyles.PropertyItem.GetValue(properties, "property.PositionSellStyleWidth", null);
                if (styleProperty != null)
                {
                    // The style index is set first because that setter replaces the pen with the
                    // one Utils.ApplyLineStyle returns; width and colour are then set on that pen.
                    PositionSellStyleWidth = styleProperty.dashStyle;
                    _positionSellStylePen.Width = styleProperty.StyleWidth;
                    _positionSellStylePen.Color = styleProperty.lineColor;
                }
                styleProperty = (ChartStyles.LineStyle)ChartStyles.PropertyItem.GetValue(properties, "PositionBuyStyleWidth", null);
                if (styleProperty != null)
                {
                    PositionBuyStyleWidth = styleProperty.dashStyle;
                    _positionBuyStylePen.Width = styleProperty.StyleWidth;
                    _positionBuyStylePen.Color = styleProperty.lineColor;
                }
                styleProperty = (ChartStyles.LineStyle)ChartStyles.PropertyItem.GetValue(properties, "property.OrderSellStyleWidth", null);
                if (styleProperty != null)
                {
                    OrderSellStyleWidth = styleProperty.dashStyle;
                    _orderSellStylePen.Width = styleProperty.StyleWidth;
                    _orderSellStylePen.Color = styleProperty.lineColor;
                }
                styleProperty = (ChartStyles.LineStyle)ChartStyles.PropertyItem.GetValue(properties, "property.OrderBuyStyleWidth", null);
                if (styleProperty != null)
                {
                    OrderBuyStyleWidth = styleProperty.dashStyle;
                    _orderBuyStylePen.Width = styleProperty.StyleWidth;
                    _orderBuyStylePen.Color = styleProperty.lineColor;
                }
            }
            catch { }
        }
        #endregion

        #region interface methods
        #region position
        /// <summary>
        /// Finds the position's stop-loss line by its stop-loss order ID; a linked SLL line is
        /// unlinked, removed and disposed before the stop-loss line itself.
        /// </summary>
        public void RemoveSLOrder(PositionItem position)
        {
            var positionTool = FindTool(((OrderBase)position.GetStopLossOrder()).GetId(), typeof(SlTpOrderTool)) as SlTpOrderTool;
            if (positionTool != null)
            {
                SlTpOrderTool slLimitTool = positionTool.SlLimitTool;
                if (slLimitTool != null)
                {
                    SlTpOrderTool.UnlinkTools(positionTool, slLimitTool);
                    _tools.Remove(slLimitTool);
                    slLimitTool.Dispose();
                }
                _tools.Remove(positionTool);
                positionTool.Dispose();
            }
        }
        /// <summary>
        /// Removes and disposes the take-profit line found by the take-profit order ID, if any.
        /// </summary>
        public void RemoveTPOrder(PositionItem position)
        {
            TradingChartTool tpTool = FindTool(((OrderBase)position.GetTakeProfitOrder()).GetId(), typeof(SlTpOrderTool));
            if (tpTool != null)
            {
                _tools.Remove(tpTool);
                tpTool.Dispose();
            }
        }

        /// <summary>
        /// Creates the stop-loss line, plus a linked SLL line when the position has a stop-loss
        /// limit, or updates existing ones and makes the SLL line follow HasStopLossLimit. Nothing
        /// happens for a null position or one without a stop-loss order.
        /// </summary>
        public void AddSLOrder(PositionItem position)
        {
            if (position == null ||
                position.GetStopLossOrder() == null)
                return;

            TradingChartTool slTool = FindTool(((OrderBase)position.GetStopLossOrder()).GetId(), typeof(SlTpOrderTool));
            if (slTool == null)
            {
                SlTpOrderTool item = new SlTpOrderTool(position, position.GetStopLossOrder(), _advancedChartPanelContext, this, SLTPOrder.SL);
                _tools.Add(item);

                if (((OrderBase)position).HasStopLossLimit)
                {
                    SlTpOrderTool slLimitItem = new SlTpOrderTool(position, position.GetStopLossOrder(), _advancedChartPanelContext, this, SLTPOrder.SLL);

                    SlTpOrderTool.LinkTools(item, slLimitItem);

                    _tools.Add(slLimitItem);
                }
            }
            else
            {
                ((SlTpOrderTool)slTool).Order = position;
                slTool.Updated();

                SlTpOrderTool slLimitTool = ((SlTpOrderTool)slTool).SlLimitTool;
                if (((OrderBase)position).HasStopLossLimit)
                {
                    if (slLimitTool == null)
                    {
                        slLimitTool = new SlTpOrderTool(position, position.GetStopLossOrder(), _advancedChartPanelContext, this, SLTPOrder.SLL);
                        SlTpOrderTool.LinkTools((SlTpOrderTool)slTool, slLimitTool);
                        _tools.Add(slLimitTool);
                    }
                    else
                    {
                        slLimitTool.Order = position;
                        slLimitTool.Updated();
                    }

                }
                else
                {
                    if (slLimitTool != null)
                    {
                        SlTpOrderTool.UnlinkTools((SlTpOrderTool)slTool, slLimitTool);
                        _tools.Remove(slLimitTool);
                        slLimitTool.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Creates or updates the take-profit line; nothing happens without a take-profit order.
        /// </summary>
        public void AddTPOrder(PositionItem position)
        {
            if (position == null ||
                position.GetTakeProfitOrder() == null)
                return;

            TradingChartTool tpTool = FindTool(((OrderBase)position.GetTakeProfitOrder()).GetId(), typeof(SlTpOrderTool));
            if (tpTool == null)
            {
                _tools.Add(new SlTpOrderTool(position, position.GetTakeProfitOrder(), _advancedChartPanelContext, this, SLTPOrder.TP));
            }
            else
            {
                ((SlTpOrderTool)tpTool).Order = position;
                tpTool.Updated();
            }
        }
        #endregion
        #region remove
        /// <summary>
        /// Before removal, the overlay's collapsed state is saved in _toolsGroups under the
        /// position ID.
        /// </summary>
        public void RemovePosition(PositionItem position)
        {
            List<TradingChartTool> toRemove = new List<TradingChartTool>();

            var positionTool = FindTool(((OrderBase)position).GetId(), typeof(PositionOverlay));
            if (positionTool != null)
            {
                _toolsGroups[((OrderBase)position).GetId()] = positionTool.Collapsed;
                toRemove.Add(positionTool);
            }

            removeItems(toRemove);
        }

        /// <summary>
        /// Looks for an order line (OrderChartTool, then TradingOrderLine); if none, the ID is
        /// treated as a stop-loss or take-profit line's own ID. An order line also takes down the
        /// tools whose IDs are the order ID plus "-SL" or "-TP", and any SLL line linked to the
        /// stop-loss.
        /// </summary>
        public void RemoveOrder(TradeOrder order)
        {
            List<TradingChartTool> toRemove = new List<TradingChartTool>();

            var orderTool = FindTool(((OrderBase)order).GetId(), typeof(OrderChartTool));
            if (orderTool == null)
            {
                orderTool = FindTool(((OrderBase)order).GetId(), typeof(TradingOrderLine));
            }


            if (orderTool == null)
            {
                orderTool = FindTool(((OrderBase)order).GetId(), typeof(SlTpOrderTool));
                if (orderTool != null)
                {
                    toRemove.Add(orderTool);
                    SlTpOrderTool slLimitTool = ((SlTpOrderTool)orderTool).SlLimitTool;
                    if (slLimitTool != null)
                    {
                        SlTpOrderTool.UnlinkTools((SlTpOrderTool)orderTool, slLimitTool);

                        toRemove.Add(slLimitTool);
                    }
                }
            }
            else
            {
                toRemove.Add(orderTool);

                var slTool = FindTool(((OrderBase)order).GetId() + "-SL", typeof(SlTpOrderTool)) as SlTpOrderTool;
                if (slTool != null)
                {
                    toRemove.Add(slTool);
                    SlTpOrderTool slLimitTool = slTool.SlLimitTool;
                    if (slLimitTool != null)
                    {
                        SlTpOrderTool.UnlinkTools(slTool, slLimitTool);
                        toRemove.Add(slLimitTool);
                    }
                }

                var tpTool = FindTool(((OrderBase)order).GetId() + "-TP", typeof(SlTpOrderTool));
                if (tpTool != null)
                {
                    toRemove.Add(tpTool);
                }
            }

            removeItems(toRemove);
        }
        /// <summary>
        /// Removes and disposes each tool; nulls are skipped.
        /// </summary>
        private void removeItems(List<TradingChartTool> toRemove)
        {
            foreach (TradingChartTool item in toRemove)
            {
                if (item != null)
                {
                    _tools.Remove(item);
                    item.Dispose();
                }
            }
        }
        #endregion
        #region add/update
        /// <summary>
        /// Adds or refreshes the tool for an order or position. Positions get an overlay; orders
        /// get a line plus their stop-loss, SLL and take-profit lines as in RepopulateTools. For an
        /// existing order those lines are created, updated or removed to match its SlTpHolder; for
        /// positions only the existing ones are refreshed.
        /// </summary>
        public void AddOrderPosition(OrderBase ordOrPos)
        {
            TradingChartTool orderPosition;

            PositionItem position = ordOrPos as PositionItem;
            if (position != null)
            {
                orderPosition = FindTool(((OrderBase)position).GetId(), typeof(PositionOverlay));
            }
            else
            {
                orderPosition = FindTool(ordOrPos.GetId(), typeof(OrderChartTool));
                if (orderPosition == null)
                {
                    orderPosition = FindTool(ordOrPos.GetId(), typeof(TradingOrderLine));
                }
            }

            if (orderPosition == null)
            {
                if (position != null)
                {
                    _tools.Add(new PositionOverlay(position, _advancedChartPanelContext, this));

                    // The overlay just added is looked up again by ID to set its collapsed state.
                    TradingChartTool posTool = FindTool(((OrderBase)position).GetId(), typeof(PositionOverlay));

                    if (posTool != null)
                    {
                        // The collapsed state comes from the line of the order that opened the
                        // position or, failing that, from a value stored in _toolsGroups under
                        // that order's ID, which is then removed; with neither, the overlay keeps
                        // its own default.
                        TradingChartTool posItem = FindTool(position.OpenOrderId, typeof(OrderChartTool));
                        bool? isCollapsed = null;

                        if (posItem != null)
                        {
                            isCollapsed = posItem.Collapsed;
                        }
                        else if (!String.IsNullOrEmpty(position.OpenOrderId))
                        {
                            if (_toolsGroups.ContainsKey(position.OpenOrderId))
                            {
                                isCollapsed = (bool)_toolsGroups[position.OpenOrderId];
                                _toolsGroups.Remove(position.OpenOrderId);
                            }
                        }

                        if (isCollapsed != null)
                        {
                            posTool.Collapsed = isCollapsed.Value;
                        }
                    }

                }
                else
                {
                    TradeOrder visualOrder = ordOrPos as TradeOrder;

                    if (visualOrder != null && (visualOrder.GetOrderType() != OrderTypeMarket || ((OrderBase)visualOrder).GetMarketStopPrice() != 0))
                    {
                        if (visualOrder.GetOrderType() == OrderTypeStopLimit)
                            _tools.Add(new TradingOrderLine(visualOrder, _advancedChartPanelContext, this));
                        else
                        {
                            _tools.Add(new OrderChartTool(visualOrder, _advancedChartPanelContext, this));
                        }


                        var holder = ((OrderBase)visualOrder).SlTpHolder;

                        if (!holder.IsNoStopLoss())
                        {
                            SlTpOrderTool sl = new SlTpOrderTool(visualOrder, null, _advancedChartPanelContext, this, SLTPOrder.SL);
                            _tools.Add(sl);

                            if (!holder.IsNoStopLossLimit())
                            {
                                SlTpOrderTool slLimit = new SlTpOrderTool(visualOrder, null, _advancedChartPanelContext, this, SLTPOrder.SLL);
                                SlTpOrderTool.LinkTools(sl, slLimit);

                                _tools.Add(slLimit);
                            }
                        }

                        if (!holder.IsNoTakeProfit())
                            _tools.Add(new SlTpOrderTool(visualOrder, null, _advancedChartPanelContext, this, SLTPOrder.TP));
                    }


                }
            }
            else
            {
                //update existing item
                orderPosition.Updated();

                TradeOrder visualOrder = ordOrPos as TradeOrder;

                //Sl
                SlTpOrderTool sl = FindTool(ordOrPos.GetId() + "-SL", typeof(SlTpOrderTool)) as SlTpOrderTool;
                var holder = ordOrPos.SlTpHolder;

                // New stop-loss (and SLL) lines are made only for orders, when the holder has a
                // stop-loss and no "-SL" line exists yet.
                if (sl == null && visualOrder != null && !holder.IsNoStopLoss())
                {
                    sl = new SlTpOrderTool(ordOrPos, null, _advancedChartPanelContext, this, SLTPOrder.SL);
                    _tools.Add(sl);

                    if (!holder.IsNoStopLossLimit())
                    {
                        SlTpOrderTool slLimit = new SlTpOrderTool(ordOrPos, null, _advancedChartPanelContext, this, SLTPOrder.SLL);
                        SlTpOrderTool.LinkTools(sl, slLimit);

                        _tools.Add(slLimit);
                    }
                }
                else if (sl != null && visualOrder != null && holder.IsNoStopLoss())
                {
                    SlTpOrderTool slLimit = sl.SlLimitTool;
                    if (slLimit != null)
                    {
                        SlTpOrderTool.UnlinkTools(sl, slLimit);
                        _tools.Remove(slLimit);
                        slLimit.Dispose();
                    }

                    _tools.Remove(sl);
                    sl.Dispose();
                }
                else if (sl != null)
                {
                    sl.Updated();

                    //Sl Limit
                    SlTpOrderTool slLimit = sl.SlLimitTool;
                    // With the stop-loss kept, the SLL line is removed, refreshed or created to
                    // match the holder's stop-loss limit.
                    if (slLimit != null)
                    {
                        if (holder.IsNoStopLossLimit())
                        {
                            SlTpOrderTool.UnlinkTools(sl, slLimit);
                            _tools.Remove(slLimit);
                            slLimit.Dispose();
                        } else
                        {
                            slLimit.Updated();
                        }
                    }
                    else
                    {
                        if (!holder.IsNoStopLossLimit())
                        {
                            slLimit = new SlTpOrderTool(ordOrPos, null, _advancedChartPanelContext, this, SLTPOrder.SLL);
                            SlTpOrderTool.LinkTools(sl, slLimit);
                            _tools.Add(slLimit);

                        }

                    }

                }

                //Tp
                TradingChartTool tp = FindTool(ordOrPos.GetId() + "-TP", typeof(SlTpOrderTool));
                // Take-profit lines follow the same add, remove or refresh rule, with creation and
                // removal only for orders.
                if (tp == null && visualOrder != null && !holder.IsNoTakeProfit())
                    _tools.Add(new SlTpOrderTool(ordOrPos, null, _advancedChartPanelContext, this, SLTPOrder.TP));
                else if (tp != null && visualOrder != null && holder.IsNoTakeProfit())
                {
                    _tools.Remove(tp);
                    tp.Dispose();
                }
                else if (tp != null)
                {
                    tp.Updated();
                }
            }
        }

        /// <summary>
        /// Trade markers are found by TradeId; an existing one is refreshed, not duplicated.
        /// </summary>
        public void AddNewTrade(ITrade trade)
        {
            TradingChartTool tool = FindTool(trade.TradeId, typeof(Charting.TradeMarker));
            if (tool == null)
            {
                _tools.Add(new Charting.TradeMarker(trade, _validTrades, _validTradesInverted, this));
            }
            else
            {
                tool.Updated();
            }
        }

        /// <summary>
        /// Alert lines use the alert ID as text for their tool ID; an existing line is refreshed,
        /// not duplicated.
        /// </summary>
        public void AddOrUpdateAlert(InstrumentAlert alert)
        {
            TradingChartTool tool = FindTool($"{alert.AlertID}", typeof(AlertLinePanel));
            if (tool == null)
            {
                _tools.Add(new AlertLinePanel(alert, _advancedChartPanelContext, this));
            }
            else
            {
                tool.Updated();
            }
        }

        public void RemoveAlert(InstrumentAlert alert)
        {
            TradingChartTool tool = FindTool($"{alert.AlertID}", typeof(AlertLinePanel));
            if (tool != null)
            {
                _tools.Remove(tool);
                tool.Dispose();
            }
        }

        /// <summary>
        /// The alert must be allowed for charts, be for the chart's instrument, and be for the
        /// current account (an alert the server sent carries none: it is the user's, on any of the
        /// user's accounts). No account means no alert lines.
        /// </summary>
        public bool IsValidAlert(InstrumentAlert alert)
        {
            // Instruments match when they are the same reference (both null included) or both
            // exist with equal InstrumentDescription values.
            return alert != null && alert.IsAllowedForChart() && (ReferenceEquals(alert.Instrument, Instrument) || (alert.Instrument != null && Instrument != null && Equals(alert.Instrument.InstrumentDescription, Instrument.InstrumentDescription))) && Account != null && (alert.AccountId == null || alert.AccountId == Account.AccountId);
        }

        #endregion
        #endregion
        #endregion

        #region Inner Class - TradeMarker
        /// <summary>
        /// One executed fill's point on screen and its trade data, gathered by Draw for joining
        /// fills of one order.
        /// </summary>
        private class TradeLink
        {
            public int X;
            public int Y;
            public string Id;
            public OrderSide Side;
            public TradeStatus Status;
            public DateTime Date;
            public bool Buy;
            public Charting.TradeMarker Marker;
        }

        /// <summary>
        /// Orders fills by ascending time; List.Sort is not stable, so fills with equal times may
        /// come out in any order.
        /// </summary>
        private class MarkerTimeComparer : IComparer<TradeLink>
        {
            public static readonly MarkerTimeComparer Instance;

            static MarkerTimeComparer() => Instance = new MarkerTimeComparer();
            public int Compare(TradeLink x, TradeLink y)
            {
                return DateTime.Compare(x.Date, y.Date);
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Account used for order checks, quick tickets and alert matching; set through the Account
        /// property so the tools get rebuilt.
        /// </summary>
        protected internal Account _account;
        protected internal bool _allowQuickOrders;
        /// <summary>
        /// Tools refreshed before a context menu is built; only read in the shown code.
        /// </summary>
        protected internal List<TradingChartTool> _allTools;
        protected internal bool _autoscaleOrders;
        protected internal bool _autoscalePositions;
        protected internal ChartWindow _instanceWindow;
        /// <summary>
        /// Drag-trade mode: on, a quick order takes two clicks and becomes an OTOCO pair.
        /// </summary>
        protected internal bool _isDragTradeEnabled;
        protected internal bool _isReadOnly;
        protected internal bool _isTradeListTable;
        protected internal bool _isTradePanelEnabled;
        protected internal string _label;
        /// <summary>
        /// Last mouse point inside the chart, or (-1,-1) after the mouse leaves; it positions the
        /// quick-trade labels.
        /// </summary>
        protected internal Point _mouseLocation;
        protected internal int _orderBuyStyleIndex;
        protected internal Pen _orderBuyStylePen;
        protected internal int _orderSellStyleIndex;
        protected internal Pen _orderSellStylePen;
        protected internal int _positionBuyStyleIndex;
        protected internal int _positionSellStyleIndex;
        /// <summary>
        /// Shared cursor shown while quick trading is available; loaded by LoadCursors.
        /// </summary>
        protected internal static Cursor _quickTradingCursor;
        /// <summary>
        /// Price of the pending first click, -1 when none.
        /// </summary>
        protected internal double _quickTransactionValue;
        protected internal bool _showAlerts;
        protected internal bool _showEvents;
        protected internal bool _showOnLeftSide;
        protected internal bool _showOrders;
        protected internal bool _showPositions;
        protected internal bool _showQuickTradingButtons;
        /// <summary>
        /// Point of the last mouse press, used to tell clicks from drags.
        /// </summary>
        protected internal Point _startPosition;
        /// <summary>
        /// Position ID to collapsed flag (a bool), saved when an overlay is removed and read back
        /// when one is added; cleared by RepopulateTools.
        /// </summary>
        protected internal Hashtable _toolsGroups;
        /// <summary>
        /// Dictionaries handed to every trade marker at creation and emptied by Draw each frame;
        /// they are kept as the same instances for that reason.
        /// </summary>
        internal Dictionary<int, List<Charting.TradeMarker>> _validTrades;
        internal Dictionary<int, List<Charting.TradeMarker>> _validTradesInverted;
        protected internal bool _visible;
        /// <summary>
        /// Pixel distance between press and release that still counts as a click; set to 5.
        /// </summary>
        protected internal double _visualTradingDelta;
        /// <summary>
        /// Pixel Y of the pending first click, -1 when none; the pending line is drawn there.
        /// </summary>
        protected internal int _yClick;

        #endregion

        #region Fields

        // The SL/TP lines' names of the settings above: the buy and sell order pens, whether orders
        // and positions are shown, and the labels pinned to the left edge.
        protected internal Pen dxc => _orderBuyStylePen;
        protected internal Pen dxd => _orderSellStylePen;
        protected internal bool dxi => _showOrders;
        protected internal bool dxj => _showPositions;
        protected internal bool dxk => IsHorizontalLayout;

        #endregion

        #region Fields

        /// <summary>
        /// Wraps the base tools list; RepopulateTools assigns a new list through it, and the rest
        /// of the code adds and removes in place.
        /// </summary>
        protected internal List<ChartDrawing> _tools { get => tools; set => tools = value; }
        /// <summary>Order lines are shown (the "show orders" option).</summary>
        public bool OrdersVisible { get => _showOrders; set => _showOrders = value; }
        /// <summary>Position lines are shown (the "show positions" option).</summary>
        public bool PositionsVisible { get => _showPositions; set => _showPositions = value; }
        /// <summary>The labels of the lines are pinned to the chart's left edge (15 px in) rather than drawn at their anchors.</summary>
        public bool IsHorizontalLayout { get; set; }
        public Pen PositionBuyPen => _positionBuyStylePen;
        public Pen PositionSellPen => _positionSellStylePen;
        public Pen OrderBuyPen => _orderBuyStylePen;
        public Pen OrderSellPen => _orderSellStylePen;
        protected internal ChartStyles.ChartPanelContext _advancedChartPanelContext;
        protected internal OrderEntryControl _orderEntry;
        /// <summary>The first click of a two-click drag trade (its order), null when none is pending.</summary>
        protected internal ProcessingResult _quickTradeInfo;
        protected internal Pen _positionBuyStylePen;
        protected internal Pen _positionSellStylePen;
        public bool GridLinesVisible { get; set; }
        public bool TimeGridLinesVisible { get; set; }

        #endregion

        #region Fields the code above uses

        public bool FitAlerts { get; set; }
        public bool FitOrdersPositions { get; set; }

        #endregion
    }
}
