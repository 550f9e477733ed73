using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace App.Products
{
    /// <summary>Drawing helpers of the product cards.</summary>
    public static class UiDrawingSystem
    {
        /// <summary>The outline of the rectangle with its corners rounded by the radius (pixels; 0: square corners).</summary>
        public static void DrawRoudedRectangle(Graphics graphics, Pen pen, Rectangle bounds, int radius)
        {
            if (graphics == null || pen == null || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            int d = Math.Min(Math.Max(0, radius) * 2, Math.Min(bounds.Width, bounds.Height));
            if (d == 0)
            {
                graphics.DrawRectangle(pen, bounds);
                return;
            }
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddArc(bounds.X, bounds.Y, d, d, 180, 90);
                path.AddArc(bounds.Right - d, bounds.Y, d, d, 270, 90);
                path.AddArc(bounds.Right - d, bounds.Bottom - d, d, d, 0, 90);
                path.AddArc(bounds.X, bounds.Bottom - d, d, d, 90, 90);
                path.CloseFigure();
                graphics.DrawPath(pen, path);
            }
        }
    }
}
