/*
 * Turns per-price statistics kept in _historicalPnLCumulated into parallel arrays of price levels
 * and values for drawing. Compute first resizes the arrays to the dictionary's size. It then walks
 * the dictionary, skips NaN keys, and writes each level and its value at the same index. In
 * ProfitLoss mode it also stores the profit and loss parts separately and uses their sum as the
 * value. The largest absolute value is kept in maxAbs for scaling.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Charting
{
    public partial class VolumeBreakdown
    {
        public double[] levels;
        public double[] values;

        public double[] buyValues;
        public double[] sellValues;
        public double maxAbs;
        public DateTime from;
        public DateTime to;
        public Rectangle bounds;

        public double minValue;
        public double maxValue;
        public VolumeBreakdown()
        {
            _historicalPnLCumulated = new Dictionary<double, Charting3.VolumeStatistics>();
            levels = new double[] { };
            values = new double[] { };

            buyValues = new double[] { };
            sellValues = new double[] { };
            // No price yet: the period profile skips a period until a trade sets its range.
            minValue = maxValue = double.NaN;
        }

        public void Compute(IInstrument instrument, com.TalnoNor.Trading.cash.VolumeMode volumeMode, double customAmount)
        {
            // With an empty dictionary, maxAbs ends at double.MinValue.
            var maxVol = double.MinValue;
            ResizeArrays(volumeMode);
            var count = 0;
            // Slots follow the dictionary's enumeration order, and nothing here sorts them by
            // price. A skipped NaN key leaves the last slot unwritten, so that slot keeps its
            // earlier content.
            foreach (var pair in _historicalPnLCumulated)
            {
                if (!double.IsNaN(pair.Key))
                {
                    levels[count] = pair.Key;
                    double vol;
                    if (volumeMode != com.TalnoNor.Trading.cash.VolumeMode.ProfitLoss)
                        vol = VolumeProfileRenderer.GetVolumeValue(pair.Value, instrument, volumeMode, customAmount);
                    else
                    {
                        var profit = VolumeProfileRenderer.GetVolumeValue(pair.Value, instrument, com.TalnoNor.Trading.cash.VolumeMode.Profit, customAmount);
                        var loss = VolumeProfileRenderer.GetVolumeValue(pair.Value, instrument, com.TalnoNor.Trading.cash.VolumeMode.Loss, customAmount);

                        buyValues[count] = profit;
                        sellValues[count] = loss;
                        // If loss comes back as -10 with a profit of 30, the value is 20.
                        vol = profit + loss;
                    }

                    values[count] = vol;
                    // Values 5, -8 and 3 give a maxAbs of 8.
                    maxVol = Math.Max(Math.Abs(vol), maxVol);
                    count++;
                }
            }
            maxAbs = maxVol;
        }

        /// <summary>
        /// Array.Resize keeps existing elements and zero-fills new slots. levels and values are
        /// resized together, based on the length of levels; buyValues and sellValues change size
        /// only in ProfitLoss mode.
        /// </summary>
        public void ResizeArrays(com.TalnoNor.Trading.cash.VolumeMode volumeMode)
        {
            if (levels.Length != _historicalPnLCumulated.Count)
            {
                Array.Resize(ref levels, _historicalPnLCumulated.Count);
                Array.Resize(ref values, _historicalPnLCumulated.Count);
            }

            if (volumeMode == com.TalnoNor.Trading.cash.VolumeMode.ProfitLoss)
            {
                if (buyValues.Length != _historicalPnLCumulated.Count)
                {
                    Array.Resize(ref buyValues, _historicalPnLCumulated.Count);
                }
                if (sellValues.Length != _historicalPnLCumulated.Count)
                {
                    Array.Resize(ref sellValues, _historicalPnLCumulated.Count);
                }
            }
        }

        #region Fields

        protected internal Dictionary<double, Charting3.VolumeStatistics> _historicalPnLCumulated;

        #endregion
    }
}
