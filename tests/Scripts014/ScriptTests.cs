using System;
using System.Collections.Generic;
using System.Linq;
using TradeApi.History;
using TradeApi.Indicators;
using TradeApi.UnitTest.TestHistoryData;
using Xunit;

namespace Tests.Scripts014
{
    public class ScriptTests : IClassFixture<ScriptCompileFixture>
    {
        private readonly ScriptCompileFixture scripts;

        public ScriptTests(ScriptCompileFixture scripts)
        {
            this.scripts = scripts;
        }

        /// <summary>
        /// The program's compiler turns each indicator script into a library against TradeApi.dll and
        /// TradeLogic.dll, with no errors.
        /// </summary>
        [Fact]
        public void ScriptsCompileIntoLibraries()
        {
            foreach (string script in ScriptCompileFixture.Scripts)
            {
                var result = scripts.Results[script];
                Assert.True(result.Item1, script + ": " + string.Join("; ", result.Item2.Select(e => e.Message)));
                Assert.True(scripts.Assemblies.ContainsKey(script), script);
            }
        }

        // Five bars (open, high, low, close, volume), oldest first.
        private static List<ITestHistoryData> FiveBars()
        {
            return ScriptCompileFixture.Bars(
                new double[] { 10, 11, 9, 10, 100 },
                new double[] { 10, 12, 10, 11, 150 },
                new double[] { 11, 12, 9, 10, 120 },
                new double[] { 10, 13, 10, 12, 200 },
                new double[] { 12, 12, 10, 11, 90 });
        }

        /// <summary>VOLUME plots each bar's volume.</summary>
        [Fact]
        public void VolumeLineIsTheBarVolume()
        {
            BuiltInIndicator ind = scripts.Run("022_Volume/src/VOLUME.cs", "Volume.VOLUME", FiveBars());
            Assert.Equal(5, ind.Count);
            // offset 0 = newest bar: 90, 200, 120, 150, 100.
            Assert.Equal(new double[] { 90, 200, 120, 150, 100 }, Enumerable.Range(0, 5).Select(i => ind.GetValue(i, 0)).ToArray());
        }

        /// <summary>OBV adds the volume on an up close and subtracts it on a down close.</summary>
        [Fact]
        public void ObvFollowsCloses()
        {
            BuiltInIndicator ind = scripts.Run("022_Volume/src/OBV.cs", "Volume.OBV", FiveBars());
            // closes 10, 11, 10, 12, 11; the program's OBV starts from the first bar's volume (100),
            // then +150 = 250, -120 = 130, +200 = 330, -90 = 240.
            Assert.Equal(new double[] { 240, 330, 130, 250 }, Enumerable.Range(0, 4).Select(i => ind.GetValue(i, 0)).ToArray());
        }

        /// <summary>PVI moves by the close's change only on bars whose volume rose.</summary>
        [Fact]
        public void PviMovesOnRisingVolume()
        {
            BuiltInIndicator ind = scripts.Run("022_Volume/src/PVI.cs", "Volume.PVI", FiveBars());
            // bar1 = 1; bar2 vol 150>100: 1 + 1*(11-10)/10 = 1.1; bar3 vol 120<150: 1.1;
            // bar4 vol 200>120: 1.1 + 1.1*(12-10)/10 = 1.32; bar5 vol 90<200: 1.32.
            Assert.Equal(1.32, ind.GetValue(0, 0), 10);
            Assert.Equal(1.32, ind.GetValue(1, 0), 10);
            Assert.Equal(1.1, ind.GetValue(2, 0), 10);
            Assert.Equal(1.1, ind.GetValue(3, 0), 10);
        }
    
        /// <summary>MFI (period 3) is the share of the last three bars' money flow that came on rising typical prices.</summary>
        [Fact]
        public void MfiSplitsMoneyFlowByTypicalPrice()
        {
            BuiltInIndicator ind = scripts.Run("022_Volume/src/MFI.cs", "Volume.MFI", FiveBars(), Tuple.Create("mfiPeriod", (object)3));
            // typical (H+L+C)/3: 10, 11, 31/3, 35/3, 11; flow = typical * volume:
            // bar2 up 11*150 = 1650, bar3 down 31/3*120 = 1240, bar4 up 35/3*200 = 7000/3, bar5 down 11*90 = 990.
            // bar5: 100 * (7000/3) / (7000/3 + 1240 + 990) = 100 * 7000/13690 = 51.1322...
            // bar4: 100 * (1650 + 7000/3) / (1650 + 7000/3 + 1240) = 100 * 11950/15670 = 76.2603...
            Assert.Equal(100.0 * 7000 / 13690, ind.GetValue(0, 0), 9);
            Assert.Equal(100.0 * 11950 / 15670, ind.GetValue(1, 0), 9);
        }

        /// <summary>
        /// A built-in indicator made as a script makes one (IndicatorsManager.BuildIn on its
        /// HistoryDataSeries), here by the VOLUME script once it has run over the bars.
        /// </summary>
        private BuiltInIndicator BuiltIn(List<ITestHistoryData> bars, Func<BuiltInIndicators, HistoricalData, BuiltInIndicator> make)
        {
            var host = (IndicatorBuilder)Activator.CreateInstance(scripts.Assemblies["022_Volume/src/VOLUME.cs"].GetType("Volume.VOLUME", true));
            TradeApi.UnitTest.TestIndicator.Test(host, new TimeHistoricalRequest(null, DataType.Trade, Period.Minute, 1), bars);
            return make(host.IndicatorsManager.BuildIn, host.HistoryDataSeries);
        }

        /// <summary>Smoothed RSI (period 2) of closes that only rise has no loss and reads 100, as the simple RSI does.</summary>
        [Fact]
        public void SmoothedRsiOfRisingClosesIsHundred()
        {
            var bars = ScriptCompileFixture.Bars(Enumerable.Range(0, 5).Select(i => new double[] { 10 + i, 10.5 + i, 9.5 + i, 10 + i, 10 }).ToArray());
            BuiltInIndicator rsi = BuiltIn(bars, (b, data) => b.RSI(data, 2, RSIMode.Exponential));
            // bar 3 seeds the averages with gain 1 and loss 0; bars 4 and 5 keep the loss at 0.
            Assert.Equal(new double[] { 100, 100, 100 }, Enumerable.Range(0, 3).Select(i => rsi.GetValue(i, 0)).ToArray());
        }

        /// <summary>
        /// Exponential ADX (period 2, alpha 2/3) smooths +DI and ADX once per bar, however often the bar's
        /// quote comes again (a built-in indicator re-applies the last quote each time it is read).
        /// </summary>
        [Fact]
        public void ExponentialAdxSmoothsOncePerBar()
        {
            var bars = ScriptCompileFixture.Bars(
                new double[] { 9, 10, 8, 9, 1 }, new double[] { 9, 12, 9, 11, 1 }, new double[] { 11, 13, 11, 12, 1 });
            BuiltInIndicator adx = BuiltIn(bars, (b, data) => b.ADX(data, 2, MAMode.EMA));
            // bar 2: +DM 2 over true range 3, +DI = 2/3 * 200/3 = 400/9, ADX = 2/3 * 100 = 200/3.
            // bar 3: +DM 1 over 2, +DI = 400/9 + 2/3 * (50 - 400/9) = 1300/27, ADX = 200/3 + 2/3 * (100 - 200/3) = 800/9.
            Assert.Equal(800.0 / 9, adx.GetValue(0, 0), 9);
            Assert.Equal(1300.0 / 27, adx.GetValue(0, 2), 9);
            Assert.Equal(800.0 / 9, adx.GetValue(0, 0), 9);
            Assert.Equal(200.0 / 3, adx.GetValue(1, 0), 9);
            Assert.Equal(400.0 / 9, adx.GetValue(1, 2), 9);
        }

        /// <summary>ATR Bands (simple ATR over 3 bars, weight 1): low - ATR, high + ATR, middle = close.</summary>
        [Fact]
        public void AtrBandsWidenTheBarByTheAverageTrueRange()
        {
            BuiltInIndicator ind = scripts.Run("001_ATRBands/src/ATRBands.cs", "ATRBands.ATRBands", FiveBars(), Tuple.Create("MAPeriod", (object)3));
            // true range = max(H, prev C) - min(L, prev C): bar2 12-10 = 2, bar3 12-9 = 3, bar4 13-10 = 3, bar5 12-10 = 2.
            // ATR(3): bar4 (2+3+3)/3 = 8/3, bar5 (3+3+2)/3 = 8/3.
            // lines 0 lower, 1 upper, 2 middle; bar5: 10 - 8/3, 12 + 8/3, 11; bar4: 10 - 8/3, 13 + 8/3, 12.
            Assert.Equal(10 - 8.0 / 3, ind.GetValue(0, 0), 9);
            Assert.Equal(12 + 8.0 / 3, ind.GetValue(0, 1), 9);
            Assert.Equal(11, ind.GetValue(0, 2), 9);
            Assert.Equal(10 - 8.0 / 3, ind.GetValue(1, 0), 9);
            Assert.Equal(13 + 8.0 / 3, ind.GetValue(1, 1), 9);
            Assert.Equal(12, ind.GetValue(1, 2), 9);
        }

        /// <summary>RVI (period 1): weighted (1,2,2,1)/6 close-open over weighted high-low; the signal weights the RVI the same way.</summary>
        [Fact]
        public void RelativeVigorIndexWeighsCloseOpenAgainstRange()
        {
            // open 10 on every bar; (high, low, close) per bar, volume 10.
            double[][] hlc =
            {
                new double[] { 12, 9, 11 }, new double[] { 13, 9, 11 }, new double[] { 12, 9, 11 }, new double[] { 13, 9, 11 },
                new double[] { 12, 9, 11 }, new double[] { 14, 9, 12 }, new double[] { 11, 8, 9 }, new double[] { 13, 9, 11 },
                new double[] { 14, 9, 13 }, new double[] { 12, 7, 8 }, new double[] { 12, 9, 11 }, new double[] { 14, 9, 12 },
            };
            var bars = ScriptCompileFixture.Bars(hlc.Select(r => new double[] { 10, r[0], r[1], r[2], 10 }).ToArray());
            BuiltInIndicator ind = scripts.Run("020_RelativeVigorIndex/src/RelativeVigorIndex.cs", "RelativeVigorIndex.RelativeVigorIndex", bars, Tuple.Create("RVIPeriod", (object)1));
            // C-O per bar: 1 1 1 1 1 2 -1 1 3 -2 1 2; H-L: 3 4 3 4 3 5 3 4 5 5 3 5 (newest last).
            // bar12: (2 + 2*1 + 2*(-2) + 3) / (5 + 2*3 + 2*5 + 5) = 3/26; bar11: (1 - 4 + 6 + 1)/(3 + 10 + 10 + 4) = 4/27;
            // bar10: (-2 + 6 + 2 - 1)/(5 + 10 + 8 + 3) = 5/26; bar9: (3 + 2 - 2 + 2)/(5 + 8 + 6 + 5) = 5/24.
            // signal bar12: (3/26 + 2*4/27 + 2*5/26 + 5/24) / 6.
            Assert.Equal(3.0 / 26, ind.GetValue(0, 0), 9);
            Assert.Equal(4.0 / 27, ind.GetValue(1, 0), 9);
            Assert.Equal((3.0 / 26 + 2 * 4.0 / 27 + 2 * 5.0 / 26 + 5.0 / 24) / 6, ind.GetValue(0, 1), 9);
        }
    
        /// <summary>EMA cross (periods 2 and 3): each EMA starts from the simple average of its first bars, then adds alpha of the gap.</summary>
        [Fact]
        public void EmaCrossTracksTwoExponentialAverages()
        {
            BuiltInIndicator ind = scripts.Run("005_Valnolor/src/EmaCross.cs", "Valnolor.EMACross", FiveBars(),
                Tuple.Create("MAPeriod1", (object)2), Tuple.Create("MAPeriod2", (object)3));
            // closes 10, 11, 10, 12, 11.
            // EMA(2), alpha 2/3: bar2 (10+11)/2 = 10.5; bar3 2/3*10 + 1/3*10.5 = 61/6; bar4 2/3*12 + 1/3*61/6 = 205/18;
            // bar5 2/3*11 + 1/3*205/18 = 601/54.
            // EMA(3), alpha 1/2: bar3 (10+11+10)/3 = 31/3; bar4 (12 + 31/3)/2 = 67/6; bar5 (11 + 67/6)/2 = 133/12.
            Assert.Equal(601.0 / 54, ind.GetValue(0, 0), 9);
            Assert.Equal(205.0 / 18, ind.GetValue(1, 0), 9);
            Assert.Equal(133.0 / 12, ind.GetValue(0, 1), 9);
            Assert.Equal(67.0 / 6, ind.GetValue(1, 1), 9);
        }
    
        /// <summary>Envelopes ATR (SMA of 2 closes, ATR of 3 bars, deviation 10%): the average +/- 10% and +/- ATR.</summary>
        [Fact]
        public void EnvelopesAtrBandsAroundTheSmoothedClose()
        {
            BuiltInIndicator ind = scripts.Run("008_EnvelopesATR/src/EATR.cs", "EnvelopesATR.EATR", FiveBars(),
                Tuple.Create("ATRPeriod", (object)3), Tuple.Create("Lenght", (object)2), Tuple.Create("Deviation", (object)10.0));
            // SMA(2) of closes: bar4 (10+12)/2 = 11, bar5 (12+11)/2 = 11.5; ATR(3) at bar5 = (3+3+2)/3 = 8/3 (true ranges as above).
            // bar5 lines: 1.1*11.5 = 12.65, 11.5 + 8/3, 11.5, 0.9*11.5 = 10.35, 11.5 - 8/3.
            Assert.Equal(12.65, ind.GetValue(0, 0), 9);
            Assert.Equal(11.5 + 8.0 / 3, ind.GetValue(0, 1), 9);
            Assert.Equal(11.5, ind.GetValue(0, 2), 9);
            Assert.Equal(10.35, ind.GetValue(0, 3), 9);
            Assert.Equal(11.5 - 8.0 / 3, ind.GetValue(0, 4), 9);
            Assert.Equal(11, ind.GetValue(1, 2), 9);
        }
    
        /// <summary>SuperTrend (ATR 2, factor 1) follows the lower band while closes hold and flips to the upper band on a drop.</summary>
        [Fact]
        public void SuperTrendFlipsOnADrop()
        {
            var bars = ScriptCompileFixture.Bars(
                new double[] { 10, 11, 9, 10, 10 }, new double[] { 10, 12, 10, 11, 10 }, new double[] { 11, 12, 9, 10, 10 },
                new double[] { 10, 13, 10, 12, 10 }, new double[] { 12, 12, 6, 7, 10 }, new double[] { 7, 8, 5, 6, 10 });
            BuiltInIndicator ind = scripts.Run("005_Valnolor/src/SuperTrend.cs", "Valnolor.SuperTrend", bars,
                Tuple.Create("AtrPeriod", (object)2), Tuple.Create("Digit", (object)1));
            // true ranges 2 2 3 3 6 3; ATR(2) from bar2: 2, 2.5, 3, 4.5, 4.5; mid (H+L)/2: 11, 10.5, 11.5, 9, 6.5.
            // bands mid -/+ ATR; bar2 9/13, trend up (close 11 > 0): line 9. bar3 8/13, up, lower band held at 9: 9.
            // bar4 8.5/14.5, up, held at 9: 9. bar5 4.5/13.5, close 7 < 9: down, line = upper 13.5.
            // bar6 2/11, close 6 between 4.5 and 13.5: stays down, upper 11 (not above 13.5): 11.
            Assert.Equal(new double[] { 11, 13.5, 9, 9, 9 }, Enumerable.Range(0, 5).Select(i => ind.GetValue(i, 0)).ToArray());
        }
    
        /// <summary>RSI Laguerre (fixed alpha 0.7, no fractal energy) over a flat close: the four-stage Laguerre filter's up/down share.</summary>
        [Fact]
        public void RsiLaguerreFiltersAFlatClose()
        {
            var bars = ScriptCompileFixture.Bars(Enumerable.Range(0, 5).Select(i => new double[] { 10, 11, 9, 10, 10 }).ToArray());
            BuiltInIndicator ind = scripts.Run("021_RSILaguerre/src/RSILaguerre.cs", "RSI_Laguerre.RSILaguerre", bars,
                Tuple.Create("feLength", (object)1), Tuple.Create("applyFractalsEnergy", (object)false));
            // From bar3 (Count-1 >= 2*feLength), g = 0.3, x = 10, L* start at 0; in units of x:
            // bar3 L0 = 0.7, L1 = -0.3*0.7 = -0.21, L2 = 0.063, L3 = -0.0189;
            //   cu = 0.91 + 0.0819, cd = 0.273: 100*0.9919/1.2649.
            // bar4 L0 = 0.7 + 0.3*0.7 = 0.91, L1 = -0.273 + 0.7 - 0.063 = 0.364, L2 = -0.1092 - 0.21 + 0.0189 = -0.3003,
            //   L3 = 0.09009 + 0.063 - 0.00567 = 0.14742; cu = 0.546 + 0.6643, cd = 0.44772: 100*1.2103/1.65802.
            // bar5 L0 = 0.973, L1 = 0.7273, L2 = 0.05572, L3 = -0.27279: all falling, cd = 0: 100.
            Assert.Equal(100 * 0.9919 / 1.2649, ind.GetValue(2, 0), 9);
            Assert.Equal(100 * 1.2103 / 1.65802, ind.GetValue(1, 0), 9);
            Assert.Equal(100, ind.GetValue(0, 0), 9);
        }

        /// <summary>RSI Laguerre with normalization off: its bands follow the input to 0.8/0.5/0.2, where its 0..1 values lie.</summary>
        [Fact]
        public void RsiLaguerreBandsFollowNormalizationOff()
        {
            var bars = ScriptCompileFixture.Bars(Enumerable.Range(0, 5).Select(i => new double[] { 10, 11, 9, 10, 10 }).ToArray());
            BuiltInIndicator ind = scripts.Run("021_RSILaguerre/src/RSILaguerre.cs", "RSI_Laguerre.RSILaguerre", bars,
                Tuple.Create("feLength", (object)1), Tuple.Create("applyFractalsEnergy", (object)false), Tuple.Create("applyNormalization", (object)false));
            var thresholds = ((IndicatorBuilder)((Indicators.ScriptIndicator)ind.indicator).Script).Thresholds;
            Assert.Equal(new[] { 0.8, 0.5, 0.2 }, new[] { thresholds["OB"].Level, thresholds["MIDDLE"].Level, thresholds["OS"].Level });
            // as in RsiLaguerreFiltersAFlatClose, unscaled.
            Assert.Equal(0.9919 / 1.2649, ind.GetValue(2, 0), 9);
        }

        /// <summary>
        /// Carmine trend recolours a bar above its 17/34/72/144-bar averages as rising (body lines 2/3,
        /// shadows 8/9) and a bar below all four as falling (body 4/5, shadows 10/11), zeroing the rest.
        /// </summary>
        [Fact]
        public void CarmineTrendColoursBarsByTheirAverages()
        {
            // 150 rising bars (open 100+i, high 101.5+i, low 99.5+i, close 100.5+i), then a drop to 20.
            var rows = Enumerable.Range(0, 150).Select(i => new double[] { 100 + i, 101.5 + i, 99.5 + i, 100.5 + i, 10 }).ToList();
            rows.Add(new double[] { 249, 250, 10, 20, 10 });
            BuiltInIndicator ind = scripts.Run("003_CarmineTrend/src/CarmineTrend.cs", "Carmine_Trend.CarmineTrend", ScriptCompileFixture.Bars(rows.ToArray()));
            // bar 149: close 249.5 above all four averages (the 144-bar one is 100.5 + 77.5 = 178).
            Assert.Equal(new double[] { 0, 0, 249, 249.5, 0, 0, 0, 0, 250.5, 248.5, 0, 0 }, Enumerable.Range(0, 12).Select(l => ind.GetValue(1, l)).ToArray());
            // last bar: close 20 below all four.
            Assert.Equal(new double[] { 0, 0, 0, 0, 249, 20, 0, 0, 0, 0, 250, 10 }, Enumerable.Range(0, 12).Select(l => ind.GetValue(0, l)).ToArray());
        }

        /// <summary>
        /// Draledor (SMA, fast 2, media 3, slow 4) divides the fast and slow averages of the previous
        /// close by the media one; the slow line stays at 1 until Count - 1 reaches the slow period.
        /// </summary>
        [Fact]
        public void DraledorDividesAveragesOfThePreviousClose()
        {
            double[] closes = { 10, 11, 12, 14, 13, 15, 16, 18 };
            var bars = ScriptCompileFixture.Bars(closes.Select(c => new double[] { c, c, c, c, 1 }).ToArray());
            BuiltInIndicator ind = scripts.Run("007_Draledor/src/Draledor.cs", "Draledor.Draledor", bars,
                Tuple.Create("Fast", (object)2), Tuple.Create("Media", (object)3), Tuple.Create("Slow", (object)4), Tuple.Create("MA_type", (object)SmoothMath.SmoothMode.SMA));
            // From bar 4 (Count - 1 >= 3) the fast, media and slow averages get the previous close: 12, 14, 13, 15, 16.
            // bar 6: fast (14+13)/2 = 13.5, media (12+14+13)/3 = 13, slow (12+14+13)/3 = 13.
            // bar 7: fast 14, media 14, slow (12+14+13+15)/4 = 13.5. bar 8: fast 15.5, media 44/3, slow 58/4 = 14.5.
            Assert.Equal(15.5 * 3 / 44, ind.GetValue(0, 0), 9);
            Assert.Equal(14.5 * 3 / 44, ind.GetValue(0, 1), 9);
            Assert.Equal(1, ind.GetValue(1, 0), 9);
            Assert.Equal(13.5 / 14, ind.GetValue(1, 1), 9);
            Assert.Equal(13.5 / 13, ind.GetValue(2, 0), 9);
            Assert.Equal(1, ind.GetValue(2, 1), 9);
            // bar 4 (offset 4): the slow line is pinned to 1.
            Assert.Equal(1, ind.GetValue(4, 1), 9);
        }

        /// <summary>
        /// HiLo stair (SMA 2 of highs and lows, no shift): in an uptrend the line is the low average and
        /// never falls; a close below it flips to the high average, which never rises, until a close above.
        /// </summary>
        [Fact]
        public void HiloStairFlipsOnCrossings()
        {
            var bars = ScriptCompileFixture.Bars(
                new double[] { 10, 11, 9, 10.5, 1 }, new double[] { 10.5, 12, 10, 11.5, 1 }, new double[] { 11.5, 13, 11, 12.5, 1 },
                new double[] { 12.5, 14, 12, 13.5, 1 }, new double[] { 13.5, 15, 13, 14.5, 1 }, new double[] { 14.5, 16, 14, 15.5, 1 },
                new double[] { 15, 15.5, 11, 12, 1 }, new double[] { 12, 13, 10, 11, 1 }, new double[] { 11, 16, 10.5, 15, 1 });
            BuiltInIndicator ind = scripts.Run("010_HiloEscandina/src/HiloEscandina.cs", "HiloEscandina.HiloEscandina", bars,
                Tuple.Create("i_MA_PerCal", (object)2), Tuple.Create("I_MA_DesVal", (object)0));
            // A replayed bar runs Update for the bar and once more for its quote. Bar 3 starts up on the
            // low average (10+11)/2 = 10.5; bars 4-6 rise with it: 11.5, 12.5, 13.5.
            // bar 7 closes 12 < 13.5: down on the high average (16+15.5)/2 = 15.75; bar 8: min(14.25, 15.75).
            // bar 9 closes 15 > 14.25: up on the low average (10+10.5)/2 = 10.25.
            Assert.Equal(new double[] { 10.25, 0, 0, 13.5, 12.5, 11.5, 10.5 }, Enumerable.Range(0, 7).Select(i => ind.GetValue(i, 0)).ToArray());
            Assert.Equal(new double[] { 0, 14.25, 15.75, 0, 0, 0, 0 }, Enumerable.Range(0, 7).Select(i => ind.GetValue(i, 1)).ToArray());
        }

        /// <summary>
        /// Relative volume (SMA 3, RVOL trigger 1.2): volume over its average; a bar at or above the trigger
        /// goes to the positive histogram, the others to the negative one.
        /// </summary>
        [Fact]
        public void RelativeVolumeSplitsBarsAtTheTrigger()
        {
            BuiltInIndicator ind = scripts.Run("022_Volume/src/RVOL.cs", "Volume.RVOL", FiveBars(),
                Tuple.Create("maLength", (object)3), Tuple.Create("maType", scripts.Assemblies["022_Volume/src/RVOL.cs"].GetType("Volume.MAType").GetField("SMA").GetValue(null)),
                Tuple.Create("useRVOL", (object)true), Tuple.Create("rvolTrigger", (object)1.2));
            // The script's alert opens the program's alert window where the script builder runs (an earlier test may
            // have started it): closed, so that its table is not left to the finalizer.
            foreach (var screen in System.Windows.Forms.Application.OpenForms.OfType<ProjectWizard.ScriptAlertScreen>().ToList())
                screen.Close();
            // volumes 100, 150, 120, 200, 90. bar4: average 470/3, rvol 600/470 >= 1.2: positive 200.
            // bar5: average 410/3, rvol 270/410: negative 90; the threshold line is 1.2 * average.
            Assert.Equal(0, ind.GetValue(0, 0));
            Assert.Equal(90, ind.GetValue(0, 1));
            Assert.Equal(410.0 / 3, ind.GetValue(0, 2), 9);
            Assert.Equal(270.0 / 410, ind.GetValue(0, 3), 9);
            Assert.Equal(1.2 * 410 / 3, ind.GetValue(0, 5), 9);
            Assert.Equal(200, ind.GetValue(1, 0));
            Assert.Equal(0, ind.GetValue(1, 1));
            Assert.Equal(600.0 / 470, ind.GetValue(1, 3), 9);
        }

        /// <summary>Relative volume with HMA 4: the basis is the Hull average of the volume, WMA 2 of (2 * WMA 2 - WMA 4).</summary>
        [Fact]
        public void RelativeVolumeHullAverageIsOfTheVolume()
        {
            BuiltInIndicator ind = scripts.Run("022_Volume/src/RVOL.cs", "Volume.RVOL", FiveBars(),
                Tuple.Create("maLength", (object)4), Tuple.Create("maType", scripts.Assemblies["022_Volume/src/RVOL.cs"].GetType("Volume.MAType").GetField("HMA").GetValue(null)));
            // volumes 100, 150, 120, 200, 90. bar4: WMA 2 = 520/3, WMA 4 = 156, 2 * 520/3 - 156 = 572/3;
            // bar5: WMA 2 = 380/3, WMA 4 = 135, 355/3; WMA 2 of them: (2 * 355/3 + 572/3) / 3 = 1282/9.
            Assert.Equal(1282.0 / 9, ind.GetValue(0, 2), 9);
        }

        /// <summary>RVOLBS (length 3): volume over its simple average.</summary>
        [Fact]
        public void RvolbsIsVolumeOverItsAverage()
        {
            BuiltInIndicator ind = scripts.Run("022_Volume/src/RVOL.cs", "Volume.RVOLBS", FiveBars(), Tuple.Create("volumeLength", (object)3));
            Assert.Equal(270.0 / 410, ind.GetValue(0, 0), 9);
            Assert.Equal(600.0 / 470, ind.GetValue(1, 0), 9);
            Assert.Equal(360.0 / 370, ind.GetValue(2, 0), 9);
        }

        /// <summary>
        /// VWAP (2 days, all day) on an hourly chart: the daily bars it asks for are summed as typical price
        /// times volume over volume, and each day's value is written at that day's chart bar.
        /// </summary>
        [Fact]
        public void VwapAddsUpTheDailyBarsOfTheCycle()
        {
            DateTime day = new DateTime(2024, 1, 2, 12, 0, 0, DateTimeKind.Utc);
            Func<DateTime, double, double, double, double, List<ITestHistoryData>, List<ITestHistoryData>> add = (t, h, l, c, v, list) =>
            {
                list.Add(new TestHistoryBar { TimeUtc = t, Open = c, High = h, Low = l, Close = c, Volume = v, Ticks = 1 });
                return list;
            };
            var chart = new List<ITestHistoryData>();
            foreach (DateTime t in new[] { day, day.AddHours(1), day.AddHours(2), day.AddDays(1), day.AddDays(1).AddHours(1) })
                add(t, 11, 9, 10, 10, chart);
            var daily = add(day.AddDays(1), 13, 10, 11, 290, add(day, 12, 9, 10, 370, new List<ITestHistoryData>()));
            BuiltInIndicator ind = scripts.Run("022_Volume/src/VWAP.cs", "Volume.VWAP", new TimeHistoricalRequest(null, DataType.Trade, Period.Hour, 1), chart, daily,
                Tuple.Create("DaysCount", (object)2));
            // typical prices 31/3 and 34/3; day 1: 31/3; day 2: (31/3 * 370 + 34/3 * 290) / 660.
            Assert.Equal(31.0 / 3, ind.GetValue(4, 0), 9);
            Assert.Equal((31.0 / 3 * 370 + 34.0 / 3 * 290) / 660, ind.GetValue(1, 0), 9);
        }
            /// <summary>
        /// Multi-timeframe moving average (SMA 2) with the chart's own time frame chosen: the trend line
        /// holds its level while the close stays above it, and the second line copies it.
        /// </summary>
        [Fact]
        public void MultiMovAvgHoldsTheLevelInAnUptrend()
        {
            double[] closes = { 20, 10, 16, 14, 11 };
            var bars = ScriptCompileFixture.Bars(closes.Select(c => new double[] { c, c, c, c, 1 }).ToArray());
            object sma = scripts.Assemblies["005_Valnolor/src/MultiMovAvg.cs"].GetType("Valnolor.StrategyType").GetField("SMA").GetValue(null);
            BuiltInIndicator ind = scripts.Run("005_Valnolor/src/MultiMovAvg.cs", "Valnolor.MultiMovAvg", bars,
                Tuple.Create("Strategy", sma), Tuple.Create("Movavg", (object)2), Tuple.Create("MULTIMovavg", (object)2),
                Tuple.Create("Timeframe", (object)Period.MIN1), Tuple.Create("PeriodValue", (object)1));
            // bar 2: SMA 15, close 10 above the empty level: up, 15. bar 3: SMA 13, close 16 > 15: still up, held at 15.
            // bar 4: SMA 15, close 14 > 13: up, 15. bar 5: SMA 12.5, close 11 < 15: down, 12.5.
            Assert.Equal(new double[] { 12.5, 15, 15, 15 }, Enumerable.Range(0, 4).Select(i => ind.GetValue(i, 0)).ToArray());
            Assert.Equal(new double[] { 12.5, 15, 15, 15 }, Enumerable.Range(0, 4).Select(i => ind.GetValue(i, 1)).ToArray());
        }

        /// <summary>SuperTrend multi-timeframe on the chart's own time frame: both lines are the SuperTrend (as in SuperTrendFlipsOnADrop).</summary>
        [Fact]
        public void SuperTrendMultiTimeframeOnTheChartsFrame()
        {
            var bars = ScriptCompileFixture.Bars(
                new double[] { 10, 11, 9, 10, 10 }, new double[] { 10, 12, 10, 11, 10 }, new double[] { 11, 12, 9, 10, 10 },
                new double[] { 10, 13, 10, 12, 10 }, new double[] { 12, 12, 6, 7, 10 }, new double[] { 7, 8, 5, 6, 10 });
            BuiltInIndicator ind = scripts.Run("005_Valnolor/src/SuperTrendMTv3.cs", "Valnolor.SuperTrendMTv3", bars,
                Tuple.Create("AtrPeriod", (object)2), Tuple.Create("Digit", (object)1), Tuple.Create("DigitM", (object)1),
                Tuple.Create("Timeframe", (object)Period.MIN1), Tuple.Create("PeriodValue", (object)1));
            Assert.Equal(new double[] { 11, 13.5, 9, 9, 9 }, Enumerable.Range(0, 5).Select(i => ind.GetValue(i, 0)).ToArray());
            Assert.Equal(new double[] { 11, 13.5, 9, 9, 9 }, Enumerable.Range(0, 5).Select(i => ind.GetValue(i, 1)).ToArray());
        }
            /// <summary>
        /// The chart's indicator properties carry a script's inputs: a period changed there and applied
        /// recomputes the script with it (ATR Bands: the default 13 bars draw nothing over five bars, 3 does).
        /// </summary>
        [Fact]
        public void InputSetThroughTheIndicatorPropertiesRecomputes()
        {
            BuiltInIndicator ind = scripts.Run("001_ATRBands/src/ATRBands.cs", "ATRBands.ATRBands", FiveBars());
            var indicator = (Indicators.ScriptIndicator)ind.indicator;
            Assert.Equal(0, ind.GetValue(0, 0));
            System.Collections.ArrayList properties = indicator.Properties;
            Charting.DynProperty period = Charting.DynProperty.FindProperty(properties, "ATR Bands v2.MAPeriod");
            Assert.Equal(13, Convert.ToInt32(period.Value));
            period.Value = 3;
            indicator.callBack(properties);
            indicator.Refresh(false);
            // as in AtrBandsWidenTheBarByTheAverageTrueRange: lower band of the last bar 10 - 8/3.
            Assert.Equal(10 - 8.0 / 3, ind.GetValue(0, 0), 9);
            Assert.Equal(12 + 8.0 / 3, ind.GetValue(0, 1), 9);
        }

        /// <summary>
        /// A script input's limits ([SimpleNumeric(1, 999, precision: 2, step: 1)] of RVOLBS' volume length) reach the
        /// number box the settings form builds from the input's saved form, as the strategy dialog does.
        /// </summary>
        [Fact]
        public void InputEditorTakesTheScriptsLimits()
        {
            BuiltInIndicator ind = scripts.Run("022_Volume/src/RVOL.cs", "Volume.RVOLBS", FiveBars());
            System.Collections.ArrayList properties = ((Indicators.ScriptIndicator)ind.indicator).Properties;
            var field = new AppPaths.ConnectionField(properties.OfType<Charting.DynProperty>().Single(p => p.Name.EndsWith(".volumeLength")).ToXmlNode());
            var editor = (Forms2.NumericWrapper)App.Binding.PropertiesForm.CreateControl(field, properties, null, null);
            Assert.Equal(1m, editor.InnerNumeric.Minimum);
            Assert.Equal(999m, editor.InnerNumeric.Maximum);
        }

        /// <summary>
        /// Ibov without the exchange's Bovespa feed: its due date, Selic and rolling points set through the
        /// chart's indicator properties reach the program's Bovespa store, and while the store is not loaded
        /// none of its four levels is drawn.
        /// </summary>
        [Fact]
        public void IbovTakesItsInputsAndDrawsNoLevelsWithoutTheFeed()
        {
            TradeHistory.TradeApplication app = TradeHistory.TradeApplication.Instance ?? new TradeHistory.TradeApplication();
            if (app.Session == null)
                app.Initialize();
            BuiltInIndicator ind = scripts.Run("011_Ibov/src/Ibov.cs", "Ibov.Ibov", FiveBars());
            var indicator = (Indicators.ScriptIndicator)ind.indicator;
            System.Collections.ArrayList properties = indicator.Properties;
            Charting.DynProperty.FindProperty(properties, "Ibov.DueDate").Value = new DateTime(2025, 2, 19);
            Charting.DynProperty.FindProperty(properties, "Ibov.Selic").Value = 13.25;
            Charting.DynProperty.FindProperty(properties, "Ibov.RollingPoints").Value = 450.0;
            indicator.callBack(properties);
            indicator.Refresh(false);
            var store = new BovespaIndicator.BovespaIndicatorDataCache(null);
            try
            {
                Assert.Equal(new DateTime(2025, 2, 19), store.DueDate);
                Assert.Equal(13.25, store.Selic);
                Assert.Equal(450.0, store.RollingPoints);
                Assert.False(store.IsDataLoaded);
            }
            finally
            {
                store.Complete();
            }
            // lines 1-4: IBOV on-line, fair WINFUT, by the Selic, by the rolling points.
            for (int line = 1; line <= 4; line++)
                Assert.Equal(new double[5], Enumerable.Range(0, 5).Select(i => ind.GetValue(i, line)).ToArray());
        }

        /// <summary>
        /// Before the host attaches a script to an indicator its chart reads as null, as its short name
        /// reads empty.
        /// </summary>
        [Fact]
        public void ChartSourceIsNullBeforeTheScriptIsAttached()
        {
            IndicatorBuilder script = new IndicatorBuilder();
            Assert.Equal("", script.ScriptShortName);
            Assert.Null(script.ChartSource);
        }
    }
}
