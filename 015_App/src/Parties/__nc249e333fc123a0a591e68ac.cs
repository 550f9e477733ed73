using Charting3;

namespace Parties
{
    /// <summary>A tick record of a history answer (a bid/ask quote; trades are ticks too).</summary>
    public class __nc249e333fc123a0a591e68ac : __na8d1d99ed35773c2630e31ed
    {
        public __nc249e333fc123a0a591e68ac(BaseInterval interval)
            : base(interval)
        {
        }

        /// <summary>The quote's data.</summary>
        public Models.QuoteData __n9ae0d3bf9d0ffffcc3c63aa3()
        {
            return new Models.QuoteData(this);
        }
    }
}
