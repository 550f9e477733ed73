using System.Drawing;
using System.Drawing.Drawing2D;

namespace App.Drawing
{
    /// <summary>
    /// The long/short position drawing's place-order button: a 32 x 32 px button drawn at the
    /// point it is given, which then answers whether a point hits it. Until it is drawn, and
    /// while it is not drawn again, it keeps its last place.
    /// </summary>
    public class HitTester
    {
        public const int Size = 32;

        private Rectangle bounds = Rectangle.Empty;

        public Rectangle Bounds => bounds;

        /// <summary>Draws the button: its background, a border in the drawing's label colour and a plus sign (add an order) in the colour set off against the plate.</summary>
        public void DrawButton(Graphics gr, Point leftTop, Color iconColor, SolidBrush background, Color borderColor)
        {
            bounds = new Rectangle(leftTop.X, leftTop.Y, Size, Size);
            SmoothingMode smoothing = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            using (var path = new GraphicsPath())
            {
                int r = Size / 4;
                path.AddArc(bounds.X, bounds.Y, r, r, 180, 90);
                path.AddArc(bounds.Right - r, bounds.Y, r, r, 270, 90);
                path.AddArc(bounds.Right - r, bounds.Bottom - r, r, r, 0, 90);
                path.AddArc(bounds.X, bounds.Bottom - r, r, r, 90, 90);
                path.CloseFigure();
                if (background != null)
                    gr.FillPath(background, path);
                using (var border = new Pen(borderColor))
                    gr.DrawPath(border, path);
            }
            using (var icon = new Pen(iconColor, 2f))
            {
                int cx = bounds.X + Size / 2, cy = bounds.Y + Size / 2, half = Size / 4;
                gr.DrawLine(icon, cx - half, cy, cx + half, cy);
                gr.DrawLine(icon, cx, cy - half, cx, cy + half);
            }
            gr.SmoothingMode = smoothing;
        }

        /// <summary>The point lies on the button where it was last drawn.</summary>
        public bool IsHit(Point point)
        {
            return !bounds.IsEmpty && bounds.Contains(point);
        }
    }
}
