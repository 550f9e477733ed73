using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using AccountLookup;
using App.Panels;
using BlotterRenderers;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderEntry2;
using TalnoNor.Workspaces;
using ReportMessage = App.Messages2.DetailMessage;
using BrokerMessageInfo = OrderTypes.IpoEntry;

namespace Screens
{
    /// <summary>
    /// The main window's state: the controls its pieces build (tab strip, toolbar, info bar, status
    /// bar, account widget), the session it serves, its flags and counters. A control several pieces
    /// name differently is one field; the other names forward to it.
    /// </summary>
    public partial class MainForm
    {
        private static MainForm instance;
        private static ApplicationPanelBase hotkeyPanel;

        private global::Charting.AppContext session;
        private WorkspaceManager dockManager;

        private AdvancedTabStrip workspaceTabStrip;
        private AdvancedToolStrip mainToolStrip;
        private InfoBarStrip infoBar;
        private StatusBarControl statusBarControl;
        private AccountDetailsWidget accountDetailsWidget;
        private AdvancedLabel statusLabel;
        private readonly CaptionStatusBar statusBarOnCaption = new CaptionStatusBar();
        private ChartActionToolStrip toolbarContextMenu;
        private ChartActionToolStrip tabItemContextMenu;
        private List<string> toolbarButtonKeys;
        private ToolStripItem closeAllPositionsButton;
        private ToolStripItem closeAllOrdersButton;
        private ToolStripItem mamManagerButton;
        private ToolStripItem closeAllPositionsItem;
        private ToolStripItem closeAllOrdersItem;
        private ToolStripItem strategyManagerItem;
        private ToolStripItem assetBalancesItem;
        private IWin32Window toolbarEditorOwner;

        private bool toolbarVisible;
        private bool statusBarVisible;
        private bool adminPanelVisible;
        private bool isLocked;
        private bool initialized;
        private bool initializing;
        private bool isInitialized;
        private bool settingsLoaded;
        private bool isLoaded;
        private bool isStarted;
        private bool runPending;
        private bool showAllowed;
        private bool formsShown;
        private bool modulesChanged;
        private bool displaySettingsChanged;
        private bool maximizeOnLoad;
        private bool startEvoCodeOnLoad;
        private bool playStartupSound;
        private bool trayMenuOpen;
        private bool changingWindowState;
        private bool warmUpQueued;
        private bool shouldWindowStateUpdate;
        private bool skipBoundsRecalc;
        private bool bUpRecalcOnResize;
        private bool m_bRefsh;
        private bool _bInMoveOrResize;
        private bool _timerIsInProgress;
        private bool _atLeastOneSymbolRequestFailed;
        private int displayMode;
        private int guiIterator;
        private int cacheIterator;
        private int iCycleWaiting;
        private int _timerCount;
        private int _slowTimerCount;
        private int _automaticSaveRetryCount;
        private int _mainFormPreX;
        private int _mainFormPreY;
        private int _mainFormPrewidth;
        private int _mainFormPreheight;
        private System.Collections.ArrayList _htProperties;
        private FormWindowState windowStateBeforeTray;
        private FormWindowState restoreWindowState;
        private FormWindowState _fwsLastStateNonMinimazed;
        private System.Collections.ArrayList evoCodeArguments;
        private Thread workerThread;
        private readonly object saveLock = new object();
        private readonly HashSet<string> _symbolsFailedToRequest = new HashSet<string>();

        private HashSet<Form> childForms;
        private readonly List<Form> hiddenForms = new List<Form>();
        private List<string> loadedModuleFiles;
        private List<ReportMessage> pendingMessages;
        private readonly List<ReportMessage> pendingReportMessages = new List<ReportMessage>();
        private List<BrokerMessageInfo> pendingMessageInfos = new List<BrokerMessageInfo>();
        private StartupScreen startupScreen;
        private Action initializeCompleted;
        private Control captionLeftControl;
        private Control captionRightControl;
        private ToolStripItem _miChart;
        private ToolStripItem _miChartProtected;
        private ToolStripItem _miInsertOrders;
        private ToolStripItem _miInsertProtectiveOrders;
        private ToolStripItem _quickOrdering;
        private ToolStripItem _quickOrderingProtected;
        private static object cachedItem;
        private static object cachedState;
        private bool isWOS;
        private bool isExtended;
        private bool isAlgoTraderVisible;
        private EventHandler ReinitializeEvent;
        private EventHandler RePopulate;
        private Action SettingsUpdated;

        /// <summary>
        /// The main window as the workspaces and other screens reach it.
        /// </summary>
        public static MainForm CurrentForm
        {
            get { return instance; }
        }

        /// <summary>
        /// The tab strip of the workspaces (WorkspaceManager keeps one tab per workspace in it).
        /// </summary>
        public AdvancedTabStrip WorkspaceTabs
        {
            get { return workspaceTabStrip; }
        }

        /// <summary>
        /// The workspace forms are shown while the window is not in the tray.
        /// </summary>
        public bool WorkspacesVisible
        {
            get { return !InTray; }
        }

        /// <summary>
        /// Set once Initialize has run (the first login): a later login is a relogin.
        /// </summary>
        public bool IsInitialized
        {
            get { return initialized; }
        }

        /// <summary>
        /// Set once the form has loaded (OnLoad).
        /// </summary>
        public bool IsLoaded
        {
            get { return isLoaded; }
        }

        /// <summary>
        /// Set when the login finished before the layout was loaded: the session start (StartSession) waits for the
        /// layout (OnLoginCompleted), and the login screen starts it after loading the workspace.
        /// </summary>
        public bool AutoRun
        {
            get { return runPending; }
        }

        /// <summary>
        /// Set when the window saves and shuts the program down (ConfirmCloseAndSave): no panel is
        /// docked into it any more.
        /// </summary>
        public bool ClosingInProgress { get; private set; }

        /// <summary>
        /// The window is on the screen (not hidden in the tray): a panel that floats out of it shows.
        /// </summary>
        public bool IsShown
        {
            get { return Visible && !InTray; }
        }

        /// <summary>
        /// The script IDE's editor panel comes to the front: its workspace becomes the active one.
        /// </summary>
        public void ActivateEditor(BuilderPanels.EditorsPanel editor)
        {
            foreach (TalnoNor.Workspaces.Workspace workspace in dockManager.Workspaces)
            {
                if (workspace.PanelList.Contains(editor))
                {
                    dockManager.ActiveWorkspace = workspace;
                    break;
                }
            }
            editor.Activate();
        }

        /// <summary>
        /// The workspaces and their docking (the panels reach the active workspace as Docking.MainDock).
        /// </summary>
        public WorkspaceManager Docking
        {
            get { return dockManager; }
        }

        /// <summary>
        /// The login screen loads the workspaces unless this is set.
        /// </summary>
        public bool SkipWorkspaceLoading { get; set; }
        private AdvancedToolStrip toolStrip { get { return mainToolStrip; } }

        // The restore bounds and state the settings give (callBack) and the window keeps (OnMove,
        // OnResize), under both pieces' names.
        private int x { get { return _mainFormPreX; } set { _mainFormPreX = value; } }
        private int y { get { return _mainFormPreY; } set { _mainFormPreY = value; } }
    }
}
