using System;

namespace Charting
{
    /// <summary>
    /// The least-squares line y = slope * x + intercept through a set of points {x, y, ...}, and
    /// the standard deviation of the points around it.
    /// </summary>
    public class LinearRegression
    {
        private readonly double slope;
        private readonly double intercept;
        private readonly double deviation;

        private LinearRegression(double slope, double intercept, double deviation)
        {
            this.slope = slope;
            this.intercept = intercept;
            this.deviation = deviation;
        }

        /// <summary>
        /// The line through the points (column 0 is x, column 1 is y); null when there are fewer
        /// than two points or all have the same x.
        /// </summary>
        public static LinearRegression Fit(double[][] points)
        {
            if (points == null || points.Length < 2)
                return null;
            double meanX = 0, meanY = 0;
            foreach (double[] p in points)
            {
                meanX += p[0];
                meanY += p[1];
            }
            meanX /= points.Length;
            meanY /= points.Length;
            double sxy = 0, sxx = 0;
            foreach (double[] p in points)
            {
                sxy += (p[0] - meanX) * (p[1] - meanY);
                sxx += (p[0] - meanX) * (p[0] - meanX);
            }
            if (sxx == 0)
                return null;
            double k = sxy / sxx;
            double b = meanY - k * meanX;
            double squares = 0;
            foreach (double[] p in points)
            {
                double r = p[1] - (k * p[0] + b);
                squares += r * r;
            }
            return new LinearRegression(k, b, Math.Sqrt(squares / points.Length));
        }

        public double getSlope() { return slope; }
        public double getIntercept() { return intercept; }
        public double getDeviation() { return deviation; }
    }
}
