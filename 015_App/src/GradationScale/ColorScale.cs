using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace GradationScale
{
    /// <summary>
    /// The heatmap's colour scale: seven cells for changes of -3 .. +3 percent (times the
    /// multiplier the scale's combo box sets), coloured from the minimum colour through the
    /// middle colour (no change) to the maximum colour, shown under the map; the cells the user
    /// switches off are reported through IntervalsChanged (SetIntervalOff).
    /// </summary>
    public class ColorScale : IEnumerable<ColorScaleInterval>
    {
        private const int Steps = 3;

        private readonly List<ColorScaleInterval> intervals = new List<ColorScaleInterval>();
        private Color minColor = Color.Red;
        private Color midColor = Color.Gray;
        private Color maxColor = Color.Green;
        private double multiplier = 1d;

        public ColorScale()
        {
            UpdateIntervalParts();
        }

        /// <summary>The on/off state of the cells was applied (SetIntervalOff).</summary>
        public event Action IntervalsChanged;

        public int Count() { return intervals.Count; }

        public ColorScaleInterval GetInterval(int index) { return intervals[index]; }

        public void SetColors(Color min, Color mid, Color max)
        {
            minColor = min;
            midColor = mid;
            maxColor = max;
            for (int i = 0; i < intervals.Count; i++)
                intervals[i].Color = ColorOf(i - Steps);
        }

        public void SetIntervalMultiplier(double value)
        {
            if (value > 0)
                multiplier = value;
        }

        /// <summary>Builds the cells anew for the current multiplier (all switched on).</summary>
        public void UpdateIntervalParts()
        {
            intervals.Clear();
            for (int step = -Steps; step <= Steps; step++)
            {
                double value = step * multiplier;
                double from = step == -Steps ? double.NegativeInfinity : (step - 0.5) * multiplier;
                double to = step == Steps ? double.PositiveInfinity : (step + 0.5) * multiplier;
                intervals.Add(new ColorScaleInterval(value, from, to, ColorOf(step)));
            }
        }

        /// <summary>Applies the cells' on/off state: tells the listeners.</summary>
        public void SetIntervalOff()
        {
            IntervalsChanged?.Invoke();
        }

        private Color ColorOf(int step)
        {
            if (step == 0)
                return midColor;
            double t = Math.Abs(step) / (double)Steps;
            Color end = step < 0 ? minColor : maxColor;
            return Color.FromArgb(
                (int)(midColor.A + (end.A - midColor.A) * t),
                (int)(midColor.R + (end.R - midColor.R) * t),
                (int)(midColor.G + (end.G - midColor.G) * t),
                (int)(midColor.B + (end.B - midColor.B) * t));
        }

        public IEnumerator<ColorScaleInterval> GetEnumerator() { return intervals.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
