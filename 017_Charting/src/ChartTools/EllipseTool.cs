/*
 * Defines an ellipse tool placed with three points plus 80 additional points. AspectRatio links
 * the spacing of points 0 and 1 to the distance of point 2 from their midpoint.
 */
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using static System.Math;

namespace ChartTools
{
    public class EllipseTool : ColoredBackgroundTool
    {
        public double AspectRatio
        {
            get
            {
                // The getter divides the length from point 0 to point 1 by the distance from point
                // 2 to their midpoint, then halves the result; for example, points (0,0), (4,0)
                // and (2,1) give sqrt(16/1)/2 = 2.
                return Sqrt((Pow(anchorPoints[1][0] - anchorPoints[0][0], 2.0) + Pow(anchorPoints[1][1] - anchorPoints[0][1], 2.0)) / (Pow(anchorPoints[2][0] - (anchorPoints[0][0] + anchorPoints[1][0]) / 2.0, 2.0) + Pow(anchorPoints[2][1] - (anchorPoints[0][1] + anchorPoints[1][1]) / 2.0, 2.0))) / 2.0;
            }
            set
            {
                // The setter moves point 2 along the perpendicular through the midpoint of points
                // 0 and 1, to a distance of their length divided by twice the value, so the getter
                // returns that value. For example, (0,0), (4,0) and a value of 2 give num3 = 1 and
                // num4 = 0, which puts point 2 at (2,1).
                double num = anchorPoints[1][0] - anchorPoints[0][0];
                double num2 = anchorPoints[1][1] - anchorPoints[0][1];
                double num3 = Sqrt((num * num + num2 * num2) / (4.0 * value * value * (1.0 + num2 * num2 / num / num)));
                double num4 = (0.0 - num2) * num3 / num;
                anchorPoints[2][0] = num4 + (anchorPoints[0][0] + anchorPoints[1][0]) / 2.0;
                // num3 is never negative, so point 2 always lands at a positive y offset from the
                // midpoint.
                anchorPoints[2][1] = num3 + (anchorPoints[0][1] + anchorPoints[1][1]) / 2.0;
            }
        }

        public EllipseTool()
        {
            ToolType = DataCacheToolToolType.Ellipse;
            AllocatePoints(84);
        }

        public override int MinPointsCount => 3;

        public override int MaxPointsCount => 3;

        public override int AdditionalPointsCount => 80;
    }
}
