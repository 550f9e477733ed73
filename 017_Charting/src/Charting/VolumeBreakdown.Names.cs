using System;
using System.Collections.Generic;
using System.Drawing;

namespace Charting
{
    /// <summary>
    /// One period of the period-by-period volume profile (VolumeProfileIndicator, which names it
    /// VolumeBin): its span, its statistics by price level, the price range it covers, where it is
    /// drawn, and its drawing data for the volume mode (Compute).
    /// </summary>
    public partial class VolumeBreakdown
    {

        /// <summary>The lowest and highest traded price of the period (by reference: the loader fills them in place).</summary>
        public ref double MinPrice => ref minValue;
        public ref double MaxPrice => ref maxValue;

        /// <summary>The sums of the positive and of the negative values (a delta mode has both).</summary>
        public double TotalPositive
        {
            get
            {
                double sum = 0.0;
                foreach (double v in values)
                    if (v > 0) sum += v;
                return sum;
            }
        }

        public double TotalNegative
        {
            get
            {
                double sum = 0.0;
                foreach (double v in values)
                    if (v < 0) sum += v;
                return sum;
            }
        }
    }
}
