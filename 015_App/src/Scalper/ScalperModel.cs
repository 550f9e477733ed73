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

        public double DefaultQuantity
        {
            get { return Quantity; }
        }

        public double CloseQuantity
        {
            get { return Quantity; }
        }

        public double ReverseQuantity
        {
            get { return Quantity; }
        }

        public double SlQuantity
        {
            get { return Quantity; }
        }

        public double TpQuantity
        {
            get { return Quantity; }
        }

        /// <summary>The quantity as the preset cell shows it: in units, given the units per lot (1 for shares).</summary>
        public string GetDisplayText(int lotSize)
        {
            return (Quantity * (lotSize > 0 ? lotSize : 1)).ToString("0.########", CultureInfo.CurrentCulture);
        }
    }
}
