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
