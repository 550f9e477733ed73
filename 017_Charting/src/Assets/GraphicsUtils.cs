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
