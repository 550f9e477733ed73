/*
 * Arranges a vertical stack of chart windows inside LayoutRect, with overlay renderers drawn
 * across the same area, and routes drawing, mouse, keyboard, tooltip, cursor and context-menu
 * requests to them. Input goes to the overlays first and then to each window's renderers in list
 * order. For most events the first one that reports the event handled ends the search, and the
 * manager acts on the window headers itself only when none does. Headers let the user collapse a
 * window with its arrow button, or drag near a header's top edge to move height between
 * neighbouring windows. LayoutWindowsWithHeight shares each window's PaddingPercent weight out
 * over the free height and stores the totals that splitter drags later use to turn pixels into
 * weight.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
    // This class handles
    //  . overlays
    //  . windows
    // Overlay elements are drawn onto the windows' area and do not live on a separate window of their own.
    public partial class ChartWindowManager : IDisposable, ChartStyles.IChartWindowManager
    {
        /// <summary>
        /// The four arrow bitmaps are static, so they are loaded once for every manager. The base
        /// theme handler reloads them when the theme changes; the instance ThemeChanged does not.
        /// </summary>
        static ChartWindowManager()
        {
            LoadArrowImages();
            ThemeManager.Instance.AddBaseThemeHandler(delegate
            {
                LoadArrowImages();
            }, true);
        }

        /// <summary>
        /// dragWindowIndex starts at -1, so no splitter drag is in progress until ProcessMouseDown
        /// sets one.
        /// </summary>
        public ChartWindowManager()
        {
            overlays = new List<ChartIndicatorBase>();
            windows = new List<ChartWindow>();
            dragWindowIndex = -1;
        }

        // This is the main draw, it will draw all the overlays first, then all the windows
        public virtual void Draw(Graphics gr, object advParams = null)
        {
            // Overlays are painted first against the main window, so the windows' own drawing
            // lands on top of them where they overlap.
            for (int i = 0; i < overlays.Count; i++)
            {
                overlays[i].Draw(gr, chart, this, advParams);
            }
            for (int i = 0; i < windows.Count; i++)
            {
                // Each window is drawn inside its own try with an empty catch, so an exception
                // skips the rest of that window but the following windows still draw.
                try
                {
                    // only draw visible windows
                    if (!windows[i].mgrIsVisible) { continue; }
                    if (windows[i].mgrShowHeader == true)
                    {
                        Rectangle rc, rcExpBut;
                        windows[i].GetHeaderRectangles(out rc, out rcExpBut);

                        // A fixed window gets no header fill and no arrow, only its DrawWindow
                        // output.
                        if (!windows[i].mgrIsFixed)
                        {
                            // Draw header rectangle
                            gr.FillRectangle(new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_WindowContainerHeaderBackColor), rc);

                            // Expand Buttons
                            Image img = null;
                            // The hover bitmap is chosen from the mouse point stored by the last
                            // ProcessMouseMove; a collapsed window shows the up arrow, an expanded
                            // one the down arrow.
                            if (rcExpBut.Contains(lastMouseLocation))
                            {
                                img = windows[i].mgrCollapsed ? arrowUpHoverImage : arrowDownHoverImage;
                            }
                            else
                            {
                                img = windows[i].mgrCollapsed ? arrowUpDefaultImage : arrowDownDefaultImage;
                            }
                            gr.DrawImage(img, App.Runtime.ThemeManager.CenterImageRect(rcExpBut, img.Size));
                        }
                    }
                    windows[i].DrawWindow(gr, this, advParams);
                }
                catch (Exception) { }
            }
        }

       public virtual void LayoutWindows()
       {
           // Lays the windows out over the full height of LayoutRect; derived managers such as
           // ScrollableChartWindowManager override this to reserve room for a scroll bar or axis
           // first.
           LayoutWindowsWithHeight(bounds.Height);
       }

       // this will calculate all the min and max of all the windows
       public virtual void CalculateMinMax()
       {
           // Every window autoscales, hidden and collapsed ones included.
           for (int i = 0; i < windows.Count; i++)
           {
               windows[i].Autoscale();
           }
       }

       // this will resize all the windows
       protected void LayoutWindowsWithHeight(int totalH)
       {
           // The first pass takes each visible window's header height off totalH and sums
           // PaddingPercent over the visible, expanded windows, so pieceSize is weight per pixel.
           // Example: totalH 600 with two visible windows, headers 20, weights 70 and 30, leaves
           // 560 pixels and pieceSize 100/560, giving heights round(70*5.6)+20 = 412 and
           // round(30*5.6)+20 = 188, at y 0 and 412.
           double totalPieces = 0;
           for (int i = 0; i < windows.Count; i++)
           {
               if (windows[i].mgrIsVisible)
               {
                   if (windows[i].mgrShowHeader) { totalH -= windows[i].mgrHeaderHeight; }// reserve the header height
                   if (!windows[i].mgrCollapsed)
                   {
                       totalPieces += windows[i].PaddingPercent;
                   }
               }
           }
           int y = 0;
           double pieceSize = totalPieces / (double)totalH;
           // Every window, hidden ones included, gets the full width and the running y, so a
           // hidden window sits with zero height at the top of the next one.
           for (int i = 0; i < windows.Count; i++)
           {
               windows[i].mgrRectangle.X = 0;
               windows[i].mgrRectangle.Width = bounds.Width;

               ChartWindow cwind = windows[i];
               cwind.mgrRectangle.Y = y;
               if (!cwind.mgrIsVisible)
               {
                   cwind.mgrRectangle.Height = 0;
               }
               else
               {
                   // A collapsed window keeps only its header, so the division by pieceSize is
                   // never reached when every window is collapsed and totalPieces is 0.
                   cwind.mgrRectangle.Height = (windows[i].mgrCollapsed ? 0 : (int)Math.Round(cwind.PaddingPercent / pieceSize)) + (windows[i].mgrShowHeader ? windows[i].mgrHeaderHeight : 0);
               }
               y += cwind.mgrRectangle.Height;
               // Each window lays out its contents once its rectangle is final, before the next
               // window is placed.
               cwind.OnLayout(null);
           }
           // ProcessMouseMove uses these totals to turn a dragged pixel distance into weight.
           totalAvailableHeight = totalH;
           totalWeight = totalPieces;

           OnWindowsResized();
       }

       // called after the windows were resized
       protected void OnWindowsResized()
       {
           if (WindowsResized != null) { WindowsResized(); }
       }

       // lets the owner react after the windows were resized
       public event ChartStyles.UpdateCallback WindowsResized;

        public virtual bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            try
            {
                // Every overlay sees the move, because the results are ORed instead of returning
                // on the first true; the windows get the move only if no overlay handled it.
                bool p = false;
                for (int r = 0; r < overlays.Count; r++)
                {
                    p |= overlays[r].ProcessMouseMove(e);
                }
                if (p) { return p; }

                for (int i = 0; i < windows.Count; i++)
                {
                    // The first renderer that handles the move ends the whole method, which skips
                    // splitter resizing.
                    foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                    {
                        p = s.ProcessMouseMove(e);
                        if (p) { return p; }
                    }

                    // process resize
                    if (isDraggingSplitter && windows.Count > 1 && dragWindowIndex > 0)
                    {
                        int totalPixels = e.Location.Y - lastMouseLocation.Y;
                        int prevWindow = dragWindowIndex;
                        int nextWindow = dragWindowIndex - 1;

                        // prevWindow starts at the window below the splitter and nextWindow at the
                        // one above it. Both step outward past collapsed windows, so weight moves
                        // between the nearest expanded neighbours.
                        while (prevWindow < windows.Count && windows[prevWindow].mgrCollapsed) { prevWindow++; }
                        while (nextWindow >= 0 && windows[nextWindow].mgrCollapsed) { nextWindow--; }

                        // Example: totalWeight 100 over 560 pixels, a 28-pixel drag down and 2
                        // windows give 100 * 0.05 / 2 = 2.5 per pass. That is 5 over both passes,
                        // which at 5.6 pixels per unit equals the 28 pixels dragged.
                        double piecesDivPixels = totalWeight * ((double)totalPixels / (double)totalAvailableHeight) / (double)windows.Count;

                        // if either no more windows before or after the window, leave the func
                        if (prevWindow == windows.Count || nextWindow < 0 || prevWindow == nextWindow) { return true; }

                        // A positive delta, dragging down, shrinks the lower window and grows the
                        // upper one; a window pushed below weight 10 is clamped to 10 and
                        // collapsed.
                        windows[prevWindow].PaddingPercent -= piecesDivPixels;
                        if (windows[prevWindow].PaddingPercent < 10)
                        {
                            windows[prevWindow].PaddingPercent = 10;
                            windows[prevWindow].mgrCollapsed = true;
                        }
                        windows[nextWindow].PaddingPercent += piecesDivPixels;
                        if (windows[nextWindow].PaddingPercent < 10)
                        {
                            // The upper window only drops below 10 when dragging up. A fixed
                            // window cannot collapse, so both changes are undone and the drag ends
                            // instead.
                            if (!windows[nextWindow].mgrIsFixed)
                            {
                                windows[nextWindow].PaddingPercent = 10;
                                windows[nextWindow].mgrCollapsed = true;
                            }
                            else
                            {
                                windows[prevWindow].PaddingPercent += piecesDivPixels;
                                windows[nextWindow].PaddingPercent -= piecesDivPixels;
                                isDraggingSplitter = false;
                            }
                        }
                        // Relaying out after each step keeps the rectangles and totals in line
                        // with the new weights. The method still returns false after a resize and
                        // signals it only through e.mgrHandled.
                        LayoutWindows();
                        e.mgrHandled = true;
                    }
                }
            }
            finally
            {
                // Runs on every exit, the early returns included, so the next move and the hover
                // arrows in Draw measure from this point.
                lastMouseLocation = e.Location;
            }

            return false;
        }

        public virtual bool ProcessChartDragging(ChartHitMouseEventArgs e)
        {
            // Only window renderers take part in chart dragging; overlays are not asked.
            for(int i=0;i<windows.Count;i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    bool p = s.ProcessChartDragging(e);
                    if (p) { return p; }
                }
            }
            return false;
        }
        public virtual bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            bool p = false;

            // The first overlay, then the first window renderer, that handles the press wins.
            for (int r = 0; r < overlays.Count; r++)
            {
                p = overlays[r].ProcessMouseDown(e);
                if (p) { return p; }
            }

            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    p = s.ProcessMouseDown(e);
                    if (p) { return p; }
                }

                // set the lastMouseLocation and isDraggingSplitter if we need to initiate a resize here
                if (windows[i].mgrIsFixed) { continue; }
                Rectangle rc, rcExpBut;
                windows[i].GetHeaderRectangles(out rc, out rcExpBut);
                if (!rc.Contains(e.Location))
                {
                    if (Math.Abs(e.Location.Y - rc.Y) > 4) { continue; }
                }
                lastMouseLocation = e.Location;
                isDraggingSplitter = true;
                dragWindowIndex = i;
                return true;
            }
            return p;
        }

        public virtual bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            // The drag ends before anything else, so it stops even when an overlay or renderer
            // handles the release.
            isDraggingSplitter = false;
            bool p = false;

                        for (int r = 0; r < overlays.Count; r++)
                        {
                            p = overlays[r].ProcessMouseUp(e);
                            if (p) { return p; }
                        }

            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    p = s.ProcessMouseUp(e);
                    if (p) { return p; }
                }

                if (windows[i].mgrIsFixed) { continue; }
                // only toggle if we click on the expand button
                Rectangle rc, rcExpBut;
                // The out arguments are in the reverse order of the other calls, so rc here
                // receives the second rectangle, the expand button. Only a release on the button
                // toggles the collapse.
                windows[i].GetHeaderRectangles(out rcExpBut, out rc);
                if (rc.Contains(e.Location))
                {
                    windows[i].mgrCollapsed = !windows[i].mgrCollapsed;
                    LayoutWindows();
                    continue;
                }
            }
            return p;
        }

        public virtual void OnKeyDown(KeyEventArgs e)
        {
            // A key press cancels any splitter drag; every overlay and renderer receives the key,
            // with no early exit.
            isDraggingSplitter = false;

            for (int r = 0; r < overlays.Count; r++)
            {
                overlays[r].OnKeyDown(e);
            }

            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    s.OnKeyDown(e);
                }
            }
        }

        public virtual void OnKeyUp(KeyEventArgs e)
        {
            // A key release also cancels any splitter drag and is broadcast the same way.
            isDraggingSplitter = false;

            for (int r = 0; r < overlays.Count; r++)
            {
                overlays[r].OnKeyUp(e);
            }

            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    s.OnKeyUp(e);
                }
            }
        }

        public virtual bool ProcessMouseDoubleClick(ChartHitMouseEventArgs e)
        {
            bool p = false;
            for(int r=0;r<overlays.Count;r++)
            {
                p = overlays[r].ProcessMouseDoubleClick(e);
                if (p) { return p; }
            }

            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    p = s.ProcessMouseDoubleClick(e);
                    if (p) { return p; }
                }
                if (windows[i].mgrIsFixed) { continue; }
                // double click on the button does not collapse the window
                Rectangle rc, rcExpBut;
                windows[i].GetHeaderRectangles(out rc, out rcExpBut);
                // A double click on the arrow button counts as handled without toggling.
                if (rcExpBut.Contains(e.Location)) { return true; }
                if (!rc.Contains(e.Location))
                {
                    if (Math.Abs(e.Location.Y - rc.Y) > 4) { continue; }
                }
                // A double click on the header or within 4 pixels of its top edge toggles the
                // collapse and relays out. The loop goes on, and the method returns the last
                // renderer result, which is false.
                windows[i].mgrCollapsed = !windows[i].mgrCollapsed;
                LayoutWindows();
            }
            return p;
        }

        public virtual bool ProcessMouseClick(ChartHitMouseEventArgs e)
        {
            // Clicks have no header handling; like wheel events, they go to the overlays and then
            // the renderers until one handles them.
            bool p = false;
            for (int r = 0; r < overlays.Count; r++)
            {
                p = overlays[r].ProcessMouseClick(e);
                if (p) { return p; }
            }

            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    p = s.ProcessMouseClick(e);
                    if (p) { return p; }
                }
            }
            return p;
        }
        public virtual bool ProcessMouseWheel(MouseEventArgs e)
        {
            bool p = false;
            for (int r = 0; r < overlays.Count; r++)
            {
                p = overlays[r].ProcessMouseWheel(e);
                if (p) { return p; }
            }

            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    p = s.ProcessMouseWheel(e);
                    if (p) { return p; }
                }
            }
            return p;
        }

        public virtual void ProcessMouseEnter(EventArgs e)
        {
            // Enter and leave are broadcast to every overlay and renderer.
            for (int r = 0; r < overlays.Count; r++)
            {
                overlays[r].ProcessMouseEnter(e);
            }

            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    s.ProcessMouseEnter(e);
                }
            }
        }
        public virtual void ProcessMouseLeave(EventArgs e)
        {
            for(int r=0;r<overlays.Count;r++)
            {
                overlays[r].ProcessMouseLeave(e);
            }

            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    s.ProcessMouseLeave(e);
                }
            }
        }

        public virtual ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            ContextMenuStrip cs = null;
            // The first non-null menu wins, overlays before window renderers; the result is null
            // if none offers one.
            for (int r = 0; r < overlays.Count; r++)
            {
                cs = overlays[r].GetContextMenu(e, chart);
                if (cs != null) { return cs; }
            }

            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    cs = s.GetContextMenu(e, chart);
                    if (cs != null) { return cs; }
                }
            }
            return cs;
        }
        
       public virtual Cursor GetCursor(ChartHitMouseEventArgs e)
       {
            Cursor cr = null;

            // Unlike the other lookups, cursors are asked of the windows first; the overlays are
            // asked only when no window renderer or header matched.
            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    cr = s.GetCursor(e);
                    if (cr != null) { return cr; }
                }
                if (windows[i].mgrIsFixed) { continue; }
                Rectangle rc, rcExpBut;
                windows[i].GetHeaderRectangles(out rc, out rcExpBut);

                // The arrow button shows a hand; the header, or a point within 4 pixels of its top
                // edge, shows the split cursor used for dragging.
                if (rcExpBut.Contains(e.Location)) { return Cursors.Hand; }
                // resize cursor on the header or near its top edge
                if (!rc.Contains(e.Location))
                {
                    if (Math.Abs(e.Location.Y - rc.Y) > 4) { continue; }
                }
                return Cursors.HSplit;
            }

            for (int r = 0; r < overlays.Count; r++)
            {
                cr = overlays[r].GetCursor(e);
                if (cr != null) { return cr; }
            }

            return cr;
        }

        // this func will only return the tooltip info, leaving all the drawing to the caller
        public virtual ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            ChartTooltip ptTT = null;
            for (int r = 0; r < overlays.Count; r++)
            {
                ptTT = overlays[r].GetTooltip(e);
                if (ptTT != null) { return ptTT; }
            }
            for (int i = 0; i < windows.Count; i++)
            {
                foreach (ChartIndicatorBase s in windows[i].AllRenderers)
                {
                    ptTT = s.GetTooltip(e);
                    if (ptTT != null) { return ptTT; }
                }
                if (windows[i].mgrIsFixed) { continue; }
                Rectangle rc, rcExpBut;
                windows[i].GetHeaderRectangles(out rc, out rcExpBut);

                if (rcExpBut.Contains(e.Location))
                {
                    // The tooltip text depends on the collapse state and comes from strings set by
                    // LocalizeWindows; they stay null until it runs.
                    return new ChartTooltip(windows[i].mgrCollapsed ? clickToExpandTooltip : clickToCollapseTooltip, TooltipTypes.TooltipAlignment.Bottom, new Rectangle());
                }
                // resize tooltip on the header or near its top edge
                if (!rc.Contains(e.Location))
                {
                    if (Math.Abs(e.Location.Y - rc.Y) > 4) { continue; }
                }
                // Over the header or near its top edge, a collapsed window offers the
                // expand-or-resize text and an expanded one the drag-to-resize text.
                return new ChartTooltip(windows[i].mgrCollapsed ? expandOrResizeTooltip : dragToResizeTooltip, TooltipTypes.TooltipAlignment.Bottom, new Rectangle());
            }

            return ptTT;
        }

        public virtual void Dispose()
        {
            // The main window reference is only dropped here, not disposed. The overlays and
            // windows are disposed and both lists emptied, so later calls loop over nothing.
            chart = null;
            for (int r = 0; r < overlays.Count; r++)
            {
                overlays[r].Dispose();
            }
            overlays.Clear();

            for (int i = 0; i < windows.Count; i++)
            {
                windows[i].Dispose();
            }
            windows.Clear();
        }

        public virtual void ThemeChanged()
        {
            for (int i = 0; i < windows.Count; i++)
            {
                windows[i].ThemeChanged();
            }

            for (int i = 0; i<overlays.Count; i++)
            {
                overlays[i].ThemeChanged();
            }

            // The header brush is rebuilt for the new theme; the static theme handler reloads the
            // arrow bitmaps instead.
            headerBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_WindowContainerHeaderBackColor);
        }

        public static void LoadArrowImages()
        {
            // The bitmaps come from the active theme and are shared by every manager, since the
            // fields are static.
            arrowUpDefaultImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.scroll.14x14_scroll_arrow_up_default.png", false);
            arrowUpHoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.scroll.14x14_scroll_arrow_up_hover.png", false);
            arrowDownDefaultImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.scroll.14x14_scroll_arrow_down_default.png", false);
            arrowDownHoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.scroll.14x14_scroll_arrow_down_hover.png", false);
        }

        // Localizes the windows, the overlays and the header tooltips
        public void LocalizeWindows()
        {
            for (int i = 0; i < windows.Count; i++)
            {
                windows[i].LocalizeRenderers();
            }
            for (int r = 0; r < overlays.Count; r++)
            {
                overlays[r].Localize();
            }

            clickToExpandTooltip = Localization2.Translate("chart.chartWindowManager.clickToExpand.Tooltip");
            clickToCollapseTooltip = Localization2.Translate("chart.chartWindowManager.clickToCollapse.Tooltip");
            expandOrResizeTooltip = Localization2.Translate("chart.chartWindowManager.expandOrResize.Tooltip");
            dragToResizeTooltip = Localization2.Translate("chart.chartWindowManager.dragToResize.Tooltip");
        }

        // Axis related
        public virtual int GetXScaleHeight()
        {
            // The base layout has no x axis below the windows, so it reserves 0;
            // ScrollableChartWindowManager returns its axis space.
            return 0;
        }

        #region Fields

        /// <summary>
        /// The windows, top to bottom.
        /// </summary>
        protected internal List<ChartWindow> windows;

        /// <summary>
        /// Renderers drawn over the whole area before the windows (scroll bar, time scale, ...).
        /// </summary>
        protected List<ChartIndicatorBase> overlays;

        /// <summary>
        /// The area the windows are laid out in.
        /// </summary>
        public Rectangle LayoutRect;

        /// <summary>
        /// The main window: overlays draw against its scales.
        /// </summary>
        protected ChartWindow chart;

        protected static Bitmap arrowUpDefaultImage;
        protected static Bitmap arrowUpHoverImage;
        protected static Bitmap arrowDownDefaultImage;
        protected static Bitmap arrowDownHoverImage;
        protected SolidBrush headerBrush;
        /// <summary>
        /// ProcessMouseMove sets this on every move and ProcessMouseDown on a splitter grab; it
        /// gives the drag delta and the hover state of the arrows.
        /// </summary>
        protected Point lastMouseLocation;
        /// <summary>
        /// True from a header press until a mouse up, a key press or release, or the fixed-window
        /// stop in ProcessMouseMove.
        /// </summary>
        protected bool isDraggingSplitter;
        /// <summary>
        /// Index of the window whose header was grabbed; it is -1 before any grab and is not reset
        /// when the drag ends.
        /// </summary>
        protected int dragWindowIndex;
        /// <summary>
        /// The free height and total weight from the last LayoutWindowsWithHeight, used to convert
        /// drag pixels into weight.
        /// </summary>
        protected int totalAvailableHeight;
        protected double totalWeight;
        protected string clickToExpandTooltip;
        protected string clickToCollapseTooltip;
        protected string expandOrResizeTooltip;
        protected string dragToResizeTooltip;

        #endregion

        #region The same members under the names the chart's parts use

        /// <summary>
        /// These names all expose the same windows list, so a change through any of them affects
        /// that one list.
        /// </summary>
        public List<ChartWindow> Windows => windows;
        public List<ChartWindow> Windows2 => windows;
        public List<ChartWindow> gat => windows;
        /// <summary>
        /// These two names return the overlays list itself.
        /// </summary>
        public List<ChartIndicatorBase> SharedRenderers => overlays;
        protected List<ChartIndicatorBase> mRenderers => overlays;

        /// <summary>
        /// MainWindow and mChart read and write the same chart field.
        /// </summary>
        public ChartWindow MainWindow
        {
            get { return chart; }
            set { chart = value; }
        }

        protected ChartWindow mChart
        {
            get { return chart; }
            set { chart = value; }
        }

        /// <summary>
        /// The first window, or the main one when there is none yet.
        /// </summary>
        public ChartWindow PrimaryWindow => windows.Count > 0 ? windows[0] : chart;

        /// <summary>The window the overlays (scroll bar, zoom buttons) are drawn against: the main window.</summary>
        public ChartWindow CurrentWindow => chart;

        /// <summary>
        /// These properties return LayoutRect, a struct, so they hand out copies. Only the
        /// LocationContainer setter or the LayoutRect field itself changes the layout area.
        /// </summary>
        protected Rectangle bounds => LayoutRect;

        public Rectangle LocationContainer
        {
            get { return LayoutRect; }
            set { LayoutRect = value; }
        }

        protected Rectangle mWidgetRect => LayoutRect;
        public Rectangle Bounds => LayoutRect;

        /// <summary>
        /// The scroll bar of the layout (the main chart's layout has one).
        /// </summary>
        public virtual ChartScrollBar Navigator => null;

        /// <summary>
        /// The time axis under the windows (the main chart's layout has one).
        /// </summary>
        public virtual TimeScaleDrawer TimeScale => null;

        /// <summary>
        /// The chart whose main window this layout arranges (the main chart's layout only).
        /// </summary>
        public AdvancedChartControl Chart => (this as ChartWindowLayout)?.Chart;

        #endregion

        /// <summary>
        /// Another name for the overlays list.
        /// </summary>
        public List<ChartIndicatorBase> GeneralRenderers => overlays;
    }
}
