/*
 * Draws the maximal drawdown level as a horizontal line, marks each time in Values with a dot on
 * that line, and writes a caption with the value and percentage at the top right of the window.
 * SetMaximal supplies the times, value and percent and builds the texts Draw uses. ThemeChanged
 * recolors the pen and brushes, giving the dots the line's color.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Charting {
    public partial class DrawDownMaximalLine : ChartIndicatorBase {
        #region templates
        //************************************************
        public DrawDownMaximalLine() {
            this.LabelFont = AppHost.AppContext2.GetInstance().FontList.GetLabelFont();
            this.ValueFont = AppHost.AppContext2.GetInstance().FontList.GetValueFont();
            this.LabelBrush = new SolidBrush(Color.White);
            this.PercentBrush = new SolidBrush(Color.Gray);
            this.MaximalLabelBrush = new SolidBrush(Color.Green);
            this.LinePen = new Pen(Color.Green, 2F);
            this.PointBrush = new SolidBrush(Color.Green);
            this.MaximalLabel = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Maximal");
        }
        //***********************************************
        //***********************************************
        public override bool UseInAutoscale {
            get {
                return false;
            }
        }
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
            if (!base.Visible)
                return;
            gr.SetClip(window.ClientRectangle);
            float y = (float)window.Converter.PriceToValue(this.MaximalValue);
            gr.DrawLine(this.LinePen, window.ClientRectangle.Left, y, window.ClientRectangle.Right, y);
            // Values is only set by SetMaximal, so Draw relies on it having run; a null array
            // would throw here.
            foreach (double value in this.Values) {
                // Each entry is a time converted through decimal; a NaN or out-of-range double
                // throws OverflowException on that cast.
                float x = (float)window.Converter.TimeToPixel((decimal)value, null);
                // Dots are drawn only where the truncated pixel position falls inside the client
                // rectangle.
                if (window.ClientRectangle.Contains((int)x, (int)y)) {
                    // 6 px dot centred on the line, drawn with high-quality smoothing and the
                    // previous mode restored afterwards.
                    var rect = new RectangleF(x - 3, y - 3, 6, 6);
                    var mode = gr.SmoothingMode;
                    gr.SmoothingMode = SmoothingMode.HighQuality;
                    gr.FillEllipse(this.PointBrush, rect);
                    gr.SmoothingMode = mode;
                }
            }
            // The text row is not tied to the line: it sits 9 px below the window top,
            // right-aligned as percent, then value, then caption, each ending where the next
            // begins.
            float left = (float)window.ClientRectangle.Right - gr.MeasureString(this.PercentText, this.ValueFont).Width - 5;
            y = window.ClientRectangle.Top + 9;
            gr.DrawString(this.PercentText, this.ValueFont, this.PercentBrush, left, y);
            left -= gr.MeasureString(this.ValueText, this.ValueFont).Width;
            gr.DrawString(this.ValueText, this.ValueFont, this.LabelBrush, left, y);
            left -= gr.MeasureString(this.MaximalLabel, this.LabelFont).Width;
            gr.DrawString(this.MaximalLabel, this.LabelFont, this.MaximalLabelBrush, left, y);
            gr.ResetClip();
        }
        /// <summary>
        /// vx are times for the dots, vy the level on the value axis and vp the percent; e.g. vy
        /// -250 and vp 3.5 give "-250.00" and " (3.50%)".
        /// </summary>
        public void SetMaximal(double[] vx, double vy, double vp) {
            this.Values = vx;
            this.MaximalValue = vy;
            this.MaximalPercent = vp;
            this.ValueText = this.MaximalValue.ToString("F2");
            this.PercentText = " (" + this.MaximalPercent.ToString("F2") + "%)";
        }
        public override void ThemeChanged() {
            base.ThemeChanged();
            this.LabelBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_DrawDownsMaximalValueColor;
            this.PercentBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_DrawDownsMaximalValuePercentColor;
            this.MaximalLabelBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_DrawDownsMaximalLabelColor;
            // The chained assignment gives PointBrush and LinePen the same color.
            this.PointBrush.Color = this.LinePen.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_DrawDownsMaximalLineColor;
        }
        #endregion

        #region Fields

        public SolidBrush LabelBrush { get; set; }
        public Font LabelFont { get; set; }
        public Pen LinePen { get; set; }
        public string MaximalLabel { get; set; }
        public SolidBrush MaximalLabelBrush { get; set; }
        public double MaximalPercent { get; set; }
        public double MaximalValue { get; set; }
        public SolidBrush PercentBrush { get; set; }
        public SolidBrush PointBrush { get; set; }
        public Font ValueFont { get; set; }

        #endregion

        #region Fields

        public string PercentText { get; set; }
        public string ValueText { get; set; }

        #endregion
    }
}
