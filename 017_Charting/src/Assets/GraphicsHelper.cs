using System.Drawing;

namespace Assets
{
    public static class GraphicsHelper
    {
        /// <summary>
        /// Outlines a rectangle whose edges are moved by the given amounts (see
        /// Charting.DrawingHelper).
        /// </summary>
        public static void DrawRectangle(Graphics gr, Pen pen, Rectangle rect, int dx, int dy, int dw, int dh)
        {
            Charting.DrawingHelper.DrawRectangle(gr, pen, rect, dx, dy, dw, dh);
        }
    }
}
