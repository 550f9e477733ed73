using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Runtime;
using com.TalnoNor.Trading;
using Tests.Connect006;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class WorkspaceThemeTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public WorkspaceThemeTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A colour scheme changed while another workspace tab is shown: the settings' OK saves the workspaces and switches the
        /// theme, and the main window gives each tab's panels their saved settings of the new scheme
        /// (WorkspaceManager.ApplyTabTheme); the panel of the tab not shown is shown again with its tab.
        /// </summary>
        [Fact]
        public void PanelOfAWorkspaceTabNotShownDuringASchemeChangeShowsAgain()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace first = workspaces.ActiveWorkspace;
            TalnoNor.Workspaces.Workspace second = null;
            try
            {
                first.HostForm.Show();
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL");
                // The panel's settings saved in the dark scheme and in the light one.
                workspaces.CloseAllWorkspaces(false);
                ThemeManager.Instance.ApplyTheme(ThemeCode.Light, false);
                workspaces.CloseAllWorkspaces(false);

                workspaces.AddNewWorkspace();
                second = workspaces.ActiveWorkspace;
                // The first tab is not shown (Workspace.IsVisible hides its window).
                first.HostForm.Visible = false;
                ThemeManager.Instance.ApplyTheme(ThemeCode.Dark, false);
                TalnoNor.Workspaces.WorkspaceManager.ApplyTabTheme(workspaces.FindTabItem(first), first);
                first.HostForm.Visible = true;

                Assert.True(panel.Visible, "the positions panel is hidden");
            }
            finally
            {
                ThemeManager.Instance.ApplyTheme(ThemeCode.Dark, false);
                if (second != null)
                    workspaces.CloseWorkspace(second, true);
                workspaces.CloseWorkspace(first, true);
                System.IO.File.Delete(first.FilePath);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The full log's table takes each colour scheme the settings' OK chooses: the OK gives the open windows' tables
        /// the colours of the scheme still active (GridColorUpdater), the scheme is switched after it, and the panels of
        /// each tab then take the new one (WorkspaceManager.ApplyTabTheme), the full log panel its table too.
        /// </summary>
        [Fact]
        public void FullLogTableTakesEachSchemeChosenInTheSettings()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace first = workspaces.ActiveWorkspace;
            try
            {
                first.HostForm.Show();
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("NAME_FULL_LOGS_PANEL");
                QuickTableControls.QuickTable grid = (QuickTableControls.QuickTable)typeof(App.Panels.FullLogsPanel).GetField("logGrid", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                foreach (ThemeCode scheme in new[] { ThemeCode.Light, ThemeCode.Dark })
                {
                    App.Grid.GridColorUpdater.GetInstance().ApplyColors();
                    ThemeManager.Instance.ApplyTheme(scheme, false);
                    TalnoNor.Workspaces.WorkspaceManager.ApplyTabTheme(workspaces.FindTabItem(first), first);

                    ThemeColors colors = ThemeManager.Instance.ActiveTheme.Colors;
                    Assert.Equal(new[] { colors.TableHeaderBackColor, colors.TableHeaderForeColor, colors.TableForeColor, colors.TableAlternativeRowBackColor },
                        new[] { grid.HeaderBackColor, grid.HeaderForeColor, grid.ForeColor, grid.AlternateRowBackColor });
                }
            }
            finally
            {
                ThemeManager.Instance.ApplyTheme(ThemeCode.Dark, false);
                workspaces.CloseWorkspace(first, true);
                System.IO.File.Delete(first.FilePath);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A docked panel's full-screen button (HeaderButton.Linking: IsFullscreen) makes it a window of the screen (a child
        /// of the display's root window, not of Mono's hidden parking window, where losing its dock parent puts it), which
        /// keeps the screen's bounds when a new title lays its pane out again; pressed again, it puts the panel back in its
        /// pane, at the pane's size, with no window of its full-screen children left there.
        /// </summary>
        [Fact]
        public void FullscreenPanelIsAWindowOfTheScreenAndGoesBackToItsPane()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace first = workspaces.ActiveWorkspace;
            try
            {
                first.HostForm.Show();
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL");
                Control pane = panel.Parent;
                System.Drawing.Rectangle docked = panel.Bounds;
                panel.IsFullscreen = true;
                IntPtr fullscreenParent = XParent(panel, out _);
                // A new title lays the pane out again, as a chart's symbol change does.
                panel.Text = "EUR/USD";
                System.Drawing.Rectangle fullscreen = panel.Bounds;
                panel.IsFullscreen = false;
                XParent(panel, out int windows);

                Type driver = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
                Assert.Equal(driver.GetField("RootWindow", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null), fullscreenParent);
                Assert.Equal(Screen.FromControl(panel).Bounds, fullscreen);
                Assert.Same(pane, panel.Parent);
                Assert.Equal(docked, panel.Bounds);
                Assert.Equal(panel.Controls.Cast<Control>().Count(c => c.IsHandleCreated), windows);
            }
            finally
            {
                workspaces.CloseWorkspace(first, true);
                System.IO.File.Delete(first.FilePath);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The X parent of the control's window, and the count of the X windows in its client area (Mono's driver).</summary>
        private static IntPtr XParent(Control control, out int windows)
        {
            Assembly forms = typeof(Control).Assembly;
            Type driver = forms.GetType("System.Windows.Forms.XplatUIX11");
            Type hwndType = forms.GetType("System.Windows.Forms.Hwnd");
            BindingFlags member = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            object hwnd = hwndType.GetMethod("ObjectFromHandle", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, new object[] { control.Handle });
            object display = driver.GetField("DisplayHandle", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            MethodInfo query = driver.GetMethod("XQueryTree", BindingFlags.Static | BindingFlags.NonPublic);
            object[] whole = { display, hwndType.GetProperty("WholeWindow", member).GetValue(hwnd), IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0 };
            object[] client = { display, hwndType.GetProperty("ClientWindow", member).GetValue(hwnd), IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0 };
            query.Invoke(null, whole);
            query.Invoke(null, client);
            windows = (int)client[5];
            return (IntPtr)whole[3];
        }

        /// <summary>
        /// A detached panel attached again (panel.caption.Attach) holds in its pane only its controls' windows: none left
        /// from its floating window (the dock's ShowInTaskbar and parent changes recreated its handle, and under Mono the
        /// recreation left them, at the floating size).
        /// </summary>
        [Fact]
        public void AttachedPanelKeepsNoWindowOfItsFloatingWindow()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace first = workspaces.ActiveWorkspace;
            try
            {
                first.HostForm.Show();
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL");
                panel.IsDetached = true;
                // Shown as the detach shows it beside a main window on the screen.
                panel.Visible = true;
                Application.DoEvents();
                panel.IsDetached = false;

                XParent(panel, out int windows);
                Assert.Equal(panel.Controls.Cast<Control>().Count(c => c.IsHandleCreated), windows);
            }
            finally
            {
                workspaces.CloseWorkspace(first, true);
                System.IO.File.Delete(first.FilePath);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A docked panel detached (panel.caption.Detach) holds in its window only its controls' windows: none left from
        /// its dock over its header and body (ShowInTaskbar's handle recreation under Mono left them, at the docked size).
        /// </summary>
        [Fact]
        public void DetachedPanelKeepsNoWindowOfItsDock()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace first = workspaces.ActiveWorkspace;
            try
            {
                first.HostForm.Show();
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL");
                Application.DoEvents();
                panel.IsDetached = true;
                // Shown as the detach shows it beside a main window on the screen.
                panel.Visible = true;
                Application.DoEvents();

                XParent(panel, out int windows);
                Assert.Equal(panel.Controls.Cast<Control>().Count(c => c.IsHandleCreated), windows);
            }
            finally
            {
                workspaces.CloseWorkspace(first, true);
                System.IO.File.Delete(first.FilePath);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// An order entry given its symbol sets its SL/TP boxes' ranges one by one, so a box checks its value against the
        /// step it had before, opens its error bubble and hides it again (InfoPopupForm.HideInfo) once the value is right.
        /// The bubble is owned by the workspace's form; coming back to the tab (as after a scheme change set on another
        /// tab) leaves it hidden, not shown by the tab's return (a box left at the screen's top left).
        /// </summary>
        [Fact]
        public void ReturnToATabLeavesTheOrderEntrysHiddenErrorBubblesHidden()
        {
            DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace first = workspaces.ActiveWorkspace;
            TalnoNor.Workspaces.Workspace second = null;
            try
            {
                first.HostForm.Show();
                App.Panels.AdvancedOrderEntryPanel panel = (App.Panels.AdvancedOrderEntryPanel)new App.Panels.AccessControl(Charting.AppContext.Instance).OpenPanel("NAME_ADVANCED_ORDER_ENTRY_PANEL");
                ((OrderEntry.AdvancedOrderEntry)panel.EntryControl).SetSymbol(cache.Instruments.GetInstrumentByTradableRoute("1001", 1));
                Application.DoEvents();
                AdvancedControls.InfoPopupForm[] bubbles = first.HostForm.OwnedForms.OfType<AdvancedControls.InfoPopupForm>().ToArray();
                Assert.NotEmpty(bubbles);
                int shown = 0;
                foreach (AdvancedControls.InfoPopupForm bubble in bubbles)
                    bubble.VisibleChanged += (sender, e) => shown++;

                workspaces.AddNewWorkspace();
                second = workspaces.ActiveWorkspace;
                workspaces.SelectWorkspace(first, true);

                Assert.Equal(0, shown);
            }
            finally
            {
                if (second != null)
                    workspaces.CloseWorkspace(second, true);
                workspaces.CloseWorkspace(first, true);
                System.IO.File.Delete(first.FilePath);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A panel docked back after its "keep on top" was switched on (the panel menu's TopMost, then Attach) keeps the
        /// flag, and a colour scheme change on its tab gives it again (topMostApplicationLevel: Workspace.ApplyThemeToPanels);
        /// owned by its workspace's form, as the shown tab makes it (WorkspaceManager.AttachWorkspaceForm), it stays in its
        /// dock pane.
        /// </summary>
        [Fact]
        public void PanelDockedBackAfterKeepOnTopStaysInItsPaneThroughASchemeChange()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace first = workspaces.ActiveWorkspace;
            try
            {
                first.HostForm.Show();
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL");
                panel.IsDetached = true;
                panel.IsFloating = !panel.IsFloating;
                panel.IsDetached = false;
                workspaces.AttachWorkspaceForm(first);
                Control pane = panel.Parent;
                // The settings' OK saves the workspaces, then gives the panels their saved settings.
                workspaces.CloseAllWorkspaces(false);
                TalnoNor.Workspaces.WorkspaceManager.ApplyTabTheme(workspaces.FindTabItem(first), first);

                Assert.Same(pane, panel.Parent);
            }
            finally
            {
                workspaces.CloseWorkspace(first, true);
                System.IO.File.Delete(first.FilePath);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A workspace reads the file it is given (Workspace.LoadFromFile), not the path it held before.
        /// </summary>
        [Fact]
        public void WorkspaceLoadsTheFileItIsGiven()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GivenWorkspace.wrk");
            System.IO.File.WriteAllText(file, "<settings name=\"Given\" locked=\"false\"><panels /></settings>");
            try
            {
                TalnoNor.Workspaces.Workspace workspace = new TalnoNor.Workspaces.Workspace();
                Assert.True(workspace.LoadFromFile(file));
                Assert.Equal("Given", workspace.Name);
            }
            finally
            {
                System.IO.File.Delete(file);
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The close of all workspaces run as a task (CloseAllWorkspacesAsync) closes an empty workspace's window on the UI thread
        /// and removes the workspace.
        /// </summary>
        [Fact]
        public void AsyncCloseAllClosesEmptyWorkspacesOnTheUiThread()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace first = workspaces.ActiveWorkspace;
            int closedOn = -1;
            try
            {
                first.HostForm.Disposed += (s, e) => closedOn = System.Threading.Thread.CurrentThread.ManagedThreadId;
                System.Threading.Tasks.Task close = workspaces.CloseAllWorkspacesAsync(true);
                for (int i = 0; i < 300 && !close.Wait(10); i++)
                    Application.DoEvents();

                Assert.True(close.IsCompleted, "the close of all workspaces does not end");
                Assert.Equal(System.Threading.Thread.CurrentThread.ManagedThreadId, closedOn);
                Assert.DoesNotContain(first, workspaces.Workspaces);
            }
            finally
            {
                if (workspaces.Workspaces.Contains(first))
                    workspaces.CloseWorkspace(first, true);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
