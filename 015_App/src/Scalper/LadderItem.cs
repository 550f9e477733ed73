using System.Drawing;

namespace Scalper
{
    /// <summary>
    /// One price row of the scalper's ladder (ScalperControl.BuildLadderItems): its price and book size with
    /// the size text, the size as a share of the largest size (the bar) and the running cumulative size and
    /// its share (the cumulative bar), its side, whether it holds the largest size, its colours, and the last
    /// change of its size, highlighted for HighlightTicks refreshes.
    /// </summary>
    public class LadderItem
    {
        public LadderItem(double price, double size, string text, double sizeRatio, double cumulativeRatio, bool isBid)
        {
            Price = price;
            Size = size;
            Text = text;
            SizeRatio = sizeRatio;
            CumulativeRatio = cumulativeRatio;
            IsBid = isBid;
        }

        public double Price { get; set; }
        public double Size { get; set; }
        public string Text { get; set; }
        public double SizeRatio { get; set; }
        public double CumulativeSize { get; set; }
        public double CumulativeRatio { get; set; }
        public bool IsBid { get; set; }
        public bool IsMaxSize { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public double SizeChange { get; set; }
        public int HighlightTicks { get; set; }
    }
}
