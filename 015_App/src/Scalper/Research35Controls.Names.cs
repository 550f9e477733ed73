using System.Drawing;

namespace Scalper
{
    /// <summary>
    /// The tick strip under the names the scalper's settings pieces use (the settings list: ShowQuotes,
    /// QuoteShift, Ask/BidTick*; callBack: quoteMode.Checked, quoteShift, tickAsk*/tickBid*): whether quotes are
    /// drawn, the spacing of the quote points, the line colours and widths.
    /// </summary>
    public partial class TickRenderer
    {
        public bool ShowQuotes { get { return enabled; } set { enabled = value; } }
        public int QuoteShift { get { return pointSpacing; } set { pointSpacing = value; } }
    }

    /// <summary>
    /// The time-and-sales strip under the settings pieces' names: the smallest trade shown and the size from
    /// which a trade is labelled (in lots), and the colours of the trade kinds: the settings list's "bid"
    /// colours are the ones callBack stores as the buy colours, its "ask" colours the sell colours.
    /// </summary>
    public partial class TimeSalesRenderer
    {
        // The scalper hands the ladder's font to the time & sales column; its labels are drawn in it.
        public Font TextFont { get { return font; } set { font = value; } }
        public int MinShownSize { get { return minLots; } set { minLots = value; } }
        public int MonitoredSize { get { return labelLotsThreshold; } set { labelLotsThreshold = value; } }
    
        /// <summary>
        /// The paint piece's call: the trades whose price lies between the bottom and top prices the ladder shows,
        /// in the ladder's font, their sizes as the user's lots setting says (the two brushes are the ladder's; the
        /// column keeps its own buy/sell colours). No spread is collapsed for them (no bid/ask is handed over).
        /// </summary>
        public void Draw(Graphics gr, Rectangle rect, Quote3Record[] items, double topPrice, double bottomPrice, Trading.Orders.IInstrument ins, Font font,
            SolidBrush buyBrush, SolidBrush sellBrush, int height)
        {
            if (font != null)
                TextFont = font;
            var shown = System.Array.FindAll(items, item => item.Trade != null && item.Trade.Price <= topPrice && item.Trade.Price >= bottomPrice);
            DrawTimeSales(gr, rect, shown, 0, 0, ins, Positions.LotsMode.General, false, 0, height);
        }
}
}
