/*
 * Draws a horizontal line across a chart window at an average drawdown value, with a caption, the
 * value and its percentage right-aligned just under the line. SetAverage stores both numbers and
 * prebuilds their text. Draw places everything using the window's price converter, and
 * ThemeChanged recolors the pen and brushes created in the constructor.
 */
using System.Drawing;

namespace Charting {
    public partial class DrawDownAverageLine : ChartIndicatorBase {
        #region templates
        //************************************************
        public DrawDownAverageLine() {
            this.LabelFont = AppHost.AppContext2.GetInstance().FontList.GetLabelFont();
            this.ValueFont = AppHost.AppContext2.GetInstance().FontList.GetValueFont();
            this.LabelBrush = new SolidBrush(Color.White);
            this.PercentBrush = new SolidBrush(Color.Gray);
            this.AverageLabelBrush = new SolidBrush(Color.Orange);
            this.LinePen = new Pen(Color.Orange, 2F);
            this.AverageLabel = Localization2.Translate("panel.PerformanceInfoCtrl.chartPnL.Average");
        }
        //***********************************************
        //***********************************************
        public override bool UseInAutoscale {
            get {
                return false;
            }
        }
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
            // Nothing is drawn for zero, negative or NaN averages, since !(x > 0) is true for each
            // of them. Because AverageValue starts at 0, this also means nothing is drawn before
            // SetAverage has filled the text fields.
            if (!base.Visible || !(this.AverageValue > 0))
                return;
            gr.SetClip(window.ClientRectangle);
            // Screen row for the average value; the line spans the full client width.
            float y = (float)window.Converter.PriceToValue(this.AverageValue);
            gr.DrawLine(this.LinePen, window.ClientRectangle.Left, y, window.ClientRectangle.Right, y);
            // Text sits 2 px below the line.
            y += 2;
            // Texts are laid right to left with no gap between them. The percent ends 5 px from
            // the right edge, the value ends where the percent starts, and the caption ends where
            // the value starts.
            float left = (float)window.ClientRectangle.Right - gr.MeasureString(this.PercentText, this.ValueFont).Width - 5;
            gr.DrawString(this.PercentText, this.ValueFont, this.PercentBrush, left, y);
            left -= gr.MeasureString(this.ValueText, this.ValueFont).Width;
            gr.DrawString(this.ValueText, this.ValueFont, this.LabelBrush, left, y);
            left -= gr.MeasureString(this.AverageLabel, this.LabelFont).Width;
            gr.DrawString(this.AverageLabel, this.LabelFont, this.AverageLabelBrush, left, y);
            gr.ResetClip();
        }
        public void SetAverage(double vy, double vp) {
            this.AverageValue = vy;
            this.AveragePercent = vp;
            this.ValueText = this.AverageValue.ToString("F2");
            // Example: vy 1500 and vp 12.5 give ValueText "1500.00" and PercentText " (12.50%)";
            // the leading space separates it from the value.
            this.PercentText = " (" + this.AveragePercent.ToString("F2") + "%)";
        }
        public override void ThemeChanged() {
            base.ThemeChanged();
            this.LabelBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_DrawDownsAverageValueColor;
            this.PercentBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_DrawDownsAverageValuePercentColor;
            this.AverageLabelBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_DrawDownsAverageLabelColor;
            // Recolors existing objects, so it relies on the constructor having created them.
            this.LinePen.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_DrawDownsAverageLineColor;
        }
        #endregion

        #region Fields

        public string AverageLabel { get; set; }
        public SolidBrush AverageLabelBrush { get; set; }
        public double AveragePercent { get; set; }
        public double AverageValue { get; set; }
        public SolidBrush LabelBrush { get; set; }
        public Font LabelFont { get; set; }
        public Pen LinePen { get; set; }
        public SolidBrush PercentBrush { get; set; }
        public Font ValueFont { get; set; }

        #endregion

        #region Fields

        public string PercentText { get; set; }
        public string ValueText { get; set; }

        #endregion
    }
}
