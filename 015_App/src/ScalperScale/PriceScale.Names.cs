using Instruments2;

namespace ScalperScale
{
    /// <summary>
    /// The scale under the names the ladder's mouse piece gives its pixel-to-price converter: the height of one
    /// price step (a row), the price at a Y over the rows laid out around the bid and ask, and the entry price a
    /// drag of the entry line sets, kept at or above the lowest price a row can have.
    /// </summary>
    public partial class PriceScale
    {

        /// <summary>The entry price the last drag of the entry line set.</summary>
        public double EntryPrice { get; private set; }

        public void SetEntryPrice(double price)
        {
            EntryPrice = price;
        }
    }
}
