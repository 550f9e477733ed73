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
        private ChartPanelHost host;
        private List<TNode> selectedNodes;
        private StringFormat textFormat;
        private List<TNode> flatNodes;
        private Dictionary<string, bool> expandedStates;
        private Point offscreenPoint;
    }
}
