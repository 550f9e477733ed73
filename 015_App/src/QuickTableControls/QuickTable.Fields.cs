using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Accounts;
using AccountSelection;
using App.Panels;
using com.TalnoNor.Trading.util;
using TableAlerts;
using Alert = OrderTypes.Alert;
using DisplayMode = QuickTableControls.TableSelectionMode;
using Core2;

namespace QuickTableControls
{
    /// <summary>
    /// The state of the table that its pieces (QuickTable.cs, .2 to .8, QuickTable1.cs) share,
    /// the members they call that none of them declares, and the settings the panels give it.
    /// Several pieces name one value differently (columns and tableColumns, comparingTypes and
    /// ColumnDataTypes, scrollDirection and SortColumnIndex2 for the grouping column ...): one
    /// field holds it and the other names read and write that field.
    /// </summary>
    public partial class QuickTable
    {
        public delegate void AfterEditHandler(object sender, GridItem item, int index, object value, int comboIndex);

        public delegate void AfterButtonHandler(GridItem item, int index);

        public delegate void AmountTextHandler(string text, bool hasFilter, string filterStr);

        public partial class BeforeScrollingRowEventArgs
        {
            private readonly bool isUp;

            /// <summary>The table scrolls up (else down).</summary>
            public bool IsUp
            {
                get { return isUp; }
            }

            /// <summary>Set by a handler to keep the table from scrolling.</summary>
            public bool Cancel { get; set; }
        }

        public List<TableRow> rows;
        public List<QuickTableColumn> columns;
        private ChartPanelHost tableView;
        private List<string> selectedItemIds;
        private AlertModel filterModel;
        private int scrollDirection = -1;
        private TableAlerts.TableAlert filterGroups;
        private Dictionary<string, TableRow> rowsByItemId;
        public int rowHeight;
        private Control activeEditor;
        private int scrollOffset;
        private Dictionary<string, GroupRow> visibleRows;
        private HitTestInfo2 hitInfo;
        public InteractionMode InteractionMode { get; set; }
        private Point mouseLocation;
        private Rectangle verticalTrack;
        public TableSelectionMode selectionMode;
        private int horizontalOffset;
        private ChartActionToolStrip columnMenu;
        private Rectangle horizontalTrack;
        // The columns in display order (the table paints its headers and cells through them).
        private List<QuickTableColumn> displayColumns { get { return displayOrderColumns; } }
        private List<int> internalColumnIds = new List<int>();
        private int activeColumnIndex = -1;
        private int totalColumnWidth;
        private bool showHeader = true;
        private Panel editorPanel;
        private CellBorderStyle2 borderStyle;
        private int clientWidth;
        private int totalRowCount;
        private QuickTableComparingType[] comparingTypes = new QuickTableComparingType[0];
        private List<int> aggregatedColumnIndexes = new List<int>();
        private bool isTopAligned;
        private bool hasHeaderRow;
        private Pen gridPen;
        private List<TableRow> cachedRows;
        private List<QuickTableColumn> allColumns { get { return columns; } }
        private bool IsHoverActive;
        private int visibleRowCount;
        private Rectangle verticalThumb;
        private Dictionary<string, bool> rememberGroupByCollapse;
        private Rectangle horizontalThumb;
        private bool horizontalScrollVisible;
        private Dictionary<string, bool> groupsExpanded;
        private ToolStripMenuItem columnsManagerMenuItem;
        private List<int> additionalColumnsHighlight = new List<int>();
        private TableAlerts.TextFilterAlert searchTrigger;
        private int maxRowCount;
        private int lastRowIndex;
        private TableRow lastRow;
        private bool isDirty;
        private bool interactive;
        private List<QuickTableColumn> formulaColumns = new List<QuickTableColumn>();
        // The cell and header formats the paint reads are the ones the constructor makes: cells left
        // (default) or right aligned, headers centred and wrapped, the empty-table text centred.
        private StringFormat defaultFormat { get { return leftFormat; } }
        private ContextMenuStrip columnsMenu { get { return columnMenu; } }
        private ColumnMonitor columnMonitor;
        private int clientHeight;
        private StringFormat rightFormat;
        private List<IDisposable> pendingDisposables;
        private QuickTableMode mode;
        private int maxHorizontalOffset;
        private StringFormat leftFormat;
        private bool isLocked;
        private Rectangle headerBounds;
        private CellStyle editingStyle;
        private List<string> customDropFormats = new List<string>();
        private StringFormat centerFormat;
        private StringFormat wrapCenterFormat;
        private bool verticalScrollVisible;
        private SolidBrush textBrush;
        private GridItem tableItem;
        private bool showGroupExpanders = true;
        private Color selectionBackColor;
        private bool isResetting;
        private bool isGrouped;
        private Pen hoverRowPen;
        private bool hideScrollBars;
        public string emptyText;
        private HitTestInfo2 editingRow;
        private Pen dropMarkerPen;
        private int dragColumnIndex = -1;
        private List<QuickTableColumn> displayOrderColumns;
        private Color totalRowBackColor;
        private int timerSortCount;
        private int spacingWidth;
        private Rectangle shownTooltipArea;
        private Color separatorColor;
        private Color selectionForeColor;
        private Color selectedRowBackColor;
        private string searchText;
        private int scrollTrackHeight;
        private int scrollDragOffset;
        private int scrollBarAlpha = 255;
        private StringFormat rightAlignedFormat { get { return rightFormat; } }
        private Point mouseDownLocation;
        private bool liveUpdating;
        private bool keepMenuOpen;
        private bool isCheckingRowAlerts;
        private bool isBatchUpdating;
        private Color hoverBackColor;
        private bool headerVisible;
        private Color headerTextColor;
        private Color headerForeColor;
        public Color headerBackColor;
        private SolidBrush headerBackBrush;
        private Color groupHeaderBackColor;
        private bool freezeListSorting;
        private Color footerBackColor;
        private SolidBrush footerBackBrush;
        private Color focusRectangleColor;
        private int firstColumnIndex;
        private int fadeLevel;
        private Control editorHost { get { return editorPanel; } }
        private GridItem editingItem;
        private HitTestInfo2 dropTarget;
        public DisplayMode displayMode;
        private Color disabledForeColor;
        private Dictionary<string, ColumnSetting> columnSettings;
        private bool coloringRows;
        private Color colorLabelColor;
        private Color borderColor;
        private bool autoHeaderHeight;
        private Color alternateRowBackColor;
        private bool allowTotal;
        private bool addToBottom = true;
        private bool AlwaysSelectSelectedRowOnScroll;
        private double verticalThumbExtra;
        private int tickCount;
        private bool suppressFocus;
        private bool sortMarkersEnabled = true;
        internal bool sortDescending { get { return !SortAscending; } set { SortAscending = !value; } }
        private string shownTooltip;
        private int selectedColumnIndex = -1;
        private bool scrollBarsOverlay;
        private bool rowDragEnabled;
        private RowReorderMode reorderMode;
        private bool reopenEditor;
        private Action pendingAction;
        private ApplicationPanelBase parentPanel;
        private LayoutState layoutState;
        private bool isSortActive;
        private bool isMeasurePending;
        private bool isHierarchical;
        private bool isEditing;
        private bool isDisabled;
        private bool isAboutChangeSomeCells;
        private Color hoverTextColor;
        private SolidBrush hoverTextBrush;
        private int horizontalScale;
        // The header text is drawn with the brush HeaderForeColor makes.
        private SolidBrush headerTextBrush { get { return headerForeDrawColor; } }
        private StringFormat headerFormat { get { return wrapCenterFormat; } }
        private bool hasHorizontalScroll;
        private Action<QuickTable> handleAfterPainting;
        private string guid;
        private Brush groupTextBrush;
        private Rectangle groupButtonBounds;
        private Color groupBackColor;
        private SolidBrush groupBackBrush;
        private SolidBrush footerTextBrush;
        private Pen focusRectanglePen;
        private long firstRowTicks;
        private bool firstPaintDone;
        private QuickTableMode filterMode;
        private bool filterEnabled = true;
        private List<int> extraColumnsForHighlight = new List<int>();
        private bool extendGridLines;
        private List<int> excelVisibleColumns;
        private IExcelSyncExporter excelExporter;
        private int editingColumnIndex = -1;
        private bool editHandled;
        private bool drawBorder;
        private bool dragDropDisabled;
        private bool disableColoring;
        private ContextMenuStrip contextMenu;
        private ColumnSelectMode columnSelectMode;
        private bool clearBackground;
        private bool canUpdateSort = true;
        private Pen borderPen;
        private Color backgroundColor;
        private bool autoSort = true;
        private bool autoExpandGroups = true;
        private IQuickTableHost assignedTable;
        private bool alternateRows = true;
        private bool allowCopy;
        private bool allowColumnResize;
        private int alertColumnIndex = -1;
        private List<int> aggregatedColumns { get { return aggregatedColumnIndexes; } }
        private bool wasDragged;
        private List<int> visibleColumnIndexes = new List<int>();
        private Rectangle verticalThumbRect { get { return verticalThumb; } }
        private bool verticalThumbDragging;
        private Rectangle verticalScrollRect { get { return verticalTrack; } }
        private bool useAlternateHighlight;
        private List<int> updatedColumnIndices;
        private bool treeMode;
        private SolidBrush totalRowBackBrush;
        private TableAlerts.TextFilterAlert textFilter { get { return searchTrigger; } set { searchTrigger = value; } }
        private Brush tableBackBrush;
        private bool suppressSelectionEvents;
        private string statusText;
        private bool sortPending;
        private bool sortMarkerHoverEnabled;
        private bool sortLocked;
        private List<int> sortDirections;
        private static Bitmap sortDescendingImage;
        private static Bitmap sortDescendingHotImage;
        private List<int> sortColumnIndices;
        private static Bitmap sortAscendingImage;
        private static Bitmap sortAscendingHotImage;
        private bool showVerticalScroll;
        private bool showSortArrows;
        private bool showHorizontalScroll;
        private bool showHeaderSeparators;
        private bool showFocusRect;
        private bool showColumnMenu;
        private Color shadedBackColor;
        private Pen separatorPen;
        private int selectionStart;
        private Pen selectionPen;
        private SolidBrush selectionForeBrush;
        private int selectionEnd;
        private SolidBrush selectionBackBrush;
        private SolidBrush selectedTextBrush;
        private Brush selectedRowBrush;
        private SolidBrush selectedRowBackBrush;
        private List<int> selectedIndices;
        private Color selectedCellBackColor;
        private Rectangle scrollUpBounds;
        private Rectangle scrollRightBounds;
        private Rectangle scrollLeftBounds;
        private Rectangle scrollDownBounds;
        private double scaleFactor;
        private int rowCreateCount;
        private List<TableRow> rowCache { get { return cachedRows; } }
        private int resizingColumnIndex;
        private bool reserveScrollBarSpace;
        private SolidBrush refreshTextBrush;
        private PrintAreaMode printAreaMode;
        private bool preserveSelectionOnClick;
        private bool paused;
        private Brush parentRowBrush;
        private int lockedColumnIndex = -1;
        private Point lastMousePoint;
        private Point lastMouseLocation;
        private int lastColumnIndex;
        private List<Type> knownTypes;
        private bool keepScrollPosition;
        private bool keepRowInView;
        private bool isVerticalThumbDragging;
        public bool isUpdating;
        private bool isStatic;
        private bool isHorizontalThumbDragging;
        private bool isAlertsGroupConnected;
        private bool includeGroupedRows = true;
        private int idleTicks;
        private Brush hoverRowBrush;
        private Brush hoverButtonBrush;
        private SolidBrush hoverBackBrush;
        private Rectangle horizontalThumbHitRect { get { return horizontalThumb; } }
        private bool horizontalThumbDragging;
        private Rectangle horizontalScrollRect { get { return horizontalTrack; } }
        private double horizontalRatio;
        private int hitRowIndex = -1;
        private bool highlightUpdates;
        private Brush highlightTextBrush;
        private Brush highlightBrush;
        private Color highlightBackColor;
        private List<string> hiddenColumnNames;
        private Pen headerTextPen;
        private Rectangle headerRect { get { return headerBounds; } }
        private SolidBrush headerForeDrawColor;
        private HeaderAction headerAction;
        private bool hasVerticalScroll;
        private bool hasToUpdateTable;
        private bool hasToRefreshUnderlineHighlightInfo;
        private bool hadFocus;
        private bool groupingEnabled;
        private Pen groupPen;
        private Rectangle groupLinkRect;
        private Pen groupHotPen;
        private Brush groupHotBrush;
        private SolidBrush groupHeaderBackBrush;
        private bool groupByDate;
        private Brush groupBrush;
        private GridLineStyle gridLineStyle;
        private Color gridLineColor;
        private List<QuickTableColumn> frozenColumns;
        private double fontScale;
        private int focusedRowIndex;
        private Pen focusPen;
        private Color focusColor;
        private string filterText;
        private static Bitmap filterImage;
        private static Bitmap filterHotImage;
        private bool filterButtonsHidden;
        private static Pen expanderPen;
        private static Pen expanderHotPen;
        private static Bitmap expandedImage;
        private static Bitmap expandedHotImage;
        private static SolidBrush expandedGroupTextBrush;
        private bool expandNewGroups;
        private Image emptyImage;
        private Control editor;
        private List<Type> draggableTypes = new List<Type>();
        private static Pen dragTargetPen;
        private int dragTargetIndex;
        private int dragStartIndex;
        private TableRow dragSource;
        private int dragRowIndex;
        private Point dragPoint;
        private static Pen dragPen;
        private int dragOffset;
        private bool dragColumnsMode;
        private bool disposed;
        private SolidBrush disabledForeBrush;
        private List<int> dirtyColumnIndexes = new List<int>();
        private bool deletingPaintCall;
        private Alert currentAlert;
        private string countText;
        private bool countLabelEnabled;
        private Brush cornerBrush;
        private double columnScale;
        private SolidBrush colorLabelBrush;
        private static Bitmap collapsedImage;
        private static Bitmap collapsedHotImage;
        private bool collapseGroups;
        private bool checkedOnly;
        private Brush checkedButtonBrush;
        private Color checkedButtonBorderColor;
        private bool checkTextFits;
        private StringFormat centeredFormat { get { return centerFormat; } }
        private Brush buttonBrush;
        private Color buttonBorderColor;
        private bool autoSizeOnHeaderClick;
        private bool autoSizeColumns;
        private bool autoScroll;
        private int anchorRowIndex;
        private int anchorColumnIndex;
        private static SolidBrush alternateTextBrush;
        private Brush alternateRowBrush;
        private SolidBrush alternateRowBackBrush;
        private Brush alternateHighlightTextBrush;
        private Brush alternateHighlightBrush;
        private bool allowWheelScroll = true;
        private bool allowSorting;
        private bool allowSearch;
        private bool allowPrint;
        private bool allowMouseWheel;
        private bool allowKeyboard;
        private bool allowFilter;
        private bool allowExport;
        private bool allowContextMenu;
        private bool allowColumnResizing;
        private bool allowColumnReordering;
        private bool allowColumnMove;
        private bool alertsEnabled = true;
        private bool alertPanelLocked;
        private Pen activeCellPen;
    }
}
