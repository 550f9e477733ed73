using System.Drawing;

namespace Assets
{
    public static class Shapes
    {
        public static void FillRoundRect(Graphics gr, Brush brush, Rectangle rect, int radius)
        {
            GraphicsUtils.FillRoundedRectangle(gr, brush, rect, radius);
        }
    }
}
