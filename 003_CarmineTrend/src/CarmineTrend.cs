/*
 * Draws price bars on the chart as histogram pairs, colored by where each bar's close sits against
 * four simple moving averages of 17, 34, 72 and 144 periods. Init binds the bar history and builds
 * the averages once. Every Update then calls ProcessaBarra for offsets 0, 1 and 2. ProcessaBarra
 * picks one of three color groups, writes open, close, high and low into that group's four series,
 * and writes zero into the other eight series so each offset shows a single color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using TradeApi.History;
using TradeApi.Indicators;
using Runtime.Script;

namespace Carmine_Trend
{
    public class CarmineTrend : IndicatorBuilder
    {
        /// <summary>
        /// Set in Init with an as cast, so it is null before Init runs or if the history series is
        /// not BarData.
        /// </summary>
        public BarData m_CurBarDat;
        /// <summary>
        /// Read in ProcessaBarra at the same offset as the bar; Init builds all four with
        /// MAMode.SMA, over 17, 34, 72 and 144 bars respectively.
        /// </summary>
        public BuiltInIndicator m_MAvSMA017;
        public BuiltInIndicator m_MAvEMA034;
        public BuiltInIndicator m_MAvSMA072;
        public BuiltInIndicator m_MAvEMA144;

        /// <summary>
        /// Registers thirteen histogram series. ProcessaBarra reaches them by position, taking that
        /// position to follow the order of these Set calls: 0-1 and 6-7 white, 2-3 and 8-9 blue,
        /// 4-5 and 10-11 red.
        /// </summary>
        public CarmineTrend()
        {
            Credentials.ProjectName = "Carmine_Trend";
            SeparateWindow = false;

            Lines.Set("NeutraUp");
            Lines["NeutraUp"].Color = Color.White;
            Lines["NeutraUp"].Width = 5;
            Lines["NeutraUp"].Style = LineStyle.Histogram;

            Lines.Set("NeutraDown");
            Lines["NeutraDown"].Color = Color.White;
            Lines["NeutraDown"].Width = 5;
            Lines["NeutraDown"].Style = LineStyle.Histogram;

            Lines.Set("AltaUp");
            Lines["AltaUp"].Color = Color.Blue;
            Lines["AltaUp"].Width = 5;
            Lines["AltaUp"].Style = LineStyle.Histogram;

            Lines.Set("AltaDown");
            Lines["AltaDown"].Color = Color.Blue;
            Lines["AltaDown"].Width = 5;
            Lines["AltaDown"].Style = LineStyle.Histogram;

            Lines.Set("BaixaUp");
            Lines["BaixaUp"].Color = Color.Red;
            Lines["BaixaUp"].Width = 5;
            Lines["BaixaUp"].Style = LineStyle.Histogram;

            Lines.Set("BaixaDown");
            Lines["BaixaDown"].Color = Color.Red;
            Lines["BaixaDown"].Width = 5;
            Lines["BaixaDown"].Style = LineStyle.Histogram;

            Lines.Set("NeutraSombUp");
            Lines["NeutraSombUp"].Color = Color.White;
            Lines["NeutraSombUp"].Width = 5;
            Lines["NeutraSombUp"].Style = LineStyle.Histogram;

            Lines.Set("NeutraSombDown");
            Lines["NeutraSombDown"].Color = Color.White;
            Lines["NeutraSombDown"].Width = 5;
            Lines["NeutraSombDown"].Style = LineStyle.Histogram;

            Lines.Set("AltaSombUp");
            Lines["AltaSombUp"].Color = Color.Blue;
            Lines["AltaSombUp"].Style = LineStyle.Histogram;

            Lines.Set("AltaSombDown");
            Lines["AltaSombDown"].Color = Color.Blue;
            Lines["AltaSombDown"].Style = LineStyle.Histogram;

            Lines.Set("BaixaSombUp");
            Lines["BaixaSombUp"].Color = Color.Red;
            Lines["BaixaSombUp"].Style = LineStyle.Histogram;

            Lines.Set("BaixaSombDown");
            Lines["BaixaSombDown"].Color = Color.Red;
            Lines["BaixaSombDown"].Style = LineStyle.Histogram;

            Lines.Set("Carmine");
            Lines["Carmine"].Color = Color.Blue;
            Lines["Carmine"].Style = LineStyle.Histogram;
        }

        public override void Init()
        {
            m_CurBarDat = HistoryDataSeries as BarData;
            m_MAvSMA017 = IndicatorsManager.BuildIn.MA(HistoryDataSeries, 17, MAMode.SMA);
            m_MAvEMA034 = IndicatorsManager.BuildIn.MA(HistoryDataSeries, 34, MAMode.SMA);
            m_MAvSMA072 = IndicatorsManager.BuildIn.MA(HistoryDataSeries, 72, MAMode.SMA);
            m_MAvEMA144 = IndicatorsManager.BuildIn.MA(HistoryDataSeries, 144, MAMode.SMA);
        }

        /// <summary>
        /// Recomputes the latest three offsets on each tick, so a bar whose close crosses an
        /// average is recolored; older offsets keep whatever was last written to them.
        /// </summary>
        public override void Update(TickStatus args)
        {
            ProcessaBarra(0);
            ProcessaBarra(1);
            ProcessaBarra(2);
        }

        private void ProcessaBarra(int p_NumBarTRa)
        {
            // Skips offsets the history does not hold yet; with only two bars loaded, offset 2 is
            // left untouched.
            if (p_NumBarTRa < m_CurBarDat.Count)
            {
                double closes = m_CurBarDat.GetClose(p_NumBarTRa);

                double m_MAvSMA017v = m_MAvSMA017.GetValue(0, p_NumBarTRa);
                double m_MAvEMA034v = m_MAvEMA034.GetValue(0, p_NumBarTRa);
                double m_MAvSMA072v = m_MAvSMA072.GetValue(0, p_NumBarTRa);
                double m_MAvEMA144v = m_MAvEMA144.GetValue(0, p_NumBarTRa);

                // A close strictly below all four averages goes to the red group, and one strictly
                // above all four goes to the blue group. Anything else, including a close equal to
                // any average, goes to the white group. For example, close 10 against 11, 12, 10.5
                // and 13 is red, while close 10 against 11, 12, 10 and 13 is white.
                if (closes < m_MAvSMA017v && closes < m_MAvEMA034v && closes < m_MAvSMA072v && closes < m_MAvEMA144v)
                {
                    Lines[4].SetValue(m_CurBarDat.GetOpen(p_NumBarTRa), p_NumBarTRa);
                    Lines[5].SetValue(m_CurBarDat.GetClose(p_NumBarTRa), p_NumBarTRa);
                    Lines[10].SetValue(m_CurBarDat.GetHigh(p_NumBarTRa), p_NumBarTRa);
                    Lines[11].SetValue(m_CurBarDat.GetLow(p_NumBarTRa), p_NumBarTRa);
                    // These are the eight positions of the other two groups. Clearing them matters
                    // because a bar classified differently on an earlier tick would otherwise keep
                    // its old color beside the new one.
                    List<int> arr = new List<int>()
                    {
                        0, 1, 2, 3, 6, 7, 8, 9
                    };
                    fillWithZero(arr, p_NumBarTRa);
                }
                else if (closes > m_MAvSMA017v && closes > m_MAvEMA034v && closes > m_MAvSMA072v && closes > m_MAvEMA144v)
                {
                    Lines[2].SetValue(m_CurBarDat.GetOpen(p_NumBarTRa), p_NumBarTRa);
                    Lines[3].SetValue(m_CurBarDat.GetClose(p_NumBarTRa), p_NumBarTRa);
                    Lines[8].SetValue(m_CurBarDat.GetHigh(p_NumBarTRa), p_NumBarTRa);
                    Lines[9].SetValue(m_CurBarDat.GetLow(p_NumBarTRa), p_NumBarTRa);
                    List<int> arr = new List<int>()
                    {
                        0, 1,
                        4, 5, 6, 7,
                        10, 11,
                    };
                    fillWithZero(arr, p_NumBarTRa);
                }
                else
                {
                    // The mixed case writes positions 0, 1, 6 and 7 and clears the blue and red
                    // positions.
                    Lines[0].SetValue(m_CurBarDat.GetOpen(p_NumBarTRa), p_NumBarTRa);
                    Lines[1].SetValue(m_CurBarDat.GetClose(p_NumBarTRa), p_NumBarTRa);
                    Lines[6].SetValue(m_CurBarDat.GetHigh(p_NumBarTRa), p_NumBarTRa);
                    Lines[7].SetValue(m_CurBarDat.GetLow(p_NumBarTRa), p_NumBarTRa);
                    List<int> arr = new List<int>()
                    {
                        2, 3,
                        4, 5, 8, 9,
                        10, 11
                    };
                    fillWithZero(arr, p_NumBarTRa);
                }
            }
        }

        /// <summary>
        /// Writes zero at the given offset into each listed position; no caller lists position 12,
        /// so it is never cleared here.
        /// </summary>
        void fillWithZero(List<int> arr, int p_NumBarTRa)
        {
            arr.ForEach((x) => { Lines[x].SetValue(0d, p_NumBarTRa); });
        }
    }
}
