using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Builder;
using Tests.Connect006;
using Xunit;

namespace Tests.Commands015
{
    /// <summary>
    /// The builder's script editor under Mono (its WPF pieces are the stand-ins of stubs/Wpf beside the tests).
    /// </summary>
    public class BuilderEditorTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public BuilderEditorTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A project made by the wizard opens in the builder's editor, which holds the module's text and is the text
        /// the module compiles; with its tab active it is the editor the builder's commands (compile, run) take.
        /// </summary>
        [Fact]
        public void WizardProjectOpensInTheEditorTheBuilderCommandsTake()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            if (BuilderManager.Instance == null)
                BuilderManager.Startup();
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            BuilderPanels.EditorsPanel editors = null;
            try
            {
                using (var wizard = new ProjectWizard.CreateProjectForm())
                {
                    wizard.Controls.Find("rbTradingSystem", true).OfType<RadioButton>().Single().Checked = true;
                    wizard.Controls.Find("textSaveTo", true).OfType<com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox>().Single().Text = Path.Combine(Path.GetTempPath(), "editor015-" + Guid.NewGuid().ToString("N"));
                    wizard.Controls.Find("butCreate", true).OfType<IButtonControl>().Single().PerformClick();
                    editors = BuilderManager.Instance.OpenModuleEditor(wizard);
                }
                var module = (App.Scripting.ScriptModule2)editors.ProjectModule;
                workspace.ActivePanel = editors;

                Assert.Equal(File.ReadAllText(module.FileName), editors.Editor.GetText());
                Assert.Same(editors, BuilderManager.Instance.CurrentEditor);
                Assert.Same(editors.Editor, module.TextSource);
            }
            finally
            {
                if (editors != null)
                {
                    workspace.RemovePanel(editors);
                    editors.Dispose();
                }
                workspaces.CloseWorkspace(workspace, false);
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
