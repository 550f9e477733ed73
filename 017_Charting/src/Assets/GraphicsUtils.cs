using System.Drawing;
using System.Drawing.Drawing2D;

namespace Assets
{
    public static class GraphicsUtils
    {
        /// <summary>
        /// Fills a rectangle with corners rounded by the given radius.
        /// </summary>
        public static void FillRoundedRectangle(Graphics gr, Brush brush, Rectangle rect, int radius)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            using (GraphicsPath path = RoundedPath(rect, radius))
            {
                gr.FillPath(brush, path);
            }
        }

        /// <summary>
        /// Outlines a rectangle whose corners are rounded by their own radii (0: a square corner).
        /// </summary>
        public static void DrawRoundedRectangle(Graphics gr, Pen pen, Rectangle rect, int topLeft, int topRight, int bottomRight, int bottomLeft)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            using (GraphicsPath path = new GraphicsPath())
            {
                AddCorner(path, rect.X, rect.Y, topLeft, 180);
                AddCorner(path, rect.Right - 2 * topRight, rect.Y, topRight, 270);
                AddCorner(path, rect.Right - 2 * bottomRight, rect.Bottom - 2 * bottomRight, bottomRight, 0);
                AddCorner(path, rect.X, rect.Bottom - 2 * bottomLeft, bottomLeft, 90);
                path.CloseFigure();
                gr.DrawPath(pen, path);
            }
        }

        private static void AddCorner(GraphicsPath path, int x, int y, int radius, float startAngle)
        {
            if (radius > 0)
            {
                path.AddArc(x, y, 2 * radius, 2 * radius, startAngle, 90);
                return;
            }
            // A square corner: the corner point itself (x, y is the corner when the radius is 0).
            path.AddLine(x, y, x, y);
        }

        internal static GraphicsPath RoundedPath(Rectangle rect, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            int d = System.Math.Max(1, System.Math.Min(radius * 2, System.Math.Min(rect.Width, rect.Height)));
            path.AddArc(rect.X, rect.Y, d, d, 180, 90);
            path.AddArc(rect.Right - d, rect.Y, d, d, 270, 90);
            path.AddArc(rect.Right - d, rect.Bottom - d, d, d, 0, 90);
            path.AddArc(rect.X, rect.Bottom - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
