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
        public bool Checked { get { return enabled; } set { enabled = value; } }
        public int QuoteShift { get { return pointSpacing; } set { pointSpacing = value; } }
        public int quoteShift { get { return pointSpacing; } set { pointSpacing = value; } }
        public Color AskTickColor { get { return AskColor; } set { AskColor = value; } }
        public Color tickAskColor { get { return AskColor; } set { AskColor = value; } }
        public int AskTickWidth { get { return AskLineWidth; } set { AskLineWidth = value; } }
        public int tickAskWidth { get { return AskLineWidth; } set { AskLineWidth = value; } }
        public Color BidTickColor { get { return BidColor; } set { BidColor = value; } }
        public Color tickBidColor { get { return BidColor; } set { BidColor = value; } }
        public int BidTickWidth { get { return BidLineWidth; } set { BidLineWidth = value; } }
        public int tickBidWidth { get { return BidLineWidth; } set { BidLineWidth = value; } }

        // The scalper's paint piece draws the strip as Draw(gr, side panel, quotes, ladder height).
        public void Draw(Graphics gr, Rectangle rect, QuoteSnapshot[] items, int height) { DrawTicks(gr, rect, items, height); }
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
        public Color TradeAskBackColor { get { return SellBackColor; } set { SellBackColor = value; } }
        public Color TradeAskForeColor { get { return SellTextColor; } set { SellTextColor = value; } }
        public Color TradeBidBackColor { get { return BuyBackColor; } set { BuyBackColor = value; } }
        public Color TradeBidForeColor { get { return BuyTextColor; } set { BuyTextColor = value; } }

        // callBack's names (ScalperTradingPanel): the same colours and size limits.
        public Color BuyBackground { get { return BuyBackColor; } set { BuyBackColor = value; } }
        public Color BuyForeground { get { return BuyTextColor; } set { BuyTextColor = value; } }
        public Color SellBackground { get { return SellBackColor; } set { SellBackColor = value; } }
        public Color SellForeground { get { return SellTextColor; } set { SellTextColor = value; } }
        public Color SpreadBackground { get { return SpreadBackColor; } set { SpreadBackColor = value; } }
        public Color SpreadForeground { get { return SpreadTextColor; } set { SpreadTextColor = value; } }
        public long TreshertMinOrderSize { get { return minLots; } set { minLots = (int)value; } }
        public long TreshertMaxOrderSize { get { return labelLotsThreshold; } set { labelLotsThreshold = (int)value; } }
        public Color TradeSpreadBackColor { get { return SpreadBackColor; } set { SpreadBackColor = value; } }
        public Color TradeSpreadForeColor { get { return SpreadTextColor; } set { SpreadTextColor = value; } }
    
        /// <summary>
        /// The paint piece's call: the trades whose price lies between the bottom and top prices the ladder shows,
        /// in the ladder's font, their sizes as the user's lots setting says (the two brushes are the ladder's; the
        /// column keeps its own buy/sell colours). No spread is collapsed for them (no bid/ask is handed over).
        /// </summary>
        public void Draw(Graphics gr, Rectangle rect, Quote3Record[] items, double topPrice, double bottomPrice, GAIB ins, Font font,
            SolidBrush buyBrush, SolidBrush sellBrush, int height)
        {
            if (font != null)
                TextFont = font;
            var shown = System.Array.FindAll(items, item => item.Trade != null && item.Trade.Price <= topPrice && item.Trade.Price >= bottomPrice);
            DrawTimeSales(gr, rect, shown, 0, 0, ins, Positions.LotsMode.General, false, 0, height);
        }
}
}
