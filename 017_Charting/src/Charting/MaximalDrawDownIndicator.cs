/*
 * Draws the maximal drawdown as a horizontal line at its value, marks each recorded bar position
 * on that line with a small dot, and shows a caption at the top right of the content area.
 * SetValues stores the bar positions, the value and its percent, together with two-decimal texts
 * for the last two, and Draw reads only those cached fields. ThemeChanged recolors the existing
 * brushes and gives the line and the dots one shared color.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using AppCore;
using Localization;

namespace Charting
{
    public partial class MaximalDrawDownIndicator : ChartElement
    {
        public MaximalDrawDownIndicator()
        {
            Font = ThemeProvider.ThemeManager().ApplicationColors.Font_12px_regular;
            Font_Bold = ThemeProvider.ThemeManager().ApplicationColors.Font_12px_bold;

            TextBrush = new SolidBrush(Color.White);
            TextBrushDefault = new SolidBrush(Color.Gray);
            LabelBrush = new SolidBrush(Color.Green);
            pen = new Pen(Color.Green, 2);

            DefaultBrush = new SolidBrush(Color.Green);

            labelMaximal = Localizer.GetString("panel.PerformanceInfoCtrl.chartPnL.Maximal");
        }

        public override bool UseInAutoscale => false;

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible) return;

            gr.SetClip(window.ContentRectangle);
            var valueY = (float)window.Scale.ValueToY(value);
            gr.DrawLine(pen, window.ContentRectangle.Left, valueY, window.ContentRectangle.Right, valueY);

            // Each entry of rowValues is treated as a bar index and converted to a screen X. A dot
            // is drawn only where that X and the line's Y fall inside the content rectangle, with
            // anti-aliasing switched on just for the dot.
            foreach (var rowValue in rowValues)
            {
                float rowValueX = (float)window.Scale.IndexToX((decimal)rowValue, (FormatOptions)null);
                if (window.ContentRectangle.Contains((int)rowValueX, (int)valueY))
                {
                    var ellipseRect = new RectangleF(rowValueX - 3, valueY - 3, 6, 6);
                    var oldSmoothingMode = gr.SmoothingMode;
                    gr.SmoothingMode = SmoothingMode.HighQuality;
                    gr.FillEllipse(DefaultBrush, ellipseRect);
                    gr.SmoothingMode = oldSmoothingMode;
                }
            }

            // The caption does not follow the line: valueY is reset to 9 px below the top. Parts
            // are placed right to left from 5 px inside the right edge, first the percent, then
            // the value, then the label.
            float x = window.ContentRectangle.Right - gr.MeasureString(percentText, Font_Bold).Width - 5;
            valueY = window.ContentRectangle.Top + 9;
            gr.DrawString(percentText, Font_Bold, TextBrushDefault, x, valueY);

            x -= gr.MeasureString(valueText, Font_Bold).Width;
            gr.DrawString(valueText, Font_Bold, TextBrush, x, valueY);

            x -= gr.MeasureString(labelMaximal, Font).Width;
            gr.DrawString(labelMaximal, Font, LabelBrush, x, valueY);
            gr.ResetClip();
        }

        public void SetValues(double[] vx, double vy, double vp)
        {
            this.rowValues = vx;
            this.value = vy;
            this.percentValue = vp;
            valueText = this.value.ToString("F2");
            // For example, a value of 250 and a percent of 12.5 give "250.00" and " (12.50%)".
            percentText = " (" + this.percentValue.ToString("F2") + "%)";
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            TextBrush.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_DrawDownsMaximalValueColor;
            TextBrushDefault.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_DrawDownsMaximalValuePercentColor;
            LabelBrush.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_DrawDownsMaximalLabelColor;
            // The chained assignment gives the pen and the dot brush the same line color.
            DefaultBrush.Color = pen.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_DrawDownsMaximalLineColor;

        }
    }
}
