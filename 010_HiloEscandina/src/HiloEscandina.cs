/*
 * Draws a stair-step trailing line from two moving averages, one over bar highs and one over bar
 * lows, and switches between an up line and a down line when price crosses it. Init builds both
 * averages and prepares the three output lines. Update then runs on each tick: it seeds the first
 * calculated bar, and after that it decides each bar's side from the previous bar's mode value.
 * The mode line holds 1 for up and -1 for down, is hidden, and carries the trend state from bar to
 * bar.
 */
using System;
using System.Drawing;
using Runtime.Script;
using TradeApi.Indicators;
using TradeApi.History;

namespace HiloEscandina
{
    /// <summary>
    /// Mode values written to the third line. Update only tests whether the previous mode is above
    /// zero, so any other stored value, including the empty value 0, is handled as a down trend.
    /// </summary>
    internal static class Tendencia
    {
        public const int c_ModTenAlt = 1;
        public const int c_ModTenLat = 0;
        public const int c_ModTenBai = -1;

    }

    public class HiloEscandina : IndicatorBuilder 
    {
        #region Inputs
        [InputParameter(InputType.SimpleNumeric, "Periodos", 0)]
        [SimpleNumeric(0)]
        public int i_MA_PerCal = 14;
        [InputParameter(InputType.Combobox, "Type of Moving Average", 1)]
        [ComboboxItem("Simple", MAMode.Simple)]
        [ComboboxItem("Exponential", MAMode.Exponential)]
        [ComboboxItem("Modified", MAMode.Modified)]
        [ComboboxItem("Linear Weighted", MAMode.LinearWeighted)]
        public MAMode i_MA_ModCal;
        [InputParameter(InputType.Combobox, "Ajuste De Periodo", 1)]
        [ComboboxItem("Shift 0", ((object)0))]
        [ComboboxItem("Shift 1", ((object)1))]
        [ComboboxItem("Shift 2", ((object)2))]
        [ComboboxItem("Shift 3", ((object)3))]
        [ComboboxItem("Shift 4", ((object)4))]
        [ComboboxItem("Shift 5", ((object)5))]
        [ComboboxItem("Shift 6", ((object)6))]
        [ComboboxItem("Shift 7", ((object)7))]
        public int I_MA_DesVal = 1;
        [InputParameter(InputType.Combobox, "Controle de retorno da Tendência", 14)]
        [ComboboxItem("Não pode Retornar", ((object)false))]
        [ComboboxItem("Pode Retornar", ((object)true))]
        public Boolean I_PerRetTen;
        #endregion

        /// <summary>
        /// This cast stays null when the history series is not bar data, and Update then returns
        /// without drawing.
        /// </summary>
        private BarData m_CurBarDat;
        private BuiltInIndicator m_IndMA_Max;
        private BuiltInIndicator m_IndMA_Min;
        /// <summary>
        /// Stays true until the first bar that passes the length check; that bar seeds the lines
        /// instead of comparing them with a previous bar.
        /// </summary>
        private bool m_PriBarCal;
        private System.Drawing.Pen m_PenTraAlt;
        private System.Drawing.Pen m_PenTraBai;

        public HiloEscandina()
        {

            Credentials.Author ="Joao Exemplo";
            Credentials.Company ="";
            Credentials.Copyrights ="";
            Credentials.DateOfCreation =DateTime.Now;
            Credentials.ExpirationDate =DateTime.MaxValue;
            Credentials.Version ="";
            Credentials.Password ="<PASSWORD_HASH>";
            Credentials.ProjectName ="HiLo Escadinha";

            ScriptShortName = "HE";

            Lines.Set("Trend Up");
            Lines["Trend Up"].Style = LineStyle.Stair;

            Lines.Set("Trend Down");
            Lines["Trend Down"].Color = Color.Red;
            Lines["Trend Down"].Style = LineStyle.Stair;

            Lines.Set("Mode");
            Lines["Mode"].Color = Color.Aqua;

            SeparateWindow = false;
        }

        public override void Init()
        {
            this.m_CurBarDat = this.HistoryDataSeries as BarData;

            m_IndMA_Max = IndicatorsManager.BuildIn.MA(this.HistoryDataSeries, this.i_MA_PerCal, this.i_MA_ModCal, this.I_MA_DesVal, PriceType.High);
            m_IndMA_Min = IndicatorsManager.BuildIn.MA(this.HistoryDataSeries, this.i_MA_PerCal, this.i_MA_ModCal, this.I_MA_DesVal, PriceType.Low);

            this.m_PriBarCal = true;
            this.Lines[0].Visible = true;
            this.Lines[1].Visible = true;
            this.Lines[2].Visible = false;
            // Zero is registered as the empty value, and Update writes 0 to whichever trend line
            // is inactive, so the up and down lines do not both carry a level after the first bar.
            this.Lines[0].SetEmptyValue(0);
            this.Lines[1].SetEmptyValue(0);
            this.Lines[2].SetEmptyValue(0);

            this.m_PenTraAlt = new Pen(this.Lines[0].Color, this.Lines[0].Width);
            this.m_PenTraBai = new Pen(this.Lines[1].Color, this.Lines[1].Width);

        }
        public override void Update(TickStatus args)
        {
            // Waits until there are more bars than the averaging period; with 14 periods the first
            // calculation happens once 15 bars exist.
            if (this.m_CurBarDat == null || ((HistoricalData)this.m_CurBarDat).Count <= this.i_MA_PerCal)
            {
                return;
            }

            double m_ClosVal = this.m_CurBarDat.GetClose(0);
            double m_OpenVal = this.m_CurBarDat.GetOpen(0);
            double m_IndValMax = this.m_IndMA_Max.Lines[0].GetValue(0);
            double m_IndValMin = this.m_IndMA_Min.Lines[0].GetValue(0);

            // The first bar has no previous line to compare against, so its mode comes from the
            // bar's own direction: a close above the open starts an up trend, and anything else
            // starts a down trend.
            if (this.m_PriBarCal)
            {
                this.m_PriBarCal = false;
                this.Lines[0].SetValue(m_IndValMax, 0);
                this.Lines[1].SetValue(m_IndValMin, 0);
                if (m_ClosVal > m_OpenVal)
                {
                    this.Lines[2].SetValue(Tendencia.c_ModTenAlt, 0);
                }
                else
                {
                    this.Lines[2].SetValue(Tendencia.c_ModTenBai, 0);
                }
            }

            else
            {
                double dInd1 = this.Lines[0].GetValue(1);
                double dInd2 = this.Lines[1].GetValue(1);

                // A previous mode above zero means the last bar was in an up trend, whose level is
                // dInd1; otherwise the down level dInd2 is the one that matters.
                if (this.Lines[2].GetValue(1) > 0)
                {

                    // Either the close or the open falling below the previous up level flips the
                    // trend to down, and the down line restarts at the high average.
                    if (m_ClosVal < dInd1 || m_OpenVal < dInd1)
                    {
                        this.Lines[0].SetValue(0, 0);
                        this.Lines[1].SetValue(m_IndValMax, 0);
                        this.Lines[2].SetValue(Tendencia.c_ModTenBai, 0);
                    }
                    else
                    {
                        // Unless the trend may return, the up line never falls: a previous level
                        // of 10.0 and a new low average of 9.8 keep 10.0.
                        m_IndValMin = this.I_PerRetTen ? m_IndValMin : Math.Max(m_IndValMin, dInd1);
                        this.Lines[1].SetValue(0, 0);
                        this.Lines[0].SetValue(m_IndValMin, 0);
                        this.Lines[2].SetValue(Tendencia.c_ModTenAlt, 0);
                    }
                }
                else
                {
                    // Mirror of the up case: a close or open above the previous down level flips
                    // the trend to up, and the up line starts from the low average.
                    if (m_ClosVal > dInd2 || m_OpenVal > dInd2)
                    {
                        this.Lines[1].SetValue(0, 0);
                        this.Lines[0].SetValue(m_IndValMin, 0);
                        this.Lines[2].SetValue(Tendencia.c_ModTenAlt, 0);
                    }
                    else
                    {
                        // Unless return is allowed, the down line never rises: a previous level of
                        // 20.0 and a new high average of 20.3 keep 20.0.
                        m_IndValMax = this.I_PerRetTen ? m_IndValMax : Math.Min(m_IndValMax, dInd2);
                        this.Lines[1].SetValue(m_IndValMax, 0);
                        this.Lines[0].SetValue(0, 0);
                        this.Lines[2].SetValue(Tendencia.c_ModTenBai, 0);
                    }
                }
            }
        }
    }
}
