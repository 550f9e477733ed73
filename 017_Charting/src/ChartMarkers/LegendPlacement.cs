/*
 * Computes the legend's start point: the corner offset by the full margin for TopLeft, a fixed x
 * with a half-margin top for Top, and Point.Empty otherwise.
 */
using System;
using System.Drawing;
using Charting;

namespace ChartMarkers
{
    public class LegendPlacement : LegendRenderer
    {
        protected override Point FindStart(Graphics gr)
        {
            if (Position == LabelPosition.TopLeft)
                return new Point(Rectangle.X + LegendMargin.Width, Rectangle.Y + LegendMargin.Height);

            if (Position == LabelPosition.Top)
            {
                Rectangle area = Rectangle;
                Int32 dx = (Int32)(LegendMargin.Width / 2d);
                Int32 dy = (Int32)(LegendMargin.Height / 2d);
                area.Offset(dx, dy);
                area.Inflate(-dx, 0);
                // With a margin height of 10, y is Rectangle.Y + 5; x is always 85 px right of the
                // left edge.
                return new Point(Rectangle.X + 85, area.Top);
            }

            return Point.Empty;
        }
    }
}
