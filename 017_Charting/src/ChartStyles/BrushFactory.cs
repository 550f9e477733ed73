using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// New brushes and pens for colours the caller owns and disposes. The terminal's screens ask
    /// for the brush of a colour under several names (ToColor, FromColor, GetBrush ...), and for its
    /// pen as ToPen, CreatePen or GetPen.
    /// </summary>
    public static class BrushFactory
    {
        public static SolidBrush CreateSolidBrush(Color color)
        {
            return new SolidBrush(color);
        }

        public static Pen CreatePen(Color color, float width = 1f)
        {
            return new Pen(color, width);
        }

        public static Pen ToPen(Color color) { return CreatePen(color); }
        public static Pen GetPen(Color color) { return CreatePen(color); }
        public static Pen getPen(Color color) { return CreatePen(color); }
        public static Pen __n60f7f40d3deb6c735073f2e5(Color color) { return CreatePen(color); }
    }
}
