using System.Drawing;

namespace Assets
{
    public static class GraphicsHelper
    {

        /// <summary>
        /// Draws text in a rectangle kept padding pixels clear on the left and the right.
        /// </summary>
        public static void DrawText(Graphics gr, string text, Font font, Brush brush, Rectangle rect, StringFormat sf, int padding)
        {
            rect.Inflate(-padding, 0);
            if (rect.Width <= 0)
                return;
            gr.DrawString(text, font, brush, rect, sf);
        }
    }
}
