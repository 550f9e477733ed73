/*
 * Plain data holders: a sampled colour paired with the ColorChangedHandler that owns it, and an
 * HSB triple stored as doubles.
 */
using System.Drawing;

namespace AdvancedControls {
    public class ColorEntry {
        public Color SampledColor;
        public ColorChangedHandler Owner;
    }

    internal struct HsbColor {
        public double Hue;
        public double Saturation;
        public double Brightness;

        /// <summary>
        /// The parameters shadow the fields, so this. is needed to assign them.
        /// </summary>
        public HsbColor(double Hue, double Saturation, double Brightness) {
            this.Hue = Hue;
            this.Saturation = Saturation;
            this.Brightness = Brightness;
        }

        public override string ToString() {
            return $"Hue: {Hue}, saturation: {Saturation}, brightness: {Brightness}";
        }
    }
}
