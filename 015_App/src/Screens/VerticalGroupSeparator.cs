/*
 * Thin control that draws a vertical separator line, using the theme's separator pen, just left of
 * its centre, from 5 pixels below the top to the bottom edge.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Screens
{
    [Controls2.ScreenName("VerticalGroupSeparator")]
    public class VerticalGroupSeparator : Controls2.ScreenControl
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawLine(AppContext2.Instance.ThemeColors.Brushes.ToolStripSeparatorPen, base.Width / 2 - 1, 5, base.Width / 2 - 1, base.Height);
        }
    }
}
