using System.Drawing;

namespace ChartStyles
{
    public static class ColorUtils
    {
        /// <summary>
        /// The brush of a theme colour (a new object the caller owns).
        /// </summary>
        public static SolidBrush Convert(Color color)
        {
            return new SolidBrush(color);
        }
    }
}
