using System.Linq;

namespace Charting
{
    /// <summary>
    /// Converts values between the plain price scale and a derived scale.
    /// </summary>
    public class ValueConverter
    {
        /// <summary>
        /// Base value used by the derived scales. The plain converter ignores it.
        /// </summary>
        public double Reference = 0;

        /// <summary>
        /// Identity mapping. Subclasses override this and FromScale as a matched pair.
        /// </summary>
        public virtual double ToScale(double originalValue)
        {
            return originalValue;
        }

        public virtual double FromScale(double value)
        {
            return value;
        }

        /// <summary>
        /// ToScale and FromScale under the names the tools and renderers use.
        /// </summary>
        public double Convert(double originalValue) { return ToScale(originalValue); }
        public double FromLinear(double originalValue) { return ToScale(originalValue); }
        public double BackConvert(double value) { return FromScale(value); }
        public double ConvertTo(double originalValue) { return ToScale(originalValue); }
        public double CalculatePhantomFrontedValue(double originalValue) { return ToScale(originalValue); }
        public double toScale(double originalValue) { return ToScale(originalValue); }
        public double Value(double originalValue) { return ToScale(originalValue); }
        public double Forward(double originalValue) { return ToScale(originalValue); }
        public double GetScaledValue(double originalValue) { return ToScale(originalValue); }
        public double ToDisplay(double originalValue) { return ToScale(originalValue); }
        public double SeriesValue(double originalValue) { return ToScale(originalValue); }
        public double FromPrice(double originalValue) { return ToScale(originalValue); }
        public double __n4cd32d07bbc7153f194c1531(double originalValue) { return ToScale(originalValue); }
        public double Reverse(double value) { return FromScale(value); }
        public double ToPrice(double value) { return FromScale(value); }
        public double Back(double value) { return FromScale(value); }
        public double getPriceAt(double value) { return FromScale(value); }
        public double CalculateOrig(double value) { return FromScale(value); }
        public double __n028eb6a04815935da14a7fbf(double value) { return FromScale(value); }
        public double ConvertBack(double value) { return FromScale(value); }
        public double Transform(double originalValue) { return ToScale(originalValue); }
        public double InverseTransform(double value) { return FromScale(value); }
        public double Revert(double value) { return FromScale(value); }
        public double fromScale(double value) { return FromScale(value); }

        /// <summary>
        /// The value as the scale shows it (ToScale).
        /// </summary>
        public double ToDisplayValue(double originalValue)
        {
            return ToScale(originalValue);
        }


        /// <summary>
        /// Converts a value from the scale of the first converter to the scale of the second one.
        /// A null converter stands for the plain scale.
        /// </summary>
        /// <param name="value">value for convertion</param>
        /// <param name="converter1">converter1</param>
        /// <param name="converter2">converter2</param>
        /// <returns>new convertion value</returns>
        public static double ChainConvert(double value, ValueConverter converter1, ValueConverter converter2)
        {
            // This also covers both converters being null, and the same instance on both sides.
            if (converter1 == converter2)
            {
                return value;
            }

            // Converts into plain values first, then into the target scale.
            double v = value;
            if (converter1 != null)
            {
                v = converter1.FromScale(value);
            }

            if (converter2 != null)
            {
                return converter2.ToScale(v);
            }

            return v;
        }
    }
}
