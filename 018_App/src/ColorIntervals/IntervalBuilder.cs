/*
 * Splits the range of ratios found in a set of items into equal-width intervals and paints them
 * with a stepped gradient between two colors. Null items and items whose Ratio is NaN are dropped
 * first, the number of intervals grows with the base-2 logarithm of how many remain, and borders
 * are computed in decimal before being stored as doubles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ColorIntervals
{
    internal class IntervalBuilder
    {
        public List<ColorInterval> BuildIntervals<T>(List<T> items, Color decreaseColor, Color increaseColor) where T : IRatioProvider
        {
            List<T> validItems = items.Where(x => IsValidItem(x)).ToList();
            if (validItems.Count == 0)
            {
                return new List<ColorInterval>();
            }
            // One plus the floor of log2 of the item count: 1 item gives 1 interval, 5 give 3, 12
            // give 4.
            int intervalCount = GetIntervalCount(validItems.Count);
            double max = validItems.Max((T x) => x.Ratio);
            double min = validItems.Min((T x) => x.Ratio);
            // Example: min -2, max 4 and 3 intervals give a step of 2 and intervals -2..0, 0..2,
            // 2..4. When every ratio is equal the step is 0 and every interval has equal left and
            // right borders.
            decimal step = ((decimal)max - (decimal)min) / intervalCount;
            decimal border = (decimal)min;
            List<ColorInterval> list = new List<ColorInterval>();
            for (int i = 0; i < intervalCount; i++)
            {
                decimal left = border;
                border = left + step;
                list.Add(new ColorInterval((double)left, (double)border));
            }
            ApplyColors(list, decreaseColor, increaseColor);
            return list;
        }
        /// <summary>
        /// Each channel's step is the integer difference divided by the count, truncated toward
        /// zero, and each interval's right color becomes the next interval's left color. With the
        /// default colors and 3 intervals, red steps by -71 (213, 142, 71, 0) and green by 46 (0,
        /// 46, 92, 138), so the last color can stop short of increaseColor; since truncated steps
        /// never pass the end value, channels stay within 0 to 255. Every color after the first is
        /// created fully opaque.
        /// </summary>
        public void ApplyColors(List<ColorInterval> partialIntervals, Color decreaseColor, Color increaseColor)
        {
            int count = partialIntervals.Count;
            if (count == 0)
            {
                return;
            }
            int startRed = decreaseColor.R;
            int startGreen = decreaseColor.G;
            int startBlue = decreaseColor.B;
            int endRed = increaseColor.R;
            int endGreen = increaseColor.G;
            int endBlue = increaseColor.B;
            int stepRed = (endRed - startRed) / count;
            int stepGreen = (endGreen - startGreen) / count;
            int stepBlue = (endBlue - startBlue) / count;
            Color nextColor = decreaseColor;
            for (int i = 0; i < count; i++)
            {
                Color currentColor = nextColor;
                int red = currentColor.R + stepRed;
                int green = currentColor.G + stepGreen;
                int blue = currentColor.B + stepBlue;
                nextColor = Color.FromArgb(red, green, blue);
                partialIntervals[i].LeftColor = currentColor;
                partialIntervals[i].RightColor = nextColor;
            }
        }
        private int GetIntervalCount(int iteravalsCount)
        {
            return (int)(1.0 + Math.Floor(Math.Log(iteravalsCount, 2.0)));
        }
        private bool IsValid(IRatioProvider item)
        {
            return item != null && !double.IsNaN(item.Ratio);
        }
        private bool IsValidItem<T>(T x) where T : IRatioProvider
        {
            return IsValid(x);
        }
    }
}
