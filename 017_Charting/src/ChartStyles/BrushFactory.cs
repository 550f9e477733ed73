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

    }
}
