using System.Drawing;
using System.Drawing.Drawing2D;

namespace App.Drawing
{
    /// <summary>Position figures of an instrument as the position drawing reads them.</summary>
    public static class PositionDealingCurrency
    {
        /// <summary>
        /// The currency a position's profit and loss is dealt in: the instrument's quoted
        /// currency (Exp2), whose asset the drawing's calculator converts from.
        /// </summary>
        public static string GetCurrencyCodeForDealing(global::Trading.Orders.IInstrument instrument)
        {
            return instrument?.Exp2;
        }
    }
}
