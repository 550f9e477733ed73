using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TradePanel = App.Panels.ApplicationPanelBase;

namespace TalnoNor.Workspaces
{
    /// <summary>
    /// The workspace manager under the names the main window and the panels use for it
    /// (Application2.DockManager, the main window's dockManager / workspaceManager / tabbedMdi):
    /// each forwards to the member above that does the job.
    /// </summary>
    public partial class WorkspaceManager
    {
        private TradePanel fullscreenPanel;
        private TradePanel currentPanel;
        private FileWatcher workspaceWatcher;

        /// <summary>
        /// The panel shown over the whole window, if any (the panel sets it when it goes full
        /// screen).
        /// </summary>
        public TradePanel FullscreenPanel
        {
            get { return fullscreenPanel; }
            set { fullscreenPanel = value; }
        }

        /// <summary>
        /// The workspaces of program.ini or a workspace's layout are being loaded: panels that restore
        /// their own symbols meanwhile don't pass them on.
        /// </summary>
        public bool IsLayoutLoading
        {
            get { return isLoadingSettings || (ActiveWorkspace != null && ActiveWorkspace.IsLoading); }
        }

        public Screens.MainForm MainUIForm
        {
            get { return Screens.MainForm.HasInstance ? Screens.MainForm.Instance : null; }
        }

        /// <summary>
        /// The main window saves the workspaces and shuts the program down: no login is offered any
        /// more.
        /// </summary>
        public static bool IsShuttingDown
        {
            get { return Screens.MainForm.HasInstance && Screens.MainForm.Instance.ClosingInProgress; }
        }

        /// <summary>
        /// A panel that stops floating above the others belongs to the main window again: the
        /// workspace's form owns it and the main window takes the activation.
        /// </summary>
        public void ActivateMainForm(TradePanel panel)
        {
            AssignOwnerForm(panel);
            Screens.MainForm mainForm = MainUIForm;
            if (mainForm != null && mainForm.Visible)
            {
                mainForm.Activate();
            }
        }

        /// <summary>
        /// After the login the workspaces are there: loaded here only when nothing loaded them yet.
        /// </summary>
        public void LoadWorkspace()
        {
            if (!IsInitialized)
            {
                RestoreWorkspaces();
            }
        }

        public void SelectWorkspace(Workspace workspace, bool activate)
        {
            ActiveWorkspace = workspace;
        }

        /// <summary>
        /// A workspace can go back to its default layout when one with its file name ships with the
        /// program.
        /// </summary>
        public bool CanResetToDefault(Workspace workspace)
        {
            return workspace != null && HasSavedFile(workspace);
        }

        public bool CurrentWorkspaceFileSave(bool quietMode)
        {
            return ActiveWorkspace != null && SaveWorkspace(ActiveWorkspace, quietMode);
        }

        public void SaveAll(bool quietMode)
        {
            foreach (Workspace workspace in Workspaces)
            {
                SaveWorkspace(workspace, quietMode);
            }
        }

        public List<T> GetPanels<T>()
        {
            return GetItemsOfType<T>();
        }

        /// <summary>
        /// A workspace tab takes the theme: its workspace window and panels, and the tab the images of its lock state.
        /// </summary>
        public static void ApplyTabTheme(AdvancedTabItem item, Workspace workspace)
        {
            workspace.ApplyThemeToPanels();
            SetLockIcon(item, workspace);
        }
        /// <summary>
        /// The program runs as a window of its own: never embedded in another host (the Unity3D
        /// mode of the original, where workspace tabs can't be renamed or closed). Nothing in this
        /// program declares such a mode.
        /// </summary>
        internal static bool IsEmbeddedMode
        {
            get { return false; }
        }

        /// <summary>
        /// A panel type's display name (its header, e.g. in the throttling messages): the header
        /// of an open panel of that type, else the type id itself.
        /// </summary>
        internal static string PanelDisplayName(string panelName)
        {
            if (Instance != null)
            {
                foreach (TradePanel panel in Instance.GetItemsOfType<TradePanel>())
                {
                    if (panel != null && panel.ToString() == panelName && !string.IsNullOrEmpty(panel.PanelHeader))
                    {
                        return panel.PanelHeader;
                    }
                }
            }
            return panelName;
        }
    }
}
