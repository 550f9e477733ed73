using System.Drawing;

namespace Charting
{
    /// <summary>
    /// A label on a window's price scale that points at a price (last price, an order, a line).
    /// Renderers collect them while drawing; the window draws them after all renderers, so they
    /// stay on top.
    /// </summary>
    public class PriceLabel
    {
        public double Price;
        public string Text;
        public Color BackColor;
        public Color TextColor;
        public Color BorderColor;
        public bool IsLeftSide;
        public ValueConverter Converter;

        #region Fields

        public int Height { get; set; }
        public bool IsVisible { get; set; }
        public int Left { get; set; }
        public int Right { get; set; }

        #endregion

        #region Fields

        public LabelType Type { get; set; }

        /// <summary>The y of the price the label points at, and how far the box stands off it.</summary>
        public int Y { get; set; }
        public int Offset { get; set; }

        public PriceLabel()
        {
        }

        public PriceLabel(LabelType type, int left, int right, string text, int y)
        {
            Type = type;
            Left = left;
            Right = right;
            Text = text;
            Y = y;
            IsVisible = true;
        }

        /// <summary>The top and bottom of the label's box around Y (for moving overlapping labels apart).</summary>
        public int GetTop() { return Y - Height / 2; }
        public int GetBottom() { return Y + Height / 2; }

        #endregion
    }
}
