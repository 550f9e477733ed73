using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// Brushes and pens for theme colours; they are new objects the caller owns.
    /// </summary>
    public static class ThemeColorConverter
    {
        public static Brush ToBrush(Color color)
        {
            return new SolidBrush(color);
        }

        public static Pen ToPen(Color color)
        {
            return new Pen(color);
        }
    }
}
