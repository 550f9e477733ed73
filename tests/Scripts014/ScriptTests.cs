using System;
using System.Collections.Generic;
using System.Linq;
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
    }
}
