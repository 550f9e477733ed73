using System.Drawing;

namespace Charting
{
    /// <summary>Where the chart's labels place an image of a given size inside a rectangle.</summary>
    public static class RectangleNames
    {
        extension(Rectangle rect)
        {
            /// <summary>The top-left point that centres an image of <paramref name="size"/> in the rectangle.</summary>
            public Point AdjustPositionToSize(Size size) => new Point(rect.X + (rect.Width - size.Width) / 2, rect.Y + (rect.Height - size.Height) / 2);
        }
    }
}
