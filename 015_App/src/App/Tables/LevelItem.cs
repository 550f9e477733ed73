using System.Drawing;
using com.TalnoNor.Trading.message;

namespace App.Tables
{
    /// <summary>
    /// A quote level row of the depth grid: the book's quote at that level (price, size, source, time)
    /// for the instrument, its place among the rows that share a price, the cumulative volume and the
    /// average price down to it, and the highlight of a level that changed since the last pass.
    /// </summary>
    public class LevelItem : BaseLevelItem
    {
        private readonly global::Trading.Orders.IInstrument instrument;
        private readonly Quote2Message quote;
        private readonly int priceLevelIndex;
        private readonly Positions.DepthModel depthModel;
        private readonly object expirationData;
        private readonly double cumulativeVolume;
        private readonly double averagePrice;

        public LevelItem(global::Trading.Orders.IInstrument instrument, Quote2Message quote, int priceLevelIndex, Positions.DepthModel depthModel, object expirationData, double cumulativeVolume, double averagePrice)
        {
            this.instrument = instrument;
            this.quote = quote;
            this.priceLevelIndex = priceLevelIndex;
            this.depthModel = depthModel;
            this.expirationData = expirationData;
            this.cumulativeVolume = cumulativeVolume;
            this.averagePrice = averagePrice;
        }

        public global::Trading.Orders.IInstrument Instrument => instrument;

        public Quote2Message Quote => quote;

        public double Price => quote?.Price ?? 0d;

        public double Size => quote?.Size ?? 0d;

        /// <summary>The venue (market participant) that quoted the level.</summary>
        public string Source => quote?.Source;

        /// <summary>The level's price without the account's spread (null when the quote carries none).</summary>
        public double? UnspreadBidPrice => quote?.NonSpreadPrice;

        public double CumulativeVolume => cumulativeVolume;

        public double AveragePrice => averagePrice;

        public bool IsHighlighted { get; private set; }

        /// <summary>The level is new since the last pass: it takes the highlight colours.</summary>
        public void Highlight(Brush backBrush, Brush foreBrush)
        {
            IsHighlighted = true;
            SetBackBrush(backBrush);
            SetForeBrush(foreBrush);
        }
    }
}
