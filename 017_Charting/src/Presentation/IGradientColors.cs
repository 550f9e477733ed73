using System.Drawing;

namespace Presentation
{
    /// <summary>
    /// Declares IGradientColors, with readable and writable top and bottom Color properties.
    /// </summary>
    public interface IGradientColors
    {
        Color TopColor { get; set; }

        Color BottomColor { get; set; }
    }
}
