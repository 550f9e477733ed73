using Charting3;

namespace Parties
{
    /// <summary>A trade record of a history answer (a tick record, as the quote ticks are).</summary>
    public class __ne2386634ce9636175c3de947 : __nc249e333fc123a0a591e68ac
    {
        public __ne2386634ce9636175c3de947(BaseInterval interval)
            : base(interval)
        {
        }

        /// <summary>The trade's data.</summary>
        public Models.TradeData __n8d99553c35f99cfb06e65008()
        {
            return new Models.TradeData(this);
        }
    }
}
