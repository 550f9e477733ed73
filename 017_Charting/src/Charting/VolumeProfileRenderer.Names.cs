namespace Charting
{
    /// <summary>
    /// The profile's own state under the names its period-by-period subclass (VolumeProfileIndicator)
    /// gives it: the price extremes of the built profile, the custom price step and the bar store
    /// the profile is built from.
    /// </summary>
    public partial class VolumeProfileRenderer
    {
        protected double MaxPrice { get { return maxValue; } set { maxValue = value; } }

        protected double MinPrice { get { return minValue; } set { minValue = value; } }

        /// <summary>The price step the user set for the custom step mode.</summary>
        protected double TickSize { get { return customStep; } set { customStep = value; } }

        protected Charting3.ChartHost BaseCashItem => dataSource;

        /// <summary>The load running in the background (cleared when it has finished).</summary>
        protected System.Threading.Thread loadRequest { get { return loadThread; } set { loadThread = value; } }
    }
}
