/*
 * Builds the chart panel's drawing toolbar and handles the panel's toolbar, menu and selector
 * events, turning them into chart commands or actions on chartControl. InitializeLayout puts the
 * chart into a ToolStripContainer with a left-docked DrawingToolbar, and the drag handlers confine
 * the mouse to that container while the toolbar moves. Date and timeframe choices update
 * chartControl.SelectedTimeFrameInfo and then send RequestResetCalendarRange or
 * RequestResetTimeFrame through the command processor. populate and RefreshContent refill the
 * lookups, the order entry and the overlays with the processor's DoUpdate flag set to true, then
 * clear the flag and request fresh chart data.
 */
namespace App.Panels
{
    using App.Shared;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Controls2;
    using Resources;
    using global::Charting;
    using Parties;
    using Commanding;
    using ChartHandlers;
    using ChartTemplates;
    using DateSelector;
    using RssManagement;
    using OrderEntry2;
    using com.TalnoNor.Trading.AdvancedChartNamespace;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.cache.Tools;
    using com.TalnoNor.Trading.controls;
    using com.TalnoNor.Trading.util;
    // The time frame a selector hands over is the chart's time frame with its info (Parties), not Charting's enum of the same name.
    using TimeFrame = Parties.TimeFrame;

    [ScreenName("AdvancedChartPanel")]
    internal partial class AdvancedChartPanel2 : ApplicationPanelBase, ILinkablePanel, VisualTradingController, IPanelLinking, ICommandReceiver<ChartCommandType>, ICommandHandler<ChartsExecutorTarget>, IChartQuantityHost
    {
		/// <summary>
		/// Needs chartControl to exist already, because the toolbar is bound to its ActionProcessor
		/// and the chart itself goes into the container's content panel. The result is the
		/// container inside mainChartPanelFiller, with the chart filling the middle and the toolbar
		/// in the left panel.
		/// </summary>
		private void InitializeLayout()
        {
            // All four edge panels are made visible, and WinForms lets a ToolStrip be docked only
            // in a visible panel of the container, so the toolbar can be dragged to any side.
            customToolStripContainer1 = new ToolStripContainer() { TopToolStripPanelVisible = true, BottomToolStripPanelVisible = true, LeftToolStripPanelVisible = true, RightToolStripPanelVisible = true, Dock = DockStyle.Fill };
            chartToolBar = new DrawingToolbar(chartControl.ActionProcessor);
            // The two drag handlers work as a pair: BeginDrag clips the cursor and EndDrag
            // releases the clip, so a drag with no matching end would leave the mouse confined.
            chartToolBar.BeginDrag += OnToolbarBeginDrag;
            chartToolBar.EndDrag += OnToolbarEndDrag;
            // Four single buttons come first: default tool, crosshair view, snap to candle and
            // delete all tools. Each is a ChartAction built with true as its third argument, as
            // are all the group buttons below.
            chartToolBar.AddButton(new DrawingToolbarButton(ChartAction.Create(ChartActionType.DefaultTool, null, true)));
            chartToolBar.AddButton(new DrawingToolbarButton(ChartAction.Create(ChartActionType.View, CursorMode.Crosshair, true)));
            chartToolBar.AddButton(new DrawingToolbarButton(ChartAction.Create(ChartActionType.SnapToCandle, null, true)));
            chartToolBar.AddButton(new DrawingToolbarButton(ChartAction.Create(ChartActionType.DeleteAllTools, null, true)));
						// Each group is keyed by a DataCacheToolGroup and holds DrawingTool
						// actions whose parameter is the tool type. As written, the Fibonacci
						// group also carries GannFan and GannGrid, and the Gann group holds only
						// the three square and angle tools.
						chartToolBar.AddGroup(DataCacheToolGroup.Trend, new DrawingToolbarButton[] { new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Pencil, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Highlighter, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Line, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Text, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Label, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Arrow, true)) });
						chartToolBar.AddGroup(DataCacheToolGroup.Geometry, new DrawingToolbarButton[] { new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Rectangle, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Ellipse, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Triangle, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Polygon, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.DisjointedChannel, true)) });
						chartToolBar.AddGroup(DataCacheToolGroup.Fibonacci, new DrawingToolbarButton[] { new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.FibonacciRetracement, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.FibonacciExpansion, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.InverseExpansionFan, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.FibonacciArc, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.FibonacciTimeZone, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.ExpansionFan, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Speedlines, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.GannFan, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.GannGrid, true)) });
						chartToolBar.AddGroup(DataCacheToolGroup.Gann, new DrawingToolbarButton[] { new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.GaneSquare, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.GaneSquareFixedRange, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.ThreePointGaneAngle, true)) });
						chartToolBar.AddGroup(DataCacheToolGroup.Price, new DrawingToolbarButton[] { new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.HorizontalRay, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.HorizontalLine, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.LineOfEquilibriumTrendChannel, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.LineOfEquilibrium, true)) });
						chartToolBar.AddGroup(DataCacheToolGroup.ElliottWaves, new DrawingToolbarButton[] { new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.ElliottImpulse, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.ElliottCorrection, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.ElliottTriangle, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.ElliottDoubleCombo, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.ElliottTripleCombo, true)) });
						chartToolBar.AddGroup(DataCacheToolGroup.Time, new DrawingToolbarButton[] { new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.VerticalLine, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.VerticalRay, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Cyclic, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.Wave, true)) });
						// At the end of this line, once the groups are built, the chart control is
						// placed in the container's content panel.
						chartToolBar.AddGroup(DataCacheToolGroup.Measure, new DrawingToolbarButton[] { new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.CalendarWindow, true)),new DrawingToolbarButton(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.PriceMeasureWindow, true)) });customToolStripContainer1.ContentPanel.Controls.Add(chartControl);
            customToolStripContainer1.LeftToolStripPanel.Controls.Add(chartToolBar);
            mainChartPanelFiller.Controls.Add(customToolStripContainer1);
        }
        /// <summary>
        /// Setting Cursor.Clip to Rectangle.Empty removes the clip that OnToolbarBeginDrag set.
        /// </summary>
        private void OnToolbarEndDrag(object sender, EventArgs eventArgs)
        {
            Cursor.Clip = Rectangle.Empty;
        }
        /// <summary>
        /// The toolbar sits in a ToolStripPanel whose parent is customToolStripContainer1, so the
        /// grandparent's client area converted to screen coordinates is the container's area. If
        /// the sender is not a ToolStrip or has no grandparent, no clip is set.
        /// </summary>
        private void OnToolbarBeginDrag(object sender, EventArgs eventArgs)
        {
            var s = sender as ToolStrip;
            if (s?.Parent?.Parent != null)
            {
                Cursor.Clip = s.Parent.Parent.RectangleToScreen(s.Parent.Parent.ClientRectangle);
            }
        }
        /// <summary>
        /// Runs only when chartControl exists, so toolboxPanel stays null otherwise. The chart gets
        /// its custom toolstrip item from the menu through the GetToolstripItem delegate, and the
        /// menu's visibility changes go to OnToolBarCheckedChanged.
        /// </summary>
        private void InitializeCustomToolstripItem()
        {
            if (chartControl != null)
            {
                toolboxPanel = new AnalyseToolsMenu(chartControl.ActionProcessor);
                toolboxPanel.MenuVisibleChanged += OnToolBarCheckedChanged;
                chartControl.GetCustomToolstripItem = toolboxPanel.GetToolstripItem;
            }
        }
        private void OnComboSelectionChanged(object sender, EventArgs e)
        {
            // Only entries whose value is an IndicatorInfo send a RequestRunIndicator command,
            // with that indicator as its argument. Any other value is ignored.
            IndicatorInfo indicator = ((Utils.ComboItem)styleTypeCombobox.SelectedItem).value as IndicatorInfo;
            if (indicator != null)
            {
                ((ICommandExecutor<ChartCommandType>)chartControl.CommandProcessor).ExecuteCommand(new ChartCommand(ChartCommandType.RequestRunIndicator), indicator);
            }
        }
        /// <summary>
        /// Three kinds of sender are handled. A toolstrip item tagged
        /// "chart.timeframeselector.Last" selects the latest candles. A DateTime passed as the
        /// sender is used as the end date. Any other sender opens the date dialog. Each branch that
        /// ends with a date sends RequestResetCalendarRange.
        /// </summary>
        protected virtual void lastDateSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            DateTime? date;
            if ((sender as ToolStripItem)?.Tag as string == "chart.timeframeselector.Last")
            {
                // The Last branch ends at the current server time, uses the default interval for
                // the current period and sets LastCandles mode. Its date is already server time,
                // so no conversion follows.
                var date1 = Utils.ServerTime;
                date = date1;
                chartControl.SelectedTimeFrameInfo.setLastDate(date.Value);
                chartControl.SelectedTimeFrameInfo.SetInterval(HistoryIntervals.GetDefaultInterval(chartControl.CurrentTimeFrame.Period));
                _timeframeComboBox.Text = Localization2.Translate("chart.timeframeselector.Last");
                chartControl.SelectedTimeFrameInfo.Mode = TimeFrameMode.LastCandles;
            }
            else
            {
                // The time is also picked and shown when the period is zero or negative, or a
                // multiple of 10093. For example, a period of 20186 shows the time, and a period
                // of 60 shows the date only.
                var datepicker = chartControl.CurrentTimeFrame != null && (((chartControl.CurrentTimeFrame.Period <= 0) || (chartControl.CurrentTimeFrame.Period % 10093 == 0)));
                // A DateTime sender is taken as given, with no change to its seconds. It still
                // goes through manual mode and the server-time conversion below.
                if (sender is DateTime)
                    date = (DateTime?)sender;
                else if (datepicker)
                {
                    // The program's date dialog (null when cancelled), with the time of day.
                    date = global::Trading.Orders2.GtdDateSelectorForm.ShowDateDialog(chartControl.SelectedTimeFrameInfo.GetDate(), false, Localization2.Translate("screen.DaySelector.SpecifyDate"), Localization2.Translate("screen.DaySelector.Date"), true, this, false);
                    // The seconds are set to 59, so the range ends at the last second of the
                    // chosen minute: 14:30 becomes 14:30:59.
                    if (date != null)
                        date = new DateTime(date.Value.Year, date.Value.Month, date.Value.Day, date.Value.Hour, date.Value.Minute, 59);
                }
                else
                {
                    // The program's date dialog (null when cancelled), the date only.
                    date = global::Trading.Orders2.GtdDateSelectorForm.ShowDateDialog(chartControl.SelectedTimeFrameInfo.GetDate(), false, Localization2.Translate("screen.DaySelector.SpecifyDate"), Localization2.Translate("screen.DaySelector.Date"), false, this, false);
                    // The date-only choice is moved to 23:59:59 of the chosen day, so the whole
                    // day is included.
                    if (date != null)
                        date = new DateTime(date.Value.Year, date.Value.Month, date.Value.Day, 23, 59, 59);
                }

                if (date != null)
                {
                    // For a chosen date, the mode becomes manual and the end date is stored in
                    // server time. The combo label still shows the date before conversion.
                    chartControl.SelectedTimeFrameInfo.Mode = TimeFrameMode.Mode_Manual;
                    var selDate = global::Charting.AppContext.Instance.GetSettings().ToServerTime(date.Value, global::Charting.UserSession.Current.DCache, false);
                    chartControl.SelectedTimeFrameInfo.setLastDate(selDate);
                    _timeframeComboBox.Text = date.Value.ToShortDateString() + (datepicker ? (" " + date.Value.ToString("HH:mm")) : "");
                    chartControl.CommandProcessor.DoUpdate = false;
                    // The date is replaced with its server-time value, so the reset command below
                    // gets the same value that was stored by setLastDate.
                    date = selDate;
                }
            }
            if (date != null)
            {
                // The interval is set again here so that every branch leaves it matching the
                // current timeframe before the range reset. If CurrentTimeFrame is null at this
                // point, this line throws.
                chartControl.SelectedTimeFrameInfo.SetInterval(HistoryIntervals.GetDefaultInterval(chartControl.CurrentTimeFrame.Period));
                ((ICommandExecutor<ChartCommandType>)chartControl.CommandProcessor).ExecuteCommand(new ChartCommand(ChartCommandType.RequestResetCalendarRange), date.Value);
            }
        }
        /// <summary>
        /// Uses the same time-shown rule as lastDateSelector_SelectedIndexChanged, reading the date
        /// back from SelectedTimeFrameInfo. Nothing happens before the combo box exists.
        /// </summary>
        public void RefreshDateLabel()
        {
            if (_timeframeComboBox != null)
            {
                var datepicker = chartControl.CurrentTimeFrame != null && ((chartControl.CurrentTimeFrame.Period <= 0) || (chartControl.CurrentTimeFrame.Period % 10093 == 0));
                _timeframeComboBox.Text = chartControl.SelectedTimeFrameInfo.GetDate().ToShortDateString() + (datepicker ? (" " + chartControl.SelectedTimeFrameInfo.GetDate().ToString("HH:mm")) : "");

            }
        }
        /// <summary>
        /// Sends the selected Parties.TimeFrame to the chart as a RequestResetTimeFrame command.
        /// </summary>
        private void ExecuteTimeframeSelected(Control sender, TimeFrame tfInfo)
        {
            ((ICommandExecutor<ChartCommandType>)chartControl.CommandProcessor).ExecuteCommand(new ChartCommand(ChartCommandType.RequestResetTimeFrame), tfInfo);
        }
        private void OnChartActionClicked(object sender, EventArgs e)
        {
            // Sends a screen command through the action processor to show or hide orders on the
            // chart.
            chartControl.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.ScreenCommand, global::Charting.ScreenType.ShowHideOrders, true), false);
        }
        private void OnShowScreenClicked(object sender, EventArgs e)
        {
            ShowScreen(global::Charting.ScreenType.FundamentalsScreen, null);
        }
        private void OnCheckedButtonClicked(object sender, EventArgs e)
        {
            // UncheckButton is handed to the menu as its callback, so templateListButton is
            // unchecked when the menu calls it.
            ChartTemplateMenu.ShowMenu(this, sender as Control, UncheckButton);
        }
        private void UncheckButton()
        {
            // The callback can arrive on another thread. It is re-run on the panel's UI thread
            // through Invoke and then returns, so Checked is only set on the thread that owns the
            // button.
            if (templateListButton.InvokeRequired)
            {
                Invoke(new Action(UncheckButton));
                return;
            }
            templateListButton.Checked = false;
        }
        private void OnDrawingTypeChanged(object sender, EventArgs e)
        {
            var drawingType = drawingStyleCombobox.SelectedItem as Utils.ComboItem;
            // Filling the combo from the model selects the chart's own style again: only another
            // style is a request (the model's change would fill the combo anew).
            if (drawingType != null && !Equals(drawingType.value, chartControl.GetDrawingType()))
            {
                ((ICommandExecutor<ChartCommandType>)chartControl.CommandProcessor).ExecuteCommand(new ChartCommand(ChartCommandType.RequestDrawingType), (AdvancedChartDrawingType)drawingType.value);
            }
        }
        private void OnOptionOneToggled(object sender, EventArgs e)
        {
            // Flips IsRefreshEnabled on each toggle. Any further effect depends on that property's
            // setter.
            IsRefreshEnabled = !IsRefreshEnabled;
        }
        private void OnCustomItemClicked(object sender, EventArgs e)
        {
            // When chart functions are disabled, the click is dropped and no menu opens.
            if (!HasChartFunctionEnabled())
            {
                return;
            }
            // toolboxPanel is created only in InitializeCustomToolstripItem, and only when
            // chartControl existed at that time.
            toolboxPanel.ShowDropDown(sender as Control);
        }
        private void OnOptionTwoToggled(object sender, EventArgs e)
        {
            ShowOrderEntry = !ShowOrderEntry;
        }
        private void OnSecondaryChartActionClicked(object sender, EventArgs e)
        {
            // Sends a symbol screen command that opens the relative volume symbols screen.
            chartControl.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.SymbolScreenCommand, global::Charting.ScreenType.RelativeVolumeSymbols, true), false);
        }
        protected virtual void symbolLookup_SelectedItemsChange(object sender)
        {
            // Instrument is set before the source mode and the panel name are updated, so both
            // read the newly selected instrument.
            if (symbolLookup == null)
                return;
            Instrument = symbolLookup.SelectedInstrument;
            UpdateSeparatedSourceMode();
            UpdatePanelName();
        }
        private void OnAccountListChanged(List<Account> accounts)
        {
            // The list passed in is not read. The account is taken from the lookup's current
            // selection, and a selection that is not an Account gives null.
            Account = accountLookup.SelectedItem as Account;
        }
        public override void populate()
        {
            // m_populatingComboBoxs is true only while RefreshContent runs from here, so other
            // handlers can tell a refill from a user change.
            m_populatingComboBoxs = true;
            RefreshContent();
            m_populatingComboBoxs = false;
        }
        public void RefreshContent()
        {
            try
            {
                if (chartControl != null)
                {
                    // DoUpdate is true for the whole refresh, and the finally block sets it back
                    // to false even if a step throws. The same flag is cleared after a manual date
                    // choice.
                    chartControl.CommandProcessor.DoUpdate = true;
                }
                if (accountLookup != null)
                {
                    RefreshAccounts();
                }
                if (symbolLookup != null)
                {
                    PopulateSymbols();
                    if (chartControl != null && chartControl.Overlays != null)
                    {
                        foreach (var indicatorProvider in chartControl.Overlays)
                        {
                            // Each overlay that has an instrument cache is re-linked to the
                            // instance found by its description in the current session's cache.
                            // Overlays with no cache are left as they are.
                            if (indicatorProvider.instrumentCache != null)
                                indicatorProvider.instrumentCache = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(indicatorProvider.instrumentCache?.InstrumentDescription);
                        }
                    }
                }
                if (_orderEntry != null)
                {
                    _orderEntry.Populate();
                    // The side order entry is filled first (its accounts), then set to the symbol
                    // that is already selected.
                    if (symbolLookup != null)
                        _orderEntry.SetSymbol(symbolLookup.SelectedInstrument);
                }
                // The base class is populated after the panel's own lookups and order entry are
                // filled.
                base.populate();
                if (timeFrameToolStripMenu != null)
                {
                    // The timeframe menu is synced to the chart's current timeframe, so it shows
                    // what the chart is using.
                    timeFrameToolStripMenu.SelectedTimeFrame = chartControl.CurrentTimeFrame;
                }
                UpdatePanelName();
                UpdateToolbarVisibility();
            }
            finally
            {
                if (chartControl != null)
                {
                    chartControl.CommandProcessor.DoUpdate = false;
                }
            }
            // This runs after the finally block, with DoUpdate already false, and requests the
            // chart data for the workspace's current period. It is skipped if an exception leaves
            // the try block or if chartControl is null.
            chartControl?.RequestReSetData(false, TalnoNor.Workspaces.WorkspaceManager.CurrentPeriod, false);
            // The account lookup's state is updated last, after the accounts have been refilled
            // and the data requested.
            UpdateAccountLookupState();
        }
    }
}
