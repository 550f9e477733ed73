using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using AlertServices;
using AppCore;
using ChartModel;
using Localization;
using QuickTrading;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace Charting
{
    /// <summary>
    /// Owns a TradeGraphicsOeImport panel, which supplies the orders, positions and trades, and
    /// passes itself as the host argument to every tool and to the panel it creates.
    /// </summary>
    public class VisualTradingTool : ToolManager, IEditable, IQuickTradingHost, ITradingToolHost
    {
        /// <summary>
        /// Numeric codes compared with OperationResult.BuySell, OperationResult.OrderType and
        /// Order.GetOrderType(). Only SideBuy is ever tested for the side, so any other BuySell
        /// value is treated as sell when pens, brushes and labels are chosen.
        /// </summary>
        private const int SideBuy = 10000;
        private const int OrderTypeLimit = 10030;
        private const int OrderTypeDayStopOffset = 10031;
        private const int OrderTypeStopLimit = 10033;
        private const int OrderTypeStop = 10073;
        private const int OrderTypeOco = 10076;
        /// <summary>
        /// Editor type codes passed to DynProperty: the first is used with every boolean setting,
        /// the second with every LineStyle colour-and-width setting.
        /// </summary>
        private const int PropertyTypeCheckbox = 4;
        private const int PropertyTypeColorWidth = 187;

        /// <summary>
        /// Shared by all instances. The static constructor builds it, every theme change rebuilds
        /// it, and GetCursor returns it whenever quick trading is possible.
        /// </summary>
        private static Cursor buySellCursor;

        private AdvancedChartPanelContext chartPanelContext;
        /// <summary>
        /// When set, CanQuickTrade is false, and Properties hides the OE panel and alert settings.
        /// </summary>
        internal bool readOnlyMode;
        private Account account;
        /// <summary>
        /// When true, order placement by click takes two steps: the first click is stored in
        /// quickOrderResult, and the second click sends an OCO request built from both clicks.
        /// </summary>
        internal bool isOcoCreationMode;
        /// <summary>
        /// Written by RemoveOrderPosition under the Id of a removed position, holding that line's
        /// Collapsed flag. AddOrderPosition reads an entry keyed by the position's open-order ID
        /// and deletes it once used. RepopulateTools empties it.
        /// </summary>
        private Hashtable collapsedStates = new Hashtable();
        private bool quickTradingEnabled;
        private bool clickToTradeEnabled;
        /// <summary>
        /// The same two dictionaries are handed to every PriceLogGraphics tool and emptied at the
        /// start of each Draw, so anything stored in them lasts for a single paint pass.
        /// </summary>
        private Dictionary<int, List<PriceLogGraphics>> buyTradesByPrice;
        private Dictionary<int, List<PriceLogGraphics>> sellTradesByPrice;
        /// <summary>
        /// Order pens also draw the execution connectors and the pending OCO line. ThemeChanged
        /// resets all four colours, and callBack applies the colours the user picked.
        /// </summary>
        private Pen positionBuyPen;
        private Pen positionSellPen;
        private Pen orderBuyPen;
        private Pen orderSellPen;
        /// <summary>
        /// Width values kept apart from each pen's own Width. Every setter passes its value to
        /// Utils.VerifyDashPattern and stores the pen that call returns. Position widths stay at
        /// their default 0 and order widths are set to 4 in the constructor, matching the values
        /// used to build the pens.
        /// </summary>
        private int positionBuyLineWidth;
        private int positionSellLineWidth;
        private int orderBuyLineWidth;
        private int orderSellLineWidth;
        /// <summary>
        /// showOrders and showPositions exclude those tool types from FindMinMax. showOnLeftSide
        /// decides whether tools that start right of the content area still count for scaling.
        /// </summary>
        private bool showOrders;
        private bool showPositions;
        private bool showOnLeftSide;
        private bool showAlerts;
        private bool showExecutedEvents;
        /// <summary>
        /// Only stored here and passed through Properties and callBack.
        /// </summary>
        private bool showOePanel;
        private TradeGraphicsOeImport tradingPanel;
        private string label;
        /// <summary>
        /// Pending first leg of an OCO order, or null when there is none. quickOrderPrice and
        /// quickOrderY hold the price and screen Y of that click, and both are -1 when nothing is
        /// pending.
        /// </summary>
        private OperationResult quickOrderResult;
        private double quickOrderPrice;
        private int quickOrderY;
        /// <summary>
        /// mouseLocation is the last position seen by ProcessMouseMove and becomes (-1,-1) on mouse
        /// leave. mouseDownLocation is the press point, which ProcessMouseClick compares with the
        /// release point to tell a click from a drag.
        /// </summary>
        private Point mouseLocation;
        private Point mouseDownLocation;
        /// <summary>
        /// Tolerance in pixels on each axis for outsideDelta; the constructor sets it to 5.
        /// </summary>
        private double clickDelta;

        /// <summary>
        /// Reports the price range of the counted trade tools so the chart can fit them on its
        /// vertical scale. min starts at Double.MaxValue and max at Double.MinValue, which is the
        /// most negative double, so when no tool counts the pair stays inverted. Returns true in
        /// every case.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow2 window)
        {
            min = Double.MaxValue;
            max = Double.MinValue;
            foreach (ChartTradeTool item in tools)
            {
                if (item != null)
                {

                    Type itemType = item.GetType();
                    // The check compares exact types rather than using "is", so subclasses of
                    // OrderChartItem or PositionLineTool are not hidden by these switches.
                    if (!showOrders && itemType == typeof(OrderChartItem))
                        continue;
                    if (!showPositions && itemType == typeof(PositionLineTool))
                        continue;

                    // Executed trades count only while they lie in the visible range. Any other
                    // tool is skipped when the left-side option is off and its first X coordinate
                    // lies right of the content area.
                    if (item is PriceLogGraphics)
                    {
                        if (!((PriceLogGraphics)item).IsInVisibleRange)
                            continue;
                    }
                    else if (!showOnLeftSide)
                    {
                        if (item.Coordinates[0][0] > window.ContentRectangle.Right)
                            continue;
                    }

                    
                    if (item.Price > max)
                    {
                        max = item.Price;
                    }

                    if (item.Price < min)
                    {
                        min = item.Price;
                    }

                    // A stop-limit panel has a second price, so its OrderPrice widens the range as
                    // well. For example, Price 101.5 and OrderPrice 101.0 make the range at least
                    // 101.0 to 101.5.
                    ChartOrderLinePanel panelItem = item as ChartOrderLinePanel;
                    if (panelItem != null)
                    {
                        if (panelItem.OrderPrice > max)
                            max = panelItem.OrderPrice;
                        if (panelItem.OrderPrice < min)
                            min = panelItem.OrderPrice;
                    }
                }
            }

            // Converts both bounds into the axis scale so they can be compared with the series
            // values. In Standard mode they pass through unchanged.
            switch (Chart.ScaleSettings.Mode)
            {
                case (PriceDisplayMode.Logarithmic):
                    min = Chart.ScaleSettings.LogScale.ToScaled(min);
                    max = Chart.ScaleSettings.LogScale.ToScaled(max);
                    break;

                case (PriceDisplayMode.Percentage):
                    min = Chart.ScaleSettings.PercentScale.ToScaled(min);
                    max = Chart.ScaleSettings.PercentScale.ToScaled(max);
                    break;
            }

            return true;
        }

        /// <summary>
        /// The panel receives the new instrument before the rebuild, because RepopulateTools reads
        /// orders, positions and trades from that panel. The setter needs tradingPanel to be
        /// non-null.
        /// </summary>
        public override AggregationOptions Instrument
        {
            get => base.Instrument;
            set
            {
                base.Instrument = value;
                tradingPanel.Instrument = value;
                RepopulateTools();
            }
        }

        /// <summary>
        /// As with Instrument, the panel receives the account first and then every tool is rebuilt.
        /// </summary>
        public Account Account
        {
            get => account;

            set
            {
                account = value;
                tradingPanel.Account = value;
                RepopulateTools();
            }
        }

        /// <summary>
        /// Turning quick trading off also drops any pending OCO first leg.
        /// </summary>
        public bool QuickTradingEnabled
        {
            set
            {
                quickTradingEnabled = value;
                if (!quickTradingEnabled) ResetOperationProperties();
            }

            get => quickTradingEnabled;
        }

        public bool ClickToTradeEnabled { set => clickToTradeEnabled = value; get => clickToTradeEnabled; }

        /// <summary>
        /// True when a click in the price area may become an order. All of these must hold: no
        /// trade tool is selected or being dragged, not read-only, quick trading or click-to-trade
        /// is on, a limit or a stop order is allowed for the account and instrument, the active
        /// window has an owner with no tool selected, the app is online, this is not the server
        /// platform, the instrument is not blocked, and the chart is unlocked and editable. It is
        /// evaluated anew on every draw, cursor query and mouse event.
        /// </summary>
        public Boolean CanQuickTrade
        {
            get
            {
                // A null selection or a null state counts as not dragging.
                Boolean notDragging = SelectedTool == null || SelectedTool.State == null || !SelectedTool.State.IsDragging;
                Boolean toolSelected = SelectedTool != null && SelectedTool is ChartTradeTool;

                InstrumentDescription instrDesc = Instrument?.InstrumentDescription;
                // Starts as Utils.Strategy; a selected order tool with an order supplies that
                // order's product type instead.
                ProductType productType = Utils.Strategy;
                OrderChartItem orderItem = SelectedTool as OrderChartItem;
                if (orderItem != null && orderItem.Order != null)
                    productType = orderItem.Order.ProductType;
                // The && chain stops at the first false term, so the two OrderChecker calls and
                // the cache lookups run only after the cheap flags pass. A limit order is checked
                // first, then a stop order, and either one being allowed is enough.
                Boolean allowed = !toolSelected
                       && !readOnlyMode
                       && (QuickTradingEnabled || ClickToTradeEnabled)
                       && (OrderChecker.Check(new List<Account> { account }, Instrument, OrderTypeLimit, productType, -1, -1, -1, false, false, false, true, serviceLocator?.DataCache, true, false).IsAllowed ||
                           OrderChecker.Check(new List<Account> { account }, Instrument, OrderTypeStop, productType, -1, -1, -1, false, false, false, true, serviceLocator.DataCache, true, false).IsAllowed)
                       && Chart?.ActiveWindow?.Owner != null
                       && Chart?.ActiveWindow?.Owner?.SelectedTool == null
                       && !Utils.IsOfflineMode()
                       && !AdvancedChart2.IsServerPlatform
                       && !ServiceLocator.GetInstance().DataCache.GetInstrumentCache().IsBlocked(instrDesc);
                return allowed && notDragging && !Chart.IsLocked && !Chart.Options.IsReadOnly;
            }
        }

        /// <summary>
        /// Each width setter replaces the pen with the one VerifyDashPattern returns. Because
        /// callBack sets the pen's Width and Color after the width, those values land on the new
        /// pen.
        /// </summary>
        public int PositionBuyLineWidth
        {
            get => positionBuyLineWidth;
            set
            {
                positionBuyLineWidth = value;
                positionBuyPen = Utils.VerifyDashPattern(positionBuyPen, positionBuyLineWidth);
            }
        }

        public int PositionSellLineWidth
        {
            get => positionSellLineWidth;
            set
            {
                positionSellLineWidth = value;
                positionSellPen = Utils.VerifyDashPattern(positionSellPen, positionSellLineWidth);
            }
        }

        public int OrderBuyLineWidth
        {
            get => orderBuyLineWidth;
            set
            {
                orderBuyLineWidth = value;
                orderBuyPen = Utils.VerifyDashPattern(orderBuyPen, orderBuyLineWidth);
            }
        }

        public int OrderSellLineWidth
        {
            get => orderSellLineWidth;
            set
            {
                orderSellLineWidth = value;
                orderSellPen = Utils.VerifyDashPattern(orderSellPen, orderSellLineWidth);
            }
        }

        /// <summary>
        /// Turning it on asks the trade cache to refresh so executions can be drawn; turning it off
        /// only clears the flag. The constructor assigns false through this setter, so no refresh
        /// happens there.
        /// </summary>
        public bool ShowExecutedEvents
        {
            get => showExecutedEvents;
            set
            {
                showExecutedEvents = value;
                if (showExecutedEvents)
                    serviceLocator.DataCache.GetTradeCache().Refresh();
            }
        }

        public bool ShowAlerts { get => showAlerts; set => showAlerts = value; }
        /// <summary>
        /// Disposes the previous panel before taking the new one, then copies the current
        /// instrument and account into it. The tools are not rebuilt here.
        /// </summary>
        public TradeGraphicsOeImport TradingPanel { get => tradingPanel; set { tradingPanel?.Dispose(); tradingPanel = value; tradingPanel.Instrument = Instrument; tradingPanel.Account = account; } }
        public string Label { get => label; set => label = value; }

        /// <summary>
        /// Builds the four pens from the theme's buy and sell colours, sets the defaults for
        /// visibility, the pending-leg markers and click tolerance, and then creates and
        /// initializes the trading panel with this instance as its host.
        /// </summary>
        public VisualTradingTool(AdvancedChartPanelContext advancedChartPanelContext, AdvancedChart2 chart, ServiceLocator fApp, ChartWindow2 instanceWindow,
                                 RedrawCandidate newToolRenderer)
            : base(-1, 0, chart, fApp, newToolRenderer)
        {
            buyTradesByPrice = new Dictionary<int, List<PriceLogGraphics>>();
            sellTradesByPrice = new Dictionary<int, List<PriceLogGraphics>>();
            // Position pens are verified with width 0 and order pens with 4, the same values the
            // width fields hold afterwards.
            positionBuyPen = Utils.VerifyDashPattern(new Pen(ThemeProvider.ThemeManager().Theme.BuyColor), 0);
            positionSellPen = Utils.VerifyDashPattern(new Pen(ThemeProvider.ThemeManager().Theme.SellColor), 0);
            orderBuyPen = Utils.VerifyDashPattern(new Pen(ThemeProvider.ThemeManager().Theme.BuyColor), 4);
            orderSellPen = Utils.VerifyDashPattern(new Pen(ThemeProvider.ThemeManager().Theme.SellColor), 4);
            orderBuyLineWidth = 4;
            orderSellLineWidth = 4;
            // Under Utils.OnlyTrading, orders, positions and left-side tools start hidden, and
            // callBack keeps them hidden.
            showOrders = !Utils.OnlyTrading;
            showPositions = !Utils.OnlyTrading;
            showOnLeftSide = !Utils.OnlyTrading;
            showAlerts = true;
            // -1 marks that no OCO leg is pending, the same value ResetOperationProperties
            // restores.
            quickOrderPrice = -1;
            quickOrderY = -1;
            clickDelta = 5;
            isSelectable = true;
            chartPanelContext = advancedChartPanelContext;
            showDatafeedSwitchAction = false;
            currentWindow = instanceWindow;
            tradingPanel = new TradeGraphicsOeImport(fApp, this);
            tradingPanel.Initialize(fApp);
            // Goes through the property setter; with false it only stores the flag.
            ShowExecutedEvents = false;
        }

        /// <summary>
        /// Loads the shared cursor once per process and registers LoadCursors so the cursor bitmap
        /// is rebuilt whenever the theme changes.
        /// </summary>
        static VisualTradingTool()
        {
            LoadCursors();
            ThemeProvider.ThemeManager().AddThemeChangedHandler(new ThemeChangedHandler(LoadCursors));
        }

        /// <summary>
        /// Overridden with an empty body, so the base subscription logic does not run for this
        /// manager; its data arrives through RepopulateTools and the Add and Remove methods.
        /// </summary>
        protected override void Subscribe()
        {
        }

        /// <summary>
        /// Empty for the same reason as Subscribe.
        /// </summary>
        protected override void Unsubscribe()
        {
        }

        /// <summary>
        /// Linear search for the first trade tool whose ID and exact runtime type both match, or
        /// null. The type is part of the key because the same ID may appear under different tool
        /// types. Entries that are not ChartTradeTool are skipped, and an exception while reading
        /// an entry is swallowed so the scan goes on.
        /// </summary>
        internal ChartTradeTool FindTool(string ID, System.Type toolType)
        {
            for (int i = 0; i < tools.Count; i++)
            {
                try
                {
                    ChartTradeTool curr = tools[i] as ChartTradeTool;
                    if (curr == null)
                        continue;

                    if ((curr.ID == ID) && (curr.GetType() == toolType))
                        return curr;
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the whole tool list. It disposes the old tools, reads orders, positions, trades
        /// and active alerts, and creates one tool per object plus that object's stop-loss and
        /// take-profit lines. It does nothing until the trading panel exists and reports ready. New
        /// tools are collected in a local list that replaces tools at the end.
        /// </summary>
        public override void RepopulateTools()
        {
            if (tradingPanel == null || !tradingPanel.IsReady)
            {
                return;
            }

            // The saved collapsed states belong to tools that are about to be dropped, so they are
            // cleared at the same time.
            collapsedStates.Clear();
            RemoveAllTools();

            ArrayList orders = tradingPanel.GetOrders();
            ArrayList positions = tradingPanel.GetPositions();
            ArrayList trades = tradingPanel.GetTrades();
            List<InstrumentAlert> alerts = AlertsLocator.Instance().GetActiveAlerts();
            List<FormatHelper> newTools = new List<FormatHelper>();

            for (int i = 0; i < orders.Count; i++)
            {
                Order order = (Order)orders[i];
                if (order == null)
                    continue;
                // An order of the day-stop-offset type with a zero tick offset gets no tool at
                // all: no line and no SL or TP lines.
                if (order.GetOrderType() == OrderTypeDayStopOffset && order.dStopPriceOffsetInTicks == 0.0)
                    continue;

                // Stop-limit orders use the panel tool, which also carries an OrderPrice; every
                // other order type uses the single-line item.
                if (order.GetOrderType() == OrderTypeStopLimit)
                    newTools.Add(new ChartOrderLinePanel(order, chartPanelContext, this));
                else
                    newTools.Add(new OrderChartItem(order, chartPanelContext, this));

                // A stop-loss that exists as its own order object takes precedence. Otherwise a
                // non-NaN stop-loss price on the parent order gives a line with a null child
                // order. With a stop-loss limit, a second StopLoss line is created and linked to
                // the first, so later updates and removals handle them as a pair.
                if (order.GetStopLossOrder() != null)
                {
                    SlTpOrderTool slLine = new SlTpOrderTool(order, order.GetStopLossOrder(), chartPanelContext, this, SLTPOrder.MyOrder);
                    newTools.Add(slLine);

                    if (order.HasStopLossLimit)
                    {
                        SlTpOrderTool slUpperLine = new SlTpOrderTool(order, order.GetStopLossOrder(), chartPanelContext, this, SLTPOrder.StopLoss);
                        SlTpOrderTool.LinkTools(slLine, slUpperLine);
                        newTools.Add(slUpperLine);
                    }
                }
                else if (!Double.IsNaN(order.GetStopLossPrice()))
                {
                    SlTpOrderTool line = new SlTpOrderTool(order, null, chartPanelContext, this, SLTPOrder.MyOrder);
                    newTools.Add(line);

                    if (order.HasStopLossLimit)
                    {
                        SlTpOrderTool slUpperLine = new SlTpOrderTool(order, null, chartPanelContext, this, SLTPOrder.StopLoss);
                        SlTpOrderTool.LinkTools(line, slUpperLine);
                        newTools.Add(slUpperLine);
                    }
                }

                // Take-profit follows the same rule: the attached order first, otherwise the
                // order's own take-profit price when it is not NaN.
                if (order.GetTakeProfitOrder() != null)
                    newTools.Add(new SlTpOrderTool(order, order.GetTakeProfitOrder(), chartPanelContext, this, SLTPOrder.TakeProfit));
                else if (!Double.IsNaN(order.GetTakeProfitPrice()))
                    newTools.Add(new SlTpOrderTool(order, null, chartPanelContext, this, SLTPOrder.TakeProfit));
            }

            // Positions get SL and TP lines only from attached orders. Unlike orders, no line is
            // made from a bare stop-loss or take-profit price.
            for (int i = 0; i < positions.Count; i++)
            {
                OpenPosition order = (OpenPosition)positions[i];
                if (order == null)
                    continue;

                newTools.Add(new PositionLineTool(order, chartPanelContext, this));

                if (order.GetStopLossOrder() != null)
                {
                    SlTpOrderTool slLine = new SlTpOrderTool(order, order.GetStopLossOrder(), chartPanelContext, this, SLTPOrder.MyOrder);
                    newTools.Add(slLine);

                    if (order.HasStopLossLimit)
                    {
                        SlTpOrderTool slUpperLine = new SlTpOrderTool(order, order.GetStopLossOrder(), chartPanelContext, this, SLTPOrder.StopLoss);
                        SlTpOrderTool.LinkTools(slLine, slUpperLine);
                        newTools.Add(slUpperLine);
                    }
                }

                if (order.GetTakeProfitOrder() != null)
                    newTools.Add(new SlTpOrderTool(order, order.GetTakeProfitOrder(), chartPanelContext, this, SLTPOrder.TakeProfit));
            }

            for (int i = 0; i < trades.Count; i++)
            {
                Trade order = (Trade)trades[i];
                // Every trade marker gets references to the same buy and sell dictionaries that
                // Draw empties each pass.
                newTools.Add(new PriceLogGraphics(order, buyTradesByPrice, sellTradesByPrice, this));
            }

            for (int i = 0; i < alerts.Count; i++)
            {
                InstrumentAlert alert = alerts[i];
                // Only alerts allowed on charts and set on the same instrument as this chart are
                // shown.
                if (alert.IsAllowedForChart() && ValueFormatter.AreSame(alert.Instrument, Instrument))
                    newTools.Add(new AlertChartItem(alert, chartPanelContext, this));
            }

            // Replaces the list object with the new one rather than refilling the list that was
            // just cleared.
            tools = newTools;
        }

        /// <summary>
        /// Disposes every tool and empties the list. The foreach casts each element to
        /// ChartTradeTool, so the list must hold only such tools.
        /// </summary>
        public override void RemoveAllTools()
        {
            foreach (ChartTradeTool tool in tools)
            {
                if (tool != null)
                    tool.Dispose();
            }

            tools.Clear();
        }

        /// <summary>
        /// Paints only when visible and when the current graphics area is a CashSeries. advParams
        /// is cast directly, so it must be a DrawParams. The steps run in this order: empty the
        /// shared trade maps, let the base class paint the tools, draw the execution connectors
        /// clipped to the content area, then draw the quick-trading hints.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible)
                return;

            DrawParams args = (DrawParams)advParams;

            if (!(args.GraphicsAreaParent.CurrentGraphicsArea is CashSeries))
                return;

            // Emptied before base.Draw, so the trade tools painted in this pass start from empty
            // maps.
            buyTradesByPrice.Clear();
            sellTradesByPrice.Clear();

            base.Draw(gr, window, windowsContainer, advParams);
            try
            {
                // The clip keeps connector lines inside the content rectangle. The finally block
                // resets it even when drawing throws, and the empty catch discards any such
                // exception.
                gr.SetClip(window.ContentRectangle);
                if (ShowExecutedEvents)
                {
                    // Groups the visible executions by the text of their order ID, so that the
                    // fills of one order can be joined.
                    Dictionary<string, List<ConnectorPoint>> executionLines = new Dictionary<string, List<ConnectorPoint>>();
                    foreach (ChartTradeTool tool in tools)
                    {
                        PriceLogGraphics trade = tool as PriceLogGraphics;
                        if (trade == null || !trade.IsInVisibleRange)
                            continue;

                        Trade trdObj = trade.Trade;
                        List<ConnectorPoint> executions;
                        if (!executionLines.TryGetValue(trdObj.OrderId.ToString(), out executions))
                            executionLines[trdObj.OrderId.ToString()] = executions = new List<ConnectorPoint>();

                        ConnectorPoint unitItem = new ConnectorPoint();
                        unitItem.X = trade.X;
                        unitItem.Y = trade.Y;
                        unitItem.OrderId = trdObj.OrderId.ToString();
                        unitItem.Side = trdObj.Side;
                        unitItem.ExecutionType = trdObj.ExecutionType;
                        unitItem.Time = trdObj.Time;
                        unitItem.SingleExecution = trade.Style.DrawMode == DrawMode.Single;
                        unitItem.Trade = trade;

                        executions.Add(unitItem);
                    }

                    foreach (var kv in executionLines)
                    {
                        List<ConnectorPoint> items = kv.Value;
                        // A group with one execution has nothing to connect.
                        if (items.Count > 1)
                        {
                            //sort based on timestamp
                            items.Sort(ConnectorComparer.Instance);

                            // Walks the fills in time order and adds a segment from each point to
                            // the next into one path. An FX_OFFSET fill ends the path instead: the
                            // path so far is drawn, a new one is started, and the next segment
                            // begins at the offset point. For fills A, B and C where B is
                            // FX_OFFSET: at B the empty path is drawn and replaced, then C adds B
                            // to C, so only B to C appears.
                            int xCoord = items[0].X;
                            int yCoord = items[0].Y;
                            OrderSide type = items[0].Side;
                            GraphicsPath bPath = new GraphicsPath();
                            Pen activePen = null;
                            for (int i = 1; i < items.Count; i++)
                            {
                                // The pen follows the side of the point the segment starts from,
                                // and the pen chosen last is also used for the final path.
                                activePen = (type == OrderSide.BUY ? orderBuyPen : orderSellPen);

                                if (items[i].ExecutionType == ExecutionType.FX_OFFSET)//draw each pair connection offset->operation separately - break previous path
                                {
                                    gr.DrawPath(activePen, bPath); // draw previous path
                                    bPath.Dispose();
                                    bPath = new GraphicsPath();
                                }
                                else
                                    bPath.AddLine(xCoord, yCoord, items[i].X, items[i].Y);

                                xCoord = items[i].X;
                                yCoord = items[i].Y;
                                type = items[i].Side;
                            }
                            // items.Count > 1 makes sure the loop ran at least once, so activePen
                            // is set before the remaining path is drawn.
                            gr.DrawPath(activePen, bPath);
                            bPath.Dispose();
                        }
                    }
                }
            }
            catch { }
            finally
            {
                gr.ResetClip();
            }
            // Hints are drawn only while the last pointer position is inside the content area and
            // the parent app reports ChartAppCommandsLocked.
            if (CanQuickTrade)
            {
                if (window.ContentRectangle.Contains(mouseLocation) && args.ParentApp.ChartAppCommandsLocked)
                {
                    try
                    {
                        String BuyString = null;
                        String SellString = null;
                        Brush buyBrush = null;
                        Brush sellBrush = null;
                        Rectangle rect;

                        // Turns the pointer Y back into a price: read the axis value, undo log or
                        // percentage scaling, then round with Instrument.roundPrice. Without
                        // ScaleSettings the mode counts as Standard.
                        double price = 0.0;
                        PriceDisplayMode displayMode = window.Owner.Chart.ScaleSettings != null ? window.Owner.Chart.ScaleSettings.Mode : PriceDisplayMode.Standard;
                        switch (displayMode)
                        {
                            case (PriceDisplayMode.Standard): price = Instrument.roundPrice(window.ValueAxis.GetValue(mouseLocation.Y)); break;
                            case (PriceDisplayMode.Logarithmic): price = Instrument.roundPrice(window.Owner.Chart.ScaleSettings.LogScale.FromScaled(window.ValueAxis.GetValue(mouseLocation.Y))); break;
                            case (PriceDisplayMode.Percentage): price = Instrument.roundPrice(window.Owner.Chart.ScaleSettings.PercentScale.FromScaled(window.ValueAxis.GetValue(mouseLocation.Y))); break;
                        }


                        // Picks the mode from the spread-adjusted quote. At or above the ask is
                        // BUY, strictly between bid and ask is SELL, and at or below the bid, or
                        // with no quote, is STOP. With bid 99.8 and ask 100.0: 100.0 gives BUY,
                        // 99.9 gives SELL and 99.8 gives STOP.
                        OperationMode operMode = OperationMode.STOP;
                        if (Instrument.LastQuote != null && price >= Instrument.LastQuote.AskSpread(account, Instrument))
                            operMode = OperationMode.BUY;
                        else if (Instrument.LastQuote != null && price < Instrument.LastQuote.AskSpread(account, Instrument) && price > Instrument.LastQuote.BidSpread(account, Instrument))
                            operMode = OperationMode.SELL;

                        // While an OCO first leg is pending, a horizontal line at its stored Y and
                        // a price label at the right edge of the grid mark it, in the buy or sell
                        // colour of that leg.
                        if (quickOrderResult != null)
                        {
                            int realY = quickOrderY;
                            Pen activePen = orderBuyPen;
                            if (quickOrderResult.BuySell != SideBuy)
                                activePen = orderSellPen;
                            gr.DrawLine(activePen, window.GridRectangle.X, realY, window.GridRectangle.Right, realY);

                            // The label is the measured text width plus 10 pixels, but never less
                            // than 50. A 62.3-pixel price gives 72, and a 30-pixel price gives 50.
                            int width = (int)Math.Max(gr.MeasureString(Instrument.formatPrice(quickOrderPrice, true), ChartTradeTool.LabelFont).Width + 10.0f, 50.0f);
                            rect = new Rectangle(window.GridRectangle.Right - width - 3, realY - 18, width, 16);
                            ThemeProvider.DrawRichButton(gr, quickOrderResult.BuySell == SideBuy ? ChartTradeTool.BuyLineBrush : ChartTradeTool.SellLineBrush, null, rect, null, default(AdvancedButtonGroupLocation), true, 7);
                            gr.DrawString(Instrument.formatPrice(quickOrderPrice, true), ChartTradeTool.LabelFont, Brushes.White, rect, Utils.CenteredFormat);
                        }

                        // Left and right buttons each map to an operation for the current mode,
                        // with the pending first leg, if any, passed along. A null or unsuccessful
                        // result leaves that button's brush null, so the button is not drawn.
                        OperationResult buyOperation = OperationResult.From(Instrument, Account, operMode, MouseButtons.Left, quickOrderResult);
                        OperationResult sellOperation = OperationResult.From(Instrument, Account, operMode, MouseButtons.Right, quickOrderResult);
                        if (buyOperation != null)
                        {
                            if (buyOperation.Success)
                            {
                                buyBrush = (buyOperation.BuySell == SideBuy ? ChartTradeTool.BuyButtonBrush : ChartTradeTool.SellButtonBrush);
                                BuyString = GetOrderDescription(buyOperation);
                            }
                            else
                                buyBrush = null;
                        }

                        if (sellOperation != null)
                        {
                            if (sellOperation.Success)
                            {
                                sellBrush = (sellOperation.BuySell == SideBuy ? ChartTradeTool.BuyButtonBrush : ChartTradeTool.SellButtonBrush);
                                SellString = GetOrderDescription(sellOperation);
                            }
                            else
                                sellBrush = null;
                        }

                        // The left-button hint sits 10 pixels left of the pointer and the
                        // right-button hint 10 pixels right of it, both 24 pixels above. The OCO
                        // step badge goes 12 pixels below the pointer on the right.
                        if (buyBrush != null)
                        {
                            int width = (int)Math.Max(gr.MeasureString(BuyString, ChartTradeTool.LabelFont).Width + 10.0f, 50.0f);
                            rect = new Rectangle(mouseLocation.X - width - 10, mouseLocation.Y - 24, width, 16);
                            ThemeProvider.DrawRichButton(gr, buyBrush, null, rect, null, default(AdvancedButtonGroupLocation), true, 7);
                            gr.DrawString(BuyString, ChartTradeTool.LabelFont, Brushes.White, rect, Utils.CenteredFormat);
                        }

                        if (sellBrush != null)
                        {
                            int width = (int)Math.Max(gr.MeasureString(SellString, ChartTradeTool.LabelFont).Width + 10.0f, 50.0f);
                            rect = new Rectangle(mouseLocation.X + 10, mouseLocation.Y - 24, width, 16);
                            ThemeProvider.DrawRichButton(gr, sellBrush, null, rect, null, default(AdvancedButtonGroupLocation), true, 7);
                            gr.DrawString(SellString, ChartTradeTool.LabelFont, Brushes.White, rect, Utils.CenteredFormat);
                        }

                        // Shows the OCO creation step: 1/2 before the first click and 2/2 once a
                        // leg is pending. SellString is reused as the badge text.
                        if (isOcoCreationMode)
                        {
                            SellString = null;
                            if (quickOrderResult != null)
                                SellString = "2/2";
                            else
                                SellString = "1/2";
                            if (!String.IsNullOrEmpty(SellString))
                            {
                                rect = new Rectangle(mouseLocation.X + 10, mouseLocation.Y + 12, 50, 16);
                                ThemeProvider.DrawRichButton(gr, ChartTradeTool.OcoBrush, null, rect, null, default(AdvancedButtonGroupLocation), true, 7);
                                gr.DrawString(SellString, ChartTradeTool.LabelFont, Brushes.White, rect, Utils.CenteredFormat);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Tells the base class to skip trade tools whose Visible is false. No other tool type is
        /// ever skipped, and ignoreTimeFrameCheck has no effect here.
        /// </summary>
        public override bool SkipTool(FormatHelper tool, bool ignoreTimeFrameCheck = false)
        {
            ChartTradeTool trdTool = tool as ChartTradeTool;
            if (trdTool != null && !trdTool.Visible)
                return true;

            return false;
        }

        /// <summary>
        /// Overridden with an empty body, so the base class removes nothing through this step.
        /// </summary>
        protected override void RemoveNotSyncTools()
        {
        }

        /// <summary>
        /// Instrument is set to null while the panel still exists, because that setter forwards the
        /// value to tradingPanel and rebuilds the tools. Only after that is the panel disposed and
        /// cleared.
        /// </summary>
        public override void Dispose()
        {
            chartPanelContext = null;
            if (tradingPanel != null)
            {
                Instrument = null;
                tradingPanel.Dispose();
                tradingPanel = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Returns no cursor until the chart has correct data. Inside the content area with the
        /// full grid visible, the buy/sell cursor wins whenever quick trading is possible;
        /// otherwise a selected trade tool supplies its own cursor. The test uses the stored
        /// mouseLocation rather than the event position.
        /// </summary>
        internal override Cursor GetCursor(ChartMouseEventArgs e)
        {
            if (!Chart.HasCorrectData)
                return null;

            if (e.Window != null)
            {
                if (e.Window.ContentRectangle.Contains(mouseLocation) && e.Window.VisibleRangeGridFullVisibility)
                {
                    if (CanQuickTrade)
                        return buySellCursor;
                    else if (SelectedTool != null && SelectedTool is ChartTradeTool)
                        return ((ChartTradeTool)SelectedTool).GetCursor(e);
                }
            }

            return null;
        }

        /// <summary>
        /// Only a selected trade tool gives a tooltip, and only while the last pointer position is
        /// inside the content area and the full grid is visible.
        /// </summary>
        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
        {
            if (e.Window != null)
            {

                if (e.Window.ContentRectangle.Contains(mouseLocation) && e.Window.VisibleRangeGridFullVisibility && SelectedTool != null && SelectedTool is ChartTradeTool)
                    return ((ChartTradeTool)SelectedTool).GetTooltip(e);
            }

            return null;
        }



        /// <summary>
        /// Empty override, so the base selection-list processing does not run for this manager.
        /// </summary>
        protected override void ProcessSelectionList(int x, int y, Rectangle screenRectangle)
        {
        }

        /// <summary>
        /// Picks a localization key from side and type. The limit code gives a limit label; any
        /// other type is labelled stop, or stop limit when Utils.EnableStopLimit is set. For
        /// example, the sell side with the stop code and stop limit enabled gives the Sell stop
        /// limit key. The key is then passed to Localizer.Translate.
        /// </summary>
        private static String GetOrderDescription(OperationResult processingResult)
        {
            String result = String.Empty;
            if (processingResult.BuySell == SideBuy)
            {
                if (processingResult.OrderType == OrderTypeLimit)
                    result = "chart.quickTrading.Buy limit";
                else
                    result = Utils.EnableStopLimit ? "chart.quickTrading.Buy stop limit" : "chart.quickTrading.Buy stop";
            }
            else
            {
                if (processingResult.OrderType == OrderTypeLimit)
                    result = "chart.quickTrading.Sell limit";
                else
                    result = Utils.EnableStopLimit ? "chart.quickTrading.Sell stop limit" : "chart.quickTrading.Sell stop";
            }

            return Localizer.Translate(result);
        }

        /// <summary>
        /// Always records the press point for the click-or-drag test. When quick trading applies
        /// inside the content area, left and right presses are marked processed and end here, so
        /// the base class starts no selection or drag. Otherwise left and right presses register
        /// the window and go to the base class, and other buttons return false. Exceptions are
        /// traced and give false.
        /// </summary>
        public override Boolean ProcessMouseDown(ChartMouseEventArgs e)
        {
            try
            {
                if (!Chart.HasCorrectData) return false;
                mouseDownLocation = e.Location;

                if (CanQuickTrade)
                {
                    if (e.Window != null)
                    {
                        if (e.Window.ContentRectangle.Contains(mouseLocation) && e.Window.VisibleRangeGridFullVisibility)
                        {
                            if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                            {
                                e.Processed = true;
                                return true;
                            }
                        }
                    }
                }

                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                {
                    checkAndAddWindow(e, e.Location.X, e.Location.Y);
                    return base.ProcessMouseDown(e);
                }
            }
            catch (System.Exception ex)
            {
                Utils.TraceException(ex);
            }
            return false;
        }

        /// <summary>
        /// The base class and every tool see the move first, and only then is mouseLocation
        /// updated. When quick trading applies inside the content area, the event is marked
        /// processed and true is returned.
        /// </summary>
        public override Boolean ProcessMouseMove(ChartMouseEventArgs e)
        {
            try
            {
                if (!Chart.HasCorrectData) return false;
                base.ProcessMouseMove(e);
                foreach (FormatHelper tool in tools)
                {
                    tool.OnMouseMove(e);
                }

                mouseLocation = e.Location;
                if (CanQuickTrade)
                {
                    if (e.Window != null)
                    {
                        if (e.Window.ContentRectangle.Contains(mouseLocation) && e.Window.VisibleRangeGridFullVisibility)
                        {
                            e.Processed = true;
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (System.Exception ex)
            {
                Utils.TraceException(ex);
            }

            return false;
        }

        /// <summary>
        /// Registers the window on release only when a tool is selected and not being dragged, then
        /// always defers to the base class.
        /// </summary>
        public override Boolean ProcessMouseUp(ChartMouseEventArgs e)
        {
            if (!Chart.HasCorrectData)
                return false;

            if (SelectedTool != null && !SelectedTool.State.IsDragging)
                checkAndAddWindow(e, e.Location.X, e.Location.Y);

            return base.ProcessMouseUp(e);
        }

        /// <summary>
        /// Places orders from clicks. A click counts only when quick trading is possible, the
        /// pointer is in the content area, and press and release are within clickDelta pixels on
        /// each axis. There are three branches: the first OCO click stores the leg, the second OCO
        /// click builds an OCO request, and normal mode builds a single order. A built request is
        /// sent through chartPanelContext as a PlaceOrder action, with the hashtable as its
        /// message.
        /// </summary>
        public override Boolean ProcessMouseClick(ChartMouseEventArgs e)
        {
            try
            {
                if (CanQuickTrade)
                {
                    if (e.Window != null)
                    {
                        if (e.Window.ContentRectangle.Contains(mouseLocation) && e.Window.VisibleRangeGridFullVisibility &&
                            !outsideDelta(mouseDownLocation, e.Location, clickDelta))
                        {
                            Hashtable oeProp = null;
                            // Unlike Draw, this uses the event's Y and the chart's own
                            // ScaleSettings; the price is rounded only after scaling is undone.
                            double price = e.Window.ValueAxis.GetValue(e.Y);
                            PriceDisplayMode displayMode = Chart.ScaleSettings != null ? Chart.ScaleSettings.Mode : PriceDisplayMode.Standard;
                            switch (displayMode)
                            {
                                case (PriceDisplayMode.Logarithmic): price = Chart.ScaleSettings.LogScale.FromScaled(price); break;
                                case (PriceDisplayMode.Percentage): price = Chart.ScaleSettings.PercentScale.FromScaled(price); break;
                            }

                            price = Instrument.roundPrice(price);

                            // The mode is chosen against the spread exactly as in Draw, so the
                            // clicked action matches the hint shown at that price.
                            OperationMode operMode = OperationMode.STOP;
                            if (Instrument.LastQuote != null && price >= Instrument.LastQuote.AskSpread(account, Instrument))
                                operMode = OperationMode.BUY;
                            else if (Instrument.LastQuote != null && price < Instrument.LastQuote.AskSpread(account, Instrument) && price > Instrument.LastQuote.BidSpread(account, Instrument))
                                operMode = OperationMode.SELL;

                            // First OCO click: only the leg, its price and its Y are remembered.
                            // oeProp stays null, so nothing is sent, but the click still counts as
                            // handled.
                            if (isOcoCreationMode && quickOrderResult == null)
                            {
                                quickOrderResult = OperationResult.From(Instrument, Account, operMode, e.Button, null);
                                quickOrderPrice = price;
                                quickOrderY = e.Y;
                            }
                            else if (isOcoCreationMode && quickOrderResult != null)
                            {
                                // Second OCO click: the first leg supplies the side and dPrice,
                                // and this click supplies dStopPrice. A stop first leg becomes
                                // stop-limit when stop limit is enabled and the checker allows
                                // that type for the account and instrument.
                                oeProp = new Hashtable();
                                oeProp["lOrdType"] = OrderTypeOco;//always OCO
                                int type = (quickOrderResult.OrderType == OrderTypeStop && Utils.EnableStopLimit && OrderChecker.Check(new List<Account> { Account }, Instrument,
                                                 OrderTypeStopLimit, Utils.Strategy, -1, -1, -1,
                                                 false, false, false, true, null, true,
                                                 false).IsAllowed) ? OrderTypeStopLimit : quickOrderResult.OrderType;
                                OcoOrderParams ocoParams = new OcoOrderParams {
                                    FirstOrderType = type
                                };
                                oeProp["OCOParams"] = ocoParams;
                                oeProp["lBuySell"] = quickOrderResult.BuySell;
                                oeProp["dPrice"] = quickOrderPrice;
                                oeProp["dStopPrice"] = price;

                                OperationResult tempPos = OperationResult.From(Instrument, Account, operMode, e.Button, quickOrderResult);

                                // When the second leg cannot be formed, the pending leg is dropped
                                // and true is returned, so nothing is placed.
                                if (!tempPos.Success)
                                {
                                    ResetOperationProperties();

                                    return true;
                                }

                                ocoParams.SecondBuySell = tempPos.BuySell;

                                // The same stop to stop-limit upgrade is applied to the second
                                // leg.
                                ocoParams.SecondOrderType = (tempPos.OrderType == OrderTypeStop && Utils.EnableStopLimit && OrderChecker.Check(new List<Account> { Account }, Instrument,
                                                     OrderTypeStopLimit, Utils.Strategy, -1, -1, -1,
                                                     false, false, false, true, null, true,
                                                     false).IsAllowed) ? OrderTypeStopLimit : tempPos.OrderType;
                            }
                            else if (!isOcoCreationMode)
                            {
                                // Single order: stop and stop-limit types put the click price in
                                // dStopPrice, and every other type puts it in dPrice. A null
                                // result resets state and returns false without reaching the base
                                // class.
                                oeProp = new Hashtable();

                                OperationResult pos = OperationResult.From(Instrument, Account, operMode, e.Button, null);
                                if (pos == null)
                                {
                                    ResetOperationProperties();

                                    return false;
                                }
                                oeProp["lOrdType"] = pos.OrderType;
                                oeProp["lBuySell"] = pos.BuySell;

                                if (pos.OrderType == OrderTypeStopLimit || pos.OrderType == OrderTypeStop)
                                    oeProp["dStopPrice"] = price;
                                else
                                    oeProp["dPrice"] = price;
                            }

                            // State is reset before sending, so no leg stays pending after a
                            // second OCO click or a single order.
                            if (oeProp != null)
                            {
                                ResetOperationProperties();
                                chartPanelContext.ChartVisualTrading(null, ChartVisualAction.PlaceOrder, new ChartActionArgs { Message = oeProp });
                            }

                            e.Processed = true;
                            return true;
                        }
                    }
                }
                // With quick trading possible, a right click whose release point differs from its
                // press point is swallowed. Unused left clicks go to the base class; anything else
                // returns false.
                if (CanQuickTrade && e.Location != mouseDownLocation && e.Button == MouseButtons.Right)
                    return true;

                if (e.Button == MouseButtons.Left)
                    return base.ProcessMouseClick(e);
            }
            catch (System.Exception ex)
            {
                // Any failure also clears the pending leg, so a half-built OCO does not stay
                // around.
                Utils.TraceException(ex);
                ResetOperationProperties();
            }
            return false;
        }

        /// <summary>
        /// Leaving the chart moves the tracked pointer to (-1,-1) and abandons any pending OCO leg.
        /// </summary>
        public override void ProcessMouseLeave(EventArgs e)
        {
            mouseLocation = new Point(-1, -1);
            ResetOperationProperties();
        }

        /// <summary>
        /// Restores the no-pending-leg state; -1 is the marker for both the price and the Y.
        /// </summary>
        private void ResetOperationProperties()
        {
            quickOrderPrice = quickOrderY = -1;
            quickOrderResult = null;
        }

        /// <summary>
        /// True when the points differ by more than delta on either axis, each axis measured as an
        /// absolute difference. With delta 5, (10,10) to (14,16) is outside because Y differs by 6,
        /// while (10,10) to (15,15) is inside because 5 is not more than 5.
        /// </summary>
        private Boolean outsideDelta(Point startPosition, Point endPosition, double delta)
        {
            double distance = startPosition.X >= endPosition.X ? startPosition.X - endPosition.X : endPosition.X - startPosition.X;
            double yDistance = startPosition.Y >= endPosition.Y ? startPosition.Y - endPosition.Y : endPosition.Y - startPosition.Y;

            return distance > delta || yDistance > delta;
        }

        /// <summary>
        /// Builds the cursor from the current theme's bitmap through its icon handle. It is called
        /// by the static constructor and again on each theme change.
        /// </summary>
        public static void LoadCursors()
        {
            buySellCursor = new Cursor(ThemeProvider.ThemeManager().Theme.GetBitmap("h_chart.cursors.buySellCursor.png", false).GetHicon());
        }

        /// <summary>
        /// Resets all four pen colours to the theme's buy and sell colours, overwriting any colours
        /// chosen in callBack; pen widths and the width fields are kept.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            positionBuyPen.Color = orderBuyPen.Color = ThemeProvider.ThemeManager().Theme.BuyColor;
            positionSellPen.Color = orderSellPen.Color = ThemeProvider.ThemeManager().Theme.SellColor;
        }

        /// <summary>
        /// Adds this manager's settings to the base list. Position, order and left-side settings
        /// appear only when Utils.OnlyTrading is off; executed events, the OE panel and alerts are
        /// always added, and the last two are hidden under readOnlyMode. Each separator group name
        /// starts with a "#n#" prefix and each property has a SortIndex. If an exception occurs,
        /// the list keeps whatever was added so far.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList itemlist = base.Properties;
                try
                {
                    DynProperty prop;
                    String groupTicker;
                    if (!Utils.OnlyTrading)
                    {
                        //positions
                        groupTicker = "#0#" + Localizer.Translate("property.SeparatorGroup.OpenPositions");
                        prop = new DynProperty("property.showPositions", showPositions, PropertyTypeCheckbox, "property.Visual Trading");
                        prop.SeparatorGroup = groupTicker;
                        // AssignedProperty names the style properties tied to this check box, and
                        // those style entries take Enabled from the current flag. The buy style
                        // key has no "property." prefix, and callBack reads it by that same key,
                        // so both places must change together.
                        prop.AssignedProperty.AddRange(new string[] { "PositionBuyStyleWidth", "property.PositionSellStyleWidth" });
                        prop.SortIndex = 0;
                        itemlist.Add(prop);

                        // LineStyle holds the colour, the stored line width and the pen's Width
                        // cast to int; callBack splits them back into the same three parts.
                        LineStyle pColor = new LineStyle(positionBuyPen.Color, PositionBuyLineWidth, (int)positionBuyPen.Width);
                        prop = new DynProperty("PositionBuyStyleWidth", pColor, PropertyTypeColorWidth, "property.Visual Trading");
                        prop.SeparatorGroup = groupTicker;
                        prop.Enabled = showPositions;
                        prop.SortIndex = 1;
                        itemlist.Add(prop);

                        pColor = new LineStyle(positionSellPen.Color, PositionSellLineWidth, (int)positionSellPen.Width);
                        prop = new DynProperty("property.PositionSellStyleWidth", pColor, PropertyTypeColorWidth, "property.Visual Trading");
                        prop.SeparatorGroup = groupTicker;
                        prop.Enabled = showPositions;
                        prop.SortIndex = 2;
                        itemlist.Add(prop);

                        //orders
                        groupTicker = "#1#" + Localizer.Translate("property.SeparatorGroup.ActiveOrders");
                        prop = new DynProperty("property.showOrders", showOrders, PropertyTypeCheckbox, "property.Visual Trading");
                        prop.SeparatorGroup = groupTicker;
                        prop.AssignedProperty.AddRange(new string[] { "property.OrderBuyStyleWidth", "property.OrderSellStyleWidth" });
                        prop.SortIndex = 3;
                        itemlist.Add(prop);

                        LineStyle pColor1 = new LineStyle(orderBuyPen.Color, OrderBuyLineWidth, (int)orderBuyPen.Width);
                        prop = new DynProperty("property.OrderBuyStyleWidth", pColor1, PropertyTypeColorWidth, "property.Visual Trading");
                        prop.SeparatorGroup = groupTicker;
                        prop.Enabled = showOrders;
                        prop.SortIndex = 4;

                        itemlist.Add(prop);
                        pColor1 = new LineStyle(orderSellPen.Color, OrderSellLineWidth, (int)orderSellPen.Width);
                        prop = new DynProperty("property.OrderSellStyleWidth", pColor1, PropertyTypeColorWidth, "property.Visual Trading");
                        prop.SeparatorGroup = groupTicker;
                        prop.Enabled = showOrders;
                        prop.SortIndex = 5;
                        itemlist.Add(prop);

                        groupTicker = "#3#" + Localizer.Translate("property.SeparatorGroup.additional");
                        prop = new DynProperty("property.ShowVisualTradingOnLeftSide", showOnLeftSide, PropertyTypeCheckbox, "property.Visual Trading");
                        prop.SeparatorGroup = groupTicker;
                        prop.SortIndex = 20;
                        itemlist.Add(prop);
                    }

                    //executions
                    String group = "#2#" + Localizer.Translate("property.SeparatorGroup.ExecutedOrders");
                    prop = new DynProperty("property.showEvents", ShowExecutedEvents, PropertyTypeCheckbox, "property.Visual Trading");
                    prop.SeparatorGroup = group;
                    prop.SortIndex = 10;
                    itemlist.Add(prop);

                    prop = new DynProperty("property.ShowVisualTradingOePanel", showOePanel, PropertyTypeCheckbox, "property.Visual Trading");
                    prop.Tooltip = Localizer.Translate("property.ShowVisualTradingOePanel.Tooltip");
                    prop.SeparatorGroup = group;
                    prop.SortIndex = 21;
                    prop.Visible = !readOnlyMode && !AdvancedChart2.IsServerPlatform;
                    itemlist.Add(prop);

                    prop = new DynProperty("property.ShowAlerts", ShowAlerts, PropertyTypeCheckbox, "property.appearance");
                    prop.Tooltip = Localizer.Translate("property.ShowAlerts");
                    prop.SeparatorGroup = "#3#" + Localizer.Translate("property.SeparatorGroup.Additional");
                    prop.SortIndex = 100;
                    prop.Visible = !readOnlyMode;
                    itemlist.Add(prop);
                }
                catch (Exception) { }

                return itemlist;
            }
        }

        /// <summary>
        /// Reads the edited values back by the keys used in Properties. Every flag except
        /// showEvents is forced off under Utils.OnlyTrading, and ShowAlerts also needs alerts
        /// enabled in the alerts service. Reads with a default keep the current value when a key is
        /// missing, while the OE panel and style keys are applied only when present.
        /// ShowExecutedEvents goes through its setter, so turning it on refreshes the trade cache.
        /// An exception prints its stack trace and skips the remaining values.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            try
            {
                ShowExecutedEvents = (bool)DynProperty.GetValue(properties, "property.showEvents", ShowExecutedEvents);
                showOrders = (bool)DynProperty.GetValue(properties, "property.showOrders", showOrders) && !Utils.OnlyTrading;
                showOnLeftSide = (bool)DynProperty.GetValue(properties, "property.ShowVisualTradingOnLeftSide", showOnLeftSide) && !Utils.OnlyTrading;
                ShowAlerts = (bool)DynProperty.GetValue(properties, "property.ShowAlerts", ShowAlerts) && !Utils.OnlyTrading && AlertsLocator.Instance().AlertsEnabled();
                showPositions = (bool)DynProperty.GetValue(properties, "property.showPositions", showPositions) && !Utils.OnlyTrading;
                Boolean? result = (Boolean?)DynProperty.GetValue(properties, "property.ShowVisualTradingOePanel");
                if (result.HasValue)
                    showOePanel = result.Value;

                LineStyle myColor = (LineStyle)DynProperty.GetValue(properties, "property.PositionSellStyleWidth");
                if (myColor != null)
                {
                    // The width goes through the property, which replaces the pen via
                    // VerifyDashPattern; Width and Color are then set on the pen now held in the
                    // field.
                    PositionSellLineWidth = myColor.LineWidth;
                    positionSellPen.Width = myColor.PenWidth;
                    positionSellPen.Color = myColor.Color;
                }

                myColor = (LineStyle)DynProperty.GetValue(properties, "PositionBuyStyleWidth");
                if (myColor != null)
                {
                    PositionBuyLineWidth = myColor.LineWidth;
                    positionBuyPen.Width = myColor.PenWidth;
                    positionBuyPen.Color = myColor.Color;
                }

                myColor = (LineStyle)DynProperty.GetValue(properties, "property.OrderSellStyleWidth");
                if (myColor != null)
                {
                    OrderSellLineWidth = myColor.LineWidth;
                    orderSellPen.Width = myColor.PenWidth;
                    orderSellPen.Color = myColor.Color;
                }

                myColor = (LineStyle)DynProperty.GetValue(properties, "property.OrderBuyStyleWidth");
                if (myColor != null)
                {
                    OrderBuyLineWidth = myColor.LineWidth;
                    orderBuyPen.Width = myColor.PenWidth;
                    orderBuyPen.Color = myColor.Color;
                }
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes the stop-loss line found by the Id of the attached stop-loss order, together
        /// with its linked upper line if any, unlinking the pair before removal.
        /// order.GetStopLossOrder() must be non-null because its Id is read directly.
        /// </summary>
        public void RemoveSLOrder(Order order)
        {
            SlTpOrderTool dsoSLLine = FindTool(((DataCacheBusinessObject)order.GetStopLossOrder()).Id, typeof(SlTpOrderTool)) as SlTpOrderTool;

            if (dsoSLLine != null)
            {
                SlTpOrderTool lbound = dsoSLLine.LinkedTool;
                if (lbound != null)
                {
                    SlTpOrderTool.UnlinkTools(dsoSLLine, lbound);
                    tools.Remove(lbound);
                    lbound.Dispose();
                }

                tools.Remove(dsoSLLine);
                dsoSLLine.Dispose();
            }
        }

        /// <summary>
        /// Removes the take-profit line found by the Id of the attached take-profit order. As with
        /// RemoveSLOrder, that attached order must be non-null.
        /// </summary>
        public void RemoveTPOrder(Order order)
        {
            ChartTradeTool dsoTPLine = this.FindTool(((DataCacheBusinessObject)order.GetTakeProfitOrder()).Id, typeof(SlTpOrderTool));
            if (dsoTPLine != null)
            {
                tools.Remove(dsoTPLine);
                dsoTPLine.Dispose();
            }
        }

        /// <summary>
        /// Creates or updates the stop-loss line keyed by the attached stop-loss order's Id, and
        /// returns at once when the order or its stop-loss is null. A new entry gets a MyOrder line
        /// plus a linked StopLoss line when the order has a stop-loss limit. An existing line takes
        /// the new order and is redrawn, then its upper line is created, updated or removed to
        /// match HasStopLossLimit.
        /// </summary>
        public void AddSLOrder(Order order)
        {
            if (order == null || order.GetStopLossOrder() == null) return;

            ChartTradeTool existing = this.FindTool(((DataCacheBusinessObject)order.GetStopLossOrder()).Id, typeof(SlTpOrderTool));
            if (existing == null)
            {
                SlTpOrderTool line = new SlTpOrderTool(order, order.GetStopLossOrder(), chartPanelContext, this, SLTPOrder.MyOrder);
                tools.Add(line);

                // if there is SL order limit, create additional slUpper line
                if (order.HasStopLossLimit)
                {
                    SlTpOrderTool slUpperLine = new SlTpOrderTool(order, order.GetStopLossOrder(), chartPanelContext, this, SLTPOrder.StopLoss);
                    SlTpOrderTool.LinkTools(line, slUpperLine);
                    tools.Add(slUpperLine);
                }
            }
            else
            {
                ((SlTpOrderTool)existing).Order = order;
                // force redraw
                existing.Updated();

                SlTpOrderTool slUpperLine = ((SlTpOrderTool)existing).LinkedTool;
                // if there is SL order limit, create additional slUpper line
                if (order.HasStopLossLimit)
                {
                    if (slUpperLine == null)
                    {
                        // create upper line
                        slUpperLine = new SlTpOrderTool(order, order.GetStopLossOrder(), chartPanelContext, this, SLTPOrder.StopLoss);
                        SlTpOrderTool.LinkTools((SlTpOrderTool)existing, slUpperLine);
                        tools.Add(slUpperLine);
                    }
                    else
                    {
                        slUpperLine.Order = order;
                        slUpperLine.Updated();
                    }
                }
                else if (slUpperLine != null)
                {

                    SlTpOrderTool.UnlinkTools((SlTpOrderTool)existing, slUpperLine);
                    tools.Remove(slUpperLine);
                    slUpperLine.Dispose();

                }
            }
        }

        /// <summary>
        /// Creates the take-profit line keyed by the attached take-profit order's Id, or gives the
        /// existing line the new order and redraws it. Returns at once when the order or its
        /// take-profit is null.
        /// </summary>
        public void AddTPOrder(Order order)
        {
            if (order == null || order.GetTakeProfitOrder() == null) return;
            ChartTradeTool existing = this.FindTool(((DataCacheBusinessObject)order.GetTakeProfitOrder()).Id, typeof(SlTpOrderTool));
            if (existing == null)
            {
                SlTpOrderTool line = new SlTpOrderTool(order, order.GetTakeProfitOrder(), chartPanelContext, this, SLTPOrder.TakeProfit);
                tools.Add(line);
            }
            else
            {
                ((SlTpOrderTool)existing).Order = order;
                // force redraw
                existing.Updated();
            }
        }

        /// <summary>
        /// Collects every tool that belongs to the order or position first, then removes and
        /// disposes them in one pass. A position is found by group ID and its Collapsed flag is
        /// saved in collapsedStates. An order is looked for as a line item, then as a panel; when
        /// neither exists, the Id is tried as an SL/TP line together with its linked partner. When
        /// the order tool exists, the lines whose IDs are the order Id plus "-SL" or "-TP" go with
        /// it.
        /// </summary>
        public void RemoveOrderPosition(Order order)
        {
            List<ChartTradeTool> toRemove = new List<ChartTradeTool>();
            if (order is OpenPosition)
            {
                ChartTradeTool position = FindTool(order.GetGroupId(), typeof(PositionLineTool));
                if (position != null)
                {
                    collapsedStates[((DataCacheBusinessObject)order).Id] = (position).Collapsed;
                    toRemove.Add(position);
                }
            }
            else
            {
                ChartTradeTool dso = FindTool(((DataCacheBusinessObject)order).Id, typeof(OrderChartItem));
                if (dso == null)
                    dso = FindTool(((DataCacheBusinessObject)order).Id, typeof(ChartOrderLinePanel));
                if (dso == null)
                {
                    dso = FindTool(((DataCacheBusinessObject)order).Id, typeof(SlTpOrderTool));
                    if (dso != null)
                    {
                        toRemove.Add(dso);

                        SlTpOrderTool lbound = ((SlTpOrderTool)dso).LinkedTool;
                        if (lbound != null)
                        {
                            SlTpOrderTool.UnlinkTools((SlTpOrderTool)dso, lbound);
                            toRemove.Add(lbound);
                        }
                    }
                }
                else// remove SL / TP
                {
                    toRemove.Add(dso);

                    SlTpOrderTool dsoSLLine = FindTool(((DataCacheBusinessObject)order).Id + "-SL", typeof(SlTpOrderTool)) as SlTpOrderTool;

                    if (dsoSLLine != null)
                    {
                        toRemove.Add(dsoSLLine);

                        SlTpOrderTool lbound = dsoSLLine.LinkedTool;
                        if (lbound != null)
                        {
                            SlTpOrderTool.UnlinkTools(dsoSLLine, lbound);
                            toRemove.Add(lbound);
                        }
                    }

                    ChartTradeTool dsoTPLine = this.FindTool(((DataCacheBusinessObject)order).Id + "-TP", typeof(SlTpOrderTool));
                    if (dsoTPLine != null)
                        toRemove.Add(dsoTPLine);
                }
            }

            // Removal waits until every lookup is done, so FindTool still sees the complete list
            // while the removal list is built.
            foreach (ChartTradeTool item in toRemove)
            {
                if (item != null)
                {
                    tools.Remove(item);
                    item.Dispose();
                }
            }
        }

        /// <summary>
        /// Adds or updates the tool for an order or position. Positions are looked up by group ID,
        /// and orders by Id as a line item or panel. A new order follows the rules of
        /// RepopulateTools, but its SL and TP lines come only from the order's own prices. An
        /// existing tool is redrawn, and only when Utils.EnableOcoBracket is on are its SL and TP
        /// lines brought in line with the current prices.
        /// </summary>
        public void AddOrderPosition(Order order)
        {
            ChartTradeTool dso = null;
            if (order is OpenPosition)
                dso = FindTool(order.GetGroupId(), typeof(PositionLineTool));
            else
            {
                dso = FindTool(((DataCacheBusinessObject)order).Id, typeof(OrderChartItem));

                if (dso == null)
                    dso = FindTool(((DataCacheBusinessObject)order).Id, typeof(ChartOrderLinePanel));
            }
            if (dso == null)
            {
                if (order is OpenPosition)
                {
                    tools.Add(new PositionLineTool(order, chartPanelContext, this));
                    OpenPosition position = order as OpenPosition;
                    // Finds the line just added again by group ID. The open order's tool, if still
                    // present, passes on its Collapsed flag; otherwise a saved entry for that
                    // open-order ID is used once and then removed.
                    ChartTradeTool dsoGroup = FindTool(
                        position.GetGroupId(),
                        typeof(PositionLineTool));
                    if (dsoGroup != null)
                    {
                        ChartTradeTool dsoChild = FindTool(
                             position.GetOpenOrderId(),
                             typeof(OrderChartItem));

                        Nullable<Boolean> expanded = null;
                        if (dsoChild != null)
                        {
                            expanded = dsoChild.Collapsed;
                        }
                        else if (!String.IsNullOrEmpty(position.GetOpenOrderId()) && collapsedStates.ContainsKey(position.GetOpenOrderId()))
                        {
                            expanded = ((Boolean)collapsedStates[position.GetOpenOrderId()]);
                            collapsedStates.Remove(position.GetOpenOrderId());
                        }

                        if (expanded != null)
                            dsoGroup.Collapsed = (Boolean)expanded;
                    }
                }
                else
                {
                    // Same exclusion as in RepopulateTools: a zero-offset day-stop-offset order
                    // gets no tool.
                    if (order.GetOrderType() == OrderTypeDayStopOffset && order.dStopPriceOffsetInTicks == 0.0)
                        return;
                    if (order.GetOrderType() == OrderTypeStopLimit)
                        tools.Add(new ChartOrderLinePanel(order, chartPanelContext, this));
                    else
                        tools.Add(new OrderChartItem(order, chartPanelContext, this));

                    // there is sl?
                    if (!Double.IsNaN(order.GetStopLossPrice()))
                    {
                        SlTpOrderTool line2 = new SlTpOrderTool(order, null, chartPanelContext, this, SLTPOrder.MyOrder);
                        tools.Add(line2);

                        // if there is SL order limit, create additional slUpper line
                        if (order.HasStopLossLimit)
                        {
                            SlTpOrderTool slUpperLine = new SlTpOrderTool(order, null, chartPanelContext, this, SLTPOrder.StopLoss);
                            SlTpOrderTool.LinkTools(line2, slUpperLine);
                            tools.Add(slUpperLine);
                        }
                    }
                    if (!Double.IsNaN(order.GetTakeProfitPrice()))
                    {
                        SlTpOrderTool line3 = new SlTpOrderTool(order, null, chartPanelContext, this, SLTPOrder.TakeProfit);
                        tools.Add(line3);
                    }
                }
            }
            else
            {
                dso.Updated();
                // SL and TP each go through three cases: missing but priced is created, present
                // with a NaN price is removed (SL together with its linked line), and present and
                // priced is redrawn. For SL, the upper line is then matched to HasStopLossLimit.
                if (Utils.EnableOcoBracket())
                {
                    SlTpOrderTool dsoSLLine = this.FindTool(((DataCacheBusinessObject)order).Id + "-SL", typeof(SlTpOrderTool)) as SlTpOrderTool;
                    if (dsoSLLine == null && !Double.IsNaN(order.GetStopLossPrice()))
                    {
                        dsoSLLine = new SlTpOrderTool(order, null, chartPanelContext, this, SLTPOrder.MyOrder);
                        tools.Add(dsoSLLine);

                        // if there is SL order limit, create additional slUpper line
                        if (order.HasStopLossLimit)
                        {
                            SlTpOrderTool slUpperLine = new SlTpOrderTool(order, null, chartPanelContext, this, SLTPOrder.StopLoss);
                            SlTpOrderTool.LinkTools(dsoSLLine, slUpperLine);
                            tools.Add(slUpperLine);
                        }
                    }
                    else if (dsoSLLine != null && Double.IsNaN(order.GetStopLossPrice()))
                    {
                        SlTpOrderTool lbound = dsoSLLine.LinkedTool;
                        if (lbound != null)
                        {
                            SlTpOrderTool.UnlinkTools(dsoSLLine, lbound);
                            tools.Remove(lbound);
                            lbound.Dispose();
                        }
                        tools.Remove(dsoSLLine);
                        dsoSLLine.Dispose();
                    }
                    else if (dsoSLLine != null)
                    {
                        // force redraw
                        dsoSLLine.Updated();
                        SlTpOrderTool slUpperLine = dsoSLLine.LinkedTool;
                        // if there is SL order limit, create additional slUpper line
                        if (slUpperLine != null)
                        {
                            if (!order.HasStopLossLimit)
                            {
                                SlTpOrderTool.UnlinkTools(dsoSLLine, slUpperLine);
                                tools.Remove(slUpperLine);
                                slUpperLine.Dispose();
                            }
                            else
                                slUpperLine.Updated();
                        }
                        else if (order.HasStopLossLimit)
                        {
                            // create upper line
                            slUpperLine = new SlTpOrderTool(order, null, chartPanelContext, this, SLTPOrder.StopLoss);
                            SlTpOrderTool.LinkTools(dsoSLLine, slUpperLine);
                            tools.Add(slUpperLine);
                        }
                    }

                    ChartTradeTool dsoTPLine = this.FindTool(((DataCacheBusinessObject)order).Id + "-TP", typeof(SlTpOrderTool));
                    if (dsoTPLine == null && !Double.IsNaN(order.GetTakeProfitPrice()))
                    {
                        dsoTPLine = new SlTpOrderTool(order, null, chartPanelContext, this, SLTPOrder.TakeProfit);
                        tools.Add(dsoTPLine);
                    }
                    else if (dsoTPLine != null && Double.IsNaN(order.GetTakeProfitPrice()))
                    {
                        tools.Remove(dsoTPLine);
                        dsoTPLine.Dispose();
                    }
                    else if (dsoTPLine != null)
                        dsoTPLine.Updated();
                }
            }
        }

        /// <summary>
        /// Adds a trade marker keyed by trade.Id, sharing the price maps as in RepopulateTools, or
        /// redraws the marker that already exists.
        /// </summary>
        public void AddNewTrade(Trade trade)
        {
            ChartTradeTool existing = this.FindTool(trade.Id, typeof(PriceLogGraphics));

            if (existing == null)
            {
                tools.Add(new PriceLogGraphics(trade, buyTradesByPrice, sellTradesByPrice, this));
            }
            else
            {
                // force redraw
                existing.Updated();
            }
        }

        /// <summary>
        /// Adds a tool for an alert not yet shown, matched by alert ID, or redraws the existing
        /// one.
        /// </summary>
        public void AddOrUpdateAlert(InstrumentAlert alert)
        {
            ChartTradeTool existing = FindTool(alert.ID, typeof(AlertChartItem));

            if (existing == null)
            {
                tools.Add(new AlertChartItem(alert, chartPanelContext, this));
            }
            else
            {
                // force redraw
                existing.Updated();
            }
        }

        /// <summary>
        /// Removes and disposes the alert's tool when one with that ID exists; otherwise nothing
        /// happens.
        /// </summary>
        public void RemoveAlert(InstrumentAlert alert)
        {
            ChartTradeTool existing = FindTool(alert.ID, typeof(AlertChartItem));
            if (existing != null)
            {
                tools.Remove(existing);
                existing.Dispose();
            }
        }

        /// <summary>
        /// Snapshot of one visible execution built in Draw: its screen position, order ID, side,
        /// execution type and time, used to sort the fills and join them.
        /// </summary>
        private class ConnectorPoint
        {
            public int X;
            public int Y;
            public string OrderId;
            public OrderSide Side;
            public ExecutionType ExecutionType;
            public DateTime Time;
            public bool SingleExecution;
            public PriceLogGraphics Trade;

            public ConnectorPoint()
            {
            }
        }

        /// <summary>
        /// Orders connector points by Time, earliest first, through one shared instance used by the
        /// sort in Draw. List.Sort is not stable, so fills with equal times may come out in any
        /// order.
        /// </summary>
        private class ConnectorComparer : IComparer<ConnectorPoint>
        {
            public static readonly ConnectorComparer Instance = new ConnectorComparer();

            public int Compare(ConnectorPoint x, ConnectorPoint y)
            {
                return DateTime.Compare(x.Time, y.Time);
            }

            public ConnectorComparer()
            {
            }
        }
    }
}
