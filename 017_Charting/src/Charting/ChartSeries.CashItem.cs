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

        /// <summary>
        /// The scale settings (price scale converters) of a series that has them (ChartSeries2).
        /// </summary>
        public CashItemSettings Scales => (this as ChartSeries2)?.Settings;
    }
}
