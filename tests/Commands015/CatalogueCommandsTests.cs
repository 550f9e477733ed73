using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AccountLookup;
using Builder;
using Tests.Connect006;
using Xunit;

namespace Tests.Commands015
{
    /// <summary>
    /// The catalogue's commands as the main window runs them (its action registry) on a session with the stand-in
    /// server: every command a user can reach has its action; the script builder's commands and keys, its panels made
    /// by the builder (BuilderManager.CreatePanel) for a mode switch and for a saved workspace, the scripts lookup of
    /// the tools menu, the sidebar's logout; the builder's jobs (the wizard's new projects, a compile error in the
    /// errors list, a strategy's quick and visual back tests in the result panels); and the console compile's
    /// messages and the function lookup's documentation.
    /// </summary>
    public class CatalogueCommandsTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public CatalogueCommandsTests(StandInServer server)
        {
            this.server = server;
        }

        private static string Root => Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));

        /// <summary>
        /// Runs the action in an active workspace of the main window (the builder's panels dock there) with the
        /// builder started; the workspace, its panels and the builder's mode are put back after.
        /// </summary>
        private void InBuilderWorkspace(Action<TalnoNor.Workspaces.Workspace> action)
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            if (BuilderManager.Instance == null)
                BuilderManager.Startup();
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            TalnoNor.Workspaces.Workspace added = null;
            if (workspaces.ActiveWorkspace == null)
            {
                workspaces.AddNewWorkspace();
                added = workspaces.ActiveWorkspace;
            }
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            var before = workspace.PanelList.Cast<object>().ToList();
            RssManagement.BuildMode mode = Charting.AppContext.Instance.BuildMode;
            // The control the panels send their UI work to (the main window, in the program): one of this thread.
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            try
            {
                action(workspace);
            }
            finally
            {
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                Charting.AppContext.Instance.BuildMode = mode;
                foreach (App.Panels.ApplicationPanelBase panel in workspace.PanelList.Cast<object>().Except(before).OfType<App.Panels.ApplicationPanelBase>().ToList())
                {
                    workspace.RemovePanel(panel);
                    panel.Dispose();
                }
                if (added != null)
                    workspaces.CloseWorkspace(added, false);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The builder's Ctrl+B, pressed in a builder panel, goes through the main window's hotkeys to the builder's keys
        /// and sends the back-testing mode command: the builder is in that mode and the mode's panels (the back tester's
        /// chart, its performance and trade lists) are in the workspace, made by the builder.
        /// </summary>
        [Fact]
        public void BacktestingModeKeyShowsTheModesPanels()
        {
            ActionRegistry previous = ActionRegistry.ActionDispatcher;
            ActionRegistry.ActionDispatcher = new ActionRegistry(null);
            try
            {
                InBuilderWorkspace(workspace =>
                {
                    using (var output = (App.Panels.ApplicationPanelBase)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("BUILDEROUTPUTPANEL"))
                    {
                        var key = new KeyEventArgs(Keys.Control | Keys.B);
                        Screens.MainForm.ProcessHotkey(Screens.MainForm.Instance.Docking.ActiveWorkspace, key, output);
                        Assert.True(key.Handled);
                    }

                    Assert.Equal(RssManagement.BuildMode.Backtesting, Charting.AppContext.Instance.BuildMode);
                    Assert.Contains(workspace.PanelList.Cast<object>(), p => p is BuilderPanels.BuilderBackTesterPanel);
                    Assert.Contains(workspace.PanelList.Cast<object>(), p => p is BuilderPanels.PerformancePanel);
                    Assert.Contains(workspace.PanelList.Cast<object>(), p => p is BuilderPanels.BuilderTradesHistoryPanel);
                });
            }
            finally
            {
                ActionRegistry.ActionDispatcher = previous;
            }
        }

        /// <summary>
        /// A saved workspace naming the builder's panels loads them through the panel factory, which has the builder
        /// make them (their constructors are the builder's own); a back tester loaded with no item under test
        /// re-initialises at the session start without failing, and the performance report takes its saved account
        /// selection (its data is the builder's run, not an account's) without failing.
        /// </summary>
        [Fact]
        public void WorkspaceLoadsTheBuildersPanels()
        {
            InBuilderWorkspace(workspace =>
            {
                var factory = new App.Panels.AccessControl(Charting.AppContext.Instance);
                Assert.IsType<BuilderPanels.OutputPanel>(factory.CreatePanel("BUILDEROUTPUTPANEL"));
                Assert.IsType<BuilderPanels.BuilderWatchPanel>(factory.CreatePanel("BUILDERWATCHPANEL"));
                var tester = Assert.IsType<BuilderPanels.BuilderBackTesterPanel>(factory.CreatePanel("BUILDERBACKTESTERPANEL"));
                Assert.Null(tester.testItem);
                tester.ReInitialize();
                var report = Assert.IsType<BuilderPanels.PerformancePanel>(factory.CreatePanel("BUILDERPERFORMANCEPANEL"));
                report.callBack(new System.Collections.ArrayList { new ChartStyles.PropertyItem("userSelector.SelectedUser", global::Charting.UserSession.Current.GetCurrentUser().Account.AccountId, 3, "property.hidden") });
            });
        }

        /// <summary>The tools menu's scripts server command opens the scripts lookup over every script.</summary>
        [Fact]
        public void ScriptServerCommandOpensTheScriptsLookup()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            try
            {
                new ActionRegistry(null).Execute("TOOLS_SCRIPTSERVER").GetAwaiter().GetResult();

                App.Panels.ScriptsLookupScreen lookup = Application.OpenForms.OfType<App.Panels.ScriptsLookupScreen>().LastOrDefault();
                Assert.NotNull(lookup);
                lookup.Close();
                lookup.Dispose();
            }
            finally
            {
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The scripts lookup's collapse-all menu item folds its groups and its expand-all item opens them.</summary>
        [Fact]
        public void ScriptsLookupCollapseAllFoldsAndExpandAllOpensTheGroups()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            try
            {
                new ActionRegistry(null).Execute("TOOLS_SCRIPTSERVER").GetAwaiter().GetResult();
                App.Panels.ScriptsLookupScreen lookup = Application.OpenForms.OfType<App.Panels.ScriptsLookupScreen>().LastOrDefault();
                Assert.NotNull(lookup);
                try
                {
                    var group = new App.Trees.FunctionNode("Indicators");
                    group.Children.Add(new App.Trees.FunctionNode("RSI"));
                    lookup.treeView.Nodes.Add(group);
                    Func<string, ToolStripMenuItem> item = name => (ToolStripMenuItem)typeof(App.Panels.ScriptsLookupScreen)
                        .GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(lookup);

                    item("collapseAllItem").PerformClick();
                    Assert.True(group.Collapsed, "collapse-all left the group open");
                    item("expandAllItem").PerformClick();
                    Assert.False(group.Collapsed, "expand-all left the group folded");
                }
                finally
                {
                    lookup.Close();
                    lookup.Dispose();
                }
            }
            finally
            {
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The sidebar's logout button logs a connected session out.</summary>
        [Fact]
        public void LogoutCommandDisconnectsTheSession()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            try
            {
                new ActionRegistry(null).Execute("ENVIROMENT_LOGOUT").GetAwaiter().GetResult();

                Connections.VendorConnection active = TradeHistory.TradeApplication.Instance.Connections.FirstActive;
                Assert.True(active == null || active.State == global::Connections.ConnectionState.Disconnected);
            }
            finally
            {
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The sidebar offers its logout button while the session is connected and its login button once it is not.</summary>
        [Fact]
        public void SidebarOffersLogoutWhileConnected()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            using (Form form = new Form())
            {
                var sidebar = new OrderEntry2.SidebarControl();
                form.Controls.Add(sidebar);
                form.Show();
                Func<string, Control> button = name => (Control)typeof(OrderEntry2.SidebarControl).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sidebar);
                try
                {
                    sidebar.UpdateConnectionStatus();
                    Assert.True(button("logoutButton").Visible);
                    Assert.False(button("loginButton").Visible);

                    sidebar.SetConnectionStatus(OrderEntry2.ConnectionStatusBox.ConnectionState.Disconnected);
                    Assert.True(button("loginButton").Visible);
                    Assert.False(button("logoutButton").Visible);
                }
                finally
                {
                    TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
                }
            }
        }

        /// <summary>
        /// Each command of the catalogue (the menus, the toolbar's Customize dialog, the account and sidebar menus, the
        /// builder's keys and run menu) has its action. Out: the workspace bar switch, which no menu or dialog offers and
        /// nothing of the build shows or hides.
        /// </summary>
        [Fact]
        public void EachCatalogueCommandHasItsAction()
        {
            var registry = new ActionRegistry(null);
            string[] none = { "ENVIROMENT_SHOW_WORKSPACE_BAR" };
            Assert.Empty(RibbonCommand.allCommands.Select(c => c.Id).Where(id => !none.Contains(id) && !registry.CanExecute(id)));
        }

        /// <summary>
        /// The new-project wizard (its name, folder and kind, then Create) gives the builder a project of that kind, which
        /// the builder adds to its solution: an indicator and a strategy from the wizard's templates, both compiling.
        /// </summary>
        [Fact]
        public void WizardMakesAnIndicatorAndAStrategyThatCompile()
        {
            InBuilderWorkspace(workspace =>
            {
                foreach (var kind in new[] { Tuple.Create("rbIndicator", "IndicatorBuilder"), Tuple.Create("rbTradingSystem", "NETStrategy") })
                {
                    App.Scripting.ScriptModule2 module = NewProject(kind.Item1);

                    Assert.Contains("public class " + module.Name + " : " + kind.Item2, File.ReadAllText(module.FileName));
                    Assert.True(Build(module));
                    Assert.True(File.Exists(Path.Combine(module.OutputDirectory, module.Name + ".dll")));
                }
            });
        }

        /// <summary>
        /// A compile error of a script is listed in the builder's errors list (the editor's errors pane, fed by the
        /// module's compile event) with its message and line.
        /// </summary>
        [Fact]
        public void CompileErrorIsListedWithItsLine()
        {
            InBuilderWorkspace(workspace =>
            {
                App.Scripting.ScriptModule2 module = NewProject("rbTradingSystem");
                string source = File.ReadAllText(module.FileName).Replace("public void Init()\n        {\n", "public void Init()\n        {\n            int x = undefinedThing;\n");
                module.TextSource = new TypedText(source);
                int line = source.Split('\n').ToList().FindIndex(l => l.Contains("undefinedThing")) + 1;
                using (var errors = new BuilderPanels.ErrorsControl(module))
                {
                    Assert.False(Build(module));

                    QuickTableControls.QuickTable list = errors.Controls.OfType<QuickTableControls.QuickTable>().Single();
                    ITableItem2.ITableItem error = Assert.Single(list.Rows.Select(r => r.Item), i => i.getColumnLabel(0, out _) == "Error");
                    Assert.Contains("undefinedThing", error.getColumnLabel(1, out _));
                    Assert.Equal(line.ToString(), error.getColumnLabel(2, out _));
                }
            });
        }

        /// <summary>
        /// A strategy from the wizard, its trading typed in, is back-tested from the builder's back-testing mode, visual
        /// and then quick: the mode's result panels (the trades list, the performance report, the back tester's chart)
        /// show each run's result.
        /// </summary>
        [Fact]
        public void StrategyBackTestsFillTheResultPanels()
        {
            ActionRegistry previous = ActionRegistry.ActionDispatcher;
            ActionRegistry.ActionDispatcher = new ActionRegistry(null);
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            try
            {
                InBuilderWorkspace(workspace =>
                {
                    App.Scripting.ScriptModule2 module = NewProject("rbTradingSystem");
                    module.TextSource = new TypedText(File.ReadAllText(module.FileName)
                        .Replace("using System;", "using System;\nusing App.Messages;\nusing TradeHistory;")
                        .Replace("public void Init()", "private int bars;\n\n        public void Init()")
                        .Replace("public void Update(TickStatus args)\n        {\n", "public void Update(TickStatus args)\n        {\n" + Trading));
                    Assert.True(Build(module));
                    DateTime now = DateTime.UtcNow;
                    Builder.BackTestSettings item = new Builder.BackTestSettings(null);
                    item.ApplyProperties(null, new System.Collections.ArrayList
                    {
                        new ChartStyles.PropertyItem("Range", (int)Optimization.RangeType.Custom, 3, "property.General"),
                        new ChartStyles.PropertyItem("RangeTime", Tuple.Create(now.AddHours(-1), now), 3, "property.General")
                    });
                    Charting.AppContext.Instance.SetActiveItem(item);
                    ActionRegistry.ActionDispatcher.Execute("BUILDER_BACKTESTING_MODE");
                    var trades = (BuilderPanels.BuilderTradesHistoryPanel)workspace.PanelList.Cast<object>().Single(p => p is BuilderPanels.BuilderTradesHistoryPanel);
                    var report = (BuilderPanels.PerformancePanel)workspace.PanelList.Cast<object>().Single(p => p is BuilderPanels.PerformancePanel);
                    try
                    {
                        foreach (string run in new[] { "BUILDER_BACKTESTING_VISUALIZEBACKTESTING", "BUILDER_BACKTESTING_QUICKBACKTESTING" })
                        {
                            ActionRegistry.ActionDispatcher.Execute(run);
                            BuilderManager.Instance.RunModuleAsync(module).GetAwaiter().GetResult();

                            Indicators.CustomColumnFactory result = item.TestedStrategy;
                            Assert.True(BuilderManager.Instance.Runner.IsCompleted, BuilderManager.Instance.Tester.pendingMessage);
                            Assert.Equal(run.EndsWith("VISUALIZEBACKTESTING"), result.VisualizeBacktesting);
                            Assert.Equal(2, result.TradeMessages.Count);
                            Assert.Same(result, report.CurrentPerformItems);
                            Assert.Same(result, Charting.AppContext.Instance.BackTesterPanel.CurrentPerformItems);
                            Assert.Same(result, trades.CurrentPerformItems);
                            for (int i = 0; i < 100 && trades.PositionStore.Rows.Count < 2; i++)
                                System.Threading.Thread.Sleep(50);
                            Assert.Equal(2, trades.PositionStore.Rows.Count);
                        }
                    }
                    finally
                    {
                        Charting.AppContext.Instance.VisualizeBacktesting = true;
                        Charting.AppContext.Instance.SetActiveItem(null);
                    }
                });
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                ActionRegistry.ActionDispatcher = previous;
                TradeHistory.TradeApplication.TradePanel?.Connections.DisconnectAll();
            }
        }

        // The wizard as the scripts lookup's "create new script" shows it: the kind chosen, the project put in a folder of
        // its own, Create; then a solution takes it as the builder's does (BuilderManager.OpenModuleEditor, whose editor is WPF).
        private static App.Scripting.ScriptModule2 NewProject(string kind)
        {
            string folder = Path.Combine(Path.GetTempPath(), "wizard015-" + Guid.NewGuid().ToString("N"));
            using (var wizard = new ProjectWizard.CreateProjectForm())
            {
                wizard.Controls.Find(kind, true).OfType<RadioButton>().Single().Checked = true;
                wizard.Controls.Find("textSaveTo", true).OfType<com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox>().Single().Text = folder;
                wizard.Controls.Find("butCreate", true).OfType<IButtonControl>().Single().PerformClick();
                Assert.Equal(DialogResult.OK, wizard.DialogResult);
                var module = (App.Scripting.ScriptModule2)Solution.AddModule(wizard);
                module.OutputDirectory = folder;
                module.DebugMode = Charting.AppContext.Instance.IsDebugMode();
                return module;
            }
        }

        // A solution as the builder's, its program folder RREB's (a test run's entry is the test runner).
        private static readonly App.Scripting.Solution Solution = new App.Scripting.Solution(
            new Optimization.ImportsResolver(Path.Combine(Root, "019_RREB", "bin", "Debug")), new Optimization.ModuleNameResolver("wizard"), false);

        // The solution's compile of the module (on a worker thread: waiting for it on the test's thread, which the panels'
        // UI work is sent to, deadlocks).
        private static bool Build(App.Scripting.ScriptModule2 module)
        {
            return System.Threading.Tasks.Task.Run(() => Solution.BuildAsync(module)).GetAwaiter().GetResult();
        }

        // The script editor's text as the module reads it when it compiles (the editor is the module's text source): typed,
        // so changed until the module takes it.
        private sealed class TypedText : App.Scripting.IEditorDocument
        {
            private readonly string text;

            public TypedText(string text)
            {
                this.text = text;
                IsChanged = true;
            }

            public bool IsChanged { get; private set; }

            public string GetText()
            {
                IsChanged = false;
                return text;
            }

            public void SetChanged(bool changed) => IsChanged = changed;
            public bool ContainsLine(int line) => true;
            public bool IsBreakPointed(int line) => false;
        }

        // Buys 2 at market when the tenth bar opens and closes that position at the thirtieth (the place-order request
        // carries the amount in Price, the side in DisplayQuantity, 10000 buy, and the order type in Priority).
        private const string Trading = @"
            DataCache2 cache = ScriptCache.DataCache;
            if (args != TickStatus.IsBar)
                return;
            if (++bars == 30)
            {
                OrderDetailsMessage close = new OrderDetailsMessage();
                close.Account = cache.GetCurrentUser().Account;
                close.Comment = ((Indicators.CustomColumnFactory)ScriptCache.Indicator).TradeMessages[0].PositionID;
                cache.SendClosePosition(close);
            }
            if (bars != 10)
                return;
            OrderRequestMessage order = new OrderRequestMessage();
            order.Instrument = ScriptCache.Indicator.InstrumentDescription;
            order.Account = cache.GetCurrentUser().Account;
            order.DisplayQuantity = 10000;
            order.Priority = 10031;
            order.Price = 2;
            order.StopPrice = 0;
            order.LimitPrice = 0;
            order.TimeInForce = 10008;
            cache.ConnectionManager.PlaceOrder(order);
";

        /// <summary>RREB.exe /compile prints a broken script's compiler message with its line and column.</summary>
        [Fact]
        public void ConsoleCompilePrintsTheCompilersMessages()
        {
            string work = Path.Combine(Path.GetTempPath(), "builder015-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            string broken = Path.Combine(work, "Broken.cs");
            File.WriteAllText(broken, "using System;\nclass Broken\n{\n    void F() { int x = undefinedThing; }\n}\n");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // On a worker thread, with no synchronization context, as RREB.exe /compile runs it before any window: on the
                // test's thread the build's steps go through xunit's context, and one still ending when the test returns makes
                // xunit run the later tests on a pool thread, away from the thread their windows and timers were made on.
                System.Threading.Tasks.Task.Run(() => Optimization.ModuleBuilder.CompileModules(new System.Collections.Generic.List<string> { broken }, work)).GetAwaiter().GetResult();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains(broken + "(4,24): error CS0103:", output.ToString());
            Assert.Contains("build failed: '" + broken + "'", output.ToString());
        }

        /// <summary>
        /// The function lookup's file beside the program lists TradeApi's types, and a member's documentation
        /// shows its comment.
        /// </summary>
        [Fact]
        public void FunctionLookupFileDocumentsTheScriptsApi()
        {
            var document = new System.Xml.XmlDocument();
            document.Load(Path.Combine(Root, "019_RREB", "bin", "Debug", "csharpapi.xml"));

            var tree = new DocumentationRendering.NamespaceTreeBuilder(document).FilterTree("CreateIndicator");
            App.Trees.FunctionNode smoothing = Assert.Single(tree, n => n.Text == "SmoothMath");
            App.Trees.FunctionNode method = smoothing.Children.Single().Children.Single();
            Assert.StartsWith("CreateIndicator (HistoricalData, SmoothMode, int, int)", method.Text);
            string html = DocumentationRendering.DocBlockBase.Render((System.Xml.XmlNode)method.Object, new Highlight.Configuration.DefaultConfiguration());
            Assert.Contains("A smoother of the given method over length bars.", html);
            Assert.StartsWith("Sends the order;", document.SelectSingleNode("//namespace[@name='TradeApi.Trading']/class[@name='StrategyBuilder']/method[@name='PlaceOrder']/summary").InnerText);
        }
    }
}
