using System.Drawing;

namespace Charting
{
    /// <summary>
    /// A segment between two screen points (ChartDrawing.ClipSegmentToRectangle).
    /// </summary>
    public class LineSegment
    {
        public LineSegment(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point StartPoint { get; }
        public Point EndPoint { get; }
    }
}
