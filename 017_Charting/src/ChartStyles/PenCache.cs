using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// The shared pen of a colour (see BrushCache).
    /// </summary>
    public static class PenCache
    {
        public static Pen GetPen(Color color) { return BrushCache.GetPen(color); }
    }
}
