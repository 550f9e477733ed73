using System.Drawing;

namespace Resources
{
    /// <summary>
    /// The three colours of a colour gradient (minimum, middle, maximum), edited and stored as one setting:
    /// the heatmap's symbol cells run from the minimum to the maximum colour through the middle one.
    /// A set is not changed after it is made; an edit builds a new one.
    /// </summary>
    public class CellColorSet
    {
        public CellColorSet(Color minColor, Color midColor, Color maxColor)
        {
            MinColor = minColor;
            MidColor = midColor;
            MaxColor = maxColor;
        }

        public Color MinColor { get; }

        public Color MidColor { get; }

        public Color MaxColor { get; }

    }
}
