/*
 * Searches bar history for windows whose index-1 values correlate with a reference pattern at or
 * beyond plus or minus the size of CorrelationCoef. For each hit it adds, to one of two
 * caller-supplied lists, the distance in instrument points between the window's last value and the
 * value PredictionBars bars on. Which list gets a hit depends on the signs of CorrelationCoef and
 * the correlation, and on whether that later value is above or below the first bar after the
 * window. ProcessBars then cuts fileData to its last bars so a later call carries on from them,
 * and the lists keep accumulating across calls.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Charting3;

namespace PatternPrediction
{
    public class PatternPredictor
    {
        public double[] BarPattern;
        public List<double> CorrelationResults;
        public List<double> InverseCorrelationResults;
        public double CorrelationCoef;
        public int PredictionBars;
        public int ExamplesCount;

        public PatternPredictor(double[] barPattern, List<double> correlationResult, List<double> inverseCorrelationResult, double correlationCoef, int predictionBars, int examplesCount)
        {
            BarPattern = barPattern;
            CorrelationResults = correlationResult;
            InverseCorrelationResults = inverseCorrelationResult;
            CorrelationCoef = correlationCoef;
            PredictionBars = predictionBars;
            ExamplesCount = examplesCount;
        }

        public void ProcessBars(List<BaseInterval> fileData, IInstrument instrument)
        {
            // A null instrument returns at once, leaving fileData and both lists unchanged.
            if (instrument == null)
            {
                return;
            }
            
            // Windows start at each i with i + BarPattern.Length + PredictionBars below Count:
            // with 20 bars, a 5-bar pattern and 3 prediction bars, i runs from 0 to 11. When Count
            // is at most BarPattern.Length plus PredictionBars, no window is checked.
            for (int i = 0; i < fileData.Count - BarPattern.Length - PredictionBars; i++)
            {
                double[] candidate = new double[BarPattern.Length];
                for (int j = 0; j < BarPattern.Length; j++)
                {
                    double value = fileData[i + j].Values[1];
                    candidate[j] = value;
                }

                double correlation = Correlate(BarPattern, candidate);
                // With CorrelationCoef 0.8 or -0.8, correlations of 0.85 or -0.9 qualify and 0.5
                // does not. A NaN correlation fails both tests and is skipped.
                if (correlation >= Math.Abs(CorrelationCoef) || correlation <= 0.0 - Math.Abs(CorrelationCoef))
                {
                    // For i = 11 in the example, futurePrice is index 1 of bar 18, the last
                    // prediction bar, and entryPrice is index 0 of bar 16, the first bar after the
                    // window.
                    double futurePrice = fileData[i + BarPattern.Length + PredictionBars - 1].Values[1];
                    double entryPrice = fileData[i + BarPattern.Length].Values[0];
                    // Direction 1 sends the hit to CorrelationResults. With a positive coefficient
                    // that happens when the later value moves the way the correlation sign points
                    // (0.9 with 105 over 100, or -0.9 with 95 under 100). With a negative
                    // coefficient it happens when it does not, or when the two values are equal. A
                    // coefficient of 0 lets every window qualify and sends every hit to
                    // InverseCorrelationResults.
                    int direction = 0;
                    if (correlation >= Math.Abs(CorrelationCoef) && futurePrice > entryPrice)
                    {
                        if (CorrelationCoef > 0.0)
                        {
                            direction = 1;
                        }
                    }
                    else if (correlation <= 0.0 - Math.Abs(CorrelationCoef) && futurePrice < entryPrice)
                    {
                        if (CorrelationCoef > 0.0)
                        {
                            direction = 1;
                        }
                    }
                    else if (CorrelationCoef < 0.0)
                    {
                        direction = 1;
                    }

                    if (direction == 1)
                    {
                        // Distance is measured from the window's last value, not from entryPrice,
                        // and is never negative: |105 - 103| / 0.5 gives 4 points.
                        CorrelationResults.Add(DistanceInPoints(futurePrice, candidate.Last(), instrument.PointSize));
                    }
                    else
                    {
                        InverseCorrelationResults.Add(DistanceInPoints(futurePrice, candidate.Last(), instrument.PointSize));
                    }
                }
            }

            // Keeps the last BarPattern.Length + PredictionBars bars, 8 of 20 in the example
            // (indexes 12 to 19). fileData must hold at least that many bars, since a smaller
            // count starts k below zero and the indexer throws.
            List<BaseInterval> tail = new List<BaseInterval>();
            for (int k = fileData.Count - BarPattern.Length - PredictionBars; k < fileData.Count; k++)
            {
                tail.Add(fileData[k]);
            }

            // fileData is the caller's list and is changed in place.
            fileData.Clear();
            fileData.AddRange(tail);
        }

        /// <summary>
        /// Pearson correlation of two equal-length arrays, rounded to two decimals. A flat window
        /// has zero variance, so the division is 0/0 and gives NaN.
        /// </summary>
        private double Correlate(double[] etalon, double[] candidate)
        {
            double etalonMean = etalon.Average();
            double candidateMean = candidate.Average();
            double covariance = 0.0;
            double etalonVariance = 0.0;
            double candidateVariance = 0.0;
            for (int i = 0; i < etalon.Length; i++)
            {
                covariance += (etalon[i] - etalonMean) * (candidate[i] - candidateMean);
                etalonVariance += Math.Pow(etalon[i] - etalonMean, 2.0);
                candidateVariance += Math.Pow(candidate[i] - candidateMean, 2.0);
            }

            return Math.Round(covariance / Math.Sqrt(etalonVariance * candidateVariance), 2);
        }

        /// <summary>
        /// Absolute price difference divided by pointSize; a pointSize of 0 gives infinity or NaN
        /// under double division.
        /// </summary>
        private double DistanceInPoints(double price1, double price2, double pointSize)
        {
            return Math.Abs(price1 - price2) / pointSize;
        }
    }
}
