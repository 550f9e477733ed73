/*
 * Owner-drawn tree control for InstrumentTreeNode items that paints into an off-screen bitmap held
 * by a ChartPanelHost and copies that bitmap to the window in OnPaint. DrawTree is the host's
 * paint callback. When dirty is set it flattens hierarchiedNodesList into drawedNodesList;
 * otherwise it clears the old rectangles. It then lays out the rows from the current scroll row
 * with LayoutNode and draws the scrollbar and each node. Mouse, keyboard and drag handlers locate
 * nodes with HitTest against the rectangles from the last layout. They change selection, collapse
 * or check state, then set dirty and NeedsRedraw so the next paint pass rebuilds. Scrolling counts
 * whole rows of drawedNodesList, and CanSetAbsoluteScrollPos clamps it with the counts saved by
 * the last DrawScrollBar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using Controls2;
using Core2;
using Interop;
using Rendering;
using Resources;
using ScrollPainter = App.Runtime.ScrollbarPainter;

namespace App.Trees
{
    using JalleTor = Core2.ChartHostRegistry;
    using GdiNative = global::Assets.NativeGdi;

    public abstract partial class QuickTree<TNode> : UserControl, IThemeable, ILocalizable, CellBase where TNode : InstrumentTreeNode
    {
        /// <summary>
        /// Lets GetSubTreeDrawableNodesRecursive apply one operation (in this class,
        /// ResetNodePosition) to a node and its whole subtree.
        /// </summary>
        private delegate void NodeAction(TNode node);

        /// <summary>
        /// Drag auto-scroll state. OnDragOver and the drag-end handlers write it through
        /// AutoScrollDirection, and timerTick reads it to move the scroll row.
        /// </summary>
        private ScrollDirection autoScrollDirection = ScrollDirection.None;
        private int prevDragEventY;
        /// <summary>
        /// Milliseconds of shared-timer ticks added up since the auto-scroll direction last
        /// changed. timerTick scrolls only after this reaches 1000.
        /// </summary>
        private int timerOffsetAmount;
        private SelectionMode selectionMode = SelectionMode.Multiple;
        protected string localizedEmptyTreeMessage;
        private bool paintSuspended;
        /// <summary>
        /// X of the drop-insertion marker. Together with insertHline, the value -1 hides the
        /// marker, and OnPaint draws it only when neither is -1.
        /// </summary>
        private int insertVline = -1;
        private int insertHline = -1;
        /// <summary>
        /// Selected nodes in the order they were selected. Entry 0 is what SelectedNode returns and
        /// the anchor for Shift ranges, and the last entry is the end that arrow keys move.
        /// </summary>
        private List<TNode> _selectedNodesList = new List<TNode>();
        /// <summary>
        /// One-shot callback that DrawTree runs after the rows are drawn and then clears, so it
        /// works with the item counts the fresh layout just saved.
        /// </summary>
        private RefreshHandler updateNodesAction;
        /// <summary>
        /// Horizontal pixels added per nesting level. LayoutNode multiplies it by node.realLevel,
        /// so level 2 starts 30 px in.
        /// </summary>
        protected int indentWidth = 15;
        /// <summary>
        /// Both formats are set up the same way in the constructor and in Localize. Exchange text
        /// is drawn with the Bottom one, everything else with this one.
        /// </summary>
        private StringFormat stringFormatWithDescription = new StringFormat();
        private StringFormat stringFormatWithDescriptionBottom = new StringFormat();

        /// <summary>
        /// Expander arrows loaded by ThemeChanged. DrawNode picks one of the eight by collapsed,
        /// selected and hovered state and draws nothing if the chosen one is null.
        /// </summary>
        protected Bitmap imgArrowRight16 = null;
        protected Bitmap imgArrowRight16_Hover = null;
        protected Bitmap imgArrowRight16_Selected = null;
        protected Bitmap imgArrowRight16_Selected_Hover = null;
        protected Bitmap imgArrowDown16 = null;
        protected Bitmap imgArrowDown16_Hover = null;
        protected Bitmap imgArrowDown16_Selected = null;
        protected Bitmap imgArrowDown16_Selected_Hover = null;

        /// <summary>
        /// Every brush and pen starts with Color.Empty and is replaced by ThemeChanged, which the
        /// constructor calls before any paint.
        /// </summary>
        private SolidBrush _BackgroundBrush = new SolidBrush(Color.Empty);
        private SolidBrush _SelectedBackgroundBrush = new SolidBrush(Color.Empty);
        private SolidBrush _ForegroundBrush = new SolidBrush(Color.Empty);
        private SolidBrush _SelectedForegroundBrush = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Default_Collapse_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Hover_Collapse_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Selected_Default_Collapse_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Selected_Hover_Collapse_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Default_Expand_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Hover_Expand_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Selected_Default_Expand_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Selected_Hover_Expand_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_SmallSelected_Hover_Collapse_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Small_Hover_Collapse_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_SmallSelected_Default_Collapse_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Small_Default_Collapse_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_SmallSelected_Hover_Expand_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Small_Hover_Expand_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_SmallSelected_Default_Expand_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_Small_Default_Expand_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _DescriptionBrush = new SolidBrush(Color.Empty);
        private SolidBrush _SelectedDescriptionBrush = new SolidBrush(Color.Empty);
        private SolidBrush _DescriptionFore_Default_Collapse_Expand_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _DescriptionFore_Selected_Collapse_Expand_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _ExchangeBrush = new SolidBrush(Color.Empty);
        private SolidBrush _SelectedExchangeBrush = new SolidBrush(Color.Empty);
        private SolidBrush _SearchMatchBrush = new SolidBrush(Color.Empty);
        private SolidBrush _SmallSelectedBack_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _Fore_SmallSelected_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _DescriptionSmallFore_Selected_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _ExchangeSmallFore_Selected_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _ExchangeSmallFore_Default_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _EditListSmallFore_Selected_BrushGT = new SolidBrush(Color.Empty);
        private SolidBrush _EditListSmallFore_Default_BrushGT = new SolidBrush(Color.Empty);
        private Pen _DragLinePen = new Pen(Color.Empty);
        private Pen _SelectedBorderPen = new Pen(Color.Empty);

        /// <summary>
        /// Scrollbar track and thumb, recomputed by DrawScrollBar on every paint pass. HitTest and
        /// the thumb-drag code read the values from the last pass.
        /// </summary>
        private Rectangle verticalScrollBarArea;
        private Rectangle verticalScrollBarThumb;
        private bool verticalScrollbarVisible;
        /// <summary>
        /// Index into drawedNodesList of the first row drawn, counted in rows, not pixels.
        /// </summary>
        private int firstVisibleNodeScrollPos;
        /// <summary>
        /// Off-screen bitmap size, taken from the control size in OnResize. OnPaint blits exactly
        /// this area.
        /// </summary>
        private int backBitmapWidth;
        private int backBitmapHeight;
        /// <summary>
        /// Last pointer position over the control. DrawScrollBar uses it to show the thumb as
        /// pressed under the pointer.
        /// </summary>
        private Point lastMouseOverPoint;
        /// <summary>
        /// Row count saved by DrawScrollBar, together with scrollVisibleItemsCount.
        /// CanSetAbsoluteScrollPos clamps against these saved values, not live ones.
        /// </summary>
        private int itemsCount;
        private int scrollVisibleItemsCount;
        /// <summary>
        /// Gesture started by OnMouseDown (thumb drag or armed item drag). OnMouseMove acts on it
        /// and OnMouseUp resets it.
        /// </summary>
        private MouseAction mouseAction;
        /// <summary>
        /// When true, SetNodeSelected also applies the selection state to every descendant of the
        /// node.
        /// </summary>
        protected bool linkedSelection;
        /// <summary>
        /// Visible nodes flattened in display order. Scroll positions, keyboard moves and Shift
        /// ranges all index into this list.
        /// </summary>
        private List<TNode> drawedNodesList = new List<TNode>();
        /// <summary>
        /// Owns the back bitmap and the paint and refresh callbacks. Setting NeedsRedraw on it is
        /// how most code here asks for a new DrawTree pass.
        /// </summary>
        private ChartPanelHost levelGraphics;
        /// <summary>
        /// insertModeEnabled allows drops whose source is this tree, and externalInsertModeEnabled
        /// allows drops from another tree with the same node type. Both are checked in
        /// HandleDragEventData and OnDragDrop.
        /// </summary>
        protected bool insertModeEnabled;
        protected bool externalInsertModeEnabled;
        protected bool canDrawInsertMarker = true;
        /// <summary>
        /// Remembered collapse values keyed by node.lookupCollapseID, filled by
        /// SaveDefaultNodeCollapse according to expandMemoryMode and read by ExpandRememberedNodes.
        /// </summary>
        private Dictionary<string, bool> treeNodeBoundsDict = new Dictionary<string, bool>();
        protected ExpandMemoryMode expandMemoryMode = ExpandMemoryMode.Dont;
        /// <summary>
        /// Passed as rowMode to HitTest in OnMouseDown, so a press anywhere across the full width
        /// of a row hits that row.
        /// </summary>
        protected bool rightClickMode;
        /// <summary>
        /// Level given to root nodes when the visible list is built. It sets the indent of the
        /// whole tree.
        /// </summary>
        protected int startLevel;
        protected MenuButtonAlignment menuButtonAlignmentVisual;
        protected ButtonAlignment menuButtonAlignmentLogic;
        protected bool menuButtonOnHover;
        /// <summary>
        /// When not empty, DrawNodeText highlights case-insensitive matches of this text in leaf
        /// titles and descriptions.
        /// </summary>
        protected string searchText;
        protected Font descriptionFont;
        /// <summary>
        /// Compact mode. It changes the header offset, the indents, the brushes, and the hover and
        /// click behavior in the mouse handlers.
        /// </summary>
        private bool isSmallLookup;
        protected bool isItemsExchanged;
        /// <summary>
        /// Set when the hierarchy or collapse state changed. The next RecalcAllNodeRects rebuilds
        /// drawedNodesList and then clears the flag.
        /// </summary>
        private bool dirty;
        /// <summary>
        /// Rows that fit in the bitmap, assuming 35 px per row. It sizes the scrollbar thumb and
        /// the scroll clamp range.
        /// </summary>
        private int drawingRegionRelatedVisibleItemsCount;
        private Point lastMouseDownPoint;
        /// <summary>
        /// Distance from the thumb top to the pointer when the thumb drag started, so the thumb
        /// does not jump under the pointer while dragging.
        /// </summary>
        private int dragMouseDeltaY;
        /// <summary>
        /// Result of the last hover hit test. Drawing uses it for hover brushes and arrows, and
        /// OnMouseDown uses it for menu-button clicks.
        /// </summary>
        private HitTestResult hoverHitInfo;
        private HitTestResult currentHitTestInfo;
        /// <summary>
        /// Point outside the client area. OnMouseLeave stores it as the last pointer position so no
        /// thumb hover state lingers.
        /// </summary>
        private Point hoveredPoint = new Point(-10, -10);
        /// <summary>
        /// Node whose ScrollIntoView had to wait because no layout existed yet. DrawTree performs
        /// that scroll after its next pass.
        /// </summary>
        private TNode lastSelectedNode;
        private bool isVerticalScrollBarThumbDragging;

        public string Guid { get; protected set; }

        /// <summary>
        /// Changing the direction resets timerOffsetAmount, so each new direction waits the full
        /// delay in timerTick before scrolling starts.
        /// </summary>
        private ScrollDirection AutoScrollDirection
        {
            get
            {
                return autoScrollDirection;
            }
            set
            {
                if (autoScrollDirection != value)
                {
                    timerOffsetAmount = 0;
                }
                autoScrollDirection = value;
            }
        }

        public SelectionMode SelectionMode
        {
            get { return selectionMode; }
            set { selectionMode = value; }
        }

        /// <summary>
        /// While true, DrawTree returns at once. Setting it back to false marks the list dirty,
        /// gives the host ClampScrollAndRefresh as AfterRefresh, and requests a redraw.
        /// </summary>
        public bool PaintSuspended
        {
            get { return paintSuspended; }
            set
            {
                paintSuspended = value;
                if (paintSuspended == false)
                {
                    dirty = true;
                    levelGraphics.AfterRefresh = new RefreshHandler(ClampScrollAndRefresh);
                    levelGraphics.NeedsRedraw = true;
                }
            }
        }

        /// <summary>
        /// Returns the first selected node or null. Setting it replaces the whole selection with
        /// the given node.
        /// </summary>
        public TNode SelectedNode
        {
            get { return SelectedNodes.Count > 0 ? SelectedNodes[0] : default(TNode); }
            set { SelectNode(value, true, true); }
        }
        public List<TNode> SelectedNodes => _selectedNodesList;

        public int HeaderOffset { get; protected set; }

        public SolidBrush BackgroundBrush
        {
            get => _BackgroundBrush;
            set => _BackgroundBrush = value;
        }

        public SolidBrush SelectedBackgroundBrush
        {
            get => _SelectedBackgroundBrush;
            set => _SelectedBackgroundBrush = value;
        }

        public SolidBrush ForegroundBrush
        {
            get => _ForegroundBrush;
            set => _ForegroundBrush = value;
        }

        public SolidBrush SelectedForegroundBrush
        {
            get => _SelectedForegroundBrush;
            set => _SelectedForegroundBrush = value;
        }

        public SolidBrush Fore_Default_Collapse_BrushGT
        {
            get => _Fore_Default_Collapse_BrushGT;
            set => _Fore_Default_Collapse_BrushGT = value;
        }

        public SolidBrush Fore_Hover_Collapse_BrushGT
        {
            get => _Fore_Hover_Collapse_BrushGT;
            set => _Fore_Hover_Collapse_BrushGT = value;
        }

        public SolidBrush Fore_Selected_Default_Collapse_BrushGT
        {
            get => _Fore_Selected_Default_Collapse_BrushGT;
            set => _Fore_Selected_Default_Collapse_BrushGT = value;
        }

        public SolidBrush Fore_Selected_Hover_Collapse_BrushGT
        {
            get => _Fore_Selected_Hover_Collapse_BrushGT;
            set => _Fore_Selected_Hover_Collapse_BrushGT = value;
        }

        public SolidBrush Fore_Default_Expand_BrushGT
        {
            get => _Fore_Default_Expand_BrushGT;
            set => _Fore_Default_Expand_BrushGT = value;
        }

        public SolidBrush Fore_Hover_Expand_BrushGT
        {
            get => _Fore_Hover_Expand_BrushGT;
            set => _Fore_Hover_Expand_BrushGT = value;
        }

        public SolidBrush Fore_Selected_Default_Expand_BrushGT
        {
            get => _Fore_Selected_Default_Expand_BrushGT;
            set => _Fore_Selected_Default_Expand_BrushGT = value;
        }

        public SolidBrush Fore_Selected_Hover_Expand_BrushGT
        {
            get => _Fore_Selected_Hover_Expand_BrushGT;
            set => _Fore_Selected_Hover_Expand_BrushGT = value;
        }

        public SolidBrush Fore_SmallSelected_Hover_Collapse_BrushGT
        {
            get => _Fore_SmallSelected_Hover_Collapse_BrushGT;
            set => _Fore_SmallSelected_Hover_Collapse_BrushGT = value;
        }

        public SolidBrush Fore_Small_Hover_Collapse_BrushGT
        {
            get => _Fore_Small_Hover_Collapse_BrushGT;
            set => _Fore_Small_Hover_Collapse_BrushGT = value;
        }

        public SolidBrush Fore_SmallSelected_Default_Collapse_BrushGT
        {
            get => _Fore_SmallSelected_Default_Collapse_BrushGT;
            set => _Fore_SmallSelected_Default_Collapse_BrushGT = value;
        }

        public SolidBrush Fore_Small_Default_Collapse_BrushGT
        {
            get => _Fore_Small_Default_Collapse_BrushGT;
            set => _Fore_Small_Default_Collapse_BrushGT = value;
        }

        public SolidBrush Fore_SmallSelected_Hover_Expand_BrushGT
        {
            get => _Fore_SmallSelected_Hover_Expand_BrushGT;
            set => _Fore_SmallSelected_Hover_Expand_BrushGT = value;
        }

        public SolidBrush Fore_Small_Hover_Expand_BrushGT
        {
            get => _Fore_Small_Hover_Expand_BrushGT;
            set => _Fore_Small_Hover_Expand_BrushGT = value;
        }

        public SolidBrush Fore_SmallSelected_Default_Expand_BrushGT
        {
            get => _Fore_SmallSelected_Default_Expand_BrushGT;
            set => _Fore_SmallSelected_Default_Expand_BrushGT = value;
        }

        public SolidBrush Fore_Small_Default_Expand_BrushGT
        {
            get => _Fore_Small_Default_Expand_BrushGT;
            set => _Fore_Small_Default_Expand_BrushGT = value;
        }

        public SolidBrush DescriptionBrush
        {
            get => _DescriptionBrush;
            set => _DescriptionBrush = value;
        }

        public SolidBrush SelectedDescriptionBrush
        {
            get => _SelectedDescriptionBrush;
            set => _SelectedDescriptionBrush = value;
        }

        public SolidBrush DescriptionFore_Default_Collapse_Expand_BrushGT
        {
            get => _DescriptionFore_Default_Collapse_Expand_BrushGT;
            set => _DescriptionFore_Default_Collapse_Expand_BrushGT = value;
        }

        public SolidBrush DescriptionFore_Selected_Collapse_Expand_BrushGT
        {
            get => _DescriptionFore_Selected_Collapse_Expand_BrushGT;
            set => _DescriptionFore_Selected_Collapse_Expand_BrushGT = value;
        }

        public SolidBrush ExchangeBrush
        {
            get => _ExchangeBrush;
            set => _ExchangeBrush = value;
        }

        public SolidBrush SelectedExchangeBrush
        {
            get => _SelectedExchangeBrush;
            set => _SelectedExchangeBrush = value;
        }

        public SolidBrush SearchMatchBrush
        {
            get => _SearchMatchBrush;
            set => _SearchMatchBrush = value;
        }

        public SolidBrush SmallSelectedBack_BrushGT
        {
            get => _SmallSelectedBack_BrushGT;
            set => _SmallSelectedBack_BrushGT = value;
        }

        public SolidBrush Fore_SmallSelected_BrushGT
        {
            get => _Fore_SmallSelected_BrushGT;
            set => _Fore_SmallSelected_BrushGT = value;
        }

        public SolidBrush DescriptionSmallFore_Selected_BrushGT
        {
            get => _DescriptionSmallFore_Selected_BrushGT;
            set => _DescriptionSmallFore_Selected_BrushGT = value;
        }

        public SolidBrush ExchangeSmallFore_Selected_BrushGT
        {
            get => _ExchangeSmallFore_Selected_BrushGT;
            set => _ExchangeSmallFore_Selected_BrushGT = value;
        }

        public SolidBrush ExchangeSmallFore_Default_BrushGT
        {
            get => _ExchangeSmallFore_Default_BrushGT;
            set => _ExchangeSmallFore_Default_BrushGT = value;
        }

        public SolidBrush EditListSmallFore_Selected_BrushGT
        {
            get => _EditListSmallFore_Selected_BrushGT;
            set => _EditListSmallFore_Selected_BrushGT = value;
        }

        public SolidBrush EditListSmallFore_Default_BrushGT
        {
            get => _EditListSmallFore_Default_BrushGT;
            set => _EditListSmallFore_Default_BrushGT = value;
        }

        public Pen DragLinePen
        {
            get => _DragLinePen;
            set => _DragLinePen = value;
        }

        public Pen SelectedBorderPen
        {
            get => _SelectedBorderPen;
            set => _SelectedBorderPen = value;
        }

        /// <summary>
        /// The setter raises OnScroll with ThumbPosition. Code that writes
        /// firstVisibleNodeScrollPos directly (ScrollIntoView, timerTick, the clamp methods) raises
        /// no Scroll event.
        /// </summary>
        private int VerticalScrollPos
        {
            get { return firstVisibleNodeScrollPos; }
            set
            {
                firstVisibleNodeScrollPos = value;
                this.OnScroll(new ScrollEventArgs(ScrollEventType.ThumbPosition, firstVisibleNodeScrollPos));
            }
        }

        /// <summary>
        /// Builds a new list on each read with forDrawing false, so children of collapsed nodes are
        /// included and hidden subtrees are left out.
        /// </summary>
        public List<TNode> VisibleNodes
        {
            get { return new List<TNode>(GetVisibleNodes(false)); }
        }

        /// <summary>
        /// The setter also sets HeaderOffset, the top padding above the first row: 0 px in compact
        /// mode, 5 px otherwise.
        /// </summary>
        public bool IsSmallLookup
        {
            get { return isSmallLookup; }
            set
            {
                isSmallLookup = value;
                HeaderOffset = isSmallLookup ? 0 : 5;
            }
        }

        public event QuickTreeNodeEventHandler NodeDoubleClick;
        public event EventHandler SelectionChanged;
        public event QuickTreeNodeEventHandler NodeAfterCheckChanged;
        public event QuickTreeNodeEventHandler NodeAfterCollapseChanged;
        public event NodeDragEventHandler AfterNodeDrop;
        public event NodeDragEventHandler BeforeNodeDrop;
        public event NodeDragEventHandler BeforeNodeStartDrag;
        public event NodeDragEventHandler NodeDropFeedback;

        /// <summary>
        /// The constructor subscribes to the shared scroll timer (Dispose removes it) and wires the
        /// host to DrawTree and RefreshThreadSafe. Localize and ThemeChanged run last so fonts,
        /// brushes and icons exist before the first paint.
        /// </summary>
        public QuickTree()
        {
            ScrollPainter.SharedTimer.Current2().Tick += new EventHandler(timerTick);

            stringFormatWithDescription.Alignment = stringFormatWithDescriptionBottom.Alignment = StringAlignment.Near;
            stringFormatWithDescription.LineAlignment = stringFormatWithDescriptionBottom.LineAlignment = StringAlignment.Center;
            stringFormatWithDescription.Trimming = stringFormatWithDescriptionBottom.Trimming = StringTrimming.EllipsisCharacter;

            // All drawing happens in WM_PAINT and the control repaints on resize. The actual rows
            // come from the host's bitmap.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.DoubleBuffered = true;

            levelGraphics = new ChartPanelHost(this);
            levelGraphics.PaintCallback = DrawTree;

            levelGraphics.RefreshCallback = RefreshThreadSafe;
            ChartPanelHost.Register(levelGraphics);

            Localize();
            ThemeChanged();
        }

        /// <summary>
        /// Hooks the roots list's Cleared event so that clearing the nodes also drops the selection
        /// and the flattened list. Derived classes must call this for the hook to exist.
        /// </summary>
        protected void SubscribeNodesCleared()
        {
            hierarchiedNodesList.Cleared += CleanupPopupTree;
        }

        /// <summary>
        /// Copies the host's bitmap onto the window with BitBlt SRCCOPY through a memory DC that is
        /// created and deleted on every paint. The HDC is released before the marker is drawn
        /// because Graphics drawing calls cannot run while it is held.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics gr = e.Graphics;
            IntPtr dc = gr.GetHdc();
            IntPtr drawingContext = JalleTor.CreateCompatibleDC(dc);
            GdiNative.SelectObject(drawingContext, levelGraphics.BitmapHandle);
            JalleTor.BitBlt(dc, 0, 0, backBitmapWidth, backBitmapHeight, drawingContext, 0, 0, JalleTor.TernaryRasterOperations.SRCCOPY);
            JalleTor.DeleteDC(drawingContext);
            gr.ReleaseHdc(dc);

            // Draws a 100 px line to the right of the marker point plus two short strokes that
            // form an arrowhead at its left end. For example, with marker x 40 and y 70 the line
            // runs from (40,70) to (140,70) and the strokes start at (35,66) and (35,74).
            if (insertVline != -1 && insertHline != -1 && canDrawInsertMarker)
            {
                gr.SmoothingMode = SmoothingMode.AntiAlias;
                gr.DrawLine(DragLinePen, insertVline, insertHline, insertVline + 100, insertHline);
                gr.DrawLine(DragLinePen, insertVline - 5, insertHline - 4, insertVline, insertHline);
                gr.DrawLine(DragLinePen, insertVline - 5, insertHline + 4, insertVline, insertHline);
            }
        }

        // note that this will draw JUST a visible part of tree (part that is drew on a form)
        protected virtual void DrawTree(Graphics gr)
        {
            // Paint callback run by the host. Order: lay out, then the empty message or the
            // scrollbar and rows, then the queued action and the deferred scroll. Both of those
            // last steps depend on counts and rectangles from this pass.
            if (PaintSuspended)
            {
                return;
            }

            // calc positions and bounds for each node
            int freezedVerticalScrollPos = firstVisibleNodeScrollPos;
            // The scroll row is copied first and passed by reference because layout may reset it
            // to 0 when everything fits, and drawing must use that same value.
            RecalcAllNodeRects(gr, ref freezedVerticalScrollPos);

            // Centers the text together with a 32 px icon and a 10 px gap (42 px in all). For
            // example, width 300 and text 150 wide give (300-150-42)/2 = 54, so the icon goes at x
            // 54 and the text at x 96. If there is no room, only the text is drawn, centered.
            if (drawedNodesList.Count == 0 && !string.IsNullOrEmpty(localizedEmptyTreeMessage))
            {
                int emptyTreeMessageOffsetX = (this.Width - (int)gr.MeasureString(localizedEmptyTreeMessage, Font).Width - 42) / 2;
                if (emptyTreeMessageOffsetX > 0)
                {
                    gr.DrawImageUnscaled(AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_info.png", App.Runtime.ScaleMode.Normal), emptyTreeMessageOffsetX, ClientRectangle.Height / 2 - 16);
                    gr.DrawString(localizedEmptyTreeMessage, Font, AppContext2.Instance.ThemeColors.Brushes.LabelForeBrush, emptyTreeMessageOffsetX + 42, ClientRectangle.Height / 2 - Font.Height / 2);
                    // This early return, like the one below, leaves any queued updateNodesAction
                    // and deferred scroll target in place for a later pass.
                    return;
                }
                gr.DrawString(localizedEmptyTreeMessage, Font, AppContext2.Instance.ThemeColors.Brushes.LabelForeBrush, ClientRectangle, RenderResources.DefaultStringFormat);

                return;
            }

            // draw scrollbar
            DrawScrollBar(gr, freezedVerticalScrollPos);

            // draw rects and shapes of each node
            bool clipped = false;
            // With the scrollbar shown, rows are clipped 8 px short of the right edge (6 px bar
            // and 2 px gap) and 3 px short of the bottom so they do not paint over it.
            if (verticalScrollbarVisible)
            {
                clipped = true;
                gr.SetClip(new Rectangle(0, 0, backBitmapWidth - 6 - 2, backBitmapHeight - 3));
            }

            TNode curNode;
            // Drawing stops at the first node below the bitmap or with an empty rectangle. That is
            // where RecalcAllNodeRects stopped laying out.
            for (int curRowIndex = freezedVerticalScrollPos; curRowIndex < drawedNodesList.Count; curRowIndex++)
            {
                curNode = drawedNodesList[curRowIndex];
                if (curNode.r.Top > backBitmapHeight || curNode.r.IsEmpty)
                    break;
                DrawNode(gr, curNode, Font, descriptionFont, IsSmallLookup);
            }

            if (clipped)
                gr.ResetClip();

            // Runs after DrawScrollBar has saved the new item counts, so a queued ClampScroll
            // clamps against the current list size.
            if (updateNodesAction != null)
            {
                updateNodesAction();
                updateNodesAction = null;
            }

            // Completes a ScrollIntoView that was asked for before any rows had been laid out.
            if (lastSelectedNode != null)
            {
                ScrollIntoView(lastSelectedNode);
                lastSelectedNode = default(TNode);
            }
        }

        // calc positions and bounds for each node
        protected virtual void RecalcAllNodeRects(Graphics gr, ref int freezedVerticalScrollPos)
        {
            // real build list of visible nodes
            if (dirty)
            {
                // A full rebuild also resets rectangles of hidden nodes and collapsed subtrees.
                // The else branch empties old rectangles so rows past the new layout cannot be hit
                // or drawn.
                drawedNodesList = GetVisibleNodes(true);
                dirty = false;
            }
            else
            {
                int last = drawedNodesList.Count;
                int i = 0;
                for (; i < last; i++)
                    ResetNodePosition(drawedNodesList[i]);
            }

            // Rows that fit, assuming 35 px each. For example, height 355 with header 5 gives
            // 350/35 = 10. Right after this, the scrollbar is shown only when the summed node
            // heights exceed the same available height.
            drawingRegionRelatedVisibleItemsCount = (backBitmapHeight - HeaderOffset) / 35;

            // whether we need to draw vertical scrollbar
            if (drawedNodesList.Count > 0)
                verticalScrollbarVisible = drawedNodesList.Sum(item => item.Height) > backBitmapHeight - HeaderOffset;
            else
                verticalScrollbarVisible = false;

            // When everything fits, scrolling makes no sense, so both the stored and the frozen
            // scroll row go back to the top.
            if (!verticalScrollbarVisible)
            {
                firstVisibleNodeScrollPos = 0;
                freezedVerticalScrollPos = 0;
            }

            int vertialOffset = HeaderOffset;

            // Layout starts at the scroll row and narrows the width by 6 px for the scrollbar. It
            // stops after the first node whose top lies below the bitmap, so rows before the
            // scroll row keep empty rectangles.
            for (int curRowIndex = freezedVerticalScrollPos; curRowIndex < drawedNodesList.Count; curRowIndex++)
            {
                LayoutNode(gr, drawedNodesList[curRowIndex], Font, descriptionFont, ref vertialOffset, this.Width - (verticalScrollbarVisible ? 6 : 0));

                if (drawedNodesList[curRowIndex].r.Top > backBitmapHeight)
                    break;
            }
        }

        /// <summary>
        /// Pre-order walk over the root nodes. curLevel starts at startLevel and goes up and down
        /// around each child recursion, so each listed node's realLevel is its depth plus
        /// startLevel.
        /// </summary>
        protected List<TNode> GetVisibleNodes(bool forDrawing = true)
        {
            int curLevel = startLevel;
            List<TNode> array = new List<TNode>();
            for (int i = 0; i < hierarchiedNodesList.Count; i++)
                GetDrawableNodesForSingleNodeRecursive(hierarchiedNodesList[i], ref array, ref curLevel, forDrawing);

            return array;
        }

        /// <summary>
        /// A hidden node drops out with its whole subtree. A collapsed node is listed but its
        /// children are not, and in drawing mode that subtree's rectangles are emptied. With
        /// forDrawing false, collapsed nodes are still walked into. hasVisibledChilds is recomputed
        /// for every expanded node reached.
        /// </summary>
        private void GetDrawableNodesForSingleNodeRecursive(TNode node, ref List<TNode> array, ref int curLevel, bool forDrawing = true)
        {
            if (!node.isVisible)
            {
                if (forDrawing)
                    GetSubTreeDrawableNodesRecursive(node, ResetNodePosition);
                return;
            }

            node.realLevel = curLevel;
            array.Add(node);

            if (forDrawing && node.isCollapsed)
            {
                GetSubTreeDrawableNodesRecursive(node, ResetNodePosition);
                return;
            }

            ResetNodePosition(node);
            curLevel += 1;
            node.hasVisibledChilds = false;
            for (int i = 0, last = node.Childs.Count; i < last; i++)
            {
                GetDrawableNodesForSingleNodeRecursive((TNode)node.Childs[i], ref array, ref curLevel, forDrawing);
                if (node.Childs[i].isVisible)
                    node.hasVisibledChilds = true;
            }

            curLevel -= 1;
        }

        /// <summary>
        /// Sizes the thumb as visible rows over total rows of the track. For example, a 397 px
        /// track, 100 rows and 11 visible give a scale of 3.97 and a 44 px thumb, and scroll row 20
        /// puts its top at y 79. It also saves the counts used for clamping.
        /// </summary>
        private void DrawScrollBar(Graphics gr, int freezedVerticalScrollPos)
        {
            int itemsCount = drawedNodesList.Count;

            if (verticalScrollbarVisible)
            {
                // scrollbar area
                verticalScrollBarArea.X = backBitmapWidth - 6 - 1;
                // Track: a 6 px strip, 1 px in from the right edge, 1 px from the top, and 3 px
                // shorter than the bitmap.
                verticalScrollBarArea.Y = 1;
                verticalScrollBarArea.Width = 6;
                verticalScrollBarArea.Height = backBitmapHeight - 3;

                // scrollbar thumb
                verticalScrollBarThumb.X = backBitmapWidth - 6 - 2;
                // The thumb starts 1 px left of the track and is 7 px wide, so it covers the track
                // fully.
                verticalScrollBarThumb.Width = 7;

                double verScrollbarThumbHeight = verticalScrollBarArea.Height;
                double scaleHeight_ThumbToArea = verScrollbarThumbHeight / itemsCount;
                double new_thumb_h = drawingRegionRelatedVisibleItemsCount * scaleHeight_ThumbToArea;
                // Keeps the thumb at least 17 px and rescales the row-to-pixel factor so the last
                // scroll row still reaches the track bottom. For example, 1000 rows, 11 visible
                // and a 397 px track give a 4.37 px thumb, raised to 17. The scale becomes
                // (380+4.37)/1000 = 0.384, so row 989 puts the top at 380 and the bottom at 397.
                if (new_thumb_h < 17d)
                {
                    verticalScrollBarThumb.Height = 17;
                    scaleHeight_ThumbToArea = ((verScrollbarThumbHeight - verticalScrollBarThumb.Height) + new_thumb_h) / itemsCount;
                }
                else
                    verticalScrollBarThumb.Height = (int)new_thumb_h + 1;

                verticalScrollBarThumb.Y = (int)(freezedVerticalScrollPos * scaleHeight_ThumbToArea);

                // Shows the thumb as pressed while the pointer is over it or while it is being
                // dragged.
                if (verticalScrollBarThumb.Contains(lastMouseOverPoint) || isVerticalScrollBarThumbDragging)
                {
                    ScrollPainter.DrawStateThumb(gr, verticalScrollBarThumb, ScrollPainter.ThumbState.Pressed, 255);
                }
                else
                {
                    ScrollPainter.DrawStateThumb(gr, verticalScrollBarThumb, ScrollPainter.ThumbState.Normal, 255);
                }
            }
            else
            {
                verticalScrollBarArea.Width = 0;
                verticalScrollBarThumb.Width = 0;
            }

            // Saved even when the scrollbar is hidden, so CanSetAbsoluteScrollPos always sees the
            // latest list size.
            this.itemsCount = itemsCount;
            this.scrollVisibleItemsCount = drawingRegionRelatedVisibleItemsCount;
        }

        private void ResetNodePosition(TNode node)
        {
            node.r = Rectangle.Empty;
        }

        /// <summary>
        /// From a worker thread this posts itself to the UI thread with BeginInvoke and returns at
        /// once, without waiting for the repaint.
        /// </summary>
        public void RefreshThreadSafe()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new RefreshHandler(RefreshThreadSafe));
                return;
            }
            Refresh();
        }

        /// <summary>
        /// Queues ClampScroll for the end of the next paint pass so the scroll row is checked
        /// against the counts from that pass.
        /// </summary>
        public void RequestRedraw()
        {
            updateNodesAction = new RefreshHandler(ClampScroll);
            if (levelGraphics != null)
                levelGraphics.NeedsRedraw = true;
        }

        /// <summary>
        /// Draws in a fixed order: selection background, expander arrow, checkbox, auxiliary image,
        /// text, status image, menu button, compact-mode border. Later layers paint over earlier
        /// ones.
        /// </summary>
        protected void DrawNode(Graphics gr, TNode node, Font font, Font additionalFont, bool isSmallLookup)
        {
            if (node.isSelected)
            {
                // The selection background spans the whole display width minus 1 px on each side,
                // not only the indented node area.
                Rectangle backRect = new Rectangle(DisplayRectangle.Left + 1, node.r.Y, DisplayRectangle.Width - 2, node.Height);
                gr.FillRectangle(IsSmallLookup ? SmallSelectedBack_BrushGT : SelectedBackgroundBrush, backRect);
            }

            // LayoutNode leaves this rectangle empty for nodes without visible children, so only
            // expandable nodes get an arrow.
            if (node.r_expandCollapseRect != Rectangle.Empty)
            {
                Image arrowImage;
                bool collapsed = node.isCollapsed;
                bool selected = node.isSelected;
                bool hovered = hoverHitInfo != null && hoverHitInfo.Node == node;
                if (selected)
                {
                    if (collapsed)
                        arrowImage = hovered ? imgArrowRight16_Selected_Hover : imgArrowRight16_Selected;
                    else
                        arrowImage = hovered ? imgArrowDown16_Selected_Hover : imgArrowDown16_Selected;
                }
                else if (hovered)
                    arrowImage = collapsed ? imgArrowRight16_Hover : imgArrowDown16_Hover;
                else
                    arrowImage = collapsed ? imgArrowRight16 : imgArrowDown16;

                // The arrow is centered in the expander rectangle at its natural size.
                if (arrowImage != null)
                    gr.DrawImageUnscaled(arrowImage, node.r_expandCollapseRect.X + node.r_expandCollapseRect.Width / 2 - arrowImage.Width / 2, node.r_expandCollapseRect.Y + node.r_expandCollapseRect.Height / 2 - arrowImage.Height / 2);
            }

            // The checkbox goes into mainTitleExpandButtonArea, which LayoutNode makes 15×15 px
            // just after the indent.
            if (node.HasCheckbox)
                AdvancedCheckBox.DrawCheckBox(gr, node.mainTitleExpandButtonArea, node.CheckState, true, false, false, App.Runtime.ScaleMode.Normal);

            if (node.auxiliaryItemImage != null)
                gr.DrawImageUnscaledAndClipped(node.auxiliaryItemImage, node.r_auxiliaryItemImageArea);

            DrawNodeText(gr, node, font, additionalFont, isSmallLookup);

            // The status image is skipped when its area is empty, which LayoutNode does when items
            // are exchanged. The dark theme adds a shadow image 1 px up and to the left
            // underneath.
            if (node.StatusImage != null && node.r_expandCollapseImageButtonArea != Rectangle.Empty)
            {
                Rectangle imageRect = Runtime.ThemeManager.CenterImageRect(node.r_expandCollapseImageButtonArea, node.StatusImage.Size);
                if (AppContext2.Instance.GetTheme() == ThemeCode.Dark)
                    gr.DrawImageUnscaled(InstrumentTreeNode.StatusImageShadow, imageRect.Location.X - 1, imageRect.Location.Y - 1);
                gr.DrawImageUnscaledAndClipped(node.StatusImage, imageRect);
            }

            if (node.MenuButton != null)
                node.MenuButton.Draw(gr);

            if (isSmallLookup && node.isSelected)
            {
                // The border is 1 px shorter than the row so its bottom edge stays inside the row
                // and does not touch the next one.
                Rectangle borderRect = new Rectangle(DisplayRectangle.Left + 1, node.r.Y, DisplayRectangle.Width - 2, node.Height - 1);
                gr.DrawRectangle(SelectedBorderPen, borderRect);
            }
        }

        /// <summary>
        /// For expandable nodes the title brush depends on compact mode, collapsed or expanded,
        /// hover and selection, and the description and exchange brushes have their own compact and
        /// normal sets. For leaves, only selection (and compact mode when selected) changes the
        /// brushes.
        /// </summary>
        protected void DrawNodeText(Graphics gr, TNode node, Font textFont, Font additionalFont, bool isSmallLookup)
        {
            bool hasExpander = node.r_expandCollapseRect != Rectangle.Empty;
            bool selected = node.isSelected;
            // Description and exchange are drawn only when there is text and LayoutNode gave them
            // a positive width.
            bool hasDescription = !string.IsNullOrEmpty(node.Description) && node.r_description.Width > 0;
            bool hasExchange = !string.IsNullOrEmpty(node.Exchange) && node.r_exchange.Width > 0;
            Brush titleBrush, descriptionBrush, exchangeBrush;

            if (hasExpander)
            {
                bool hovered = hoverHitInfo != null && hoverHitInfo.Node == node;
                if (isSmallLookup)
                {
                    if (node.isCollapsed)
                    {
                        if (hovered)
                            titleBrush = selected ? Fore_SmallSelected_Hover_Collapse_BrushGT : Fore_Small_Hover_Collapse_BrushGT;
                        else
                            titleBrush = selected ? Fore_SmallSelected_Default_Collapse_BrushGT : Fore_Small_Default_Collapse_BrushGT;
                    }
                    else if (hovered)
                        titleBrush = selected ? Fore_SmallSelected_Hover_Expand_BrushGT : Fore_Small_Hover_Expand_BrushGT;
                    else
                        titleBrush = selected ? Fore_SmallSelected_Default_Expand_BrushGT : Fore_Small_Default_Expand_BrushGT;
                }
                else if (node.isCollapsed)
                {
                    if (hovered)
                        titleBrush = selected ? Fore_Selected_Hover_Collapse_BrushGT : Fore_Hover_Collapse_BrushGT;
                    else
                        titleBrush = selected ? Fore_Selected_Default_Collapse_BrushGT : Fore_Default_Collapse_BrushGT;
                }
                else if (hovered)
                    titleBrush = selected ? Fore_Selected_Hover_Expand_BrushGT : Fore_Hover_Expand_BrushGT;
                else
                    titleBrush = selected ? Fore_Selected_Default_Expand_BrushGT : Fore_Default_Expand_BrushGT;

                if (isSmallLookup)
                {
                    descriptionBrush = selected ? EditListSmallFore_Selected_BrushGT : EditListSmallFore_Default_BrushGT;
                    exchangeBrush = selected ? ExchangeSmallFore_Selected_BrushGT : ExchangeSmallFore_Default_BrushGT;
                }
                else
                {
                    descriptionBrush = selected ? DescriptionFore_Selected_Collapse_Expand_BrushGT : DescriptionFore_Default_Collapse_Expand_BrushGT;
                    exchangeBrush = selected ? SelectedExchangeBrush : ExchangeBrush;
                }
            }
            else if (selected)
            {
                if (isSmallLookup)
                {
                    titleBrush = Fore_SmallSelected_BrushGT;
                    descriptionBrush = DescriptionSmallFore_Selected_BrushGT;
                    exchangeBrush = ExchangeSmallFore_Selected_BrushGT;
                }
                else
                {
                    titleBrush = SelectedForegroundBrush;
                    descriptionBrush = SelectedDescriptionBrush;
                    exchangeBrush = SelectedExchangeBrush;
                }
            }
            else
            {
                titleBrush = ForegroundBrush;
                descriptionBrush = DescriptionBrush;
                exchangeBrush = ExchangeBrush;
            }

            gr.DrawString(node.Title, textFont, titleBrush, node.r_title, stringFormatWithDescription);
            if (hasExchange)
                gr.DrawString(node.Exchange, textFont, exchangeBrush, node.r_exchange, stringFormatWithDescriptionBottom);
            if (hasDescription)
                gr.DrawString(node.Description, additionalFont, descriptionBrush, node.r_description, stringFormatWithDescription);
            // Draws the item count in parentheses right after the title, using the control font
            // and the title brush.
            if (node.IsForeSearchMatch)
                gr.DrawString(string.Format("({0})", node.ItemsCount), Font, titleBrush, node.r_Additional_for_search_match, stringFormatWithDescription);

            // Only leaf nodes are highlighted. Matching uses ToLower on both sides, and the
            // background brush matches the row state so the highlight can repaint the text area.
            if (!string.IsNullOrEmpty(searchText))
            {
                SolidBrush backBrush;
                if (node.isSelected)
                    backBrush = IsSmallLookup ? SmallSelectedBack_BrushGT : SelectedBackgroundBrush;
                else
                    backBrush = BackgroundBrush;

                if (!node.HasChildNodes && node.Title.ToLower().Contains(searchText.ToLower()))
                    global::QuickTableControls.QuickTable.HighlightMatches(gr, backBrush, SearchMatchBrush, node.Title, searchText, textFont, node.r_title, stringFormatWithDescription, true);
                if (hasDescription && !node.HasChildNodes && node.Description.ToLower().Contains(searchText.ToLower()))
                    global::QuickTableControls.QuickTable.HighlightMatches(gr, backBrush, SearchMatchBrush, node.Description, searchText, additionalFont, node.r_description, stringFormatWithDescription, true);
            }
        }

        /// <summary>
        /// Computes every rectangle for one row starting at curY, then moves curY down by
        /// node.Height. Horizontal order: indent, 4 or 20 px offset, auxiliary image plus 6 px,
        /// checkbox 15 plus 6 px, then the title. mainTitleEnd leaves 30 px on the right for the
        /// status image. For example, level 2 with a checkbox gives 30+20+15+6 = 71 px.
        /// </summary>
        protected void LayoutNode(Graphics gr, TNode node, Font font, Font descriptionFont, ref int curY, int quickTreeWidth)
        {
            Font tempFont = font;
            Font tempDescriptionFont = descriptionFont ?? tempFont;

            int auxiliaryItemImageWidth = node.auxiliaryItemImage != null ? node.auxiliaryItemImage.Width + 6 : 0;
            int checkBoxImageWidth = node.HasCheckbox ? 15 : 0;
            int checkBoxInterval = node.HasCheckbox ? 6 : 0;
            var hasVisibledChilds = node.Childs.Count > 0 && node.hasVisibledChilds;
            int treeXOffsetDelta = isSmallLookup ? 4 : 20;

            int nodeIndent = node.realLevel * indentWidth;
            node.mainTitleExpandButtonArea.X = nodeIndent + treeXOffsetDelta;
            node.mainTitleExpandButtonArea.Y = curY + 4;
            node.mainTitleExpandButtonArea.Width = checkBoxImageWidth;
            node.mainTitleExpandButtonArea.Height = 15;
            node.r.X = nodeIndent;
            node.r.Y = curY;
            node.r.Height = node.Height;
            node.r.Width = quickTreeWidth - nodeIndent;

            // With right-aligned logic and a menu button, the row is made 20 px wider so the
            // button area at its right end is still inside node.r.
            if (menuButtonAlignmentLogic == ButtonAlignment.Right && node.MenuButton != null)
                node.r.Width += 20;

            int mainTitleBegin = nodeIndent + treeXOffsetDelta + auxiliaryItemImageWidth + checkBoxImageWidth + checkBoxInterval;
            // When items are exchanged, mainTitleEnd is 0 and the exchange width is forced to 0,
            // so the title takes the full width less 16 px.
            int mainTitleEnd = this.isItemsExchanged ? 0 : (quickTreeWidth - 20 - 10);

            int freeSpace = mainTitleEnd - mainTitleBegin;
            int mainTitleWidth = !string.IsNullOrEmpty(node.Title) ? (int)gr.MeasureString(node.Title, tempFont).Width + 5 : 0;
            int descriptionTitleWidth = !string.IsNullOrEmpty(node.Description) ? (int)gr.MeasureString(node.Description, tempDescriptionFont).Width + 5 : 0;
            int exchangeTitleWidth = !string.IsNullOrEmpty(node.Exchange) && !isItemsExchanged ? (int)gr.MeasureString(node.Exchange, tempFont).Width + 5 : 0;
            // Font heights that are not standard move overhanging titles down 2 px.
            int treeNodeTitleOffsetY = Localizer.IsStandardFontHeight() ? 0 : 2;

            // titles are overlapping each other
            if (!isItemsExchanged && exchangeTitleWidth + mainTitleWidth > freeSpace)
            {
                // Splits the free space about 60/40 between title and exchange, less 8 px each. In
                // compact mode, 20 px more is kept for the expander that follows the title. For
                // example, free space 199 gives 111 and 80. A 150 px title with a 40 px exchange
                // gets 199-48 = 151 px, so it is not marked as overhanging.
                int defaultBtnAreaWidth = hasVisibledChilds && IsSmallLookup ? 20 : 0;
                int mainTitlePieceWidth = (int)(freeSpace * 0.6) - 8 - defaultBtnAreaWidth; // giving thumb some space
                int exchangeTitlePieceWidth = freeSpace - mainTitlePieceWidth - 8; // giving thumb some space

                if (mainTitleWidth > mainTitlePieceWidth && exchangeTitleWidth > exchangeTitlePieceWidth) // both are overlapping
                {
                    mainTitleWidth = mainTitlePieceWidth;
                    exchangeTitleWidth = exchangeTitlePieceWidth;
                    node.isTitleOverhanging = node.isExchangeTitleOverhanging = true;
                }
                else if (mainTitleWidth > mainTitlePieceWidth) // only main is overlapping
                {
                    int shrinkedExchangeTitlePieceWidth = freeSpace - (exchangeTitleWidth + 8) - defaultBtnAreaWidth;
                    node.isTitleOverhanging = shrinkedExchangeTitlePieceWidth < mainTitleWidth;
                    mainTitleWidth = shrinkedExchangeTitlePieceWidth;
                }
                else // only exchange is overlapping
                {
                    int shrinkedMainTitlePieceWidth = freeSpace - (mainTitleWidth + 8);
                    node.isExchangeTitleOverhanging = shrinkedMainTitlePieceWidth < exchangeTitleWidth;
                    exchangeTitleWidth = shrinkedMainTitlePieceWidth;
                }
            }

            node.r_title.X = mainTitleBegin;
            node.r_title.Y = curY + (node.isTitleOverhanging ? treeNodeTitleOffsetY : 0);
            // A description on a second line gets the lower half of the row, and the title the
            // upper half. Otherwise the title fills the row less 1 px.
            node.r_title.Height = node.isDescriptionOnSecondLine && descriptionTitleWidth > 0 ? node.Height / 2 : node.Height - 1;
            node.r_title.Width = this.isItemsExchanged ? quickTreeWidth - (mainTitleBegin + 16) : mainTitleWidth;

            // In compact mode the expander follows the title text (at its truncated right edge
            // when overhanging) and has the title's height. Otherwise it sits at the start of the
            // indent, inside the 20 px offset, and is as tall as the row.
            if (hasVisibledChilds)
            {
                int defaultExpandCollapseImgX;
                int defaultExpandCollapseImgY;
                int expandCollapseImgHeight;
                if (isSmallLookup)
                {
                    defaultExpandCollapseImgX = node.isTitleOverhanging ? node.r_title.Right : mainTitleBegin + TextRenderer.MeasureText(node.Title, tempFont).Width;
                    expandCollapseImgHeight = node.r_title.Height;
                    defaultExpandCollapseImgY = node.r_title.Y;
                }
                else
                {
                    defaultExpandCollapseImgX = node.realLevel * indentWidth;
                    expandCollapseImgHeight = node.Height;
                    defaultExpandCollapseImgY = curY;
                }

                node.r_expandCollapseRect.X = defaultExpandCollapseImgX;
                node.r_expandCollapseRect.Y = defaultExpandCollapseImgY;
                node.r_expandCollapseRect.Width = 20;
                node.r_expandCollapseRect.Height = expandCollapseImgHeight;
            }
            else
            {
                node.r_expandCollapseRect = Rectangle.Empty;
            }

            // The exchange text ends 7 px left of mainTitleEnd, so it stays right-aligned whatever
            // its width.
            node.r_exchange.X = mainTitleEnd - exchangeTitleWidth - 7;
            node.r_exchange.Y = curY + (node.isExchangeTitleOverhanging ? treeNodeTitleOffsetY : 0);
            node.r_exchange.Width = exchangeTitleWidth;
            node.r_exchange.Height = node.r_title.Height;

            // The description sits under the title and reaches to where the exchange text starts.
            // It is flagged as overhanging when its measured width does not fit.
            if (descriptionTitleWidth > 0)
            {
                node.r_description.X = node.r_title.X;
                node.r_description.Y = node.r_title.Bottom;
                node.r_description.Width = this.isItemsExchanged ? node.r_title.Width : node.r_exchange.X - node.r_title.X;
                node.r_description.Height = node.r_title.Height;

                node.isOverhangingNodeDescription = node.r_description.Width < descriptionTitleWidth;
            }
            else
            {
                node.r_description = Rectangle.Empty;
            }

            // The count box is 2 px wider than the measured "(n)" text and starts at the title's
            // right edge.
            int foreSearchMatchWidth = node.IsForeSearchMatch
                ? (int)gr.MeasureString("(" + node.ItemsCount.ToString() + ")", tempFont).Width + 2
                : 0;
            if (node.IsForeSearchMatch)
            {
                node.r_Additional_for_search_match.X = node.r_title.Right;
                node.r_Additional_for_search_match.Y = curY;
                node.r_Additional_for_search_match.Width = foreSearchMatchWidth;
                node.r_Additional_for_search_match.Height = node.Height - 1;
            }
            else
                node.r_Additional_for_search_match = Rectangle.Empty;

            // Only selected nodes get a 16×16 menu button, centered on the title. With Node
            // alignment it goes 4 px after the title (left logic) or at most 20 px from the right.
            // Otherwise it goes at width-20, for example x 280 for width 300. Other nodes get
            // empty bounds so hit tests skip them.
            if (node.MenuButton != null)
            {
                if (node.isSelected)
                {
                    node.MenuButton.Bounds.Y = node.r_title.Y + node.r_title.Height / 2 - 8;
                    node.MenuButton.Bounds.Width = node.MenuButton.Bounds.Height = 16;
                    int mainTitleResolver = quickTreeWidth - 16 - 4;

                    if (menuButtonAlignmentVisual == MenuButtonAlignment.Node)
                    {
                        if (menuButtonAlignmentLogic == ButtonAlignment.Left)
                            node.MenuButton.Bounds.X = node.r_title.Right + 4;
                        else
                            node.MenuButton.Bounds.X = Math.Min(mainTitleResolver, node.r.Right - 4 - 16);
                    }
                    else // Tree
                    {
                        node.MenuButton.Bounds.X = mainTitleResolver;
                    }
                }
                else
                {
                    node.MenuButton.Bounds = Rectangle.Empty;
                }
            }

            // The status area is 15×20 px at mainTitleEnd, centered on the title line.
            node.r_expandCollapseImageButtonArea = this.isItemsExchanged ? Rectangle.Empty : new Rectangle(mainTitleEnd, curY + node.r_title.Height / 2 - 7, 15, 20);

            if (node.auxiliaryItemImage != null)
            {
                Image img = node.auxiliaryItemImage;
                // The auxiliary image sits after the offset and the checkbox, 1 px further right,
                // and is centered on the title line.
                node.r_auxiliaryItemImageArea = new Rectangle(node.r.X + treeXOffsetDelta + checkBoxImageWidth + 1, curY + node.r_title.Height / 2 - img.Height / 2 + 1, img.Width, img.Height);
            }

            curY += node.Height;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // In compact mode the base handler is skipped, so MouseDown event subscribers are not
            // notified.
            if (!IsSmallLookup)
            {
                base.OnMouseDown(e);
            }

            // Only multiple-selection mode ignores buttons other than the left one. Other modes
            // let them through to the hit handling.
            if (e.Button != MouseButtons.Left && SelectionMode == SelectionMode.Multiple)
                return;

            lastMouseDownPoint = e.Location;
            // rightClickMode makes the whole row width count as the node for this press.
            currentHitTestInfo = HitTest(e.X, e.Y, rightClickMode);
            mouseAction = MouseAction.Nothing;

            switch (currentHitTestInfo.Part)
            {
                case HitArea.VerticalScrollBarArea:

                    // A click on the track jumps in proportion to the click height. For example,
                    // 200 rows, height 400 and y 100 give row 50, which is then clamped.
                    int RelativeCurrentRowNo = itemsCount * e.Y / backBitmapHeight;
                    if (CanSetAbsoluteScrollPos(ref RelativeCurrentRowNo))
                    {
                        VerticalScrollPos = RelativeCurrentRowNo;
                        levelGraphics.NeedsRedraw = true;
                    }
                    break;
                case HitArea.HorizontalScrollBarArea:
                    mouseAction = MouseAction.HScrollArea;
                    break;
                case HitArea.HorizontalScrollBarThumb:
                    mouseAction = MouseAction.HScrollThumb;
                    break;
                case HitArea.VerticalScrollBarThumb:
                    mouseAction = MouseAction.VScrollThumb;
                    // Saves the grab offset so OnMouseMove can keep the thumb at the same spot
                    // under the pointer.
                    dragMouseDeltaY = e.Y - verticalScrollBarThumb.Y;
                    isVerticalScrollBarThumbDragging = true;
                    break;
                case HitArea.Collapse:
                    // The expander toggles on press. OnMouseDoubleClick does nothing more for this
                    // part, so a double click toggles twice.
                    SetCollapsed(currentHitTestInfo.Node, !currentHitTestInfo.Node.isCollapsed, true);
                    break;
                case HitArea.TitleCheckBox:
                    CheckNode(currentHitTestInfo.Node, currentHitTestInfo.Node.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked, true);
                    break;
                case HitArea.MenuManagerButton:
                    if (!menuButtonOnHover && hoverHitInfo != null && hoverHitInfo.Node != null && hoverHitInfo.Node.MenuButton != null && hoverHitInfo.Node.MenuButton.Bounds.Contains(e.X, e.Y))
                        hoverHitInfo.Node.MenuButton.PerformClick(new NodeButtonEventArgs(hoverHitInfo.Node));
                    break;
                case HitArea.Item:
                    // Only arms a drag. OnMouseMove starts it once the pointer has moved more than
                    // 3 px.
                    if (this.AllowDrop || insertModeEnabled)
                    {
                        mouseAction = MouseAction.ItemWoScrollbarDragging;
                    }

                    if (ModifierKeys == Keys.Control && SelectionMode == SelectionMode.Multiple)
                    {
                        // Ctrl toggles membership of the clicked node without clearing the rest.
                        SelectNode(currentHitTestInfo.Node, !SelectedNodes.Contains(currentHitTestInfo.Node), false);
                    }
                    else if (ModifierKeys == Keys.Shift && SelectedNodes.Count > 0 && SelectionMode == SelectionMode.Multiple)
                    {
                        // Shift selects from the anchor to the clicked row. For example, anchor 2
                        // and click 5 select rows 2, 3, 4 and 5, skipping hidden ones. After the
                        // selection is cleared, the anchor is the first one selected again, so it
                        // stays in entry 0.
                        var inIndexPos = drawedNodesList.IndexOf(SelectedNodes[0]);
                        if (inIndexPos != -1)
                        {
                            SelectNode(null, false, true);
                            var thisIndexPos = drawedNodesList.IndexOf(currentHitTestInfo.Node);

                            int step = thisIndexPos > inIndexPos ? 1 : -1;
                            while (thisIndexPos + step != inIndexPos)
                            {
                                if (drawedNodesList[inIndexPos] != null && drawedNodesList[inIndexPos].isVisible)
                                    SelectNode(drawedNodesList[inIndexPos], true, false);

                                inIndexPos += step;
                            }
                        }
                    }
                    else if (IsSmallLookup || fln == ItemOpenClick.SingleClick)
                    {
                        OnMouseDoubleClick(e);
                    }
                    else
                    {
                        SelectNode(currentHitTestInfo.Node, true, true);
                    }

                    break;
            }

            // Any press requests a redraw, so hover, selection and thumb states update.
            levelGraphics.NeedsRedraw = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            lastMouseOverPoint = e.Location;
            base.OnMouseMove(e);

            if (e.Button == MouseButtons.Left && mouseAction == MouseAction.VScrollThumb)
            {
                // Maps the thumb top (pointer minus grab offset) back to a row in the same
                // proportion as a track click, then clamps it.
                int relativePos = itemsCount * (e.Y - dragMouseDeltaY) / backBitmapHeight;
                if (CanSetAbsoluteScrollPos(ref relativePos))
                {
                    VerticalScrollPos = relativePos;
                    levelGraphics.NeedsRedraw = true;
                }
                return;
            }

            // A drag starts only after more than 3 px of movement on either axis. It uses the node
            // under the press point, not the current one.
            if (e.Button == MouseButtons.Left && mouseAction == MouseAction.ItemWoScrollbarDragging && (Math.Abs(lastMouseOverPoint.X - lastMouseDownPoint.X) > 3 || Math.Abs(lastMouseOverPoint.Y - lastMouseDownPoint.Y) > 3))
            {
                HitTestResult drag_node = HitTest(lastMouseDownPoint.X, lastMouseDownPoint.Y, false);

                if (drag_node.Node != null)
                {
                    bool cancel = true;
                    if (BeforeNodeStartDrag != null)
                    {
                        NodeDragEventArgs argsBS = new NodeDragEventArgs();
                        argsBS.DropedIntoNode = drag_node.Node;
                        argsBS.DroppedNodes = drag_node.Node;
                        BeforeNodeStartDrag(this, argsBS);
                        // cancel holds true when the drag should go ahead. It stays true if no
                        // handler is attached, and a handler can stop the drag by setting Cancel.
                        cancel = !argsBS.Cancel;
                    }

                    if (cancel)
                    {
                        // DoDragDrop runs a modal loop until the drop ends, and the payload
                        // carries only the pressed node.
                        DoDragDrop(new DragData(this, new TNode[] { drag_node.Node }), DragDropEffects.All);
                    }
                }
                // Resetting here means one press starts at most one drag.
                mouseAction = MouseAction.Nothing;
                return;
            }

            bool needUpdate = false;
            HitTestResult newHit = HitTest(e.X, e.Y, false);
            // Work is done only when the hovered node or part changes, which keeps redraws and
            // hover actions from repeating on every move.
            if (hoverHitInfo == null || hoverHitInfo.Node != newHit.Node || hoverHitInfo.Part != newHit.Part)
            {
                needUpdate = true;

                // In compact mode, hovering alone moves the selection, raising SelectionChanged.
                if (IsSmallLookup)
                    SelectedNode = newHit.Node;

                // With menuButtonOnHover, entering a menu button opens it. OnMouseDown then skips
                // its click path for that case.
                if (menuButtonOnHover && newHit != null && newHit.Node != null && newHit.Node.MenuButton != null && newHit.Part == HitArea.MenuManagerButton)
                    newHit.Node.MenuButton.PerformClick(new NodeButtonEventArgs(newHit.Node));
            }
            hoverHitInfo = newHit;

            if (needUpdate)
            {
                levelGraphics.NeedsRedraw = true;
            }
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            HandleDragEventData(drgevent);
        }

        /// <summary>
        /// Only payloads of this tree's own DragData type are accepted. Because it is a nested type
        /// of the generic class, trees with another node type do not match. NodeDropFeedback, when
        /// attached, overrides the mode checks in both directions.
        /// </summary>
        private void HandleDragEventData(DragEventArgs drgevent)
        {
            if (drgevent.Data.GetDataPresent(typeof(DragData)))
            {
                bool alowDrag = false;
                DragData ditem = drgevent.Data.GetData(typeof(DragData)) as DragData;
                Point client_point = this.PointToClient(new Point(drgevent.X, drgevent.Y));

                HitTestResult hit = HitTest(client_point.X, client_point.Y, true);

                // in-tree
                if (ditem.SourceTree == this && insertModeEnabled)
                {
                    // An in-tree drag needs insertModeEnabled and at least one node in the
                    // payload.
                    if (ditem.DraggedNodes.Length > 0)
                    {
                        alowDrag = true;
                    }
                }//between trees
                else if (ditem.SourceTree != this && externalInsertModeEnabled && ditem.DraggedNodes.Length > 0)
                {
                    alowDrag = true;
                }

                // ask event
                if (NodeDropFeedback != null)
                {
                    NodeDragEventArgs args = new NodeDragEventArgs();
                    args.DropedIntoNode = hit.Node;
                    // The feedback event sees only the first dragged node and the node under the
                    // pointer, or null.
                    args.DroppedNodes = ditem.DraggedNodes.Length == 0 ? default(TNode) : ditem.DraggedNodes[0];
                    NodeDropFeedback(this, args);
                    alowDrag = !args.Cancel;
                }

                drgevent.Effect = alowDrag ? DragDropEffects.Move : DragDropEffects.None;

                if (alowDrag)
                {
                    // find target node (or null mean last)
                    TNode target_node = hit.Node;
                    // When the pointer is not over a row, the marker goes to the first row if the
                    // pointer is above it, otherwise to the last row.
                    if (target_node == null && drawedNodesList.Count > 0)
                    {
                        if (drawedNodesList[0].r.Top > client_point.Y)
                            target_node = drawedNodesList[0];
                        else
                            target_node = drawedNodesList[drawedNodesList.Count - 1];
                    }

                    // show drop position
                    if (target_node != null)
                    {
                        // The marker starts 20 px right of the target's left edge. It sits on the
                        // target's top edge in its upper half and on its bottom edge otherwise.
                        insertVline = target_node.r.X + 20;
                        if (client_point.Y - target_node.r.Y < target_node.r.Height / 2)
                            insertHline = target_node.r.Y;
                        else
                            insertHline = target_node.r.Bottom;
                    }
                    else
                    {
                        insertVline = -1;
                        insertHline = -1;
                    }

                    // Refresh repaints now, so the marker follows the pointer during the drag.
                    Refresh();
                }
                else
                {
                    insertVline = -1;
                    insertHline = -1;

                    Refresh();
                }
            }
            else
            {
                drgevent.Effect = DragDropEffects.None;
            }
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            Point client_point = this.PointToClient(new Point(drgevent.X, drgevent.Y));
            int diff = drgevent.Y - prevDragEventY;

            // Scrolls up when the pointer is within 25 px of the top and moving up, and down when
            // within 25 px of the bottom and moving down. In the middle band it stops. Any other
            // position keeps the previous direction.
            if (client_point.Y < 25 + this.Location.Y && diff < 0)
            {
                AutoScrollDirection = ScrollDirection.Up;
            }
            else if (client_point.Y > this.Height - 25 && diff > 0)
            {
                AutoScrollDirection = ScrollDirection.Down;
            }
            else if (client_point.Y < this.Height - 25)
            {
                if (client_point.Y > 25 + this.Location.Y)
                {
                    AutoScrollDirection = ScrollDirection.None;
                }
            }
            base.OnDragOver(drgevent);

            HandleDragEventData(drgevent);

            // Saves the screen Y, so the next event can tell which way the pointer is moving.
            prevDragEventY = drgevent.Y;
        }

        protected override void OnDragLeave(EventArgs e)
        {
            // Stops auto-scroll and hides the marker by clearing its x.
            AutoScrollDirection = ScrollDirection.None;

            base.OnDragLeave(e);
            insertVline = -1;
            Refresh();
        }

        /// <summary>
        /// Both trees stop painting while the node lists change, and the PaintSuspended setters
        /// rebuild them when painting resumes. The drop target list holds the siblings of the node
        /// under the pointer, or the roots.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            AutoScrollDirection = ScrollDirection.None;

            if (drgevent.Data.GetDataPresent(typeof(DragData)))
            {
                DragData ditem = drgevent.Data.GetData(typeof(DragData)) as DragData;
                Point client_point = this.PointToClient(new Point(drgevent.X, drgevent.Y));

                HitTestResult hit = HitTest(client_point.X, client_point.Y, true);

                ditem.SourceTree.PaintSuspended = true;
                if (this != ditem.SourceTree) PaintSuspended = true;

                // get list for insert to
                List<TNode> target_items_array = hierarchiedNodesList;
                if (hit.Node != null)
                {
                    TNode parent_node = FindParentNode(hit.Node, null);
                    if (parent_node != null)
                        target_items_array = parent_node.Childs as List<TNode>;
                }

                // do copy/move
                if ((this != ditem.SourceTree && externalInsertModeEnabled) || (this == ditem.SourceTree && insertModeEnabled))
                {
                    for (int i = 0; i < ditem.DraggedNodes.Length; i++)
                    {
                        // A node dropped onto itself is skipped.
                        if (ditem.DraggedNodes[i] != hit.Node)
                        {
                            List<TNode> source_items_array = ditem.SourceTree.hierarchiedNodesList;
                            TNode parent_node = ditem.SourceTree.FindParentNode(ditem.DraggedNodes[i], null);
                            if (parent_node != null)
                                source_items_array = parent_node.Childs as List<TNode>;

                            // calc position to insert to
                            int insertPos = 0;
                            // Inserts before the hit node in its upper half and after it in its
                            // lower half. Without a hit, the node goes at index 0 (empty list or
                            // pointer above the first sibling) or at the end (pointer below the
                            // last one). Any other miss also gives 0.
                            if (hit.Node != null)
                            {
                                insertPos = target_items_array.IndexOf(hit.Node);
                                if (client_point.Y - hit.Node.r.Y > hit.Node.r.Height / 2)
                                    insertPos++;
                            }
                            else
                            {
                                insertPos = target_items_array.Count == 0 ? 0 : target_items_array[0].r.Top > client_point.Y ?
                                    0 : target_items_array[target_items_array.Count - 1].r.Bottom <= client_point.Y ? target_items_array.Count : 0;
                            }

                            // ask event
                            if (BeforeNodeDrop != null)
                            {
                                NodeDragEventArgs args = new NodeDragEventArgs();
                                args.FromList = source_items_array as List<InstrumentTreeNode>;
                                args.ToList = target_items_array as List<InstrumentTreeNode>;
                                args.DroppedNodes = ditem.DraggedNodes[i];
                                args.DropedIntoNode = hit.Node;
                                args.DropedIntoPosition = insertPos;

                                BeforeNodeDrop(this, args);
                                // BeforeNodeDrop can veto each dragged node separately. A veto
                                // skips that node and also its AfterNodeDrop event.
                                if (args.Cancel)
                                    continue;
                            }

                            if (this != ditem.SourceTree)
                            {
                                // Between trees, the index is kept within 0 and the target list's
                                // count before inserting, then the node is removed from the source
                                // list.
                                target_items_array.Insert(insertPos > target_items_array.Count ? target_items_array.Count :
                                    insertPos < 0 ? 0 : insertPos
                                    , ditem.DraggedNodes[i]);

                                source_items_array.Remove(ditem.DraggedNodes[i]);
                            }
                            else
                            {
                                // Remove(item) removes the first occurrence. If the node sits
                                // after the target index, removing first keeps that index valid.
                                // If it sits before, inserting first leaves the original as the
                                // first occurrence, so it is the copy that gets removed.
                                int source_index = source_items_array.IndexOf(ditem.DraggedNodes[i]);
                                int target_insert_index = insertPos;
                                if (source_index > target_insert_index)
                                {
                                    source_items_array.Remove(ditem.DraggedNodes[i]);
                                    target_items_array.Insert(target_insert_index, ditem.DraggedNodes[i]);
                                }
                                else
                                {
                                    target_items_array.Insert(target_insert_index, ditem.DraggedNodes[i]);
                                    source_items_array.Remove(ditem.DraggedNodes[i]);
                                }

                                // Only an in-tree move clears isSelected on the moved node. The
                                // selection list itself is left as it is.
                                ditem.DraggedNodes[i].isSelected = false;
                            }

                            // tell event
                            if (AfterNodeDrop != null)
                            {
                                NodeDragEventArgs args = new NodeDragEventArgs();
                                args.FromList = source_items_array as List<InstrumentTreeNode>;
                                args.ToList = target_items_array as List<InstrumentTreeNode>;
                                args.DroppedNodes = ditem.DraggedNodes[i];
                                args.DropedIntoNode = hit.Node;
                                args.DropedIntoPosition = insertPos;
                                AfterNodeDrop(this, args);
                            }
                        }
                    }
                }

                insertVline = -1;
                insertHline = -1;

                // Resuming painting on both trees marks them dirty and redraws them with the new
                // order.
                ditem.SourceTree.PaintSuspended = false;
                if (this != ditem.SourceTree) PaintSuspended = false;
            }
        }

        /// <summary>
        /// Ends any thumb drag or armed item drag and hides the marker.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            insertVline = -1;
            insertHline = -1;

            currentHitTestInfo = null;
            mouseAction = MouseAction.Nothing;
            levelGraphics.NeedsRedraw = true;
            isVerticalScrollBarThumbDragging = false;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            HitTestResult hit = HitTest(e.X, e.Y, false);
            if (hit.Part == HitArea.Item)
            {
                // A double click on the body of a row toggles collapse. A press on the expander
                // has already toggled it in OnMouseDown.
                SetCollapsed(hit.Node, !hit.Node.isCollapsed, true);
            }

            // A double click on the expander raises no NodeDoubleClick. Other parts with a node
            // do.
            if (hit.Part == HitArea.Collapse)
                return;

            if (NodeDoubleClick != null && hit.Node != null)
            {
                NodeDoubleClick(this, new QuickTreeNodeEventArgs(hit.Node));
            }
        }

        /// <summary>
        /// Public entry so other controls can forward wheel input to the tree.
        /// </summary>
        public void HandleMouseWheel(MouseEventArgs e)
        {
            OnMouseWheel(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            int newScrollPos = firstVisibleNodeScrollPos;
            if (e.Delta < 0)
            {
                // One row per 60 units of wheel delta, using integer division. A standard 120-unit
                // notch scrolls 2 rows, and deltas under 60 scroll nothing.
                newScrollPos += Math.Abs(e.Delta / 60);
            }
            else if (e.Delta > 0)
            {
                newScrollPos -= Math.Abs(e.Delta / 60);
            }

            if (CanSetAbsoluteScrollPos(ref newScrollPos))
            {
                VerticalScrollPos = newScrollPos;
                levelGraphics.NeedsRedraw = true;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            levelGraphics.NeedsRedraw = true;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Moves the saved pointer position off the control so the thumb no longer looks
            // pressed.
            lastMouseOverPoint = hoveredPoint;

            var hitTestInfo = hoverHitInfo;
            // Clears the menu button's hover state on the node that was hovered last.
            if (hitTestInfo != null)
                hitTestInfo.Node?.MenuButton?.ResetHover();

            hoverHitInfo = null;
            levelGraphics.NeedsRedraw = true;
        }

        public void RemoveNode(TNode node)
        {
            List<TNode> parentList = null;
            // The owning list is the parent's Childs, or the roots when the node has no parent. A
            // node found in neither is ignored.
            TNode parent = FindParentNode(node, null);
            if (parent != null)
                parentList = parent.Childs as List<TNode>;
            else if (hierarchiedNodesList.Contains(node))
                parentList = hierarchiedNodesList;

            if (parentList != null)
            {
                node.isSelected = false;
                parentList.Remove(node);

                if (SelectedNodes.Contains(node))
                    SelectedNodes.Remove(node);

                // The list shrank, so the scroll row is clamped after the next rebuild and paint.
                updateNodesAction = new RefreshHandler(ClampScrollAndRefresh);

                dirty = true;
                levelGraphics.NeedsRedraw = true;
            }
        }

        /// <summary>
        /// The parent is looked up before removal, since a removed node can no longer be found. The
        /// recursion then removes each ancestor that is left with no children.
        /// </summary>
        public void RemoveNodeAndEmptyParents(TNode node)
        {
            TNode parent = FindParentNode(node, null);
            RemoveNode(node);
            if (parent != null && !parent.HasChildNodes)
                RemoveNodeAndEmptyParents(parent);
        }

        /// <summary>
        /// The scrollbar is tested first and only while it is shown. Nodes are then searched in
        /// tree order, including hidden and collapsed ones, which do not match because their
        /// rectangles are empty. Nothing hit returns a result with Node and Part left unset.
        /// </summary>
        public virtual HitTestResult HitTest(int x, int y, bool rowMode = false)
        {
            HitTestResult hitInfo = new HitTestResult();
            if (verticalScrollbarVisible && verticalScrollBarArea.Contains(x, y))
            {
                if (verticalScrollBarThumb.Contains(x, y))
                    hitInfo.Part = HitArea.VerticalScrollBarThumb;
                else
                    hitInfo.Part = HitArea.VerticalScrollBarArea;

                return hitInfo;
            }

            for (int i = 0; i < hierarchiedNodesList.Count; i++)
                if (NodeHitTest(hierarchiedNodesList[i], x, y, hitInfo, rowMode))
                    return hitInfo;

            return hitInfo;
        }

        /// <summary>
        /// Goes to CheckNode, which always sets all descendants to the same state and recomputes
        /// every ancestor.
        /// </summary>
        public void SetNodeCheckState(TNode node, CheckState state, bool recursive = false, bool refresh = true)
        {
            CheckNode(node, state, refresh);
        }

        /// <summary>
        /// Post-order: children are handled before the node, so each parent is recomputed from
        /// children that are already up to date. Leaves are not changed.
        /// </summary>
        public void PropagateCheckStateUp(TNode node)
        {
            if (node.HasChildNodes)
            {
                foreach (InstrumentTreeNode child in node.Childs)
                    PropagateCheckStateUp((TNode)child);

                if (node.HasChildNodes)
                {
                    UpdateNodeParentState(node);
                }
            }
        }

        /// <summary>
        /// Checked only when every child is Checked, Unchecked only when every child is Unchecked,
        /// Indeterminate for any mix. For example, Checked plus Indeterminate gives Indeterminate.
        /// </summary>
        private void UpdateNodeParentState(TNode parentNode)
        {
            if (parentNode == null || !parentNode.HasChildNodes)
                return;

            bool someChecked = false;
            bool someUnchecked = false;
            bool someIndeterminate = false;

            for (int i = 0; i < parentNode.Childs.Count; i++)
            {
                if (parentNode.Childs[i].CheckState == CheckState.Checked)
                    someChecked = true;
                if (parentNode.Childs[i].CheckState == CheckState.Unchecked)
                    someUnchecked = true;
                if (parentNode.Childs[i].CheckState == CheckState.Indeterminate)
                    someIndeterminate = true;
            }

            if (someChecked && !someUnchecked && !someIndeterminate)
                parentNode.CheckState = CheckState.Checked;
            else if (someUnchecked && !someChecked && !someIndeterminate)
                parentNode.CheckState = CheckState.Unchecked;
            else
                parentNode.CheckState = CheckState.Indeterminate;
        }

        /// <summary>
        /// The recursive form collapses the subtree without queuing ClampScroll and then forces a
        /// single rebuild. The plain form passes refresh through to SetCollapsed.
        /// </summary>
        public void SetNodeCollapsed(TNode node, bool collapse, bool recursive = false, bool refresh = true)
        {
            if (recursive)
            {
                SetCollapsed(node, collapse, false);
                for (int i = 0; i < node.Childs.Count; i++)
                    SetNodeCollapsed((TNode)node.Childs[i], collapse, recursive, false);

                // forced rebuild and update
                dirty = true;
                levelGraphics.NeedsRedraw = true;
            }
            else
            {
                SetCollapsed(node, collapse, refresh);
            }
        }

        public TNode FindParentNode(TNode node, List<InstrumentTreeNode> searchInNodes = null)
        {
            // Each top-level call copies the roots into a base-type list, so the search works on a
            // new list every time.
            if (searchInNodes == null)
                searchInNodes = hierarchiedNodesList.ConvertAll(x => (InstrumentTreeNode)x);

            try
            {
                for (int i = 0; i < searchInNodes.Count; i++)
                {
                    if (searchInNodes[i].Childs.Count == 0)
                        continue;
                    // Depth-first search that returns the first node whose Childs contains the
                    // target. Roots have no parent and return null, and so does a node not in the
                    // tree.
                    if (searchInNodes[i].Childs.Contains(node))
                        return searchInNodes[i] as TNode;

                    if (searchInNodes[i].Childs.Count > 0)
                    {
                        TNode parent = FindParentNode(node, searchInNodes[i].Childs);
                        if (parent != null)
                            return parent;
                    }
                }
            }
            catch { }
            // Exceptions during the search are swallowed, so the caller gets null in that case as
            // well.
            return default(TNode);
        }

        public void ScrollIntoView(TNode node)
        {
            // Before any layout, the request is saved and DrawTree carries it out after its next
            // pass.
            if (drawedNodesList.Count == 0 && hierarchiedNodesList.Count > 0)
            {
                lastSelectedNode = node;
                return;
            }

            // Nodes missing from the flattened list, because they are hidden or under a collapsed
            // ancestor, cannot be scrolled to and are ignored.
            int rowIndex = drawedNodesList.IndexOf(node);
            if (rowIndex == -1)
                return;

            // Rows already between the scroll row and the last row that fits need no scrolling.
            if ((rowIndex >= firstVisibleNodeScrollPos) && (rowIndex < firstVisibleNodeScrollPos + drawingRegionRelatedVisibleItemsCount))
                return;

            if (rowIndex < firstVisibleNodeScrollPos)
            {
                int relativePos = rowIndex;
                if (CanSetAbsoluteScrollPos(ref relativePos))
                {
                    firstVisibleNodeScrollPos = relativePos;
                    levelGraphics.NeedsRedraw = true;
                }
            }
            else
            {
                // A row below the view is made the last row that fits. For example, row 25 with 10
                // rows fitting scrolls to 16, which shows rows 16 to 25. The field is written
                // directly, so no Scroll event is raised.
                int relativePos = rowIndex - (drawingRegionRelatedVisibleItemsCount - 1);
                if (CanSetAbsoluteScrollPos(ref relativePos))
                {
                    firstVisibleNodeScrollPos = relativePos;
                    levelGraphics.NeedsRedraw = true;
                }
            }
        }

        /// <summary>
        /// Runs when the roots list is cleared: drops the selection (raising SelectionChanged),
        /// empties the flattened list and marks it for rebuild.
        /// </summary>
        private void CleanupPopupTree()
        {
            if (SelectedNodes.Count > 0)
                SelectNode(null, false, true);

            drawedNodesList.Clear();
            dirty = true;
        }

        private bool NodeHitTest(TNode node, int x, int y, HitTestResult info, bool rowMode = false)
        {
            Rectangle rect = node.r;
            if (rowMode)
            {
                // Row mode widens the node's rectangle to the full bitmap width, so hits on indent
                // and margins count.
                rect.X = 0;
                rect.Width = backBitmapWidth;
            }

            if (rect.Contains(x, y))
            {
                // Inside a row, parts are checked in this order: expander, then the checkbox area,
                // then the menu button. Anything else counts as the item itself.
                if (node.r_expandCollapseRect.Contains(x, y))
                    info.Part = HitArea.Collapse;
                else if (node.mainTitleExpandButtonArea.Contains(x, y))
                    info.Part = HitArea.TitleCheckBox;
                else if (node.MenuButton != null && node.MenuButton.Bounds.Contains(x, y))
                    info.Part = HitArea.MenuManagerButton;
                else
                    info.Part = HitArea.Item;

                info.Node = node;
                return true;
            }

            // The menu button is also tested when the point lies outside node.r, since its bounds
            // are set separately from the row.
            if (node.MenuButton != null && node.MenuButton.Bounds.Contains(x, y))
            {
                info.Part = HitArea.MenuManagerButton;
                info.Node = node;
                return true;
            }

            // Children are searched only after the node itself misses, so the first match in tree
            // order wins.
            for (int i = 0; i < node.Childs.Count; i++)
                if (NodeHitTest((TNode)node.Childs[i], x, y, info, rowMode))
                    return true;

            return false;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Navigation keys are handled before default command processing, and a handled key is
            // not passed on.
            return ProcessNavigationKey(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        public bool ProcessNavigationKey(Keys keyData)
        {
            if (!IsDisableNavigationKey())
            {
                // Left or minus collapses the last selected node if it is expanded with children,
                // otherwise selects its parent. Shift variants behave the same way.
                if (keyData == Keys.Left || keyData == Keys.Subtract || keyData == (Keys.Shift | Keys.Left) || keyData == (Keys.Shift | Keys.Subtract))
                {
                    if (SelectedNodes.Count > 0)
                    {
                        if (SelectedNodes[SelectedNodes.Count - 1].HasChildNodes && !SelectedNodes[SelectedNodes.Count - 1].isCollapsed)
                        {
                            SetCollapsed(SelectedNodes[SelectedNodes.Count - 1], true, true);
                        }
                        else
                        {
                            TNode parent = FindParentNode(SelectedNodes[SelectedNodes.Count - 1], null);
                            if (parent != null)
                                SelectedNode = parent;
                        }
                    }
                    // Returns true even without a selection, so the key is always consumed.
                    return true;
                }
                else if (keyData == Keys.Right || keyData == Keys.Add || keyData == (Keys.Shift | Keys.Right) || keyData == (Keys.Shift | Keys.Add))
                {
                    if (SelectedNodes.Count > 0)
                    {
                        TNode selected_node = SelectedNodes[SelectedNodes.Count - 1];
                        // Right or plus expands a collapsed node, or moves to the first child of
                        // an expanded one.
                        if (selected_node.isCollapsed)
                            SetCollapsed(selected_node, false, true);
                        else if (selected_node.HasChildNodes)
                        {
                            InstrumentTreeNode node_child = selected_node.Childs[0];
                            if (node_child != null)
                                SelectedNode = (TNode)node_child;
                        }
                    }
                    return true;
                }
                else if (keyData == Keys.Up || keyData == (Keys.Shift | Keys.Up))
                {
                    MoveSelectionByKey(true);
                    return true;
                }
                else if (keyData == Keys.Down || keyData == (Keys.Shift | Keys.Down))
                {
                    MoveSelectionByKey(false);
                    return true;
                }
                else if (keyData == Keys.Space && !IsSmallLookup)
                {
                    // Space toggles every selected node that has a checkbox, each with its own
                    // cascade and event. In compact mode it falls through and returns false.
                    foreach (TNode node in SelectedNodes)
                    {
                        if (node != null && node.HasCheckbox)
                            CheckNode(node, node.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked, true);
                    }
                    return true;
                }
                else if (keyData == (Keys.Control | Keys.A))
                {
                    SelectAllNodes();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Override point for derived trees to turn off all key navigation.
        /// </summary>
        protected virtual bool IsDisableNavigationKey()
        {
            return false;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Marks the arrow keys as input keys, so they reach this control instead of moving
            // focus.
            if (keyData == Keys.Right ||
                keyData == Keys.Left ||
                keyData == Keys.Up ||
                keyData == Keys.Down
                )
                return true;

            return base.IsInputKey(keyData);
        }

        internal void SetCollapsed(TNode node, bool collapse, bool refresh = true)
        {
            node.isCollapsed = collapse;

            // Every collapse change is offered to the memory dictionary, even when no refresh is
            // asked for.
            SaveDefaultNodeCollapse(node, collapse);

            if (refresh)
            {
                updateNodesAction = new RefreshHandler(ClampScroll);
                dirty = true;
                levelGraphics.NeedsRedraw = true;
            }

            // NodeAfterCollapseChanged is raised for every call, including the ones that do not
            // refresh.
            if (NodeAfterCollapseChanged != null)
                NodeAfterCollapseChanged(this, new QuickTreeNodeEventArgs(node));
        }

        private void CheckNode(TNode node, CheckState state, bool refresh = true)
        {
            node.CheckState = state;

            // The order matters: descendants are set first, so the ancestor recomputation sees
            // their final states.
            NodeCheck(node, state);
            NodeUpdateParent(node);

            if (refresh)
            {
                levelGraphics.NeedsRedraw = true;
            }

            if (NodeAfterCheckChanged != null)
                NodeAfterCheckChanged(this, new QuickTreeNodeEventArgs(node));
        }

        // recursively update checked state of nodes and their childs
        private void NodeCheck(TNode node, CheckState state)
        {
            // Sets the state on the node and every descendant in pre-order, whether or not each
            // has a checkbox.
            if (node.CheckState != state)
            {
                node.CheckState = state;
            }

            for (int i = 0; i < node.Childs.Count; i++)
                NodeCheck((TNode)node.Childs[i], state);
        }

        // recursively update parrent state
        private void NodeUpdateParent(TNode node)
        {
            // Walks up one parent at a time. Each step runs a fresh FindParentNode from the roots.
            TNode parentNode = FindParentNode(node, null);
            if (parentNode != null)
            {
                UpdateNodeParentState(parentNode);
                NodeUpdateParent(parentNode);
            }
        }

        protected void SelectNode(InstrumentTreeNode node, bool selected, bool clearSelection)
        {
            // clear selection
            if (clearSelection == true)
            {
                // Clears isSelected on each previously selected node before emptying the list, so
                // no node stays marked as selected.
                for (int i = 0; i < SelectedNodes.Count; i++)
                {
                    SelectedNodes[i].isSelected = false;
                }
                SelectedNodes.Clear();
            }

            // select
            SetNodeSelected(node, selected);
            // A null node only clears. SelectionChanged is raised on every call, even when nothing
            // changed.
            levelGraphics.NeedsRedraw = true;

            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        private void SetNodeSelected(InstrumentTreeNode node, bool selected)
        {
            // A null node does nothing, so SelectNode(null, false, true) just clears the
            // selection.
            if (node == null)
                return;

            node.isSelected = selected;
            if (selected)
                SelectedNodes.Add((TNode)node);
            else
                SelectedNodes.Remove((TNode)node);

            // With linkedSelection, the same state goes down through the whole subtree.
            if (linkedSelection && node.HasChildNodes)
                foreach (InstrumentTreeNode child in node.Childs)
                    SetNodeSelected(child, selected);
        }

        protected override void OnResize(EventArgs e)
        {
            try
            {
                backBitmapWidth = this.Width;
                backBitmapHeight = this.Height;

                // The back bitmap is resized only when both sides are positive. Exceptions here
                // are swallowed.
                if (backBitmapWidth > 0 && backBitmapHeight > 0)
                {
                    levelGraphics.SetSize(backBitmapWidth, backBitmapHeight);
                    levelGraphics.NeedsRedraw = true;
                }

                base.OnResize(e);
            }
            catch { }
        }

        private bool CanSetAbsoluteScrollPos(ref int newScrollPos)
        {
            // Clamps the row to 0 to itemsCount minus visible rows, using the counts from the last
            // paint. For example, 50 rows with 10 visible turn 45 into 40 and -3 into 0. The
            // result is true only when the row actually changes.
            if (newScrollPos + scrollVisibleItemsCount >= itemsCount)
                newScrollPos = itemsCount - scrollVisibleItemsCount;
            if (newScrollPos < 0)
                newScrollPos = 0;
            return firstVisibleNodeScrollPos != newScrollPos;
        }

        /// <summary>
        /// Pulls the scroll row back into range after the list changed, without a rebuild.
        /// </summary>
        public void ClampScroll()
        {
            int newScrollPos = firstVisibleNodeScrollPos;
            if (CanSetAbsoluteScrollPos(ref newScrollPos))
            {
                firstVisibleNodeScrollPos = newScrollPos;
                levelGraphics.NeedsRedraw = true;
            }
        }

        /// <summary>
        /// Like ClampScroll, but also marks the list for rebuild when the row had to move.
        /// </summary>
        public void ClampScrollAndRefresh()
        {
            int newScrollPos = firstVisibleNodeScrollPos;
            if (CanSetAbsoluteScrollPos(ref newScrollPos))
            {
                firstVisibleNodeScrollPos = newScrollPos;
                dirty = true;
                levelGraphics.NeedsRedraw = true;
            }
        }

        public void InvalidateLayout()
        {
            // Marks the list for rebuild and repaints through RefreshThreadSafe, rather than only
            // setting NeedsRedraw as the other methods do.
            dirty = true;
            RefreshThreadSafe();
        }

        public void CollapseAll()
        {
            // Each root's subtree is collapsed without per-node refresh, and the list is rebuilt
            // once at the end.
            for (int i = 0; i < hierarchiedNodesList.Count; i++)
                SetNodeCollapsed(hierarchiedNodesList[i], true, true, false);

            dirty = true;
            levelGraphics.NeedsRedraw = true;
        }

        public void ExpandAll()
        {
            for (int i = 0; i < hierarchiedNodesList.Count; i++)
                SetNodeCollapsed(hierarchiedNodesList[i], false, true, false);

            dirty = true;
            levelGraphics.NeedsRedraw = true;
        }

        public bool SelectNextNode(TNode node)
        {
            int rowIndex = drawedNodesList.IndexOf(node);
            // A node missing from the list gives index -1, so the first row gets selected. The
            // last row returns false.
            if (rowIndex < drawedNodesList.Count - 1)
            {
                TNode downNode = drawedNodesList[++rowIndex];

                SelectNode(downNode, true, true);
                ScrollIntoView(downNode);
                levelGraphics.NeedsRedraw = true;

                return true;
            }
            return false;
        }

        public bool SelectPreviousNode(TNode node)
        {
            int rowIndex = drawedNodesList.IndexOf(node);
            // A node missing from the list, or the first row, returns false.
            if (rowIndex > 0)
            {
                TNode upNode = drawedNodesList[--rowIndex];

                SelectNode(upNode, true, true);
                ScrollIntoView(upNode);
                levelGraphics.NeedsRedraw = true;

                return true;
            }
            return false;
        }

        public void SelectAllNodes()
        {
            try
            {
                // Selects only rows in the flattened list, not children of collapsed nodes.
                // SelectionChanged is raised once for the clearing and once per node.
                SelectNode(null, false, true);

                for (int i = 0; i < drawedNodesList.Count; i++)
                {
                    if (drawedNodesList[i].isVisible)
                        SelectNode(drawedNodesList[i], true, false);
                }
            }
            catch { }
        }

        public void MoveSelection(bool up)
        {
            try
            {
                if (SelectedNodes.Count > 0)
                {
                    // The first selected node is the anchor and the last selected one is the
                    // moving end. Exceptions in the whole method are swallowed.
                    int inRowIndex = drawedNodesList.IndexOf(SelectedNodes[0]);
                    int outRowIndex = drawedNodesList.IndexOf(SelectedNodes[SelectedNodes.Count - 1]);
                    bool shrinked = false;

                    if (ModifierKeys == Keys.Shift)
                    {
                        // Shift with a move back toward the anchor deselects the moving end
                        // instead of adding a row. For example, anchor 3 and end 6 with Shift+Up
                        // deselect row 6, while Shift+Down adds row 7.
                        if ((up && inRowIndex < outRowIndex) || (!up && inRowIndex > outRowIndex))
                        {
                            if (SelectedNodes.Contains(drawedNodesList[outRowIndex]))
                            {
                                SelectNode(drawedNodesList[outRowIndex], false, false);
                                shrinked = true;
                            }
                        }
                    }

                    if (!shrinked)
                    {
                        // Steps past hidden rows to the next visible one. Without Shift it
                        // replaces the selection, with Shift it extends it.
                        outRowIndex += up ? -1 : 1;
                        while ((up && outRowIndex >= 0) || (!up && outRowIndex < drawedNodesList.Count))
                        {
                            if (drawedNodesList[outRowIndex] != null && drawedNodesList[outRowIndex].isVisible)
                            {
                                SelectNode(drawedNodesList[outRowIndex], true, ModifierKeys != Keys.Shift);
                                break;
                            }
                            outRowIndex += up ? -1 : 1;
                        }
                    }

                    // Scrolling follows only when the new index lies inside the list.
                    if (outRowIndex >= 0 && outRowIndex < drawedNodesList.Count)
                        ScrollIntoView(SelectedNodes[SelectedNodes.Count - 1]);

                    levelGraphics.NeedsRedraw = true;
                }
            }
            catch { }
        }

        public void MoveSelectionByKey(bool up)
        {
            if (SelectedNode != null)
            {
                MoveSelection(up);
                return;
            }

            // With no selection, only compact mode starts one, at the first visible node. The
            // normal tree ignores the key.
            if (IsSmallLookup)
                SelectedNode = VisibleNodes.FirstOrDefault();
        }

        protected override void Dispose(bool disposing)
        {
            // Unregisters the host and removes the timer handler. A new delegate for the same
            // method and target counts as equal, so removing it works.
            ChartPanelHost.Unregister(levelGraphics);
            ScrollPainter.SharedTimer.Current2().Tick -= new EventHandler(timerTick);
            if (levelGraphics != null)
                levelGraphics.Dispose();

            base.Dispose(disposing);
        }

        private void GetSubTreeDrawableNodesRecursive(TNode node, NodeAction action)
        {
            // Applies the action to the node and every descendant, visible or not, and recomputes
            // hasVisibledChilds along the way.
            action(node);
            node.hasVisibledChilds = false;
            for (int i = 0; i < node.Childs.Count; i++)
            {
                GetSubTreeDrawableNodesRecursive((TNode)node.Childs[i], action);
                if (node.Childs[i].isVisible)
                    node.hasVisibledChilds = true;
            }
        }

        public void RequestFullRepaint()
        {
            levelGraphics.NeedsRedraw = true;
        }

        public void ThemeChanged()
        {
            // Rebuilds all brushes and pens from the theme colors and reloads the arrow icons,
            // then queues a scroll clamp and a redraw.
            Theme theme = AppContext2.Instance.ThemeColors;

            ThemeColors m = theme.Colors;
            BackgroundBrush = BrushFactory.CreateSolidBrush(m.QuickTree_BackgroundColor);
            SelectedBackgroundBrush = BrushFactory.CreateSolidBrush(m.QuickTree_Node_BackgroundSelectedColor);
            SmallSelectedBack_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_BackgroundSelectedColor);

            ForegroundBrush = BrushFactory.CreateSolidBrush(m.QuickTree_Node_ForegroundDefaultColor);
            SelectedForegroundBrush = BrushFactory.CreateSolidBrush(m.QuickTree_Node_ForegroundSelectedColor);
            Fore_SmallSelected_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_ForegroundSelectedColor);
            Fore_Default_Collapse_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_Node_Collapsed_ForegroundDefaultColor);
            Fore_Hover_Collapse_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_Node_Collapsed_ForegroundHoverColor);
            Fore_Selected_Default_Collapse_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_Node_Collapsed_ForegroundSelectedDefaultColor);
            Fore_Selected_Hover_Collapse_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_Node_Collapsed_ForegroundSelectedHoverColor);
            Fore_Default_Expand_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_Node_Expanded_ForegroundDefaultColor);
            Fore_Hover_Expand_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_Node_Expanded_ForegroundHoverColor);
            Fore_Selected_Default_Expand_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_Node_Expanded_ForegroundSelectedDefaultColor);
            Fore_Selected_Hover_Expand_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_Node_Expanded_ForegroundSelectedHoverColor);
            Fore_SmallSelected_Hover_Collapse_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_Collapsed_ForegroundSelectedHoverColor);
            Fore_Small_Hover_Collapse_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_Collapsed_ForegroundHoverColor);
            Fore_SmallSelected_Default_Collapse_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_Collapsed_ForegroundSelectedDefaultColor);
            Fore_Small_Default_Collapse_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_Collapsed_ForegroundDefaultColor);
            Fore_SmallSelected_Hover_Expand_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_Expanded_ForegroundSelectedHoverColor);
            Fore_Small_Hover_Expand_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_Expanded_ForegroundHoverColor);
            Fore_SmallSelected_Default_Expand_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_Expanded_ForegroundSelectedDefaultColor);
            Fore_Small_Default_Expand_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_Expanded_ForegroundDefaultColor);

            DescriptionBrush = BrushFactory.CreateSolidBrush(m.QuickTree_Node_DescriptionForegroundDefaultColor);
            SelectedDescriptionBrush = BrushFactory.CreateSolidBrush(m.QuickTree_Node_DescriptionForegroundSelectedColor);
            DescriptionSmallFore_Selected_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_DescriptionForegroundSelectedColor);

            DescriptionFore_Default_Collapse_Expand_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_Node_DescriptionCollapseExpandDefaultForegroundColor);
            DescriptionFore_Selected_Collapse_Expand_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_Node_DescriptionCollapseExpandSelectedForegroundColor);

            ExchangeBrush = BrushFactory.CreateSolidBrush(m.QuickTree_Node_ExchangeForegroundDefaultColor);
            SelectedExchangeBrush = BrushFactory.CreateSolidBrush(m.QuickTree_Node_ExchangeForegroundSelectedColor);
            ExchangeSmallFore_Selected_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_ExchangeForegroundSelectedColor);
            ExchangeSmallFore_Default_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_ExchangeForegroundDefaultColor);
            EditListSmallFore_Selected_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_DescriptionCollapseExpandSelectedForegroundColor);
            EditListSmallFore_Default_BrushGT = BrushFactory.CreateSolidBrush(m.QuickTree_NodeSmall_DescriptionCollapseExpandDefaultForegroundColor);
            SearchMatchBrush = BrushFactory.CreateSolidBrush(m.QuickTree_Node_SearchMatchForegroundColor);

            SelectedBorderPen = BrushFactory.CreatePen(m.QuickTree_Node_BorderSelectedColor);
            DragLinePen = BrushFactory.CreatePen(m.QuickTree_Node_DragDropLineColor);

            // preload icons
            imgArrowRight16 = theme.GetBitmap("components.select.icon_arrow_right_default.png", App.Runtime.ScaleMode.Normal);
            imgArrowRight16_Hover = theme.GetBitmap("components.select.icon_arrow_right_hover.png", App.Runtime.ScaleMode.Normal);
            imgArrowRight16_Selected = theme.GetBitmap("components.select.icon_arrow_right_selected_default.png", App.Runtime.ScaleMode.Normal);
            imgArrowRight16_Selected_Hover = theme.GetBitmap("components.select.icon_arrow_right_selected_hover.png", App.Runtime.ScaleMode.Normal);
            imgArrowDown16 = theme.GetBitmap("components.select.icon_arrow_down_default.png", App.Runtime.ScaleMode.Normal);
            imgArrowDown16_Hover = theme.GetBitmap("components.select.icon_arrow_down_hover.png", App.Runtime.ScaleMode.Normal);
            imgArrowDown16_Selected = theme.GetBitmap("components.select.icon_arrow_down_selected_default.png", App.Runtime.ScaleMode.Normal);
            imgArrowDown16_Selected_Hover = theme.GetBitmap("components.select.icon_arrow_down_selected_hover.png", App.Runtime.ScaleMode.Normal);

            RequestRedraw();
        }

        public void Localize()
        {
            // Takes the fonts from the style guide. Both formats always use NoWrap, and
            // right-to-left direction is added when the localization says so.
            Font = AppContext2.Instance.StyleGuide().TreeFont();
            descriptionFont = AppContext2.Instance.StyleGuide().TreeDescriptionFont();

            stringFormatWithDescription.FormatFlags = stringFormatWithDescriptionBottom.FormatFlags
                = global::Charting.Localization2.IsRightToLeft()
                ? StringFormatFlags.DirectionRightToLeft | StringFormatFlags.NoWrap
                : StringFormatFlags.NoWrap;
        }

        private void SaveDefaultNodeCollapse(InstrumentTreeNode node, bool collapse)
        {
            // Nodes without a lookupCollapseID are never remembered.
            if (node.lookupCollapseID == null)
                return;

            switch (expandMemoryMode)
            {
                case ExpandMemoryMode.Always:
                    // Always stores the actual collapse value. OnlyTrueValues keeps an entry only
                    // while the node is collapsed. OnlyFalseValues keeps an entry only while it is
                    // expanded. Any other mode stores nothing.
                    if (treeNodeBoundsDict.ContainsKey(node.lookupCollapseID))
                        treeNodeBoundsDict[node.lookupCollapseID] = collapse;
                    else
                        treeNodeBoundsDict.Add(node.lookupCollapseID, collapse);
                    break;
                case ExpandMemoryMode.OnlyTrueValues:
                    if (collapse)
                    {
                        if (treeNodeBoundsDict.ContainsKey(node.lookupCollapseID))
                            treeNodeBoundsDict[node.lookupCollapseID] = true;
                        else
                            treeNodeBoundsDict.Add(node.lookupCollapseID, true);
                    }
                    else if (treeNodeBoundsDict.ContainsKey(node.lookupCollapseID))
                        treeNodeBoundsDict.Remove(node.lookupCollapseID);
                    break;
                case ExpandMemoryMode.OnlyFalseValues:
                    if (!collapse)
                    {
                        if (treeNodeBoundsDict.ContainsKey(node.lookupCollapseID))
                            treeNodeBoundsDict[node.lookupCollapseID] = true;
                        else
                            treeNodeBoundsDict.Add(node.lookupCollapseID, true);
                    }
                    else if (treeNodeBoundsDict.ContainsKey(node.lookupCollapseID))
                        treeNodeBoundsDict.Remove(node.lookupCollapseID);
                    break;
            }
        }

        /// <summary>
        /// Handles children before the node. Only entries holding true are applied, each through
        /// SetCollapsed with refresh, so each one rebuilds the list and raises
        /// NodeAfterCollapseChanged.
        /// </summary>
        public void ExpandRememberedNodes(InstrumentTreeNode node)
        {
            for (int i = 0; i < node.Childs.Count; i++)
                ExpandRememberedNodes(node.Childs[i]);

            if (node.lookupCollapseID != null && treeNodeBoundsDict.ContainsKey(node.lookupCollapseID) && treeNodeBoundsDict[node.lookupCollapseID])
                SetCollapsed((TNode)node, treeNodeBoundsDict[node.lookupCollapseID], true);
        }

        private void timerTick(object sender, EventArgs e)
        {
            if (AutoScrollDirection == ScrollDirection.None)
                return;

            // Waits until 1000 ms of ticks have passed in one direction. For example, a 50 ms
            // interval takes 20 ticks, then the view scrolls one row per tick.
            if (timerOffsetAmount < 1000)
            {
                timerOffsetAmount += ScrollPainter.SharedTimer.Current2().Interval;
                return;
            }

            int newScrollPos = firstVisibleNodeScrollPos;
            if (AutoScrollDirection == ScrollDirection.Up)
                newScrollPos--;
            if (AutoScrollDirection == ScrollDirection.Down)
                newScrollPos++;

            // The row is clamped at either end and written directly, so auto-scroll raises no
            // Scroll event.
            if (CanSetAbsoluteScrollPos(ref newScrollPos))
            {
                firstVisibleNodeScrollPos = newScrollPos;
                levelGraphics.NeedsRedraw = true;
            }
        }

        /// <summary>
        /// Drag payload holding the source tree and its nodes. Since it is private and nested in
        /// the generic class, only trees with the same node type recognize it.
        /// </summary>
        private class DragData
        {
            public QuickTree<TNode> SourceTree;
            public TNode[] DraggedNodes;

            public DragData(QuickTree<TNode> tree, TNode[] nodes)
            {
                SourceTree = tree;
                DraggedNodes = nodes;
            }
        }

        /// <summary>
        /// Result of HitTest and NodeHitTest: the node found, if any, and which part of it was hit.
        /// </summary>
        public class HitTestResult
        {
            public TNode Node;
            public HitArea Part;

            public HitTestResult()
            {
            }
        }
    }
}
