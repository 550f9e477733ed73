using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// A colour setting's value is its ARGB number (property type 2); these turn colours into that
    /// value and back.
    /// </summary>
    public static class ColorConverter
    {
        public static int ToArgb(Color color)
        {
            return color.ToArgb();
        }
    }
}
