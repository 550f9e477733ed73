using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AccountSelection;
using QuickTableControls;
using HitTestArea = Interop.NativeMethods.MouseAction;

namespace App.Panels
{
    /// <summary>
    /// The state of the panel base that its pieces (ApplicationPanelBase.cs, .2 to .7,
    /// FXTER.ApplicationPanelNew.cs) share, and the members they call that none of them declares.
    /// The panel's table is PositionStore.
    /// </summary>
    public abstract partial class ApplicationPanelBase
    {
        /// <summary>
        /// The colour of a panel's symbol link: panels of one colour show the same symbol (the
        /// base keeps the last symbol of each colour, keyed by it, also named InstrumentKey).
        /// None (NO, Default) is a panel linked to no colour; AUTO, a grid's child panel that
        /// follows the grid's colour.
        /// </summary>
        public enum ButtonState
        {
            None,
            Yellow,
            Red,
            Green,
            Orange,
            Blue,
            Purple,
            AUTO,
            All,
            Default = None,
            NO = None
        }

        /// <summary>The panel's table, when it shows one.</summary>
        protected internal QuickTable PositionStore;

        /// <summary>How a panel shows its items: as its table, as a grid of cards, as a blotter ...</summary>
        public enum PanelViewMode
        {
            Default,
            Table,
            Grid,
            Blotter,
            Font,
            Internal
        }

        protected PanelViewMode viewMode;

        public PanelViewMode ViewMode
        {
            get { return viewMode; }
            set { viewMode = value; }
        }

        /// <summary>The bar above the panel's content that holds its link control (none by default).</summary>
        public IPanelHeaderBar HeaderBar { get; set; }

        /// <summary>The part of the main window that hosts the panel (none by default).</summary>
        public IPanelHost HostPanel { get; set; }

        public event Action findClicked;

        public event Action alertsManagerClicked;

        protected SearchControl findTarget;
        protected ChartActionToolStrip popupMenu;

        /// <summary>The same popup menu under the fixed income panel's name (it adds its items after BuildPopupMenu and gives it to its table's rows).</summary>
        protected internal ChartActionToolStrip PopupMenu
        {
            get { return popupMenu; }
            set { popupMenu = value; }
        }

        /// <summary>The panel's symbol link colour (a grid sets its children's).</summary>
        public ButtonState m_linking
        {
            get { return linkColor; }
            set { linkColor = value; }
        }

        /// <summary>An account link from another panel is being applied (the panel sends it on to no one).</summary>
        public bool m_noAccountChanged
        {
            get { return isPropagatingAccounts; }
            set { isPropagatingAccounts = value; }
        }

        /// <summary>A symbol link from another panel is being applied.</summary>
        public bool m_noSymbolChanged
        {
            get { return isPropagatingSymbols; }
            set { isPropagatingSymbols = value; }
        }

        /// <summary>The header offers the maximize button.</summary>
        public bool m_canMaximize
        {
            get { return (headerButtons & HeaderButtonFlags.Maximize) != 0; }
            set { headerButtons = value ? headerButtons | HeaderButtonFlags.Maximize : headerButtons & ~HeaderButtonFlags.Maximize; }
        }
        private static ChartActionToolStrip pendingCallback;
        private bool IsLinkingEnabled;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel quitFullscreenLabel;
        private ToolStripMenuItem groupByMenuItem;
        private Panel overlayPanel;
        private ArrayList legacyItems = new ArrayList();
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel infoLabel;
        protected global::Charting.AppContext application;
        private ChartMenuItem settingsMenuItem;
        private static ChartActionToolStrip activeMenu;
        protected FormActivation.PanelState statusKind;
        private List<AccountLookup.AccountLookup2> instrumentList;
        private static System.Collections.Concurrent.ConcurrentDictionary<ButtonState, LorbeVik.Cache.Instruments.InstrumentDescription> instrumentCache = new System.Collections.Concurrent.ConcurrentDictionary<ButtonState, LorbeVik.Cache.Instruments.InstrumentDescription>();
        private ToolStripMenuItem filterManagerMenuItem;
        private ToolStripMenuItem columnsMenuItem;
        private ToolStripMenuItem alertsMenuItem;
        private bool isFloating;
        private ToolStripMenuItem symbolInfoMenuItem;

        /// <summary>The Symbol Info item AddSymbolInfoMenu puts in the panel's menu (null before; the consensus panel moves it between its two table menus).</summary>
        protected ToolStripMenuItem SymbolInfoMenuItem
        {
            get { return symbolInfoMenuItem; }
        }
        public ApplicationPanelBase PanelWindow { get { return this; } }

        private static Brush pressedButtonBrush { get { return AppContext2.Instance.ThemeColors.Brushes.WindowHeaderButtonHoverBackBrush; } }
        private ToolStripMenuItem lockMenuItem;
        protected ToolStripMenuItem findMenuItem;
        private App.Panels.HeaderButton CurrentHitArea;
        protected internal ToolStripMenuItem exportMenuItem;
        private int zoomLevel;
        private string visualName;
        private bool showHeaderFlag;
        private Overlays.PanelLocker overlayHelper;
        private ToolStripMenuItem exportHotkeyMenuItem;
        private string captionText;
        private static Image yellowLinkImage;
        private ToolStripMenuItem unlockMenuItem;
        private int secondIndex;
        private static Image redLinkImage;
        private static Image purpleLinkImage;
        private bool populated;
        private int pendingIndex;
        private static Image orangeLinkImage;
        private string notAllowedText;
        protected string loadingText;
        protected ButtonState linkColor;
        private int limitedWidth;
        private int limitedHeight;
        protected bool isResizable;
        protected bool isPropagatingAccounts;
        private static bool isPopupSuppressed;
        private bool isMenuEnabled;
        private bool isFullscreen;
        private bool isClosing;
        private string helpFileLink;
        private string guidstr;
        private static Image greenLinkImage;
        private int firstIndex;
        private static ButtonState defaultState;
        protected System.ComponentModel.Container components;
        private static Image blueLinkImage;
        public HitTestArea PendingHitCode { get; set; }
        private bool IsDragLocked;
        private bool useCompactPadding;
        private bool toolBarAvailable = true;
        private bool suppressLayout;
        private List<OrderTypes.ConditionGroup> rowsB;
        private List<OrderTypes.ConditionGroup> rowsA;
        private ToolStripMenuItem resetSchemeDefault;
        private string primaryKind;
        private Control parentBeforeFullscreen;
        private string notAllowedCaptionKey;
        private AccountLookup.AdvancedSymbolLookup lookupControl;
        private static Bitmap linkImage { get { return defaultLinkImage as Bitmap; } set { defaultLinkImage = value; } }
        private static ToolStripMenuItem linkEmptyMenuItem;
        private bool isTitleShown;
        private bool isSatellite;
        private bool isEnabledFlag;
        private bool hideAutoHide;
        private Color headerColor;
        private Pen headerBottomPen;
        private bool groupByItemsBuilt;
        private ResizeDirections dockMode;
        private int detachW;
        private int detachH;
        private bool destroyed;
        private static Image defaultLinkImage;
        private ToolStripMenuItem columnsMenu;
        private bool columnManagerAvailable;
        private static Image accountsOnImage { get { return AccountMenuDefault; } }
        private static List<com.TalnoNor.Trading.cache.Account> accountList;
        private ToolStripMenuItem LoadDealOnChartMenu;
        private static List<string> DefaultColumnNames;
        private Type[] types;
        private System.Xml.XmlElement tableElement;
        private ToolStripMenuItem syncMenuItem;
        private ToolStripMenuItem symbolLinksMenu;
        private bool symbolInfoAllowedFlag;
        private ToolTip stateTooltip;
        private bool stateLoaded;
        private bool showLotsInAmounts;
        private SelectionKind selectionKind;
        private string selectedKey;
        private string secondaryKind;
        private FormWindowState savedWindowState;
        protected ToolStripMenuItem refreshMenuItem;
        private System.Xml.XmlElement propertiesElement;
        private static Image minimizeImage { get { return Minimize; } set { Minimize = value as Bitmap; } }
        private Rectangle maximizeButtonRect;
        private Rectangle lockZone;
        private static ToolStripMenuItem linkYellowMenuItem;
        private static ToolStripMenuItem linkRedMenuItem;
        private static ToolStripMenuItem linkPurpleMenuItem;
        private static Image linkPressedImage { get { return LinkMenuButtonHover; } }
        private static ToolStripMenuItem linkOrangeMenuItem;
        private static ToolStripMenuItem linkGreenMenuItem;
        private static ToolStripMenuItem linkBlueMenuItem;
        private bool keyPressProcessedByHotkey;
        private bool isVisibleFlag;
        private bool isSortable;
        private bool isReattaching;
        private bool isPinned;
        private bool isPinnable;
        private bool isLinkingActive;
        private bool isInitializedFlag;
        private bool isHotkeyTarget;
        private bool isHotkeyHost;
        private bool isExportAvailable;
        private bool isDisposed;
        private bool isAutoHeight;
        protected bool isAccountLinkable;
        private Bitmap inactiveImage;
        private Rectangle helpButtonRect;
        private Rectangle headerRect;
        /// <summary>The buttons the panel's header shows (the panels set it under the names below).</summary>
        protected HeaderButtonFlags headerButtons = HeaderButtonFlags.Default;

        public HeaderButtonFlags HeaderButtons
        {
            get { return headerButtons; }
            set { headerButtons = value; }
        }

        /// <summary>The panel opens docked by default rather than floating (the workspace reads it).</summary>
        public bool yvx = true;

        /// <summary>The panel is not shown in the dock panel when it opens (the workspace reads it).</summary>
        public bool yvj;

        /// <summary>The panel's default settings are saved already (the workspace sets it).</summary>
        public bool zaf;

        /// <summary>
        /// The left edge and the width of the panel's own tab in its pane's tab strip (0, 0 when
        /// the strip has no tab for it). The strip keeps its tabs to itself, so they are read
        /// through reflection.
        /// </summary>
        private void GetTabBounds(out int tabLeft, out int tabWidth)
        {
            tabLeft = 0;
            tabWidth = 0;
            var strip = Pane?.TabStripControl;
            if (strip == null)
                return;
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
            var tabs = typeof(WeifenLuo.WinFormsUI.Docking.DockPaneStripBase).GetProperty("Tabs", flags)?.GetValue(strip) as IEnumerable;
            if (tabs == null)
                return;
            foreach (object tab in tabs)
            {
                object content = tab.GetType().GetProperty("Content", flags)?.GetValue(tab);
                Rectangle? bounds = tab.GetType().GetProperty("Rectangle", flags)?.GetValue(tab) as Rectangle?;
                if (content == this && bounds.HasValue)
                {
                    tabLeft = bounds.Value.Left;
                    tabWidth = bounds.Value.Width;
                    return;
                }
            }
        }

        /// <summary>Where an image of this size sits centred in the rectangle.</summary>
        private static Point CenterLocation(Rectangle bounds, Size size)
        {
            return new Point(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2);
        }

        /// <summary>The panels shown as tabs (documents) of one tabbed container.</summary>
        internal sealed class TabbedDocuments
        {
            public readonly List<ApplicationPanelBase> documents = new List<ApplicationPanelBase>();
        }

        /// <summary>The tabbed container the panel is a document of (none while it is docked on its own).</summary>
        internal TabbedDocuments workspacePanel;

        /// <summary>The tab strip that shows the panel's tab in such a container.</summary>
        internal Control panelTabsHolder;

        /// <summary>The order entry control the panel hosts (the order entry panel's), whose form takes the caption.</summary>
        public virtual Control EntryControl
        {
            get { return null; }
        }

        /// <summary>The header shows the panel menu button.</summary>
        private bool isMenuButtonVisible = true;

        /// <summary>The header shows the account link button (a panel of an account, while accounts are linked).</summary>
        private bool isAccountsButtonVisible;

        /// <summary>The account link button is pressed (the panel keeps its accounts).</summary>
        private bool isAccountsButtonLocked;

        /// <summary>The width left for the caption between the header's left edge and its buttons.</summary>
        private int captionMaxWidth;

        /// <summary>The width the header's buttons take.</summary>
        private int headerReservedWidth;

        /// <summary>The panel sits docked in a dock panel (not floating, not auto-hidden, not detached).</summary>
        public bool IsDocked
        {
            get
            {
                return DockPanel != null && !IsFloat && DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden
                    && DockState != WeifenLuo.WinFormsUI.Docking.DockState.Unknown;
            }
        }
        private Rectangle fullsizeButtonRect;
        private bool filterDisabled;
        private bool enableNew;
        private static Image emptyLinkImage;
        private Rectangle dockZone;
        private Size defaultSize;
        private bool collapsible;
        private Rectangle closeZone;
        private Rectangle closeButtonRect;
        private string amountText;
        private bool allowPrintMenuPoint;
        private ToolStripMenuItem allAccountsMenu;
        private Bitmap activeImage;
        private Rectangle accountLinkButtonRect;
        private static StringFormat TextFormat;
        private Point DragStartPoint;
        private WeifenLuo.WinFormsUI.Docking.DockState CurrentDockState;
        private Image yellowLinkPressedImage;
        private com.TalnoNor.Trading.controls.element.FormWindowStateHelper windowState;
        private Bitmap triggerWhiteImage;
        private Bitmap triggerImage;
        private static Image restorePressedImage { get { return ExitFullScreenHover; } }
        private static Image restoreImage { get { return ExitFullScreen; } }
        private bool resetRegionOnResize;
        private Image redLinkPressedImage;
        private Image purpleLinkPressedImage;
        private Action propertiesAction;
        private Action popupClosed;
        private Image orangeLinkPressedImage;
        private Control notFoundAccountText;
        private Control noDataAvailableLabel;
        private Bitmap minimizeWhiteImage;
        private static Image minimizePressedImage { get { return MinimizeHover; } }
        private static Image maximizePressedImage { get { return MaximizeHover; } }
        private static Image maximizeImage { get { return Maximize; } }
        private Bitmap linkYellowImage;
        private Bitmap linkWhiteImage;
        private Bitmap linkTransparentImage;
        private Bitmap linkRedImage;
        private Bitmap linkGreenImage;
        private Bitmap linkGrayImage;
        private Bitmap linkBrownImage;
        private Bitmap linkBlueImage;
        private Bitmap linkBlackImage;
        private bool isUseInstrumentName;
        private bool isPropagatingSymbols;
        private bool isGridVisible;
        private bool isFilterable;
        private bool isDraggable;
        private bool isCollapsible;
        private bool isCloseable;
        private bool isBorderHidden;
        private bool isAutoSized;
        private bool isActivationLocked;
        private static Image hotkeyPressedImage;
        private static Image hotkeyImage;
        private string helpTopic;
        private static Image helpPressedImage { get { return ActionsButtonHover; } }
        private static Image helpImage { get { return ActionsButton; } }
        private int headerRowCount;
        // The header strip of a floating or linked panel is drawn with the theme's header brush (HH, LoadThemeResources).
        private Brush headerBrush { get { return HH; } }
        private Image greenLinkPressedImage;
        private Bitmap filterWhiteImage;
        private Bitmap filterImage;
        private Control emptyMessageSplashControl;
        private bool drawHeaderBottomLine;
        private FormWindowState detachedWindowState;
        private Image defaultLinkPressedImage;
        private SolidBrush customColor;
        private static Image closePressedImage { get { return CloseHover; } }
        private static Brush closePressedBrush { get { return AppContext2.Instance.ThemeColors.Brushes.WindowHeaderCloseButtonHoverBackBrush; } }
        private static Image closeLinkPressedImage { get { return CloseHoverInTray; } }
        private static Image closeLinkImage { get { return CloseInTray; } }
        // The header buttons' pictures and brushes are read under these names; LoadThemeResources loads them
        // under the theme images' names (16_16_close_default, ..._hover, account_checked ...).
        private static Image closeImage { get { return CloseImage; } }
        private Image blueLinkPressedImage;
        private Bitmap attachWhiteImage;
        private Bitmap attachImage;
        private Bitmap alertsIcon;
        private static Image accountsOffImage { get { return AccountMenu_0; } }
        private static Brush accountsHoverBrush { get { return AccountColor; } }
        public event Action<bool> ShowToolBarChanged;
        private static Bitmap PinHover;
        private static Bitmap Pin;
        private WeifenLuo.WinFormsUI.Docking.DockState PanelDockState;
        private static Bitmap MinimizeHover;
        private static Bitmap Minimize;
        private static Bitmap MaximizeHover;
        private static Bitmap Maximize;
        private static Bitmap LinkMenuHover_5;
        private static Bitmap LinkMenuHover_4;
        private static Bitmap LinkMenuHover_3;
        private static Bitmap LinkMenuHover_2;
        private static Bitmap LinkMenuHover_1;
        private static Bitmap LinkMenuHover_0;
        private static Bitmap LinkMenuButtonHover;
        private static Brush LN;
        private bool IsDetachedWindow;
        public Font HeaderFont { get; set; }
        private static Brush HH1;
        private static Brush HH;
        private static Bitmap FullScreenHover;
        private static Bitmap FullScreen;
        private static Bitmap ExitFullScreenHover;
        private static Bitmap ExitFullScreen;
        private static Bitmap CloseInTray;
        private static Bitmap CloseImage;
        private static Bitmap CloseHoverInTray;
        private static Bitmap CloseHover;
        private static Bitmap ActionsButtonHover;
        private static Bitmap ActionsButton;
        private static Bitmap AccountMenu_0;
        private static Bitmap AccountMenuDefault;
        private static SolidBrush AccountColor;
    }
}
