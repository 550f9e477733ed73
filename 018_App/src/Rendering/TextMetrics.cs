using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Rendering
{
    /// <summary>
    /// Vertical placement of a short text (a badge's label) drawn with LineAlignment.Center: the
    /// offset that puts the middle of its capital letters, rather than the middle of the line box,
    /// at the middle of the rectangle.
    /// </summary>
    public static class TextMetrics
    {
        /// <summary>
        /// Pixels to move the text's rectangle down (negative: up): half the line spacing, less the
        /// ascent, plus half the height of a capital letter, from the font family's metrics.
        /// </summary>
        public static int GetTopOffset(Font font, string text)
        {
            if (font == null || string.IsNullOrEmpty(text))
                return 0;
            FontFamily family = font.FontFamily;
            FontStyle style = font.Style;
            if (!family.IsStyleAvailable(style))
                return 0;
            float lineSpacing = font.GetHeight(96f);
            float scale = lineSpacing / family.GetLineSpacing(style);
            float ascent = family.GetCellAscent(style) * scale;
            float emSize = family.GetEmHeight(style) * scale;
            float capHeight = GetCapitalHeight(family, style, emSize);
            return (int)Math.Round(lineSpacing / 2f - ascent + capHeight / 2f);
        }

        /// <summary>The ink height of a capital letter at that size.</summary>
        private static float GetCapitalHeight(FontFamily family, FontStyle style, float emSize)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddString("H", family, (int)style, emSize, PointF.Empty, StringFormat.GenericTypographic);
                return path.GetBounds().Height;
            }
        }
    }
}
