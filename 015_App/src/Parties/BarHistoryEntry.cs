using Charting3;

namespace Parties
{
    /// <summary>A bar record of a history answer.</summary>
    public class BarHistoryEntry : HistoryEntry
    {
        public BarHistoryEntry(BaseInterval interval)
            : base(interval)
        {
        }

        /// <summary>The bar's data.</summary>
        public Models.BarData ToBarData()
        {
            return new Models.BarData(this);
        }
    }
}
