/*
 * Draws a horizontal average drawdown line with a right-aligned caption just below it, in the form
 * label, value, then percent in parentheses. SetValues caches both numbers and their formatted
 * strings, and Draw only renders them. Nothing is drawn while the stored sum is zero or negative.
 * ThemeChanged recolors the existing brushes and pen rather than recreating them.
 */
using System.Drawing;
using AppCore;
using Localization;

namespace Charting
{
    public partial class AverageDrawDownIndicator : ChartElement
    {
        public AverageDrawDownIndicator()
        {
            Font = ThemeProvider.ThemeManager().ApplicationColors.Font_12px_regular;
            Font_Bold = ThemeProvider.ThemeManager().ApplicationColors.Font_12px_bold;

            TextBrush = new SolidBrush(Color.White);
            TextBrushDefault = new SolidBrush(Color.Gray);
            LabelBrush = new SolidBrush(Color.Orange);
            pen = new Pen(Color.Orange, 2);
            labelAverage = Localizer.GetString("panel.PerformanceInfoCtrl.chartPnL.Average");
        }

        public override bool UseInAutoscale => false;

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible) return;

            if (sum > 0)
            {
                gr.SetClip(window.ContentRectangle);
                // The line sits at the screen Y of the stored sum on the window's value scale. The
                // clip keeps both the line and the caption inside the content area.
                var valueY = (float)window.Scale.ValueToY(sum);
                gr.DrawLine(pen, window.ContentRectangle.Left, valueY, window.ContentRectangle.Right, valueY);
                valueY += 2;
                // Pieces are placed right to left with no gaps. The percent ends 5 px from the
                // right edge, then the value and then the label follow, each shifted left by its
                // own measured width.
                float x = window.ContentRectangle.Right - gr.MeasureString(percentText, Font_Bold).Width - 5;
                gr.DrawString(percentText, Font_Bold, TextBrushDefault, x, valueY);

                x -= gr.MeasureString(valueText, Font_Bold).Width;
                gr.DrawString(valueText, Font_Bold, TextBrush, x, valueY);

                x -= gr.MeasureString(labelAverage, Font_Bold).Width;
                gr.DrawString(labelAverage, Font, LabelBrush, x, valueY);
                gr.ResetClip();
            }
        }

        public void SetValues(double vy, double vp)
        {
            this.sum = vy;
            this.average = vp;
            valueText = this.sum.ToString("F2");
            // SetValues(1234.5, 3.1) gives valueText "1234.50" and percentText " (3.10%)" in
            // current-culture formatting. The leading space separates the percent from the value.
            percentText = " (" + this.average.ToString("F2") + "%)";
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            TextBrush.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_DrawDownsAverageValueColor;
            TextBrushDefault.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_DrawDownsAverageValuePercentColor;
            LabelBrush.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_DrawDownsAverageLabelColor;
            pen.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_DrawDownsAverageLineColor;
        }
    }
}
