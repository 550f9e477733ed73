/*
 * Toolbar and chart-event handling for the advanced chart panel. Feature flags and the instrument
 * type decide which analysis buttons and chart menu items stay usable. Model events from the chart
 * view rebuild the instrument, drawing-tool and period combos on the chart's UI thread. Keyboard
 * input drives the inline order-amount editor and the add-instrument form. Two order paths send
 * modify requests built from chart input, and a static entry point opens a cached chart panel set
 * up to compare several instruments against a main one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AppSettings;
using AutoCompletion;
using Calendar;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using CoreTypes;
using Localization;
using ModelBinding;
using RssManagement;
using TerminalUi;
using LorbeVik.Cache.Instruments;
using Ui2;
using WidgetKit;

namespace Panels
{
   [ControlName("AdvancedChartPanel")]
   public partial class AdvancedChartPanel2: ApplicationPanel, Localization.IChartPanelHost, IChartPanelHost, IPanelDataSource<TradingMVCEvents>
    {
        /// <summary>
        /// Returns true as soon as at least one of the nine chart analysis flags is enabled, and
        /// false only when every one of them is off.
        /// </summary>
        bool HasAnyChartFunction()
        {
            if ((!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_BAR_PATTERN")) && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_BAR_STATISTIC")) && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_PRICE_STATISTIC")) && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_SEASONALITY")) && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_TIME_AND_SALES")) && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_VOLUME_BARS")) && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_VOLUME_PROFILE")) && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_VWAP")) && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_VOLUME_DOTS")))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on the thread that owns ComboHelper.SyncControl, re-invoking itself synchronously
        /// when called from elsewhere, because it touches toolbar and menu controls.
        /// </summary>
        protected void UpdateToolbarVisibility()
        {
            if (ComboHelper.SyncControl.InvokeRequired)
            {
                ComboHelper.SyncControl.Invoke(new Action(UpdateToolbarVisibility));
                return;
            }

            // Index instruments are treated like a disabled feature: every analysis item below is
            // hidden or unchecked for them, and the analyze button stays visible but disabled.
            var isID = Instrument?.InstrType == InstrumentTypeEnum.INDEX;

            // With no analysis flag enabled the analyze tools are off regardless of
            // ForbiddenButtons; otherwise they are on unless AnalyseTools is listed as forbidden.
            if (!HasAnyChartFunction())
                toolbarAnalyzeTools = false;
            else
                toolbarAnalyzeTools = !ForbiddenButtons.Contains(AdvancedChartToolbarButtonsType.AnalyseTools);

            if (toolbarAnalyzeButton != null)
            {
                toolbarAnalyzeButton.Enabled = !isID;
                toolbarAnalyzeButton.Visible = toolbarAnalyzeTools;

            }
            RefreshToolBarState();
            // Without a chart view there are no menu items to adjust, and this early return also
            // skips UpdateSidePanelVisibility at the end.
            if (this.chartView == null)
                return;


            // Each check below only ever hides an item or clears a button; nothing here makes an
            // item visible again, so an item hidden for an index instrument is not restored by a
            // later call with a different instrument.
            if (this.chartView.BarPatternMenuItem != null && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_BAR_PATTERN") || isID))
            {
                ((IChartWidget)this.chartView.BarPatternMenuItem).Visible = false;
            }
            if (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_VOLUME_PROFILE") || isID)
            {
                if (this.chartView.VolumeProfileMenuItem != null)
                {
                    ((IChartWidget)this.chartView.VolumeProfileMenuItem).Visible = false;
                }
                if (this.chartView.VolumeProfileSessionMenuItem != null)
                {
                    ((IChartWidget)this.chartView.VolumeProfileSessionMenuItem).Visible = false;
                }
                if (this.chartView.VolumeProfileRangeMenuItem != null)
                {
                    ((IChartWidget)this.chartView.VolumeProfileRangeMenuItem).Visible = false;
                }
            }
            if (this.chartView.GetBarStatisticMenuItem() != null && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_BAR_STATISTIC") || isID))
            {
                ((IChartWidget)this.chartView.GetBarStatisticMenuItem()).Visible = false;
            }
            if (this.chartView.SeasonalityMenuItem != null && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_SEASONALITY") || isID))
            {
                ((IChartWidget)this.chartView.SeasonalityMenuItem).Visible = false;
            }
            // Price statistic and time-and-sales are toolbar toggle buttons rather than menu
            // items, so they are unchecked instead of hidden.
            if (this.toolBarButton3 != null && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_PRICE_STATISTIC") || isID))
            {
                this.toolBarButton3.Checked = false;
            }
            if (this.toolBarButton4 != null && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_TIME_AND_SALES") || isID))
            {
                this.toolBarButton4.Checked = false;
            }
            if (this.chartView.VwapMenuItem != null && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_VWAP") || isID))
            {
                ((IChartWidget)this.chartView.VwapMenuItem).Visible = false;
            }
            if (this.chartView.VolumeDotsMenuItem != null && (!FeatureFlags.FunctionAccess.IsOptionEnabled("FUNCTION_CHART_VOLUME_DOTS") || isID))
            {
                ((IChartWidget)this.chartView.VolumeDotsMenuItem).Visible = false;
            }
            this.UpdateSidePanelVisibility();
        }

        private void RefreshChartRange(DateTime leftUTC, DateTime rightUTC)
        {
            // The session passed along is null when there is no chart view or no main cash item,
            // and the range combo receives it as is.
            if (this.toolbarRangeComboBox == null) return;
            this.toolbarRangeComboBox.UpdateRange(this.Instrument, leftUTC, rightUTC, this.chartView?.GetMainCashItem()?.GetSession());
        }

        private void RefreshChartRangeFromBinary(double leftUTC, double rightUTC)
        {
            // Each double is truncated to a long and read with DateTime.FromBinary, so the inputs
            // must carry values that came from DateTime.ToBinary, not tick counts or OLE dates.
            this.RefreshChartRange(DateTime.FromBinary((long)leftUTC), DateTime.FromBinary((long)rightUTC));
        }

        public override void OnModifierKeyPressed(Keys KeysPressed,
            bool keyDown)
        {
            // Key-down events are dropped while neither the panel nor a child has focus, but
            // key-up always reaches the chart so a released modifier is never left held down in
            // the view.
            if (keyDown && !ContainsFocus)
            {
                return;
            }

            this.chartView?.ProcessModifierKeys(KeysPressed, keyDown);
            // The binding check is refreshed after every forwarded modifier change, whether or not
            // a chart view exists.
            RefreshBindingCheck();
        }

        public virtual void MVCModelItemChanged(MVCModelEventArgs<TradingMVCEvents> item)
        {
            if (this.chartView == null)
            {
                return;
            }

            // The whole event reaction is wrapped in one delegate so it can be marshalled as a
            // unit onto the chart view's thread; several event types are accepted but deliberately
            // do nothing here.
            System.Windows.Forms.MethodInvoker action = new System.Windows.Forms.MethodInvoker(()=>
            {
                switch (item.GetEventType())
                {
                    case TradingMVCEvents.AuthorizeStateChanged:
                        break;
                    case TradingMVCEvents.InitReadOnlyStateChanged:
                        break;
                    case TradingMVCEvents.InstrumentChanged:
                        if (comboBoxInstrument != null) { comboBoxInstrument.Text = this.chartView.GetInstrumentName(); };
                        // The panel name update is marshalled separately to
                        // ComboHelper.SyncControl's thread, since that control may live on a
                        // different thread than the chart view.
                        if (ComboHelper.SyncControl.InvokeRequired) { ComboHelper.SyncControl.Invoke(new Action(() => { UpdatePanelName(); } )); }
                        else { UpdatePanelName(); }
                        break;
                    case TradingMVCEvents.ShapeCreated:
                        if (this.toolbarDrawingTools == null) { break; }
                        // The drawing-tool combo is rebuilt from scratch from the chart options,
                        // then the view's current tool is reselected.
                        this.toolbarDrawingTools.Items.Clear();
                        List<AdvancedChartDrawingType> ts = this.chartView.Options.DrawingTools;
                            foreach (AdvancedChartDrawingType t in ts)
                        {
                            // Item captions are localizer keys built from the enum name in lower
                            // case; for example TREND_LINE looks up "chart.tool.trend_line", and
                            // the enum value is kept as the item's payload.
                            this.toolbarDrawingTools.Items.Add(new Utils.ComboItem(Localizer.Translate("chart.tool." + t.ToString().ToLower()), t));
                        }
                        ComboHelper.SelectItem(this.toolbarDrawingTools, this.chartView.GetDrawingTool());
                        // With zero or one drawing tool there is nothing to choose, so the combo
                        // is disabled.
                        toolbarDrawingTools.Enabled = ts.Count > 1;
                        break;
                    case TradingMVCEvents.PeriodicityChanged:
                        if (this.toolbarPeriodsCombo == null) { break; }
                        this.toolbarPeriodsCombo.Items.Clear();
                        foreach (PeriodDesc p in this.chartView.Options.Periods)
                        {
                            this.toolbarPeriodsCombo.Items.Add(new Utils.ComboItem(p.ToString(), p));
                        }
                        ComboHelper.SelectItem(toolbarPeriodsCombo, this.chartView.GetPeriod());
                        // If the view's current period is not among the listed periods the
                        // selection stays at -1, so the first period is selected to keep the combo
                        // from showing blank.
                        if (toolbarPeriodsCombo.Items != null && toolbarPeriodsCombo.Items.Count > 0 && toolbarPeriodsCombo.SelectedIndex == -1) { toolbarPeriodsCombo.SelectedIndex = 0; }
                        break;
                    case TradingMVCEvents.ChartOptionsPrepared:
                        break;
                    case TradingMVCEvents.AnalyseToolsOptionsChanged:
                        UpdateToolbarVisibility();
                        break;
                    case TradingMVCEvents.ChartSettingsNameChanged:
                        break;
                    case TradingMVCEvents.DrawingSelectionChanged:
                        break;
                    case TradingMVCEvents.UnlinkAll:
                        break;
                }
            });

            // Invoke blocks until the delegate has run on the chart's thread; before the chart
            // control's handle exists there is no thread to marshal to, so the action runs
            // directly on the caller's thread.
            if (((Control)this.chartView).Created)
            {
                ((Control)this.chartView).Invoke(action);
            }
            else
            {
                action();
            }
        }
 
        public void ApplyCashItem(ChartUpdate cashItem)
        {
            // The instrument selector receives the new cash item together with the price-statistic
            // button state, treated as false when that button does not exist.
            if (this.instrumentSelector != null) { this.instrumentSelector.SetInstrument(cashItem, (this.toolBarButton3 != null ? this.toolBarButton3.Checked : false)); }
            this.toolbarRangeComboBox?.UpdateRange(this.Instrument, this.toolBarButton4, cashItem?.GetSession());
            // The order book is pointed at the chart's current instrument and then notified with
            // -1 as the selected value.
            if (this.orderbookControl != null)
            {
                ((IChartWidget)this.orderbookControl).Instrument = this.chartView.GetInstrumentId();
                this.orderbookControl.InstrumentComboBoxOnSelectedValueChanged(-1);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Escape cancels every pending chart action and then goes through the editor key
            // handler, which closes the inline amount editor without committing.
            if (e.KeyCode == Keys.Escape)
            {
                ((ICancelableChart)this.chartView).CancelAction(CancelActionKind.All);
                OnEditorKeyUp(this, e);
                e.Handled = true;
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // The add-instrument form may open only when the dropdown is hidden, the chart control
            // exists and lacks focus, and no auto-complete template list is showing.
            var allowNew = !this.droppedDown.Visible;
            allowNew &= chartControl != null && !chartControl.ContainsFocus;
            allowNew &= !AutoCompleteTemplates.IsShown();
            if (allowNew)
            {
               // The form is positioned from the panel's bounds in screen coordinates; without a
               // parent the client-relative bounds are used unchanged.
               Rectangle parentRect = this.Parent != null ? this.Parent.RectangleToScreen(this.Bounds) : this.Bounds;
               allowNew &= InstrumentAddForm.TryShowAddForm( e.KeyChar, new InstrumentAddRequest( e.KeyChar, parentRect, new ActionCallback(this.StartAsyncOperation), new ActionCallback(this.ShowDefaultScreen) ) );
            }
            // When the add form accepted the key press, base handling is skipped so the character
            // is not also processed by the panel.
            if (!allowNew)
            {
                base.OnKeyPress(e);
            }
        }

        internal void ShowDefaultScreen()
        {
            // Used as the add form's fallback callback; it opens the history panel with an empty
            // parameter table.
            this.ShowScreen(ScreenType.HistoryPanel, new Hashtable());
        }

        protected override void WndProc(ref Message m)
        {
            // For this message, a focusable panel that holds no focus itself or in any child takes
            // focus before normal processing continues.
            if (m.Msg == 0x210 &&
                this.CanFocus && !Focused && !ContainsFocus)
            {
                this.Focus();
            }
            base.WndProc(ref m);
        }

        public override void PopulateWaitFinish(Action callback)
        {
            // The callback is stored before populate runs, so the populate path can find it and
            // fire it through InvokePendingCallback.
            this.populateCallback = callback;
            this.populate();
        }

        private void InvokePendingCallback()
        {
            // The callback is cleared after it runs, so a later call does nothing until
            // PopulateWaitFinish stores a new one.
            if (populateCallback != null)
            {
                populateCallback();
                populateCallback = null;
            }
        }

        private void SyncSeparatedSourceMode()
        {
            // The range combo's separated-source mode follows the current instrument's route, and
            // the order book is then notified with -2 as the selected value.
            if (toolbarRangeComboBox != null)
                toolbarRangeComboBox.IsSeparatedSourceMode = Route.IsSeparatedSourceMode(this.Instrument);

            if (this.orderbookControl != null) { this.orderbookControl.InstrumentComboBoxOnSelectedValueChanged(-2); }

        }

        void OnEditorLeave(object sender, EventArgs e)
        {
            this.HideOrderEditor();
        }
        void OnEditorClosed(object sender, EventArgs e)
        {
            this.HideOrderEditor();
        }
        void HideOrderEditor()
        {
            // The editor's Tag holds the order being edited; clearing it before removal means a
            // later commit finds no order and sends nothing.
            if (this.chartMccl1 != null && this.chartMccl1.Visible)
            {
                this.chartMccl1.AmountInput.Tag = null;
                this.panelChart.ContentPanel.Controls.Remove(this.chartMccl1);

            }
        }
        void OnEditorKeyUp(object sender, KeyEventArgs e)
        {
            // Enter commits then hides, Escape only hides, and any other key leaves the editor
            // open.
            bool bTest1 = e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape;
            if (e.KeyCode == Keys.Enter)
            {
                this.CommitOrderEditorAmount();
            }
            if (bTest1)
            {
                this.HideOrderEditor();
            }
        }

        void CommitOrderEditorAmount()
        {
            // Nothing is sent when the editor is not bound to an order or the amount equals the
            // order's current amount.
            var pendingOrder = this.chartMccl1.AmountInput.Tag as Order;
            if (pendingOrder != null && pendingOrder.Amount != (double)this.chartMccl1.GetAmount())
            {
                ModifyRequestData amendOrderRequest = new ModifyRequestData(pendingOrder, PlacedFrom.Chart);
                var reqAmount = this.chartMccl1.GetAmount();
                // The amount is sent in units when the user's settings say amounts are in units,
                // otherwise it is divided by the instrument's lot size; for example 500 with a lot
                // size of 100 is sent as 5.
                reqAmount = AppContext2.AppContext.CurrentUser().GetSettings().IsAmountInUnits() ? reqAmount : (reqAmount / (decimal)pendingOrder.GetCashItem().LotSize);
                double reqAmountDouble = (double)reqAmount;
                amendOrderRequest.SetAmount(reqAmountDouble);
                // The same converted amount is written to both amount fields of the modify request
                // before it executes.
                amendOrderRequest.SetAmount2(reqAmountDouble);
                amendOrderRequest.Execute();
            }
        }

        Bitmap GetToolIcon(AdvancedChartDrawingType drawingType,
                bool isHover)
        {
            // Several drawing types share one image: trend line, Fibonacci arcs and fan use the
            // trend-line icon, while NONE and any unmapped type fall back to the extended
            // trend-line icon; isHover does not change the result.
            switch (drawingType)
            {
                case AdvancedChartDrawingType.HORIZONTAL_LINE:
                    return this.drawingToolImagesHorizontalLine;
                case AdvancedChartDrawingType.TREND_LINE:
                case AdvancedChartDrawingType.FIBONACCI_ARCS:
                case AdvancedChartDrawingType.FAN:
                    return this.drawingToolImagesTrendLine;
                case AdvancedChartDrawingType.VERTICAL_LINE:
                    return this.drawingToolImagesVerticalLine;
                case AdvancedChartDrawingType.NONE:
                    return this.drawingToolImagesExtendedTrendLine;
                case AdvancedChartDrawingType.FIBONACCI_HORIZONTAL:
                    return this.drawingToolImagesFibonacci;
                case AdvancedChartDrawingType.FIBONACCI_CIRCLES:
                    return this.drawingToolImagesFibonacciCircles;
                case AdvancedChartDrawingType.GANNFAN:
                    return this.drawingToolImagesGannFan;
                default:
                    return this.drawingToolImagesExtendedTrendLine;
            }
        }

        public static void OpenComparisonChart(Instrument2 mainInstrument, IList<Instrument2> instrumentsToCompare)
        {
            try
            {
                // The comparison chart opens only when the current user's account has the chart
                // function and at least one instrument to compare is given.
                if (!AppContext2.AppContext.CurrentUser().FunctionAccess.IsOptionAvailableForAccount("FUNCTION_CHART", null))
                    return;

                if (mainInstrument != null && instrumentsToCompare != null && instrumentsToCompare.Count > 0)
                {
                    // The panel is fetched from the window manager's cache by name, so it may be
                    // an existing panel rather than a new one; any null result or a panel of
                    // another type ends the call quietly.
                    ApplicationPanel chartPanel = PanelFactory.WindowManager.GetPanelFromCacheByName("NAME_TERCERACHART_PANEL", false, false, true);
                    if (chartPanel == null)
                        return;

                    chartPanel.FromScannerOrOrderbook = true;
                    chartPanel.SymbolLinking_In(mainInstrument?.InstrumentDescription, null);
                    var advancedChartPanel = chartPanel as AdvancedChartPanel2;

                    if (advancedChartPanel == null)
                        return ;

                    advancedChartPanel.OrderEntryVisible = false;

                    var chartView = advancedChartPanel.chartView;

                    if (chartView == null)
                        return;

                    
                    // The chart is reset through its command processor in a fixed order:
                    // instrument series, periodicity, then no drawing tool, before the compare
                    // command is dispatched and the panel populates.
                    ChartSeries period = new ChartSeries(1440, mainInstrument.HistoryType);
                    chartView.CommandProcessor.ExecuteCommand(new ChartCommand(TradingMVCEvents.InstrumentChanged), period);

                    chartView.CommandProcessor.ExecuteCommand(new ChartCommand(TradingMVCEvents.PeriodicityChanged), new PeriodDesc(1, 525960));

                    chartView.CommandProcessor.ExecuteCommand(new ChartCommand(TradingMVCEvents.ShapeCreated), AdvancedChartDrawingType.NONE);

                    chartView.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionKind.TradingCommandExecute, new object[] { ChartCommandKind.Compare, chartView.SymbolLinking, chartView.chartSettingsNameId }, true), false);

                    chartPanel.populate();

                    for(int i=0; i<instrumentsToCompare.Count; i++)
                    {
                        var instrumentToCompare = instrumentsToCompare[i];
                        // Each compared instrument is added as a cash item on its own history type
                        // and shares the main price scale instead of getting its own.
                        var compareInstrument = chartView.GetCashItem(instrumentToCompare?.InstrumentDescription, false, AdvancedChartDrawingType.NONE, instrumentToCompare.HistoryType);
                        // Colors cycle through DefaultChartColors by position; with five colors
                        // the sixth instrument (index 5) reuses the first color.
                        compareInstrument.SetColor(DefaultChartColors[i % DefaultChartColors.Length]);
                        compareInstrument.SetOwnScale(false);
                    }

                    chartView.Refresh();
                    // The panel is marked detached before docking, and any exception along the way
                    // is logged through AddError instead of reaching the caller.
                    chartPanel.IsDetached = true;
                    WorkspaceRegistry.Current2.Docking.DockPanel(chartPanel, true , false);
                }
            }
            catch (Exception e)
            {
                com.TalnoNor.Trading.util.Utils.AddError(e);
            }
        }

        /// <summary>
        /// Being async void, the method returns to its caller at the first await, and the caller
        /// cannot observe completion or exceptions.
        /// </summary>
        public async void TradingOperationValues_InvokeAction(Order parentOrder)
        {
            ModifyRequestData amendOrderReq = new ModifyRequestData(parentOrder, PlacedFrom.Chart);
            amendOrderReq.OnTradingLiteResult = null;
            // The third amount depends on the order's aggregate type: a stop-limit price computed
            // from the new line value for one type, a limit shifted by the line's distance from
            // take profit for another, and the raw new line value otherwise.
            if (parentOrder.GetAggType() == 10034)
                amendOrderReq.SetAmount3((double)Utils.CalculateStopLimitPrice(parentOrder.GetCashItem(), parentOrder.GetSide(), parentOrder.GetPrice(), AdvancedChartTradingOperationValues.NewXCoordOrderLine));
            else if (parentOrder.GetAggType() == 10033)
            {
                // For example, a limit of 105, a new line value of 110 and a take profit of 108
                // give 105 + 110 - 108 = 107, and the fourth amount becomes 110.
                amendOrderReq.SetAmount3(parentOrder.Limit + AdvancedChartTradingOperationValues.NewXCoordOrderLine - parentOrder.GetTakeProfit());
                amendOrderReq.SetAmount4(AdvancedChartTradingOperationValues.NewXCoordOrderLine);

            }
            else
            {
                amendOrderReq.SetAmount3(AdvancedChartTradingOperationValues.NewXCoordOrderLine);
            }

            var result = await amendOrderReq.Req();
            // The trading-done handler runs only when the response text contains an error code
            // element; the order-line handler below runs after every response.
            if (result.IndexOf("<error code") != -1 && AdvancedChartTradingOperationValues.TradingOrderDoneEventHandler != null)
            {
                AdvancedChartTradingOperationValues.TradingOrderDoneEventHandler();
            }

            if (AdvancedChartTradingOperationValues.OrderLineDoneEventHandler != null)
            {
                AdvancedChartTradingOperationValues.OrderLineDoneEventHandler();
            }
        }
    }
}
