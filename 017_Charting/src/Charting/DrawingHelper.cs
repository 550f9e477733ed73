using System.Drawing;

namespace Charting
{
    public static class DrawingHelper
    {
        /// <summary>
        /// Outlines a rectangle whose edges are moved by the given amounts: (1, 0, -1, 1) draws the
        /// border just inside a window rectangle.
        /// </summary>
        public static void DrawRectangle(Graphics gr, Pen pen, Rectangle rect, int dx, int dy, int dw, int dh)
        {
            if (pen == null)
                return;
            gr.DrawRectangle(pen, rect.X + dx - 1, rect.Y + dy, rect.Width + dw, rect.Height - dh);
        }

        /// <summary>
        /// Holds the control's layout while several of its children change, so they show in one
        /// repaint (ResumeDrawing lays it out once and repaints it with its children).
        /// </summary>
        public static void SuspendDrawing(System.Windows.Forms.Control control)
        {
            control.SuspendLayout();
        }

        public static void ResumeDrawing(System.Windows.Forms.Control control)
        {
            control.ResumeLayout(true);
            control.Invalidate(true);
        }
    }
}
