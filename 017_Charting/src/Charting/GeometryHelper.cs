using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The drawings' distance and intersection tests under the names they call them; the
    /// computations are DistanceMath's.
    /// </summary>
    public static class GeometryHelper
    {
        public static double DistanceToSegment(int[] p0, int[] p1, int x, int y) { return DistanceMath.DistanceToSegment(p0, p1, x, y); }
        public static double DistanceToSegment(Point p0, Point p1, int x, int y) { return DistanceMath.DistanceToSegment(p0, p1, x, y); }
        public static double DistanceToSegment(PointF p0, PointF p1, int x, int y) { return DistanceMath.DistanceToSegment(Point.Round(p0), Point.Round(p1), x, y); }
        public static double DistanceToLine(int[] p1, int[] p2, int x, int y) { return DistanceMath.DistanceToLine(p1, p2, x, y); }
        public static double DistanceToLine(Point p1, Point p2, int x, int y) { return DistanceMath.DistanceToLine(p1, p2, x, y); }
        public static double PointLineDistance(Point p1, Point p2, int x, int y) { return DistanceMath.DistanceToLine(p1, p2, x, y); }
        public static double PointLineDistance(int[] p1, int[] p2, int x, int y) { return DistanceMath.DistanceToLine(p1, p2, x, y); }

        /// <summary>
        /// Distance from (x, y) to the segment p0-p1 (hashed name of DistanceToSegment).
        /// </summary>
        public static double fzu(int[] p0, int[] p1, int x, int y) { return DistanceMath.DistanceToSegment(p0, p1, x, y); }

        public static double DistanceBtwTwoPoints(Point p1, Point p2) { return DistanceMath.Distance(p1, p2); }
        public static double distance(Point p1, Point p2) { return DistanceMath.Distance(p1, p2); }
        public static double fzy(Point p1, Point p2) { return DistanceMath.Distance(p1, p2); }

        public static bool SegmentIntersectsRectangle(Point p1, Point p2, Rectangle r) { return DistanceMath.SegmentCrossesRectangle(p1, p2, r); }

        public static PointF[] GetIntersectionPoints(RectangleF rect, PointF pt1, PointF pt2, bool segmentOnly) { return DistanceMath.IntersectLineWithEllipse(rect, pt1, pt2, segmentOnly); }
        public static PointF[] GetIntersections(RectangleF rect, PointF pt1, PointF pt2, bool segmentOnly) { return DistanceMath.IntersectLineWithEllipse(rect, pt1, pt2, segmentOnly); }
        public static PointF[] fzz(RectangleF rect, PointF pt1, PointF pt2, bool segmentOnly) { return DistanceMath.IntersectLineWithEllipse(rect, pt1, pt2, segmentOnly); }

        public static bool TryGetIntersection(PointF p1, PointF p2, PointF p3, PointF p4, out PointF intersection) { return DistanceMath.TryGetIntersection(p1, p2, p3, p4, out intersection); }
        public static bool gac(PointF p1, PointF p2, PointF p3, PointF p4, out PointF intersection) { return DistanceMath.TryGetIntersection(p1, p2, p3, p4, out intersection); }
    }
}
