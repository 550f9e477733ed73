/*
 * Clamps an integer into an inclusive range: with 0 and 255, 300 gives 255 and -4 gives 0.
 */
namespace App.Shared
{
    public static class IntExtensions
    {
        public static int ClampToRange(this int value, int minValue, int maxValue)
        {
            if (value < minValue)
                return minValue;
            if (value > maxValue)
                return maxValue;

            return value;
        }
    }
}
