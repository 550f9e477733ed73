using System.Linq;
using System.Windows.Forms;
using AccountLookup;
using Builder;
using Tests.Connect006;
using Xunit;

namespace Tests.Commands015
{
    /// <summary>
    /// The builder's keys pressed in its script editor: they reach the builder through the main window's hotkeys.
    /// </summary>
    public class BuilderEditorKeysTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public BuilderEditorKeysTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Ctrl+B pressed in the editor switches the builder to the back-testing mode, whose panels (the back tester's
        /// chart, its performance report) the builder puts in the workspace.
        /// </summary>
        [Fact]
        public void BacktestingModeKeyInTheEditor()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            if (BuilderManager.Instance == null)
                BuilderManager.Startup();
            ActionRegistry previous = ActionRegistry.ActionDispatcher;
            ActionRegistry.ActionDispatcher = new ActionRegistry(null);
            Control uiThread = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = new Control();
            Bindings2.ComboBoxHelper.UiThreadControl.CreateControl();
            RssManagement.BuildMode mode = Charting.AppContext.Instance.BuildMode;
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            try
            {
                using (var editor = (BuilderPanels.EditorsPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("BUILDEREDITORSPANEL"))
                {
                    var key = new KeyEventArgs(Keys.Control | Keys.B);
                    Screens.MainForm.ProcessHotkey(workspace, key, editor);

                    Assert.True(key.Handled);
                    Assert.Equal(RssManagement.BuildMode.Backtesting, Charting.AppContext.Instance.BuildMode);
                    Assert.Contains(workspace.PanelList.Cast<object>(), p => p is BuilderPanels.BuilderBackTesterPanel);
                    Assert.Contains(workspace.PanelList.Cast<object>(), p => p is BuilderPanels.PerformancePanel);
                }
            }
            finally
            {
                Charting.AppContext.Instance.BuildMode = mode;
                foreach (App.Panels.ApplicationPanelBase panel in workspace.PanelList.Cast<object>().OfType<App.Panels.ApplicationPanelBase>().ToList())
                {
                    workspace.RemovePanel(panel);
                    panel.Dispose();
                }
                workspaces.CloseWorkspace(workspace, false);
                Bindings2.ComboBoxHelper.UiThreadControl.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
                ActionRegistry.ActionDispatcher = previous;
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The editor menu's replace key (Ctrl+H), pressed in the editor, shows the builder's find panel on its replace
        /// tab, and its find key (Ctrl+Shift+F) on its find tab.
        /// </summary>
        [Fact]
        public void FindAndReplaceKeysInTheEditor()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            if (BuilderManager.Instance == null)
                BuilderManager.Startup();
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            try
            {
                using (var editor = (BuilderPanels.EditorsPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("BUILDEREDITORSPANEL"))
                {
                    var replace = new KeyEventArgs(Keys.Control | Keys.H);
                    Screens.MainForm.ProcessHotkey(workspace, replace, editor);

                    Assert.True(replace.Handled);
                    Assert.NotNull(BuilderPanels.FindPanel.Current);
                    Assert.True(BuilderPanels.FindPanel.Current.ReplaceTabSelected);
                    Assert.Contains(workspace.PanelList.Cast<object>(), p => p == BuilderPanels.FindPanel.Current);

                    Screens.MainForm.ProcessHotkey(workspace, new KeyEventArgs(Keys.Control | Keys.Shift | Keys.F), editor);

                    Assert.False(BuilderPanels.FindPanel.Current.ReplaceTabSelected);
                }
            }
            finally
            {
                foreach (App.Panels.ApplicationPanelBase panel in workspace.PanelList.Cast<object>().OfType<App.Panels.ApplicationPanelBase>().ToList())
                {
                    workspace.RemovePanel(panel);
                    panel.Dispose();
                }
                workspaces.CloseWorkspace(workspace, false);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
