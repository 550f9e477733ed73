using CandleSeries = Charting3.ChartHost;

namespace CashPricing
{
    partial class CashItemGroup
    {
        /// <summary>
        /// The bid, ask and trade series of one instrument (slots 0, 1, 2); a slot the test has no
        /// series for is null.
        /// </summary>
        internal CandleSeries[] items;

        /// <summary>
        /// The series of the current slot, whose bars the quotes are made from.
        /// </summary>
        internal CandleSeries currentItem;
    }
}
