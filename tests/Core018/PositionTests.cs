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
        /// account's, of the ordered instrument and side, at the fill price.
        /// </summary>
        [Fact]
        public void FilledMarketOrderOpensThePositionOfTheAccount()
        {
            DataCache2 cache = Connect();
            try
            {
                PositionOrderCache positions = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                App.Messages.OrderRequestMessage order = new App.Messages.OrderRequestMessage();
                order.Instrument = LorbeVik.Cache.Instruments.InstrumentDescription.CreateInstrumentDescription(default, "1", "EUR/USD", "1001", 1);
                order.DisplayQuantity = 10000;
                order.Price = 1;
                order.Priority = 10031;
                order.TimeInForce = 10008;
                order.Account = account;

                Assert.True(cache.ConnectionManager.PlaceOrder(order).Success);

                Assert.True(WaitFor(() => positions.Positions2.Count == 1), "the fill made no position");
                Position2 position = positions.Positions2[0];
                Assert.Same(account, position.Account);
                Assert.Equal("EUR/USD", position.Instrument.ShortName);
                Assert.Equal(10000, position.Operation);
                Assert.True(position.Amount > 0);
                Assert.True(position.Price > 0);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private DataCache2 Connect()
        {
            LoadVendors();
            if (TradeApplication.Instance == null)
                new TradeApplication();
            if (TradeApplication.TradePanel == null)
                new TesterConfigurator();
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
            return (DataCache2)(object)Core2.AppContext.AppSession().AccountData.DCache;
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
