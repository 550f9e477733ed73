using System;

namespace Charting
{
    /// <summary>
    /// The inverse logarithmic price scale: the logarithmic scale turned upside down, so the
    /// smallest prices are spread widest.
    /// </summary>
    public class InverseLogConverter : LogConverter
    {
        public override double ToScale(double originalValue)
        {
            return -base.ToScale(originalValue);
        }

        public override double FromScale(double value)
        {
            return base.FromScale(-value);
        }
    }
}
