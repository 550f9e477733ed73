using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The drawings' distance and intersection tests under the names they call them; the
    /// computations are DistanceMath's.
    /// </summary>
    public static class GeometryHelper
    {
        public static double DistanceToSegment(PointF p0, PointF p1, int x, int y) { return DistanceMath.DistanceToSegment(Point.Round(p0), Point.Round(p1), x, y); }
    }
}
