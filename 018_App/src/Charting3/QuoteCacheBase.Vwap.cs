namespace Charting3
{
    public abstract partial class QuoteCacheBase
    {
        /// <summary>The order entry's VWAP strip's name of GetAveragePrice: the volume-weighted price of filling the
        /// quantity from the best level down, within the limit on that side when both are given (a limit that is not a number counts as none).</summary>
        public double GetVwapPrice(double quantity, double? limitPrice, bool? isBid) => GetAveragePrice(quantity, limitPrice.HasValue && !double.IsNaN(limitPrice.Value) && !double.IsInfinity(limitPrice.Value) ? (decimal?)limitPrice.Value : null, isBid);
    }
}
