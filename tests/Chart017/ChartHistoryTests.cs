using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Charting;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using VendorServices = com.TalnoNor.Trading.VendorServices;

namespace Tests.Chart017
{
    /// <summary>
    /// A chart of an instrument of a session with the stand-in trading server, joined as the program
    /// joins it: the application's connection list from a settings node, the active connection
    /// connected until the session's data is ready, then the chart given the session's instrument (as
    /// the chart panel's symbol box gives it), which loads its history from the connection.
    /// </summary>
    public class ChartHistoryTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public ChartHistoryTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The chart of EUR/USD, given the session's account and the instrument as the chart panel
        /// gives them, gets the stand-in's one-minute bars through its own history request and draws
        /// them as candles in the up and down colours.
        /// </summary>
        [Fact]
        public void ChartOfAnInstrumentDrawsTheServersBars()
        {
            Connect();
            Form form = null;
            try
            {
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), Core2.AppContext.AppSession().AccountData.GetCurrentUser().PrimaryAccount);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");

                Dictionary<int, int> colours = ChartTests.Paint(chart);
                Assert.True(ChartTests.Count(colours, chart.MainPriceRenderer.UpBrush.Color) > 100);
                Assert.True(ChartTests.Count(colours, chart.MainPriceRenderer.DownBrush.Color) > 100);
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
        private void Connect()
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
                VendorServices.LoadVendors(Path.GetDirectoryName(typeof(ChartHistoryTests).Assembly.Location));
            }
            finally
            {
                VendorServices.CheckAssemblies = previous;
            }
        }

        /// <summary>Waits for the condition, pumping the UI thread's messages (the chart's thread) meanwhile.</summary>
        private static bool WaitFor(Func<bool> condition)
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
