using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Accounts;
using Positions;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using ColumnKind = WatchlistColumns.ColumnKind;
using VendorServices = com.TalnoNor.Trading.VendorServices;

namespace Tests.Panels015
{
    /// <summary>
    /// The watchlist's rows against the stand-in trading server, joined as the program joins them: the
    /// application's connection list made from a settings node, the active connection connected
    /// (ReconnectActive, as the login screen does) until the session's data is ready, and a row of the
    /// watchlist made, resolved and shown as the watchlist panel adds an instrument.
    /// </summary>
    public class QuotesTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public QuotesTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A shown row of EUR/USD subscribes the instrument's quotes; the stand-in's quotes reach the
        /// row's bid and ask cells (ask above bid) and keep changing them, and each tells the row's
        /// listeners (the watchlist's table repaints the row on that).
        /// </summary>
        [Fact]
        public void WatchlistRowGetsTheStandInsQuotes()
        {
            Connect();
            try
            {
                LorbeVik.Cache.Instruments.InstrumentDescription eurUsd =
                    LorbeVik.Cache.Instruments.InstrumentDescription.CreateInstrumentDescription(default, "1", "EUR/USD", "1001", 1);
                WatchlistItem row = new WatchlistItem(eurUsd, Charting.AppContext.Instance.GetSettings());
                Updates updates = new Updates();
                row.addItemListener(updates);
                row.ResolveInstrument(SearchInstrumentType.BY_ID);
                Assert.NotNull(row.Instrument);
                row.IsDisplayed = true;
                try
                {
                    Assert.True(WaitFor(() => Bid(row) > 0), "no quote reached the row");
                    Assert.True((double)row.getValue((int)ColumnKind.field_ask) > Bid(row));
                    double first = Bid(row);
                    Assert.True(WaitFor(() => Bid(row) > 0 && Bid(row) != first), "the row's bid did not change");
                    int told = updates.Count;
                    Assert.True(WaitFor(() => updates.Count >= told + 3), "the row's listeners were not told of new quotes");
                }
                finally
                {
                    row.ReleaseSubscriptions();
                }
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private sealed class Updates : AccountSelection.IItemListener
        {
            private int count;

            public int Count => Volatile.Read(ref count);

            public void updateItem(ITableItem2.ITableItem item)
            {
                Interlocked.Increment(ref count);
            }
        }

        private static double Bid(WatchlistItem row)
        {
            return (double)row.getValue((int)ColumnKind.field_bid);
        }

        /// <summary>
        /// The program's start steps that a login needs: the vendor plug-in found beside the program, the
        /// application set up, its connection list from the settings' connection node, the active one
        /// connected; waits until the session's data is loaded.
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
        /// VendorServices.LoadVendors over the tests' folder (where the build puts VeldeVo.dll, as beside
        /// the program), with the start-up hook's rule (an exported type deriving from the vendor base)
        /// applied in this domain.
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
                VendorServices.LoadVendors(Path.GetDirectoryName(typeof(QuotesTests).Assembly.Location));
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
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
