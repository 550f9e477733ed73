using System;
using System.Collections.Generic;

namespace Backtesting
{
    /// <summary>
    /// The bar pattern study's search: every stretch of history as long as the pattern whose
    /// correlation with the pattern (Pearson, over the bars' values) reaches the threshold is a
    /// match; what the value did predictionBars bars after the match's last bar is one example,
    /// in points (the instrument's point size): rises go to the up list, falls (as positive
    /// sizes) to the down list. examplesCount is the fewest examples the study wants; the search
    /// takes all it finds.
    /// </summary>
    public class IndicatorPatternCalculator
    {
        private readonly double[] pattern;
        private readonly List<double> upMoves;
        private readonly List<double> downMoves;
        private readonly double correlation;
        private readonly int predictionBars;
        private readonly int examplesCount;

        public IndicatorPatternCalculator(double[] pattern, List<double> upMoves, List<double> downMoves, double correlation, int predictionBars, int examplesCount)
        {
            this.pattern = pattern ?? new double[0];
            this.upMoves = upMoves;
            this.downMoves = downMoves;
            this.correlation = correlation;
            this.predictionBars = Math.Max(1, predictionBars);
            this.examplesCount = examplesCount;
        }

        public int ExamplesCount => examplesCount;

        /// <summary>The examples found so far.</summary>
        public int Found => upMoves.Count + downMoves.Count;

        /// <summary>Searches the history's values (oldest first) for the pattern; pointSize turns price moves into points.</summary>
        public void Calculate(IList<double> history, double pointSize)
        {
            int n = pattern.Length;
            if (n < 2 || history == null || pointSize <= 0)
                return;

            for (int start = 0; start + n - 1 + predictionBars < history.Count; start++)
            {
                double c = Correlation(history, start);
                if (double.IsNaN(c) || c < correlation)
                    continue;

                double last = history[start + n - 1];
                double later = history[start + n - 1 + predictionBars];
                if (double.IsNaN(last) || double.IsNaN(later))
                    continue;

                double move = (later - last) / pointSize;
                if (move >= 0)
                    upMoves.Add(move);
                else
                    downMoves.Add(-move);
            }
        }

        private double Correlation(IList<double> history, int start)
        {
            int n = pattern.Length;
            double meanP = 0, meanH = 0;
            for (int i = 0; i < n; i++)
            {
                meanP += pattern[i];
                meanH += history[start + i];
            }
            meanP /= n;
            meanH /= n;

            double cov = 0, varP = 0, varH = 0;
            for (int i = 0; i < n; i++)
            {
                double dp = pattern[i] - meanP;
                double dh = history[start + i] - meanH;
                cov += dp * dh;
                varP += dp * dp;
                varH += dh * dh;
            }
            if (varP <= 0 || varH <= 0)
                return double.NaN;
            return cov / Math.Sqrt(varP * varH);
        }
    }
}
