using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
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

        /// <summary>
        /// Two editors saved with the first one's tab selected: after the workspace is read back and its panels are made
        /// visible as the main window's load does (the editor behind the tab too, which that activates), the builder's
        /// current document, the one find in the current document searches, is the editor the dock shows.
        /// </summary>
        [Fact]
        public void RestoredEditorShownByTheDockIsTheCurrentDocument()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            if (BuilderManager.Instance == null)
                BuilderManager.Startup();
            new App.Panels.AccessControl(Charting.AppContext.Instance);
            Control uiThread = Bindings2.ComboBoxHelper.UiThreadControl;
            Form hidden = new Form();
            IntPtr handle = hidden.Handle;
            Bindings2.ComboBoxHelper.UiThreadControl = hidden;
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            TalnoNor.Workspaces.Workspace restored = null;
            try
            {
                var editors = new BuilderPanels.EditorsPanel[2];
                for (int i = 0; i < editors.Length; i++)
                    using (var wizard = new ProjectWizard.CreateProjectForm())
                    {
                        wizard.Controls.Find("rbTradingSystem", true).OfType<RadioButton>().Single().Checked = true;
                        wizard.Controls.Find("textSaveTo", true).OfType<com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox>().Single().Text = Path.Combine(Path.GetTempPath(), "shown015-" + Guid.NewGuid().ToString("N"));
                        wizard.Controls.Find("butCreate", true).OfType<IButtonControl>().Single().PerformClick();
                        editors[i] = BuilderManager.Instance.OpenModuleEditor(wizard);
                    }
                editors[0].Activate();
                string shown = editors[0].ProjectModule.FileName;
                XmlDocument saved = workspace.BuildXmlDocument();
                Close(workspaces, workspace);
                workspace = null;

                workspaces.AddNewWorkspace();
                restored = workspaces.ActiveWorkspace;
                using (MemoryStream stream = new MemoryStream())
                {
                    saved.Save(stream);
                    Assert.True(restored.LoadFromStream(stream, "restored.wrk"));
                }
                restored.ApplyXmlSettings();
                foreach (App.Panels.ApplicationPanelBase panel in restored.Panels)
                    panel.Visible = true;

                Assert.Equal(shown, BuilderManager.Instance.CurrentEditor.ProjectModule.FileName);
            }
            finally
            {
                if (workspace != null)
                    Close(workspaces, workspace);
                if (restored != null)
                    Close(workspaces, restored);
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
                hidden.Dispose();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Editors restored at once load their modules each on a thread of its own (EditorsPanel.LoadModuleAsynx), all adding
        /// to the builder's solution at the same time: every module so added is kept, none fails or is lost.
        /// </summary>
        [Fact]
        public void ModulesAddedAtOnceByRestoredEditorsAreAllKept()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            if (BuilderManager.Instance == null)
                BuilderManager.Startup();
            App.Scripting.Solution solution = BuilderManager.Instance.Solution;
            string folder = Path.Combine(Path.GetTempPath(), "atonce015-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string[] files = Enumerable.Range(0, 200).Select(i => Path.Combine(folder, "Script" + i + ".cs")).ToArray();
            foreach (string file in files)
                File.WriteAllText(file, "public class " + Path.GetFileNameWithoutExtension(file) + " : NETStrategy { }");
            try
            {
                // Many rounds of many loaders, as one collision of two is enough to drop a module.
                for (int round = 0; round < 20; round++)
                {
                    var modules = new App.Scripting.ProjectModule[files.Length];
                    Thread[] loaders = Enumerable.Range(0, 8).Select(t => new Thread(() =>
                    {
                        for (int i = t; i < files.Length; i += 8)
                            try { modules[i] = solution.AddModule(files[i], false); } catch { }
                    })).ToArray();
                    Array.ForEach(loaders, loader => loader.Start());
                    Array.ForEach(loaders, loader => loader.Join());
                    int kept = files.Count(file => solution.GetModule(file) != null);
                    foreach (App.Scripting.ProjectModule module in modules.Where(module => module != null))
                        solution.RemoveModule(module);
                    Assert.Equal(files.Length, kept);
                }
            }
            finally
            {
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static void Close(TalnoNor.Workspaces.WorkspaceManager workspaces, TalnoNor.Workspaces.Workspace workspace)
        {
            foreach (App.Panels.ApplicationPanelBase panel in workspace.Panels)
            {
                workspace.RemovePanel(panel);
                panel.Dispose();
            }
            workspaces.CloseWorkspace(workspace, false);
        }
    }
}
