using System.Collections.Generic;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using Xunit;
using ApiResponse = ClientApi.api.ResponseModel.ApiResponse;
using Command = Model.Command;

namespace Tests.ClientApi004
{
    public class CheckPanelsCommandTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public CheckPanelsCommandTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// panels/action/checkpanels opens the RSS panel in the main window's workspace, closes it as the user
        /// does, and answers for it (a verdict, not an error).
        /// </summary>
        [Fact]
        public void CheckPanelsAnswersForTheRssPanel()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            AdvancedForm.myDesignMode = false;
            Core018.PositionTests.Connect(server.Address);
            new App.Panels.AccessControl(Charting.AppContext.Instance);
            _ = Screens.MainForm.Instance.Handle;
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            try
            {
                var tree = new List<Command> { new Model.RootCommand() };
                ApiResponse r = Command.Execute(tree, "panels/action/checkpanels({\"panelNames\":\"RSS_PANEL\"})");
                Assert.True(r.Success, r.Message);
                Assert.True(((Dictionary<string, string>)r.Data).ContainsKey("PANELS_RSS_PANEL"));
            }
            finally
            {
                workspaces.CloseWorkspace(workspace, false);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
