using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BuildTools;
using TradeApi.History;
using TradeApi.Indicators;
using TradeApi.UnitTest;
using TradeApi.UnitTest.TestHistoryData;

namespace Tests.Scripts014
{
    /// <summary>
    /// Compiles the indicator scripts once with the program's own compiler (BuildTools.ExternalCompiler,
    /// as ScriptModule calls it: one source file a library, referencing TradeApi.dll and TradeLogic.dll
    /// from RREB's bin folder) and keeps the result of each.
    /// </summary>
    public class ScriptCompileFixture
    {
        public static readonly string[] Scripts =
        {
            "022_Volume/src/VOLUME.cs",
            "022_Volume/src/OBV.cs",
            "022_Volume/src/PVI.cs",
            "022_Volume/src/MFI.cs",
            "001_ATRBands/src/ATRBands.cs",
            "020_RelativeVigorIndex/src/RelativeVigorIndex.cs",
            "005_Valnolor/src/EmaCross.cs",
            "008_EnvelopesATR/src/EATR.cs",
            "005_Valnolor/src/SuperTrend.cs",
            "021_RSILaguerre/src/RSILaguerre.cs",
            "003_CarmineTrend/src/CarmineTrend.cs",
            "007_Draledor/src/Draledor.cs",
            "010_HiloEscandina/src/HiloEscandina.cs",
            "012_L2/src/L2.cs",
            "022_Volume/src/VWAP.cs",
            "022_Volume/src/RVOL.cs",
            "005_Valnolor/src/MultiMovAvg.cs",
            "005_Valnolor/src/SuperTrendMTv3.cs",
            "011_Ibov/src/Ibov.cs",
        };

        public readonly Dictionary<string, Tuple<bool, List<CompilerError>>> Results = new Dictionary<string, Tuple<bool, List<CompilerError>>>();
        public readonly Dictionary<string, Assembly> Assemblies = new Dictionary<string, Assembly>();

        public ScriptCompileFixture()
        {
            string testBin = AppDomain.CurrentDomain.BaseDirectory;
            string root = Path.GetFullPath(Path.Combine(testBin, "..", "..", ".."));
            string programBin = Path.Combine(root, "019_RREB", "bin", "Debug");
            string output = Path.Combine(Path.GetTempPath(), "scripts014-" + Guid.NewGuid().ToString("N"));

            ExternalCompiler compiler = new ExternalCompiler();
            foreach (string script in Scripts)
            {
                string source = Path.Combine(root, script);
                CompileOptions options = new CompileOptions(source, output, source);
                options.Outputs.Add(Path.Combine(programBin, "TradeApi.dll"));
                options.Outputs.Add(Path.Combine(programBin, "TradeLogic.dll"));
                Tuple<bool, List<CompilerError>> result = compiler.CompileAssemblyAsync(options).GetAwaiter().GetResult();
                Results[script] = result;
                if (result.Item1)
                    Assemblies[script] = Assembly.LoadFrom(Path.Combine(output, Path.GetFileNameWithoutExtension(script) + ".dll"));
            }
        }

        /// <summary>
        /// Makes the named indicator class of a compiled script, sets the given inputs (public
        /// fields), runs it through TradeApi's harness over the bars and returns the indicator.
        /// </summary>
        internal BuiltInIndicator Run(string script, string className, List<ITestHistoryData> bars, params Tuple<string, object>[] inputs)
        {
            return Run(script, className, new TimeHistoricalRequest(null, DataType.Trade, Period.Minute, 1), bars, null, inputs);
        }

        /// <summary>
        /// As Run, on a chart of the given request; the bars of loaded, when given, then reach the
        /// script as the history it requested (HistoricalDataManager.OnLoaded).
        /// </summary>
        internal BuiltInIndicator Run(string script, string className, HistoricalRequest request, List<ITestHistoryData> bars, List<ITestHistoryData> loaded, params Tuple<string, object>[] inputs)
        {
            Type type = Assemblies[script].GetType(className, true);
            IndicatorBuilder builder = (IndicatorBuilder)Activator.CreateInstance(type);
            foreach (Tuple<string, object> input in inputs)
                type.GetField(input.Item1).SetValue(builder, input.Item2);
            return TestIndicator.Test(builder, request, bars, loaded);
        }

        /// <summary>One-minute bars from (open, high, low, close, volume) rows, oldest first.</summary>
        internal static List<ITestHistoryData> Bars(params double[][] rows)
        {
            List<ITestHistoryData> bars = new List<ITestHistoryData>();
            DateTime start = new DateTime(2024, 1, 2, 10, 0, 0, DateTimeKind.Utc);
            for (int i = 0; i < rows.Length; i++)
                bars.Add(new TestHistoryBar { TimeUtc = start.AddMinutes(i), Open = rows[i][0], High = rows[i][1], Low = rows[i][2], Close = rows[i][3], Volume = rows[i][4], Ticks = 1 });
            return bars;
        }
    }
}
