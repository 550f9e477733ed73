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

        public new double Price => quote?.Price ?? 0d;

        /// <summary>The level's price, null without a quote.</summary>
        public double? PriceDecimal => quote != null ? quote.Price : (double?)null;

        public double Size => quote?.Size ?? 0d;

        /// <summary>The venue (market participant) that quoted the level.</summary>
        public string Source => quote?.Source;

        /// <summary>The level's price without the account's spread (null when the quote carries none).</summary>
        public double? UnspreadBidPrice => quote?.NonSpreadPrice;

        public double CumulativeVolume => cumulativeVolume;

        public double AveragePrice => averagePrice;

        public bool IsHighlighted { get; private set; }

        protected override string GetText(LevelItemColumn column)
        {
            if (quote == null)
                return string.Empty;
            switch (column)
            {
                case LevelItemColumn.Qty:
                    return FormatSize(quote.Size);
                case LevelItemColumn.Price:
                    return FormatPrice(quote.Price);
                case LevelItemColumn.Mp:
                    return string.IsNullOrEmpty(quote.MMID) ? quote.Source ?? string.Empty : quote.MMID;
                case LevelItemColumn.V:
                    return FormatSize(cumulativeVolume);
                case LevelItemColumn.N:
                    return quote.NumberOfOrders.ToString(System.Globalization.CultureInfo.CurrentCulture);
                case LevelItemColumn.E:
                    return quote.Source ?? string.Empty;
                case LevelItemColumn.U:
                    return quote.cTime.ToString("HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
                case LevelItemColumn.AVG:
                    return FormatPrice(averagePrice);
                case LevelItemColumn.B:
                    return FormatSize(quote.DayTradeVolume);
                case LevelItemColumn.D:
                    return (priceLevelIndex + 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
                default:
                    return string.Empty;
            }
        }

        private string FormatPrice(double price)
        {
            if (double.IsNaN(price))
                return string.Empty;
            return instrument != null ? instrument.formatPrice(price, true) : price.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>A size in the table's unit: lots when the depth model shows lots, else as quoted.</summary>
        private string FormatSize(double size)
        {
            if (double.IsNaN(size))
                return string.Empty;
            if (depthModel != null && depthModel.LotsMode == Positions.LotsMode.Lots && instrument != null && instrument.LotSize > 0)
                size /= instrument.LotSize;
            return size.ToString("0.########", System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>The level is new since the last pass: it takes the highlight colours.</summary>
        public void Highlight(Brush backBrush, Brush foreBrush)
        {
            IsHighlighted = true;
            SetBackBrush(backBrush);
            SetForeBrush(foreBrush);
        }
    }
}
