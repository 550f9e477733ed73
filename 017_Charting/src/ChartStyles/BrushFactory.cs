using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// New brushes for colours the caller owns and disposes.
    /// </summary>
    public static class BrushFactory
    {
        public static SolidBrush CreateSolidBrush(Color color)
        {
            return new SolidBrush(color);
        }
    }
}
