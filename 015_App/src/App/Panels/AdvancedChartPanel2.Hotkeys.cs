/*
 * Turns numeric hotkey codes from the hotkey handler into chart actions on the panel's chart
 * control. Most codes become a ChartAction passed to ActionProcessor.ProcessAdvancedChartAction. A
 * few codes instead flip display flags, reset the view, apply a position quantity or cancel orders
 * directly. The file also re-syncs plans across chart windows, gates chart features on the current
 * user session, and places locked horizontal price markers. The shared state is the panel's
 * chartControl together with its Instrument and Account.
 */
namespace App.Panels
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.cache.Tools;
    using com.TalnoNor.Trading.util;
    using com.TalnoNor.Trading.cash;
    using Charting = global::Charting;
    // The indicator the hotkeys and the panel add is the script indicator (as the builder's files name it).
    using PropertyHelper = Indicators.ScriptIndicator;

    [Controls2.ScreenName("AdvancedChartPanel")]
    internal partial class AdvancedChartPanel2 : ApplicationPanelBase, AccountPerformance.IHotKeyHandler, Resources.VisualTradingController, IPanelLinking, Events.IEventListener<Charting.ChartEvent>, App.Shared.ICommandHandler<com.TalnoNor.Trading.controls.ChartsExecutorTarget>, IChartQuantityHost
    {
        #region Region #7.10 OTHER

        /// <summary>
        /// Re-opens plans across every window of every container, in one of two modes chosen by
        /// whether any attached window disagrees with the main window's IsAlternatePlan flag.
        /// </summary>
        public void SyncLinkedInstruments()
        {
            // Collects attached windows whose plan flag differs from the main window's; detached
            // windows never count, even if their flag differs.
            var linkedWindows = new List<Charting.ChartWindow>();
            foreach (var container in this.chartControl.Containers)
                foreach (var window in container.Windows)
                    if (window.IsDetached == false && this.chartControl.MainWindow.IsAlternatePlan != window.IsAlternatePlan)
                        linkedWindows.Add(window);

            // When mismatches exist, each mismatched window re-opens its own plan: a window with
            // IsAlternatePlan true gets OPEN_PLAN2, otherwise OPEN_PLAN1. For example, with the
            // main window true, attached A false and detached C false, only A is listed and A
            // receives OPEN_PLAN1.
            if (linkedWindows.Count > 0)
            {
                foreach (Charting.ChartWindow linkedWindow in linkedWindows)
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(linkedWindow.IsAlternatePlan ? Charting.ChartActionType.OPEN_PLAN2 : Charting.ChartActionType.OPEN_PLAN1, linkedWindow, true), false);
            }
            else
            {
                // No attached window disagrees, so the main window's plan is pushed to all
                // windows, detached ones included. With the main window true, every window, C as
                // well, receives OPEN_PLAN2.
                Charting.ChartActionType planAction = this.chartControl.MainWindow.IsAlternatePlan ? Charting.ChartActionType.OPEN_PLAN2 : Charting.ChartActionType.OPEN_PLAN1;
                foreach (var container in this.chartControl.Containers)
                    foreach (var window in container.Windows)
                        this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(planAction, window, true), false);
            }
        }

        /// <summary>
        /// Dispatches one hotkey code to its chart effect. A code with no matching case falls out
        /// of the switch and does nothing, because there is no default branch. Several codes share
        /// an effect, so changing a tool binding may mean editing more than one case.
        /// </summary>
        public void CallHotkeyFunction(int code)
        {
            switch (code)
            {
                // The only case that calls a panel method instead of building a ChartAction.
                case 54:
                    CycleDrawingType();
                    break;
                case 55:
                    // Buy and sell differ only in the OrderSide given to the new
                    // ChartOrderRequest.
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.PLACE_ORDER, new Charting.ChartOrderRequest(Charting.OrderSide.Buy), true), false);
                    break;
                case 56:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.PLACE_ORDER, new Charting.ChartOrderRequest(Charting.OrderSide.Sell), true), false);
                    break;
                case 57:
                    // Plain method call with no payload; the order of windows it visits follows
                    // the Containers and Windows collections.
                    SyncLinkedInstruments();
                    break;
                case 59:
                    // Stop loss here and take profit under code 126 share the SET_SL action type
                    // and differ only in the ToolBarType payload.
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.SET_SL, Charting.ToolBarType.STOP_LOSS, true), false);
                    break;
                case 60:
                    // Handled by the chart control directly, not through the action processor.
                    this.chartControl.TrackCursorInvert();
                    break;
                case 62:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.SCREEN_ACTION, Charting.ScreenType.SCREENSHOT, true), false);
                    break;
                case 64:
                    // Codes 64 to 74 each build a new TimeFrame that differs only in its first
                    // argument; the other three arguments are the same in every case.
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.DAILY_INTERVAL, new Parties.TimeFrame(0, -1, ChartDataType.Default, string.Empty), true), false);
                    break;
                case 65:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.DAILY_INTERVAL, new Parties.TimeFrame(1, -1, ChartDataType.Default, string.Empty), true), false);
                    break;
                case 66:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.DAILY_INTERVAL, new Parties.TimeFrame(5, -1, ChartDataType.Default, string.Empty), true), false);
                    break;
                case 67:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.DAILY_INTERVAL, new Parties.TimeFrame(15, -1, ChartDataType.Default, string.Empty), true), false);
                    break;
                case 68:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.DAILY_INTERVAL, new Parties.TimeFrame(30, -1, ChartDataType.Default, string.Empty), true), false);
                    break;
                case 69:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.DAILY_INTERVAL, new Parties.TimeFrame(60, -1, ChartDataType.Default, string.Empty), true), false);
                    break;
                case 70:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.DAILY_INTERVAL, new Parties.TimeFrame(240, -1, ChartDataType.Default, string.Empty), true), false);
                    break;
                case 71:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.DAILY_INTERVAL, new Parties.TimeFrame(1440, -1, ChartDataType.Default, string.Empty), true), false);
                    break;
                case 72:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.DAILY_INTERVAL, new Parties.TimeFrame(10080, -1, ChartDataType.Default, string.Empty), true), false);
                    break;
                case 73:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.DAILY_INTERVAL, new Parties.TimeFrame(43200, -1, ChartDataType.Default, string.Empty), true), false);
                    break;
                case 74:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.DAILY_INTERVAL, new Parties.TimeFrame(525960, -1, ChartDataType.Default, string.Empty), true), false);
                    break;
                case 105:
                    // Codes 105 and 110 both select the Line tool.
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.Line, true), false);
                    break;
                case 106:
                    // Passes the enum member Uncpecified, not a drawing shape.
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.Uncpecified, true), false);
                    break;
                case 107:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.HorizontalLine, true), false);
                    break;
                case 108:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.HorizontalRay, true), false);
                    break;
                case 110:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.Line, true), false);
                    break;
                case 111:
                    // Codes 111 and 166 both select Rectangle. Likewise 112 and 167 give
                    // VerticalLine, 113 and 168 give Label, and 114 and 169 give AndrewsPitchFork.
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.Rectangle, true), false);
                    break;
                case 112:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.VerticalLine, true), false);
                    break;
                case 113:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.Label, true), false);
                    break;
                case 114:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.AndrewsPitchFork, true), false);
                    break;
                case 115:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.PriceChannel, true), false);
                    break;
                case 116:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.Ellipse, true), false);
                    break;
                case 117:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.Pencil, true), false);
                    break;
                case 118:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.Circle, true), false);
                    break;
                case 119:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.FibonacciFans, true), false);
                    break;
                case 120:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.FibonacciArc, true), false);
                    break;
                case 121:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.FibonacciRetracement, true), false);
                    break;
                case 122:
                    // The REMOVE_ALL_TOOLS action is dispatched with a null payload. The main
                    // window's tool collection is then cleared directly as well, in that order.
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.REMOVE_ALL_TOOLS, null, true), false);
                    this.chartControl.MainWindow.Tools.RemoveAllTools();
                    break;
                case 123:
                    // Handled by the chart control directly, like cursor tracking.
                    this.chartControl.ResetView();
                    break;
                case 126:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.SET_SL, Charting.ToolBarType.TAKE_PROFIT, true), false);
                    break;

                case 166:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.Rectangle, true), false);
                    break;
                case 167:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.VerticalLine, true), false);
                    break;
                case 168:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.Label, true), false);
                    break;
                case 169:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.AndrewsPitchFork, true), false);
                    break;
                case 170:
                    // Codes 170 to 172 open the object manager, differing only in the
                    // ObjectManagerType filter: All, DrawObjects or Indicators.
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.OBJECT_MANAGER, global::Screens.ObjectManagerType.All, true), false);
                    break;
                case 171:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.OBJECT_MANAGER, global::Screens.ObjectManagerType.DrawObjects, true), false);
                    break;
                case 172:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.OBJECT_MANAGER, global::Screens.ObjectManagerType.Indicators, true), false);
                    break;
                case 173:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.VerticalRay, true), false);
                    break;
                case 174:
                    // Sends a null payload, so the action applies no per-order argument.
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.CLOSE_ORDER_MARKET, null, true), false);
                    break;

                case 179:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.SHOW_PROBABILITIES, null, true), false);
                    break;
                case 180:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.BOOKMARK_ADD, null, true), false);
                    break;

                case 187:
                    // Goes to the panel's order-entry component instead of the chart action
                    // processor.
                    this._orderEntry.ApplyPositionQuantity();
                    break;

                case 206:
                    // Codes 206 and 207 call the same static method for the panel's instrument and
                    // account, tagged as placed from CHART_OE. They differ only in the third
                    // argument, 10000 against 10001.
                    OrderEntry.AdvancedOrderEntry.CancelNearestPricedOrders(this.Instrument, this.Account, 10000, PlacedFrom.CHART_OE);
                    break;
                case 207:
                    OrderEntry.AdvancedOrderEntry.CancelNearestPricedOrders(this.Instrument, this.Account, 10001, PlacedFrom.CHART_OE);
                    break;

                case 231:
                    // Grid and crosshair are toggled by inverting their boolean properties.
                    this.chartControl.Display.ShowGrid = !this.chartControl.Display.ShowGrid;
                    break;
                case 232:
                    this.chartControl.Display.ShowCrosshair = !this.chartControl.Display.ShowCrosshair;
                    break;
                case 233:
                    // The legend is toggled by reading IsLegendVisible and passing its inverse to
                    // SetLegendVisible.
                    this.chartControl.Display.SetLegendVisible(!this.chartControl.Display.IsLegendVisible());
                    break;
                case 234:
                    this.chartControl.ActionProcessor.ProcessAdvancedChartAction(Charting.ChartAction.Create(Charting.ChartActionType.ACTIVE_TOOL, DataCacheToolToolType.CustomVolumeProfile, true), false);
                    break;
            }
        }

        public void OpenBuyTicket()
        {
            Positions.OrdersPanel.CancelMostRecent(this.Instrument, this.Account, PlacedFrom.CHART_OE);
        }

        public void OpenSellTicket()
        {
            Positions.OrdersPanel.CancelAllForInstrument(this.Instrument, this.Account, PlacedFrom.CHART_OE);
        }

        public void addIndicator(PropertyHelper start, bool askProps)
        {
            try
            {
                this.chartControl.AddIndicator(start, askProps, true, true, false);
            }
            catch (System.Exception)
            {
            }
        }

        #endregion

        #region Region #9.10 MENSAJES_PARA_OBJETOS_EXTERNOS

        /// <summary>
        /// Replaces the price list on the existing marker set. If either the chart control or
        /// allPriceMarkers is null, the new prices are dropped without error.
        /// </summary>
        private void SetPriceSeries(List<double> prices)
        {
            if (this.chartControl != null && this.allPriceMarkers != null)
                this.allPriceMarkers.Prices = prices;
        }

        /// <summary>
        /// Adds one horizontal-line tool per price to the global ToolManager. A null chart control
        /// or a null list returns at once, and an empty list adds nothing. Duplicate prices produce
        /// duplicate lines, since nothing checks for tools that already exist.
        /// </summary>
        private void AddPriceMarkers(List<double> prices)
        {
            if (this.chartControl == null || prices == null)
                return;
            foreach (var price in prices)
            {
                // The tool is configured before AddTool is called, so the manager receives it
                // already locked and positioned.
                var marker = ChartTools.DrawingTool.CreateTool(DataCacheToolToolType.HorizontalLine, false);
                // Dark colors are used only when the chart's scheme is exactly DARK; any other
                // theme gets the default colors.
                marker.UseDarkColors = this.chartControl.ColorScheme == ChartTools.ChartTheme.DARK;
                // Tagging the chart id and instrument ties the marker to this chart and symbol.
                marker.ChartId = this.chartControl.ChartID;
                ((ToolModel.IToolState)marker).IsLocked = true;
                // The null-conditional leaves Instrument unset (null) when the panel has no
                // instrument, instead of throwing.
                marker.Instrument = this.Instrument?.InstrumentDescription;
                // The anchor time is the time-axis value at 10 pixels left of the main window's
                // right client edge. For a window whose client rectangle ends at x = 800, that is
                // the time at pixel 790. MainWindow is used here without a null check.
                marker.Points[0][0] = this.chartControl.MainWindow.TimeAxis.PixelToValue(this.chartControl.MainWindow.ClientRectangle.Right - 10);
                // The price is the point's second coordinate; index 0 is time and index 1 is
                // price.
                marker.Points[0][1] = price;
                global::ChartTools.ToolManager.Instance.AddTool(marker);
            }
        }

        /// <summary>
        /// Returns false only when all nine chart functions are disallowed for the current session.
        /// If any single one is allowed, the result is true.
        /// </summary>
        private bool HasChartFunctionEnabled()
        {
            // Each call queries UserSession.Current again. The && chain stops at the first allowed
            // function, so later names are not checked once one passes.
            if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_BAR_PATTERN") &&
                !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_BAR_STATISTIC") &&
                !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_PRICE_STATISTIC") &&
                !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_SEASONALITY") &&
                !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_TIME_AND_SALES") &&
                !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_BARS") &&
                !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_PROFILE") &&
                !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VWAP") &&
                !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_DOTS"))
                return false;
            return true;
        }

        #endregion
    }
}
