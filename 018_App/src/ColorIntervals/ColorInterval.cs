/*
 * Holds one value range of a color scale: left and right borders fixed at construction, a pair of
 * colors that can be reassigned later, and a selection flag. Equality compares only the two
 * borders, so an interval rebuilt from new data matches an old one with the same bounds whatever
 * its colors or selection; ColorIntervalCollection relies on this to decide whether a rebuild
 * changed anything. Each property carries the JSON name it is serialized under.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;

namespace ColorIntervals
{
    internal sealed class ColorInterval : IEquatable<ColorInterval>
    {
        private readonly double leftBorder;
        private readonly double rightBorder;
        private Color leftColor;
        private Color rightColor;
        private bool isSelected;
        [JsonProperty("LeftBorder")]
        public double LeftBorder
        {
            get
            {
                return leftBorder;
            }
        }
        [JsonProperty("RightBorder")]
        public double RightBorder
        {
            get
            {
                return rightBorder;
            }
        }
        [JsonProperty("LeftColor")]
        public Color LeftColor
        {
            get
            {
                return leftColor;
            }
            set
            {
                leftColor = value;
            }
        }
        [JsonProperty("RigthColor")]
        public Color RightColor
        {
            get
            {
                return rightColor;
            }
            set
            {
                rightColor = value;
            }
        }
        [JsonProperty("IsSelected")]
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }
        [JsonProperty("Text")]
        public string Text
        {
            get
            {
                // Treats LeftBorder as a percentage and formats it as a percent with two decimals:
                // a border of 2.5 becomes 0.025, shown as 2.50%, with symbol and separators taken
                // from the current culture.
                return (LeftBorder / 100.0).ToString("P2");
            }
        }
        public ColorInterval(double leftBorder, double rightBorder)
        {
            this.leftBorder = leftBorder;
            this.rightBorder = rightBorder;
        }
        public override string ToString()
        {
            return string.Format("{0}:{1} - {2}:{3}", LeftBorder, LeftColor, RightBorder, RightColor);
        }
        /// <summary>
        /// Borders are compared with exact double equality, so two values that differ only by
        /// rounding count as different intervals.
        /// </summary>
        public bool Equals(ColorInterval other)
        {
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            if (LeftBorder == other.LeftBorder)
            {
                return RightBorder == other.RightBorder;
            }
            return false;
        }
    }
}
