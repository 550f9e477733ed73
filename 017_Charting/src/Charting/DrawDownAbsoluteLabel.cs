/*
 * Draws a right-aligned caption and value pair near the top of a chart window for an absolute
 * drawdown figure. SetAbsolute stores the number and its two-decimal text. Draw lays the value
 * against the right edge with the caption to its left, and ThemeChanged recolors the two brushes
 * created in the constructor.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Charting {
    public partial class DrawDownAbsoluteLabel : ChartIndicatorBase {
        #region templates
        //************************************************
        public DrawDownAbsoluteLabel(int line1, int line2) {
            this.LabelFont = AppHost.AppContext2.GetInstance().FontList.GetLabelFont();
            this.ValueFont = AppHost.AppContext2.GetInstance().FontList.GetValueFont();
            this.LabelBrush = new SolidBrush(Color.White);
            this.ValueBrush = new SolidBrush(Color.Red);
            // ValueText stays unset until SetAbsolute is called.
            this.AbsoluteLabel = "Absolute:";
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
            int y = window.ClientRectangle.Top + 9;
            // Right-aligned layout: the value ends 5 px from the right edge and the caption ends 2
            // px before the value. Example: right edge 500, value width 40 and caption width 60
            // put the value at 455 and the caption at 393.
            float left = (float)window.ClientRectangle.Right - gr.MeasureString(this.ValueText, this.ValueFont).Width - 5;
            gr.DrawString(this.ValueText, this.ValueFont, this.ValueBrush, left, y);
            left -= gr.MeasureString(this.AbsoluteLabel, this.LabelFont).Width + 2;
            gr.DrawString(this.AbsoluteLabel, this.LabelFont, this.LabelBrush, left, y);
        }
        public void SetAbsolute(double vy) {
            this.AbsoluteValue = vy;
            // F2 always gives two decimals in the current culture, e.g. 1234.5 becomes "1234.50"
            // under a culture that uses a period.
            this.ValueText = this.AbsoluteValue.ToString("F2");
        }
        public override void ThemeChanged() {
            base.ThemeChanged();
            // Brushes are recolored in place, so they must already exist; the constructor creates
            // them.
            this.LabelBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_DrawDownsAbsoluteLabelColor;
            this.ValueBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_DrawDownsAbsoluteValueColor;
        }
        #endregion

        #region Fields

        public string AbsoluteLabel { get; set; }
        public double AbsoluteValue { get; set; }
        public SolidBrush LabelBrush { get; set; }
        public Font LabelFont { get; set; }
        public SolidBrush ValueBrush { get; set; }
        public Font ValueFont { get; set; }

        #endregion

        #region Fields

        public string ValueText { get; set; }

        #endregion
    }
}
