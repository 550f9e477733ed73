/*
 * Maps values to their percent change from the inherited Reference (Reference 50 and value 60 give
 * 20), and FromScale inverts this; a zero Reference maps every value to 100.
 */
namespace Charting
{
    public class PercentConverter : ValueConverter // Percentage
    {
        public override double ToScale(double originalValue)
        {
            if (Reference == 0)
            {
                return 100;
            }

            return (originalValue - Reference) / Reference * 100d;
        }

        public override double FromScale(double value)
        {
            return value * Reference / 100d + Reference;
        }
    }
}
