/*
 * Plots volume as a two-colour histogram together with its moving average and relative volume, and
 * raises an alert when a bar passes any enabled test. Init picks one of five averages over the
 * volume series, chaining built-ins for DEMA and HMA, and GetMA combines them in Update. Update
 * also scans the lookback window for the highest volume. Bars that pass a test go to the positive
 * histogram line and the rest to the negative one, with zero written on the other line. RVOLBS is
 * a simpler ratio of volume to its simple average.
 */
using System;
using System.Drawing;
using TradeApi.History;
using TradeApi.Indicators;
using Runtime.Script;

namespace Volume
{
    /// <summary>
    /// Selects which averaging Init builds and GetMA reads.
    /// </summary>
    public enum MAType { EMA, SMA, HMA, WMA, DEMA }

    public class RVOL : IndicatorBuilder
    {
        [InputParameter(InputType.Integer, "Lookback Period", 1)]
        [SimpleNumeric(1, 99999, precision: 0, step: 1)]
        public int lookback = 50;

        [InputParameter(InputType.Integer, "MA Length", 2)]
        [SimpleNumeric(1, 999, precision: 2, step: 1)]
        public int maLength = 50;

        [InputParameter(InputType.ComboList, "Period Timeframe", 3)]
        [ComboboxItem("EMA", MAType.EMA)]
        [ComboboxItem("SMA", MAType.SMA)]
        [ComboboxItem("HMA", MAType.HMA)]
        [ComboboxItem("WMA", MAType.WMA)]
        [ComboboxItem("DEMA", MAType.DEMA)]
        public MAType maType = MAType.EMA;

        [InputParameter(InputType.Integer, "Volume to Trigger Signal", 4)]
        [SimpleNumeric(0, 999, precision: 2, step: 1)]
        public int volTrigger = 0;

        [InputParameter(InputType.Integer, "RVOL To Trigger Signal", 5)]
        [SimpleNumeric(0, 999, precision: 2, step: 0.1)]
        public double rvolTrigger = 2.5;

        [InputParameter(InputType.Bool, "Use Static Volume For Alerts?", 6)]
        public bool useVol = false;

        [InputParameter(InputType.Bool, "Use RVOL For Alerts?", 7)]
        public bool useRVOL = false;

        [InputParameter(InputType.Bool, "Use Lookback For Alerts?", 8)]
        public bool useLookback = false;

        [InputParameter(InputType.Bool, "Draw RVOL Threshold?", 9)]
        public bool showRVOL = true;

        /// <summary>
        /// Created in Init according to maType: DEMA and HMA also use smoothMa, only HMA uses
        /// doubleSmoothMa, and for the other types these stay null.
        /// </summary>
        private BuiltInIndicator ma;
        private BuiltInIndicator smoothMa;
        private BuiltInIndicator doubleSmoothMa;

        public RVOL()
        {
            Credentials.ProjectName = "Relative Volume";

            Lines.Set("volume_positive");
            Lines["volume_positive"].Color = Color.Teal;
            Lines["volume_positive"].Style = LineStyle.Histogram;

            Lines.Set("volume_negative");
            Lines["volume_negative"].Color = Color.Gray;
            Lines["volume_negative"].Style = LineStyle.Histogram;

            Lines.Set("ma");
            Lines["ma"].Color = Color.Orange;

            Lines.Set("rvol");
            Lines["rvol"].Color = Color.CadetBlue;

            Lines.Set("volume_threshold");
            Lines["volume_threshold"].Color = Color.Blue;

            Lines.Set("rvol_threshold");
            Lines["rvol_threshold"].Color = Color.LightGreen;

            Lines.Set("lookback_threshold");
            Lines["lookback_threshold"].Color = Color.Red;

            SeparateWindow = true;
        }

        public override void Init()
        {
            if (maType == MAType.SMA)
            {
                ma = IndicatorsManager.BuildIn.MA(
                            index => GetVolume(index), maLength, MAMode.Simple);
            }
            else if (maType == MAType.EMA)
            {
                ma = IndicatorsManager.BuildIn.MA(
                            index => GetVolume(index), maLength, MAMode.Exponential);
            }
            else if (maType == MAType.DEMA)
            {
                ma = IndicatorsManager.BuildIn.MA(
                            index => GetVolume(index), maLength, MAMode.Exponential);
                // A second EMA taken over the first EMA's values, so GetMA can form DEMA as 2 ×
                // EMA − EMA of EMA.
                smoothMa = IndicatorsManager.BuildIn.MA(
                            index => ma.GetValue(index, 0), maLength, MAMode.Exponential);
            }
            else if (maType == MAType.WMA)
            {
                ma = IndicatorsManager.BuildIn.MA(
                            index => GetVolume(index), maLength, MAMode.LinearWeighted);
            }
            else if (maType == MAType.HMA)
            {
                ma = IndicatorsManager.BuildIn.MA(
                            index => GetVolume(index), maLength, MAMode.LinearWeighted);
                smoothMa = IndicatorsManager.BuildIn.MA(
                            index => GetVolume(index), maLength / 2, MAMode.LinearWeighted);
                // Hull average: the series 2 × WMA(n/2) − WMA(n) is smoothed by a WMA whose length
                // is √n truncated, so 50 gives 25 for the half average and 7 for the final one.
                // Indices beyond the half average's count read as 0.
                doubleSmoothMa = IndicatorsManager.BuildIn.MA(
                            x => smoothMa.Count >= x + 1 ? 2 * smoothMa.GetValue(x, 0)
                                - ma.GetValue(x, 0) : 0,
                            (int)Math.Sqrt(maLength), MAMode.LinearWeighted);
            }
        }

        public override void Complete()
        {
            ma = null; smoothMa = null; doubleSmoothMa = null;
        }

        public override void Update(TickStatus args)
        {

            // No value is drawn until maLength bars are loaded.
            if (HistoryDataSeries.Count < maLength) { return; }

            double basis = GetMA();
            // Relative volume is current volume over the average, and a zero average gives 0
            // instead of a division. Example: volume 3000 over an average of 1200 gives 2.5, which
            // meets the default trigger.
            double rvol = basis != 0 ? GetVolume() / basis : 0;  // Calculate RVOL
            double highestVol = GetHighestVolume();

            // Test for unusual volume
            bool volHit = useVol && GetVolume() >= volTrigger;
            bool rvolHit = useRVOL && rvol >= rvolTrigger;
            // The scan includes the current bar, so this holds when the current bar has the
            // highest volume in the window.
            bool lookbackHit = useLookback && GetVolume() >= highestVol;

            if (volHit || rvolHit || lookbackHit)
            {
                Lines["volume_positive"].SetValue(GetVolume(), 0);
                Lines["volume_negative"].SetValue(0, 0);
                // Alerts fire only on live ticks, not while history is calculated or on the
                // Completed status.
                if (args != TickStatus.History && args != TickStatus.Completed)
                {
                    Notification.Alert("VOL signal for " + InstrumentsManager.Current.Symbol);
                }
            }
            else
            {
                Lines["volume_negative"].SetValue(GetVolume(), 0);
                Lines["volume_positive"].SetValue(0, 0);
            }

            Lines["ma"].SetValue(basis, 0);
            Lines["rvol"].SetValue(rvol, 0);

            // Each threshold line needs both showRVOL and its matching alert switch; otherwise
            // nothing is written to it.
            if (showRVOL && useVol)
            {
                Lines["volume_threshold"].SetValue(volTrigger, 0);
            }
            if (showRVOL && useRVOL)
            {
                // Drawn in volume units as the volume a bar would need to meet the RVOL trigger,
                // e.g. 2.5 × an average of 1000 = 2500.
                Lines["rvol_threshold"].SetValue(rvolTrigger * basis, 0);
            }
            if (showRVOL && useLookback)
            {
                Lines["lookback_threshold"].SetValue(highestVol, 0);
            }
        }

        /// <summary>
        /// Reads bar volume at offset x and falls back to the tick count when volume is NaN; the
        /// series is treated as bar data.
        /// </summary>
        private double GetVolume(int x = 0)
        {
            // Get actual volume or ticks if volume is unavailable (e.g. FX)
            double volume = (HistoryDataSeries as BarData).GetVolume(x);
            if (Double.IsNaN(volume))
            {
                return (HistoryDataSeries as BarData).GetTicks(x);
            }
            else
            {
                return volume;
            }
        }

        /// <summary>
        /// Returns the largest volume over the most recent lookback bars, offset 0 included,
        /// starting the comparison from 0.
        /// </summary>
        private double GetHighestVolume()
        {
            double highestVol = 0.0;
            // Count caps the scan at the number of loaded bars when lookback is larger.
            int len = Math.Min(lookback, HistoryDataSeries.Count);
            for (int i = 0; i < len; ++i)
            {
                highestVol = GetVolume(i) > highestVol ? GetVolume(i) : highestVol;
            }
            return highestVol;
        }

        /// <summary>
        /// Turns the built-ins from Init into one average for the current bar. The case must match
        /// the branch Init took, since DEMA and HMA read smoothMa or doubleSmoothMa.
        /// </summary>
        private double GetMA()
        {
            switch (maType)
            {
                case MAType.HMA:
                    return doubleSmoothMa.GetValue(0, 0);

                case MAType.DEMA:
                    // Example: an EMA of 100 and an EMA of EMA of 90 give 2 × 100 − 90 = 110,
                    // which pulls the average toward recent volume.
                    return 2 * ma.GetValue(0, 0) - smoothMa.GetValue(0, 0);

                default:
                case MAType.EMA:
                case MAType.SMA:
                case MAType.WMA:
                    return ma.GetValue(0, 0);
            }
        }
    }

    /// <summary>
    /// Relative volume as the current bar's volume over its simple average across volumeLength
    /// bars.
    /// </summary>
    public class RVOLBS : IndicatorBuilder
    {
        BuiltInIndicator averageVolume;

        [InputParameter(InputType.Integer, "Volume Length", 2)]
        [SimpleNumeric(1, 999, precision: 2, step: 1)]
        public int volumeLength = 14;

        public RVOLBS()
        {
            Credentials.ProjectName = "Relative Volume Beasley Savage";

            Lines.Set("rvol");
            Lines["rvol"].Color = Color.CadetBlue;

            SeparateWindow = true;
        }

        public override void Init()
        {
            averageVolume = IndicatorsManager.BuildIn.MA(
                    index => GetVolume(index), volumeLength, MAMode.Simple);
        }

        public override void Update(TickStatus args)
        {
            double averageVol = averageVolume.GetValue(0, 0);
            // A zero average leaves the bar without a value instead of dividing by zero.
            if (averageVol != 0)
            {
                double rvol = GetVolume() / averageVol;
                Lines["rvol"].SetValue(rvol, 0);
            }

        }

        /// <summary>
        /// Uses the same volume-or-ticks fallback as RVOL.
        /// </summary>
        private double GetVolume(int x = 0)
        {
            // Get actual volume or ticks if volume is unavailable (e.g. FX)
            double volume = (HistoryDataSeries as BarData).GetVolume(x);
            if (Double.IsNaN(volume))
            {
                return (HistoryDataSeries as BarData).GetTicks(x);
            }
            else
            {
                return volume;
            }
        }

        public override void Complete()
        {
            averageVolume = null;
        }
    }
}
