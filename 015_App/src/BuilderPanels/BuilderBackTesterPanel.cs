/*
 * Shows a back test in an embedded chart panel that is driven by a script runner. The constructor
 * subscribes to the runner's module, start, finish, quote, chart-data and message events, and
 * Dispose removes those subscriptions again. Metastock modules go onto the chart as indicators and
 * are tracked in loadedIndicators, while C# modules are registered with the script host. Two
 * pieces of state decide what the chart and its symbol combo show: testItem, which SetTestItem
 * assigns, and CurrentPerformItems, whose setter calls populate. Static helpers map a speed level
 * from 1 to 10 to the global back-testing delay and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ApplicationHost = Charting.UserSession;
using TcTr = com.TalnoNor.Trading;
using TrCCI = LorbeVik.Cache.Instruments;

namespace BuilderPanels
{
    // The script indicator the back tester casts its modules to is the program's one (Indicators.ScriptIndicator: the
    // chart's script processor, the runner's CurrentModule); the other rendering kept it in a namespace Scripting.
    using Scripting = Indicators;
    // The script host the C# modules are registered through (ScriptHosting.ScriptHost, the script indicator's base).
    using ScriptHost = ScriptHosting.ScriptHost;
    // The bars a back test built: the program's bar store (as the chart panels name it).
    using ChartDataCollection = Charting3.ChartHost;

    [Controls2.ScreenName("BuilderBackTesterPanel")]
    internal partial class BuilderBackTesterPanel : App.Panels.AdvancedChartPanel2, AccountSelection.IKeyPanel, RssManagement.IPanel
    {
        /// <summary>
        /// The runner whose events this panel handles. Dispose sets it to null only after every
        /// handler is removed and every loaded indicator is detached, because DetachIndicator and
        /// OnIndicatorStep read it.
        /// </summary>
        public Optimization.ScriptRunner backTester;
        /// <summary>
        /// The back-test settings currently shown, assigned through SetTestItem. Quotes are
        /// filtered against this exact instance. Its SymbolIndex runs one below the combo slot, so
        /// slot 0 is index -1.
        /// </summary>
        public Builder.BackTestSettings testItem;

        /// <summary>
        /// The setter moves the instruments-changed handler from the old value to the new one, so
        /// only the current perform items can schedule a combo refresh. It then passes the value to
        /// the order source and calls populate. Any exception is swallowed, and the steps done
        /// before the exception stay in effect.
        /// </summary>
        public Indicators.IScriptRuntime CurrentPerformItems
        {
            get { return performItems; }
            set
            {
                try {
                    // Only perform items that implement IAccountPerformItems carry the handler.
                    // Other values are simply replaced.
                    if (performItems != null && performItems is Performance.IAccountPerformItems)
                        ((Performance.IAccountPerformItems)performItems).RemoveInstrumentsChangedHandler(ScheduleInstrumentListRefresh);

                    performItems = value;

                    ((FilteredTradeSource)Chart.OrdersRenderer.OrderEntry).PerfItem = value;

                    if (performItems != null && performItems is Performance.IAccountPerformItems)
                        ((Performance.IAccountPerformItems)performItems).AddInstrumentsChangedHandler(ScheduleInstrumentListRefresh);

                    // populate returns at once when the session is not connected. In that case the
                    // new value is stored but the chart is not reloaded.
                    populate();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Turning the progress panel on first resets it to a zero progress info, so figures from
        /// an earlier run are not shown when it appears.
        /// </summary>
        public bool ProgressVisible
        {
            get { return progressElement.Visible; }
            set
            {
                if (value)
                    progressElement.SetProgressInfo(new TcTr.BackTestingProgressInfo(0));

                progressElement.Visible = value;
            }
        }

        /// <summary>
        /// Forwards the info to the progress panel whether or not the panel is visible.
        /// </summary>
        public void ReportProgress(TcTr.BackTestingProgressInfo info)
        {
            progressElement.SetProgressInfo(info);
        }

        /// <summary>
        /// Metastock modules this panel put on the chart, including the copies made for repeated
        /// use. It is emptied before a workspace save and on Dispose.
        /// </summary>
        public List<Indicators.ScriptIndicator> loadedIndicators = new List<Indicators.ScriptIndicator>();
        internal bool firstPopulate = true;

        #region [Методы - Инициализация]
        /// <summary>
        /// Runner events are subscribed only when a tester is given and UseInTSL is false. Later
        /// steps in this constructor build the order source, add the progress renderer, disable
        /// chart actions, hide menu items and set up the symbol combo.
        /// </summary>
        internal BuilderBackTesterPanel(Optimization.ScriptRunner tester, Charting.AppContext app, string symbol, bool isSatelite, bool hideMenuItems, bool UseInTSL)
            : base(app, isSatelite, App.Panels.PanelKind.Builder) // the chart panel's kind: the builder's (an embedded, compact chart)
        {
            // Padding is a struct, so it is copied, changed and assigned back; changing
            // ToolbarPanel.Padding.Left directly would not compile.
            Padding padding = ToolbarPanel.Padding;
            padding.Left = 8;
            ToolbarPanel.Padding = padding;

            this.backTester = tester;

            if (backTester != null && !UseInTSL)
            {
                backTester.ModuleAdded += new Optimization.ModuleEventHandler(OnModuleAdded);
                backTester.ModuleRemoved += new Optimization.ModuleEventHandler(OnModuleRemoved);
                backTester.BacktestStarted += new EventHandler(OnBacktestStarted);
                backTester.BacktestFinished += new EventHandler(OnBacktestFinished);
                backTester.QuoteReceived += new Optimization.QuoteEventHandler(OnQuoteReceived);
                backTester.ChartDataReceived += new Optimization.ChartDataEventHandler(OnChartDataReceived);
                backTester.MessageReceived += new Resources.MessageHandler(OnRunnerMessage);
            }

            // This must run before anything that casts Chart.OrdersRenderer.OrderEntry to
            // FilteredTradeSource, such as the CurrentPerformItems setter.
            InitTradingToolsRenderer(app);

            // The progress panel starts hidden and appears only when ProgressVisible is set to
            // true.
            progressElement = new Charting.BackTestProgressPanel(Chart) { Visible = false };
            // Drawn in the chart's main window, among the renderers the chart adds there itself.
            Chart.MainWindow2.Renderers.Add(progressElement);

            // Most entries map an action to null. The ToolBars entry alone carries a list, naming
            // seven toolbar types.
            Chart.DisabledActions[Charting.ChartActionType.Trade] = null;
            Chart.DisabledActions[Charting.ChartActionType.Alerts] = null;
            Chart.DisabledActions[Charting.ChartActionType.Linking] = null;
            Chart.DisabledActions[Charting.ChartActionType.Drawing] = null;
            Chart.DisabledActions[Charting.ChartActionType.Lookup] = null;

            Chart.DisabledActions[Charting.ChartActionType.Templates] = null;
            Chart.DisabledActions[Charting.ChartActionType.Snapshot] = null;
            Chart.DisabledActions[Charting.ChartActionType.Print] = null;
            Chart.DisabledActions[Charting.ChartActionType.Share] = null;

            Chart.DisabledActions[Charting.ChartActionType.ToolBars] = new System.Collections.ArrayList(new object[] { Charting.ToolBarType.Zoom, Charting.ToolBarType.Scroll, Charting.ToolBarType.Crosshair, Charting.ToolBarType.Pointer, Charting.ToolBarType.Period, Charting.ToolBarType.Scale, Charting.ToolBarType.Settings });
            Chart.DisabledActions[Charting.ChartActionType.Overlays] = null;

            Chart.DisabledActions[Charting.ChartActionType.AccountPicker] = null;
            Chart.DisabledActions[Charting.ChartActionType.MouseTrading] = null;
            Chart.DisabledActions[Charting.ChartActionType.DepthOfMarket] = null;
            Chart.DisabledActions[Charting.ChartActionType.Positions] = null;
            Chart.DisabledActions[Charting.ChartActionType.Orders] = null;

            Chart.DisabledActions[Charting.ChartActionType.Export] = null;

            Chart.DisabledActions[Charting.ChartActionType.Replay] = null;
            Chart.DisabledActions[Charting.ChartActionType.Scanner] = null;
            Chart.DisabledActions[Charting.ChartActionType.News] = null;
            Chart.DisabledActions[Charting.ChartActionType.Compare] = null;

            // In read-only mode the chart takes its series from outside and applies the default
            // view settings.
            if (TcTr.util.Utils.IsReadOnlyMode)
            {
                // The chart's series comes from the back test (the other rendering's data-source Backtest mode): an outside series.
                Chart.CashItemState = Charting.CashItemSource.External;
                Chart.ViewSettings.ApplyDefaults(TcTr.util.Utils.GetDefaultSettings());
            }

            ShowTradeButtons = false;
            ShowOrderPanel = false;

            // Each menu lookup can return null, so every item is checked before it is hidden.
            if (hideMenuItems)
            {
                ToolStripMenuItem newOrderMenu = GetMenuCommandById("panel.neworder");
                if (newOrderMenu != null)
                    newOrderMenu.Visible = false;

                ToolStripMenuItem chartMenuItem = GetMenuCommandById("panel.chart");
                if (chartMenuItem != null)
                    chartMenuItem.Visible = false;

                ToolStripMenuItem nwPanelMenu = GetMenuCommandById("panel.menu.new");
                if (nwPanelMenu != null)
                    nwPanelMenu.Visible = false;
            }

            Positions.ButtonPanel.SetToolbarPanelAlignment(MainToolStrip, TcTr.controls.element.AutoHideToolstripPanelAlignment.Left);
            Positions.ButtonPanel.SetToolbarPanelAlignment(MainToolStrip, TcTr.controls.element.AutoHideToolstripPanelAlignment.Left);
            UpdatePanelName();
            // This creates symbolComboBox. populate and RefreshInstrumentList check it for null,
            // but it needs to exist before they can fill it.
            InitVisualizeDelayControl();
            Localize();
            ThemeChanged();

            ShowLinking = false;
            ShowSymbolLookup = false;
            AllowTemplates = false;
            AllowSymbolChange = false;
            ShowAccountSelector = false;
        }
        /// <summary>
        /// This constructor passes AppContext.Instance rather than its app argument, takes the
        /// builder manager's runner, gives no symbol and hides the menu items.
        /// </summary>
        internal BuilderBackTesterPanel(Charting.AppContext app) : this(Builder.BuilderManager.Instance.Runner, Charting.AppContext.Instance, null, false, true, false)
        {
            base.HelpTopic = "testerPanel.Editing.helpIndex";
        }
        /// <summary>
        /// After the base reinitializes, the builder manager redraws the chart for testItem. With
        /// no manager instance, nothing more happens.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            Builder.BuilderManager.Instance?.UpdateChartForItem(testItem, true);
        }

        /// <summary>
        /// The help topic follows the current build mode. Any mode other than Editing or
        /// Backtesting keeps the topic set before.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            if (Charting.AppContext.Instance != null)
            {
                if (Charting.AppContext.Instance.BuildMode == RssManagement.BuildMode.Editing)
                    base.HelpTopic = "testerPanel.Editing.helpIndex";
                else if (Charting.AppContext.Instance.BuildMode == RssManagement.BuildMode.Backtesting)
                    base.HelpTopic = "testerPanel.Backtesting.helpIndex";

            }
            base.OnHelpRequested(hevent);
        }

        #endregion [Методы - Инициализация]

        #region [Методы - Общее]
        /// <summary>
        /// This fixed text is also what PanelName returns.
        /// </summary>
        public override string ToString()
        {
            return "BUILDERBACKTESTERPANEL";
        }
        public override string PanelHeader
        {
            get { return Charting.Localization2.Translate("builder.backtesterPanel"); }
        }

        /// <summary>
        /// After the base step, every indicator this panel added is taken off the chart and the
        /// list is emptied. Unlike Dispose, this does not detach their handlers.
        /// </summary>
        public override void BeforeSavePanelToWorkspace()
        {
            base.BeforeSavePanelToWorkspace();

            for (int i = 0; i < loadedIndicators.Count; i++)
                Chart.RemoveIndicator((Scripting.ScriptIndicator)loadedIndicators[i], true);

            loadedIndicators.Clear();
        }
        /// <summary>
        /// Runs only when the name differs from the header. Off the UI thread, it queues itself
        /// with BeginInvoke and returns, so the rename happens later.
        /// </summary>
        public override void UpdatePanelName()
        {
            if (VisName != PanelHeader)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new RefreshHandler(UpdatePanelName));
                    return;
                }
                else
                {
                    VisName = PanelHeader;
                }
            }
        }

        /// <summary>
        /// Does nothing until the session is connected. The first connected call runs
        /// OnConnectToCore once. The chart is then reloaded if perform items exist, and the tools
        /// and symbol list are refreshed.
        /// </summary>
        public override void populate()
        {
            if (!global::Charting.UserSession.Current.IsConnected)
                return;

            if (!IsPopulated)
            {
                OnConnectToCore();
                IsPopulated = true;
            }

            if (TcTr.util.Utils.IsReadOnlyMode)
                Chart.ViewSettings.Account = global::Charting.UserSession.Current.GetCurrentUser()?.Account; // the logged-in user's primary account

            // This undoes the UseSelectedInstrument flag that OnInstrumentSelected sets when a
            // symbol is picked without a test item.
            Chart.Options.UseSelectedInstrument = false;

            // A reload needs perform items and a cleared suppressReload flag. Otherwise only tools
            // and symbols are refreshed.
            if (performItems != null && !suppressReload)
                Chart.ReloadChart(false, false, false);

            RepopulateTools();

            // Invoke blocks until the list is refilled on the combo's thread, so populate returns
            // only after the refill.
            if (symbolComboBox.InvokeRequired)
            {
                symbolComboBox.Invoke(new MethodInvoker(delegate ()
                {
                    RefreshInstrumentList();
                }));
            }
            else
            {
                RefreshInstrumentList();
            }


        }

        /// <summary>
        /// Clearing CurrentPerformItems first removes the instruments-changed handler. Its populate
        /// call skips the reload because performItems is then null. Next come the indicators, the
        /// runner events and the runner's chart link, and finally the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            CurrentPerformItems = null;

            // This has to run while backTester is still set, because DetachIndicator unhooks
            // runner methods.
            if (loadedIndicators != null)
            {
                foreach (Indicators.ScriptIndicator ind in loadedIndicators)
                    DetachIndicator(ind);

                loadedIndicators.Clear();
            }

            if (backTester != null)
            {
                backTester.BacktestStarted -= new EventHandler(OnBacktestStarted);
                backTester.BacktestFinished -= new EventHandler(OnBacktestFinished);
                backTester.QuoteReceived -= new Optimization.QuoteEventHandler(OnQuoteReceived);
                backTester.ChartDataReceived -= new Optimization.ChartDataEventHandler(OnChartDataReceived);
                backTester.MessageReceived -= new Resources.MessageHandler(OnRunnerMessage);

                try
                {
                    var tbc = backTester.PerformItems;
                    // The chart is removed from the runner's listener list so the runner no longer
                    // holds the disposed chart. Errors are ignored because PerformItems may not be
                    // a PropertyHelper.
                    // (The script keeps the one chart it draws on, its MainChart.)
                    if (tbc != null && ((Indicators.ScriptIndicator)tbc).MainChart == Chart)
                        ((Indicators.ScriptIndicator)tbc).MainChart = null;
                }
                catch
                {
                }

                // The module handlers go last. After that, backTester is cleared.
                backTester.ModuleAdded -= new Optimization.ModuleEventHandler(OnModuleAdded);
                backTester.ModuleRemoved -= new Optimization.ModuleEventHandler(OnModuleRemoved);
                backTester = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The panel always refuses to close.
        /// </summary>
        public override bool CanClose()
        {
            return false;
        }

        /// <summary>
        /// After the base layout, the chart is made view-only and stops accepting drag and drop.
        /// </summary>
        public override void jbInit()
        {
            base.jbInit();

            Chart.InteractionMode = ChartInput.InteractionMode.ViewOnly;
            Chart.AllowDrop = false;
        }

        /// <summary>
        /// The empty body means the base version is never called for this panel.
        /// </summary>
        public override void InitializeOESystem()
        {

        }
        /// <summary>
        /// Adds the HistoryType key to the property list the base returns. Setting the property
        /// passes straight to the base.
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                ArrayList prps = base.Properties;
                PropertyItem.AddKey(prps, "HistoryType");

                return prps;
            }
            set
            {
                base.Properties = value;
            }
        }

        #endregion [Методы - Общее]

        #region [Поля - Конструктор]
        #region VisualizeDelayControl

        /// <summary>
        /// Creates the symbol combo hidden, as a drop-down list. RefreshInstrumentList shows it
        /// only when it holds more than one entry.
        /// </summary>
        public virtual void InitVisualizeDelayControl()
        {
            symbolComboBox = new TcTr.controls.AdvancedStyle.AdvancedComboBox();
            symbolComboBox.Bounds = new Rectangle(500, 0, 200, 25);
            symbolComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            Positions.ButtonPanel.SetToolbarPanelAlignment(symbolComboBox, TcTr.controls.element.AutoHideToolstripPanelAlignment.Left);
            symbolComboBox.Visible = false;
            symbolComboBox.SelectedIndexChanged += new EventHandler(OnInstrumentSelected);
            MainToolStrip.Buttons.Add(symbolComboBox); // the panel's header: the tool strip over its chart
        }

        /// <summary>
        /// Maps a speed level to a delay, from level 10 (delay 0) down to level 1 (delay 500). For
        /// example, 7 gives 10. Values outside 1 to 10 leave the delay unchanged.
        /// </summary>
        public static void SetBacktestingSpeed(int value)
        {
            switch (value)
            {
                case 10:
                    TcTr.util.Utils.BacktestingDelay = 0;
                    break;

                case 9:
                    TcTr.util.Utils.BacktestingDelay = 1;
                    break;

                case 8:
                    TcTr.util.Utils.BacktestingDelay = 5;
                    break;

                case 7:
                    TcTr.util.Utils.BacktestingDelay = 10;
                    break;

                case 6:
                    TcTr.util.Utils.BacktestingDelay = 20;
                    break;

                case 5:
                    TcTr.util.Utils.BacktestingDelay = 30;
                    break;

                case 4:
                    TcTr.util.Utils.BacktestingDelay = 50;
                    break;

                case 3:
                    TcTr.util.Utils.BacktestingDelay = 100;
                    break;

                case 2:
                    TcTr.util.Utils.BacktestingDelay = 200;
                    break;

                case 1:
                    TcTr.util.Utils.BacktestingDelay = 500;
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// The inverse of SetBacktestingSpeed. Any delay not in the table, such as 75, reports as
        /// level 10, the same as 0.
        /// </summary>
        public static int GetSpeedIndex()
        {
            switch (TcTr.util.Utils.BacktestingDelay)
            {
                case 500:
                    return 1;

                case 200:
                    return 2;

                case 100:
                    return 3;

                case 50:
                    return 4;

                case 30:
                    return 5;

                case 20:
                    return 6;

                case 10:
                    return 7;

                case 5:
                    return 8;

                case 1:
                    return 9;

                case 0:
                default:
                    return 10;
            }
        }

        /// <summary>
        /// Same mapping as the int overload, reading the level from the control, but it also writes
        /// a label. Level 10 shows the maximum-speed text; other levels show the speed text
        /// followed by the number, both with a leading space. A null argument throws, and an
        /// out-of-range level changes neither the delay nor the label.
        /// </summary>
        public static void SetBacktestingSpeed(AccountSelection.SpeedControl backtestingSpeedControl, TcTr.controls.AdvancedStyle.AdvancedLabel delayLabel)
        {
            if (null == backtestingSpeedControl || null == delayLabel)
            {
                throw new ArgumentException("BuilderBackTesterPanel::ChangeBacktestingSpeed::Argument error");
            }

            switch (backtestingSpeedControl.Value)
            {
                case 10:
                    TcTr.util.Utils.BacktestingDelay = 0;
                    delayLabel.Text = string.Format(" {0}", Charting.Localization2.Translate("Panels.BackTester.maximumSpeed"));
                    break;

                case 9:
                    TcTr.util.Utils.BacktestingDelay = 1;
                    delayLabel.Text = string.Format(" {0} {1}", Charting.Localization2.Translate("Panels.BackTester.Speed"), 9);
                    break;

                case 8:
                    TcTr.util.Utils.BacktestingDelay = 5;
                    delayLabel.Text = string.Format(" {0} {1}", Charting.Localization2.Translate("Panels.BackTester.Speed"), 8);
                    break;

                case 7:
                    TcTr.util.Utils.BacktestingDelay = 10;
                    delayLabel.Text = string.Format(" {0} {1}", Charting.Localization2.Translate("Panels.BackTester.Speed"), 7);
                    break;

                case 6:
                    TcTr.util.Utils.BacktestingDelay = 20;
                    delayLabel.Text = string.Format(" {0} {1}", Charting.Localization2.Translate("Panels.BackTester.Speed"), 6);
                    break;

                case 5:
                    TcTr.util.Utils.BacktestingDelay = 30;
                    delayLabel.Text = string.Format(" {0} {1}", Charting.Localization2.Translate("Panels.BackTester.Speed"), 5);
                    break;

                case 4:
                    TcTr.util.Utils.BacktestingDelay = 50;
                    delayLabel.Text = string.Format(" {0} {1}", Charting.Localization2.Translate("Panels.BackTester.Speed"), 4);
                    break;

                case 3:
                    TcTr.util.Utils.BacktestingDelay = 100;
                    delayLabel.Text = string.Format(" {0} {1}", Charting.Localization2.Translate("Panels.BackTester.Speed"), 3);
                    break;

                case 2:
                    TcTr.util.Utils.BacktestingDelay = 200;
                    delayLabel.Text = string.Format(" {0} {1}", Charting.Localization2.Translate("Panels.BackTester.Speed"), 2);
                    break;

                case 1:
                    TcTr.util.Utils.BacktestingDelay = 500;
                    delayLabel.Text = string.Format(" {0} {1}", Charting.Localization2.Translate("Panels.BackTester.Speed"), 1);
                    break;

                default:
                    break;
            }
        }

        #endregion
        #endregion [Поля - Конструктор]

        #region [Метода - Localization]
        public override void ThemeChanged()
        {
            base.ThemeChanged();
        }
        public override void Localize()
        {
            base.Localize();
        }
        #endregion [Метода - Localization]

        #region [Методы - Механика]
        /// <summary>
        /// Turns the chart's scroll lock off and enables the symbol combo. DisableDelayControl does
        /// the reverse of both.
        /// </summary>
        public void EnableDelayControl()
        {
            if (null != Chart)
                Chart.DisableScrollLock();

            if (null != symbolComboBox)
                symbolComboBox.Enabled = true;
        }
        public void DisableDelayControl()
        {
            if (null != Chart)
                Chart.EnableScrollLock();

            if (null != symbolComboBox)
                symbolComboBox.Enabled = false;
        }
        public void OnBacktestingStateChanged(bool isBacktestingNow, Runtime.Shared.ProjectType projectType)
        {

        }
        /// <summary>
        /// Removes the three handlers that OnModuleAdded hooks on copied modules. backTester must
        /// not be null here.
        /// </summary>
        private void DetachIndicator(Indicators.ScriptIndicator ind)
        {
            ((Scripting.ScriptIndicator)ind).BreakPointRaised -= backTester.OnModuleBreak;
            ((Scripting.ScriptIndicator)ind).RemoveMessageHandler(backTester.OnModuleMessage);
            ind.Updated -= OnIndicatorStep;
        }
        /// <summary>
        /// When the runner is debugging and the indicator that updated is the runner's current
        /// module, the step is set to Continue and debugging resumes. Only copies made in
        /// OnModuleAdded carry this handler.
        /// </summary>
        private void OnIndicatorStep(object sender, EventArgs e)
        {
            var ind = sender as Indicators.ScriptIndicator;
            if (backTester != null && backTester.IsDebugging && backTester.CurrentModule == ind)
            {
                backTester.AppState.DebuggingStep = Debugging.DebuggingStep.Continue;
                backTester.ContinueDebugging();
            }
        }

        #endregion [Методы - Механика]

        #region [Методы - Events OnEvent]
        /// <summary>
        /// Ignored without a module or a chart series. A Metastock module first replaces any loaded
        /// indicator of the same name, then goes on the chart. A C# module is registered with the
        /// script host. Any other project type leaves sea.Result untouched.
        /// </summary>
        private void OnModuleAdded(object sender, Optimization.ModuleEventArgs sea)
        {
            if (sea.Module == null || Chart == null || Chart.CurrentSeries == null)
                return;

            if (((Scripting.ScriptIndicator)sea.Module).GetProjectType() == Runtime.Shared.ProjectType.Metastock)
            {
                // Each match is stopped, removed from the chart, detached and dropped. The i--
                // keeps the loop on the item that moved into the freed slot. For example, with [A,
                // B, A] and name A, index 0 is removed, B is checked next at index 0, and then the
                // second A at index 1.
                for (int i = 0; i < loadedIndicators.Count; i++)
                {
                    if (loadedIndicators[i].Name == sea.Module.Name)
                    {
                        ((Scripting.ScriptIndicator)loadedIndicators[i]).RuntimeMode = ProjectModel.WatchKind.Stopped; // the script process's run mode: a stopped module is not run
                        Chart.RemoveIndicator((Scripting.ScriptIndicator)loadedIndicators[i], true);
                        DetachIndicator(loadedIndicators[i]);
                        loadedIndicators.Remove(loadedIndicators[i]);

                        i--;
                    }
                }

                // On first use (UseCount 0) the runner's own module is placed on the chart. Every
                // later use gets a copy, and only copies have the break, message and step handlers
                // hooked here.
                var ind = sea.UseCount > 0 ? sea.Module.Copy() : sea.Module;
                if (sea.UseCount > 0)
                {

                    ((Scripting.ScriptIndicator)ind).BreakPointRaised += backTester.OnModuleBreak;
                    ((Scripting.ScriptIndicator)ind).AddMessageHandler(backTester.OnModuleMessage);
                    ind.Updated += OnIndicatorStep;
                }

                sea.UseCount++;

                ind.UsingContext = Indicators.ScriptContextKind.Backtesting; // the script's context: the back tester's copy
                loadedIndicators.Add(ind);
                // Because result starts true, sea.Result ends equal to the result of
                // AddIndicatorToTester.
                bool result = true;

                result &= AddIndicatorToTester(ind);
                sea.Result = result;
            }
            else if (((Scripting.ScriptIndicator)sea.Module).GetProjectType() == Runtime.Shared.ProjectType.CSharp && Chart != null)
                sea.Result = ScriptHost.ModuleRegistry.Register(sea.Module, true);
        }
        /// <summary>
        /// Non-Metastock modules are taken off the chart here, and every module is detached from
        /// its parent. The order tools are cleared even when the module is null. Parent is assumed
        /// to be non-null.
        /// </summary>
        private void OnModuleRemoved(object sender, Optimization.ModuleEventArgs sea)
        {
            var ind = sea.Module;

            if (ind != null && ((Scripting.ScriptIndicator)ind).GetProjectType() != Runtime.Shared.ProjectType.Metastock)
                Chart.RemoveIndicator((Scripting.ScriptIndicator)ind, true);

            if (ind != null)
                ind.Parent.Detach(ind, -1, -1);

            Chart.OrdersRenderer.RemoveAllTools();
            // DetachIndicator casts to ScriptIndicator and calls into backTester, so a null runner
            // makes this throw.
            if (ind != null)
                DetachIndicator(ind);
        }

        internal void ClearPendingState()
        {
        }

        public string PanelName =>  ToString();
        /// <summary>
        /// Each read returns a new, empty list.
        /// </summary>
        public List<AccountSelection.ActionInfo> PanelHotKeys => new List<AccountSelection.ActionInfo>();



        /// <summary>
        /// Key-up is forwarded to the builder manager's key-down handling only in read-only mode.
        /// </summary>
        public void Panel_KeyUp(object sender, KeyEventArgs e)
        {
            if (Builder.BuilderManager.Instance != null && TcTr.util.Utils.IsReadOnlyMode)
                Builder.BuilderManager.Instance.HandleKeyDown(sender, e);
        }

        public bool IsEnabledForUse => true;

        private void OnRunnerMessage(string s)
        {
        }
        /// <summary>
        /// The item argument is not compared with testItem. Bars are pushed whenever visualization
        /// is on and a test item with perform items is set.
        /// </summary>
        private void OnChartDataReceived(Builder.BackTestSettings item, ChartDataCollection cash)
        {
            if (null != CurrentPerformItems && CurrentPerformItems.VisualizeBacktesting && null != testItem && testItem.PerformItems != null)
                Chart.UpdateData(cash);
        }
        /// <summary>
        /// Only quotes for the current test item, compared by reference, reach the chart.
        /// </summary>
        private void OnQuoteReceived(TcTr.message.QuoteMessage quote, Builder.BackTestSettings item)
        {
            if (testItem == item && quote != null)
                Chart.newQuote(quote);
        }
        /// <summary>
        /// The chart data is always cleared. When chart updates are suspended, the method stops
        /// there. Otherwise the tools are cleared, the chart is reset, and a non-Metastock current
        /// module gets the app context back. backTester must be set.
        /// </summary>
        public void RestartBacktest()
        {
            Chart.ClearData();

            if (TcTr.util.Utils.IsChartUpdateSuspended)
                return;

            Chart.OrdersRenderer.RemoveAllTools();
            Chart.Reset(true, false);

            if (backTester.CurrentModule != null && ((Scripting.ScriptIndicator)backTester.CurrentModule).GetProjectType() != Runtime.Shared.ProjectType.Metastock)
                Chart.AppContext = Charting.AppContext.Instance;
        }
        private void OnBacktestStarted(object sender, EventArgs e)
        {
            RestartBacktest();
        }
        /// <summary>
        /// Without visualization, the chart never received the bars during the run, so populate
        /// reloads it in full. With visualization, or with no perform items at all, a redraw and a
        /// tool refresh are enough.
        /// </summary>
        private void OnBacktestFinished(object sender, EventArgs e)
        {
            if (TcTr.util.Utils.IsChartUpdateSuspended)
                return;

            Chart.AppContext = Charting.AppContext.Instance;

            try {
                if (null != CurrentPerformItems && !CurrentPerformItems.VisualizeBacktesting)
                {
                    if (null != testItem && testItem.PerformItems != null)
                        populate();
                }
                else if (null != testItem && testItem.PerformItems != null)
                {
                    Chart.RequestRedraw();
                    RepopulateTools();
                }
            }
            catch
            {
            }
        }
        #endregion [Методы - Events OnEvent]

        #region [Методы - Functions isAvailable]
        /// <summary>
        /// isFillingSymbols stops OnInstrumentSelected from reacting while the combo is refilled.
        /// Entries come from the test item's distinct symbol descriptions or, failing that, from
        /// the perform items' instruments. Any exception leaves the list as filled so far, and the
        /// flag is still reset.
        /// </summary>
        public void RefreshInstrumentList()
        {
            isFillingSymbols = true;
            try
            {
                if (symbolComboBox != null)
                {
                    symbolComboBox.Items.Clear();

                    if (null != testItem)
                    {
                        symbolComboBox.Items.AddRange(testItem.DescribeSymbols().Distinct().ToArray());

                        // Indices up to Count-2 are accepted, so the mapped slot always lies
                        // within the combo.
                        if (testItem.SymbolIndex + 1 < symbolComboBox.Items.Count)
                        {
                            // Combo slot 0 stands for SymbolIndex -1. For example, SymbolIndex 2
                            // selects slot 3, which needs at least four entries. Otherwise the
                            // selection is left as it is.
                            if (testItem.SymbolIndex == -1)
                                symbolComboBox.SelectedIndex = 0;
                            else
                                symbolComboBox.SelectedIndex = testItem.SymbolIndex + 1;
                        }
                    }
                    else if (CurrentPerformItems != null)
                    {
                        var indCPI = CurrentPerformItems as Performance.IAccountPerformItems;
                        if (indCPI != null)
                        {
                            if (indCPI.Instruments != null)
                            {
                                // On the first fill, the selected instrument is looked up from the
                                // script indicator's instrument description.
                                if (selectedInstrument == null)
                                    selectedInstrument = ((App.DataSource.InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument((indCPI as Indicators.ScriptIndicator).InstrumentDescription);

                                string comboboxText = null;
                                int idx = 0;
                                List<TrCCI.InstrumentDescription> inst =
                                    new List<TrCCI.InstrumentDescription>();
                                inst.AddRange(indCPI.Instruments);
                                for (int i = 0; i < inst.Count; i++)
                                {
                                    comboboxText = inst[i].InstrumentName;

                                    // Instruments are deduplicated by display name, and the first
                                    // instrument with a given name wins.
                                    if (symbolComboBox.Items.ToArray().Where(
                                            x => (x as TcTr.util.Utils.ComboItem).Text == comboboxText).Count() == 0)
                                    {
                                        symbolComboBox.Items.Add(new TcTr.util.Utils.ComboItem(comboboxText, inst[i]));

                                        // idx takes the position of the entry just added to the
                                        // combo, not its position in inst.
                                        if (inst[i] == selectedInstrument.InstrumentDescription)
                                            idx = symbolComboBox.Items.Count - 1;
                                    }
                                }

                                // If the selected instrument was not among the entries added, slot
                                // 0 is selected.
                                symbolComboBox.SelectedIndex = idx;
                            }
                        }
                    }

                    // A single entry leaves nothing to choose, so the combo is hidden.
                    symbolComboBox.Visible = symbolComboBox.Items.Count > 1;
                }
            }
            catch { return; }
            finally
            {
                isFillingSymbols = false;
            }
        }
        /// <summary>
        /// The instruments-changed handler. It queues a refresh on the chart's thread, and the
        /// refresh is dropped if the chart's handle is not created yet.
        /// </summary>
        private void ScheduleInstrumentListRefresh()
        {
            if (Chart != null && Chart.Created)
            {
                Chart.BeginInvoke(new RefreshHandler(RefreshInstrumentList));
            }
        }
        #endregion [Методы - Functions isAvailable]

        #region [Методы - Functions Callback]
        /// <summary>
        /// valueOnNull is 1 when an item first appears and 2 when the item is cleared. Replacing
        /// one item with another gives 0. With onlyAssign, the perform items are left as they were.
        /// If no UI control is found, nothing beyond the assignment runs.
        /// </summary>
        public void SetTestItem(Builder.BackTestSettings value, bool onlyAssign)
        {
            int valueOnNull = 0;
            if (testItem == null && value != null)
                valueOnNull = 1;
            else if (testItem != null && value == null)
                valueOnNull = 2;

            testItem = value;

            if (!onlyAssign)
                CurrentPerformItems = testItem != null ? testItem.PerformItems : null;

            Control ctrl = this;
            // Before this panel is created, its BeginInvoke cannot be used, so a shared UI-thread
            // control queues the callbacks instead.
            if (!Created) ctrl = Bindings2.ComboBoxHelper.UiThreadControl;

            if (ctrl != null)
            {
                if (valueOnNull == 2)
                    ctrl.BeginInvoke(new RefreshHandler(OnTestItemCleared));
                else if (valueOnNull == 1)
                    ctrl.BeginInvoke(new RefreshHandler(OnTestItemAssigned));

                // The refresh is only queued. The chart reset and indicator loading below run
                // first, on the calling thread.
                ctrl.BeginInvoke(new RefreshHandler(RefreshInstrumentList));

                if (testItem != null)
                {
                    Chart.Reset(true, false);
                    // Indicators from the strategy's template take precedence over the item's own
                    // indicator info.
                    if (testItem.Strategy != null && testItem.Strategy.Template != null)
                        LoadIndicatorsFromXml(testItem.Strategy.Template.IndicatorsInfo);
                    else if (testItem.IndicatorsInfo != null)
                        LoadIndicatorsFromXml(testItem.IndicatorsInfo);
                }
            }
        }
        private void OnTestItemCleared()
        {
        }
        private void OnTestItemAssigned()
        {
        }
        /// <summary>
        /// Ignored during a refill. With a test item, the combo slot minus one becomes SymbolIndex
        /// (slot 0 gives -1), the builder is marked dirty and tools are queued for the next tick.
        /// Without a test item, the chart switches to the picked instrument and reloads.
        /// </summary>
        public void OnInstrumentSelected(object sender, EventArgs e)
        {
            if (isFillingSymbols) return;
            if (testItem != null)
            {
                testItem.SymbolIndex = symbolComboBox.SelectedIndex - 1;
                Builder.BuilderManager.Instance.UpdateChartForItem(testItem, true);
                Builder.BuilderManager.Instance.GetMainForm().IsDirty = true;
                chartUpdatePending = true;
            }
            else
            {
                selectedInstrument = ((App.DataSource.InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument((TrCCI.InstrumentDescription)(symbolComboBox.SelectedItem as TcTr.util.Utils.ComboItem).value);
                Chart.Options.UseSelectedInstrument = true;
                Chart.ViewSettings.Instrument = selectedInstrument;
                Chart.ReloadChart(false, false, false);
            }
        }
        /// <summary>
        /// Consumes the pending flag set by OnInstrumentSelected, so tools are repopulated at most
        /// once per selection.
        /// </summary>
        private void OnChartRefreshTick(object sender, EventArgs e)
        {
            if (chartUpdatePending)
            {
                chartUpdatePending = false;
                RepopulateTools();
            }
        }
        private void RepopulateTools()
        {
            Chart.OrdersRenderer.RepopulateTools();
            Chart.RequestRedraw();
        }
        /// <summary>
        /// False when there are no perform items. Otherwise the comparison uses performItems cast
        /// to IAccountPerformItems, which is null when performItems does not implement it.
        /// </summary>
        private bool IsCurrentPerformItems(Object obj)
        {
            if (performItems == null)
                return false;

            return App.Panels.EqualityHelper.AreEqual(performItems as Performance.IAccountPerformItems, obj);
        }
        #endregion [Методы - Functions Callback]

        /// <summary>
        /// On KeyDown
        /// </summary>
        /// <param name="e">EventArgs.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // F5 is kept from the base while the builder is running and an app context exists. All
            // other keys pass through.
            var currentProfile = Charting.AppContext.Instance;
            if (currentProfile != null && Builder.BuilderManager.IsRunning && e.KeyCode == Keys.F5) return;
            base.OnKeyDown(e);
        }

        #region Indicators

        /// <summary>
        /// False for a null indicator. Otherwise it returns whether the chart accepted the
        /// indicator.
        /// </summary>
        public bool AddIndicatorToTester(Indicators.ScriptIndicator indicator)
        {
            return indicator != null && Chart.AddIndicator(indicator, false, true, true, false);
        }

        /// <summary>
        /// GetElementsByTagName finds indicator elements at any depth. A script module found by
        /// name receives its parameters as PropertyItems. Any other name is built as a built-in
        /// indicator from the parameter values. An exception ends the loop silently, and indicators
        /// already added stay on the chart.
        /// </summary>
        public void LoadIndicatorsFromXml(XmlElement IndicatorsInfo)
        {
            try
            {
                if (IndicatorsInfo == null)
                {
                    return;
                }

                XmlNodeList allIndicators = IndicatorsInfo.GetElementsByTagName("indicator");

                // Built-in and script indicators alike: both are the program's Indicators.IScriptItem.
                List<Indicators.IScriptItem> inds =
                    new List<Indicators.IScriptItem>();
                for (int iC = 0; iC < allIndicators.Count; iC++)
                {
                    XmlNodeList parms = allIndicators[iC].ChildNodes;
                    XmlNode name = allIndicators[iC].Attributes["name"];
                    string nam = "";
                    if (name != null)
                    {
                        nam = name.Value.Trim();
                    }

                    Indicators.ScriptIndicator act = null;

                    act = FindIndicatorModule(nam, global::Charting.UserSession.Current);
                    if (act == null)
                    {
                        Indicators.IScriptItem ind = null;
                        if (parms != null)
                        {
                            object[] argums = new object[parms.Count];
                            if (argums != null)
                            {
                                for (int iP = 0; iP < argums.Length; iP++)
                                {
                                    PropertyItem rdr = new PropertyItem(parms[iP]);
                                    argums[iP] = rdr.Value;
                                }
                                // When no indicator comes back for the name and values, nothing is
                                // added for this element.
                                ind = Indicators.IndicatorBase.Create(nam, argums);
                            }
                        }

                        if (ind != null)
                        {
                            inds.Add(ind);
                            Chart.AddIndicator(ind as Indicators.IndicatorBase);
                        }
                    }
                    else
                    {
                        ArrayList argums = new ArrayList();
                        for (int iP = 0; iP < parms.Count; iP++)
                        {
                            argums.Add(new PropertyItem(parms[iP]));
                        }

                        act.callBack(argums);
                        inds.Add(act as Indicators.IScriptItem);

                        Chart.AddIndicator(act, false, true, true, false);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns null for an empty name. Otherwise the lookup goes by name, then by name as C#.
        /// For a rooted path it then tries the file name without extension, looked up or loaded as
        /// Metastock; for example, C:\x\Trend.mts is tried as Trend. A result that is not a
        /// ScriptIndicator comes back as null.
        /// </summary>
        public static Indicators.ScriptIndicator FindIndicatorModule(string nam, ApplicationHost quoteListenerController)
        {
            if (string.IsNullOrEmpty(nam))
            {
                return null;
            }

            ProjectModel.ErrorReporter module = quoteListenerController.GetIndicatorModule(nam); // the module the lookup returns; narrowed by the last line

            if (module == null)
                module = quoteListenerController.GetIndicatorModule(nam, Runtime.Shared.ProjectType.CSharp);

            if (module == null && System.IO.Path.IsPathRooted(nam))
            {
                var name = System.IO.Path.GetFileNameWithoutExtension(nam);

                module = quoteListenerController.GetIndicatorModule(name);
                if (module == null)
                    module = quoteListenerController.GetModuleLoader().LoadByName(name, Runtime.Shared.ProjectType.Metastock);
            }

            return module as Indicators.ScriptIndicator;
        }
        #endregion
        /// <summary>
        /// An override must still install a FilteredTradeSource, because the CurrentPerformItems
        /// setter casts the order entry to that type.
        /// </summary>
        protected virtual void InitTradingToolsRenderer(Charting.AppContext app)
        {
            Chart.OrdersRenderer.OrderEntry = new FilteredTradeSource(app, Chart.OrdersRenderer);
            Chart.OrdersRenderer.OrderEntry.AttachContext((Charting.AppContext)Charting.AppContext.Instance);
        }

        /// <summary>
        /// Each read builds a new list with ten buttons, plus the indicator and range buttons in
        /// read-only mode.
        /// </summary>
        protected override List<App.Panels.AdvancedChartPanel2.AdvancedChartToolbarButtonsType> ForbiddenButtons
        {
            get
            {
                List<AdvancedChartToolbarButtonsType> forbiddenButtons = new List<AdvancedChartToolbarButtonsType>();
                forbiddenButtons.Add(AdvancedChartToolbarButtonsType.Lookup);
                forbiddenButtons.Add(AdvancedChartToolbarButtonsType.Overlay);
                forbiddenButtons.Add(AdvancedChartToolbarButtonsType.oe);
                forbiddenButtons.Add(AdvancedChartToolbarButtonsType.TFS);
                forbiddenButtons.Add(AdvancedChartToolbarButtonsType.drawing);
                forbiddenButtons.Add(AdvancedChartToolbarButtonsType.lastDateSelector);
                forbiddenButtons.Add(AdvancedChartToolbarButtonsType.AnalyseTools);
                forbiddenButtons.Add(AdvancedChartToolbarButtonsType.AccountLookup);
                forbiddenButtons.Add(AdvancedChartToolbarButtonsType.mouseTrade);
                forbiddenButtons.Add(AdvancedChartToolbarButtonsType.templateList);
                if (TcTr.util.Utils.IsReadOnlyMode)
                {
                    forbiddenButtons.Add(AdvancedChartToolbarButtonsType.indicator);
                    forbiddenButtons.Add(AdvancedChartToolbarButtonsType.range);
                }

                return forbiddenButtons;
            }
        }

        /// <summary>
        /// Refills the combo at once, on the calling thread.
        /// </summary>
        private void UpdateInstrumentList()
        {
            RefreshInstrumentList();
        }

    }
}
