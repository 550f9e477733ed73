using System.Drawing;

namespace App.Products
{
    /// <summary>Font helpers of the product cards: the same font in bold (the category header's caption).</summary>
    internal static class FontStyling
    {
        /// <summary>The font in bold, keeping its other styles; null stays null.</summary>
        public static Font Bold(this Font font)
        {
            if (font == null || font.Bold)
            {
                return font;
            }
            return new Font(font, font.Style | FontStyle.Bold);
        }
    }
}
