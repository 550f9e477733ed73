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

        public static WorkspaceManager DockManager
        {
            get { return Instance; }
        }

        /// <summary>
        /// The saved "workspaseMgr" node of program.ini; LoadWorkspaces applies it.
        /// </summary>
        public XmlNode Settings
        {
            get { return SavedSettings; }
            set { SavedSettings = value; }
        }

        /// <summary>
        /// The "workspaseMgr" node to save into program.ini.
        /// </summary>
        public XmlNode LayoutNode
        {
            get { return WorkspaceSettings; }
        }

        public bool IsLoaded
        {
            get { return IsInitialized; }
        }

        public Workspace CurrentWorkspace
        {
            get { return ActiveWorkspace; }
        }

        public Workspace ActiveWindow
        {
            get { return ActiveWorkspace; }
        }

        public Workspace ActiveDockPanel
        {
            get { return ActiveWorkspace; }
        }

        public List<Workspace> Windows
        {
            get { return Workspaces; }
        }

        /// <summary>
        /// The panels of every workspace.
        /// </summary>
        public List<TradePanel> Panels
        {
            get { return GetItemsOfType<TradePanel>(); }
        }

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
        /// The workspaces, each with its panels (the panel base walks them all to link accounts and
        /// symbols).
        /// </summary>
        public List<Workspace> DockPanels
        {
            get { return Workspaces; }
        }

        /// <summary>
        /// The workspace the panels dock into and take the keys of: the active one.
        /// </summary>
        public Workspace MainDock
        {
            get { return ActiveWorkspace; }
        }

        public Workspace SelectedWorkspace
        {
            get { return ActiveWorkspace; }
        }

        /// <summary>The main window's workspace the side bar places its panels over (the active one).</summary>
        public Workspace MainWorkspace
        {
            get { return ActiveWorkspace; }
        }

        public Workspace Layout
        {
            get { return ActiveWorkspace; }
        }

        /// <summary>
        /// The workspace that takes the placement of a dragged toolbar button.
        /// </summary>
        public Workspace General
        {
            get { return ActiveWorkspace; }
        }

        /// <summary>
        /// The workspaces of program.ini or a workspace's layout are being loaded: panels that restore
        /// their own symbols meanwhile don't pass them on.
        /// </summary>
        public bool IsLayoutLoading
        {
            get { return isLoadingSettings || (ActiveWorkspace != null && ActiveWorkspace.IsLoading); }
        }

        /// <summary>
        /// The panels are hidden with the main window in the tray.
        /// </summary>
        public bool IsHidingPanels
        {
            get { return IsTrayMode; }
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
        /// Set while ActivateMainForm hands the activation back to the main window.
        /// </summary>
        public bool IsActivating { get; private set; }

        /// <summary>
        /// A panel that stops floating above the others belongs to the main window again: the
        /// workspace's form owns it and the main window takes the activation.
        /// </summary>
        public void ActivateMainForm(TradePanel panel)
        {
            IsActivating = true;
            try
            {
                AssignOwnerForm(panel);
                Screens.MainForm mainForm = MainUIForm;
                if (mainForm != null && mainForm.Visible)
                {
                    mainForm.Activate();
                }
            }
            finally
            {
                IsActivating = false;
            }
        }

        public void LoadWorkspaces()
        {
            RestoreWorkspaces();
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

        public void Repopulate(DataCache dataCache)
        {
            RefreshData(dataCache);
        }

        public void SelectWorkspace(Workspace workspace, bool activate)
        {
            ActiveWorkspace = workspace;
        }

        public void CreateWorkspace()
        {
            AddNewWorkspace();
        }

        public void RemoveWorkspace(Workspace workspace, bool isExit)
        {
            CloseWorkspace(workspace, isExit);
        }

        /// <summary>
        /// A workspace can go back to its default layout when one with its file name ships with the
        /// program.
        /// </summary>
        public bool CanResetToDefault(Workspace workspace)
        {
            return workspace != null && HasSavedFile(workspace);
        }

        public void ShowContextMenu(Control parent, Action onClose)
        {
            ShowWorkspaceSelector(parent, onClose);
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

        /// <summary>
        /// Saves every workspace's layout (CloseAllWorkspaces closes only empty ones, and only on
        /// exit).
        /// </summary>
        public Task SaveLayoutAsync(bool isExit)
        {
            return CloseAllWorkspacesAsync(isExit);
        }

        public List<T> GetPanels<T>()
        {
            return GetItemsOfType<T>();
        }

        public void SetTrayMode(bool state)
        {
            SetTrayState(state);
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
                foreach (TradePanel panel in Instance.Panels)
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
