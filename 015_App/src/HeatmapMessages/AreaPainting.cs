using System.Drawing;

namespace HeatmapMessages
{
    /// <summary>What the heatmap's area painters draw alike: an area's name in its title band, and its outline.</summary>
    internal static class AreaPainting
    {
        private const int TitleHeight = 16;

        /// <summary>The name, left-aligned and cut with an ellipsis, in the area's top band (nothing when the area is too small).</summary>
        internal static void DrawTitle(Graphics gr, Rectangle area, string name, Font font, Color color)
        {
            if (string.IsNullOrEmpty(name) || area.Width < 24 || area.Height <= TitleHeight * 2)
                return;
            var band = new RectangleF(area.X + 3, area.Y, area.Width - 6, TitleHeight);
            using (var brush = new SolidBrush(color))
            using (var format = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
                gr.DrawString(name, font, brush, band, format);
        }

        internal static void DrawOutline(Graphics gr, Rectangle area, Color color, float width)
        {
            using (var pen = new Pen(color, width))
                gr.DrawRectangle(pen, area.X, area.Y, area.Width - 1, area.Height - 1);
        }
    }
}
