using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using com.TalnoNor.Trading.cache;
using OrderTypes;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using VendorServices = com.TalnoNor.Trading.VendorServices;

namespace Tests.Core018
{
    /// <summary>
    /// Positions against the stand-in trading server, joined as the program joins them: the application
    /// and its trade panel made as at start, the connection list from a settings node, the active
    /// connection connected (as the login screen does) until the session's data is ready.
    /// </summary>
    public class PositionTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public PositionTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A market order sent through the connection's order executor (as the order ticket sends it)
        /// is filled by the server, and the fill makes an open position in the connection's cache: the
        /// account's, of the ordered instrument, side and amount, at the fill price. Selling the same
        /// amount closes it: the position leaves the cache.
        /// </summary>
        [Fact]
        public void FilledMarketOrdersOpenAndCloseThePositionOfTheAccount()
        {
            DataCache2 cache = Connect();
            try
            {
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.NotNull(eurUsd);
                Assert.Empty(positions.Positions2);

                Assert.True(cache.ConnectionManager.PlaceOrder(MarketOrder(cache, eurUsd, Buy, account)).Success);

                Assert.True(WaitFor(() => positions.Positions2.Count == 1), "the fill made no position");
                Position2 position = positions.Positions2[0];
                Assert.Same(account, position.Account);
                Assert.Equal("EUR/USD", position.Instrument.ShortName);
                Assert.Equal(Buy, position.Operation);
                Assert.Equal(2, position.Amount);
                Assert.True(position.Price > 0);

                Assert.True(cache.ConnectionManager.PlaceOrder(MarketOrder(cache, eurUsd, Sell, account)).Success);

                Assert.True(WaitFor(() => positions.Positions2.Count == 0), "the opposite fill did not close the position");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A position the server reports at login (opened in an earlier session) follows the market
        /// like one opened while logged in: once the session's data is ready it has its quote, so the
        /// positions panel shows its current price and P/L.
        /// </summary>
        [Fact]
        public void PositionsReportedAtLoginGetTheirQuotes()
        {
            DataCache2 cache = Connect();
            try
            {
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(MarketOrder(cache, eurUsd, Buy, account)).Success);
                Assert.True(WaitFor(() => ((PositionOrderCache)cache.OpenOrdersCache).Positions2.Count == 1), "the fill made no position");
                TradeApplication.Instance.Connections.DisconnectAll();

                cache = Connect();
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Assert.True(WaitFor(() => positions.Positions2.Count == 1), "the login brought no position");
                Position2 position = positions.Positions2[0];
                Assert.True(WaitFor(() => position.HasQuote), "the position from the login has no quote");

                account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(MarketOrder(cache, eurUsd, Sell, account)).Success);
                Assert.True(WaitFor(() => positions.Positions2.Count == 0), "the opposite fill did not close the position");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A position the server reports for a working order that it fills takes that opening order
        /// out of the order book.
        /// </summary>
        [Fact]
        public void PositionOfAFilledOrderTakesTheOrderOutOfTheBook()
        {
            DataCache2 cache = Connect();
            try
            {
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                positions.AddOpenOrder(new com.TalnoNor.Trading.message.OpenOrderMessage { OrderNumber = "9001", Account = account.AccountId, TradableId = "1001", RouteID = 1, OrderType = 10030, Quantity = 2, Price = 1.05, BuySell = Buy, UTCDateTime = DateTime.UtcNow });
                Assert.NotNull(positions.FindOrder("9001"));

                positions.AddPosition(new com.TalnoNor.Trading.message.PositionMessage { PositionId = "9002", OpenOrderId = "9001", Account = account.AccountId, TradableId = "1001", RouteId = 1, OperationType = Buy, Amount = 2, OpenPrice = 1.05, OpenTime = DateTime.UtcNow, CloseTime = DateTime.MinValue, OpenCrossPrice = 1 });

                Assert.Null(positions.FindOrder("9001"));
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        internal const int Buy = 10000;
        internal const int Sell = 10001;

        /// <summary>A day market order for 2 lots, made as the order ticket makes it.</summary>
        internal static App.Messages.OrderRequestMessage MarketOrder(DataCache2 cache, Trading.Orders.IInstrument instrument, int side, Account account)
        {
            return cache.ConnectionManager.CreateOrderMessage(instrument, side, 2, double.NaN, double.NaN, 10008, 10031, account, instrument.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false);
        }

        private DataCache2 Connect()
        {
            return Connect(server.Address);
        }

        /// <summary>
        /// Logs in to the stand-in at the address as the login screen does and waits for the session's data.
        /// </summary>
        internal static DataCache2 Connect(string address)
        {
            LoadVendors();
            if (TradeApplication.Instance == null)
                new TradeApplication();
            if (TradeApplication.TradePanel == null)
                new TesterConfigurator();
            // Each start here makes a new trade manager. The script folders' watchers of the one it replaces are turned
            // off: each holds one of the user's inotify instances until then, and once they run out a later start's
            // watchers are not made (a changed strategy library is then never seen).
            TradeApplication.Instance.TradeManager?.ModuleStore.SetWatchersEnabled(false);
            TradeApplication.Instance.Initialize();
            XmlDocument settings = new XmlDocument();
            settings.LoadXml(
                "<connectionList activeConnection=\"Local\"><connection name=\"Local\"><properties>" +
                "<property name=\"name\" group=\"hidden\" type=\"3\" value=\"Local\" />" +
                "<property name=\"hostName\" group=\"hidden\" type=\"3\" value=\"" + address + "\" />" +
                "<property name=\"useSSL\" group=\"hidden\" type=\"4\" value=\"False\" />" +
                "<property name=\"user\" group=\"hidden\" type=\"3\" value=\"demo\" />" +
                "<property name=\"password\" group=\"hidden\" type=\"3\" value=\"demo\" />" +
                "</properties></connection></connectionList>");
            TradeApplication.Instance.LoadConnections(settings.DocumentElement);
            TradeApplication.Instance.Connections.ReconnectActive();
            Assert.True(WaitFor(() => global::Charting.UserSession.Current.IsReady), "the session's data was not loaded");
            return (DataCache2)(object)global::Charting.UserSession.Current.DCache;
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
                VendorServices.LoadVendors(Path.GetDirectoryName(typeof(PositionTests).Assembly.Location));
            }
            finally
            {
                VendorServices.CheckAssemblies = previous;
            }
        }

        internal static bool WaitFor(Func<bool> condition)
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

        /// <summary>
        /// The table's rows as they are now, copied under the lock the table's own readers take: its panel may add rows
        /// from other threads (its history load, the connection's events) while a test reads them.
        /// </summary>
        internal static QuickTableControls.TableRow[] RowsOf(QuickTableControls.QuickTable table)
        {
            lock (table.positionsMap)
            {
                return table.Rows.ToArray();
            }
        }
    }
}
