/*
 * Hosts an advanced chart inside an application panel, together with a chart toolbar, an info
 * panel, an order-entry area and an account selector. Its properties pass XML settings, the
 * instrument and the account to the chart's command target and the chart control, then publish the
 * choice to symbol and account linking. Visibility, lock and toolbar flags ignore unchanged values
 * and otherwise end in RefreshToolBarState. A static constructor loads the theme icons and colours
 * and reloads them on each theme change. The instance constructor relies on jbInit creating
 * advancedChart, and it subscribes ApplyLoadedChart so charts are rebuilt when their project file
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Runtime.Shared;

namespace Panels
{
    [ControlName("AdvancedChartPanel")]
    public partial class AdvancedChartPanel2 : ApplicationPanel, Localization.IChartPanelHost, IChartPanelHost, ModelBinding.IPanelDataSource<WidgetKit.ChartCommandKind> {
        /// <summary>
        /// Keeps the XML in the field and passes it to chartView only when that view already
        /// exists, so a value set earlier is held until the view is assigned.
        /// </summary>
        public XmlElement ChartXmlSettings {
            get {
                return chartXmlSettings;
            }
            set {
                chartXmlSettings = value;

                if (chartView != null) {
                    chartView.XmlSettings = chartXmlSettings;
                }
            }
        }

        /// <summary>
        /// Works like ChartXmlSettings but forwards the value to infoPanel, and only when infoPanel
        /// is not null.
        /// </summary>
        public XmlElement PanelXmlSettings {
            get {
                return panelXmlSettings;
            }
            set {
                panelXmlSettings = value;

                if (infoPanel != null) {
                    infoPanel.XmlSettings = panelXmlSettings;
                }
            }
        }

        /// <summary>
        /// Height in pixels for the order-entry layout: 220 in full mode and 126 when
        /// OrderEntryCompact is set.
        /// </summary>
        private int PreferredHeight {
            get {
                if (!OrderEntryCompact) {
                    return 220;
                } else {
                    return 126;
                }
            }
        }

        /// <summary>
        /// Setting the current value returns at once. Showing restores the chart header and the
        /// toolbar, re-applies the order-entry state and refreshes the toolbar. Hiding hides the
        /// chart control, toolbar and order entry, and collapses the bottom container to zero
        /// height.
        /// </summary>
        private bool IsChartShown {
            get {
                return isChartShown;
            }
            set {
                if (isChartShown == value) {
                    return;
                }

                isChartShown = value;

                if (advancedChart != null) {
                    advancedChart.MainPane.Header.Visible = isChartShown;
                }

                if (isChartShown) {
                    if (chartToolBar != null) {
                        ((Control) chartToolBar).Visible = true;
                    }

                    // The self-assignment is deliberate: it runs the OrderEntryVisible setter
                    // again with its current value, so the order-entry panel hidden by the other
                    // branch gets its state re-applied.
                    OrderEntryVisible = OrderEntryVisible;

                    RefreshToolBarState();
                } else {
                    if (chartControl != null) {
                        chartControl.Visible = false;
                    }

                    if (chartToolBar != null) {
                        ((Control) chartToolBar).Visible = false;
                    }

                    if (orderEntryPanel != null) {
                        orderEntryPanel.Visible = false;
                    }

                    // bottomPanel and bottomContainer are used without null checks, so both must
                    // exist whenever the chart is hidden.
                    bottomPanel.Visible = false;
                    ((Control) bottomContainer).Height = 0;
                }
            }
        }

        /// <summary>
        /// A change of lock state only refreshes the toolbar; setting the same value again does
        /// nothing.
        /// </summary>
        protected bool IsLayoutLocked {
            get {
                return isLayoutLocked;
            }
            set {
                if (isLayoutLocked == value) {
                    return;
                }

                isLayoutLocked = value;

                RefreshToolBarState();
            }
        }

        /// <summary>
        /// The value is compared before base is updated, so setting the same value again skips the
        /// toolbar refresh.
        /// </summary>
        public override bool ShowToolBar {
            get {
                return base.ShowToolBar;
            }
            set {
                if (ShowToolBar == value) {
                    return;
                }

                base.ShowToolBar = value;

                RefreshToolBarState();
            }
        }

        /// <summary>
        /// Getter yields null until advancedChart exists. The setter does nothing for a null
        /// instrument or a missing chart. Otherwise it sends a SetInstrument command with the
        /// instrument as its argument, mirrors it to chartControl, publishes it to symbol linking
        /// and refreshes the symbol info view.
        /// </summary>
        public virtual Calendar.Instrument2 Instrument {
            get {
                if (advancedChart == null) {
                    return null;
                } else {
                    return advancedChart.GetInstrument();
                }
            }

            set {
                if (advancedChart != null && value != null) {
                    ((ModelBinding.ICommandTarget<WidgetKit.ChartCommandKind>) advancedChart.CommandTarget).ExecuteCommand(new WidgetKit.ChartCommand(WidgetKit.ChartCommandKind.SetInstrument), value);

                    if (chartControl != null) {
                        chartControl.SetSymbol(value);
                    }

                    // The guard above makes value non-null here, so the description itself is
                    // always what gets published.
                    SymbolLinking_Out(value != null ? value.InstrumentDescription : null);

                    if (infoPanel != null && infoPanel.symbolInfo != null) {
                        infoPanel.symbolInfo.UpdateView();
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as Instrument: null input or a missing chart is ignored. A real account is
        /// sent as a SetAccount command, mirrored to chartControl by login, used to recompute
        /// BindedOrdersAllowed, and published to account linking.
        /// </summary>
        public virtual Account Account {
            get {
                if (advancedChart == null) {
                    return null;
                } else {
                    return advancedChart.GetAccount();
                }
            }

            set {
                if (advancedChart != null && value != null) {
                    ((ModelBinding.ICommandTarget<WidgetKit.ChartCommandKind>) advancedChart.CommandTarget).ExecuteCommand(new WidgetKit.ChartCommand(WidgetKit.ChartCommandKind.SetAccount), value);

                    if (chartControl != null) {
                        chartControl.SetAccount(value.AccountLogin);
                    }

                    if (chartSettings != null) {
                        // Binded orders are allowed only when both checks pass: the order type
                        // fetched by id must exist and report itself available for the current
                        // instrument and account, and the account's data cache must grant
                        // FUNCTION_BINDEDORDERS. A missing order type leaves the flag false.
                        Calendar.OrderType2 allowedService = AppContext2.AppContext.CurrentUser().Services.OrderTypes.GetOrderType(10076);
                        var serviceHasPermission = false;

                        if (allowedService != null) {
                            serviceHasPermission = allowedService.IsAvailable(new Calendar.AdvancedOrderParams() { Instrument = Instrument, Account = advancedChart.GetAccount() });
                        }

                        // The account must be a DataCacheBusinessObject, because the cast throws
                        // for any other Account type.
                        chartSettings.BindedOrdersAllowed = ((DataCacheBusinessObject) value).FDataCache.GetPermissions().IsAllowed("FUNCTION_BINDEDORDERS", value) && serviceHasPermission;
                    }

                    AccountLinking_Out(value.AccountLogin);
                }
            }
        }

        /// <summary>
        /// The effective value is the stored option, forced to false in restricted mode or demo
        /// mode. The getter can therefore return false right after it is set to true. The setter
        /// stores the raw option and then resyncs the bind button.
        /// </summary>
        public bool IsOrdersBinded {
            get {
                return advancedChart.Options.GetOrdersBinded() && !Utils.IsRestrictedMode() && !WidgetKit.IAdvancedChart.IsDemoMode;
            }
            set {
                advancedChart.Options.SetOrdersBinded(value);
                RefreshBindingCheck();
            }
        }

        public bool IsTradesBinded {
            get {
                return advancedChart.Options.GetTradesBinded() && !Utils.IsRestrictedMode() && !WidgetKit.IAdvancedChart.IsDemoMode;
            }
            set {
                advancedChart.Options.SetTradesBinded(value);
                RefreshBindingCheck();
            }
        }

        /// <summary>
        /// The bind button is checked when either trade or order binding is effective, and that
        /// state is copied to chartControl. The cursor is then updated and the button repainted.
        /// BindingActive needs a button that is both checked and enabled, so without a button it is
        /// always false.
        /// </summary>
        private void RefreshBindingCheck() {
            if (bindButton != null)
            {
                bindButton.Checked = IsTradesBinded || IsOrdersBinded;

                if (chartControl != null)
                {
                    chartControl.IsBinded = bindButton.Checked;
                }

                ((WidgetKit.AdvancedChart) advancedChart).UpdateCursor(null);

                ((Control) bindButton).Invalidate();
            }

            if (chartSettings != null)
            {
                chartSettings.BindingActive = bindButton != null && bindButton.Checked && bindButton.Enabled;
            }
        }

        public string PanelName {
            private set {
                panelName = value;
            }
            get {
                return panelName;
            }
        }

        /// <summary>
        /// Runs once per type before first use. Besides loading the icons, it registers
        /// LoadChartIcons as a theme-change handler, so the shared static bitmaps and colours
        /// follow later theme switches for every panel instance.
        /// </summary>
        static AdvancedChartPanel2() {
            LoadChartIcons();
            AppContext2.ThemeManager.Current2().AddThemeChangedHandler(new AppContext2.ThemeChangedHandler(LoadChartIcons));
        }

        private static void LoadChartIcons() {
            barChartIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("h_chart.chart_types.15x15_bar_normal.png", false);
            candleChartIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("h_chart.chart_types.15x15_candle_normal.png", false);
            dotsChartIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("h_chart.chart_types.15x15_dots_normal.png", false);
            darkLineChartIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("h_chart.chart_types.15x15_line_dark_normal.png", false);
            lineChartIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("h_chart.chart_types.15x15_line_normal.png", false);
            forestChartIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("h_chart.chart_types.15x15_forest_normal.png", false);
            areaChartIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("h_chart.chart_types.15x15_area_normal.png", false);
            // Builds 24 colours, palette entries Color2 through Color25 in that order. Code that
            // indexes this array relies on that order.
            smileLineColors = new Color[] { AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color2,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color3,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color4,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color5,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color6,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color7,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color8,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color9,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color10,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color11,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color12,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color13,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color14,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color15,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color16,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color17,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color18,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color19,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color20,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color21,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color22,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color23,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color24,
                    AppContext2.ThemeManager.Current2().ThemePalette.VolatilitySmily_LineColor_Color25 };
        }

        /// <summary>
        /// The default fields are set before jbInit runs. The callbacks are registered only
        /// afterwards, because they dereference advancedChart, which must exist once jbInit
        /// returns.
        /// </summary>
        public AdvancedChartPanel2(AppContext2.AppContext app, bool isSatelite, PanelUsageContext usingContext = PanelUsageContext.Workspace) : base(app, isSatelite) {
            orderEntryWidth = 250;
            minChartSize = new Size(200, 200);
            isChartShown = true;
            infoPanelVisible = true;
            accountSelectorVisible = true;
            canBeLinked = true;
            jbInit();

            advancedChart.SetLoadedCallback(new Action(HandleChartLoaded));

            advancedChart.SetMessageCallback(new Action<CoreTypes.ChartUpdate>(HandleChartMessage));

            UpdatePanelName();

            supportsSymbolLinking = true;
            supportsAccountLinking = true;
            HelpTopic = "chartPanel.helpIndex";

            // Only workspace panels get the 1000×600 size and are centred on their owner; dialogs,
            // previews and other contexts keep their size.
            if (usingContext == PanelUsageContext.Workspace) {
                ResizePanel(1000, 600);

                CenterOnOwner();
            }

            // Workspace, Dialog and Preview leave the options unchanged; any other context marks
            // the chart as embedded.
            if (usingContext == PanelUsageContext.Workspace) {
            } else if (usingContext == PanelUsageContext.Dialog) {
            } else if (usingContext == PanelUsageContext.Preview) {
            } else {
                advancedChart.Options.IsEmbedded = true;
            }

            // Every project change from then on calls ApplyLoadedChart on this panel.
            app.Services.Projects().SubscribeProjectChanged(new AppContext2.ProjectChangedHandler(ApplyLoadedChart));
        }

        private void HandleChartLoaded()
        {
        }

        private void HandleChartMessage(CoreTypes.ChartUpdate obj)
        {
        }

        /// <summary>
        /// Being async void, this method's exceptions cannot be awaited or caught by its caller. A
        /// pending symbol is resolved once and then cleared. Without one, descr stays null and the
        /// title is given a null instrument. TitleLabel is read again with ?. after the await,
        /// because the early check ran before the method yielded.
        /// </summary>
        protected virtual async void PopulateSymbols() {
            if (TitleLabel == null) {
                return;
            }

            Calendar.Instrument2 descr = null;

            if (pendingSymbol != null) {
                descr = await ((Localization.IInstrumentResolver) AppContext2.AppContext.CurrentUser().Services.Instruments()).ResolveAsync(pendingSymbol);
                pendingSymbol = null;
            }

            TitleLabel?.SetStyle(Captions.CaptionMode.Symbol);
            TitleLabel?.SetInstrument(descr, false);
        }

        /// <summary>
        /// The login is chosen in this order: a pending login, which is used once and cleared, then
        /// the current account's login. If lookup finds nothing, the default login is tried. For
        /// example, a pending login that no longer exists falls back to Utils.DefaultAccountLogin.
        /// Account is assigned only when an account is found, and the selector is always refilled
        /// with the tradable accounts, with acc (possibly null) as the selection.
        /// </summary>
        protected void PopulateAccounts() {
            if (accountSelector == null) {
                return;
            }

            var username = Account != null ? Account.AccountLogin : null;

            if (!string.IsNullOrEmpty(pendingAccountLogin)) {
                username = pendingAccountLogin;
                pendingAccountLogin = null;
            }

            Account acc = null;

            if (!string.IsNullOrEmpty(username)) {
                acc = dataProvider.Services.Accounts().FindByLogin(username);
            }

            if (acc == null &&
                !string.IsNullOrEmpty(Utils.DefaultAccountLogin)) {
                acc = dataProvider.Services.Accounts().FindByLogin(Utils.DefaultAccountLogin);
            }

            if (acc != null) {
                Account = acc;
            }

            List<Account> accountsInTradeAccess = Orders2.AccountQueries.GetTradableAccounts(dataProvider.Services, null, false);

            accountSelector.AddItemsWithClear(new List<object>(accountsInTradeAccess), true, acc);
        }

        /// <summary>
        /// Runs each time a project changes. Each chart panel item whose project file matches
        /// fileName gets a fresh chart built from the old one, with the same instrument
        /// description, period and history type. Bound indicators are re-pointed to the new chart
        /// before the old one is disposed.
        /// </summary>
        private void ApplyLoadedChart(Localization.ProjectChangeMode mode, string fileName, string moduleName)
        {
            try
            {
                foreach (WidgetKit.ChartIndicator p in advancedChart.GetChartItems()) {
                    var chartPanel = p as WidgetKit.ChartPanelItem;

                    if (chartPanel != null)
                    {
                        var chart = chartPanel.Chart;

                        if (chart != null)
                        {
                            var chartGalleryItem = AppContext2.AppContext.CurrentUser().Services.Projects().FindProject(((Scripting.ScriptedChart) chart).GetProjectName(), ProjectType.Chart);

                            // The file names are compared case-insensitively, so a project stored
                            // as Chart.XML still matches chart.xml.
                            if (chartGalleryItem != null &&
                                string.Compare(chartGalleryItem.GetFileName(), fileName, true) == 0)
                            {
                                var newChart = (Orders2.InputVariableHelper)
                                               AppContext2.AppContext.CurrentUser().Services.ChartFactory().CreateChart((Orders2.ChartBase) chart,
                                                        Instrument?.InstrumentDescription, chart.Period,
                                                        chart.HistoryType,
                                                        false,
                                                        false,
                                                        false);

                                if (newChart != null)
                                {
                                    // The old chart is detached with DetachMode.All before
                                    // anything is re-pointed, and it is disposed only after
                                    // chartPanel and all indicators refer to newChart.
                                    chartPanel.Chart.Detach(Orders2.DetachMode.All);

                                    var oldChart = chartPanel.Chart;

                                    // Only indicators in the main pane that expose an
                                    // IndicatorHost are searched. Any ChartBoundIndicator found
                                    // for this chart panel is switched to newChart, so none is
                                    // left on the disposed chart.
                                    for (var ii = 0; ii < ((WidgetKit.ChartPane) advancedChart.MainPane).Indicators.Count; ii++)
                                    {
                                        var indicatorPanel = ((WidgetKit.ChartPane) advancedChart.MainPane).Indicators[ii].GetExtension<WidgetKit.IndicatorHost>();

                                        if (indicatorPanel != null)
                                        {
                                            var obj = indicatorPanel.FindIndicator((WidgetKit.ChartIndicator) chartPanel, false);

                                            if (obj != null && obj is WidgetKit.ChartBoundIndicator) {
                                                ((WidgetKit.ChartBoundIndicator) obj).Chart = newChart;
                                            }
                                        }
                                    }

                                    chartPanel.Chart = newChart;

                                    // The new chart gets the panel's chart as its main chart,
                                    // linking it back to the same chart the old one belonged to.
                                    newChart.MainChart = (Localization.IMainChart) advancedChart;

                                    ((Scripting.ScriptedChart) oldChart).Dispose();
                                    oldChart = null;
                                }
                            }
                        }
                    }
                }

                ((WidgetKit.AdvancedChart) advancedChart).RenderState.IsDirty = true;
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed. Charts swapped before the failure stay swapped,
                // and in that case the render state is not marked dirty.
                Utils.LogException(exception);
            }
        }
    }
}
