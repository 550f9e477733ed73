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
    /// server: the script builder's commands and keys, its panels made by the builder (BuilderManager.CreatePanel)
    /// for a mode switch and for a saved workspace, the scripts lookup of the tools menu, the sidebar's logout; and
    /// the console compile's messages and the function lookup's documentation.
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
            RssManagement.BuildMode mode = RssManagement.AppContext.Instance.BuildMode;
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
                RssManagement.AppContext.Instance.BuildMode = mode;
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
        /// The builder's Ctrl+B sends the back-testing mode command: the builder is in that mode and the mode's panels
        /// (the back tester's chart, its performance and trade lists) are in the workspace, made by the builder.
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
                    Assert.True(BuilderManager.Instance.ProcessShortcut(Keys.Control | Keys.B));

                    Assert.Equal(RssManagement.BuildMode.Backtesting, RssManagement.AppContext.Instance.BuildMode);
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
        /// re-initialises at the session start without failing.
        /// </summary>
        [Fact]
        public void WorkspaceLoadsTheBuildersPanels()
        {
            InBuilderWorkspace(workspace =>
            {
                var factory = new App.Panels.AccessControl(Core2.AppContext.AppSession());
                Assert.IsType<BuilderPanels.OutputPanel>(factory.CreatePanel("BUILDEROUTPUTPANEL"));
                Assert.IsType<BuilderPanels.BuilderWatchPanel>(factory.CreatePanel("BUILDERWATCHPANEL"));
                var tester = Assert.IsType<BuilderPanels.BuilderBackTesterPanel>(factory.CreatePanel("BUILDERBACKTESTERPANEL"));
                Assert.Null(tester.ScriptItem);
                tester.ReInitialize();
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
                Optimization.ModuleBuilder.CompileModules(new System.Collections.Generic.List<string> { broken }, work);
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
            App.Trees.FunctionNode method = smoothing.ChildEntries.Single().ChildEntries.Single();
            Assert.StartsWith("CreateIndicator (HistoricalData, SmoothMode, int, int)", method.Text);
            string html = DocumentationRendering.DocBlockBase.Render((System.Xml.XmlNode)method.Data, new Highlight.Configuration.DefaultConfiguration());
            Assert.Contains("A smoother of the given method over length bars.", html);
            Assert.StartsWith("Sends the order;", document.SelectSingleNode("//namespace[@name='TradeApi.Trading']/class[@name='StrategyBuilder']/method[@name='PlaceOrder']/summary").InnerText);
        }
    }
}
