using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Charting;
using Charting3;
using Indicators;
using Runtime.Script;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using VendorServices = com.TalnoNor.Trading.VendorServices;

namespace Tests.Scripts014
{
    /// <summary>
    /// A compiled indicator script on the chart of a session with the stand-in trading server, as a
    /// user adds it: the chart given the session's account and instrument loads the server's bars,
    /// the script is made an indicator of the chart (ScriptIndicator) and added to it, and runs over
    /// the chart's own bars.
    /// </summary>
    public class ChartScriptTests : IClassFixture<StandInServer>, IClassFixture<ScriptCompileFixture>
    {
        private readonly StandInServer server;
        private readonly ScriptCompileFixture scripts;

        public ChartScriptTests(StandInServer server, ScriptCompileFixture scripts)
        {
            this.server = server;
            this.scripts = scripts;
        }

        /// <summary>
        /// EMA cross added to the EUR/USD chart computes its two averages over the chart's bars: the
        /// script's built-in averages read the bars of the chart's instrument, so each average of the
        /// last bar lies within the closes of the bars.
        /// </summary>
        [Fact]
        public void ScriptAddedToTheChartComputesOverTheServersBars()
        {
            Connect(server);
            Form form = null;
            try
            {
                AdvancedChartControl chart = Tests.Chart017.ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), Core2.AppContext.AppSession().AccountData.GetCurrentUser().PrimaryAccount);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");

                Type type = scripts.Assemblies["005_Valnolor/src/EmaCross.cs"].GetType("Valnolor.EMACross");
                ScriptIndicator indicator = ScriptIndicator.FromScript((ICSharpScript)Activator.CreateInstance(type));
                Assert.True(chart.AddIndicator(indicator, false, true, false, true));
                ChartHost bars = chart.CurrentCashItem;
                Assert.True(WaitFor(() => indicator.BarCount > 0 && indicator.BarCount >= bars.Count), "the script did not run over the chart's bars");

                List<double> closes = Enumerable.Range(0, bars.Count).Select(i => bars.GetInterval(i).Values[BaseInterval.IndexClose]).ToList();
                for (int line = 0; line < 2; line++)
                    Assert.InRange(indicator[line][indicator.BarCount - 1], closes.Min(), closes.Max());
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The program's start steps that a login needs: the vendor plug-in found beside the program,
        /// the application set up, its connection list from the settings' connection node, the active
        /// one connected; waits until the session's data is loaded.
        /// </summary>
        internal static void Connect(StandInServer server)
        {
            LoadVendors();
            if (TradeApplication.Instance == null)
                new TradeApplication();
            TradeApplication.Instance.Initialize();
            XmlDocument settings = new XmlDocument();
            settings.LoadXml(
                "<connectionList activeConnection=\"Local\"><connection name=\"Local\"><properties>" +
                "<property name=\"name\" group=\"hidden\" type=\"3\" value=\"Local\" />" +
                "<property name=\"hostName\" group=\"hidden\" type=\"3\" value=\"" + server.Address + "\" />" +
                "<property name=\"useSSL\" group=\"hidden\" type=\"4\" value=\"False\" />" +
                "<property name=\"user\" group=\"hidden\" type=\"3\" value=\"demo\" />" +
                "<property name=\"password\" group=\"hidden\" type=\"3\" value=\"demo\" />" +
                "</properties></connection></connectionList>");
            TradeApplication.Instance.LoadConnections(settings.DocumentElement);
            TradeApplication.Instance.Connections.ReconnectActive();
            Assert.True(WaitFor(() => Core2.AppContext.AppSession().AccountData.IsReady), "the session's data was not loaded");
        }

        /// <summary>
        /// VendorServices.LoadVendors over the tests' folder (where the build puts VeldeVo.dll, as
        /// beside the program), with the start-up hook's rule (an exported type deriving from the
        /// vendor base) applied in this domain.
        /// </summary>
        private static void LoadVendors()
        {
            if (VendorServices.VendorsNames.Contains("PFSX I"))
                return;
            var previous = VendorServices.CheckAssemblies;
            VendorServices.CheckAssemblies = (storage, baseType, files) =>
            {
                foreach (FileInfo file in files)
                {
                    try
                    {
                        Assembly assembly = Assembly.LoadFrom(file.FullName);
                        if (!assembly.GetExportedTypes().Any(t => t.BaseType == baseType))
                            continue;
                        foreach (string name in VendorServices.GetVendorNames(assembly) ?? new string[0])
                            if (!storage.ContainsKey(name))
                                storage.Add(name, assembly);
                    }
                    catch (Exception)
                    {
                    }
                }
            };
            try
            {
                VendorServices.LoadVendors(Path.GetDirectoryName(typeof(ChartScriptTests).Assembly.Location));
            }
            finally
            {
                VendorServices.CheckAssemblies = previous;
            }
        }

        /// <summary>Waits for the condition, pumping the UI thread's messages (the chart's thread) meanwhile.</summary>
        internal static bool WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
