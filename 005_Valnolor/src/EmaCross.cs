/*
 * Plots two exponential moving averages of a chosen price on the price chart and, if enabled,
 * shades a cloud between them. Init builds both built-in EMA series from the chart history, using
 * the two periods and the selected price source. Each Update copies the current value of each
 * average into its line. The cloud is then fed from those lines, so the lines must be written
 * before the cloud reads them.
 */
namespace Valnolor {
    using System;
    using System.Drawing;
    using System.Linq;
    using Runtime.Script;
    using TradeApi.Indicators;

    public class EMACross : IndicatorBuilder {
        private BuiltInIndicator _EMA;
        private BuiltInIndicator _EMA1;
        [InputParameter(InputType.Integer, "FIRST Period of Exponential Moving Average", 0)]
        [SimpleNumeric(1, 99999)]
        public int MAPeriod1 = 9;

        [InputParameter(InputType.Integer, "Second  Period of Exponential Moving Average", 1)]
        [SimpleNumeric(1, 99999)]
        public int MAPeriod2 = 26;

        [InputParameter(InputType.Combobox, "Sources prices for MA", 3)]
        [ComboboxItem("Close", TradeApi.History.PriceType.Close)]
        [ComboboxItem("Open", TradeApi.History.PriceType.Open)]
        [ComboboxItem("High", TradeApi.History.PriceType.High)]
        [ComboboxItem("Low", TradeApi.History.PriceType.Low)]
        [ComboboxItem("Typical", TradeApi.History.PriceType.Typical)]
        [ComboboxItem("Medium", TradeApi.History.PriceType.Medium)]
        [ComboboxItem("Weighted", TradeApi.History.PriceType.Weighted)]
        public TradeApi.History.PriceType SourcePrices = TradeApi.History.PriceType.Close;

        [InputParameter(InputType.Boolean, "Display clouds", 4)]
        public bool IsCheckedCloud = true;
        [InputParameter(InputType.Color, "Up Trend Marker", 5)]
        public Color UpTrendColor = Color.CadetBlue;

        [InputParameter(InputType.Color, "Down Trend Marker", 6)]
        public Color DownTrendColor = Color.OrangeRed;

        /// <summary>
        /// Registers the two lines and the cloud under fixed names. Update looks them up by the
        /// same strings, so a name changed here must also be changed there.
        /// </summary>
        public EMACross() {
            this.Credentials.Author = "";
            this.Credentials.Description = "";
            this.Credentials.Company = "";
            this.Credentials.Copyrights = "";
            this.Credentials.DateOfCreation = new DateTime(2020, 10, 22);
            this.Credentials.ExpirationDate = DateTime.MinValue;
            this.Credentials.Version = "";
            this.Credentials.Password = "YOUR_SCRIPT_PASSWORD";
            this.Credentials.ProjectName = "EMA cross";

            this.Lines.Set("EMATrend1");
            this.Lines["EMATrend1"].Color = Color.Blue;
            this.Lines.Set("EMATrend2");
            this.Lines["EMATrend2"].Color = Color.Yellow;

            // Default cloud colours are set here; Init applies the colours chosen in the inputs.
            this.Clouds.Set("EMACloud", GradientMode.FirstOverSecond, this.DownTrendColor, this.UpTrendColor);

            this.SeparateWindow = false;
        }

        public override void Init() {
            // With the default periods of 9 and 26, the short name reads EMA(9) EMA(26).
            this.ScriptShortName = string.Format("EMA({0}) EMA({1})", this.MAPeriod1, this.MAPeriod2);
            this.Clouds.Set("EMACloud", GradientMode.FirstOverSecond, this.DownTrendColor, this.UpTrendColor);
            // Both averages get identical arguments apart from the period, so any gap between the
            // two lines comes only from MAPeriod1 versus MAPeriod2.
            this._EMA = this.IndicatorsManager.BuildIn.MA(this.HistoryDataSeries, this.MAPeriod1, TradeApi.Indicators.MAMode.EMA, 0, this.SourcePrices);
            this._EMA1 = this.IndicatorsManager.BuildIn.MA(this.HistoryDataSeries, this.MAPeriod2, TradeApi.Indicators.MAMode.EMA, 0, this.SourcePrices);
        }

        public override void Update(TickStatus args) {
            // Nothing is written until the chart holds at least MAPeriod2 bars. With the default
            // of 26, the first value appears once 26 bars exist.
            if (this.HistoryDataSeries.Count < this.MAPeriod2)
                return;

            this.Lines["EMATrend1"].SetValue((this._EMA.GetValue(0, 0)), 0);
            this.Lines["EMATrend2"].SetValue((this._EMA1.GetValue(0, 0)), 0);

            // The cloud reads back the values just stored at index 0, second line first, so it
            // always matches the plotted lines.
            if (IsCheckedCloud) {
                this.Clouds["EMACloud"].Set(
                    this.Lines["EMATrend2"].GetValue(0),
                    this.Lines["EMATrend1"].GetValue(0),
                    0);
            }
        }
        public override void Complete() {

        }
    }
}
