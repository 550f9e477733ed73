/*
 * Draws the crosshair for a performance chart in one of three modes that a middle click cycles
 * through: hidden, the base class's classic crosshair, or an advanced tooltip. In advanced mode
 * Draw snaps the cursor to the nearest bar and marks that bar's value with a haloed dot. It then
 * draws a rounded bubble with a pointer holding the bar's time, its return value, and either its
 * volume or up to five symbol lines with an ellipsis row for more. Labels go through FormatLabel,
 * and ThemeChanged loads the fonts and recolors the brushes built in the constructor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using FormattableSeries = Charting.ILevelPresenter;
using ChartPointsConverter = Charting.SeriesPointsConverter;

namespace Charting {
    public partial class PerformanceCrosshair : PriceScaleMarker {
        #region templates
        //************************************************
        public PerformanceCrosshair(ChartControl chart) : base(chart) {
            // ReverseSideLabels makes Draw also hide the tooltip when the cursor is below both the
            // bar's value and the zero line.
            this.ReverseSideLabels = true;
            this.Mode = CrosshairMode.Advanced;
            this.TopLeftFormat = new StringFormat();
            this.TopLeftFormat.Alignment = StringAlignment.Near;
            this.TopLeftFormat.LineAlignment = StringAlignment.Near;
            this.MiddleLeftFormat = new StringFormat();
            this.MiddleLeftFormat.Alignment = StringAlignment.Near;
            this.MiddleLeftFormat.LineAlignment = StringAlignment.Center;
            this.BottomLeftFormat = new StringFormat();
            this.BottomLeftFormat.Alignment = StringAlignment.Near;
            this.BottomLeftFormat.LineAlignment = StringAlignment.Far;
            this.LabelBrush = new SolidBrush(Color.White);
            this.PositiveBrush = new SolidBrush(Color.White);
            this.NegativeBrush = new SolidBrush(Color.Red);
            this.DataBrush = new SolidBrush(Color.White);
            this.BackgroundBrush = new SolidBrush(Color.DarkGray);
            this.DashPen = new Pen(Color.White);
            this.DashPen.DashStyle = DashStyle.Dash;
            this.PointBrush = new SolidBrush(Color.Red);
            this.HaloBrush = new SolidBrush(Color.FromArgb(60, Color.White));
            // LabelFont and ValueFont are not set here; they are loaded in ThemeChanged, and Draw
            // relies on that having run.
            this.ReturnLabel = Charting.Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Return");
        }
        //***********************************************
        //***********************************************
        protected string FormatLabel(int index, double value) {
            // When the series presents levels and has a Formatter, indexes 0, 3 and 4 are
            // formatted by it. Every other case falls back to ToString with xValueFormat for index
            // 0 and yValueFormat otherwise, so index 1 always uses yValueFormat.
            FormattableSeries se = this.Series as FormattableSeries;
            if (se != null && se.Formatter != null) {
                switch (index) {
                    case 0:
                    case 3:
                    case 4: return se.Formatter.FormatValue(index, value);
                }
            }
            return value.ToString(index == 0 ? xValueFormat : yValueFormat);
        }
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
            // Hidden draws nothing and Classic hands drawing to the base class; only Advanced
            // continues.
            if (this.Mode == CrosshairMode.Hidden) return;
            if (this.Mode == CrosshairMode.Classic) {
                base.Draw(gr, window, windowsContainer, advParams);
                return;
            }
            if (window == null || !base.Visible)
                return;
            Charting.DataSeries s = this.Series as Charting.DataSeries;
            if (s == null || s.Count == 0 || window.XScale == 0 || window.YScale == 0)
                return;
            Rectangle r = window.ClientRectangle;
            UpdateCacheBitmaps(r);
            double deltaX = 0;
            // With this converter, when the series has fewer points than visible bars, the cursor
            // is shifted right by the empty bars' width. Example: 100 visible bars, 80 points and
            // XScale 5 give a 100 px shift; more points than bars would give a negative shift,
            // which is clamped to 0.
            if (window.Converter is ChartPointsConverter) {
                deltaX = (window.VisibleBarCount - s.Count) * window.XScale;
                if (deltaX < 0)
                    deltaX = 0;
            }
            int x = this.cursorLocation.X + (int)deltaX, y = this.cursorLocation.Y;
            if (!r.Contains(x, y))
                return;
            Rectangle r1 = r;
            // The clip is widened 12 px to the right of the client area.
            r1.Width += 12;
            gr.SetClip(r1);
            window.Converter.PixelToTime(x);
            // The cursor pixel is turned into a time, then into a fractional bar rounded to the
            // nearest bar; a negative index ends drawing after clearing the clip.
            int index = (int)Math.Round(window.Converter.TimeToBar(window.Converter.PixelToTime(x)));
            if (index < 0) {
                gr.ResetClip();
                return;
            }
            // Column 1 holds the bar's value and column 2 its volume. Column 3 is its time, and
            // column 4, when the series has more than four columns, is a semicolon-separated
            // symbol list.
            double value = this.Series.GetValue(index, 1);
            double volume = this.Series.GetValue(index, 2);
            // y1 is the screen row of the bar's value and y2 that of zero.
            int y1 = (int)window.Converter.PriceToValue(value);
            int x1 = (int)window.Converter.BarIndexToPixel(index);
            int y2 = (int)window.Converter.PriceToValue(0);
            // The tooltip shows only when the cursor is not above both rows and, with
            // ReverseSideLabels, not below both, i.e. at or between the value and the zero line.
            // Example: with y1 80 and y2 200, a cursor at 150 shows it, 50 hides it, and 250 hides
            // it when ReverseSideLabels is set.
            if ((y < y1 && y < y2) || (this.ReverseSideLabels && y > y1 && y > y2)) {
                gr.ResetClip();
                return;
            }
            string time = this.FormatLabel(3, this.Series.GetValue(index, 3));
            string s1 = this.FormatLabel(1, value);
            // Volume text gets a lots suffix when the application settings show quantities in
            // lots.
            string s2 = volume.ToString() + (Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? " lots" : "");
            float slabelSize = gr.MeasureString(this.ReturnLabel, this.LabelFont).Width;
            string[] symbols = new string[] { };
            if (this.Series.Length > 4) {
                string str2 = this.FormatLabel(4, this.Series.GetValue(index, 4));
                if (!string.IsNullOrEmpty(str2))
                    symbols = str2.Split(';');
            }
            // Width is the widest of the return row, the volume row when volume is positive, and
            // the time text, plus 11 px. The return and volume rows include the caption width and
            // 15 px of padding.
            int width = (int)Math.Max(Math.Max(gr.MeasureString(s1, this.LabelFont).Width + slabelSize + 15,
                volume > 0 ? (gr.MeasureString(s2, this.LabelFont).Width + slabelSize + 15) : 0),
                gr.MeasureString(time, this.ValueFont).Width) + 11;
            // Only the first five symbols are measured and drawn; the rest are shown as a single
            // ellipsis row.
            for (int i = 0; i < symbols.Length && i < 5; ++i) {
                width = (int)Math.Max(width, gr.MeasureString(symbols[i], this.LabelFont).Width + 15 + 11);
            }
            // Height is 52 when the volume row is shown (positive volume, no symbols), otherwise
            // 40. Then 12 is added for the separator, 13 per shown symbol and 13 for the ellipsis.
            // Example: 7 symbols give 40+12+5*13+13 = 130.
            int height = (volume > 0 && symbols.Length == 0) ? 52 : 40;
            if (symbols.Length != 0)
                height += 12;
            for (int i = 0; i < symbols.Length && i < 5; ++i)
                height += 13;
            if (symbols.Length > 5)
                height += 13;
            // The bubble is centred on the bar's x and ends 9 px above the value point.
            Rectangle rect = new Rectangle(x1 - width / 2, y1 - height - 9, width, height);
            // With ShowAtFirstBar off, bar 0 gets no tooltip; this is checked only after the
            // layout is computed.
            if (!this.ShowAtFirstBar && index == 0) { gr.ResetClip(); return; }
            //*** Draw plot
            SmoothingMode mode = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.HighQuality;
            // A 20 px translucent halo under a 6 px dot marks the bar's value.
            var rectPointF = new RectangleF(x1 - 10, y1 - 10, 20, 20);
            gr.FillEllipse(this.HaloBrush, rectPointF);
            rectPointF = new RectangleF(x1 - 3, y1 - 3, 6, 6);
            gr.FillEllipse(this.PointBrush, rectPointF);
            // radius serves as the width and height of each corner arc's bounding box and as the
            // pointer's height; 2*radius/2 is the pointer's half width, 4 px.
            int radius = 4;
            GraphicsPath gp = new GraphicsPath();
            TooltipPosition rectPos = TooltipPosition.Above;
            // A bubble that leaves the client area is moved back inside, and rectPos records which
            // edge it was pushed from; a vertical move overrides a horizontal one. If the bubble
            // would pass the top, it flips below the point, 8 px under the value.
            if (!r.Contains(rect)) {
                if (rect.Right > r.Right) {
                    rect.X = r.Right - rect.Width;
                    rectPos = TooltipPosition.Right;
                }
                else if (rect.Left < r.Left) {
                    rect.X = r.Left;
                    rectPos = TooltipPosition.Left;
                }
                if (rect.Bottom > r.Bottom) {
                    rect.Y = r.Bottom - rect.Height;
                    rectPos = TooltipPosition.Bottom;
                }
                else if (rect.Y < r.Top) {
                    rect.Y = y1 + 2 * radius;
                    rectPos = TooltipPosition.BelowPoint;
                }
            }
            // rectPointF now holds the 6 px dot, so c is the bar's x, where the pointer tip sits.
            int c = (int)rectPointF.Left + 3;
            // Normally the pointer hangs from the bottom edge, its base clamped to the bubble's
            // sides and its tip 4 px below.
            if (rectPos != TooltipPosition.BelowPoint) {
                int firstLinePoint = (c - 2 * radius / 2 > rect.Left ? c - 2 * radius / 2 : rect.Left);
                int secondLinePoint = (c + 2 * radius / 2 < rect.Right ? c + 2 * radius / 2 : rect.Right);
                gp.AddLine(secondLinePoint, rect.Bottom, c, rect.Bottom + radius);
                gp.AddLine(c, rect.Bottom + radius, firstLinePoint, rect.Bottom);
            }
            // The path runs along the bottom, up the left, across the top and down the right; a
            // skipped arc leaves a sharp corner. This bottom-left arc is skipped only when the
            // bubble was pushed to the left edge and the pointer lies within 4 px of the client's
            // left edge.
            if (c - 2 * radius / 2 > r.Left || rectPos != TooltipPosition.Left) {
                gp.AddArc(rect.X, rect.Bottom - radius, radius, radius, 90, 100);
            }
            // The top-left arc is skipped only when the bubble is below the point and the pointer
            // lies within 4 px of the bubble's left side.
            if (c - 2 * radius / 2 > rect.Left || rectPos != TooltipPosition.BelowPoint) {
                gp.AddArc(rect.X, rect.Y, radius, radius, 180, 100);
            }
            // Below the point, the pointer sits on the top edge and points up at the dot, its base
            // clamped to the client area.
            if (rectPos == TooltipPosition.BelowPoint) {
                int firstLinePoint = (c + 2 * radius / 2 > r.Right ? r.Right : c + 2 * radius / 2);
                int secondLinePoint = (c - 2 * radius / 2 > r.Left ? c - 2 * radius / 2 : r.Left);
                gp.AddLine(secondLinePoint, rect.Top, c, rect.Top - radius);
                gp.AddLine(c, rect.Top - radius, firstLinePoint, rect.Top);
            }
            // The top-right arc is skipped only when the bubble is below the point and the pointer
            // lies within 4 px of the client's right edge.
            if (c + 2 * radius / 2 < r.Right || rectPos != TooltipPosition.BelowPoint) {
                gp.AddArc(rect.Right - radius, rect.Y, radius, radius, 270, 100);
            }
            // The bottom-right arc is skipped only when the bubble was pushed to the right edge
            // and the pointer lies within 4 px of the client's right edge.
            if (c + 2 * radius / 2 < r.Right || rectPos != TooltipPosition.Right) {
                gp.AddArc(rect.Right - radius, rect.Bottom - radius, radius, radius, 0, 100);
            }
            // CloseFigure joins the last corner back to the bottom pointer.
            gp.CloseFigure();
            gr.FillPath(this.BackgroundBrush, gp);
            gp.Dispose();
            // The text area is the bubble inset by radius on every side, then moved 10 px further
            // right.
            rect.X += radius;
            rect.Y += radius;
            rect.Width -= radius * 2;
            rect.Height -= radius * 2;
            rect.X += 10; gr.DrawString(time, this.ValueFont, this.DataBrush, rect, this.TopLeftFormat);
            rect.Y += 15; gr.DrawString(this.ReturnLabel, this.LabelFont, this.LabelBrush, rect, this.TopLeftFormat);
            // The return value sits after its caption plus 5 px and is colored by sign, with zero
            // counting as positive.
            rect.X += (int)slabelSize + 5; gr.DrawString(s1, this.LabelFont, value >= 0 ? this.PositiveBrush : this.NegativeBrush, rect, this.TopLeftFormat);
            rect.X -= (int)slabelSize + 5;
            // The volume caption and number are centred vertically in the remaining text area and
            // drawn only when there are no symbols, matching the 52 px height.
            if (volume > 0 && symbols.Length == 0) {
                gr.DrawString(Charting.Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Volume"), this.LabelFont, this.LabelBrush, rect, this.MiddleLeftFormat);
            }
            rect.X += (int)slabelSize + 5;
            if (volume > 0 && symbols.Length == 0) {
                gr.DrawString(s2, this.LabelFont, this.DataBrush, rect, this.MiddleLeftFormat);
            }
            rect.X -= (int)slabelSize + 5;
            rect.Y += 5;
            // With symbols, a dashed separator one label height below the return row takes the
            // return's sign color.
            if (symbols.Length != 0) {
                this.DashPen.Color = value >= 0 ? this.PositiveBrush.Color : this.NegativeBrush.Color;
                gr.DrawLine(this.DashPen, rect.Left - 10, (rect.Top + this.LabelFont.Height), rect.Right - 10, (rect.Top + this.LabelFont.Height));
            }
            rect.Y += 5;
            // Each symbol row is 10 px below the previous one.
            for (int i = 0; i < symbols.Length && i < 5; ++i) {
                rect.Y += 10;
                gr.DrawString(symbols[i], this.LabelFont, this.LabelBrush, rect);
            }
            if (symbols.Length > 5) {
                rect.Y += 10;
                gr.DrawString("...", this.LabelFont, this.LabelBrush, rect);
            }
            // Smoothing mode and clip are restored for later drawing.
            gr.SmoothingMode = mode;
            gr.ResetClip();
        }
        public override void ThemeChanged() {
            base.ThemeChanged();
            // Fonts are reloaded from the application font list on every theme change.
            this.LabelFont = AppHost.AppContext2.GetInstance().FontList.GetLabelFont();
            this.ValueFont = AppHost.AppContext2.GetInstance().FontList.GetValueFont();
            // Each brush is recolored only if it has been created.
            if (this.BackgroundBrush != null) this.BackgroundBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_AdvancedCroshHairBackColor;
            if (LabelBrush != null) this.LabelBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_AdvancedCroshHairLabelsColor;
            if (PositiveBrush != null) this.PositiveBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_AdvancedCroshHairDataPositiveColor;
            if (NegativeBrush != null) this.NegativeBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_AdvancedCroshHairDataNegativeColor;
            if (DataBrush != null) this.DataBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_AdvancedCroshHairAdditionalDataColor;
            if (this.PointBrush != null) this.PointBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_ChartPointColor;
            if (this.HaloBrush != null) this.HaloBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_ChartHaloPenColor;
        }
        //***********************************************
        //***********************************************
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e) {
            // A middle click cycles Advanced to Hidden, Hidden to Classic and Classic back to
            // Advanced, and reports the click as handled; other buttons return false.
            if (e.Button == System.Windows.Forms.MouseButtons.Middle) {
                if (this.Mode == CrosshairMode.Advanced)
                    this.Mode = CrosshairMode.Hidden;
                else if (this.Mode == CrosshairMode.Classic)
                    this.Mode = CrosshairMode.Advanced;
                else this.Mode = CrosshairMode.Classic;
                return true;
            }

            return false;
        }
        #endregion

        #region Fields

        public StringFormat BottomLeftFormat { get; set; }
        public Pen DashPen { get; set; }
        public SolidBrush DataBrush { get; set; }
        public SolidBrush HaloBrush { get; set; }
        public SolidBrush LabelBrush { get; set; }
        public Font LabelFont { get; set; }
        public StringFormat MiddleLeftFormat { get; set; }
        public SolidBrush NegativeBrush { get; set; }
        public SolidBrush PointBrush { get; set; }
        public SolidBrush PositiveBrush { get; set; }
        public string ReturnLabel { get; set; }
        public bool ReverseSideLabels { get; set; }
        /// <summary>
        /// When false, Draw shows no tooltip for bar 0.
        /// </summary>
        public bool ShowAtFirstBar { get; set; }
        public bool ShowTime { get; set; }
        public string Title { get; set; }
        public StringFormat TopLeftFormat { get; set; }
        public CrosshairMode Mode { get; set; }
        public Font ValueFont { get; set; }

        #endregion

        #region Fields the code above uses

        public SolidBrush BackgroundBrush { get; set; }

        #endregion
    }
}
