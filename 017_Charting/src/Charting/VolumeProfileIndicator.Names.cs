namespace Charting
{
    public partial class VolumeProfileIndicator
    {
        /// <summary>
        /// The sums of the positive and of the negative values of the period being drawn (set
        /// before each period's bars are drawn, as they describe that period only).
        /// </summary>
        protected double ProfileTotalPositive;
        protected double ProfileTotalNegative;
    }
}
