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

        /// <summary>The price step the periods' levels are rounded to (the profile's step, pipsSize).</summary>
        protected double Switched => pipsSize;
    }
}
