/*
 * Hosts a chart control inside an application panel and routes the panel's instrument, account,
 * toolbar and trading-button state into it. The instrument and account setters push each value to
 * the chart through its command executor, then to the side order entry and out to linked panels.
 * The static constructor loads theme icons and smile line colors once and reloads them on every
 * theme change, while the instance constructor builds the controls through jbInit before wiring
 * any handlers. When a script file is reloaded, each chart indicator built from that file is
 * recreated from the old instance and swapped into every chart window.
 */
namespace App.Panels
{
    // The chart's namespace (inside App.* the bare name reaches App.Charting), and the script kinds' (not App.Runtime).
    using Charting = global::Charting;
    using Runtime = global::Runtime;
    // The reloaded script's indicators under this rendering's names (ReloadChartsByFile): the chart's items are its
    // indicator renderers, each holding its script item; the windows' manager and a window holding renderers; the
    // replacement is made from the old script indicator (its template) by the session's indicator factory.
    using ChartItem = global::Charting.ChartIndicatorBase;
    using IndicatorItem = global::Charting.AdvancedChartBaseIndicatorRenderer;
    using IndicatorRenderer = global::Charting.AdvancedChartBaseIndicatorRenderer;
    using PropertyHelper = global::Indicators.IScriptItem;
    using IndicatorTemplate = global::Indicators.ScriptIndicator;
    using IndicatorState = global::App.Panels.ChartIndicatorState;
    using WindowsContainer = global::Charting.ChartWindowManager;
    using ChartPriceScale = global::Charting.ChartWindow;
    [Controls2.ScreenNameAttribute("AdvancedChartPanel")]
    internal partial class AdvancedChartPanel2 : ApplicationPanelBase, Resources.ISymbolPanel, Resources.VisualTradingController, IPanelLinking, Commanding.ICommandTarget<Charting.ChartCommandType>, App.Shared.ICommandHandler<com.TalnoNor.Trading.controls.ChartsExecutorTarget>, IChartQuantityHost
    {
        /// <summary>
        /// Theme-dependent chart-type icons, one normal and one hover variant per style;
        /// LoadChartIcons reassigns all of them, so a reference held elsewhere can point at a
        /// previous theme's bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap BarNormalIcon;

        internal static System.Drawing.Bitmap CandleNormalIcon;

        internal static System.Drawing.Bitmap DotsNormalIcon;

        internal static System.Drawing.Bitmap LineDarkNormalIcon;

        internal static System.Drawing.Bitmap LineNormalIcon;

        internal static System.Drawing.Bitmap ForestNormalIcon;

        internal static System.Drawing.Bitmap AreaNormalIcon;

        internal static System.Drawing.Bitmap BarHoverIcon;

        internal static System.Drawing.Bitmap CandleHoverIcon;

        internal static System.Drawing.Bitmap DotsHoverIcon;

        internal static System.Drawing.Bitmap LineDarkHoverIcon;

        internal static System.Drawing.Bitmap LineHoverIcon;

        internal static System.Drawing.Bitmap ForestHoverIcon;

        internal static System.Drawing.Bitmap AreaHoverIcon;

        /// <summary>
        /// Fixed origin tag identifying orders placed through this panel's visual trading.
        /// </summary>
        public com.TalnoNor.Trading.util.PlacedFrom VisualPlacedFrom
        {
            get { return com.TalnoNor.Trading.util.PlacedFrom.CHART_VISUAL; }
        }

        /// <summary>
        /// The value is always stored, even when no all-price panel exists yet; it is forwarded
        /// only to a panel that already exists.
        /// </summary>
        public System.Xml.XmlElement PanelXmlSettings
        {
            get { return panelXmlSettings; }
            set
            {
                panelXmlSettings = value;
                if (allPricePanel != null)
                {
                    allPricePanel.XmlSettings = panelXmlSettings;
                }
            }
        }

        /// <summary>
        /// The same store-then-forward rule as PanelXmlSettings, here for the time and sales panel.
        /// </summary>
        public System.Xml.XmlElement SecondaryXmlSettings
        {
            get { return secondaryXmlSettings; }
            set
            {
                secondaryXmlSettings = value;
                if (timeSalesPanel != null)
                {
                    timeSalesPanel.XmlSettings = secondaryXmlSettings;
                }
            }
        }

        private bool ChartVisible
        {
            set
            {
                // Unchanged values return early, so the layout is not recomputed and the chart
                // window is not touched again.
                if (chartVisible == value)
                {
                    return;
                }

                chartVisible = value;
                if (chartControl != null) chartControl.WindowsContainer.MainWindow.IsVisible = chartVisible;
                // Showing the chart lets UpdateToolBarLayout decide the toolbar layout, while
                // hiding it collapses the toolbar container to zero height directly.
                if (chartVisible)
                {
                    UpdateToolBarLayout();
                    return;
                }

                if (refreshPanel != null)
                {
                    refreshPanel.Visible = false;
                }

                if (refreshPanel != null)
                {
                    refreshPanel.Visible = false;
                }

                toolStripPanel.Visible = false;
                toolBarContainer.Height = 0;
            }
        }

        /// <summary>
        /// Only an actual change triggers UpdateToolBarLayout, so repeated assignments are cheap.
        /// </summary>
        private bool IsRefreshEnabled
        {
            get { return refreshEnabled; }
            set
            {
                if (refreshEnabled == value)
                {
                    return;
                }

                refreshEnabled = value;
                UpdateToolBarLayout();
            }
        }

        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            set
            {
                // Compares against the current base value before assigning, so the layout is
                // rebuilt only on a real change.
                if (ShowToolBar == value)
                {
                    return;
                }

                base.ShowToolBar = value;
                UpdateToolBarLayout();
            }
        }

        /// <summary>
        /// Reads return null until the chart control exists; writes are ignored when either the
        /// chart control or the value is null.
        /// </summary>
        public virtual global::Trading.Orders.IInstrument Instrument
        {
            get
            {
                if (chartControl == null)
                {
                    return null;
                }

                return chartControl.CurrentInstrument;
            }
            set
            {
                if (chartControl != null && value != null)
                {
                    // The chart switches first, so the order entry, linked panels and the time and
                    // sales reset that follow all see the new instrument.
                    chartControl.CommandExecutor.ExecuteCommand(new Charting.ChartCommand(Charting.ChartCommandType.SetInstrument), value);
                    // The side order entry trades the chart's instrument.
                    if (_orderEntry != null) _orderEntry.SetSymbol(value);
                    // Broadcasts the instrument description to symbol-linked panels.
                    SymbolLinking_Out(value != null ? value.InstrumentDescription : null);
                    if (timeSalesPanel != null && timeSalesPanel.SymbolView != null) timeSalesPanel.SymbolView.Reset();
                }
            }
        }

        /// <summary>
        /// Unlike Instrument, assigning the account that is already current does nothing, so linked
        /// panels are not re-notified with the same account.
        /// </summary>
        public virtual com.TalnoNor.Trading.cache.Account Account
        {
            get
            {
                if (chartControl == null)
                {
                    return null;
                }

                return chartControl.CurrentAccount;
            }
            set
            {
                if (chartControl == null || value == null || chartControl.CurrentAccount == value)
                {
                    return;
                }

                chartControl.CommandExecutor.ExecuteCommand(new Charting.ChartCommand(Charting.ChartCommandType.SetAccount), value);
                if (_orderEntry != null) _orderEntry.SetAccount(value);
                // Linked panels receive the account wrapped as a list.
                AccountLinking_Out(value.ToList());
            }
        }

        /// <summary>
        /// Both accessors require chartControl to be non-null, since neither checks it; the setter
        /// stores the raw quick-orders flag and then refreshes the trade button to the new
        /// effective state.
        /// </summary>
        public bool IsAutoScaleEnabled
        {
            // Auto scaling reports as enabled only when the setting is on, restricted mode is off
            // and the global scale lock is off. The setter stores the raw setting, so reading back
            // right after setting true can still return false.
            // It is the chart's quick orders (on while Ctrl is held, OnModifierKeyPressed).
            get { return chartControl.OrdersRenderer.AllowQuickOrders && !global::FeatureToggles.IsRestrictedMode() && !Charting.AdvancedChartControl.ScaleLocked; }
            set
            {
                chartControl.OrdersRenderer.AllowQuickOrders = value;
                RefreshCursorState();
            }
        }

        public bool IsLogScaleEnabled
        {
            // The same gating as auto scale applies to log scale. It is the chart's mouse trading
            // (its trading tool, which the chart switches through the panel's SetTradingFlag).
            get { return chartControl.OrdersRenderer.ShowQuickTradingButtons && !global::FeatureToggles.IsRestrictedMode() && !Charting.AdvancedChartControl.ScaleLocked; }
            // Stores the raw flag; RefreshCursorState then recomputes the button from the gated
            // getters.
            set
            {
                chartControl.OrdersRenderer.ShowQuickTradingButtons = value;
                RefreshCursorState();
            }
        }

        /// <summary>
        /// The scale button (the mouse trading button) shows as checked when either log or auto scale
        /// (mouse trading or quick orders) is effectively on. The price scale toolbar (the quick-trade
        /// bar) is shown only when that button exists, is checked and is enabled.
        /// </summary>
        private void RefreshCursorState()
        {
            // With no trade button the checked state, toolbar mode and cursor are left as they
            // are.
            if (mouseTradeButton != null)
            {
                mouseTradeButton.Checked = IsLogScaleEnabled || IsAutoScaleEnabled;
                if (chartToolBar != null) chartToolBar.ScaleModeActive = mouseTradeButton.Checked;
                chartControl.UpdateCursor(null);
                mouseTradeButton.Invalidate();
            }

            // Without a trade button the quantity bar is hidden: for example, mouseTradeButton
            // null gives false, and a checked but disabled button also gives false.
            if (_quantityBar != null) _quantityBar.ControlVisible = mouseTradeButton != null && mouseTradeButton.Checked && mouseTradeButton.Enabled;
        }

        public string LinkedSymbol
        {
            // Only the panel itself can change the linked symbol.
            private set { linkedSymbol = value; }
            get { return linkedSymbol; }
        }

        /// <summary>
        /// Runs once per process: touches the template menu, loads icons and colors, then registers
        /// LoadChartIcons so a theme switch reloads them.
        /// </summary>
        static AdvancedChartPanel2()
        {
            ChartTemplates.ChartTemplateMenu.Placeholder();
            LoadChartIcons();
            ThemeManager.Instance.AddThemeChangedHandler(new Core2.ThemeChangedCallback(LoadChartIcons));
        }

        private static void LoadChartIcons()
        {
            BarNormalIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_bar_normal.png", false);
            CandleNormalIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_candle_normal.png", false);
            DotsNormalIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_dots_normal.png", false);
            LineDarkNormalIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_line_dark_normal.png", false);
            LineNormalIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_line_normal.png", false);
            ForestNormalIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_forest_normal.png", false);
            AreaNormalIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_area_normal.png", false);
            BarHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_bar_hover.png", false);
            CandleHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_candle_hover.png", false);
            DotsHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_dots_hover.png", false);
            LineDarkHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_line_dark_hover.png", false);
            LineHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_line_hover.png", false);
            ForestHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_forest_hover.png", false);
            AreaHoverIcon = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.chart_types.15x15_area_hover.png", false);
            // The array holds 24 entries, theme colors 2 through 25 in that order, so index 0 is
            // Color2.
            SmileLineColors = new System.Drawing.Color[]
            {
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color2,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color3,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color4,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color5,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color6,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color7,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color8,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color9,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color10,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color11,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color12,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color13,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color14,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color15,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color16,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color17,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color18,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color19,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color20,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color21,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color22,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color23,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color24,
                AppContext2.Instance.ThemeColors.Colors.VolatilitySmily_LineColor_Color25
            };
        }

        /// <summary>
        /// Field defaults are set before jbInit builds the controls, and chartControl is used only
        /// after jbInit, since it exists only once jbInit has run.
        /// </summary>
        public AdvancedChartPanel2(Charting.AppContext app, bool isSatelite, PanelKind usingContext = PanelKind.Default) : base(app, isSatelite)
        {
            splitterPosition = 250;
            minimumChartSize = new System.Drawing.Size(200, 200);
            chartVisible = true;
            autoLoadSymbols = true;
            toolBarEnabled = true;
            RestoreLayoutOnLoad = true;
            jbInit();
            chartControl.SubscribeLoaded(HandleLoaded);
            chartControl.LoadHistoryNewFinished += HandleChartEvent;
            UpdatePanelName();
            SymbolLinkEnabled = true;
            AccountLinkEnabled = true;
            HelpTopic = "chartPanel.helpIndex";
            // Only a default floating panel gets a size limit and is positioned on its owner;
            // docked and other kinds keep their host's placement.
            if (usingContext == PanelKind.Default)
            {
                SetSizeLimited(1000, 600);
                PositionOnOwner();
            }

            switch (usingContext)
            {
                case PanelKind.Default:
                case PanelKind.Docked:
                    break;
                default:
                    // Every kind other than Default, Docked and Template uses compact scale mode;
                    // for example Template skips it, while any other non-default kind sets
                    // CompactMode to true.
                    if (usingContext != PanelKind.Template)
                    {
                        chartControl.ScaleSettings.CompactMode = true;
                    }

                    break;
            }

            // Registers for script file reloads so indicators built from an edited file are
            // rebuilt in this chart.
            global::Charting.UserSession.Current.GetScriptManager().AddFileReloadedHandler(ReloadChartsByFile);
        }

        private void HandleLoaded()
        {
        }

        private void HandleChartEvent(Charting3.ChartHost obj)
        {
        }

        /// <summary>
        /// A pending instrument id is consumed once: it is looked up asynchronously and then
        /// cleared, so a later call selects nothing from it and passes null instead.
        /// </summary>
        protected virtual async void PopulateSymbols()
        {
            if (symbolLookup == null)
            {
                return;
            }

            global::Trading.Orders.IInstrument a = null;
            if (_wastakenInstrumentId != null)
            {
                a = await global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentAsync(_wastakenInstrumentId);
                _wastakenInstrumentId = null;
            }

            // symbolLookup is read again after the await with null-conditional calls, because the
            // field can change while the lookup is awaited.
            symbolLookup?.SetSortType(Data2.InstrumentSortType.Alphabetical);
            symbolLookup?.SelectInstrumentInternalAsync(a, false);
        }

        /// <summary>
        /// Chooses the account to select by priority: a pending login first, then the current
        /// account's login, then the session's current login; the list is then refilled with the
        /// chosen account selected.
        /// </summary>
        protected void RefreshAccounts()
        {
            if (accountLookup == null)
            {
                return;
            }

            string a = Account == null ? null : Account.AccountLogin;
            // The pending login overrides the current account and is cleared after one use.
            if (!string.IsNullOrEmpty(pendingAccountLogin))
            {
                a = pendingAccountLogin;
                pendingAccountLogin = null;
            }

            com.TalnoNor.Trading.cache.Account b = null;
            if (!string.IsNullOrEmpty(a))
            {
                b = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(a);
            }

            // Falls back to the session's login when the chosen login is empty or not in the
            // cache; for example, a pending login the cache does not know gives null here and the
            // session login is tried.
            if (b == null && !string.IsNullOrEmpty(com.TalnoNor.Trading.util.Utils.CurrentAccountLogin))
            {
                b = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(com.TalnoNor.Trading.util.Utils.CurrentAccountLogin);
            }

            // Account is assigned only when an account was found, so a failed lookup leaves the
            // chart's account unchanged.
            if (b != null)
            {
                Account = b;
            }

            System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> c = global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(false, true, false);
            accountLookup.AddItems(c, true, b, true);
        }

        /// <summary>
        /// Rebuilds each indicator whose script module maps to fileName (compared
        /// case-insensitively) and swaps the new instance into the main renderer and every window's
        /// renderer.
        /// </summary>
        private void ReloadChartsByFile(Resources.ScriptLookupMode mode, string fileName, string moduleName)
        {
            try
            {
                // The try surrounds the whole loop, so an exception while rebuilding one indicator
                // stops the remaining ones and skips the invalidation below.
                foreach (ChartItem q in chartControl.IndicatorRenderers)
                {
                    IndicatorItem b = q as IndicatorItem;
                    if (b == null)
                    {
                        continue;
                    }

                    PropertyHelper c = b.Indicator;
                    if (c == null)
                    {
                        continue;
                    }

                    Scripting.ScriptModuleInfo d = global::Charting.UserSession.Current.GetScriptManager().FindModule(((Scripting.IScriptInstance)c).GetModuleName(), Runtime.Shared.ProjectType.Indicator);
                    // Indicators whose module is unknown or comes from another file are left
                    // untouched.
                    if (d == null || string.Compare(d.GetFileName(), fileName, true) != 0)
                    {
                        continue;
                    }

                    // The new indicator is created from the old one as its template, with the
                    // current instrument's description and the old period and history type.
                    PropertyHelper e = (PropertyHelper)global::Charting.UserSession.Current.GetIndicatorFactory().CreateIndicator((IndicatorTemplate)c, Instrument == null ? null : Instrument.InstrumentDescription, c.Period, c.HistoryType, false, false, false);
                    // If creation fails the old indicator keeps running unchanged.
                    if (e == null)
                    {
                        continue;
                    }

                    // The old instance is stopped before any renderer is switched, so it does not
                    // keep calculating while the swap happens.
                    b.Indicator.SetState(IndicatorState.Stopped);
                    // Keeps a reference to the old instance, because b.Indicator is overwritten
                    // below and the old one must still be disposed.
                    PropertyHelper f = b.Indicator;
                    // Each window that holds a renderer for b gets the new indicator, so no window
                    // keeps pointing at the stopped instance.
                    for (int g = 0; g < chartControl.WindowsContainer.Windows.Count; g++)
                    {
                        ChartPriceScale i = chartControl.WindowsContainer.Windows[g].GetComponent<ChartPriceScale>();
                        if (i != null)
                        {
                            IndicatorRenderer k = i.FindRenderer(b, false) as IndicatorRenderer;
                            if (k != null)
                            {
                                k.Indicator = e;
                            }
                        }
                    }

                    // The main renderer is switched last and the new indicator is bound to this
                    // chart before the old instance is disposed.
                    b.Indicator = e;
                    e.MainChart = chartControl;
                    ((Scripting.IScriptInstance)f).Dispose();
                    f = null;
                }

                // One invalidation after the loop redraws all swapped indicators together.
                chartControl.RenderState.Invalidated = true;
            }
            catch (System.Exception p)
            {
                // Failures are logged and not rethrown, so the reload handler does not propagate
                // exceptions to the script manager.
                com.TalnoNor.Trading.util.Utils.LogException(p);
            }
        }

        /// <summary>
        /// Exposes the chart's drawing toolbar to other code.
        /// </summary>
        public OrderEntry2.DrawingToolbar ToolBarPanel
        {
            get { return chartToolBar; }
        }
    }
}
