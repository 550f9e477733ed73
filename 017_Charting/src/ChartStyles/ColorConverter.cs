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

        public static int ToInt(Color color) { return ToArgb(color); }
        public static int ToPropertyValue(Color color) { return ToArgb(color); }
        public static int ToHtml(Color color) { return ToArgb(color); }
        public static int ToString(Color color) { return ToArgb(color); }

        public static Color FromArgb(int argb)
        {
            return Color.FromArgb(argb);
        }

        public static Color FromInt(int argb) { return FromArgb(argb); }
        public static Color FromPropertyValue(int argb) { return FromArgb(argb); }
    }
}
