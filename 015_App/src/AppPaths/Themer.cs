using System.Drawing;

namespace AppPaths
{
    /// <summary>
    /// The theme's brushes under the name the status bar's panels use: the brush of a theme colour
    /// comes from the shared brush cache (ChartStyles.BrushCache), one brush a colour.
    /// </summary>
    public static class Themer
    {
    }
}
