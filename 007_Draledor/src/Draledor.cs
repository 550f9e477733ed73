/*
 * Plots two ratio lines in a separate window: a fast-period smoothing and a slow-period smoothing
 * of the series, each divided by a middle-period smoothing, around a dashed threshold at 1 where a
 * smoothing equals the middle one. The constructor declares the lines and threshold, Init builds
 * three smoothers sharing one method and phase, and Update passes each the close at index 1 on
 * every tick. Init must run before Update, since the smoother fields stay unset until then.
 */
using TradeApi.Indicators;
using Runtime.Script;
using TradeApi;
using System.Drawing;
using SmoothMath;
using TradeApi.History;

namespace Draledor
{
    public class Draledor : IndicatorBuilder
    {
        [SimpleNumeric(1, 99999)]
        [InputParameter(InputType.Number, "Fast line", 0)]
        public int Fast = 3;

        [SimpleNumeric(1, 99999)]
        [InputParameter(InputType.Number, "Slow line", 1)]
        public int Slow = 20;

        [SimpleNumeric(1, 99999)]
        [InputParameter(InputType.Number, "Media line", 2)]
        public int Media = 8;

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
        [InputParameter(InputType.ComboBox, "Smoothing method", 3)]
        public SmoothMode MA_type = SmoothMode.JJMA;

        [SimpleNumeric(1, 100)]
        [InputParameter(InputType.Number, "Smoothing parameter", 4)]
        public int Phase = 15;

        /// <summary>
        /// Smoother for the Fast period; all three share MA_type and Phase and differ only in
        /// period.
        /// </summary>
        private ISmooth short_handle;
        private ISmooth average_handle;
        private ISmooth long_handle;

        public Draledor()
        {
            Credentials.ProjectName = "Draledor";

            Lines.Set("Fast Line");
            Lines["Fast Line"].Color = Color.Lime;
            Lines["Fast Line"].Width = 2;

            Lines.Set("Slow Line");
            Lines["Slow Line"].Color = Color.Yellow;
            Lines["Slow Line"].Width = 2;

            Thresholds.Set("Media Line");
            Thresholds["Media Line"].Level = 1;
            Thresholds["Media Line"].Style = LineStyle.Dash;

            SeparateWindow = true;
        }

        public override void Init()
        {
            short_handle = SmoothManager.CreateIndicator(HistoryDataSeries, MA_type, Fast, Phase);
            average_handle = SmoothManager.CreateIndicator(HistoryDataSeries, MA_type, Media, Phase);
            long_handle = SmoothManager.CreateIndicator(HistoryDataSeries, MA_type, Slow, Phase);
            // Это краткое имя для отображения в тестере
            ScriptShortName = Credentials.ProjectName + " fast(" + Fast.ToString() + ") long(" + Slow.ToString() + ")";
        }

        #region Events

        public override void Update(TickStatus args)
        {
            if (HistoryDataSeries.Count - 1 >= Media)
            {
                Lines[0].SetValue(short_handle.GetValue(HistoryDataSeries.GetValue(PriceType.Close, 1)) / average_handle.GetValue(HistoryDataSeries.GetValue(PriceType.Close, 1)), 0);
                double slow_value = long_handle.GetValue(HistoryDataSeries.GetValue(PriceType.Close, 1));
                Lines[1].SetValue(HistoryDataSeries.Count - 1 < Slow ? 1 : slow_value / average_handle.GetValue(HistoryDataSeries.GetValue(PriceType.Close, 1)), 0);
            }
            else
            {
                Lines[0].SetValue(1, 0);
            }
        }

        #endregion
    }
}
