namespace Charting
{
    public abstract partial class ChartSeries
    {
        /// <summary>
        /// The bar store behind the series; null for a series that is not built from bars.
        /// </summary>
        public virtual Charting3.ChartHost GetCashItem()
        {
            return null;
        }
    }
}
