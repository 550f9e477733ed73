/*
 * Implements the chart panel's lifecycle overrides: teardown, per-tick refresh, theme and language
 * updates, settings changes, window title and the account and symbol it offers for panel linking.
 * Panel-wide notifications fan out to each child component (chart view, chart control, time-frame
 * and range selectors, toolbars, buttons), and each child is null-checked because any of them may
 * be missing or already torn down. destroy() detaches event handlers before disposing each child
 * and nulls its field, so later calls find nothing to forward to. RecalculateTotal latches
 * studiesLoaded so studies load once per non-None account level on the first price value.
 */
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AppSettings;
using Calendar;
using Dispatch;
using Localization;
using ModelBinding;
using Ui2;
using WidgetKit;

namespace Panels
{
    [ControlName("AdvancedChartPanel")]
    public partial class AdvancedChartPanel2 : ApplicationPanel, Localization.IChartPanelHost, IChartPanelHost, IPanelDataSource<ChartModel>
    {
        #region destroy

        /// <summary>
        /// Releases every child and detaches the panel's handlers. Handlers are removed before
        /// Dispose/Release so a disposed child cannot call back into this panel, and each field is
        /// nulled so the other overrides skip it afterwards.
        /// </summary>
        public override void destroy()
        {
            // Failures in this block are logged, not rethrown, so the selectors and charts
            // released after the catch are still torn down even if an earlier step throws.
            try
            {
                // The instrument is cleared first, before any child is disposed.
                Instrument = null;

                if (headerToolbar != null)
                {
                    headerToolbar.Dispose();
                    headerToolbar = null;
                }

                if (TitleLabel != null)
                {
                    // Unhooked before Dispose so a selection change during disposal cannot reach
                    // symbolLookup_SelectedItemsChange.
                    TitleLabel.SelectedItemsChange -= symbolLookup_SelectedItemsChange;
                    TitleLabel.Dispose();
                    TitleLabel = null;
                }

                if (drawToolBar != null)
                {
                    drawToolBar.BeginDrag -= drawToolBar_BeginDrag;
                    drawToolBar.EndDrag -= drawToolBar_EndDrag;
                    drawToolBar.Dispose();
                    drawToolBar = null;
                }

                if (chartControl != null)
                {
                    // Clearing the callbacks drops the control's references back into this panel
                    // before it is disposed.
                    chartControl.RefreshHandler = null;
                    chartControl.SetAccountHandler = null;
                    chartControl.Dispose();
                    chartControl = null;
                }

                if (accountLookup != null)
                {
                    accountLookup.Dispose();
                    accountLookup = null;
                }
                // Deregisters from the session-wide chart loader, which outlives this panel;
                // pendingChartData is dropped so nothing is left to apply.
                AppContext2.AppContext.CurrentUser().Session.GetChartLoader().RemoveLoadedHandler(ApplyLoadedChart);
                pendingChartData = null;

                if (allPriceChart != null)
                {
                    // The handler being removed is a method of timeFrameSelector, so this chart is
                    // released before the selector further down.
                    allPriceChart.RemoveRangeChangedHandler(timeFrameSelector.onPeriodRangeAllPriceChanged);
                    allPriceChart.Dispose();
                    allPriceChart = null;
                }
                if (chartView != null)
                {
                    chartView.RemoveLoadedHandler(HandleChartLoaded);
                    chartView.RemoveMessageHandler(HandleChartMessage);
                    chartView.RemoveMessageHandler(ApplyCashItem);
                    chartView.RemovePendingCallback(InvokePendingCallback);
                    chartView.RemoveEditorLeaveHandler(OnEditorLeave);
                    // The model item's change event is only unhooked when an item is attached; the
                    // cast assumes it is an IModelItem<ChartModel>.
                    if (chartView.RepresentedItem != null) ((IModelItem<ChartModel>)chartView.RepresentedItem).ModelItemChanged -= MVCModelItemChanged;
                    // Release, not Dispose, is the chart view's teardown call.
                    chartView.Release();
                    chartView = null;
                }

                if (oeForm != null)
                {
                    // The order-entry form gets its own destroy() before Dispose, as the selectors
                    // below do.
                    oeForm.destroy();
                    oeForm.Dispose();
                    oeForm = null;
                }

                if (chartToolbar != null)
                {
                    // Only the event is detached here; the toolbar itself is not disposed in this
                    // method.
                    chartToolbar.VisibilityChanged -= OnVisibilityChanged;
                }

                // The base teardown runs before the time-frame selector is released, so the
                // selector still exists while base.destroy() runs.
                base.destroy();

                if (timeFrameSelector != null)
                {
                    timeFrameSelector.PeriodRangeChanged -= onChartTimeFrameSelectorValueChanged;
                    timeFrameSelector.CloseDateChanged -= onTimeFrameSelectorCloseDateChanged;
                    timeFrameSelector.SettingsChanged -= OnPanelSettingsChanged;
                    // Both selectors push panel state through PushPanelState and share
                    // OnPanelSettingsChanged, so each must be unhooked separately.
                    timeFrameSelector.StateChanged -= PushPanelState;
                    timeFrameSelector.destroy();
                    timeFrameSelector.Dispose();
                    timeFrameSelector = null;
                }
            }
            catch (Exception ex)
            {
                // The full exception is logged and the method carries on with the steps outside
                // the try.
                Utils.LogDetailedMessage(ex);
            }

            if (rangeSelector != null)
            {
                rangeSelector.SettingsChanged -= OnPanelSettingsChanged;
                rangeSelector.StateChanged -= PushPanelState;
                rangeSelector.destroy();
                rangeSelector.Dispose();
                rangeSelector = null;
            }

            if (dateRangeChart != null)
            {
                dateRangeChart.RemoveDateRangeHandler(RefreshChartRange);
                (dateRangeChart).Dispose();
                dateRangeChart = null;
            }

            if (timeSalesChart != null)
            {
                timeSalesChart.RemoveRangeChangedHandler(RefreshChartRangeFromBinary);
                (timeSalesChart).Dispose();
                timeSalesChart = null;
            }

            // The shared chart cache is flushed only after every chart component has been
            // released.
            ChartCache.Instance.Flush();
        }

        #endregion destroy

        #region panelheader

        public override string PanelHeader
        {
            get
            {
                // Translated on every read, so the header follows a language change without
                // caching.
                return Localizer.TranslateMessage("panel.advancedChart");
            }
        }

        #endregion panelheader

        // Overriden for correct localization
        public override string ToString()
        {
            // Returns a fixed key rather than the translated header.
            return "NAME_TERCERACHART_PANEL";
        }

        #region RecalculateTotal
        /// <summary>
        /// Runs on each recalculation tick: forwards to the children, then decides whether
        /// indicator studies may be loaded.
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();

            if (chartView != null)
            {
                // The display title is refreshed before the selectors and chart control
                // recalculate.
                chartView.UpdateUserDisplayTitle();
            }
            if (timeFrameSelector != null)
            {
                timeFrameSelector.RecalculateTotal();
            }

            if (rangeSelector != null)
            {
                rangeSelector.RecalculateTotal();
            }

            if (chartControl != null)
            {
                // The chart control is ticked before it recalculates its totals.
                chartControl.Tick();
                chartControl.RecalculateTotal();
            }

            // Studies load once when the first price value reports a real account level. Example:
            // while GetLevel() returns None nothing happens; once it returns another level,
            // LoadStudies runs and studiesLoaded becomes true, so later ticks skip this block.
            if (studiesLoaded == false && dataProvider != null && dataProvider.GetPriceData().GetValues().Count > 0)
            {
                if (dataProvider.GetPriceData().GetValues()[0].GetLevel() != AccountLevel.None)
                {
                    studiesLoaded = true;
                    if (chartView != null)
                    { chartView.LoadStudies(); }
                    if (timeFrameSelector != null)
                    {
                        // The leveling button depends on the account level, so its enabled state
                        // is refreshed together with the study load.
                        timeFrameSelector.UpdateEnableLevelingButton();
                    }
                }
            }

            // If the level falls back to None, the latch resets, so studies are loaded again when
            // a real level returns.
            if (studiesLoaded == true && dataProvider != null && dataProvider.GetPriceData().GetValues().Count > 0)
            {
                if (dataProvider.GetPriceData().GetValues()[0].GetLevel() == AccountLevel.None)
                {
                    studiesLoaded = false;
                }
            }
        }
        #endregion RecalculateTotal

        #region ThemeChanged

        /// <summary>
        /// Reapplies the current theme to all children and reloads every button image from the
        /// current theme provider, so a later theme switch replaces the images on every button
        /// handled here.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (TitleLabel != null)
            {
                TitleLabel.AjustUI();
            }
            if (timeFrameSelector != null)
            {
                timeFrameSelector.ThemeChanged();
            }
            if (rangeSelector != null)
            {
                rangeSelector.ThemeChanged();
            }

            // The theme provider is read once here and used for every image and colour below.
            var tm = ThemeManager.Current2();
            var themeProvider = tm.ThemeProvider;

            if (overlayButton != null)
            {
                // Each button takes a normal and a checked image; SetToolStripItemImages sets its
                // regular and hover images.
                overlayButton.ThemeImage = themeProvider.GetBitmap("h_chart.16x16_icon_overlay.png", false);
                overlayButton.ThemeImageCheked = themeProvider.GetBitmap("h_chart.16x16_icon_overlay_checked.png", false);
                overlayButton.SetToolStripItemImages(themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.add_overlay_regular.png", false),
                                            themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.add_overlay_hover.png", false));
            }
            if (chartView != null)
            {
                ((ICustomChartControlWindows)chartView).ThemeChanged();
            }
            if (chartControl != null)
            {
                chartControl.ThemeChanged();
            }
            if (drawToolBar != null)
            {
                drawToolBar.ThemeChanged();
            }
            if (accountLookup != null)
            {
                accountLookup.ThemeChanged();
            }
            if (addIndicatorButton != null)
            {
                addIndicatorButton.ThemeImage = themeProvider.GetBitmap("h_chart.16x16_icon_indicators.png", false);
                addIndicatorButton.ThemeImageCheked = themeProvider.GetBitmap("h_chart.16x16_icon_indicators_checked.png", false);
                addIndicatorButton.SetToolStripItemImages(themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.add_indicator_regular.png", false),
                                            themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.add_indicator_hover.png", false));
            }

            if (objectManagerButton != null)
            {
                objectManagerButton.ThemeImage = themeProvider.GetBitmap("h_chart.16x16_icon_objectManager.png", false);
                objectManagerButton.ThemeImageCheked = themeProvider.GetBitmap("h_chart.16x16_icon_objectManager_checked.png", false);
                objectManagerButton.SetToolStripItemImages(themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.object_manager_regular.png", false),
                                            themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.object_manager_hover.png", false));
            }

            if (drawingButton != null)
            {
                drawingButton.ThemeImage = themeProvider.GetBitmap("h_chart.16x16_icon_drawings.png", false);
                drawingButton.ThemeImageCheked = themeProvider.GetBitmap("h_chart.16x16_icon_drawings_checked.png", false);
                drawingButton.SetToolStripItemImages(themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.show_hide_drawing_toolbar_regular.png", false),
                                            themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.show_hide_drawing_toolbar_hover.png", false));
            }

            if (analyseToolsButton != null)
            {
                // The analyse-tools and template buttons get only their normal and checked images
                // here, with no SetToolStripItemImages call.
                analyseToolsButton.ThemeImage = themeProvider.GetBitmap("h_chart.16x16_icon_analytics.png", false);
                analyseToolsButton.ThemeImageCheked = themeProvider.GetBitmap("h_chart.16x16_icon_analytics_checked.png", false);
            }

            if (templateButton != null)
            {
                templateButton.ThemeImage = themeProvider.GetBitmap("h_chart.templateList.png", false);
                templateButton.ThemeImageCheked = themeProvider.GetBitmap("h_chart.templateList_checked.png", false);
            }
            if (mouseTradeButton != null)
            {
                mouseTradeButton.ThemeImage = themeProvider.GetBitmap("p_visual_trading.mouse_trading_button_regular.png", false);
                mouseTradeButton.ThemeImageCheked = themeProvider.GetBitmap("p_visual_trading.mouse_trading_button_checked.png", false);
                mouseTradeButton.SetToolStripItemImages(themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_regular.png", false),
                                            themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_hover.png", false));
            }
            if (oeButton != null)
            {
                oeButton.ThemeImage = themeProvider.GetBitmap("p_visual_trading.chart_trading_button_regular.png", false);
                oeButton.ThemeImageCheked = themeProvider.GetBitmap("p_visual_trading.chart_trading_button_checked.png", false);
                oeButton.SetToolStripItemImages(themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_regular.png", false),
                                            themeProvider.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_hover.png", false));
            }
            if (timeSalesBarsView != null)
            {
                // The selection and hover pens use separate colours for normal and small bar
                // sizes, while the selection and selection-border pens share one colour.
                timeSalesBarsView.Pens.SelectorSelectionPen.Color = themeProvider.Chart_TimeSalesBarSelectorSelectionColor;
                timeSalesBarsView.Pens.SelectorHoverPen.Color = themeProvider.Chart_TimeSalesBarSelectorHoverColor;
                timeSalesBarsView.Pens.SmallSelectorSelectionPen.Color = themeProvider.Chart_TimeSalesBarSmallSizeSelectorSelectionColor;
                timeSalesBarsView.Pens.SmallSelectorHoverPen.Color = themeProvider.Chart_TimeSalesBarSmallSizeSelectorHoverColor;
                timeSalesBarsView.Pens.SelectionPen.Color = themeProvider.Chart_TimeSalesBarSelectionPenColor;
                timeSalesBarsView.Pens.SelectionBorderPen.Color = themeProvider.Chart_TimeSalesBarSelectionPenColor;
                // The time-and-sales and all-price views each colour their own date range from
                // separate theme entries.
                timeSalesBarsView.DateRange.SetColor(themeProvider.Chart_TimeSalesDateRangeColor);
            }

            if (allPriceView != null)
            {
                allPriceView.DateRange.SetColor(themeProvider.Chart_AllPriceDateRangeColor);
            }
            if (chartToolbar != null)
            {
                chartToolbar.ThemeChanged();
            }

            if (chartSettings != null)
            {
                chartSettings.ThemeChanged();
            }
            // The header toolbar is themed last.
            if (headerToolbar != null)
                headerToolbar.ThemeChanged();
        }
        #endregion ThemeChanged

        #region Localize
        /// <summary>
        /// Re-translates every visible text after a language change: children localize themselves,
        /// and titles, tooltips and item texts are set from translation keys.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (chartControl != null)
            {
                chartControl.Localize();
            }
            if (timeFrameSelector != null)
            {
                timeFrameSelector.Localize();
            }
            if (allPriceChart != null)
            {
                // Chart titles are assigned directly because these charts are given translated
                // titles here.
                allPriceChart.Title = Localizer.TranslateMessage("panel.AllPrice.Name");
            }
            if (rangeSelector != null)
            {
                rangeSelector.Localize();
            }
            if (timeSalesChart != null)
            {
                timeSalesChart.Title = Localizer.TranslateMessage("chart.timeAndSalesBarAnalysis.Name");
            }
            if (overlayButton != null)
            {
                overlayButton.Tooltip = Localizer.TranslateMessage("chart.ChartSymbolSelector.OverlayTooltip");
            }
            if (drawToolBar != null)
            {
                drawToolBar.Localize();
            }
            if (chartToolbar != null)
            {
                chartToolbar.Localize();
            }

            if (rangeDateButton != null)
            {
                // Each drop-down item keeps its translation key in Tag; this assumes at least two
                // items and uses indexes 0 and 1 only.
                rangeDateButton.DropDownItems[0].Text = Localizer.TranslateMessage(rangeDateButton.DropDownItems[0].Tag as string);
                rangeDateButton.DropDownItems[1].Text = Localizer.TranslateMessage(rangeDateButton.DropDownItems[1].Tag as string);
                rangeDateButton.Tooltip = Localizer.TranslateMessage("chart.timeframeselector.rangeDateButton.ToolTip");
            }

            if (drawingButton != null)
            {
                drawingButton.Tooltip = Localizer.TranslateMessage("chart.ChartSymbolSelector.drawingButton.ToolTip");
                drawingButton.ToolStripItemText = Localizer.TranslateMessage("chart.autoHideToolStripItem.drawingTool");
            }

            if (analyseToolsButton != null)
            {
                analyseToolsButton.Tooltip = Localizer.TranslateMessage("chart.ChartSymbolSelector.AnalyseToolsButton.ToolTip");
                analyseToolsButton.ToolStripItemText = Localizer.TranslateMessage("chart.autoHideToolStripItem.analyseTools");
            }

            if (mouseTradeButton != null)
            {
                mouseTradeButton.Tooltip = Localizer.TranslateMessage("chart.ChartSymbolSelector.mouseTradeButton.ToolTip");
            }

            if (oeButton != null)
            {
                oeButton.Tooltip = Localizer.TranslateMessage("chart.ChartSymbolSelector.oeButton.ToolTip");
            }

            if (addIndicatorButton != null)
            {
                addIndicatorButton.Tooltip = Localizer.TranslateMessage("chart.ChartSymbolSelector.addIndicator.ButtonToolTip");
            }

            if (objectManagerButton != null)
            {
                objectManagerButton.Tooltip = Localizer.TranslateMessage("chart.ChartSymbolSelector.objectManager.ButtonToolTip");
            }

            if (templateButton != null)
            {
                templateButton.Tooltip = Localizer.TranslateMessage("chart.TemplateList.TemplateButton.Tooltip");
            }

            if (TitleLabel != null)
            {
                TitleLabel.Localize();
            }

            if (accountLookup != null)
            {
                // Tooltips for the account lookup and the two combos are registered through the
                // shared tooltip service.
                ToolTipHelper.ToolTipService().Add(accountLookup, Localizer.TranslateMessage("chart.ChartPanel.accountLookup.ToolTip"), false, false);
            }

            if (headerToolbar != null)
            {
                headerToolbar.LocalizeItems();
            }
            if (drawingStyleCombo != null)
            {
                foreach (Utils.ComboItem comboItem in drawingStyleCombo.Items)
                {
                    // The key comes from the item value, lowercased. Example: a value whose
                    // ToString() is "Line" gives the key "chart.tool.line".
                    comboItem.Text = Localizer.TranslateMessage("chart.tool." + (comboItem.value).ToString().ToLower());
                }
                ToolTipHelper.ToolTipService().Add(drawingStyleCombo, Localizer.TranslateMessage("chart.StyleButton.ToolTip"), false, false);
                drawingStyleCombo.ToolStripItemText = Localizer.TranslateMessage("chart.autoHideToolStripItem.drawingStyle");
            }
            if (dataPeriodCombo != null)
            {
                foreach (Utils.ComboItem comboItem in dataPeriodCombo.Items)
                {
                    // Here the item value itself, unchanged, is the translation key.
                    comboItem.Text = Localizer.TranslateMessage((comboItem.value).ToString());
                }
                ToolTipHelper.ToolTipService().Add(dataPeriodCombo, Localizer.TranslateMessage("chart.timeframeselector.rangeButton.ToolTip"), false, false);
                dataPeriodCombo.ToolStripItemText = Localizer.TranslateMessage("chart.autoHideToolStripItem.dataPeriod");
            }

            if (chartView != null)
            {
                ((ICustomChartControlWindows)chartView).Localize();
            }
            if (chartSettings != null)
            {
                chartSettings.Localize();
            }
        }

        #endregion Localize

        #region UpdateTotal
        /// <summary>
        /// Per-tick update: ticks the chart control, forwards to the selectors, then enables mouse
        /// trading only when every condition allows it.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();
            if (chartControl != null)
            {
                chartControl.Tick();
            }
            if (timeFrameSelector != null)
            {
                timeFrameSelector.UpdateTotal();
            }

            if (rangeSelector != null)
            {
                rangeSelector.UpdateTotal();
            }

            // Trading starts allowed unless the app is read-only or the instrument is an index;
            // with no instrument it stays allowed, pending the checks below.
            bool mayTrade = !Utils.IsReadOnlyMode()
                            && (Instrument == null || Instrument.InstrType != LorbeVik.Cache.Instruments.InstrumentTypeEnum.INDICES);
            // RepresentedItem is checked for null here, as in destroy().
            if (chartView != null && chartView.RepresentedItem != null && chartView.RepresentedItem.GetDataCache() != null)
            {
                // With a data cache attached, the user must hold the trading permission for that
                // cache and the session rules must allow trading; both are ANDed into mayTrade.
                mayTrade &= (((DataCacheBusinessObject)chartView.RepresentedItem.GetDataCache()).FDataCache.GetUserInfo().IsAllowed("FUNCTION_TRADING", chartView.RepresentedItem.GetDataCache())
                             && AppContext2.AppContext.CurrentUser().Session.TradingRules.IsTradingAllowed()
                             );
            }

            // The button and binding are only touched when the computed state differs from the
            // current one, so unchanged ticks do no work.
            if (mouseTradeButton != null && mouseTradeButton.Enabled != mayTrade)
            {
                // mayTrade already includes the read-only check, so this sets Enabled to mayTrade.
                mouseTradeButton.Enabled = !Utils.IsReadOnlyMode() & mayTrade;
                // Called only after the enabled state changes.
                RefreshBindingCheck();
            }
        }

        #endregion UpdateTotal

        #region UpdateItems
        /// <summary>
        /// Forwards the item update to both selectors after the base update.
        /// </summary>
        public override void UpdateItems()
        {
            base.UpdateItems();

            if (timeFrameSelector != null)
            {
                timeFrameSelector.UpdateItems();
            }

            if (rangeSelector != null)
            {
                rangeSelector.UpdateItems();
            }
        }

        #endregion UpdateItems

        #region UpdateItemsAsync
        /// <summary>
        /// Async variant: forwards to the selectors in the same order as UpdateItems.
        /// </summary>
        public override void UpdateItemsAsync()
        {
            base.UpdateItemsAsync();

            if (timeFrameSelector != null)
            {
                timeFrameSelector.UpdateItemsAsync();
            }

            if (rangeSelector != null)
            {
                rangeSelector.UpdateItemsAsync();
            }
        }

        #endregion UpdateItemsAsync

        #region UpdateSettings
        /// <summary>
        /// Applies changed settings. The base runs first, then the chart control and chart view.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);

            try
            {
                if (chartControl != null)
                {
                    // The risk mode is set before lots are updated.
                    chartControl.SetRiskMode();
                    chartControl.UpdateLots(showLots);
                }

                if (chartView != null)
                {
                    chartView.UpdateFont();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the failure does not propagate.
                Utils.LogDetailedMessage(ex.Message);
            }
        }

        #endregion UpdateSettings

        #region UpdatePanelName
        /// <summary>
        /// Builds the window title as "header instrument link", replacing the header with
        /// PanelNameOverride when that is non-empty.
        /// </summary>
        public override void UpdatePanelName()
        {
            // Off the UI thread, the call is marshalled onto the main container's thread and the
            // same method runs again there.
            if (ComboHelper.MainContainer.InvokeRequired)
            {
                ComboHelper.MainContainer.Invoke(new System.Action(UpdatePanelName));
            }
            else
            {
                try
                {
                    string panelHeader = PanelHeader;
                    if (!string.IsNullOrEmpty(PanelNameOverride))
                        panelHeader = PanelNameOverride;
                    // With no instrument this part is empty, so the title keeps the separating
                    // space.
                    string instrumentDisplayName = Instrument != null ? Instrument.DisplayName : string.Empty;
                    string groupLinkOption = string.Empty;
                    if (chartView != null && chartView.GetLinkSeries() != null)
                    {
                        // The leading space is added only when a link series exists. Example:
                        // header "Advanced Chart", instrument "EURUSD", link series "2" gives
                        // "Advanced Chart EURUSD 2".
                        groupLinkOption = " " + chartView.GetLinkSeries();
                    }
                    string newName = string.Concat(panelHeader, " ", instrumentDisplayName, groupLinkOption);

                    // Any exception while building the name is swallowed, leaving VisName
                    // unchanged.
                    VisName = newName;
                }
                catch (Exception) { }
            }
        }
        #endregion UpdatePanelName

        #region GetLinkingAccount

        public override string GetLinkingAccount()
        {
            // Returns null when no account is set.
            return Account?.ToString();
        }

        #endregion

        #region GetLinkingSymbol

        public override Instrument2 GetLinkingSymbol()
        {
            // Offers the current instrument, which may be null, as the symbol for panel linking.
            return Instrument;
        }

        #endregion
    }
}
