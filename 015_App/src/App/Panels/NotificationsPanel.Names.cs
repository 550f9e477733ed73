using System.Drawing;
using System.Windows.Forms;

namespace App.Panels
{
    partial class NotificationsPanel
    {
        // The colour the panel's edges are drawn in instead of the sliding panels' shared border
        // (SetBorderColor; none set: the shared border shows).
        private Color? edgeColor;

        /// <summary>Draws the panel's top, bottom and right edges in this colour from now on.</summary>
        protected void SetBorderColor(Color color)
        {
            edgeColor = color;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!edgeColor.HasValue)
            {
                return;
            }
            Rectangle rect = ClientRectangle;
            rect.Width--;
            rect.Height--;
            using (Pen pen = new Pen(edgeColor.Value))
            {
                e.Graphics.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Top);
                e.Graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                e.Graphics.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom);
            }
        }
    }
}
