/*
 * Draws a horizontal chart scroll bar whose thumb marks which bars of the series the window shows.
 * It turns thumb drags, track clicks and Shift+wheel into bar positions for the chart. Draw
 * derives the track from bounds and the window's price scale, and CalcScrollPosition maps bars to
 * pixels through PixelsPerBar to place thumbRect. The mouse handlers hit-test against the
 * trackRect and thumbRect of the last paint, and calci1 maps pixels back to bar indexes for
 * chart.CheckAndSeti1. dragState and hoverState are shared with Draw: a press on the thumb starts
 * a drag, moves follow it, and release or leave ends it.
 */
#region

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;

#endregion

namespace Charting {
    public partial class ChartScrollBar : ChartIndicatorBase {

        /// <summary>
        /// Fixes defaultSize at 20, which DefaultHeight reports.
        /// </summary>
        static ChartScrollBar() {
            defaultSize = 20;
        }

        /// <summary>
        /// ProcessMouseMove sets hoverState to Hot both while the cursor is over the track and
        /// while a drag is running, so this is true in either case.
        /// </summary>
        public bool IsActive {
            get {
                return dragState == DragState2.Dragging || hoverState == ThumbState.Hot;
            }
        }

        /// <summary>
        /// Track pixels per bar over all bars plus the right margin. It returns 1 when there is
        /// no series or everything fits, and CalcScrollPosition then uses the whole track.
        /// For example, a track width of 501 with 400 bars plus 100 to the right gives 1.0, which
        /// is still mapped bar by bar.
        /// </summary>
        private double PixelsPerBar {
            get {
                if (Series == null || Series.Count == 0 || chart.MainWindow.VisibleBarCount > Series.Count + chart.BarsToRight) {
                    return 1;
                }
                return (trackRect.Width - 1)/((double)Series.Count + chart.BarsToRight);
            }
        }

        public ChartScrollBar(global::ChartControl chart) {
            drawEnabled = true;
            mouseEnabled = true;
            this.chart = chart;
        }

        /// <summary>
        /// Rebuilds the track from bounds on each paint. With a price scale, bounds is narrowed to
        /// the window width minus the scale width plus one. The track then starts at the client
        /// area's left edge and is inset 8 pixels at the top and 1 at the bottom. When
        /// CalcScrollPosition returns false, nothing is drawn, not even the background.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
            if (!Visible || !drawEnabled) {
                return;
            }
            trackRect = bounds;
            if (window.PriceScale != null) {
                bounds.Width = trackRect.Width = window.Bounds.Width - window.PriceScaleWidth + 1;
            }
            trackRect.X = window.ClientRectangle.X;
            trackRect.Width -= window.ClientRectangle.X;
            trackRect.Y += 8;
            trackRect.Height -= 9;
            int rightX;
            int leftX;
            if (CalcScrollPosition(window, out rightX, out leftX)) {
                // Widens the thumb by one pixel on each side per pass until its ends are at least
                // 8 apart. A gap of 5 becomes 7 and then 9, which gives a width of 8 after the -1
                // below.
                while (rightX - leftX < 8) {
                    rightX++;
                    leftX--;
                }
                thumbRect = new Rectangle(leftX, trackRect.Top, rightX - leftX - 1, 10);
                if (!transparentBackground) {
                    gr.FillRectangle(backgroundBrush, window.Bounds.X, trackRect.Y, window.Bounds.Width, trackRect.Height);
                }
                // The thumb uses the theme colour at full opacity while hot and at alpha 180
                // otherwise. The brush is disposed after this paint.
                using (var thumbBrush = new SolidBrush(hoverState == ThumbState.Hot ? ThemeManager.Instance.ActiveTheme.Colors.scrollThumbColor : Color.FromArgb(180, ThemeManager.Instance.ActiveTheme.Colors.scrollThumbColor)))
            {
                gr.FillRectangle(thumbBrush, thumbRect);
            }
            }
        }

        /// <summary>
        /// Returns false only when there is no series. Example: track left 10, 2.0 pixels per bar,
        /// LastBar 99 and 50 visible bars give rightX = 10+200+1 = 211 and leftX = 10+round(49*2) =
        /// 108. The fit test uses the main window's visible count, while the positions use this
        /// window's LastBar and VisibleBarCount.
        /// </summary>
        protected virtual bool CalcScrollPosition(ChartWindow window, out int rightX, out int leftX) {
            if (Series == null) {
                rightX = leftX = 0;
                return false;
            }
            double coeff = PixelsPerBar;
            if (Series.Count == 0 || chart.MainWindow.VisibleBarCount > Series.Count + chart.BarsToRight) {
                rightX = trackRect.Right;
                leftX = trackRect.Left;
            } else {
                rightX = trackRect.Left + (int)Math.Round((window.LastBar + 1)*coeff) + 1;
                leftX = trackRect.Left + (int)Math.Round((window.LastBar - window.VisibleBarCount)*coeff);
                if (leftX < trackRect.Left) {
                    leftX = trackRect.Left;
                }
            }
            return true;
        }

        /// <summary>
        /// Requires the cursor to be inside bounds, and is false while hidden or dragging. It is
        /// then true left of the thumb with X above 0, or right of the thumb with X below
        /// trackRect.Width. ProcessMouseMove uses it to show the preview.
        /// </summary>
        private bool IsInTrackOutsideThumb(Point cursor) {
            if (!Visible || dragState == DragState2.Dragging || !bounds.Contains(cursor)) {
                return false;
            }
            return cursor.X > 0 && cursor.X < thumbRect.X || cursor.X > thumbRect.X + thumbRect.Width && cursor.X < trackRect.Width;
        }

        /// <summary>
        /// backgroundBrush is assigned only here, and Draw fills with it whenever the background is
        /// not transparent.
        /// </summary>
        public override void ThemeChanged() {
            base.ThemeChanged();
            backgroundBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.scrollbackgroundColor);
        }

        /// <summary>
        /// Inverts CalcScrollPosition's mapping and truncates toward zero. With track left 10, 2
        /// pixels per bar and x 111, the result is 101/2 = 50.5, giving 50.
        /// </summary>
        protected virtual double calci1(int x) {
            return (int)((x - trackRect.Left)/PixelsPerBar);
        }

        /// <summary>
        /// Moves LastBar by a thirtieth of the visible bars, at least one, then rounds. With 90
        /// visible bars and LastBar 200, a left-arrow click gives 197.
        /// </summary>
        protected virtual double calcShiftByArrow(bool leftArrowClick) {
            double delta = chart.MainWindow.VisibleBarCount/30d;
            if (delta < 1) {
                delta = 1;
            }
            return Math.Round(chart.MainWindow.LastBar + (leftArrowClick ? -delta : delta));
        }

        protected virtual double calcShiftByWheel(int delta) {
            // With no series, the current LastBar comes back unchanged.
            if (Series == null) {
                return chart.MainWindow.LastBar;
            }
            // A wheel notch of 120 scrolls about 1/30 of the scrollable bars, and at least one.
            // Partial notches that round to 0 still move by one bar in the wheel's direction.
            int shift = (int)((Series.Count + chart.BarsToRight - chart.MainWindow.VisibleBarCount)/30d);
            // Multiplies before dividing so that partial notches count. With 1000 bars, 10 to the
            // right and 110 visible, shift is 30. A delta of 120 gives 30, -240 gives -60, and 3
            // gives 0, which becomes 1 below.
            int sh = (shift != 0 ? shift : 1)*delta/120;
            if (sh == 0) {
                sh = delta < 0 ? -1 : 1;
            }
            return chart.MainWindow.LastBar + sh;
        }

        /// <summary>
        /// Returns true while the cursor is over the track or a drag runs. It sets e.NeedRedraw
        /// when the bar position or the hover state changes.
        /// </summary>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e) {
            if (!mouseEnabled) {
                return false;
            }
            lastMouseLocation = e.Location;
            bool res = false;
            if (dragState == DragState2.Dragging) {
                // Subtracting dragOffset keeps the grab point fixed relative to the thumb's right
                // edge. The index passed on therefore follows that edge, which CalcScrollPosition
                // derives from LastBar.
                var newi1 = calci1(e.X - dragOffset);
                if (chart.CheckAndSeti1(newi1, false, null, null, false, true)) {
                    e.NeedRedraw = true;
                }
            }
            var mouseDownType = ThumbState.Normal;
            if (trackRect.Contains(e.X, e.Y) || dragState == DragState2.Dragging) {
                mouseDownType = ThumbState.Hot;
                res = true;
            }
            if (mouseDownType != hoverState) {
                hoverState = mouseDownType;
                e.NeedRedraw = true;
            }

            // On an AdvancedChartControl, hovering the track outside the thumb shows the info
            // renderer and points its preview window at the bar under the cursor. Anywhere else
            // the renderer is hidden.
            var rdc = chart as AdvancedChartControl;
            if (rdc != null) {
                rdc.InfoRenderer.Visible = IsInTrackOutsideThumb(e.Location);
                if (rdc.InfoRenderer.Visible && rdc.CheckAndSeti1(calci1(e.X), false, rdc.InfoRenderer.PreviewWindow, rdc.InfoRenderer.InfoItem.Series, false, false)) {
                    e.NeedRedraw = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Only the left button counts. A press on the thumb starts a drag, while a press elsewhere
        /// on the track jumps there through calci1 and leaves no drag. Returns true for presses
        /// inside bounds or the track.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e) {
            if (!mouseEnabled || e.Button != MouseButtons.Left) {
                return false;
            }
            var res = bounds.Contains(e.X, e.Y);
            var clickOnScrollBar = thumbRect.Contains(e.X, e.Y);
            if (thumbRect.Contains(e.X, e.Y)) {
                dragState = DragState2.Dragging;
            } else {
                dragState = DragState2.None;
            }
            mouseDownLocation = e.Location;
            // Records the cursor's offset from the thumb's right edge. It is computed on every
            // press but read only while dragging.
            dragOffset = e.Location.X - (thumbRect.Right - 1);
            if (trackRect.Contains(e.Location) && !clickOnScrollBar) {
                var newi1 = calci1(e.X);
                if (chart.CheckAndSeti1(newi1, false, null, null, false, true)) {
                    e.NeedRedraw = true;
                }
                dragState = DragState2.None;
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Ends any drag and always returns false.
        /// </summary>
        public override bool ProcessMouseUp(ChartHitMouseEventArgs e) {
            base.ProcessMouseUp(e);
            dragState = DragState2.None;
            return false;
        }

        /// <summary>
        /// Clears both hover and drag, so moving back in with the button still held does not
        /// continue the drag.
        /// </summary>
        public override void ProcessMouseLeave(EventArgs e) {
            base.ProcessMouseLeave(e);
            hoverState = ThumbState.Normal;

            dragState = DragState2.None;
        }

        public override bool ProcessMouseWheel(MouseEventArgs e) {
            if (!mouseEnabled) {
                return false;
            }
            // The wheel scrolls only when Shift is the sole modifier. Shift combined with other
            // keys returns false. The method returns true even if CheckAndSeti1 declines, and it
            // sets no redraw flag.
            if (Control.ModifierKeys != Keys.Shift) {
                return false;
            }
            var newi1 = calcShiftByWheel(e.Delta);
            chart.CheckAndSeti1(newi1, false, null, null, false, true);
            return true;
        }

        public override ArrayList Properties {
            get {
                return base.Properties;
            }
        }

        public override void callBack(ArrayList properties) {
        }

        #region Fields

        /// <summary>
        /// Set by the constructor. Its MainWindow supplies the bar counts for the mapping, and
        /// CheckAndSeti1 receives every new position.
        /// </summary>
        protected internal global::ChartControl chart;
        /// <summary>Whether the thumb is being dragged.</summary>
        protected internal DragState2 dragState;
        /// <summary>Whether the mouse is over the track (the thumb is drawn highlighted).</summary>
        protected internal ThumbState hoverState;
        /// <summary>The scroll bar's area and its track (inside the border).</summary>
        protected internal Rectangle bounds;
        /// <summary>
        /// Rebuilt from bounds in each Draw, so the mouse hit tests use the geometry of the last
        /// paint.
        /// </summary>
        protected internal Rectangle trackRect;

        protected internal enum DragState2 { None = 0, Dragging = 1 }
        protected internal enum ThumbState { Normal = 0, Hot = 1 }
        protected internal static int defaultSize;
        /// <summary>The scroll bar's height as the layouts reserve it (defaultSize).</summary>
        public static int DefaultHeight => defaultSize;
        /// <summary>The scroll bar's area, as the layout sets it (bounds).</summary>
        public ref Rectangle DrawingRegion => ref bounds;
        /// <summary>The scroll bar's area.</summary>
        public Rectangle Bounds => bounds;
        protected internal bool drawEnabled;
        public bool IsVisible { get; set; }
        protected internal Point lastMouseLocation;
        protected internal Point mouseDownLocation;
        protected internal bool mouseEnabled;
        public bool ScrollEnabled { get; set; } = true;
        /// <summary>
        /// Set in Draw from CalcScrollPosition. ProcessMouseDown hit-tests it to start a drag.
        /// </summary>
        protected internal Rectangle thumbRect;
        /// <summary>
        /// When true, Draw skips the background fill and paints only the thumb.
        /// </summary>
        protected internal bool transparentBackground;

        #endregion

        #region Fields the code above uses

        protected internal SolidBrush backgroundBrush;
        protected internal int dragOffset;

        #endregion

        #region Fields the code above uses

        public bool IsDragging { get; set; }
        public bool IsZooming { get; set; }

        #endregion
    }
}
