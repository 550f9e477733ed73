using System.Globalization;

namespace Scalper
{
    /// <summary>
    /// A quantity preset of the scalper (the three preset cells; the selected one is the current model): the
    /// quantity in lots that its buy, sell, close and reverse orders and their stop-loss and take-profit legs
    /// use unless a side has its own.
    /// </summary>
    public class ScalperModel
    {
        public double Quantity { get; set; }
        public double BuyQuantity { get; set; }
        public double SellQuantity { get; set; }

        public double IncreaseQty { get; set; } = 1.0;

        public double DecreaseQty { get; set; } = 1.0;

        /// <summary>The quantity as the preset cell shows it: in units, given the units per lot (1 for shares).</summary>
        public string GetDisplayText(int lotSize)
        {
            return (Quantity * (lotSize > 0 ? lotSize : 1)).ToString("0.########", CultureInfo.CurrentCulture);
        }
    }
}
