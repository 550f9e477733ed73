/*
 * Shows one absolute drawdown figure as text in the top-right corner of a chart window. SetValue
 * stores the number and formats it, Draw paints the cached text, and ThemeChanged recolors the two
 * brushes in place. The element reports false for UseInAutoscale.
 */
using System.Drawing;
using AppCore;

namespace Charting
{
    public partial class AbsoluteDrawDownIndicator : ChartElement
    {
        public AbsoluteDrawDownIndicator(int line1, int line2)
        {
            Font = ThemeProvider.ThemeManager().ApplicationColors.Font_12px_regular;
            Font_Bold = ThemeProvider.ThemeManager().ApplicationColors.Font_12px_bold;

            TextBrush = new SolidBrush(Color.White);
            LabelBrush = new SolidBrush(Color.Red);

            labelAbsolute = "Absolute:";
        }

        public override bool UseInAutoscale => false;

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible) return;

            int valueY = window.ContentRectangle.Top + 9;

            // Text is laid out right to left: the value ends 5 px inside the right edge, and the
            // label goes 2 px further left than the value's measured width.
            float x = window.ContentRectangle.Right - gr.MeasureString(valueText, Font_Bold).Width - 5;
            gr.DrawString(valueText, Font_Bold, LabelBrush, x, valueY);

            x -= gr.MeasureString(labelAbsolute, Font).Width + 2;
            gr.DrawString(labelAbsolute, Font, TextBrush, x, valueY);

        }

        public void SetValue(double vy)
        {
            this.absoluteValue = vy;
            // Draw only reads this cached string; two decimals in the current culture, so 1234.5
            // becomes 1234.50 where the separator is a period.
            valueText = this.absoluteValue.ToString("F2");
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // TextBrush colors the label and LabelBrush colors the value, matching how Draw uses
            // each brush.
            TextBrush.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_DrawDownsAbsoluteLabelColor;
            LabelBrush.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_DrawDownsAbsoluteValueColor;
        }
    }
}
