using System.Drawing;

namespace Docking2
{
    /// <summary>The two colours of a gradient fill.</summary>
    public class ColorPair
    {
        public Color StartColor { get; set; }

        public Color EndColor { get; set; }
    }
}
