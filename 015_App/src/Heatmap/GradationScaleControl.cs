/*
 * Draws a horizontal strip of gradient cells, one per colour interval of the palette, and lets the
 * user toggle each interval's selection. Painting goes through an offscreen Renderer: state
 * changes only set NeedsRedraw, the renderer calls DrawScale to draw into its bitmap and
 * RequestRefresh to repaint, and OnPaint copies that bitmap to the screen. UpdateLayout must run
 * after the palette changes, because the cell width and the control's width depend on the interval
 * texts and count. Mouse clicks and ProcessCommand both change selection and then call the
 * palette's Refresh.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using AppPaths;
using Forms2;

namespace HeatMap {
    [ControlAlias("GradationScaleControl")]
    partial class GradationScaleControl: Control, IAreaSelector, IAreaLayer, IComponentIdentity, ICommandExecutor<HeatMapGradationScaleExecutorCommand> {
        /// <summary>
        /// The identifier is generated once in the constructor.
        /// </summary>
        public string Guid => guid;

        /// <summary>
        /// The renderer is created and registered before InitializeComponent and ApplyTheme,
        /// because ApplyTheme clears the renderer's cache and sets its redraw flag.
        /// </summary>
        public GradationScaleControl(ColorPalette partialIntervalManager, HeatMapViewSettings settings): base() {
            guid = IdFactory.NewId();
            mousePoint = Point.Empty;
            cellWidth = 52;
            Name = "GradationScaleControl";
            DoubleBuffered = true;
            renderer = new Renderer(this);
            // The renderer calls these two handlers: one to draw into its buffer, one to push the
            // finished buffer to the screen.
            renderer.DrawHandler = DrawScale;
            renderer.RefreshHandler = RequestRefresh;
            NativeGdi.Register(renderer);
            InitializeComponent();
            // The text is centred both ways inside each cell.
            stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            intervalManager = partialIntervalManager;
            viewSettings = settings;
            ApplyTheme();
        }

        /// <summary>
        /// Each cell is as wide as the widest interval text plus 2, and cells are 2 pixels apart.
        /// Example: 5 intervals, widest text 40 → cellWidth 42, Width (42+2)*5 = 220. With no
        /// intervals the control hides and cellWidth falls back to 52.
        /// </summary>
        public void UpdateLayout() {
            int tempNum = intervalManager.GetCount();
            Visible = tempNum > 0;
            using (Graphics gr = CreateGraphics()) {
                cellWidth = tempNum > 0 ? (int)intervalManager.Max(x => gr.MeasureString(x.GetText(), font).Width) + 2 : 52;
            }
            Width = (cellWidth + 2) * tempNum;
            renderer.NeedsRedraw = true;
        }

        /// <summary>
        /// Clicking a cell toggles it and clears every other cell, so a click leaves at most one
        /// interval selected; a click outside all cells clears them all.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e) {
            base.OnMouseClick(e);
            foreach (ColorInterval interval in intervalManager) {
                if (GetIntervalBounds(interval).Contains(e.Location)) {
                    interval.SetSelected(!interval.IsSelected());
                } else {
                    interval.SetSelected(false);
                }
            }
            intervalManager.Refresh();
            renderer.NeedsRedraw = true;
        }

        /// <summary>
        /// Only the hover position is stored; DrawInterval reads it to highlight the cell under the
        /// mouse on the next redraw.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            mousePoint = e.Location;
            renderer.NeedsRedraw = true;
        }

        /// <summary>
        /// Point.Empty marks "not hovering", so no cell is highlighted.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            mousePoint = Point.Empty;
            renderer.NeedsRedraw = true;
        }

        /// <summary>
        /// Copies the renderer's bitmap onto the window through a temporary memory device context,
        /// which is deleted before the HDC is released. Exceptions are swallowed, so a failed copy
        /// leaves the previous screen content in place.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            try {
                var g = e.Graphics;
                var hdc = g.GetHdc();
                var hDc = NativeGdi.CreateCompatibleDC((IntPtr)hdc);
                GdiObjects.SelectObject(hDc, renderer.BitmapHandle);
                NativeGdi.BitBlt((IntPtr)hdc, 0, 0, bufferWidth, bufferHeight, hDc, 0, 0, NativeGdi.RasterOperation.SrcCopy);
                NativeGdi.DeleteDC(hDc);
                g.ReleaseHdc(hdc);
            } catch {
            }
        }

        /// <summary>
        /// Clears the buffer to the control's background and draws every interval in palette order;
        /// an exception stops drawing without being reported.
        /// </summary>
        private void DrawScale(Graphics gr) {
            try {
                gr.Clear(BackColor);
                foreach (ColorInterval interval in intervalManager) {
                    DrawInterval(interval, gr);
                }
            } catch {
            }
        }

        /// <summary>
        /// Draws three layers in order: the start-to-end colour gradient, the centred text, and
        /// then, for the hovered cell only, a top-half vertical fade and a left-third horizontal
        /// fade from the window background colour at alpha 100 to transparent.
        /// </summary>
        private void DrawInterval(ColorInterval interval, Graphics gr) {
            var rect = GetIntervalBounds(interval);
            var intervalText = interval.GetText();
            using (var brush = new LinearGradientBrush(rect, interval.GetStartColor(), interval.GetEndColor(), LinearGradientMode.Horizontal)) {
                gr.FillRectangle(brush, rect);
            }
            gr.DrawString(intervalText, font, textBrush, rect, stringFormat);
            if (mousePoint != Point.Empty && rect.Contains(mousePoint)) {
                var highlightRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height / 2);
                var highlightRect2 = new Rectangle(rect.X, rect.Y, rect.Width / 3, rect.Height);
                var color1 = ThemeManager.Instance().ThemeBrushes.Colors.Window_BackgroundColor;
                var color2 = Color.FromArgb(100, color1);
                using (var brush = new LinearGradientBrush(highlightRect, color2, Color.Transparent, LinearGradientMode.Vertical)) {
                    gr.FillRectangle(brush, highlightRect);
                }
                using (var brush = new LinearGradientBrush(highlightRect2, color2, Color.Transparent, LinearGradientMode.Horizontal)) {
                    gr.FillRectangle(brush, highlightRect2);
                }
            }
            if (interval.IsSelected()) {
                // The width and height are reduced by the pen width so the right and bottom edges
                // of the outline stay inside the cell.
                gr.DrawRectangle(selectionPen, rect.X, rect.Y, rect.Width - selectionPen.Width, rect.Height - selectionPen.Width);
            }
        }

        /// <summary>
        /// The buffer size follows the control size, but the renderer is resized only when both are
        /// positive, since a zero-sized bitmap cannot be drawn.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            try {
                bufferWidth = Width;
                bufferHeight = Height;
                if (bufferWidth > 0 && bufferHeight > 0) {
                    renderer.Resize(bufferWidth, bufferHeight);
                    renderer.NeedsRedraw = true;
                }
                base.OnResize(e);
            } catch {
            }
        }

        /// <summary>
        /// Nothing is done before the window handle exists. A call from another thread re-posts
        /// itself to the UI thread with BeginInvoke and returns without waiting.
        /// </summary>
        private void RequestRefresh() {
            if (!Created) {
                return;
            }
            if (InvokeRequired) {
                BeginInvoke(new RefreshCallback(RequestRefresh));
                return;
            }
            Refresh();
        }

        private void ReleaseRenderer() {
            try {
                NativeGdi.Unregister(renderer);
                renderer?.Dispose();
            } catch {
            }
        }

        /// <summary>
        /// Rebuilds the font, text brush and selection pen from the current theme and view
        /// settings, disposing the previous brush and pen, then forces a redraw.
        /// </summary>
        public void ApplyTheme() {
            renderer.ClearCache();
            font = ThemeManager.Instance().GetFonts().GetSmallFont();
            textBrush?.Dispose();
            textBrush = new SolidBrush(viewSettings.SymbolLevelFontColor);
            selectionPen?.Dispose();
            selectionPen = new Pen(viewSettings.SymbolLevelFontColor);
            renderer.NeedsRedraw = true;
        }

        /// <summary>
        /// Returns a new list, so callers can change the list without changing the palette's order.
        /// </summary>
        public System.Collections.Generic.List<ColorInterval> GetIntervals() {
            return intervalManager.ToList();
        }

        /// <summary>
        /// Scans the intervals in order and adds cellWidth+2 for each one before the match.
        /// Example: the third interval with cellWidth 42 starts at X 88. An interval not in the
        /// palette gets Rectangle.Empty.
        /// </summary>
        private Rectangle GetIntervalBounds(ColorInterval interval) {
            var loc = new Point(0, 0);
            var size = new Size(cellWidth, 16);
            foreach (ColorInterval temp in intervalManager) {
                if (temp == interval) {
                    return new Rectangle(loc, size);
                } else {
                    loc = new Point(loc.X + cellWidth + 2, loc.Y);
                }
            }
            return Rectangle.Empty;
        }

        public void Localize() {
            ToolTipService.Instance().SetToolTip(this, Localizer.GetString("panel.Heatmap.GradationScale.Tooltip"), false, false);
        }

        public void ThemeChanged() {
            ApplyTheme();
        }

        /// <summary>
        /// Toggles one interval by index without clearing the others, so unlike a click this can
        /// leave several intervals selected. A missing, non-int or out-of-range index changes
        /// nothing.
        /// </summary>
        public void ProcessCommand(HeatMapGradationScaleExecutorCommand command, params object[] parameters) {
            if (command == HeatMapGradationScaleExecutorCommand.ToggleInterval) {
                if (!(parameters.Length > 0 && parameters[0] is int)) {
                    return;
                }
                int index = (int)parameters[0];
                for (int i = 0; i < intervalManager.GetCount(); i++) {
                    if (i == index) {
                        var interval = intervalManager.GetAt(i);
                        interval.SetSelected(!interval.IsSelected());
                    }
                }
                intervalManager.Refresh();
                renderer.NeedsRedraw = true;
            }
        }

        /// <summary>
        /// The renderer, brush and pen are released only on the disposing path; components is
        /// always set by InitializeComponent, so that branch runs on a normal Dispose.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
                ReleaseRenderer();
                textBrush?.Dispose();
                selectionPen?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new Container();
        }
    }
}
