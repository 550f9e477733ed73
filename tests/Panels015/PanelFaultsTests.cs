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

        /// <summary>
        /// The find panel's replace all (Ctrl+H) in the current document puts in the replacement as it was typed, a
        /// dollar sign with it.
        /// </summary>
        [Fact]
        public void ReplaceAllPutsInADollarSignAsTyped()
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
                    wizard.Controls.Find("textSaveTo", true).OfType<com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox>().Single().Text = Path.Combine(Path.GetTempPath(), "replace015-" + Guid.NewGuid().ToString("N"));
                    wizard.Controls.Find("butCreate", true).OfType<IButtonControl>().Single().PerformClick();
                    editor = BuilderManager.Instance.OpenModuleEditor(wizard);
                }
                Application.DoEvents();
                Screens.MainForm.ProcessHotkey(workspace, new KeyEventArgs(Keys.Control | Keys.H), editor);
                BuilderPanels.FindPanel find = BuilderPanels.FindPanel.Current;

                find.Controls.Find("findComboBox", true).Single().Text = "Update";
                find.Controls.Find("replaceComboBox", true).Single().Text = "On$0";
                find.Controls.Find("replaceAllButton", true).OfType<IButtonControl>().Single().PerformClick();

                Assert.Contains("On$0", editor.Editor.DocumentText);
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

        /// <summary>
        /// The instruments info panel written to a workspace and read back (the workspace keeps a panel's settings by
        /// GetXmlSettings and SetXmlSettings), then the session start: it shows the instrument it showed.
        /// </summary>
        [Fact]
        public void InstrumentDetailsComeBackWithTheirInstrument()
        {
            UseTheme();
            App.Panels.InstrumentDetailsPanel2 panel = null;
            App.Panels.InstrumentDetailsPanel2 restored = null;
            try
            {
                Tests.Core018.PositionTests.Connect(server.Address);
                var instruments = (App.DataSource.InstrumentCache)Charting.UserSession.Current.GetInstrumentCache();
                panel = (App.Panels.InstrumentDetailsPanel2)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("INSTRUMENTDETAILSPANEL");
                panel.SymbolLinking_In(instruments.GetInstrumentByName("XYZ").InstrumentDescription);
                Assert.True(PumpUntil(() => panel.getInstrument()?.InstrumentDescription.InstrumentName == "XYZ"), "the panel does not show XYZ");

                System.Xml.XmlElement saved = panel.GetXmlSettings(true, true, false);
                restored = (App.Panels.InstrumentDetailsPanel2)new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("INSTRUMENTDETAILSPANEL");
                restored.SetXmlSettings(saved);
                restored.ReInitialize();

                Assert.True(PumpUntil(() => restored.getInstrument()?.InstrumentDescription.InstrumentName == "XYZ"), "the restored panel shows " + restored.getInstrument()?.InstrumentDescription.InstrumentName);
            }
            finally
            {
                restored?.Dispose();
                panel?.Dispose();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The sidebar's alerts button shows the number of alerts: an alert deleted (the alerts manager's delete
        /// command) repaints it with the count that is left.
        /// </summary>
        [Fact]
        public void AlertsBadgeIsRepaintedWhenAnAlertIsDeleted()
        {
            UseTheme();
            Form form = null;
            try
            {
                Tests.Core018.PositionTests.Connect(server.Address);
                AlertManagement.AlertManager alerts = AlertManagement.AlertManager.Instance;
                var instruments = (App.DataSource.InstrumentCache)Charting.UserSession.Current.GetInstrumentCache();
                var sidebar = new OrderEntry2.SidebarControl { Dock = DockStyle.Left, Width = 49 };
                form = new Form { ShowInTaskbar = false, Size = new System.Drawing.Size(200, 500) };
                form.Controls.Add(sidebar);
                form.Show();
                sidebar.UpdateVisibility();
                Control button = sidebar.Controls.Find("Alerts", true).Single();
                Assert.True(button.Visible, "the sidebar shows no alerts button");

                int count = alerts.AlertCount;
                alerts.SendCreateRequest(instruments.GetInstrumentByName("XYZ").InstrumentDescription, Charting.UserSession.Current.DCache.AccountCache.FindUserByLogin("demo").Accounts.Single(), alerts.DefaultSettings, 98.5, com.TalnoNor.Trading.Alerts.AlertType.Last, com.TalnoNor.Trading.Alerts.AlertCondition.More);
                Assert.True(PumpUntil(() => alerts.AlertCount == count + 1), "the alert was not created");
                PumpUntil(() => false, 1000);

                bool painted = false;
                button.Paint += (sender, e) => painted = alerts.AlertCount == count;
                alerts.SendCommand(alerts.Alerts.Max(a => a.AlertID), com.TalnoNor.Trading.Alerts.AlertCommand.Delete);
                Assert.True(PumpUntil(() => alerts.AlertCount == count), "the alert was not deleted");

                Assert.True(PumpUntil(() => painted), "the alerts button was not repainted after the delete");
            }
            finally
            {
                form?.Close();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static void UseTheme()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            AdvancedForm.myDesignMode = false;
        }

        /// <summary>
        /// Runs the UI thread's messages until the condition holds (false after the time).
        /// </summary>
        private static bool PumpUntil(Func<bool> condition, int milliseconds = 10000)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }
    }
}
