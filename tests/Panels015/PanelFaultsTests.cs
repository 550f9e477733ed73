using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Runtime;
using Builder;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using Xunit;

namespace Tests.Panels015
{
    /// <summary>
    /// Faults a new user met in the builder's find panel, the instruments info panel and the price alerts, against the
    /// stand-in trading server.
    /// </summary>
    public class PanelFaultsTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public PanelFaultsTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The find panel shown by the editor's find key (Ctrl+Shift+F) is the workspace's active panel; its find all in
        /// the current document searches the editor last active and lists the matches, and the panel stays open.
        /// </summary>
        [Fact]
        public void FindAllInTheCurrentDocumentSearchesTheEditorLastActive()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            if (BuilderManager.Instance == null)
                BuilderManager.Startup();
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            try
            {
                BuilderPanels.EditorsPanel editor;
                using (var wizard = new ProjectWizard.CreateProjectForm())
                {
                    wizard.Controls.Find("rbTradingSystem", true).OfType<RadioButton>().Single().Checked = true;
                    wizard.Controls.Find("textSaveTo", true).OfType<com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox>().Single().Text = Path.Combine(Path.GetTempPath(), "find015-" + Guid.NewGuid().ToString("N"));
                    wizard.Controls.Find("butCreate", true).OfType<IButtonControl>().Single().PerformClick();
                    editor = BuilderManager.Instance.OpenModuleEditor(wizard);
                }
                Application.DoEvents();
                Screens.MainForm.ProcessHotkey(workspace, new KeyEventArgs(Keys.Control | Keys.Shift | Keys.F), editor);
                BuilderPanels.FindPanel find = BuilderPanels.FindPanel.Current;
                Assert.Same(find, workspace.ActivePanel);

                find.Controls.Find("findComboBox", true).Single().Text = "Update";
                find.Controls.Find("findAllButton", true).OfType<IButtonControl>().Single().PerformClick();

                Assert.Same(find, BuilderPanels.FindPanel.Current);
                QuickTableControls.QuickTable results = BuilderManager.Instance.FindResultsPanel.Controls.OfType<QuickTableControls.QuickTable>().Single();
                Assert.Contains("matching", ((BuilderPanels.OutputMessage)results.Rows[0].Item).Message);
                Assert.True(results.Rows.Count > 1);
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
