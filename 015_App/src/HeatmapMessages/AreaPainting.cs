using System.Drawing;

namespace HeatmapMessages
{
    /// <summary>What the heatmap's area painters draw alike: an area's name in its header, and its outline.</summary>
    internal static class AreaPainting
    {
        /// <summary>The name, left-aligned and cut with an ellipsis, in the area's header (nothing when the header is too narrow).</summary>
        internal static void DrawTitle(Graphics gr, RectangleF header, string name, Font font, Color color)
        {
            if (string.IsNullOrEmpty(name) || header.Width < 24 || header.Height <= 0)
                return;
            var band = new RectangleF(header.X + 3, header.Y, header.Width - 6, header.Height);
            using (var brush = new SolidBrush(color))
            using (var format = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
                gr.DrawString(name, font, brush, band, format);
        }

        internal static void DrawOutline(Graphics gr, RectangleF area, Color color, float width)
        {
            using (var pen = new Pen(color, width))
                gr.DrawRectangle(pen, area.X, area.Y, area.Width - 1, area.Height - 1);
        }
    }
}
