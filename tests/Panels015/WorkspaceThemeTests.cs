using System;
using System.Linq;
using System.Runtime.InteropServices;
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
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            try
            {
                first.HostForm.Show();
                App.Panels.ApplicationPanelBase panel = new App.Panels.AccessControl(null).OpenPanel("POSITIONSPANEL");
                Application.DoEvents();
                panel.IsDetached = true;
                // Shown as the detach shows it beside a main window on the screen.
                panel.Visible = true;
                Application.DoEvents();

                // Each control's window lies in a frame window of Mono's X11 driver, a child of the panel's window.
                long[] frames = panel.Controls.Cast<Control>().Where(c => c.IsHandleCreated).Select(c => { XChildren(display, c.Handle, out IntPtr frame); return (long)frame; }).OrderBy(w => w).ToArray();
                Assert.Equal(frames, XChildren(display, panel.Handle, out _).Select(w => (long)w).OrderBy(w => w).ToArray());
            }
            finally
            {
                XCloseDisplay(display);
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

        private static IntPtr[] XChildren(IntPtr display, IntPtr window, out IntPtr parent)
        {
            XQueryTree(display, window, out _, out parent, out IntPtr children, out uint count);
            IntPtr[] found = new IntPtr[count];
            for (int i = 0; i < count; i++)
                found[i] = Marshal.ReadIntPtr(children, i * IntPtr.Size);
            if (children != IntPtr.Zero)
                XFree(children);
            return found;
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out uint count);

        [DllImport("libX11.so.6")]
        private static extern int XFree(IntPtr data);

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
    }
}
