using System.Drawing;

namespace ChartStyles
{
    public static class ColorHelper
    {
        public static SolidBrush CreateSolidBrush(Color color)
        {
            return new SolidBrush(color);
        }

        /// <summary>
        /// Black or white, whichever reads better on the given background (by its luminance).
        /// </summary>
        public static Color GetContrastColor(Color background)
        {
            double luminance = (0.299 * background.R + 0.587 * background.G + 0.114 * background.B) / 255.0;
            return luminance > 0.5 ? Color.Black : Color.White;
        }
    }
}
