using System;
using System.Collections;
using System.Linq;
using Charting;
using Tests.Connect006;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class AutoTradingPanelTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public AutoTradingPanelTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The trading system list (tools menu, AUTOTRADINGPANEL) is the auto-trading panel the panel factory makes, and
        /// its rows follow the trade manager's strategies: a strategy attached to the manager gets a row and becomes the
        /// selected one, and loses its row when the manager removes it.
        /// </summary>
        [Fact]
        public void TradingSystemListFollowsTheTradeManagersStrategies()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TradingDataManager manager = TradeApplication.Instance.TradeManager;
            // The control the panels send their UI work to (the main window, in the program): one of this thread.
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            var panel = (App.AutoTrading.AutoTradingPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("AUTOTRADINGPANEL");
            var strategy = new Indicators.CustomColumnFactory();
            try
            {
                Assert.Equal(0, panel.PositionStore.Rows.Count);
                manager.ChangeStrategy(strategy, ItemAction.Add, ChangeType.All);
                Assert.Single(panel.PositionStore.Rows);
                Assert.Same(strategy, ((App.Panels.AutoTradingItem)panel.PositionStore.Rows[0].Item).Strategy);
                Assert.Same(strategy, panel.CurrentStrategy);

                manager.skipRemoveConfirm = true;
                manager.ChangeStrategy(strategy, ItemAction.Remove, ChangeType.All);
                Assert.Empty(panel.PositionStore.Rows);
            }
            finally
            {
                manager.skipRemoveConfirm = false;
                panel?.destroy();
                panel?.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The remove button of a strategy's row, pressed while another strategy is the selected one, asks about and
        /// removes the strategy of that row; the selected one stays.
        /// </summary>
        [Fact]
        public void RemoveButtonOfARowRemovesThatRowsStrategy()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TradingDataManager manager = TradeApplication.Instance.TradeManager;
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            var panel = (App.AutoTrading.AutoTradingPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("AUTOTRADINGPANEL");
            var selected = new Indicators.CustomColumnFactory();
            var clicked = new Indicators.CustomColumnFactory();
            // The user answers the confirmation with Yes.
            var user = new System.Windows.Forms.Timer { Interval = 200 };
            user.Tick += (s, e) => { foreach (OrderEntry2.AdvancedMessageBox box in System.Windows.Forms.Application.OpenForms.OfType<OrderEntry2.AdvancedMessageBox>().ToList()) box.DialogResult = System.Windows.Forms.DialogResult.Yes; };
            try
            {
                manager.ChangeStrategy(selected, ItemAction.Add, ChangeType.All);
                manager.ChangeStrategy(clicked, ItemAction.Add, ChangeType.All);
                Assert.Same(selected, panel.CurrentStrategy);
                int row = Enumerable.Range(0, panel.PositionStore.Rows.Count).Single(i => ((App.Panels.AutoTradingItem)panel.PositionStore.Rows[i].Item).Strategy == clicked);
                user.Start();
                // Cell 4 of a row is its remove button.
                typeof(App.AutoTrading.AutoTradingPanel).GetMethod("OnCellClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(panel, new object[] { panel.PositionStore, 4, row });
                Assert.Same(selected, ((App.Panels.AutoTradingItem)Assert.Single(panel.PositionStore.Rows).Item).Strategy);
            }
            finally
            {
                user.Dispose();
                manager.skipRemoveConfirm = true;
                foreach (var strategy in new[] { selected, clicked })
                    manager.ChangeStrategy(strategy, ItemAction.Remove, ChangeType.All);
                manager.skipRemoveConfirm = false;
                panel?.destroy();
                panel?.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The auto trader's job: a strategy written against TradeApi.Trading, compiled by the program's compiler, added
        /// on the demo account (the add dialog's steps) and started: its limit and market orders reach the stand-in and
        /// come back as the strategy's own working order and position, and the market order's fill is listed in the strategy's
        /// order book (the order history the data cache makes of the fill). Stopped, its amount changed (the properties
        /// popup's apply) and started again, it trades the new amount.
        /// </summary>
        [Fact]
        public void TradeApiStrategyTradesOnTheDemoAccountAndTakesItsChangedParameter()
        {
            string library = CompileLiveStrategy();
            DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
            TradingDataManager manager = TradeApplication.Instance.TradeManager;
            var registry = new ProjectModel.ProjectRegistry();
            registry.LoadFile(library, false);
            var entry = (ProjectModel.ProjectEntry)registry.GetItem(library, Runtime.Shared.ProjectType.Strategy);
            Indicators.CustomColumnFactory strategy = Indicators.CustomColumnFactory.Load(entry.FileName, entry.Document);
            // The started and stopped notices go to message windows over the active workspace (the main window's, in the program).
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            TalnoNor.Workspaces.Workspace workspace = null;
            if (workspaces.ActiveWorkspace == null)
            {
                workspaces.AddNewWorkspace();
                workspace = workspaces.ActiveWorkspace;
            }
            // The user's order confirmation is off, as a strategy that trades on its own runs.
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
            // The control the program's UI work goes to (the main window, in the program): one of this thread, whose
            // messages the waits below handle.
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            try
            {
                strategy.Mode = Indicators.CustomColumnFactory.ModeOff;
                strategy.InstrumentDescription = cache.Instruments.GetByDescriptionOrDefault(null).InstrumentDescription;
                com.TalnoNor.Trading.cache.Account account = cache.GetCurrentUser().Account;
                strategy.callBack(new ArrayList { new DynProperty("Account", new System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> { account }, 57, "property.appearance") });
                Assert.True(manager.AttachStrategy(strategy, strategy.InstrumentDescription, strategy.Period, strategy.TimeFrameInfo.HistoryType));

                App.AutoTrading.AutoTradingPanel.RunStrategy(strategy);
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { System.Windows.Forms.Application.DoEvents(); return OwnTrading(cache, strategy, 1); }), "no own order and position of 1: " + State(strategy));
                // The market order's fill comes back as order history and is listed in the strategy's order book (read as a
                // copy, as the program's backtest result reads it: the data cache's thread adds to it meanwhile).
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => strategy.OrderBookMessages.ToArray().Any(h => h.OrderType == 10031 && h.Event == LorbeVik.Cache.Orders.OrderExecutionType.FILLED && strategy.IsOwnOrder(h.OrderNumber))), "the fill is not in the order book");

                App.AutoTrading.AutoTradingPanel.StartStrategy(strategy);
                Assert.Equal(Indicators.CustomColumnFactory.ModeOff, strategy.Mode);
                ArrayList properties = App.AutoTrading.AutoTradingPanel.GetStrategyProperties(strategy);
                properties.OfType<DynProperty>().Single(p => p.Name.EndsWith("Amount")).Value = 3;
                App.AutoTrading.AutoTradingPanel.ApplyStrategyProperties(strategy, properties);
                App.AutoTrading.AutoTradingPanel.RunStrategy(strategy);
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { System.Windows.Forms.Application.DoEvents(); return OwnTrading(cache, strategy, 3); }), "no own order of 3 after the change: " + State(strategy));
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                strategy.Mode = Indicators.CustomColumnFactory.ModeOff;
                manager.skipRemoveConfirm = true;
                manager.ChangeStrategy(strategy, ItemAction.Remove, ChangeType.All);
                manager.skipRemoveConfirm = false;
                foreach (App.ConnectionSetup.ConfirmationScreen notice in App.ConnectionSetup.ConfirmationScreen.OpenScreens.ToList())
                    notice.Dispose();
                App.ConnectionSetup.ConfirmationScreen.OpenScreens.Clear();
                if (workspace != null)
                    workspaces.CloseWorkspace(workspace, false);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A parameter changed in the strategy's properties window (a row's properties button): its second tab lists the
        /// strategy's inputs, and none of the strategy's hidden settings; the input set there and applied is the
        /// strategy's.
        /// </summary>
        [Fact]
        public void AnInputChangedInThePropertiesWindowIsTheStrategys()
        {
            string library = CompileLiveStrategy();
            Tests.Core018.PositionTests.Connect(server.Address);
            var registry = new ProjectModel.ProjectRegistry();
            registry.LoadFile(library, false);
            var entry = (ProjectModel.ProjectEntry)registry.GetItem(library, Runtime.Shared.ProjectType.Strategy);
            Indicators.CustomColumnFactory strategy = Indicators.CustomColumnFactory.Load(entry.FileName, entry.Document);
            string[] inputs = null;
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            // The user in the window: opens the inputs tab, sets the amount to 3 and presses Apply.
            var user = new System.Windows.Forms.Timer { Interval = 200 };
            user.Tick += (s, e) =>
            {
                foreach (App.ConnectionSetup.StrategyPropertiesForm form in System.Windows.Forms.Application.OpenForms.OfType<App.ConnectionSetup.StrategyPropertiesForm>().ToList())
                {
                    user.Stop();
                    var tabs = (com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip)form.Controls.Find("tabStrip", true).Single();
                    tabs.SelectedTabIndex = 1;
                    var inputPanel = tabs.SelectedTabItem.AttachedControl;
                    // Each editor's label is named after its property.
                    inputs = AllControls(inputPanel).Where(c => c.Name.EndsWith(".label")).Select(c => c.Name.Substring(0, c.Name.Length - ".label".Length)).ToArray();
                    System.Windows.Forms.Control amount = AllControls(inputPanel).Single(c => c.Name.EndsWith("Amount"));
                    AllControls(amount).OfType<com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric>().Single().Value = 3;
                    ((com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton)form.Controls.Find("applyButton", true).Single()).PerformClick();
                }
            };
            try
            {
                user.Start();
                App.ConnectionSetup.StrategyPropertiesForm.Show(strategy, System.Drawing.Point.Empty, null);
                Assert.Equal(new[] { "Amount" }, inputs.Select(n => n.Substring(n.LastIndexOf('.') + 1)));
                Assert.Equal(3, Convert.ToInt32(strategy.Properties.OfType<DynProperty>().Single(p => p.Name.EndsWith("Amount")).Value));
            }
            finally
            {
                user.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static System.Collections.Generic.IEnumerable<System.Windows.Forms.Control> AllControls(System.Windows.Forms.Control parent)
        {
            foreach (System.Windows.Forms.Control child in parent.Controls)
            {
                yield return child;
                foreach (System.Windows.Forms.Control inner in AllControls(child))
                    yield return inner;
            }
        }

        /// <summary>
        /// Reload of a changed strategy: when the library of a listed strategy changes in the strategies folder, the
        /// trade manager marks the strategy for reload (which enables the panel's update entry). The row menu's update,
        /// applied, puts a copy built from the changed library in its place, stopped as the running one was, and the
        /// copy started trades on the demo account.
        /// </summary>
        [Fact]
        public void AStrategyWhoseLibraryChangesIsReloadedStoppedAndRunsAgain()
        {
            string library = CompileLiveStrategy();
            DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
            TradingDataManager manager = TradeApplication.Instance.TradeManager;
            System.IO.Directory.CreateDirectory(AppConfig.MyScriptsStrategiesFolder);
            string path = System.IO.Path.Combine(AppConfig.MyScriptsStrategiesFolder, "Reload" + Guid.NewGuid().ToString("N") + ".dll");
            System.IO.File.Copy(library, path);
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            TalnoNor.Workspaces.Workspace workspace = null;
            if (workspaces.ActiveWorkspace == null)
            {
                workspaces.AddNewWorkspace();
                workspace = workspaces.ActiveWorkspace;
            }
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            var panel = (App.AutoTrading.AutoTradingPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("AUTOTRADINGPANEL");
            // Answers the update's question with Apply.
            var apply = new System.Windows.Forms.Timer { Interval = 200 };
            apply.Tick += (s, e) => { foreach (OrderEntry2.AdvancedMessageBox box in System.Windows.Forms.Application.OpenForms.OfType<OrderEntry2.AdvancedMessageBox>().ToList()) box.DialogResult = System.Windows.Forms.DialogResult.OK; };
            Indicators.CustomColumnFactory strategy = null;
            try
            {
                manager.ModuleStore.LoadFile(path, false);
                ProjectModel.ProjectEntry entry = manager.ModuleStore.FindByKey(path, Runtime.Shared.ProjectType.Strategy);
                strategy = Indicators.CustomColumnFactory.Load(entry.FileName, entry.Document);
                strategy.Mode = Indicators.CustomColumnFactory.ModeOff;
                strategy.InstrumentDescription = cache.Instruments.GetByDescriptionOrDefault(null).InstrumentDescription;
                strategy.callBack(new ArrayList { new DynProperty("Account", new System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> { cache.GetCurrentUser().Account }, 57, "property.appearance") });
                // The events of the copy above pass before the strategy is listed.
                System.Threading.Thread.Sleep(1000);
                Assert.True(manager.AttachStrategy(strategy, strategy.InstrumentDescription, strategy.Period, strategy.TimeFrameInfo.HistoryType));
                App.AutoTrading.AutoTradingPanel.RunStrategy(strategy);
                Assert.False(strategy.NeedsReload);

                System.IO.File.Copy(library, path, true);
                // A change event that comes while the copy is still being written finds a part of the file, which the module
                // store skips; the file's time is set again now and then, so a later event finds it whole.
                int polls = 0;
                Assert.True(Tests.Core018.PositionTests.WaitFor(() =>
                {
                    if (!strategy.NeedsReload && ++polls % 20 == 0)
                        System.IO.File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
                    return strategy.NeedsReload;
                }), "not marked for reload");
                Assert.Same(strategy, panel.CurrentStrategy);
                apply.Start();
                panel.ItemsMenu.Items.OfType<System.Windows.Forms.ToolStripMenuItem>().Single(i => i.Text == Localization2.Translate("panel.AutoTradingItem.update")).PerformClick();
                apply.Stop();

                Indicators.CustomColumnFactory reloaded = manager.StrategyList.Single();
                Assert.NotSame(strategy, reloaded);
                strategy = reloaded;
                Assert.Equal(Indicators.CustomColumnFactory.ModeOff, reloaded.Mode);
                App.AutoTrading.AutoTradingPanel.RunStrategy(reloaded);
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { System.Windows.Forms.Application.DoEvents(); return OwnTrading(cache, reloaded, 1); }), "the reloaded strategy does not trade: " + State(reloaded));
            }
            finally
            {
                apply.Dispose();
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                if (strategy != null)
                {
                    strategy.Mode = Indicators.CustomColumnFactory.ModeOff;
                    manager.skipRemoveConfirm = true;
                    manager.ChangeStrategy(strategy, ItemAction.Remove, ChangeType.All);
                    manager.skipRemoveConfirm = false;
                }
                panel.destroy();
                panel.Dispose();
                foreach (App.ConnectionSetup.ConfirmationScreen notice in App.ConnectionSetup.ConfirmationScreen.OpenScreens.ToList())
                    notice.Dispose();
                App.ConnectionSetup.ConfirmationScreen.OpenScreens.Clear();
                if (workspace != null)
                    workspaces.CloseWorkspace(workspace, false);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                System.IO.File.Delete(path);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// After a restart: a strategy running when the program closed (saved with its mode on) is listed again at the
        /// next start (the session's recovery reads the saved strategies) and runs: it is initialized and trades.
        /// </summary>
        [Fact]
        public void AStrategyRunningAtExitRunsAgainAfterARestart()
        {
            string library = CompileLiveStrategy();
            DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
            TradingDataManager manager = TradeApplication.Instance.TradeManager;
            System.IO.Directory.CreateDirectory(AppConfig.MyScriptsStrategiesFolder);
            string path = System.IO.Path.Combine(AppConfig.MyScriptsStrategiesFolder, "Restart" + Guid.NewGuid().ToString("N") + ".dll");
            System.IO.File.Copy(library, path);
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            TalnoNor.Workspaces.Workspace workspace = null;
            if (workspaces.ActiveWorkspace == null)
            {
                workspaces.AddNewWorkspace();
                workspace = workspaces.ActiveWorkspace;
            }
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            Indicators.CustomColumnFactory strategy = null;
            try
            {
                manager.ModuleStore.LoadFile(path, false);
                ProjectModel.ProjectEntry entry = manager.ModuleStore.FindByKey(path, Runtime.Shared.ProjectType.Strategy);
                Indicators.CustomColumnFactory saved = Indicators.CustomColumnFactory.Load(entry.FileName, entry.Document);
                saved.InstrumentDescription = cache.Instruments.GetByDescriptionOrDefault(null).InstrumentDescription;
                saved.callBack(new ArrayList { new DynProperty("Account", new System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> { cache.GetCurrentUser().Account }, 57, "property.appearance") });
                Assert.True(manager.AttachStrategy(saved, saved.InstrumentDescription, saved.Period, saved.TimeFrameInfo.HistoryType));
                // The program closes (its strategies saved) and starts again: the strategies are read from the file.
                manager.SaveStrategies();
                manager.skipRemoveConfirm = true;
                manager.ChangeStrategy(saved, ItemAction.Remove, ChangeType.All);
                manager.skipRemoveConfirm = false;
                typeof(TradingDataManager).GetField("strategiesLoaded", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
                Recovery.RecoveryService.StartRecovery();

                strategy = manager.StrategyList.Single();
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { System.Windows.Forms.Application.DoEvents(); return strategy.IsStarted; }), "the restored strategy is not initialized");
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { System.Windows.Forms.Application.DoEvents(); return OwnTrading(cache, strategy, 1); }), "the restored strategy does not trade: " + State(strategy));
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                if (strategy != null)
                {
                    strategy.Mode = Indicators.CustomColumnFactory.ModeOff;
                    manager.skipRemoveConfirm = true;
                    manager.ChangeStrategy(strategy, ItemAction.Remove, ChangeType.All);
                    manager.skipRemoveConfirm = false;
                }
                foreach (App.ConnectionSetup.ConfirmationScreen notice in App.ConnectionSetup.ConfirmationScreen.OpenScreens.ToList())
                    notice.Dispose();
                App.ConnectionSetup.ConfirmationScreen.OpenScreens.Clear();
                if (workspace != null)
                    workspaces.CloseWorkspace(workspace, false);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                System.IO.File.Delete(path);
                System.IO.File.Delete(AppConfig.ScriptsFilePath);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The builder's start of a strategy (the editor's run request: the module's strategy set up in the setup dialog,
        /// its mode on, and attached to the session's data manager): the strategy is initialized as the auto trader's start
        /// initializes it, and trades on the demo account chosen in the dialog.
        /// </summary>
        [Fact]
        public void AStrategyStartedFromTheBuilderIsInitializedAndTrades()
        {
            string library = CompileLiveStrategy();
            DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
            TradingDataManager manager = TradeApplication.Instance.TradeManager;
            System.IO.Directory.CreateDirectory(AppConfig.MyScriptsStrategiesFolder);
            string path = System.IO.Path.Combine(AppConfig.MyScriptsStrategiesFolder, "Builder" + Guid.NewGuid().ToString("N") + ".dll");
            System.IO.File.Copy(library, path);
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            TalnoNor.Workspaces.Workspace workspace = null;
            if (workspaces.ActiveWorkspace == null)
            {
                workspaces.AddNewWorkspace();
                workspace = workspaces.ActiveWorkspace;
            }
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            // The user in the setup dialog: picks the demo account and presses OK (which hands the edited properties to the strategy).
            var setup = new System.Windows.Forms.Timer { Interval = 200 };
            setup.Tick += (s, e) =>
            {
                foreach (App.Binding.PropertiesForm form in System.Windows.Forms.Application.OpenForms.OfType<App.Binding.PropertiesForm>().ToList())
                {
                    ArrayList edited = form.SettingsSource.Properties;
                    DynProperty.FindProperty(edited, "Account").Value = new System.Collections.Generic.List<com.TalnoNor.Trading.cache.Account> { cache.GetCurrentUser().Account };
                    form.SettingsSource.callBack(edited);
                    form.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
            };
            Indicators.CustomColumnFactory strategy = null;
            try
            {
                manager.ModuleStore.LoadFile(path, false);
                if (Builder.BuilderManager.Instance == null)
                    Builder.BuilderManager.Startup();
                var module = new App.Scripting.ScriptModule(Builder.BuilderManager.Instance.Solution, "LiveRoundTrip", Runtime.Shared.ProgramLanguage.CSharp);
                var symbol = cache.Instruments.GetByDescriptionOrDefault(null).InstrumentDescription;
                setup.Start();
                typeof(Builder.BuilderManager).GetMethod("OnRunStrategyRequested", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(null, new object[] { new object[] { module, symbol, 1 }, EventArgs.Empty });
                setup.Stop();

                strategy = manager.StrategyList.Single();
                Assert.Equal(Indicators.CustomColumnFactory.ModeOn, strategy.Mode);
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => strategy.IsStarted), "the strategy started from the builder is not initialized");
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => { System.Windows.Forms.Application.DoEvents(); return OwnTrading(cache, strategy, 1); }), "the strategy started from the builder does not trade: " + State(strategy));
            }
            finally
            {
                setup.Dispose();
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                if (strategy != null)
                {
                    strategy.Mode = Indicators.CustomColumnFactory.ModeOff;
                    manager.skipRemoveConfirm = true;
                    manager.ChangeStrategy(strategy, ItemAction.Remove, ChangeType.All);
                    manager.skipRemoveConfirm = false;
                }
                foreach (App.ConnectionSetup.ConfirmationScreen notice in App.ConnectionSetup.ConfirmationScreen.OpenScreens.ToList())
                    notice.Dispose();
                App.ConnectionSetup.ConfirmationScreen.OpenScreens.Clear();
                if (workspace != null)
                    workspaces.CloseWorkspace(workspace, false);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                System.IO.File.Delete(path);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// After a restart with the saved workspace: the workspace holding the auto trader, saved as the program saves it
        /// at exit and loaded as its settings are at the next start, gives back an auto trader whose embedded positions and
        /// orders panels show (their saved settings, given back to them while the layout loads, leave them shown).
        /// </summary>
        [Fact]
        public void TheAutoTradersPositionsAndOrdersPanelsShowAfterTheWorkspaceIsLoadedAgain()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            System.Windows.Forms.Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace saved = workspaces.ActiveWorkspace;
            string file = saved.FilePath;
            TalnoNor.Workspaces.Workspace restored = null;
            try
            {
                Assert.IsType<App.AutoTrading.AutoTradingPanel>(new App.Panels.AccessControl(null).OpenPanel("AUTOTRADINGPANEL"));
                workspaces.CloseWorkspace(saved, true);

                var count = new AppPaths.ConnectionField("countCUR", 1, 0, "property.hidden").ToXmlNode();
                System.Xml.XmlNode settings = count.OwnerDocument.CreateElement("workspaseMgr");
                settings.AppendChild(count);
                settings.AppendChild(new AppPaths.ConnectionField("file0", file, 3, "property.hidden").ToXmlNode());
                workspaces.WorkspaceSettings = settings;
                restored = workspaces.Workspaces.Single(w => w.FilePath == file);
                var panel = restored.PanelCollection.OfType<App.AutoTrading.AutoTradingPanel>().Single();
                restored.HostForm.Show();
                System.Windows.Forms.Application.DoEvents();

                var embedded = MarketDepthTests.Descendants(panel).Where(c => c is App.Panels.PositionsPanel || c is App.Panels.OrdersPanel).ToList();
                Assert.Equal(2, embedded.Count);
                Assert.All(embedded, c => Assert.True(c.Visible, c.GetType().Name + " hidden"));
                // The embedded panels fill on pool threads, which read the session: it ends only after they have.
                var panels = MarketDepthTests.Descendants(panel).OfType<App.Panels.ApplicationPanelBase>().ToList();
                DateTime until = DateTime.Now.AddSeconds(10);
                while (DateTime.Now < until && panels.Any(p => !p.IsPopulated))
                    System.Threading.Thread.Sleep(50);
            }
            finally
            {
                if (restored != null)
                    workspaces.CloseWorkspace(restored, true);
                System.IO.File.Delete(file);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        // What the strategy did, for a failure's message.
        private static string State(Indicators.CustomColumnFactory strategy)
        {
            return "mode " + strategy.Mode + ", account " + strategy.Account?.AccountId + ", orders sent " + strategy.OrdersSent + ", last error '" + strategy.ErrorDescription + "', quotes " + strategy.QuotesProcessed;
        }

        // Whether the strategy owns a working limit order and a position opened by its order in the cache's book (the
        // position's own id counts only once its message is bound to the strategy, which may come after the fill).
        private static bool OwnTrading(DataCache2 cache, Indicators.CustomColumnFactory strategy, double amount)
        {
            return cache.OpenOrdersCache.GetOrders(false).Any(o => o.Amount == amount && o.OrderType == 10030 && strategy.IsOwnOrder(o.PositionId))
                && cache.OpenOrdersCache.ActivePositions.Any(p => strategy.IsOwnOrder(p.OpenOrderId));
        }

        // The strategy below compiled by the program's compiler against TradeApi.dll (on a worker thread); the library.
        private static string CompileLiveStrategy()
        {
            string work = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "autotrading015-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(work);
            string source = System.IO.Path.Combine(work, "LiveRoundTrip.cs");
            System.IO.File.WriteAllText(source, LiveStrategySource);
            string programBin = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "019_RREB", "bin", "Debug"));
            var options = new BuildTools.CompileOptions(source, work, source);
            options.Outputs.Add(System.IO.Path.Combine(programBin, "RREB.exe"));
            options.Outputs.Add(System.IO.Path.Combine(programBin, "TradeApi.dll"));
            var compiled = System.Threading.Tasks.Task.Run(() => new BuildTools.ExternalCompiler().CompileAssemblyAsync(options)).GetAwaiter().GetResult();
            Assert.True(compiled.Item1, string.Join("; ", compiled.Item2.Select(e => e.Message)));
            return System.IO.Path.Combine(work, "LiveRoundTrip.dll");
        }

        // At its first update after a start: a limit buy of Amount 10% under the close and a market buy of Amount.
        private const string LiveStrategySource = @"
using Runtime.Script;
using TradeApi.History;
using TradeApi.Trading;

public class LiveRoundTrip : StrategyBuilder
{
    [InputParameter(InputType.Integer, ""Amount"", 0)]
    [SimpleNumeric(1, 100)]
    public int Amount = 1;

    private bool sent;

    public override void Init()
    {
        sent = false;
    }

    public override void Update(TickStatus status)
    {
        if (sent || HistoryDataSeries == null || HistoryDataSeries.Count == 0)
            return;
        sent = true;
        double close = HistoryDataSeries.GetValue(PriceType.Close);
        PlaceOrder(new OrderRequest(OrderType.Limit, null, null, OrderSide.Buy, Amount, close * 0.9));
        PlaceOrder(new OrderRequest(OrderType.Market, null, null, OrderSide.Buy, Amount));
    }
}
";
    }
}
