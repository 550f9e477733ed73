using Charting3;

namespace Parties
{
    /// <summary>A bar record of a history answer.</summary>
    public class __nd582eec1157d2bfd0270a6e9 : __na8d1d99ed35773c2630e31ed
    {
        public __nd582eec1157d2bfd0270a6e9(BaseInterval interval)
            : base(interval)
        {
        }

        /// <summary>The bar's data.</summary>
        public Models.BarData __n49041ef8c8df9083ba525949()
        {
            return new Models.BarData(this);
        }
    }
}
