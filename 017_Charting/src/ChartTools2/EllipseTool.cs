/*
 * An ellipse from three points: points 0 and 1 end one axis and point 2 sits off the midpoint of
 * that axis, with 80 more points reserved beyond the three placed.
 */
using ChartTools;
using System;

namespace ChartTools2
{
    public class EllipseTool : ColoredDrawingTool
    {
        /// <summary>
        /// Half the 0–1 distance over the distance from the midpoint to point 2. The setter puts
        /// point 2 at distance |0–1| / (2·|value|) from the midpoint, so points (0,0) and (4,0)
        /// with value 2 give (2,1), and the getter then returns sqrt(16/1)/2 = 2.
        /// </summary>
        public double AspectRatio
        {
            get { return Math.Sqrt((Math.Pow(points[1][0] - points[0][0], 2) + Math.Pow(points[1][1] - points[0][1], 2)) / (Math.Pow(points[2][0] - (points[0][0] + points[1][0]) / 2d, 2) + Math.Pow(points[2][1] - (points[0][1] + points[1][1]) / 2d, 2))) / 2; }
            set
            {
                double dx = points[1][0] - points[0][0];
                double dy = points[1][1] - points[0][1];
                // Offset along the perpendicular (-dy, dx), oriented so that its y component is not negative.
                double rdy = Math.Abs(dx) / (2 * Math.Abs(value));
                double rdx = (dx < 0 ? dy : -dy) / (2 * Math.Abs(value));
                points[2][0] = rdx + (points[0][0] + points[1][0]) / 2;
                points[2][1] = rdy + (points[0][1] + points[1][1]) / 2;
            }
        }

        public EllipseTool() : base()
        {
            this.toolType = com.TalnoNor.Trading.cache.Tools.DataCacheToolToolType.Ellipse;
            this.AllocatePoints(84);
        }

        public override int MinPointsCount => 3;

        public override int MaxPointsCount => 3;

        public override int AdditionalPointsCount => 80;
    }
}
