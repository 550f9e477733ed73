/*
 * Static geometry helpers with no state. They measure a point's distance to an unbounded line, to
 * a segment and to another point, each in plain or squared form, for int arrays read as [x, y],
 * Point and PointF. They also intersect a line with an ellipse, a rectangle's edges or another
 * line. The segment distances pick the nearer endpoint or fall back to the line distance, and
 * SegmentCrossesRectangle builds on LinesIntersect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Charting
{
    public class DistanceMath
    {
        #region Distance metrics

        #region Point-to-line

            #region distance

            /// <summary>
            /// (a, b) is a normal to the line through p1 and p2, so the dot product of the normal
            /// with (x, y) - p1, divided by the normal's length, gives the distance. Example: p1
            /// (0,0), p2 (4,0) and point (1,3) give a 0, b -4 and |-12| / 4 = 3. When p1 equals p2,
            /// the result is NaN (0/0).
            /// </summary>
            public static double DistanceToLine(int[] p1, int[] p2, int x, int y)
            {
                double a = p2[1] - p1[1];
                double b = -(p2[0] - p1[0]);
                return Math.Abs(a * (x - p1[0]) + b * (y - p1[1])) / Math.Sqrt(a * a + b * b);
            }

            public static double DistanceToLine(Point p1, Point p2, int x, int y)
            {
                double a = p2.Y - p1.Y;
                double b = -(p2.X - p1.X);
                return Math.Abs(a * (x - p1.X) + b * (y - p1.Y)) / Math.Sqrt(a * a + b * b);
            }

            #endregion


            #region squared distance

            /// <summary>
            /// Returns the square of the line distance without taking a square root, so points rank
            /// the same as under DistanceToLine; coincident p1 and p2 give NaN.
            /// </summary>
            public static double SquaredDistanceToLine(int[] p1, int[] p2, int x, int y)
            {
                double a = p2[1] - p1[1];
                double b = -(p2[0] - p1[0]);
                double temp = a * (x - p1[0]) + b * (y - p1[1]);
                return temp * temp / Math.Abs(a * a + b * b);
            }

            public static double SquaredDistanceToLine(Point p1, Point p2, int x, int y)
            {
                double a = p2.Y - p1.Y;
                double b = -(p2.X - p1.X);
                double temp = a * (x - p1.X) + b * (y - p1.Y);
                return temp * temp / Math.Abs(a * a + b * b);
            }

            /// <summary>
            /// PointF overload: the differences are taken in float and then squared in double.
            /// </summary>
            public static double SquaredDistanceToLine(PointF p1, PointF p2, int x, int y)
            {
                double a = p2.Y - p1.Y;
                double b = -(p2.X - p1.X);
                double temp = a * (x - p1.X) + b * (y - p1.Y);
                return temp * temp / Math.Abs(a * a + b * b);
            }

            #endregion

        #endregion


        #region Point-to-segment and point-to-point

            #region distance

            /// <summary>
            /// p1p0 is the dot product of the segment vector with the point's offset from p0. At or
            /// below zero, the nearest point is p0. At or above the squared segment length, it is
            /// p1. Otherwise the perpendicular line distance applies. Example: with p0 (0,0) and p1
            /// (4,0), the point (6,3) gives a dot product of 24, which is at least 16, so the
            /// result is sqrt(4 + 9), about 3.61; the point (2,3) gives 8, so the result is 3.
            /// </summary>
            public static double DistanceToSegment(int[] p0, int[] p1, int x, int y) 
            {
                double xpx0 = x - p0[0];
                double ypy0 = y - p0[1];
                double p1p0 = (p1[0] - p0[0]) * xpx0 + (p1[1] - p0[1]) * ypy0;
                // A zero-length segment makes the dot product 0, so it returns the distance to p0
                // here and never reaches the NaN of DistanceToLine.
                if (p1p0 <= 0)
                {
                    return Math.Sqrt(xpx0 * xpx0 + ypy0 * ypy0);
                }

                if ((double)(p1[0] - p0[0]) * (p1[0] - p0[0]) + (double)(p1[1] - p0[1]) * (p1[1] - p0[1]) <= p1p0)
                {
                    return Math.Sqrt((double)(x - p1[0]) * (x - p1[0]) + (double)(y - p1[1]) * (y - p1[1]));
                }

                return DistanceToLine(p0, p1, x, y);
            }

            public static double DistanceToSegment(Point p0, Point p1, int x, int y)
            {
                double xpx0 = x - p0.X;
                double ypy0 = y - p0.Y;
                double p1p0 = (p1.X - p0.X) * xpx0 + (p1.Y - p0.Y) * ypy0;
                if (p1p0 <= 0)
                {
                    return Math.Sqrt(xpx0 * xpx0 + ypy0 * ypy0);
                }

                if ((double)(p1.X - p0.X) * (p1.X - p0.X) + (double)(p1.Y - p0.Y) * (p1.Y - p0.Y) <= p1p0)
                {
                    return Math.Sqrt((double)(x - p1.X) * (x - p1.X) + (double)(y - p1.Y) * (y - p1.Y));
                }

                return DistanceToLine(p0, p1, x, y);
            }

            #endregion

            #region squared distance

            /// <summary>
            /// Uses the same three cases as DistanceToSegment but returns squared distances, so no
            /// path takes a square root.
            /// </summary>
            public static double SquaredDistanceToSegment(int[] p0, int[] p1, int x, int y)
            {
                double xpx0 = x - p0[0];
                double ypy0 = y - p0[1];
                double p1p0 = (p1[0] - p0[0]) * xpx0 + (p1[1] - p0[1]) * ypy0;
                if (p1p0 <= 0)
                {
                    return xpx0 * xpx0 + ypy0 * ypy0;
                }

                if ((double)(p1[0] - p0[0]) * (p1[0] - p0[0]) + (double)(p1[1] - p0[1]) * (p1[1] - p0[1]) <= p1p0)
                {
                    return (double)(x - p1[0]) * (x - p1[0]) + (double)(y - p1[1]) * (y - p1[1]);
                }

                return SquaredDistanceToLine(p0, p1, x, y);
            }

            public static double SquaredDistanceToSegment(Point p0, Point p1, int x, int y)
            {
                double xpx0 = x - p0.X;
                double ypy0 = y - p0.Y;
                double p1p0 = (p1.X - p0.X) * xpx0 + (p1.Y - p0.Y) * ypy0;
                if (p1p0 <= 0)
                {
                    return xpx0 * xpx0 + ypy0 * ypy0;
                }

                if ((double)(p1.X - p0.X) * (p1.X - p0.X) + (double)(p1.Y - p0.Y) * (p1.Y - p0.Y) <= p1p0)
                {
                    return (double)(x - p1.X) * (x - p1.X) + (double)(y - p1.Y) * (y - p1.Y);
                }

                return SquaredDistanceToLine(p0, p1, x, y);
            }

            public static double SquaredDistanceToSegment(PointF p0, PointF p1, int x, int y)
            {
                double xpx0 = x - p0.X;
                double ypy0 = y - p0.Y;
                double p1p0 = (p1.X - p0.X) * xpx0 + (p1.Y - p0.Y) * ypy0;
                if (p1p0 <= 0)
                {
                    return xpx0 * xpx0 + ypy0 * ypy0;
                }

                if ((double)(p1.X - p0.X) * (p1.X - p0.X) + (double)(p1.Y - p0.Y) * (p1.Y - p0.Y) <= p1p0)
                {
                    return (double)(x - p1.X) * (x - p1.X) + (double)(y - p1.Y) * (y - p1.Y);
                }

                return SquaredDistanceToLine(p0, p1, x, y);
            }
            #endregion

            #region point-to-point distance

            /// <summary>
            /// Euclidean distance between two Points; swapping the arguments gives the same result.
            /// </summary>
            public static double Distance(Point p1, Point p2)
            {
                double dy = p1.Y - p2.Y;
                double dx = p1.X - p2.X;
                return Math.Sqrt(dy * dy + dx * dx);
            }

            #endregion

        #endregion

        #endregion

        #region Intersections

        #region Line-Ellipse intersection
        /// <summary>
        /// Intersects the line through pt1 and pt2 with the ellipse inscribed in rect. The line is
        /// shifted so that the ellipse centre is the origin and written as pt1 + t(pt2 - pt1).
        /// Substituting it into x^2/a^2 + y^2/b^2 = 1 gives A t^2 + B t + C = 0, and each real root
        /// becomes a point shifted back. Example: rect (0,0,4,2) and the line (0,1)-(4,1) give A 4,
        /// B -4 and C 0, so the roots are 1 and 0 and the points are (4,1) and (0,1).
        /// </summary>
        public static PointF[] IntersectLineWithEllipse(RectangleF rect, PointF pt1, PointF pt2, bool segment_only)
        {
            // A flat ellipse or a zero-length line yields an empty array; otherwise A would be
            // zero and the roots would divide by it.
            if (rect.Width == 0 || rect.Height == 0 || pt1.X == pt2.X && pt1.Y == pt2.Y)
            {
                return new PointF[] { };
            }
            // A negative width or height is flipped so that the rectangle spans from its other
            // edge; rect is a struct copy, so the caller's value does not change.
            if (rect.Width < 0) { rect.X = rect.Right; rect.Width = -rect.Width; }
            if (rect.Height < 0) { rect.Y = rect.Bottom; rect.Height = -rect.Height; }
            float ox = rect.Left + rect.Width / 2.0f;
            float _oy = rect.Top + rect.Height / 2.0f;
            pt1.X -= ox;
            pt1.Y -= _oy;
            pt2.X -= ox;
            pt2.Y -= _oy;
            float a = rect.Width / 2.0f, b = rect.Height / 2.0f;
            float A = (pt2.X - pt1.X) * (pt2.X - pt1.X) / a / a + (pt2.Y - pt1.Y) * (pt2.Y - pt1.Y) / b / b;
            float B = 2.0f * pt1.X * (pt2.X - pt1.X) / a / a + 2.0f * pt1.Y * (pt2.Y - pt1.Y) / b / b;
            float C = pt1.X * pt1.X / a / a + pt1.Y * pt1.Y / b / b - 1.0f;
            List<float> ts = new List<float>();

            float D = B * B - 4 * A * C;
            // Tangency counts only when D is exactly zero; a negative D leaves ts empty, so no
            // points are returned.
            if (D == 0)
            {
                ts.Add(-B / 2 / A);
            }
            else if (D > 0)
            {
                // A is positive here, so the + root is the larger t and the point farther along
                // pt1 -> pt2 comes first.
                ts.Add((float)((-B + Math.Sqrt(D)) / 2.0 / A));
                ts.Add((float)((-B - Math.Sqrt(D)) / 2.0 / A));
            }


            List<PointF> pts = new List<PointF>();
            foreach (float t in ts)
            {
                // With segment_only set, only roots from pt1 (t 0) to pt2 (t 1) are kept,
                // endpoints included.
                if (!segment_only || t >= 0.0f && t <= 1.0f)
                {
                    float x2 = pt1.X + (pt2.X - pt1.X) * t + ox;
                    float y2 = pt1.Y + (pt2.Y - pt1.Y) * t + _oy;
                    pts.Add(new PointF(x2, y2));
                }
            }
            return pts.ToArray();
        }
        #endregion

        #region Line-Rectangle intersection

        /// <summary>
        /// Passes p1 and p2 as the first pair to LinesIntersect against the edges at r.Top,
        /// r.Right, r.Bottom and r.Left; the non-short-circuit | evaluates all four calls and is
        /// true if any one is.
        /// </summary>
        public static bool SegmentCrossesRectangle(Point p1, Point p2, Rectangle r)
        {
            bool r1 = LinesIntersect(p1, p2, new Point(r.X, r.Y), new Point(r.X + r.Width, r.Y));
            bool r2 = LinesIntersect(p1, p2, new Point(r.X + r.Width, r.Y), new Point(r.X + r.Width, r.Y + r.Height));
            bool r3 = LinesIntersect(p1, p2, new Point(r.X + r.Width, r.Y + r.Height), new Point(r.X, r.Y + r.Height));
            bool r4 = LinesIntersect(p1, p2, new Point(r.X, r.Y + r.Height), new Point(r.X, r.Y));

            return r1 | r2 | r3 | r4;
        }

        /// <summary>
        /// Writes each pair as a1 x + a2 y + a3 = 0 and solves the two equations by Cramer's rule,
        /// with det as the denominator. Only the second pair's bounding box limits the result,
        /// edges included, so the first pair acts as an unbounded line. Example: (0,0)-(2,2)
        /// against (0,2)-(2,0) gives det -8 and the point (1,1), which lies inside the box, so the
        /// result is true.
        /// </summary>
        public static bool LinesIntersect(Point l1p1, Point l1p2, Point ls2p1, Point ls2p2)
        {
            int a1 = l1p1.Y - l1p2.Y;
            int a2 = l1p2.X - l1p1.X;
            int a3 = l1p1.X * l1p2.Y - l1p2.X * l1p1.Y;

            int b1 = ls2p1.Y - ls2p2.Y;
            int b2 = ls2p2.X - ls2p1.X;
            int b3 = ls2p1.X * ls2p2.Y - ls2p2.X * ls2p1.Y;

            // This is the denominator in the 2 resulting equations for x and y.
            double det = a1 * b2 - b1 * a2;
            // Parallel or collinear lines give det zero and count as not intersecting, even when
            // they overlap.
            if (det == 0)
            {
                return false;
            }

            int minX = ls2p1.X < ls2p2.X ? ls2p1.X : ls2p2.X;
            int maxX = ls2p2.X > ls2p1.X ? ls2p2.X : ls2p1.X;
            int minY = ls2p1.Y < ls2p2.Y ? ls2p1.Y : ls2p2.Y;
            int maxY = ls2p2.Y > ls2p1.Y ? ls2p2.Y : ls2p1.Y;
            double x = (a2 * (double)b3 - b2 * (double)a3) / det;
            double y = (a3 * (double)b1 - b3 * (double)a1) / det;

            return x >= minX && x <= maxX && y >= minY && y <= maxY;
        }

        #endregion

        #region Intersetion of 2 lines
        //Find the point of intersection between
        //the lines p1 --> p2 and p3 --> p4.
        public static bool TryGetIntersection(PointF p1, PointF p2, PointF p3, PointF p4,
            out PointF intersection)
        {
            // Get the segments' parameters.
            float dx12 = p2.X - p1.X;
            float dy12 = p2.Y - p1.Y;
            float dx34 = p4.X - p3.X;
            float dy34 = p4.Y - p3.Y;

            // Solve for t1 and t2
            float denominator = (dy12 * dx34 - dx12 * dy34);

            // t1 places the crossing along p1 -> p2 and t2 along p3 -> p4, and t2 divides by the
            // same determinant with its sign flipped. Example: p1 (0,0), p2 (2,0), p3 (1,-1) and
            // p4 (1,1) give a denominator of -4, t1 0.5 and t2 0.5, so the point is (1,0) and the
            // result is true.
            float t1 =
                ((p1.X - p3.X) * dy34 + (p3.Y - p1.Y) * dx34)
                    / denominator;
            // Collinear lines make both the numerator and the denominator zero, so t1 is NaN
            // rather than infinity and passes this test; the NaN comparisons below then return
            // false with a NaN point.
            if (float.IsInfinity(t1))
            {
                // The lines are parallel (or close enough to it).
                intersection = new PointF(float.NaN, float.NaN);
                return false;
            }
            float t2 =
                ((p3.X - p1.X) * dy12 + (p1.Y - p3.Y) * dx12)
                    / -denominator;

            // Find the point of intersection.
            intersection = new PointF(p1.X + dx12 * t1, p1.Y + dy12 * t1);

            // The segments intersect if t1 and t2 are between 0 and 1.
            bool retval = ((t1 >= 0) && (t1 <= 1) && (t2 >= 0) && (t2 <= 1));

            // When the result is false but t1 is finite, the out value still holds the crossing of
            // the unbounded lines, which lies outside at least one segment.
            return retval;
        }
        #endregion

        #endregion
    }
}
