/*
 * Computes a Laguerre-filter RSI in a separate window, and can let a fractals-energy measure of
 * recent bars set the filter's alpha on each tick instead of the fixed input. Update first checks
 * that there is enough history. It then works out the alpha and the filter input, advances four
 * chained filter stages kept in two-slot lists, and turns the gaps between the stages into the
 * share of up moves among all moves. That value is plotted with colored markers against
 * OB/MIDDLE/OS thresholds, and stamps mark crosses back through OB or OS. Sum, Highest and Lowest
 * serve only the fractals-energy term.
 */
using System;
using System.Collections.Generic;
using Runtime.Script;
using TradeApi;
using TradeApi.History;
using TradeApi.Indicators;
using System.Drawing;
using System.Linq;

namespace RSI_Laguerre
{
    public class RSILaguerre : IndicatorBuilder
    {
        /// <summary>
        /// Fixed filter alpha, used only when applyFractalsEnergy is false.
        /// </summary>
        [InputParameter(InputType.Numeric, "Alpha", 0)]
        [SimpleNumeric(0.1, 99999f, 1, 0.1)]

        public double alpha = 0.7;

        [InputParameter(InputType.Checkbox, "Highlight Bands Crossovers ?", 1)]
        public bool highlightCrossovers = true;

        [InputParameter(InputType.Checkbox, "Apply Fractals Energy ?", 2)]
        public bool applyFractalsEnergy = true;

        /// <summary>
        /// Bars summed for fractals energy and width of each Highest/Lowest window; the warm-up
        /// guard in Update also scales with it.
        /// </summary>
        [InputParameter(InputType.Numeric, "Fractals Energy Length", 3)]
        [SimpleNumeric(1, 99999f)]
        public int feLength = 13;

        /// <summary>
        /// Chooses whether the RSI, the thresholds and the FE Alpha line use a 0..100 scale or a
        /// 0..1 scale.
        /// </summary>
        [InputParameter(InputType.Checkbox, "Apply Normalization to [0, 100] ?", 4)]
        public bool applyNormalization = true;

        /// <summary>
        /// Filter input only when applyFractalsEnergy is false; otherwise Update feeds the filter
        /// its own four-part price average.
        /// </summary>
        [InputParameter(InputType.Combobox, "Source", 5)]
        [ComboboxItem("Close", PriceType.Close)]
        [ComboboxItem("Open", PriceType.Open)]
        [ComboboxItem("High", PriceType.High)]
        [ComboboxItem("Low", PriceType.Low)]
        [ComboboxItem("Typical", PriceType.Typical)]
        [ComboboxItem("Medium", PriceType.Median)]
        [ComboboxItem("Weighted", PriceType.Weighted)]
        public PriceType src = PriceType.Close;

        /// <summary>
        /// Two slots per stage: [0] is the current filter value, [1] the value from the previous
        /// bar.
        /// </summary>
        private List<double> L0 = new List<double>(2);
        private List<double> L1 = new List<double>(2);
        private List<double> L2 = new List<double>(2);
        private List<double> L3 = new List<double>(2);

        /// <summary>
        /// Starts at -1 so that the first tick that passes the warm-up guard always shifts the
        /// stage slots.
        /// </summary>
        private int lastBarCount = -1;

        public RSILaguerre()
        {
            Credentials.ProjectName = "RSI Laguerre";
            Credentials.Description = "RSI Laguerre (Self-Adjusting Alpha with Fractals Energy)";

            Lines.Set("Alpha");
            Lines["Alpha"].Color = Color.CornflowerBlue;

            Lines.Set("FE Alpha");
            Lines["FE Alpha"].Color = Color.Purple;

            Thresholds.Set("OB");
            Thresholds["OB"].Color = Color.Gray;

            Thresholds.Set("MIDDLE");
            Thresholds["MIDDLE"].Color = Color.Gray;

            Thresholds.Set("OS");
            Thresholds["OS"].Color = Color.Gray;

            // Gives each stage two zeroed slots so that [0] and [1] exist and the filter starts
            // from zero.
            L0.AddRange(new double[2]);
            L1.AddRange(new double[2]);
            L2.AddRange(new double[2]);
            L3.AddRange(new double[2]);

            // Default bands from the field initializer, so OB/MIDDLE/OS sit at 80/50/20 by
            // default, e.g. 0.8 * 100 = 80, and at 0.8/0.5/0.2 otherwise; Init sets them again
            // from the applied inputs.
            int normalizationFactor = applyNormalization ? 100 : 1;
            double obLevel = 0.8 * normalizationFactor;
            double mdLevel = 0.5 * normalizationFactor;
            double osLevel = 0.2 * normalizationFactor;

            Thresholds["OB"].Level = obLevel;
            Thresholds["MIDDLE"].Level = mdLevel;
            Thresholds["OS"].Level = osLevel;

            SeparateWindow = true;
        }

        /// <summary>
        /// Sets the same levels as the constructor but from the current applyNormalization, so the
        /// marker and crossover tests in Update compare against the scale that rsiValue uses.
        /// </summary>
        public override void Init()
        {
            int normalizationFactor = applyNormalization ? 100 : 1;
            Thresholds["OB"].Level = 0.8 * normalizationFactor;
            Thresholds["MIDDLE"].Level = 0.5 * normalizationFactor;
            Thresholds["OS"].Level = 0.2 * normalizationFactor;
        }

        public override void Update(TickStatus args)
        {
            switch (args)
            {
                // Ticks that only open a new candle compute nothing; the work runs on every other
                // status.
                case TickStatus.NewCandle:
                    break;

                default:
                    // Offsets reach back to 2 * feLength - 1 (Highest/Lowest at index + feLength
                    // for index up to feLength - 1), so the guard requires Count > 2 * feLength,
                    // e.g. at least 27 bars for feLength 13.
                    if ((HistoryDataSeries.Count - 1) < feLength * 2)
                    {
                        break;
                    }

                    double hlc3 = (HistoryDataSeries.GetValue(PriceType.Open, 0) + HistoryDataSeries.GetValue(PriceType.Close, 1)) / 2.0;
                    double ohlc3 = Math.Max(HistoryDataSeries.GetValue(PriceType.High, 0), HistoryDataSeries.GetValue(PriceType.Close, 1));

                    double ohlc3_ = Math.Min(HistoryDataSeries.GetValue(PriceType.Low, 0), HistoryDataSeries.GetValue(PriceType.Close, 1));

                    double averagePrice = (hlc3 + ohlc3 + ohlc3_ + HistoryDataSeries.GetValue(PriceType.Close, 0)) / 4.0;

                    // Each term divides a bar's range, widened to the previous close, by the
                    // high-low range of the feLength window starting at that bar; log(sum) /
                    // log(feLength) gives 1 when the terms sum to feLength, e.g. a sum of 3.6 with
                    // feLength 13 gives ln 3.6 / ln 13 ≈ 0.5.
                    double fractalsEnergy = Math.Log(Sum(index => (Math.Max(HistoryDataSeries.GetValue(PriceType.High, index), HistoryDataSeries.GetValue(PriceType.Close, index + 1)) - Math.Min(HistoryDataSeries.GetValue(PriceType.Low, index), HistoryDataSeries.GetValue(PriceType.Close, index + 1))) / (Highest(index) - Lowest(index)), feLength)) / Math.Log(feLength);

                    double alpha = applyFractalsEnergy ? fractalsEnergy : this.alpha;

                    // Slot 1 takes the previous slot 0 once per bar, before slot 0 is overwritten, and
                    // stages run L0 to L3 because each uses the new value of the one before.
                    if (HistoryDataSeries.Count != lastBarCount)
                    {
                        lastBarCount = HistoryDataSeries.Count;
                        L0[1] = L0[0];
                        L1[1] = L1[0];
                        L2[1] = L2[0];
                        L3[1] = L3[0];
                    }
                    // Stage 0 is an exponential smoother: alpha of the new input plus (1 - alpha)
                    // of its own previous value.
                    L0[0] = alpha * (applyFractalsEnergy ? averagePrice : HistoryDataSeries.GetValue(src, 0)) + (1 - alpha) * L0[1];

                    // Each later stage weights the new value of the stage before by -(1 - alpha),
                    // adds that stage's previous value, and adds (1 - alpha) of its own previous
                    // value.
                    L1[0] = -(1 - alpha) * L0[0] + L0[1] + (1 - alpha) * L1[1];

                    L2[0] = -(1 - alpha) * L1[0] + L1[1] + (1 - alpha) * L2[1];

                    L3[0] = -(1 - alpha) * L2[0] + L2[1] + (1 - alpha) * L3[1];

                    double cu = 0;
                    // cu adds up the gaps where an earlier stage is at or above the next one, and
                    // cd adds up the gaps where it is below.
                    cu = ((L0[0] >= L1[0]) ? L0[0] - L1[0] : 0) + ((L1[0] >= L2[0]) ? L1[0] - L2[0] : 0) + ((L2[0] >= L3[0]) ? L2[0] - L3[0] : 0);

                    double cd = 0;
                    cd = ((L0[0] >= L1[0]) ? 0 : L1[0] - L0[0]) + ((L1[0] >= L2[0]) ? 0 : L2[0] - L1[0]) + ((L2[0] >= L3[0]) ? 0 : L3[0] - L2[0]);

                    // Share of up moves, e.g. cu = 3 and cd = 1 give 0.75, or 75 when normalized;
                    // it is 0 when all stages are equal.
                    double rsiValue = cu + cd != 0 ? (applyNormalization ? 100.0 * cu / (cu + cd) : cu / (cu + cd)) : 0;

                    Lines[0].SetValue(rsiValue, 0);
                    // Marker color per bar: the line color above OB, red below OS, lime otherwise.
                    Lines[0].Markers.Set(rsiValue > Thresholds["OB"].Level ? Lines[0].Color : rsiValue < Thresholds["OS"].Level ? Color.Red : Color.Lime, 0);

                    // A drop from above OB to below it stamps a red triangle at OB; otherwise, a
                    // rise from below OS to above it stamps a lime triangle at OS.
                    if (rsiValue < Thresholds["OB"].Level && Lines[0].GetValue(1) > Thresholds["OB"].Level)
                    {
                        BarStamps.Set(new BarStampPrimitiveFigure(Color.Red, 0, Thresholds["OB"].Level, PrimitiveFigure.Triangle));
                    }
                    else if (rsiValue > Thresholds["OS"].Level && Lines[0].GetValue(1) < Thresholds["OS"].Level)
                    {
                        BarStamps.Set(new BarStampPrimitiveFigure(Color.Lime, 0, Thresholds["OS"].Level, PrimitiveFigure.Triangle));
                    }

                    if (applyFractalsEnergy)
                    {
                        // FE Alpha shows the alpha actually used, scaled to match the RSI.
                        Lines[1].SetValue(applyNormalization ? 100.0 * fractalsEnergy : fractalsEnergy, 0);
                    }

                    break;
            }
        }

        private double Lowest(int index = 0)
        {
            // Takes the low at the first index that GetLowest returns for the interval between the
            // times of bars index + feLength and index.
            double value = HistoryDataSeries.GetValue(PriceType.Low, HistoryDataSeries.GetLowest(PriceType.Low, new Interval(HistoryDataSeries.GetTimeUtc(index + feLength), HistoryDataSeries.GetTimeUtc(index))).FirstOrDefault());
            return value;
        }

        private double Highest(int index = 0)
        {
            double value = HistoryDataSeries.GetValue(PriceType.High, HistoryDataSeries.GetHighest(PriceType.High, new Interval(HistoryDataSeries.GetTimeUtc(index + feLength), HistoryDataSeries.GetTimeUtc(index))).FirstOrDefault());
            return value;
        }

        /// <summary>
        /// Adds x(0) through x(length - 1); a length of zero or less gives 0.
        /// </summary>
        private double Sum(Func<int, double> x, int length)
        {
            double sum = 0;
            for (int i = 0; i < length; i++)
                sum += x(i);

            return sum;
        }
    }
}
