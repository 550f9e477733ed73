using System.Drawing;

namespace GradationScale
{
    /// <summary>
    /// One cell of the heatmap's colour scale: the change (percent) it stands for, its label, its
    /// colour, and whether the tiles in its range are shown (on) or greyed out (off).
    /// </summary>
    public class ColorScaleInterval
    {
        private bool on = true;

        public ColorScaleInterval(double value, double from, double to, Color color)
        {
            Value = value;
            From = from;
            To = to;
            Color = color;
        }

        /// <summary>The change the cell stands for, and the range of changes it covers.</summary>
        public double Value { get; }
        public double From { get; }
        public double To { get; }
        public Color Color { get; internal set; }

        public string GetText()
        {
            return (Value > 0 ? "+" : string.Empty) + Value.ToString("0.##") + "%";
        }

        public bool IsOn() { return on; }

        public void Change(bool isOn) { on = isOn; }
    }
}
