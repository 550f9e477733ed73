using System.Drawing;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Drawing helpers of the controls: the corner marks a hovered notification card is outlined with.
    /// </summary>
    public static class UIUtils
    {
        private const int CornerLength = 6;

        /// <summary>
        /// Draws the four corners of the rectangle (its edges moved by the given offsets: left, top, right,
        /// bottom), each a short stroke along both edges.
        /// </summary>
        public static void DrawCorners(Graphics g, Pen pen, Rectangle rect, int left, int top, int right, int bottom)
        {
            int x1 = rect.Left + left, y1 = rect.Top + top, x2 = rect.Right + right, y2 = rect.Bottom + bottom;
            int w = System.Math.Min(CornerLength, (x2 - x1) / 2), h = System.Math.Min(CornerLength, (y2 - y1) / 2);
            g.DrawLine(pen, x1, y1, x1 + w, y1);
            g.DrawLine(pen, x1, y1, x1, y1 + h);
            g.DrawLine(pen, x2, y1, x2 - w, y1);
            g.DrawLine(pen, x2, y1, x2, y1 + h);
            g.DrawLine(pen, x1, y2, x1 + w, y2);
            g.DrawLine(pen, x1, y2, x1, y2 - h);
            g.DrawLine(pen, x2, y2, x2 - w, y2);
            g.DrawLine(pen, x2, y2, x2, y2 - h);
        }
    }
}
