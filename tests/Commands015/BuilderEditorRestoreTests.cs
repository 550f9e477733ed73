using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Builder;
using Tests.Connect006;
using Xunit;

namespace Tests.Commands015
{
    /// <summary>
    /// The builder's script editor saved in a workspace and restored at the next login.
    /// </summary>
    public class BuilderEditorRestoreTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public BuilderEditorRestoreTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The workspace is restored at login, while the main window has its handle but is not shown yet: the editor
        /// read back from its saved settings gets its module again and keeps its place in the dock layout.
        /// </summary>
        [Fact]
        public void SavedEditorComesBackWithItsModuleAndPlace()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            if (BuilderManager.Instance == null)
                BuilderManager.Startup();
            Control uiThread = Bindings2.ComboBoxHelper.UiThreadControl;
            Form hidden = new Form();
            IntPtr handle = hidden.Handle;
            Bindings2.ComboBoxHelper.UiThreadControl = hidden;
            BuilderPanels.EditorsPanel editors = null;
            BuilderPanels.EditorsPanel restored = null;
            try
            {
                using (var wizard = new ProjectWizard.CreateProjectForm())
                {
                    wizard.Controls.Find("rbTradingSystem", true).OfType<RadioButton>().Single().Checked = true;
                    wizard.Controls.Find("textSaveTo", true).OfType<com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox>().Single().Text = Path.Combine(Path.GetTempPath(), "restore015-" + Guid.NewGuid().ToString("N"));
                    wizard.Controls.Find("butCreate", true).OfType<IButtonControl>().Single().PerformClick();
                    editors = BuilderManager.Instance.OpenModuleEditor(wizard);
                }
                editors.PersistId = 3;
                XmlElement saved = editors.GetXmlSettings(true, true, false);

                restored = (BuilderPanels.EditorsPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("BUILDEREDITORSPANEL");
                restored.SetXmlSettings(saved);
                Stopwatch watch = Stopwatch.StartNew();
                while (restored.ProjectModule == null && watch.ElapsedMilliseconds < 20000)
                    Application.DoEvents();

                Assert.NotNull(restored.ProjectModule);
                Assert.Equal(editors.ProjectModule.FileName, restored.ProjectModule.FileName);
                Assert.Equal(3, restored.PersistId);
                Assert.False(restored.IsFloating);
            }
            finally
            {
                restored?.Dispose();
                editors?.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
                hidden.Dispose();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
