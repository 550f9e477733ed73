/*
 * Implements an owner-drawn, scrollable tree control whose rows are laid out, hit-tested and
 * painted by hand rather than by a stock tree view. Nodes in rootNodes are flattened into
 * flatNodes in display order, and only rows from scrollPos to the bottom of the client area get
 * bounds. Painting, hit testing, mouse and keyboard handling, drag and drop, and check-state
 * cascading all read those bounds and that flat list. Changes mostly set needsRebuild and
 * host.NeedsRedraw, so the next DrawTree rebuilds the list and runs any one-shot afterDrawAction.
 * Layout must run before hit tests are meaningful, because only laid-out rows have non-empty
 * bounds.
 */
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
  public abstract partial class NodeTree<TNode> : UserControl, IThemeable, ILocalizable where TNode : FunctionNode
  {
    public bool IsInitialized { get => isInitialized; }

    /// <summary>
    /// Changing direction resets autoScrollDelay to zero, so each new direction waits the full
    /// delay in OnScrollTimerTick before the first row scrolls; setting the same value again keeps
    /// the delay running.
    /// </summary>
    ScrollDirection AutoScrollDirection
    {
      get => autoScrollDirection;
      set
      {
        if (autoScrollDirection != value) autoScrollDelay = 0;
        autoScrollDirection = value;
      }
    }
    public SelectionMode SelectionMode { get => selectionMode; set => selectionMode = value; }
    /// <summary>
    /// While true, DrawTree returns at once. Setting it to false marks the flat list for rebuild
    /// and has the host run ApplyScrollAndRebuild after its next refresh, so a scroll position left
    /// past the end by the suspended edits is clamped.
    /// </summary>
    public bool IsDrawingSuspended
    {
      get => drawingSuspended;
      set
      {
        drawingSuspended = value;
        if (!drawingSuspended)
        {
          needsRebuild = true;
          host.AfterRefresh = ApplyScrollAndRebuild;
          host.NeedsRedraw = true;
        }
      }
    }
    /// <summary>
    /// Returns the first entry of selectedNodes, which is the anchor used by shift-click and
    /// MoveSelection. Setting it clears the selection and selects only the given node, raising
    /// SelectionChangedEvent.
    /// </summary>
    public TNode SelectedNode { get { return selectedNodes.Count > 0 ? selectedNodes[0] : default(TNode); } set { SelectNode(value, true, true); } }
    /// <summary>
    /// Returns the live list, not a copy. With selectChildren on, a node can appear more than once;
    /// use UniqueSelectedNodes for a list without duplicates.
    /// </summary>
    public List<TNode> SelectedNodes { get => selectedNodes; }

    public int HeaderHeight { get => headerHeight; protected set => headerHeight = value; }
    public SolidBrush BackgroundBrush { get => backgroundBrush; set => backgroundBrush = value; }
    public SolidBrush SelectedBackgroundBrush { get => selectedBackgroundBrush; set => selectedBackgroundBrush = value; }
    public SolidBrush ForegroundBrush { get => foregroundBrush; set => foregroundBrush = value; }
    public SolidBrush SelectedForegroundBrush { get => selectedForegroundBrush; set => selectedForegroundBrush = value; }
    public SolidBrush CollapsedForegroundBrush { get => collapsedForegroundBrush; set => collapsedForegroundBrush = value; }
    public SolidBrush CollapsedHoverBrush { get => collapsedHoverBrush; set => collapsedHoverBrush = value; }
    public SolidBrush CollapsedSelectedBrush { get => collapsedSelectedBrush; set => collapsedSelectedBrush = value; }
    public SolidBrush CollapsedSelectedHoverBrush { get => collapsedSelectedHoverBrush; set => collapsedSelectedHoverBrush = value; }
    public SolidBrush ExpandedForegroundBrush { get => expandedForegroundBrush; set => expandedForegroundBrush = value; }
    public SolidBrush ExpandedHoverBrush { get => expandedHoverBrush; set => expandedHoverBrush = value; }
    public SolidBrush ExpandedSelectedBrush { get => expandedSelectedBrush; set => expandedSelectedBrush = value; }
    public SolidBrush ExpandedSelectedHoverBrush { get => expandedSelectedHoverBrush; set => expandedSelectedHoverBrush = value; }
    public Pen DragDropLinePen { get => dragDropLinePen; set => dragDropLinePen = value; }

    /// <summary>
    /// The setter raises OnScroll with ThumbPosition but does not clamp the value; callers run
    /// ClampScrollPos first. Internal scrolling often writes scrollPos directly, and that path
    /// raises no scroll event.
    /// </summary>
    public int ScrollPosition
    {
      get => scrollPos;
      set
      {
        scrollPos = value;
        OnScroll(new ScrollEventArgs(ScrollEventType.ThumbPosition, scrollPos));
      }
    }

    /// <summary>
    /// Builds a fresh copy with forDrawing false, so it includes the children of collapsed nodes
    /// but still skips hidden nodes and their subtrees. It also overwrites each included node's
    /// Level.
    /// </summary>
    public List<TNode> FlattenedNodes
    {
      get
      {
        return new List<TNode>(CollectNodes(false));
      }
    }

    public StringTrimming TextTrimming { get => textFormat.Trimming; set => textFormat.Trimming = value; }

    public event NodeEventHandler NodeDoubleClicked;
    public event EventHandler SelectionChangedEvent;
    public event NodeEventHandler NodeCheckChanged;
    public event NodeEventHandler NodeCollapseChanged;
    /// <summary>
    /// NodeDropping fires once per dragged node before it moves, and setting Cancel skips that
    /// node. NodeDropped fires after the move, with the same parents and index.
    /// </summary>
    public event NodeEventHandler2 NodeDropped;
    public event NodeEventHandler2 NodeDropping;
    public event NodeEventHandler2 NodeDragStarting;
    /// <summary>
    /// A DropFeedback handler decides the drag effect on its own: the effect becomes !Cancel, which
    /// overrides the source and allow-flag checks made before it.
    /// </summary>
    public event NodeEventHandler2 DropFeedback;

    /// <summary>
    /// The brushes and pen start as Color.Empty placeholders, and ThemeChanged at the end replaces
    /// them with theme colors. Localize runs first so that Font and the text direction flags are
    /// set before the first scheduled refresh.
    /// </summary>
    public NodeTree()
    {
      autoScrollDirection = ScrollDirection.None;
      selectionMode = SelectionMode.Multiple;
      selectedNodes = new List<TNode>();
      dropLineX = -1;
      dropLineY = -1;
      nodeHeight = 25;
      levelIndent = 15;
      textFormat = new StringFormat();
      BackgroundBrush = new SolidBrush(Color.Empty);
      SelectedBackgroundBrush = new SolidBrush(Color.Empty);
      ForegroundBrush = new SolidBrush(Color.Empty);
      SelectedForegroundBrush = new SolidBrush(Color.Empty);
      CollapsedForegroundBrush = new SolidBrush(Color.Empty);
      CollapsedHoverBrush = new SolidBrush(Color.Empty);
      CollapsedSelectedBrush = new SolidBrush(Color.Empty);
      CollapsedSelectedHoverBrush = new SolidBrush(Color.Empty);
      ExpandedForegroundBrush = new SolidBrush(Color.Empty);
      ExpandedHoverBrush = new SolidBrush(Color.Empty);
      ExpandedSelectedBrush = new SolidBrush(Color.Empty);
      ExpandedSelectedHoverBrush = new SolidBrush(Color.Empty);
      DragDropLinePen = new Pen(Color.Empty);
      autoRedraw = true;
      flatNodes = new List<TNode>();
      showDropLine = true;
      expandedStates = new Dictionary<string, bool>();
      expandMemoryMode = ExpandMemoryMode.None;
      offscreenPoint = new Point(-10, -10);
      // A shared timer drives drag auto-scrolling. Dispose removes this handler, so the control
      // does not stay referenced by the timer.
      ThemeManager.Instance.RefreshTimer.Tick += OnScrollTimerTick;
      textFormat.Alignment = StringAlignment.Near;
      textFormat.LineAlignment = StringAlignment.Center;
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.ResizeRedraw, true);
      DoubleBuffered = true;

      // The host receives DrawTree as its paint callback and RefreshThreadSafe as its refresh
      // callback. Most redraws in this class go through host.NeedsRedraw rather than calling
      // Invalidate.
      host = new ChartPanelHost(this);
      host.PaintCallback = DrawTree;
      host.RefreshCallback = RefreshThreadSafe;
      ChartPanelHost.Register(host);

      Localize();

      ThemeChanged();
    }

    /// <summary>
    /// Subclasses call this after assigning rootNodes, so that clearing the root list also drops
    /// the selection and the cached flat list.
    /// </summary>
    protected void HookRootListEvents()
    {
      rootNodes.Cleared += OnRootListCleared;
    }

    /// <summary>
    /// Takes one of two paths. When the host uses Graphics, the tree is drawn straight into the
    /// paint Graphics. Otherwise the host's bitmap is copied into the window DC through GDI. Either
    /// way, the drag-drop line is drawn on top afterwards, so it is never part of the cached image.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics gr = e.Graphics;
      if (host.UseGraphics)
      {
        DrawTree(gr);
        if (dropLineX != -1 && dropLineY != -1 && showDropLine)
        {
          gr.SmoothingMode = SmoothingMode.AntiAlias;
          gr.DrawLine(DragDropLinePen, dropLineX, dropLineY, dropLineX + 100, dropLineY);
        }
        return;
      }
      // The compatible DC holds the host's bitmap for the block copy of the whole client size. It
      // is deleted and the HDC released before Graphics is used again, because Graphics cannot
      // draw while its HDC is held.
      IntPtr hdc = gr.GetHdc();
      IntPtr hdcCompat = Interop.GdiNative.CreateCompatibleDC(hdc);
      Interop.GdiNative.SelectObject(hdcCompat, host.BitmapHandle);
      Interop.GdiNative.BitBlt(hdc, 0, 0, clientWidth, clientHeight, hdcCompat, 0, 0, 0x00CC0020);
      Interop.GdiNative.DeleteDC(hdcCompat);
      gr.ReleaseHdc(hdc);

      // The line runs 100 px right from the drop point. The two short strokes meet at its left end
      // and form an arrowhead pointing at the insertion position.
      if (dropLineX != -1 && dropLineY != -1 && showDropLine)
      {
        gr.SmoothingMode = SmoothingMode.AntiAlias;
        gr.DrawLine(DragDropLinePen, dropLineX, dropLineY, dropLineX + 100, dropLineY);
        gr.DrawLine(DragDropLinePen, dropLineX - 5, dropLineY - 4, dropLineX, dropLineY);
        gr.DrawLine(DragDropLinePen, dropLineX - 5, dropLineY + 4, dropLineX, dropLineY);
      }
    }


    /// <summary>
    /// Lays out the visible rows, then paints the empty-state message or the scrollbar and rows,
    /// then runs the one-shot post-draw work. The post-draw work runs after painting because it
    /// depends on the bounds and visibleRowCount computed in this frame.
    /// </summary>
    protected virtual void DrawTree(Graphics gr)
    {
      if (IsDrawingSuspended) return;

      // Copies scrollPos so layout and painting use the same first row even if the position
      // changes during the frame. RecalcAllNodeRects can reset it to 0 through the ref when no
      // scrollbar is needed.
      int freezedVerticalScrollPos = scrollPos;
      RecalcAllNodeRects(gr, ref freezedVerticalScrollPos);

      if (flatNodes.Count == 0 && !string.IsNullOrEmpty(emptyText))
      {
        // Centers icon and text together. The 42 px covers the 32 px info icon plus a gap. For
        // example, Width 300 and text width 100 give centerX 79, icon at 79 and text at 121. If
        // they do not fit (centerX <= 0), only the text is drawn, centered in the client
        // rectangle.
        int centerX = (Width - (int)gr.MeasureString(emptyText, Font).Width - 42) / 2;
        if (centerX > 0)
        {
          gr.DrawImageUnscaled(AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_info.png", App.Runtime.ScaleMode.Scaled), centerX, ClientRectangle.Height / 2 - 16);
          gr.DrawString(emptyText, Font, Brushes.White, centerX + 42, ClientRectangle.Height / 2 - Font.Height / 2);
        }
        else
          gr.DrawString(emptyText, Font, Brushes.White, ClientRectangle, RenderResources.CenteredFormat);
        return;
      }

      DrawScrollBar(gr, freezedVerticalScrollPos);

      // With a scrollbar, clipping keeps rows out of the rightmost 8 px, where the 6 px bar and
      // its margin sit.
      bool clipNodes = false;
      if (scrollBarVisible)
      {
        clipNodes = true;
        gr.SetClip(new Rectangle(0, 0, clientWidth - 6 - 2, clientHeight - 3));
      }

      for (int i = freezedVerticalScrollPos; i < flatNodes.Count; i++)
      {
        TNode node = flatNodes[i];
        // Stops at the first row below the client area, or at a row that received no bounds in
        // this frame's layout.
        if (node.Bounds.Top > clientHeight || node.Bounds.IsEmpty) break;

        DrawNode(gr, node, Font);
      }

      if (clipNodes)
        gr.ResetClip();

      // afterDrawAction is cleared after one call, so work such as ApplyPendingScroll runs exactly
      // once per scheduling.
      if (afterDrawAction != null)
      {
        afterDrawAction();
        afterDrawAction = null;
      }

      // A scroll requested before the flat list existed is replayed here, once flatNodes has been
      // built and laid out.
      if (pendingScrollNode != default(TNode))
      {
        ScrollNodeIntoView(pendingScrollNode);
        pendingScrollNode = default(TNode);
      }
    }


    /// <summary>
    /// Either rebuilds flatNodes, which also clears bounds while walking the tree, or clears the
    /// bounds of the existing entries. Then it assigns bounds only from the frozen scroll row down
    /// to the first row past the bottom edge. Rows above the scroll position and below the view
    /// therefore keep empty bounds, which HitTest and DrawTree rely on.
    /// </summary>
    protected virtual void RecalcAllNodeRects(Graphics gr, ref int freezedVerticalScrollPos)
    {
      if (needsRebuild)
      {
        flatNodes = CollectNodes(true);
        needsRebuild = false;
      }
      else
      {
        int count = flatNodes.Count;
        for (int i = 0; i < count; i++) ResetNodeBounds(flatNodes[i]);
      }

      // Counts whole rows only. For example, height 260, header 10 and row height 25 give 10 rows.
      // The scrollbar appears when there are more flattened rows than that.
      visibleRowCount = (clientHeight - HeaderHeight) / nodeHeight;
      scrollBarVisible = flatNodes.Count > visibleRowCount;
      if (!scrollBarVisible)
      {
        scrollPos = 0;
        freezedVerticalScrollPos = 0;
      }

      int curY = HeaderHeight;
      for (int i = freezedVerticalScrollPos; i < flatNodes.Count; i++)
      {
        // Rows are narrowed by the 6 px scrollbar width when the bar is shown. curY advances by
        // one row height per call.
        UpdateNodeRects(gr, flatNodes[i], Font, ref curY, Width - (scrollBarVisible ? 6 : 0));
        if (flatNodes[i].Bounds.Top > clientHeight) break;
      }
    }


    /// <summary>
    /// Walks each root depth-first, starting at startLevel, and returns the rows in display order.
    /// With forDrawing true, collapsed nodes are listed but their descendants are not, and the
    /// bounds of every skipped node are cleared.
    /// </summary>
    protected List<TNode> CollectNodes(bool forDrawing = true)
    {
      int level = startLevel;
      List<TNode> nodesArray = new List<TNode>();
      for (int i = 0; i < rootNodes.Count; i++)
      {
        CollectNode(rootNodes[i], ref nodesArray, ref level, forDrawing);
      }
      return nodesArray;
    }

    /// <summary>
    /// Hidden nodes are left out together with their whole subtree, whatever the children's own
    /// Visible flags. The level counter goes up around the child loop and back down after it, so
    /// siblings share a level.
    /// </summary>
    private void CollectNode(TNode node, ref List<TNode> array, ref int curLevel, bool forDrawing = true)
    {
      if (!node.Visible)
      {
        if (forDrawing) ForEachNode(node, ResetNodeBounds);
        return;
      }

      node.Level = curLevel;
      array.Add(node);

      if (forDrawing && node.Collapsed)
      {
        ForEachNode(node, ResetNodeBounds);
        return;
      }

      ResetNodeBounds(node);
      curLevel++;
      // HasVisibleChildren is recomputed on every pass and decides whether UpdateNodeRects gives
      // the node an expander.
      node.HasVisibleChildren = false;

      int count = node.Children.Count;
      for (int i = 0; i < count; i++)
      {
        CollectNode((TNode)node.Children[i], ref array, ref curLevel, forDrawing);
        if (node.Children[i].Visible) node.HasVisibleChildren = true;
      }

      curLevel--;
    }

    /// <summary>
    /// Places the 6 px bar at the right edge and sizes the thumb as visible rows over total rows,
    /// with a minimum height of 17 px. For example, a 300 px bar, 100 rows and 10 visible give 3 px
    /// per row, a 31 px thumb and thumb Y = scroll position × 3.
    /// </summary>
    private void DrawScrollBar(Graphics gr, int freezedVerticalScrollPos)
    {
      int nodesCount = flatNodes.Count;
      if (scrollBarVisible)
      {
        scrollBarRect.X = clientWidth - 6 - 1;
        scrollBarRect.Y = 1;
        scrollBarRect.Width = 6;
        scrollBarRect.Height = clientHeight - 3;

        scrollThumbRect.X = clientWidth - 6 - 2;
        scrollThumbRect.Width = 7;

        double clientV = scrollBarRect.Height;
        // расчет высоты ползунка для 1 узла
        double onePointV = clientV / nodesCount;

        // высота ползунка
        double scrollerV = visibleRowCount * onePointV;

        // For a small thumb, the per-row step is recomputed so the enlarged thumb still ends at
        // the bottom. For example, with 1000 rows on 300 px, the step becomes (300 − 17 + 3) /
        // 1000.
        if (scrollerV < 17)
        {
          scrollThumbRect.Height = 17;
          onePointV = (clientV - scrollThumbRect.Height + scrollerV) / nodesCount;
        }
        else
        {
          // округляется в бОльшую сторону, чтобы иметь достаточную область для захвата ползунка
          scrollThumbRect.Height = (int)scrollerV + 1;
        }

        scrollThumbRect.Y = (int)(freezedVerticalScrollPos * onePointV);

        // The thumb is drawn pressed while hovered or dragged. OnMouseLeave moves mousePos
        // off-screen so the hover state ends.
        if (scrollThumbRect.Contains(mousePos) || thumbPressed)
          ControlPaint.DrawButton(gr, scrollThumbRect, System.Windows.Forms.ButtonState.Pushed);
        else
          ControlPaint.DrawButton(gr, scrollThumbRect, System.Windows.Forms.ButtonState.Normal);
      }
      else
      {
        scrollBarRect.Width = 0;
        scrollThumbRect.Width = 0;
      }

      // scrollTotal and scrollPage are updated on every draw and are the limits ClampScrollPos
      // uses. They are current only after a paint.
      scrollTotal = nodesCount;
      scrollPage = visibleRowCount;
    }

    private void ResetNodeBounds(TNode node)
    {
      node.Bounds = Rectangle.Empty;
    }

    /// <summary>
    /// When called from another thread, posts itself to the UI thread with BeginInvoke and returns
    /// without waiting. On the UI thread it repaints synchronously with Refresh.
    /// </summary>
    public void RefreshThreadSafe()
    {
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new Action(RefreshThreadSafe));
        return;
      }

      this.Refresh();
    }

    /// <summary>
    /// Queues ApplyPendingScroll to run after the next draw and asks the host for a redraw. The
    /// null check covers calls made before the host exists.
    /// </summary>
    public void ScheduleRefresh()
    {
      afterDrawAction = ApplyPendingScroll;
      if (host != null)
        host.NeedsRedraw = true;
    }

    /// <summary>
    /// Paints one laid-out row: the full-width highlight when selected, then the expander arrow,
    /// check box, image, text and optional button, using the bounds from UpdateNodeRects. The image
    /// starts 20 px right of the row unless the expander is hidden, and is shifted by 15 px more
    /// for a check box.
    /// </summary>
    protected virtual void DrawNode(Graphics gr, TNode node, Font font)
    {
      int nodeIconX = 20;
      if (node.Selected)
      {
        Rectangle baseR = new Rectangle(DisplayRectangle.Left + 1, node.Bounds.Y, DisplayRectangle.Width - 2, nodeHeight);
        gr.FillRectangle(SelectedBackgroundBrush, baseR);
      }

      // рисуем иконку группы
      if (node.ExpanderBounds != Rectangle.Empty)
      {
        Image groupIcon;
        // The local is named expanded but holds Collapsed. A collapsed node gets the
        // right-pointing arrow and an open node gets the down arrow, each with hover and selected
        // variants.
        bool expanded = node.Collapsed;
        bool selected = node.Selected;
        bool isHover = hoverHit != null && hoverHit.Node == node;
        if (selected)
          if (expanded)
            groupIcon = isHover ? arrowRightSelectedHoverIcon : arrowRightSelectedIcon;
          else
            groupIcon = isHover ? arrowDownSelectedHoverIcon : arrowDownSelectedIcon;
        else if (isHover)
          groupIcon = expanded ? arrowRightHoverIcon : arrowDownHoverIcon;
        else
          groupIcon = expanded ? arrowRightIcon : arrowDownIcon;

        if (groupIcon != null)
          gr.DrawImageUnscaled(groupIcon, node.ExpanderBounds.X + node.ExpanderBounds.Width / 2 - groupIcon.Width / 2, node.ExpanderBounds.Y + node.ExpanderBounds.Height / 2 - groupIcon.Height / 2);
      }
      else if (IsExpanderHidden(node))
        nodeIconX = 0;

      Font textFont = node.Font == null ? font : node.Font;
      int checkSize = node.Checkable ? 15 : 0;

      // отрисовываем чекбокс(для отмечаемых групп)
      if (node.Checkable)
      {
        AdvancedCheckBox.DrawCheckBox(gr, node.CheckBoxBounds, node.CheckState, true, false, false, App.Runtime.ScaleMode.Scaled);
      }

      // рисуем иконку узла
      if (node.SelectedImage != null && node.Selected)
        gr.DrawImage(node.SelectedImage, node.Bounds.X + nodeIconX + checkSize + 1, node.TextBounds.Y + node.TextBounds.Height / 2 - node.Image.Height / 2, node.Image.Width, node.Image.Height);
      else if (node.Image != null)
        gr.DrawImage(node.Image, node.Bounds.X + nodeIconX + checkSize + 1, node.TextBounds.Y + node.TextBounds.Height / 2 - node.Image.Height / 2, node.Image.Width, node.Image.Height);

      // рисуем текст узла
      DrawNodeText(gr, node, textFont);

      if (node.Button != null)
        node.Button.Draw(gr);
    }

    /// <summary>
    /// Chooses the text brush from three conditions: whether the node is a group (it has expander
    /// bounds), whether it is collapsed, and whether it is hovered or selected. Plain rows use the
    /// selected brush or the node's own ForeBrush, falling back to ForegroundBrush. The item count
    /// is drawn as "(n)" in the control font with the same brush.
    /// </summary>
    protected virtual void DrawNodeText(Graphics gr, TNode node, Font textFont)
    {
      bool isGroup = node.ExpanderBounds != Rectangle.Empty;
      bool selected = node.Selected;
      Brush nodeForeBrush;
      if (isGroup)
      {
        bool expanded = node.Collapsed;
        bool isHover = hoverHit != null && hoverHit.Node == node;
        if (expanded)
        {
          if (isHover)
          {
            if (selected)
              nodeForeBrush = CollapsedSelectedHoverBrush;
            else
              nodeForeBrush = CollapsedHoverBrush;
          }
          else
          {
            if (selected)
              nodeForeBrush = CollapsedSelectedBrush;
            else
              nodeForeBrush = CollapsedForegroundBrush;
          }
        }
        else
        {
          if (isHover)
          {
            if (selected)
              nodeForeBrush = ExpandedSelectedHoverBrush;
            else
              nodeForeBrush = ExpandedHoverBrush;
          }
          else
          {
            if (selected)
              nodeForeBrush = ExpandedSelectedBrush;
            else
              nodeForeBrush = ExpandedForegroundBrush;
          }
        }
      }
      else
      {
        if (selected)
          nodeForeBrush = SelectedForegroundBrush;
        else
          nodeForeBrush = node.ForeBrush==null?ForegroundBrush:node.ForeBrush;
      }

      gr.DrawString(node.Text, textFont, nodeForeBrush, node.TextBounds, textFormat);
      if (node.ShowItemCount)
        gr.DrawString(string.Format("({0})", node.ItemCount), Font, nodeForeBrush, node.CountBounds, textFormat);
    }

    /// <summary>
    /// Assigns a row's bounds, expander, check box, text, count and button rectangles at curY, then
    /// moves curY down one row. The indent is level × levelIndent + 5, or a fixed levelIndent + 5
    /// when the expander is hidden. For example, level 2 with indent 15 puts the row and expander
    /// at 35 and the check box at 55.
    /// </summary>
    protected virtual void UpdateNodeRects(Graphics gr, TNode node, Font font, ref int curY, int quickTreeWidth)
    {
      Font textFont = node.Font == null ? font : node.Font;
      int imgW = node.Image != null ? node.Image.Width + 6 : 0;
      int checkSize = node.Checkable ? 15 : 0;
      int checkSizeOffset = node.Checkable ? 6 : 0;

      int iLeft = 20;
      int x = !IsExpanderHidden(node) ? node.Level * levelIndent : levelIndent;

      int gapWidth = 5;

      x += gapWidth;

      // An expander is given only to nodes with at least one visible child, or to nodes that ask
      // for one. Otherwise the expander bounds are empty, which DrawNode and DrawNodeText read as
      // "not a group".
      if (!IsExpanderHidden(node) && ((node.Children.Count > 0 && node.HasVisibleChildren) || node.AlwaysShowExpander))
      {
        node.ExpanderBounds.X = (node.Level * levelIndent) + gapWidth;
        node.ExpanderBounds.Y = curY;
        node.ExpanderBounds.Width = 20;
        node.ExpanderBounds.Height = nodeHeight;
      }
      else
      {
        node.ExpanderBounds = Rectangle.Empty;
        if (IsExpanderHidden(node))
          iLeft = 0;
      }

      node.CheckBoxBounds.X = x + iLeft;
      node.CheckBoxBounds.Y = curY + 4;
      node.CheckBoxBounds.Width = checkSize;
      node.CheckBoxBounds.Height = 15;

      int cnt = node.ShowItemCount ? (int)gr.MeasureString(string.Concat("(", node.ItemCount.ToString(), ")"), textFont).Width + 2 : 0;

      int titleWidth = !string.IsNullOrEmpty(node.Text) ? (int)gr.MeasureString(node.Text, textFont).Width + 1 : 0;

      node.Bounds.X = x;
      node.Bounds.Y = curY;
      node.Bounds.Height = nodeHeight;

      // In Auto alignment the row is as wide as its content: text, the 20 px expander slot, image,
      // check box and count. In any other alignment it spans the available width minus 3 px.
      node.Bounds.Width = nodeAlignment == NodeAlignment.Auto
        ? titleWidth + iLeft + imgW + checkSize + cnt
        : quickTreeWidth - 3;

      if (buttonAlignment == ButtonAlignment.Right && node.Button != null)
      {
        node.Bounds.Width += 20;  // +ширина кнопки = ширина узла
      }

      node.TextBounds.X = x + iLeft + imgW + checkSize + checkSizeOffset;
      node.TextBounds.Y = curY;
      node.TextBounds.Width = node.Bounds.Width - (iLeft + imgW + checkSize + cnt);
      node.TextBounds.Height = nodeHeight - 1;

      // The text is cut so it never runs past the usable width, reserving another 6 px when the
      // scrollbar is shown.
      int maxTitleW = quickTreeWidth - node.TextBounds.X - (scrollBarVisible ? 6 : 0);

      node.TextBounds.Width = Math.Min(node.TextBounds.Width, maxTitleW);

      if (node.Button != null && nodeAlignment == NodeAlignment.Stretch)
      {
        node.TextBounds.Width -= 20;
      }

      if (node.ShowItemCount)
      {
        node.CountBounds.X = node.TextBounds.Right;
        node.CountBounds.Y = curY;
        node.CountBounds.Width = cnt;
        node.CountBounds.Height = nodeHeight - 1;
      }
      else
      {
        node.CountBounds = Rectangle.Empty;
      }

      // Only the selected row's button gets a 16×16 rectangle; the buttons of other rows get empty
      // bounds. The button sits after the text, at the row's right edge, or at the far right,
      // capped 20 px inside the width.
      if (node.Button != null)
      {
        if (node.Selected)
        {
          node.Button.Bounds.Y = node.TextBounds.Y + node.TextBounds.Height / 2 - 8;
          node.Button.Bounds.Width = node.Button.Bounds.Height = 16;
          
          int maxW = quickTreeWidth - 16 - 4;

          if (nodeAlignment == NodeAlignment.Auto)
          {
            if (buttonAlignment == ButtonAlignment.AfterText)
              node.Button.Bounds.X = node.TextBounds.Right + 4;
            else
              node.Button.Bounds.X = Math.Min(maxW, node.Bounds.Right - 4 - 16);
          }
          else
            node.Button.Bounds.X = maxW;
        }
        else
          node.Button.Bounds = Rectangle.Empty;
      }

      curY += nodeHeight;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      // In Multiple selection mode only the left button acts. In other modes, right and middle
      // clicks also hit-test and select.
      if (e.Button != MouseButtons.Left && selectionMode == SelectionMode.Multiple) return;

      mouseDownPos = e.Location;
      // rowHitTest widens the hit area to the full row width, so clicks to the right of short text
      // still count.
      pressedHit = HitTest(e.X, e.Y, rowHitTest);
      mouseAction = MouseAction.None;
      switch (pressedHit.Area)
      {
        case HitArea.ScrollBar:
          // A click on the bar jumps in proportion to its height. For example, 100 rows, height
          // 300 and a click at y 150 give row 50, which is then clamped so the last page stays
          // full.
          int newscrollPos = scrollTotal * e.Y / clientHeight;
          if (ClampScrollPos(ref newscrollPos))
          {
            this.ScrollPosition = newscrollPos;
            host.NeedsRedraw = true;
          }
          break;
        case HitArea.ScrollDownButton:
          mouseAction = MouseAction.ScrollingDown;
          break;
        case HitArea.ScrollUpButton:
          mouseAction = MouseAction.ScrollingUp;
          break;
        case HitArea.ScrollThumb:
          mouseAction = MouseAction.DraggingThumb;
          // Stores where inside the thumb the press happened, so dragging keeps that point under
          // the cursor.
          thumbGrabOffset = e.Y - scrollThumbRect.Y;
          thumbPressed = true;
          break;
        case HitArea.Expander:  // Expand/Collapse clicked
          SetCollapsed(pressedHit.Node, !pressedHit.Node.Collapsed, true);
          break;
        case HitArea.CheckBox:  // CheckRect clicked
          ApplyCheckState(pressedHit.Node, pressedHit.Node.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked, true);
          break;
        case HitArea.NodeButton:
          // When buttons fire on hover, they are not clicked again here. Otherwise the click goes
          // to the hovered node's button if the point is inside it.
          if (!buttonOnHover && hoverHit != null && hoverHit.Node != null && hoverHit.Node.Button != null && hoverHit.Node.Button.Bounds.Contains(e.X, e.Y))
          {
            hoverHit.Node.Button.PerformClick(new NodeButtonEventArgs(hoverHit.Node));
          }
          break;
        case HitArea.Node:  // hit to node area
          // A press on a row only arms a drag. OnMouseMove starts it after the pointer has moved
          // more than 3 px.
          if (this.AllowDrop || allowInternalDrag)
            mouseAction = MouseAction.DraggingNode;
          if (Control.ModifierKeys == Keys.Control && selectionMode == SelectionMode.Multiple)
          {
            SelectNode(pressedHit.Node, !selectedNodes.Contains(pressedHit.Node), false);
          }
          else if (Control.ModifierKeys == Keys.Shift && selectedNodes.Count > 0 && selectionMode == SelectionMode.Multiple)
          {
            // Shift-click selects the range from the anchor (the first selected row) to the
            // clicked row, inclusive. The loop walks selIndex toward the clicked index and stops
            // one step past it. For example, anchor 2 and click 5 select rows 2, 3, 4 and 5;
            // clicking the anchor itself selects only the anchor. Hidden entries are skipped.
            int selIndex = flatNodes.IndexOf(selectedNodes[0]);
            if (selIndex != -1)
            {
              SelectNode(null, false, true);
              int clickedIndex = flatNodes.IndexOf(pressedHit.Node);
              int start = clickedIndex > selIndex ? 1 : -1;
              for (int i = clickedIndex + start; i != selIndex; selIndex += start)
              {
                if (flatNodes[selIndex] != null && flatNodes[selIndex].Visible)
                  SelectNode(flatNodes[selIndex], true, false);
              }
            }
          }
          else
          {
            SelectNode(pressedHit.Node, true, true);
          }
          break;
      }

      host.NeedsRedraw = true;
    }

    /// <summary>
    /// The handler covers four jobs in turn: thumb dragging, starting a node drag, hover tracking
    /// and tooltips. The first two return early, so no hover update happens while they are active.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      mousePos = e.Location;
      base.OnMouseMove(e);

      if (e.Button == MouseButtons.Left && mouseAction == MouseAction.DraggingThumb)
      {
        // Uses the same proportional mapping as a bar click, minus the grab offset, so the thumb's
        // top edge follows the cursor.
        int newScrollPos = scrollTotal * (e.Y - thumbGrabOffset) / clientHeight;
        if (ClampScrollPos(ref newScrollPos))
        {
          ScrollPosition = newScrollPos;
          host.NeedsRedraw = true;
        }
        return;
      }

      if (e.Button == MouseButtons.Left && mouseAction == MouseAction.DraggingNode)
      {
        if (Math.Abs(mousePos.X - mouseDownPos.X) > 3 || Math.Abs(mousePos.Y - mouseDownPos.Y) > 3)
        {
          // Hit-tests the original press point, not the current one, so the node dragged is the
          // one pressed even after the pointer has left its row.
          NodeTree<TNode>.HitTestInfo2 hittest = HitTest(mouseDownPos.X, mouseDownPos.Y);
          if (hittest.Node != null)
          {
            bool can_drag = true;
            if (NodeDragStarting != null)
            {
              NodeEventArgs2 ea = new NodeEventArgs2();
              ea.TargetNode = hittest.Node;
              ea.DraggedNode = hittest.Node;
              NodeDragStarting(this, ea);
              can_drag = !ea.Cancel;
            }
            if (can_drag)
              DoDragDrop(new DragPayload(this, new TNode[] { hittest.Node }), DragDropEffects.All);
          }
          mouseAction = MouseAction.None;
          return;
        }
      }

      bool updated = false;

      NodeTree<TNode>.HitTestInfo2 hit = HitTest(e.X, e.Y);
      // A redraw is requested only when the hovered node or the area under the cursor changes.
      // When buttons fire on hover, entering a button's area clicks it once on that change.
      if (hoverHit == null || hoverHit.Node != hit.Node || hoverHit.Area != hit.Area)
      {
        updated = true;
        if (buttonOnHover && hit != null && hit.Node != null && hit.Node.Button != null && hit.Area == HitArea.NodeButton)
        {
          hit.Node.Button.PerformClick(new NodeButtonEventArgs(hit.Node));
        }
      }

      hoverHit = hit;

      if (updated)
        host.NeedsRedraw = true;

      // A tooltip is set only for nodes that have one. SetToolTip skips the call when the text has
      // not changed.
      if (hit != null && hit.Node != null && !string.IsNullOrEmpty(hit.Node.ToolTip))
      {
        SetToolTip(hit.Node.ToolTip);
      }
    }

    public TNode PressedNode
    {
      get
      {
        if (pressedHit == null)
          return default(TNode);
        else
          return pressedHit.Node;
      }
    }

    public void SetToolTip(string newToolTip)
    {
      if (newToolTip != currentToolTip)
      {
        TooltipTypes.ToolTipR.Instance().SetToolTip(this, newToolTip, true, false);
        currentToolTip = newToolTip;
      }
    }
    protected override void OnDragEnter(DragEventArgs drgevent)
    {
      base.OnDragEnter(drgevent);
      UpdateDragFeedback(drgevent);
    }

    /// <summary>
    /// Accepts only DragPayload data. A drop from this tree needs allowInternalDrag, and a drop
    /// from another tree needs allowExternalDrop; in both cases the payload must hold at least one
    /// node. The drop line is placed on the top or bottom edge of the row under the cursor,
    /// depending on which half the cursor is in. When no row is hit, the first row is used if the
    /// cursor is above it, otherwise the last row.
    /// </summary>
    private void UpdateDragFeedback(DragEventArgs drgevent)
    {
      if (drgevent.Data.GetDataPresent(typeof(DragPayload)))
      {
        bool effect = false;

        DragPayload nodes = drgevent.Data.GetData(typeof(DragPayload)) as DragPayload;

        Point cpoint = PointToClient(new Point(drgevent.X, drgevent.Y));
        HitTestInfo2 hit = HitTest(cpoint.X, cpoint.Y, true);

        if (nodes.Source == this && allowInternalDrag)
        {
          if (nodes.Nodes.Length != 0) effect = true;
        }
        else if (nodes.Source != this && allowExternalDrop && nodes.Nodes.Length != 0)
          effect = true;

        if (DropFeedback != null)
        {
          NodeEventArgs2 ea = new NodeEventArgs2();
          ea.TargetNode = hit.Node;
          ea.DraggedNode = nodes.Nodes.Length == 0 ? default(TNode) : nodes.Nodes[0];
          DropFeedback(this, ea);
          effect = !ea.Cancel;
        }

        drgevent.Effect = effect ? DragDropEffects.Move : DragDropEffects.None;
        if (effect)
        {
          FunctionNode bottomNode = hit.Node;
          if (bottomNode == null && flatNodes.Count > 0)
            bottomNode = flatNodes[flatNodes[0].Bounds.Top > cpoint.Y ? 0 : flatNodes.Count - 1];
          if (bottomNode != null)
          {
            dropLineX = bottomNode.Bounds.X + 20;
            dropLineWidth = bottomNode.Bounds.Width;

            if (cpoint.Y - bottomNode.Bounds.Y < bottomNode.Bounds.Height / 2)
              dropLineY = bottomNode.Bounds.Y;
            else
              dropLineY = bottomNode.Bounds.Bottom;
          }
          else
          {
            dropLineX = -1;
            dropLineY = -1;
          }
          // Refresh repaints synchronously, so the drop line follows the cursor on every DragOver.
          Refresh();
        }
        else
        {
          dropLineX = -1;
          dropLineY = -1;
          Refresh();
        }
      }
      else
        drgevent.Effect = DragDropEffects.None;
    }

    /// <summary>
    /// Starts auto-scrolling only when the cursor is within 25 px of an edge and moving toward it.
    /// lastDragY holds the previous screen Y. In the middle band, scrolling stops; near an edge
    /// while moving away, the current direction is kept.
    /// </summary>
    protected override void OnDragOver(DragEventArgs drgevent)
    {
      Point cpoint = PointToClient(new Point(drgevent.X, drgevent.Y));

      int changeY = (drgevent.Y - lastDragY);

      if (cpoint.Y < (25 + Location.Y) && changeY < 0)
        AutoScrollDirection = ScrollDirection.Up;
      else
        if (cpoint.Y > Height - 25 && changeY > 0)
        AutoScrollDirection = ScrollDirection.Down;
      else
        if (cpoint.Y < Height - 25)
      {
        if (cpoint.Y > 25 + Location.Y)
          AutoScrollDirection = ScrollDirection.None;
      }

      base.OnDragOver(drgevent);
      UpdateDragFeedback(drgevent);
      lastDragY = drgevent.Y;
    }

    protected override void OnDragLeave(EventArgs e)
    {
      AutoScrollDirection = ScrollDirection.None;
      base.OnDragLeave(e);
      dropLineX = -1;
      this.Refresh();
    }

    /// <summary>
    /// Moves each dragged node into the list that holds the target row (its parent's children, or
    /// the roots), before or after the target depending on which half was hit. Drawing is suspended
    /// on both trees during the move. Resuming drawing at the end triggers a rebuild and a scroll
    /// clamp on each tree.
    /// </summary>
    protected override void OnDragDrop(DragEventArgs drgevent)
    {
      base.OnDragDrop(drgevent);
      AutoScrollDirection = ScrollDirection.None;

      if (drgevent.Data.GetDataPresent(typeof(DragPayload)))
      {
        DragPayload nodes = drgevent.Data.GetData(typeof(DragPayload)) as DragPayload;

        Point cpoint = PointToClient(new Point(drgevent.X, drgevent.Y));
        HitTestInfo2 hit = HitTest(cpoint.X, cpoint.Y, true);

        nodes.Source.IsDrawingSuspended = true;
        if (this != nodes.Source)
        {
          IsDrawingSuspended = true;
        }

        List<TNode> newParent = rootNodes;
        if (hit.Node != null)
        {
          TNode parentNode = FindParentNode(hit.Node);
          if (parentNode != null)
            newParent = parentNode.Children as List<TNode>;
        }

        if (nodes.Source != this && allowExternalDrop || nodes.Source == this && allowInternalDrag)
        {
          for (int j = 0; j < nodes.Nodes.Length; j++)
          {
            if (nodes.Nodes[j] != hit.Node)
            {
              // The old parent is looked up in the source tree, which may be another NodeTree; the
              // payload's Source gives access to its rootNodes.
              List<TNode> oldParent = nodes.Source.rootNodes;
              TNode parentNode = nodes.Source.FindParentNode(nodes.Nodes[j]);
              if (parentNode != null)
                oldParent = parentNode.Children as List<TNode>;
              int newIndex = 0;
              if (hit.Node != null)
              {
                newIndex = newParent.IndexOf(hit.Node);
                if (cpoint.Y - hit.Node.Bounds.Y > hit.Node.Bounds.Height / 2)
                  newIndex++;
              }
              else
              {
                // With no target row, the node goes to index 0 when the list is empty or when the
                // cursor is above its first entry. It goes to the end when the cursor is below the
                // last entry, and otherwise to index 0.
                newIndex = newParent.Count == 0 ? 0 : ((newParent[0].Bounds.Top > cpoint.Y) ? 0 : (
                  newParent[newParent.Count - 1].Bounds.Bottom <= cpoint.Y ? newParent.Count : 0));
              }

              if (NodeDropping != null)
              {
                NodeEventArgs2 ea = new NodeEventArgs2();
                ea.OldParent = oldParent as List<FunctionNode>;
                ea.NewParent = newParent as List<FunctionNode>;
                ea.DraggedNode = nodes.Nodes[j];
                ea.TargetNode = hit.Node;
                ea.NewIndex = newIndex;
                NodeDropping(this, ea);
                if (ea.Cancel) continue;
              }
              if (nodes.Source != this)
              {
                // Between trees, the index is clamped to [0, Count] before insertion, and the node
                // is then removed from the source list.
                newParent.Insert(newIndex > newParent.Count ? newParent.Count : newIndex < 0 ? 0 : newIndex, nodes.Nodes[j]);
                oldParent.Remove(nodes.Nodes[j]);
              }
              else
              {
                var oldParentIndex = oldParent.IndexOf(nodes.Nodes[j]);
                int _iNewIndex = newIndex;
                // Within one tree the node may be moving inside the same list. List.Remove removes
                // the first match, so when the old index is after the new one, the node is removed
                // first; otherwise it is inserted first and the earlier original is removed. For
                // example, moving index 1 to index 4 inserts at 4 and then removes the copy at 1.
                if (oldParentIndex > _iNewIndex)
                {
                  oldParent.Remove(nodes.Nodes[j]);
                  newParent.Insert(_iNewIndex, nodes.Nodes[j]);
                }
                else
                {
                  newParent.Insert(_iNewIndex, nodes.Nodes[j]);
                  oldParent.Remove(nodes.Nodes[j]);
                }
                nodes.Nodes[j].Selected = false;
              }
              if (NodeDropped != null)
              {
                NodeEventArgs2 ea = new NodeEventArgs2();
                ea.OldParent = oldParent as List<FunctionNode>;
                ea.NewParent = newParent as List<FunctionNode>;
                ea.DraggedNode = nodes.Nodes[j];
                ea.TargetNode = hit.Node;
                ea.NewIndex = newIndex;
                NodeDropped(this, ea);
              }
            }
          }
        }

        dropLineX = -1;
        dropLineY = -1;

        nodes.Source.IsDrawingSuspended = false;
        if (this != nodes.Source)
        {
          IsDrawingSuspended = false;
        }
      }
    }

    /// <summary>
    /// Ends any thumb drag, pending node drag or drop-line display, whichever of them is in
    /// progress.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      dropLineX = -1;
      dropLineY = -1;
      pressedHit = null;
      mouseAction = MouseAction.None;
      host.NeedsRedraw = true;
      thumbPressed = false;
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);

      NodeTree<TNode>.HitTestInfo2 hitt = HitTest(e.X, e.Y);
      // Double-clicking a row body toggles its collapse state unless the expander is hidden. A
      // double-click on the expander itself is not forwarded, because each press there already
      // toggled it in OnMouseDown.
      if (hitt.Area == HitArea.Node && !hitt.Node.HideExpander)
        SetCollapsed(hitt.Node, !hitt.Node.Collapsed, true);

      if (hitt.Area == HitArea.Expander) return;

      if (NodeDoubleClicked != null && hitt.Node != null)
        NodeDoubleClicked(this, new NodeEventArgs(hitt.Node));
    }
    /// <summary>
    /// Public entry so that a parent control can forward wheel events it received.
    /// </summary>
    public void HandleMouseWheel(MouseEventArgs e)
    {
      OnMouseWheel(e);
    }
    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);

      // Each 60 units of Delta scroll one row, so a standard 120-unit notch moves two rows. Wheel
      // down increases scrollPos.
      int newScrollPos = scrollPos;
      if (e.Delta < 0)
      {
        newScrollPos += Math.Abs(e.Delta / 60);
      }
      else if (e.Delta > 0)
      {
        newScrollPos -= Math.Abs(e.Delta / 60);
      }

      if (ClampScrollPos(ref newScrollPos))
      {
        ScrollPosition = newScrollPos;
        host.NeedsRedraw = true;
      }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      host.NeedsRedraw = true;
    }
    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      // An off-screen point keeps the thumb from looking hovered after the cursor leaves.
      mousePos = offscreenPoint;
      if (hoverHit?.Node?.Button != null) hoverHit.Node.Button.ResetHover();
      hoverHit = null;
      host.NeedsRedraw = true;
      SetToolTip(string.Empty);
    }

    /// <summary>
    /// Removes the node from its parent's children or from the roots. A node found in neither is
    /// left alone. After removal, the list is rebuilt and the scroll position is clamped after the
    /// next draw, because the list may now be shorter than scrollPos plus one page.
    /// </summary>
    public void RemoveNode(TNode node)
    {
      List<TNode> parent = null;
      TNode parentNode = FindParentNode(node);
      if (parentNode != null)
        parent = parentNode.Children as List<TNode>;
      else if (rootNodes.Contains(node))
      {
        parent = rootNodes;
      }
      if (parent != null)
      {
        node.Selected = false;
        parent.Remove(node);
        if (selectedNodes.Contains(node))
        {
          selectedNodes.Remove(node);
        }
        afterDrawAction = ApplyScrollAndRebuild;
        needsRebuild = true;
        host.NeedsRedraw = true;
      }
    }

    /// <summary>
    /// The scrollbar is checked before any row when it is visible. Rows are searched depth-first in
    /// root order, and the first match wins. A result with no Node and no Area set means nothing
    /// was hit.
    /// </summary>
    public virtual HitTestInfo2 HitTest(int x, int y, bool rowMode = false)
    {
      HitTestInfo2 hit = new HitTestInfo2();
      if (scrollBarVisible && scrollBarRect.Contains(x, y))
      {
        if (scrollThumbRect.Contains(x, y))
          hit.Area = HitArea.ScrollThumb;
        else
          hit.Area = HitArea.ScrollBar;
      }
      else
      {
        for (int i = 0; i < rootNodes.Count; i++)
          if (HitTestNode(rootNodes[i], x, y, hit, rowMode)) break;
      }

      return hit;
    }

    /// <summary>
    /// Sets the state through ApplyCheckState, which always cascades to descendants and recomputes
    /// ancestors, and raises NodeCheckChanged.
    /// </summary>
    public void SetNodeCheckState(TNode node, CheckState state, bool recursive = false, bool refresh = true)
    {
      ApplyCheckState(node, state, refresh);
    }

    /// <summary>
    /// A batch update without events or redraw. It assigns the state to every listed node, pushes
    /// Checked down into the subtrees of checked nodes, and then recomputes every parent in the
    /// tree from the leaves up.
    /// </summary>
    public void SetNodesCheckState(List<TNode> nodes, CheckState state)
    {
      foreach (TNode node in nodes)
      {
        node.CheckState = state;
      }
      foreach (TNode node in nodes)
      {
        PropagateCheckedDown(node);
      }
      foreach (TNode node in rootNodes)
      {
        RefreshCheckStatesUp(node);
      }
    }

    /// <summary>
    /// Unchecked or indeterminate nodes do not push their state down; their children are only
    /// searched for checked nodes to push from.
    /// </summary>
    private void PropagateCheckedDown(TNode node)
    {
      if (node.HasChildren)
      {
        if (node.CheckState == CheckState.Checked)
        {
          SetCheckStateRecursive(node, node.CheckState);
        }
        else
        {
          foreach (var child in node.Children)
            PropagateCheckedDown((TNode)child);
        }
      }
    }

    /// <summary>
    /// Visits children before their parent, so each parent is recomputed from children that are
    /// already up to date.
    /// </summary>
    public void RefreshCheckStatesUp(TNode node)
    {
      if (node.HasChildren)
      {
        foreach (var child in node.Children)
          RefreshCheckStatesUp((TNode)child);
        if (node.HasChildren == true)
          UpdateParentCheckState(node);
      }
    }

    /// <summary>
    /// A parent becomes Checked only when all children are Checked, and Unchecked only when all are
    /// Unchecked. Any mix, or any Indeterminate child, makes it Indeterminate. For example,
    /// children Checked and Unchecked give Indeterminate.
    /// </summary>
    private void UpdateParentCheckState(TNode parentNode)
    {
      if (parentNode == null || !parentNode.HasChildren) return;

      bool atLeastOneChecked = false, atLeastOneUnchecked = false, atLeastOneIndeterminate = false;

      for (int i = 0; i < parentNode.Children.Count; i++)
      {
        if (parentNode.Children[i].CheckState == CheckState.Checked) atLeastOneChecked = true;
        if (parentNode.Children[i].CheckState == CheckState.Unchecked) atLeastOneUnchecked = true;
        if (parentNode.Children[i].CheckState == CheckState.Indeterminate) atLeastOneIndeterminate = true;
      }

      if (atLeastOneChecked && !atLeastOneUnchecked && !atLeastOneIndeterminate)
      {
        parentNode.CheckState = CheckState.Checked;
      }
      else if (atLeastOneUnchecked && !atLeastOneChecked && !atLeastOneIndeterminate)
      {
        parentNode.CheckState = CheckState.Unchecked;
      }
      else
      {
        parentNode.CheckState = CheckState.Indeterminate;
      }
    }

    /// <summary>
    /// The recursive form collapses or expands the whole subtree without a refresh per node, then
    /// schedules one rebuild. NodeCollapseChanged still fires for each node.
    /// </summary>
    public void SetCollapsedState(TNode node, bool collapse, bool recursive = false, bool refresh = true)
    {
      if (recursive)
      {
        SetCollapsed(node, collapse, false);
        for (int i = 0; i < node.Children.Count; i++)
        {
          SetCollapsedState((TNode)node.Children[i], collapse, recursive, false);
        }
        needsRebuild = true;
        host.NeedsRedraw = true;
      }
      else
        SetCollapsed(node, collapse, refresh);
    }

    /// <summary>
    /// Depth-first search for the node whose Children contains the target. It returns null for a
    /// root node or for a node not in the tree. Exceptions during the search are caught, and null
    /// is returned.
    /// </summary>
    public TNode FindParentNode(TNode node, List<FunctionNode> searchInNodes = null)
    {
      if (searchInNodes == null)
      {
        searchInNodes = rootNodes.ConvertAll(x => x as FunctionNode);
      }
      try
      {
        // searchInNodes = items of current node

        for (int i = 0; i < searchInNodes.Count; i++)
        {
          if (searchInNodes[i].Children.Count == 0)
          {
            continue;
          }

          // check all node childs
          if (searchInNodes[i].Children.Contains(node))
          {
            return searchInNodes[i] as TNode;
          }

          // check for node inside its childs
          if (searchInNodes[i].Children.Count > 0)
          {
            TNode result = FindParentNode(node, searchInNodes[i].Children);
            if (result != null)
              return result;
          }
        }
      }
      catch
      {

      }
      return default(TNode);
    }

    /// <summary>
    /// Scrolls the least distance that shows the row. A row above the view becomes the top row; a
    /// row below becomes the bottom row. For example, 10 visible rows and index 25 give scrollPos
    /// 16, showing rows 16 to 25. It writes scrollPos directly, so OnScroll is not raised.
    /// </summary>
    public void ScrollNodeIntoView(TNode node)
    {
      // calls before tree renews to scroll tree after expanding all nodes
      if (flatNodes.Count == 0 && rootNodes.Count > 0)
      {
        pendingScrollNode = node; // store which node to scroll to after redrawing with expanded nodes
        return;
      }

      int nodeIndex = flatNodes.IndexOf(node);
      if (nodeIndex == -1)
        return;

      if (nodeIndex >= scrollPos && nodeIndex < scrollPos + visibleRowCount)
      {
        return;
      }

      if (nodeIndex < scrollPos)
      {
        int newscrollPos = nodeIndex;
        if (ClampScrollPos(ref newscrollPos))
        {
          scrollPos = newscrollPos;
          host.NeedsRedraw = true;
        }
      }
      else
      {
        int newscrollPos = nodeIndex - (visibleRowCount - 1);
        if (ClampScrollPos(ref newscrollPos))
        {
          scrollPos = newscrollPos;
          host.NeedsRedraw = true;
        }
      }
    }

    /// <summary>
    /// Clears the selection first so that nodes from the cleared list do not stay selected. The
    /// emptied flat list makes ScrollNodeIntoView defer until the next rebuild.
    /// </summary>
    private void OnRootListCleared()
    {
      if (selectedNodes.Count > 0)
        SelectNode(null, false, true);
      flatNodes.Clear();
      needsRebuild = true;
    }

    /// <summary>
    /// In row mode the node's rectangle is widened to the client width. Within it, the expander,
    /// check box and button are tested before the plain row. A button outside the row still counts.
    /// Children are searched even for collapsed nodes, but their empty bounds do not match.
    /// </summary>
    private bool HitTestNode(TNode node, int x, int y, HitTestInfo2 info, bool rowMode = false)
    {
      Rectangle nodeRect = node.Bounds;
      if (rowMode)
      {
        nodeRect.X = 0;
        nodeRect.Width = clientWidth;
      }
      if (nodeRect.Contains(x, y))
      {
        if (node.ExpanderBounds.Contains(x, y))
          info.Area = HitArea.Expander;
        else if (node.CheckBoxBounds.Contains(x, y))
          info.Area = HitArea.CheckBox;
        else if (node.Button != null && node.Button.Bounds.Contains(x, y))
          info.Area = HitArea.NodeButton;
        else
          info.Area = HitArea.Node;

        info.Node = node;
        return true;
      }

      if (node.Button != null && node.Button.Bounds.Contains(x, y))
      {
        info.Area = HitArea.NodeButton;
        info.Node = node;
        return true;
      }

      for (int i = 0; i < node.Children.Count; i++)
        if (HitTestNode((TNode)node.Children[i], x, y, info, rowMode))
          return true;

      return false;
    }

    /// <summary>
    /// Keys are handled only when IsDisableNavigationKey returns false; returning true consumes the
    /// key. Left collapses the last selected node if it is open with children, otherwise selects
    /// its parent. Right expands it if collapsed, otherwise selects its first child. Up and Down
    /// move the selection, Space toggles the check on every checkable selected node, and Ctrl+A
    /// selects all. The combined key values listed with each case are handled the same way.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (!IsDisableNavigationKey())
      {
        switch (keyData)
        {
          case Keys.Left:
          case Keys.Subtract:
          case Keys.Space | Keys.LButton | Keys.MButton | Keys.Shift:
          case Keys.Subtract | Keys.Shift:
            if (selectedNodes.Count > 0)
            {
              if (selectedNodes[selectedNodes.Count - 1].HasChildren == true && selectedNodes[selectedNodes.Count - 1].Collapsed == false)
              {
                SetCollapsed(selectedNodes[selectedNodes.Count - 1], true, true);
              }
              else
              {
                TNode tempNode = FindParentNode(selectedNodes[selectedNodes.Count - 1]);
                if (tempNode != null)
                  SelectedNode = tempNode;
              }
            }
            return true;

          case Keys.Right:
          case Keys.Add:
          case Keys.Space | Keys.RButton | Keys.LButton | Keys.MButton | Keys.Shift:
          case Keys.Add | Keys.Shift:
            if (selectedNodes.Count > 0)
            {
              TNode tempNode = selectedNodes[selectedNodes.Count - 1] as TNode;
              if (tempNode.Collapsed == true)
              {
                SetCollapsed(tempNode, false, true);
              }
              else if (tempNode.HasChildren)
              {
                FunctionNode temp = tempNode.Children[0];
                if (temp != null)
                  SelectedNode = temp as TNode;
              }
            }
            return true;

          case Keys.Up:
          case Keys.Shift | Keys.RButton | Keys.MButton | Keys.Space:
            NavigateSelection(true);
            return true;
          case Keys.Down:
          case Keys.Shift | Keys.Space | Keys.Back:
            NavigateSelection(false);
            return true;

          case Keys.Space:
            foreach (TNode node in selectedNodes)
              if (node != null && node.Checkable == true)
                ApplyCheckState(node, node.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked, true);
            return true;
          case Keys.A | Keys.Control:
            SelectAll();
            return true;
        }
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// Override point that lets a subclass hand every key to the base handling.
    /// </summary>
    protected virtual bool IsDisableNavigationKey()
    {
      return false;
    }

    /// <summary>
    /// Marks the arrow keys as input keys so they reach this control instead of moving focus.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
      switch (keyData)
      {
        case Keys.Right:
        case Keys.Left:
        case Keys.Up:
        case Keys.Down:
          return true;
      }

      return base.IsInputKey(keyData);
    }

    /// <summary>
    /// Always raises NodeCollapseChanged and records the state for expandMemoryMode. With refresh,
    /// it also rebuilds and clamps the scroll after the next draw, since collapsing can leave
    /// scrollPos past the new end.
    /// </summary>
    private void SetCollapsed(TNode node, bool collapse, bool refresh = true)
    {
      node.Collapsed = collapse;
      StoreExpandedState(node, collapse);
      if (refresh)
      {
        afterDrawAction = ApplyPendingScroll;
        needsRebuild = true;
        host.NeedsRedraw = true;
      }
      if (NodeCollapseChanged != null)
      {
        NodeCollapseChanged(this, new NodeEventArgs(node));
      }
    }

    /// <summary>
    /// Pushes the state down to every descendant, then walks up through FindParentNode and
    /// recomputes each ancestor from its children.
    /// </summary>
    private void ApplyCheckState(TNode node, CheckState state, bool refresh = true)
    {
      node.CheckState = state;
      SetCheckStateRecursive(node, state);
      UpdateParentsCheckState(node);
      if (refresh)
      {
        host.NeedsRedraw = true;
      }
      if (NodeCheckChanged != null)
      {
        NodeCheckChanged(this, new NodeEventArgs(node));
      }
    }

    private void SetCheckStateRecursive(TNode node, CheckState state)
    {
      if (node.CheckState != state)
      {
        node.CheckState = state;
      }
      for (int i = 0; i < node.Children.Count; i++)
      {
        SetCheckStateRecursive((TNode)node.Children[i], state);
      }
    }

    private void UpdateParentsCheckState(TNode node)
    {
      TNode parentNode = FindParentNode(node);
      if (parentNode != null)
      {
        UpdateParentCheckState(parentNode);
        UpdateParentsCheckState(parentNode);
      }
    }

    /// <summary>
    /// With clearSelection, every selected node is deselected first. A null node only clears the
    /// selection, yet SelectionChangedEvent still fires.
    /// </summary>
    private void SelectNode(FunctionNode node, bool selected, bool clearSelection)
    {
      if (clearSelection)
      {
        for (int i = 0; i < selectedNodes.Count; i++) selectedNodes[i].Selected = false;
        selectedNodes.Clear();
      }

      SetNodeSelection(node, selected);
      host.NeedsRedraw = true;

      if (SelectionChangedEvent != null)
        SelectionChangedEvent(this, EventArgs.Empty);
    }

    /// <summary>
    /// Removes duplicates and keeps the order in which nodes were first selected.
    /// </summary>
    public List<TNode> UniqueSelectedNodes
    {
      get
      {
        List<TNode> nodes = new List<TNode>();
        HashSet<TNode> hashNodes = new HashSet<TNode>();
        foreach (TNode node in selectedNodes)
        {
          if (!hashNodes.Contains(node))
            nodes.Add(node);
          hashNodes.Add(node);
        }
        return nodes;
      }
    }

    /// <summary>
    /// Adding does not check for duplicates. With selectChildren, the whole subtree follows the
    /// node, so reselecting overlapping subtrees can add a node twice. Remove takes out one
    /// occurrence per call.
    /// </summary>
    internal void SetNodeSelection(FunctionNode node, bool selected)
    {
      if (node == null) return;
      node.Selected = selected;
      if (selected)
        selectedNodes.Add(node as TNode);
      else
        selectedNodes.Remove(node as TNode);

      if (selectChildren && node.HasChildren == true)
      {
        foreach (var child in node.Children)
          SetNodeSelection(child, selected);
      }
    }

    /// <summary>
    /// Sizes of zero, such as a minimized window, do not resize the host. Exceptions from resizing
    /// are caught and ignored.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
      try
      {
        clientWidth = Width;
        clientHeight = Height;

        if (clientWidth > 0 && clientHeight > 0)
        {
          host.HasToUpdateSize = true;
          host.NeedsRedraw = true;
        }

        base.OnResize(e);
      }
      catch { }
    }

    /// <summary>
    /// Limits the position to [0, scrollTotal − scrollPage] and returns whether it differs from the
    /// current scrollPos. For example, 50 rows with a 10-row page turn 45 into 40. When there are
    /// fewer rows than a page, the result is 0. The limits come from the last draw.
    /// </summary>
    bool ClampScrollPos(ref int newScrollPos)
    {
      if (newScrollPos + scrollPage >= scrollTotal)
        newScrollPos = scrollTotal - scrollPage;

      if (newScrollPos < 0)
        newScrollPos = 0;

      if (scrollPos != newScrollPos)
      {
        return true;
      }

      return false;
    }

    public void ApplyPendingScroll()
    {
      int newScrollPos = scrollPos;
      if (ClampScrollPos(ref newScrollPos))
      {
        scrollPos = newScrollPos;
        host.NeedsRedraw = true;
      }
    }

    /// <summary>
    /// Same as ApplyPendingScroll, but it also rebuilds the flat list when the position changes.
    /// </summary>
    public void ApplyScrollAndRebuild()
    {
      int newScrollPos = scrollPos;
      if (ClampScrollPos(ref newScrollPos))
      {
        scrollPos = newScrollPos;
        needsRebuild = true;
        host.NeedsRedraw = true;
      }
    }

    ////////////////////////////////////
    /// Публичные методы
    /// 
    /// //////////////////////////////

    public void RebuildAndRefresh()
    {
      needsRebuild = true;
      RefreshThreadSafe();
    }

    /// <summary>
    /// Collapses every node in every root subtree and schedules a single rebuild and redraw.
    /// </summary>
    public void CollapseAll()
    {
      for (int i = 0; i < rootNodes.Count; i++)
      {
        SetCollapsedState(rootNodes[i], true, true, false);
      }
      needsRebuild = true;
      host.NeedsRedraw = true;
    }

    public void ExpandAll()
    {
      for (int i = 0; i < rootNodes.Count; i++)
      {
        SetCollapsedState(rootNodes[i], false, true, false);
      }
      needsRebuild = true;
      host.NeedsRedraw = true;
    }

    /// <summary>
    /// A node not in flatNodes gives index −1, so the first row is selected when the list is not
    /// empty. Returns false when the node is already last.
    /// </summary>
    public bool SelectNextNode(TNode node)
    {
      int index = flatNodes.IndexOf(node);
      if (index < flatNodes.Count - 1)
      {
        TNode nextNode = flatNodes[++index];
        SelectNode(nextNode, true, true);
        ScrollNodeIntoView(nextNode);
        host.NeedsRedraw = true;
        return true;
      }
      return false;
    }

    public bool SelectPreviousNode(TNode node)
    {
      int index = flatNodes.IndexOf(node);
      if (index > 0)
      {
        TNode nextNode = flatNodes[--index];
        SelectNode(nextNode, true, true);
        ScrollNodeIntoView(nextNode);
        host.NeedsRedraw = true;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Selects every visible row of the current flat list. Children of collapsed nodes are not in
    /// the list, so they are selected only if selectChildren reaches them. Exceptions are caught
    /// and ignored.
    /// </summary>
    public void SelectAll()
    {
      try
      {
        SelectNode(null, false, true);
        for (int i = 0; i < flatNodes.Count; i++)
        {
          if (flatNodes[i].Visible)
            SelectNode(flatNodes[i], true, false);
        }
      }
      catch { }
    }

    /// <summary>
    /// Treats the first selected row as the anchor and the last as the moving end. With Shift held
    /// and the move heading back toward the anchor, the end row is deselected. For example, anchor
    /// 3 and end 6 with Shift+Up deselect 6. Otherwise the next visible row in that direction is
    /// selected, added to the selection with Shift and replacing it without.
    /// </summary>
    public void MoveSelection(bool up)
    {
      try
      {
        if (selectedNodes.Count > 0)
        {
          int index1 = flatNodes.IndexOf(selectedNodes[0]);
          int index2 = flatNodes.IndexOf(selectedNodes[selectedNodes.Count - 1]);

          if (Control.ModifierKeys == Keys.Shift && ((up && index1 < index2) || (!up && index1 > index2)) && selectedNodes.Contains(flatNodes[index2]))
          {
            SelectNode(flatNodes[index2], false, false);
          }
          else
          {
            index2 += up ? -1 : 1;
            while ((up && index2 >= 0) || (!up && index2 < flatNodes.Count))
            {
              if (flatNodes[index2] != null && flatNodes[index2].Visible)
              {
                SelectNode(flatNodes[index2], true, Control.ModifierKeys != Keys.Shift);
                break;
              }
              index2 += up ? -1 : 1;
            }
          }

          if (index2 >= 0 && index2 < flatNodes.Count)
          {
            ScrollNodeIntoView(selectedNodes[selectedNodes.Count - 1]);
          }
          host.NeedsRedraw = true;
        }
      }
      catch { }
    }

    /// <summary>
    /// Does nothing when nothing is selected.
    /// </summary>
    public void NavigateSelection(bool up)
    {
      if (SelectedNode != null)
        MoveSelection(up);
    }

    protected override void Dispose(bool disposing)
    {
      ChartPanelHost.Unregister(host);
      ThemeManager.Instance.RefreshTimer.Tick -= OnScrollTimerTick;

      if (host != null)
        host.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Applies the handler to the node and its whole subtree before-order, recomputing
    /// HasVisibleChildren on the way.
    /// </summary>
    void ForEachNode(TNode node, NodeAction handler)
    {
      handler(node);
      node.HasVisibleChildren = false;
      for (int i = 0; i < node.Children.Count; i++)
      {
        ForEachNode((TNode)node.Children[i], handler);
        if (node.Children[i].Visible) node.HasVisibleChildren = true;
      }
    }

    public void InvalidateLayout()
    {
      host.NeedsRedraw = true;
    }

    /// <summary>
    /// Rebuilds every brush, the pen and the eight arrow icons from the current theme, then queues
    /// a redraw and a scroll clamp.
    /// </summary>
    public void ThemeChanged()
    {
      var theme = AppContext2.Instance.ThemeColors;
      var c = theme.Colors;

      BackgroundBrush = BrushFactory.CreateSolidBrush(c.QuickTree_BackgroundColor);

      SelectedBackgroundBrush = BrushFactory.CreateSolidBrush(c.QuickTree_Node_BackgroundSelectedColor);

      ForegroundBrush = BrushFactory.CreateSolidBrush(c.QuickTree_Node_ForegroundDefaultColor);
      SelectedForegroundBrush = BrushFactory.CreateSolidBrush(c.QuickTree_Node_ForegroundSelectedColor);

      CollapsedForegroundBrush = BrushFactory.CreateSolidBrush(c.QuickTree_Node_Collapsed_ForegroundDefaultColor);
      CollapsedHoverBrush = BrushFactory.CreateSolidBrush(c.QuickTree_Node_Collapsed_ForegroundHoverColor);
      CollapsedSelectedBrush = BrushFactory.CreateSolidBrush(c.QuickTree_Node_Collapsed_ForegroundSelectedDefaultColor);
      CollapsedSelectedHoverBrush = BrushFactory.CreateSolidBrush(c.QuickTree_Node_Collapsed_ForegroundSelectedHoverColor);

      ExpandedForegroundBrush = BrushFactory.CreateSolidBrush(c.QuickTree_Node_Expanded_ForegroundDefaultColor);
      ExpandedHoverBrush = BrushFactory.CreateSolidBrush(c.QuickTree_Node_Expanded_ForegroundHoverColor);
      ExpandedSelectedBrush = BrushFactory.CreateSolidBrush(c.QuickTree_Node_Expanded_ForegroundSelectedDefaultColor);
      ExpandedSelectedHoverBrush = BrushFactory.CreateSolidBrush(c.QuickTree_Node_Expanded_ForegroundSelectedHoverColor);

      DragDropLinePen = BrushFactory.CreatePen(c.QuickTree_Node_DragDropLineColor);

      arrowRightIcon = theme.GetBitmap("components.select.icon_arrow_right_default.png", App.Runtime.ScaleMode.Scaled);
      arrowRightHoverIcon = theme.GetBitmap("components.select.icon_arrow_right_hover.png", App.Runtime.ScaleMode.Scaled);
      arrowRightSelectedIcon = theme.GetBitmap("components.select.icon_arrow_right_selected_default.png", App.Runtime.ScaleMode.Scaled);
      arrowRightSelectedHoverIcon = theme.GetBitmap("components.select.icon_arrow_right_selected_hover.png", App.Runtime.ScaleMode.Scaled);

      arrowDownIcon = theme.GetBitmap("components.select.icon_arrow_down_default.png", App.Runtime.ScaleMode.Scaled);
      arrowDownHoverIcon = theme.GetBitmap("components.select.icon_arrow_down_hover.png", App.Runtime.ScaleMode.Scaled);
      arrowDownSelectedIcon = theme.GetBitmap("components.select.icon_arrow_down_selected_default.png", App.Runtime.ScaleMode.Scaled);
      arrowDownSelectedHoverIcon = theme.GetBitmap("components.select.icon_arrow_down_selected_hover.png", App.Runtime.ScaleMode.Scaled);
      ScheduleRefresh();
    }

    /// <summary>
    /// NoWrap is always set; right-to-left direction is added only when the localization reports a
    /// right-to-left language.
    /// </summary>
    public virtual void Localize()
    {
      Font = AppContext2.Instance.GetFonts().DefaultFont;

      textFormat.FormatFlags = global::Charting.Localization2.IsRightToLeft() ? StringFormatFlags.NoWrap | StringFormatFlags.DirectionRightToLeft : StringFormatFlags.NoWrap;
    }

    /// <summary>
    /// Records the change in expandedStates by node key; nodes without a key are skipped. All
    /// stores the collapsed flag on every change. CollapsedOnly keeps true for collapsed keys and
    /// removes the key on expand. ExpandedOnly keeps true for expanded keys and removes the key on
    /// collapse.
    /// </summary>
    void StoreExpandedState(FunctionNode node, bool collapse)
    {
      if (node.Key == null)
        return;

      switch (expandMemoryMode)
      {
        case ExpandMemoryMode.All:
          if (expandedStates.ContainsKey(node.Key))
            expandedStates[node.Key] = collapse;
          else
            expandedStates.Add(node.Key, collapse);
          break;
        case ExpandMemoryMode.CollapsedOnly:
          if (collapse)
          {
            if (expandedStates.ContainsKey(node.Key))
              expandedStates[node.Key] = true;
            else
              expandedStates.Add(node.Key, true);
          }
          else
            if (expandedStates.ContainsKey(node.Key))
              expandedStates.Remove(node.Key);
          break;
        case ExpandMemoryMode.ExpandedOnly:
          if (!collapse)
          {
            if (expandedStates.ContainsKey(node.Key))
              expandedStates[node.Key] = true;
            else
              expandedStates.Add(node.Key, true);
          }
          else
            if (expandedStates.ContainsKey(node.Key))
              expandedStates.Remove(node.Key);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Visits children before the node. Where the dictionary holds true for a key, it calls
    /// SetCollapsed with that value, so each restored node raises NodeCollapseChanged and schedules
    /// a rebuild.
    /// </summary>
    public void RestoreExpandedState(FunctionNode node)
    {
      for (int i = 0; i < node.Children.Count; i++)
        RestoreExpandedState(node.Children[i]);

      if (expandedStates.ContainsKey(node.Key) && expandedStates[node.Key])
        SetCollapsed((TNode)node, expandedStates[node.Key], true);
    }

    /// <summary>
    /// While a drag holds the cursor near an edge, the handler adds the timer interval to
    /// autoScrollDelay until it reaches 1000, then scrolls one row per tick. If the interval were
    /// 100, the first row would move on the eleventh tick.
    /// </summary>
    private void OnScrollTimerTick(object sender, EventArgs e)
    {
      if (AutoScrollDirection == ScrollDirection.None)
        return;

      if (autoScrollDelay < 1000)
      {
        autoScrollDelay += ThemeManager.Instance.RefreshTimer.Interval;
        return;
      }

      int newScrollPos = scrollPos;
      if (AutoScrollDirection == ScrollDirection.Up)
        newScrollPos -= 1;
      if (AutoScrollDirection == ScrollDirection.Down)
        newScrollPos += 1;

      if (ClampScrollPos(ref newScrollPos))
      {
        scrollPos = newScrollPos;
        host.NeedsRedraw = true;
      }
    }

    #region ___

    private partial class DragPayload
    {
      /// <summary>
      /// Records the tree the drag came from and the dragged nodes. OnDragDrop reads Source to find
      /// the old parent list and to suspend that tree's drawing.
      /// </summary>
      public DragPayload(NodeTree<TNode> tree, TNode[] nodes)
      {
        Source = tree;
        Nodes = nodes;
      }
    }

    public partial class HitTestInfo2
    {
      public HitTestInfo2() { }
    }

    #endregion
  }

}
