using System.Drawing;

namespace Charting
{
    /// <summary>
    /// A label a renderer asks to be drawn on the price scale (or, for volume, over a bar): its
    /// kind, the price it marks, its background and text.
    /// </summary>
    public class ChartDrawItem
    {
        public MarkerKind Kind;
        public double Price;
        public Brush Background;
        public string Text;
        public Brush Foreground;
        public Pen Border;
        public Font Font;

        /// <summary>
        /// Height in pixels of a volume label; -1 for price labels.
        /// </summary>
        public int Height;

        public ChartDrawItem(MarkerKind kind, double price, Brush background, string text, Brush foreground, Pen border, Font font, int height)
        {
            Kind = kind;
            Price = price;
            Background = background;
            Text = text;
            Foreground = foreground;
            Border = border;
            Font = font;
            Height = height;
        }
    }
}
