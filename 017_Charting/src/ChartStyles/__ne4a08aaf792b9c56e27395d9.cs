using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// Brush factory under its hashed name (the data box's value brushes, the dividends window's brushes and pens).
    /// </summary>
    public static class __ne4a08aaf792b9c56e27395d9
    {
        public static SolidBrush __nc53d3dd43ca0392f6d9472d7(Color color)
        {
            return new SolidBrush(color);
        }
    }
}
