using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Core2;
using Controls2;
using Resources;

namespace App.Trees
{
    partial class NodeTree<TNode>
    {
        /// <summary>A walk over a subtree calls this for each node.</summary>
        protected delegate void NodeAction(TNode node);

        /// <summary>What the mouse is doing with the tree.</summary>
        protected enum MouseAction
        {
            None,
            ScrollingUp,
            ScrollingDown,
            DraggingThumb,
            DraggingNode
        }

        // The layout of the last drawing: the client size, the scroll bar and its thumb, the rows shown.
        private int clientWidth;
        private int clientHeight;
        private Rectangle scrollBarRect;
        private Rectangle scrollThumbRect;
        private bool scrollBarVisible;

        /// <summary>The tree shows its scroll bar (more rows than fit).</summary>
        protected bool ScrollVisibility
        {
            get { return scrollBarVisible; }
        }
        private int visibleRowCount;
        private int scrollPos;
        private int scrollTotal;
        private int scrollPage;
        private int thumbGrabOffset;
        private int startLevel;

        // The mouse: where it is and where it went down, what it points at and what it does.
        private Point mousePos;
        private Point mouseDownPos;
        private HitTestInfo2 hoverHit;
        private HitTestInfo2 pressedHit;

        /// <summary>The node under the mouse.</summary>
        protected TNode lastNodeOver
        {
            get { return hoverHit != null ? hoverHit.Node : default(TNode); }
        }
        private MouseAction mouseAction;
        private bool rowHitTest = true;
        private string currentToolTip;

        // Drag and drop: the drop marker line, the auto-scroll while dragging.
        private int dropLineX = -1;
        private int dropLineY = -1;
        private int dropLineWidth;
        private int lastDragY;
        private ScrollDirection autoScrollDirection;
        private bool allowInternalDrag = true;
        private bool allowExternalDrop;

        // How the nodes are laid out and selected.
        private NodeAlignment nodeAlignment = NodeAlignment.Stretch;
        private ButtonAlignment buttonAlignment = ButtonAlignment.Right;
        private bool buttonOnHover;
        private bool selectChildren;
        private ExpandMemoryMode expandMemoryMode;
        private string emptyText;

        /// <summary>The user may drag nodes to another place in the tree (the internal drag and drop).</summary>
        public bool AllowNodeReorder
        {
            get { return allowInternalDrag; }
            set { allowInternalDrag = value; }
        }

        /// <summary>The text the tree draws when it shows no node (e.g. "Nothing found" after a search).</summary>
        public string Message
        {
            get { return emptyText; }
            set { emptyText = value; Invalidate(); }
        }

        /// <summary>Runs once after the next drawing (scrolling to a node that was just expanded).</summary>
        private Action afterDrawAction;
        private TNode pendingScrollNode;

        // The expander arrows of a node (right: collapsed, down: expanded), plain, hovered, selected.
        private Image arrowRightIcon;
        private Image arrowRightHoverIcon;
        private Image arrowRightSelectedIcon;
        private Image arrowRightSelectedHoverIcon;
        private Image arrowDownIcon;
        private Image arrowDownHoverIcon;
        private Image arrowDownSelectedIcon;
        private Image arrowDownSelectedHoverIcon;

        /// <summary>What a point of the tree is: a node and which part of it, or a part of the scroll bar.</summary>
        public partial class HitTestInfo2
        {
            public TNode Node;
            public HitArea Area;
        }

        /// <summary>The nodes dragged out of a tree.</summary>
        private partial class DragPayload
        {
            public NodeTree<TNode> Source;
            public TNode[] Nodes;
        }
        /// <summary>The top-level nodes.</summary>
        protected NodeCollection<TNode> rootNodes = new NodeCollection<TNode>();
        private int autoScrollDelay;
        private bool showDropLine;
        private bool autoRedraw;
        private int nodeHeight;
        private bool thumbPressed;
        private bool needsRebuild;
        private int levelIndent;
        private bool drawingSuspended;
        private SolidBrush backgroundBrush;
        private Pen dragDropLinePen;
        private SelectionMode selectionMode;
        private SolidBrush selectedBackgroundBrush;
        private SolidBrush selectedForegroundBrush;
        private SolidBrush collapsedSelectedHoverBrush;
        private SolidBrush expandedSelectedBrush;
        private int headerHeight;
        private SolidBrush expandedHoverBrush;
        private SolidBrush expandedSelectedHoverBrush;
        private SolidBrush collapsedSelectedBrush;
        private bool isInitialized;
        private SolidBrush collapsedForegroundBrush;
        private SolidBrush foregroundBrush;
        private SolidBrush collapsedHoverBrush;
        private SolidBrush expandedForegroundBrush;
        protected ChartPanelHost host;
        private List<TNode> selectedNodes;
        private StringFormat textFormat;
        private List<TNode> flatNodes;
        private Dictionary<string, bool> expandedStates;
        private Point offscreenPoint;

        /// <summary>The nodes show their expand / collapse buttons (false hides them on every node, as a node's own
        /// HideExpander does for that node; the function lookup's trees switch them off).</summary>
        public bool ShowPlusMinus { get; set; } = true;

        private bool IsExpanderHidden(TNode node)
        {
            return node.HideExpander || !ShowPlusMinus;
        }
    }
}
