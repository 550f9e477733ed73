/*
 * Draws a vigor-style oscillator in a separate window. On each update it sums a 1-2-2-1 weighted
 * close-minus-open value over RVIPeriod offsets and divides that by the matching high-minus-low
 * sum, storing the ratio in the RVI line. It then stores a signal value that applies the same
 * weighting to the RVI line's own latest four values.
 */
using Runtime.Script;
using System.Drawing;
using TradeApi.History;
using TradeApi.Indicators;

namespace RelativeVigorIndex
{
    public class RelativeVigorIndex : IndicatorBuilder
    {
        #region Input param
        [InputParameter(InputType.Generic, "RVIPeriod")]//0
        [SimpleNumeric(1, 99999)]
        public int RVIPeriod = 10;
        #endregion

        /// <summary>
        /// The weights total 6, so both smoothing methods divide by 6 to get a weighted average
        /// over offsets 0 to 3.
        /// </summary>
        double[] coeffs = new double[] { 1, 2, 2, 1 };

        public RelativeVigorIndex()
        {
            // Set project name
            Credentials.ProjectName = "RelativeVigorIndex";

            // Set line style
            Lines.Set("RVI");
            Lines["RVI"].Color = Color.CadetBlue;
            Lines["RVI"].Width = 2;
            Lines.Set("RVISignal");
            Lines["RVISignal"].Color = Color.DarkOrange;
            Lines["RVISignal"].Width = 3;

            SeparateWindow = true;
        }

        /// <summary>
        /// Method initialize class.
        /// </summary>
        public override void Init()
        {
            // Set empty value.
            Lines["RVI"].SetEmptyValue(RVIPeriod + 10);
            Lines["RVISignal"].SetEmptyValue(RVIPeriod + 10);
        }


        /// <summary>
        /// Method that called when [game tick] appeared.
        /// </summary>
        /// <param name="args">Information for current tick.</param>
        public override void Update(TickStatus args)
        {
            // The deepest price read is offset RVIPeriod + 2. For example, RVIPeriod 10 reads
            // offsets 0 to 12, and this check asks for at least 18 bars.
            if (HistoryDataSeries.Count < RVIPeriod + 8)
                return;

            double tmpValue = 0;
            double tmpValueSignal = 0;
            for (var i = 0; i < RVIPeriod; i++)
            {
                tmpValue += CalculateValue(PriceType.Close, PriceType.Open, i);
                tmpValueSignal += CalculateValue(PriceType.High, PriceType.Low, i);
            }
            // Dividing both sums by RVIPeriod cancels out in the ratio. A zero high-low sum falls
            // back to the plain close-open average.
            var valueRVI = (tmpValueSignal == 0)? tmpValue / RVIPeriod : (tmpValue / RVIPeriod / (tmpValueSignal / RVIPeriod));
            Lines[0].SetValue(valueRVI);

            var valueSignal = CalculateSignal(0);
            Lines[1].SetValue(valueSignal);
        }

        private double CalculateValue(PriceType pt1, PriceType pt2, int offset = 0)
        {
            double valueIp = 0;
            for (var i = 0; i < coeffs.Length; i++)
                valueIp += coeffs[i] * (HistoryDataSeries.GetValue(pt1, i + offset) - HistoryDataSeries.GetValue(pt2, i + offset));
            valueIp /= 6;

            return valueIp;
        }

        private double CalculateSignal(int line, int offset = 0)
        {
            double valueIp = 0;
            for (var i = 0; i < coeffs.Length; i++)
                valueIp += coeffs[i] * Lines[line].GetValue(i);
            valueIp /= 6;

            return valueIp;
        }
    }
}
