using System.Drawing;
using System.Drawing.Drawing2D;

namespace Docking2
{
    /// <summary>A gradient fill with its direction and the colour of the text on it.</summary>
    public class ColorSet : ColorPair
    {
        public Color TextColor { get; set; }

        public LinearGradientMode GradientMode { get; set; } = LinearGradientMode.Horizontal;
    }
}
