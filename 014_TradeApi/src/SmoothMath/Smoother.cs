using System;
using System.Collections.Generic;
using TradeApi.History;

namespace SmoothMath
{
    /// <summary>
    /// One smoother of SmoothManager. The prices of the finished bars and the recursive state after
    /// the last finished bar are kept; each call computes the current bar from them, and the
    /// result becomes the finished state once the series' Count moves on to the next bar.
    /// </summary>
    internal sealed class Smoother : ISmooth
    {
        private readonly HistoricalData data;
        private readonly SmoothMode mode;
        private readonly int length;
        private readonly int phase;

        // Prices of the finished bars, oldest first, at most MaxWindow of them.
        private readonly List<double> inputs = new List<double>();
        private double[] state = new double[8];
        private double[] pending;
        private double pendingInput;
        private int bar = -1;

        internal Smoother(HistoricalData data, SmoothMode mode, int length, int phase)
        {
            this.data = data;
            this.mode = mode;
            this.length = Math.Max(1, length);
            this.phase = phase;
        }

        private int MaxWindow => Math.Max(length, phase) + 1;

        public double GetValue(double price)
        {
            int count = data != null ? data.Count : bar;
            if (count != bar)
            {
                // A new bar: the last computed bar is finished.
                if (pending != null)
                {
                    inputs.Add(pendingInput);
                    if (inputs.Count > MaxWindow)
                        inputs.RemoveAt(0);
                    state = pending;
                }
                bar = count;
            }
            pending = (double[])state.Clone();
            pendingInput = price;
            return Step(pending, price);
        }

        /// <summary>
        /// The price n bars back, 0 being the current one.
        /// </summary>
        private double Price(double current, int n)
        {
            return n == 0 ? current : inputs[inputs.Count - n];
        }

        private double Step(double[] s, double x)
        {
            // s[7] counts the bars seen so far, the current one included.
            int seen = (int)(s[7] += 1);
            int n = Math.Min(length, seen);
            switch (mode)
            {
                case SmoothMode.SMA:
                    return Weighted(x, n, i => 1);
                case SmoothMode.LWMA:
                    return Weighted(x, n, i => n - i);
                case SmoothMode.ParMA:
                    return Weighted(x, n, i => (double)(n - i) * (n - i));
                case SmoothMode.EMA:
                    return Recursive(s, x, 2.0 / (length + 1));
                case SmoothMode.SMMA:
                    // The average of the first bars seeds the smoothed average.
                    if (seen <= length)
                        return s[0] = Weighted(x, n, i => 1);
                    return s[0] = (s[0] * (length - 1) + x) / length;
                case SmoothMode.JJMA:
                    return Jjma(s, x, seen);
                case SmoothMode.JurX:
                    return JurX(s, x, seen);
                case SmoothMode.T3:
                    return T3(s, x, seen);
                case SmoothMode.VIDYA:
                    return Vidya(s, x, seen);
                case SmoothMode.AMA:
                    return Ama(s, x, seen);
                default:
                    return x;
            }
        }

        private double Weighted(double x, int n, Func<int, double> weight)
        {
            double sum = 0, weights = 0;
            for (int i = 0; i < n; i++)
            {
                double w = weight(i);
                sum += w * Price(x, i);
                weights += w;
            }
            return sum / weights;
        }

        private static double Recursive(double[] s, double x, double alpha)
        {
            s[0] = s[7] <= 1 ? x : s[0] + alpha * (x - s[0]);
            return s[0];
        }

        /// <summary>
        /// Adaptive low-lag average: a fast average, its error smoothed and added back with the
        /// phase weight (0.5 at -100, 1.5 at 0, 2.5 at 100), then a second pass on the result.
        /// </summary>
        private double Jjma(double[] s, double x, int seen)
        {
            if (seen == 1)
            {
                s[0] = s[3] = x;
                s[1] = s[2] = 0;
                return x;
            }
            double beta = 0.45 * (length - 1) / (0.45 * (length - 1) + 2);
            double alpha = beta * beta;
            double phaseRatio = phase < -100 ? 0.5 : phase > 100 ? 2.5 : phase / 100.0 + 1.5;
            s[0] = (1 - alpha) * x + alpha * s[0];
            s[1] = (x - s[0]) * (1 - beta) + beta * s[1];
            double e0 = s[0] + phaseRatio * s[1];
            s[2] = (e0 - s[3]) * (1 - alpha) * (1 - alpha) + alpha * alpha * s[2];
            s[3] = s[2] + s[3];
            return s[3];
        }

        /// <summary>
        /// Two cascaded averages of weight 3/(length+2) with the lag of the first removed by the
        /// second: 2 f1 - f2.
        /// </summary>
        private double JurX(double[] s, double x, int seen)
        {
            double w = 3.0 / (length + 2);
            if (seen == 1)
            {
                s[0] = s[1] = x;
                return x;
            }
            s[0] += w * (x - s[0]);
            s[1] += w * (s[0] - s[1]);
            return 2 * s[0] - s[1];
        }

        /// <summary>
        /// Tillson's T3: six cascaded exponential averages combined with the volume factor
        /// phase/100 (0.7 when phase is 0).
        /// </summary>
        private double T3(double[] s, double x, int seen)
        {
            double v = phase == 0 ? 0.7 : phase / 100.0;
            double alpha = 2.0 / (length + 1);
            double input = x;
            for (int k = 0; k < 6; k++)
            {
                s[k] = seen == 1 ? input : s[k] + alpha * (input - s[k]);
                input = s[k];
            }
            double c1 = -v * v * v;
            double c2 = 3 * v * v + 3 * v * v * v;
            double c3 = -6 * v * v - 3 * v - 3 * v * v * v;
            double c4 = 1 + 3 * v + v * v * v + 3 * v * v;
            return c1 * s[5] + c2 * s[4] + c3 * s[3] + c4 * s[2];
        }

        /// <summary>
        /// Chande's VIDYA: an exponential average whose weight 2/(length+1) is scaled by the
        /// absolute CMO of the last phase bars (length bars when phase is not positive).
        /// </summary>
        private double Vidya(double[] s, double x, int seen)
        {
            if (seen == 1)
                return s[0] = x;
            int m = Math.Min(phase > 0 ? phase : length, seen - 1);
            double up = 0, down = 0;
            for (int i = 0; i < m; i++)
            {
                double d = Price(x, i) - Price(x, i + 1);
                if (d > 0) up += d; else down -= d;
            }
            double cmo = up + down == 0 ? 0 : Math.Abs((up - down) / (up + down));
            return s[0] += 2.0 / (length + 1) * cmo * (x - s[0]);
        }

        /// <summary>
        /// Kaufman's adaptive average: the efficiency ratio of the last length bars sets the weight
        /// between 2/31 and 2/3, squared.
        /// </summary>
        private double Ama(double[] s, double x, int seen)
        {
            if (seen == 1)
                return s[0] = x;
            int m = Math.Min(length, seen - 1);
            double change = Math.Abs(x - Price(x, m));
            double volatility = 0;
            for (int i = 0; i < m; i++)
                volatility += Math.Abs(Price(x, i) - Price(x, i + 1));
            double er = volatility == 0 ? 0 : change / volatility;
            double sc = er * (2.0 / 3 - 2.0 / 31) + 2.0 / 31;
            return s[0] += sc * sc * (x - s[0]);
        }
    }
}
