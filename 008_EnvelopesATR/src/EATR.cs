/*
 * Draws a price envelope on the main chart: a smoothed price line with two percent-offset bands
 * and two ATR-offset bands, plus three filled clouds between them. The constructor registers five
 * lines. Init builds the clouds, the ATR and the smoother from the user inputs. Update runs only
 * on full recalculation: it feeds the chosen price into the smoother and writes every line and
 * cloud value from the result. Init must run before Update, because both indicators stay null
 * until then.
 */
using TradeApi.Indicators;
using SmoothMath;
using Runtime.Script;
using System.Drawing;
using TradeApi.History;

namespace EnvelopesATR 
{
    public class EATR : IndicatorBuilder 
    {
        [SimpleNumeric(1, 99999)]
        [InputParameter(InputType.Numeric, "Period of ATR", 0)]

        public int ATRPeriod = 14;

        [ComboboxItem("Close", PriceType.Close)]
        [ComboboxItem("Open", PriceType.Open)]
        [ComboboxItem("High", PriceType.High)]
        [ComboboxItem("Low", PriceType.Low)]
        [ComboboxItem("Typical", PriceType.Typical)]
        [ComboboxItem("Medium", PriceType.Median)]
        [ComboboxItem("Weighted", PriceType.Weighted)]
        [InputParameter(InputType.Combobox, "Source price", 2)]

        public PriceType InputPrice = PriceType.Close;

        [SimpleNumeric(1, 100)]
        [InputParameter(InputType.Numeric, "Smoothing depth", 3)]

        public int Lenght = 14;
        [SimpleNumeric(1, 100)]
        [InputParameter(InputType.Numeric, "Smoothing parameter", 4)]

        public int Phase = 14;

        /// <summary>
        /// Percent offset for the inner bands: Update divides it by 100, so 0.1 places them 0.1%
        /// above and below the smoothed line.
        /// </summary>
        [SimpleNumeric(1, 100, 2, 0.01)]
        [InputParameter(InputType.Numeric, "Deviation", 5)]

        public double Deviation = 0.1;

        [ComboboxItem("SMA", SmoothMode.SMA)]
        [ComboboxItem("EMA", SmoothMode.EMA)]
        [ComboboxItem("SMMA", SmoothMode.SMMA)]
        [ComboboxItem("LWMA", SmoothMode.LWMA)]
        [ComboboxItem("JJMA", SmoothMode.JJMA)]
        [ComboboxItem("JurX", SmoothMode.JurX)]
        [ComboboxItem("ParMA", SmoothMode.ParMA)]
        [ComboboxItem("T3", SmoothMode.T3)]
        [ComboboxItem("VIDYA", SmoothMode.VIDYA)]
        [ComboboxItem("AMA", SmoothMode.AMA)]
        [InputParameter(InputType.Combobox, "Smoothing method", 1)]

        public SmoothMode SmoothMode = SmoothMode.SMA;
        [InputParameter(InputType.Color, "Upper band color", 6)]
        public Color UpperBandColor = Color.DeepSkyBlue;
        [InputParameter(InputType.Color, "Env band color", 6)]
        public Color EnvBandColor = Color.White;
        [InputParameter(InputType.Color, "Lower band color", 6)]
        public Color LowerBandColor = Color.DarkSeaGreen;

        /// <summary>
        /// Both stay null until Init assigns them; Update reads them without a null check.
        /// </summary>
        ISmooth customIndicator = null;
        BuiltInIndicator _ATR = null;

        public EATR() 
        {
            Credentials.ProjectName = "Envelopes ATR";
            Lines.Set("Upper top line");
            Lines["Upper top line"].Color = Color.CadetBlue;

            Lines.Set("Lower top line");
            Lines["Lower top line"].Color = Color.Gray;

            Lines.Set("MA line");
            IndicatorLine line = Lines["MA line"];
            line.Color = Color.DarkSlateGray;
            line.Width = 2;
            line.Style = LineStyle.Dashed;

            Lines.Set("Upper bottom line");
            Lines["Upper bottom line"].Color = Color.Gray;

            Lines.Set("Lower bottom line");
            Lines["Lower bottom line"].Color = Color.Orange;

            this.SeparateWindow = false;
        }

        public override void Init() 
        {
            // With the defaults this gives the label "EATR (14; SMA)".
            ScriptShortName = string.Format("EATR ({0}; {1})", ATRPeriod, SmoothMode.ToString());
            // Each cloud uses the same color at both gradient ends, so its fill is flat.
            Clouds.Set("Ascending", GradientMode.Horizontal, UpperBandColor, UpperBandColor);
            Clouds.Set("Descending", GradientMode.Horizontal, LowerBandColor, LowerBandColor);
            Clouds.Set("Envelope channel", GradientMode.Horizontal, EnvBandColor, EnvBandColor);
            _ATR = IndicatorsManager.BuildIn.ATR(HistoryDataSeries, ATRPeriod);
            customIndicator = SmoothManager.CreateIndicator(HistoryDataSeries, SmoothMode, Lenght, Phase);
        }

        public override void Update(TickStatus args) 
        {
            // Any other tick status returns here and leaves the plotted values unchanged.
            if (args != TickStatus.FullRecalculation) 
                return;

            // The smoother is fed before the bar-count check, so it receives every price even
            // while the bands are not yet drawn.
            double smoothedValue = customIndicator.GetValue(HistoryDataSeries.GetValue(InputPrice));
            // With ATRPeriod 14, nothing is drawn until the series holds 15 bars.
            if (HistoryDataSeries.Count <= ATRPeriod)
                return;
            // Example: smoothed 100, Deviation 0.1 and ATR 2 give 100.1 and 102 above, and 99.9
            // and 98 below. Which line of each pair lies farther out depends on how the ATR
            // compares with the percent offset.
            double upperTopLine = (1 + Deviation/100)*smoothedValue;
            double lowerTopLine = smoothedValue + _ATR.GetValue(0);
            double upperBottomLine = (1 - Deviation/100) * smoothedValue;
            double lowerBottomLine = smoothedValue - _ATR.GetValue(0);

            Clouds[0].Set(upperTopLine, lowerTopLine);
            Clouds[1].Set(upperBottomLine, lowerBottomLine);
            // The middle cloud spans from the upper ATR line down to the lower percent line, so it
            // covers the area around the smoothed value.
            Clouds[2].Set(lowerTopLine, upperBottomLine);
            Lines[0].SetValue(upperTopLine);
            Lines[1].SetValue(lowerTopLine);
            Lines[2].SetValue(smoothedValue);
            Lines[3].SetValue(upperBottomLine);
            Lines[4].SetValue(lowerBottomLine);
        }
    }
}
