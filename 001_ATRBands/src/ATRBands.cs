/*
 * Draws an ATR channel on the price chart, with an upper band above each bar's high and a lower
 * band below its low, each offset by the ATR times a weight, plus a middle moving-average line.
 * Init builds both built-in indicators from the inputs, Update reads them at offset 0 and writes
 * all three lines, and Complete drops them.
 */
using System;
using TradeApi.Indicators;
using Runtime.Script;
using System.Drawing;
using TradeApi.History;

namespace ATRBands
{
    public class ATRBands : IndicatorBuilder
    {
        /// <summary>
        /// These indices must follow the order in which the constructor calls Lines.Set, since
        /// Update writes the lines by index.
        /// </summary>
        private const int LOWER_BAND = 0, UPPER_BAND = 1, MIDDLE_BAND = 2;

        public ATRBands()
        {

            Credentials.ProjectName = "ATR Bands v2";
            Credentials.Description = "Visual ATR Channel";           
            
            Lines.Set("ATR Lower Band");
            Lines["ATR Lower Band"].Color = Color.Red;
            Lines["ATR Lower Band"].Style = LineStyle.Solid;
            Lines["ATR Lower Band"].Width = 2;
            
            Lines.Set("ATR Upper Band");
            Lines["ATR Upper Band"].Color = Color.Green;
            Lines["ATR Upper Band"].Style = LineStyle.Solid;
            Lines["ATR Upper Band"].Width = 2;

            Lines.Set("ATR Middle Band");
            Lines["ATR Middle Band"].Color = Color.Gray;
            Lines["ATR Middle Band"].Style = LineStyle.Solid;
            SeparateWindow = false;
        }

        [InputParameter(InputType.Combobox, "Type of moving average", 1)]
        [ComboboxItem("Simple", MAMode.Simple)]
        [ComboboxItem("Exponential", MAMode.Exponential)]
        [ComboboxItem("Modified", MAMode.Modified)]
        [ComboboxItem("Linear Weighted", MAMode.LinearWeighted)]
        public MAMode MAType;

        [InputParameter(InputType.Combobox, "Sources prices for MA", 0)]
        [ComboboxItem("Close", PriceType.Close)]
        [ComboboxItem("Open", PriceType.Open)]
        [ComboboxItem("High", PriceType.High)]
        [ComboboxItem("Low", PriceType.Low)]
        [ComboboxItem("Typical", PriceType.Typical)]
        [ComboboxItem("Medium", PriceType.Medium)]
        [ComboboxItem("Weighted", PriceType.Weighted)]
        public PriceType SourcePrices = PriceType.Close;

        [InputParameter(InputType.Numeric, "ATR Periods", 2)]
        [SimpleNumeric(1, 9999)]
        public int MAPeriod = 13;

        [InputParameter(InputType.Numeric, "Weight Coefficient", 3)]
        [SimpleNumeric(1, 5)]
        public int WeightCoef = 1;

        private BuiltInIndicator ma;
        private BuiltInIndicator atr;

        public override void Init()
        {
            // The moving average has period 1 on the chosen price, so only MAType and SourcePrices
            // shape the middle line.
            ma = IndicatorsManager.BuildIn.MA(HistoryDataSeries, 1, MAType, 0, SourcePrices);
            // ATR reuses MAType as its smoothing mode and MAPeriod as its length.
            atr = IndicatorsManager.BuildIn.ATR(HistoryDataSeries, MAPeriod, MAType);
        }

        public override void Update(TickStatus args)
        {
            // Nothing is drawn until the history holds more than MAPeriod bars; with the default
            // 13, the first values appear once Count reaches 14.
            if (HistoryDataSeries.Count <= MAPeriod)
                return;

            double ma_value = ma.GetValue(0, 0);
            double atr_value = atr.GetValue(0, 0);
            
            double high = HistoryDataSeries.GetValue(PriceType.High, 0);
            double low = HistoryDataSeries.GetValue(PriceType.Low, 0);

            Lines[MIDDLE_BAND].SetValue(ma_value, 0);
            // Example: high 105, low 100, ATR 2 and WeightCoef 3 give lower 100 - 6 = 94 and upper
            // 105 + 6 = 111.
            Lines[LOWER_BAND].SetValue(low - atr_value * WeightCoef, 0);
            Lines[UPPER_BAND].SetValue(high + atr_value * WeightCoef, 0);
        }

        public override void Complete()
        {
            // Init must run again before any further Update, because Update dereferences both
            // fields.
            ma = null;
            atr = null;
        }
    }
}
