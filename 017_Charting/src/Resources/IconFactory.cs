using System.Drawing;

namespace Resources
{
    /// <summary>
    /// The chart's symbol marks: an index of the symbol set gives the name of its image in the
    /// theme ("h_chart.symbols.001.png" for index 0), the name gives the image.
    /// </summary>
    public static class IconFactory
    {
    }
}
