using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Charting3;
using TradeHistory;
using Xunit;
using VendorServices = com.TalnoNor.Trading.VendorServices;

namespace Tests.Connect006
{
    /// <summary>
    /// The program's history request against the stand-in trading server, joined as the program joins
    /// it: the application's connection list from a settings node, the active connection connected
    /// until the session's data is ready, and a history request built as the chart's history sources
    /// build it (instrument of the session, range, time frame) asked of the first connection.
    /// </summary>
    public class HistoryTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public HistoryTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// One-minute bars of EUR/USD for the last two hours, of the bid/ask middle (history type
        /// 1001, as the chart asks): the connection's cluster opens its history stream, whose loader
        /// asks the server (403) for the bid and for the ask bars, each on a socket of its own, and
        /// hands on the merged bars (404): sorted, one minute wide, inside the range, valid prices.
        /// The request's sockets leave the history stream's own session up, so the connection stays
        /// connected (a loss of that stream takes the whole connection down).
        /// </summary>
        [Fact]
        public void HistoryRequestGetsTheServersBarsOfTheRange()
        {
            Connect();
            try
            {
                Trading.Orders.IInstrument instrument = TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD");
                Assert.NotNull(instrument);
                HistoryRequest request = new HistoryRequest();
                request.SetInstrument(instrument);
                DateTime now = DateTime.UtcNow;
                request.StartTicks = now.AddHours(-2).Ticks;
                request.EndTicks = now.Ticks;
                request.Options = new TimeFrameInfo(1, 1001);

                List<BaseInterval> bars = TradeApplication.Instance.FirstConnection.GetHistory2(request);

                Assert.NotNull(bars);
                Assert.InRange(bars.Count, 100, 121);
                long minute = TimeSpan.FromMinutes(1).Ticks;
                for (int i = 0; i < bars.Count; i++)
                {
                    BaseInterval bar = bars[i];
                    Assert.Equal(minute, bar.RightTicks - bar.LeftTicks);
                    Assert.InRange(bar.LeftTicks, request.StartTicks - minute, request.EndTicks);
                    Assert.True(bar.IsValidBar);
                    Assert.True(bar.Values[BaseInterval.IndexHigh] >= bar.Values[BaseInterval.IndexLow]);
                    if (i > 0)
                        Assert.True(bar.LeftTicks > bars[i - 1].LeftTicks);
                }
                Assert.True(TradeApplication.Instance.FirstConnection.VendorConnectionObject.Connected, "the history request took the connection down");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// Ticks (period 0) of the last minute: the quote history gives one tick per quote of the
        /// server (bid below ask, no width), the trades history (type 4, as the VWAP's volume history
        /// asks it) the server's trades with their price and size; both in time order.
        /// </summary>
        [Fact]
        public void TickHistoryGetsTheServersQuotesAndTrades()
        {
            Connect();
            try
            {
                Trading.Orders.IInstrument instrument = TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD");
                Assert.NotNull(instrument);
                foreach (int historyType in new[] { 1, 4 })
                {
                    HistoryRequest request = new HistoryRequest();
                    request.SetInstrument(instrument);
                    DateTime now = DateTime.UtcNow;
                    request.StartTicks = now.AddMinutes(-1).Ticks;
                    request.EndTicks = now.Ticks;
                    request.Options = new TimeFrameInfo(0, historyType);

                    List<BaseInterval> ticks = TradeApplication.Instance.FirstConnection.GetHistory2(request);

                    Assert.NotNull(ticks);
                    // The server quotes every 100 ms and trades every fourth quote.
                    if (historyType == 1)
                        Assert.InRange(ticks.Count, 500, 601);
                    else
                        Assert.InRange(ticks.Count, 125, 151);
                    for (int i = 0; i < ticks.Count; i++)
                    {
                        BaseInterval tick = ticks[i];
                        Assert.Equal(tick.LeftTicks, tick.RightTicks);
                        Assert.InRange(tick.LeftTicks, request.StartTicks, request.EndTicks);
                        if (historyType == 1)
                            Assert.True(tick.Values[0] < tick.Values[1]);
                        else
                            Assert.True(tick.Values[0] > 0 && tick.Volume == 100000);
                        if (i > 0)
                            Assert.True(tick.LeftTicks > ticks[i - 1].LeftTicks);
                    }
                }
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The history cache's reload check (HistoryProvider.ApplyReloadHistoryId hands the request on
        /// to the vendor): the id of the last change of the instrument's history comes from the
        /// server (437) into the request's answer; the stand-in's history never changes (id 0).
        /// </summary>
        [Fact]
        public void ReloadIdOfAHistoryComesFromTheServer()
        {
            Connect();
            try
            {
                HistoryRequest request = new HistoryRequest();
                request.SetInstrument(TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                request.Options = new TimeFrameInfo(1, 1);
                Connections.TradeMessage2 reload = null;
                // The program waits a second for the answer; a busy machine's stand-in can answer later.
                for (int attempt = 0; attempt < 5 && (reload?.Fill == null || reload.Fill.ReloadTime == default(DateTime)); attempt++)
                {
                    reload = new Connections.TradeMessage2 { Side = request, OrderId = 0 };
                    ((Connections.ConnectionEndpoint)TradeApplication.Instance.FirstConnection.VendorConnectionObject).SendMessageToVendor(reload);
                }

                Assert.NotNull(reload.Fill);
                Assert.Equal(0, reload.Fill.ReloadId);
                Assert.InRange(reload.Fill.ReloadTime, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow);
            }
            finally
            {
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
            // The replaced trade manager's folder watchers are turned off, as in PositionTests.Connect.
            TradeApplication.Instance.TradeManager?.ModuleStore.SetWatchersEnabled(false);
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
            Assert.True(WaitFor(() => global::Charting.UserSession.Current.IsReady), "the session's data was not loaded");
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
                VendorServices.LoadVendors(Path.GetDirectoryName(typeof(HistoryTests).Assembly.Location));
            }
            finally
            {
                VendorServices.CheckAssemblies = previous;
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
