using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using com.TalnoNor.Trading.message;
using Connections;
using TradeHistory;
using Xunit;
using VendorServices = com.TalnoNor.Trading.VendorServices;

namespace Tests.Connect006
{
    /// <summary>
    /// The connection plug-in (VeldeVo.dll) against the stand-in trading server, the way the
    /// program joins it: VendorServices.LoadVendors finds the plug-in beside the program, and a
    /// Connections.VendorConnection of vendor "PFSX I" creates its session (GetOrderStream ->
    /// CreateVendorInstance) and connects with host, user and password.
    /// </summary>
    public class ConnectionTests : IClassFixture<StandInServer>
    {
        private static readonly object vendorsLock = new object();
        private static bool vendorsLoaded;
        private readonly StandInServer server;

        public ConnectionTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Logon with the server's user and password gives connected.ok and the CONNECTED state, and
        /// the session's property bag (which the data cache reads for the login) holds the user;
        /// a wrong password is rejected by the server (its reject message 56) and the connection
        /// ends disconnected with the reject's text.
        /// </summary>
        [Fact]
        public void LogonConnectsAndWrongPasswordIsRejected()
        {
            using (Session session = Connect("demo"))
            {
                Assert.Equal(VendorConnection.ConnectedOkStatus, session.Status);
                Assert.True(WaitFor(() => session.Connection.State == ConnectionState.CONNECTED));
                Assert.True(session.Connection.VendorConnectionObject.Connected);
                Hashtable properties = DataCache2.GetVendorProperties(session.Connection.VendorConnectionObject);
                Assert.NotNull(properties);
                Assert.Equal("demo", properties["user"]);
                Assert.Equal("127.0.0.1:" + server.Port, properties["hostName"]);

                // The account sent after the logon, routed as the program routes a connection's
                // messages, is the logged-on user's account in the connection's data cache.
                Assert.True(WaitFor(() => session.Received.OfType<App.Alerts.TradingRequestMessage>().Any()));
                TradingDataManager manager = TradeApplication.Instance.TradeManager;
                manager.AddVendor("connect006");
                manager.RouteMessage("connect006", session.Received.OfType<App.Alerts.TradingRequestMessage>().First());
                com.TalnoNor.Trading.cache.User user = manager.GetDataCache("connect006").AccountCache.FindUserByLogin("demo");
                Assert.NotNull(user);
                Assert.Single(user.Accounts);
            }

            using (Session session = Connect("wrong"))
            {
                Assert.Equal(VendorConnection.DisconnectedStatus, session.Status);
                Assert.Contains("Login/password combination is not valid", session.Connection.StatusMessage);
                Assert.NotEqual(ConnectionState.CONNECTED, session.Connection.State);
            }
        }

        /// <summary>
        /// After SubscribeQuote (through the connection's quote side, IConnection, as the data hub
        /// subscribes) of an instrument the server sent, its quotes arrive as quote messages of
        /// that tradable instrument.
        /// </summary>
        [Fact]
        public void SubscribedInstrumentGetsQuotes()
        {
            using (Session session = Connect("demo"))
            {
                Assert.Equal(VendorConnection.ConnectedOkStatus, session.Status);
                Assert.True(WaitForQuoteRoute(session));
                Assert.True(session.Connection.Connection.SubscribeQuote(Subscription()));
                Assert.True(WaitFor(() => session.Received.OfType<QuoteMessage>().Count(q => q.TradableId == "1001") >= 3));
            }
        }

        /// <summary>
        /// Subscribes made while the market trades (the option chain's ten options one after the other, twice, as the
        /// option trader subscribes its chain) send no trade again: each print of the subscribed instruments comes once,
        /// one a step of the walk (here 100 ms), while each newly subscribed option gets its quote.
        /// </summary>
        [Fact]
        public void SubscribesSendNoTradeAgain()
        {
            using (Session session = Connect("demo"))
            {
                Assert.True(WaitForQuoteRoute(session));
                Assert.True(session.Connection.Connection.SubscribeQuote(Subscription()));
                Assert.True(WaitFor(() => session.Received.OfType<Quote3Message>().Any(q => q.TradableId == "1001")));
                for (int round = 0; round < 2; round++)
                    for (int option = 0; option < 10; option++)
                    {
                        App.Messages.SubscriptionList chain = new App.Messages.SubscriptionList();
                        chain.Add(new App.Messages.SubscribeItem(LorbeVik.Cache.Instruments.InstrumentDescription.CreateInstrumentDescription(default, (11 + option).ToString(), "option", (2001 + option).ToString(), 1), 0));
                        Assert.True(session.Connection.Connection.SubscribeQuote(chain));
                        Thread.Sleep(100);
                    }

                Assert.True(WaitFor(() => Enumerable.Range(2001, 10).All(id => session.Received.OfType<QuoteMessage>().Any(q => !(q is Quote3Message) && q.TradableId == id.ToString()))), "an option got no quote");
                var prints = session.Received.OfType<Quote3Message>().GroupBy(q => q.TradableId + " " + q.cTime.Ticks / TimeSpan.FromMilliseconds(100).Ticks).ToList();
                Assert.True(prints.All(x => x.Count() == 1), "prints sent again: " + string.Join(", ", prints.Where(x => x.Count() > 1).Select(x => x.Key + " x" + x.Count())));
            }
        }

        /// <summary>
        /// Orders through the session (TradeSession). A market order is filled: the order result succeeds with the server's order number, and
        /// the order, its position and its trade come back as messages. A limit order far from the
        /// market rests (working order message), can be modified to another price and cancelled.
        /// </summary>
        [Fact]
        public void MarketOrderFillsAndLimitOrderRestsAndCancels()
        {
            using (Session session = Connect("demo"))
            {
                Assert.Equal(VendorConnection.ConnectedOkStatus, session.Status);
                Assert.True(WaitForQuoteRoute(session));
                Assert.True(session.Connection.Connection.SubscribeQuote(Subscription()));
                Assert.True(WaitFor(() => session.Received.OfType<QuoteMessage>().Any()));

                App.Messages.OrderRequestMessage market = Order(10031, "t6-market");
                // The order is for the account as the program holds it: the account message routed into the
                // connection's data cache.
                Assert.True(WaitFor(() => session.Received.OfType<App.Alerts.TradingRequestMessage>().Any()));
                TradingDataManager manager = TradeApplication.Instance.TradeManager;
                manager.AddVendor("connect006");
                manager.RouteMessage("connect006", session.Received.OfType<App.Alerts.TradingRequestMessage>().First());
                market.Account = manager.GetDataCache("connect006").AccountCache.FindUserByLogin("demo").Accounts.Single();
                OrderResult filled = session.Connection.VendorConnectionObject.PlaceOrder(market);
                Assert.True(filled.Success, filled.Message);
                Assert.True(WaitFor(() => session.Received.OfType<PositionMessage>().Any()
                    && session.Received.OfType<TradeMessage>().Any()
                    && session.Received.OfType<OpenOrderMessage>().Any(o => o.OrderNumber == filled.Message)));
                // The trade and the quote stream each ended their initial transfer before these (each
                // stream's messages come in order); the terminal is told once, for the whole connection.
                Assert.Single(session.Received.OfType<App.Messages2.PropertyMessage>().Where(p => p.name == "finishblocktransfer"));

                App.Messages.OrderRequestMessage limit = Order(10030, "t6-limit");
                limit.StopPrice = 1.0;
                OrderResult resting = session.Connection.VendorConnectionObject.PlaceOrder(limit);
                Assert.True(resting.Success, resting.Message);
                Assert.NotEqual(filled.Message, resting.Message);
                Assert.True(WaitFor(() => session.Received.OfType<OpenOrderMessage>().Any(o => o.OrderNumber == resting.Message)));

                // Modified (47) to another price, still far from the market: the order comes back at that price.
                App.Messages.ModifyOrderMessage modify = new App.Messages.ModifyOrderMessage();
                modify.Comment = resting.Message;
                modify.Instrument = EurUsd();
                modify.DisplayQuantity = 10000;
                modify.Priority = 10030;
                modify.Price = 1;
                modify.StopPrice = 1.01;
                modify.TimeInForce = 10008;
                OrderResult modified = session.Connection.VendorConnectionObject.ReplaceOrder(modify);
                Assert.True(modified.Success, modified.Message);
                Assert.True(WaitFor(() => session.Received.OfType<OpenOrderMessage>().Any(o => o.OrderNumber == resting.Message && o.Price == 1.01)));

                App.Messages.GroupedOrderMessage cancel = new App.Messages.GroupedOrderMessage();
                cancel.Comment = resting.Message;
                cancel.Instrument = EurUsd();
                OrderResult cancelled = session.Connection.VendorConnectionObject.CancelOrder(cancel);
                Assert.True(cancelled.Success, cancelled.Message);
            }
        }

        /// <summary>
        /// A report asked through the session as the report list asks it (report id and key): the
        /// request (472) reaches the server and its answer (473) comes back as the report's table,
        /// here the account's open positions, with the position of a filled market order.
        /// </summary>
        [Fact]
        public void ReportComesBackFromTheServer()
        {
            using (Session session = Connect("demo"))
            {
                Assert.True(WaitForQuoteRoute(session));
                Assert.True(session.Connection.Connection.SubscribeQuote(Subscription()));
                Assert.True(WaitFor(() => session.Received.OfType<QuoteMessage>().Any()));
                Assert.True(WaitFor(() => session.Received.OfType<App.Alerts.TradingRequestMessage>().Any()));
                TradingDataManager manager = TradeApplication.Instance.TradeManager;
                manager.AddVendor("connect006-report");
                manager.RouteMessage("connect006-report", session.Received.OfType<App.Alerts.TradingRequestMessage>().First());
                App.Messages.OrderRequestMessage market = Order(10031, "t6-report");
                market.Account = manager.GetDataCache("connect006-report").AccountCache.FindUserByLogin("demo").Accounts.Single();
                OrderResult filled = session.Connection.VendorConnectionObject.PlaceOrder(market);
                Assert.True(filled.Success, filled.Message);
                Assert.True(WaitFor(() => session.Received.OfType<PositionMessage>().Any()));

                Trading.Orders.QuickTableSet report = session.Connection.VendorConnectionObject.GetReport(new App.Messages.ReportDefinition(1, "_REPORTKEY_Positions"));

                Assert.NotNull(report);
                Assert.Null(report.ErrorText);
                Trading.Orders.QuickTable table = Assert.Single(report.Tables);
                Assert.Equal("positions", table.Name);
                Assert.Equal(new[] { "account", "instrument", "side", "amount", "price" }, table.Columns.Select(c => c.ColumnName));
                // The order's position among the account's (an earlier test of the class may have left its own):
                // 10000 of a 10000 lot is one lot, a number column's value.
                Assert.Contains(Enumerable.Range(0, table.Rows.Count), i => table.GetCell("account", i).Text == "demo" && table.GetCell("instrument", i).Text == "EUR/USD" && 1d.Equals(table.GetCell("amount", i).Value));
            }
        }

        /// <summary>
        /// After the server is lost and a server listens there again, the connection's Reconnect (as
        /// the terminal's reconnect asks it) logs on anew with its access token: connected.ok, and
        /// the new session gets the account again. Its streams' pings (here every 0.2 s, answered
        /// within 1 s) keep it connected, and the pings of the streams the reconnect closed report no
        /// loss by ping ("Disconnect by ping" in the program's log).
        /// </summary>
        [Fact]
        public void ConnectionReconnectsWhenTheServerIsBack()
        {
            StandInServer lost = new StandInServer();
            StandInServer back = null;
            int interval = PingMonitor.PingInterval, period = PingMonitor.PingPeriod;
            DateTime start = DateTime.Now.AddSeconds(-1);
            try
            {
                PingMonitor.PingInterval = 200;
                PingMonitor.PingPeriod = 1000;
                LoadVendors();
                VendorConnection connection = VendorConnection.Create("connect006reconnect", "PFSX I");
                connection.HostName = lost.Address;
                connection.UserName = "demo";
                connection.Password = "demo";
                using (Session session = new Session(connection))
                {
                    session.Status = connection.Connect();
                    Assert.Equal(VendorConnection.ConnectedOkStatus, session.Status);

                    // The loss shows by the pings (one that cannot be sent); the reconnect is asked
                    // once the server listens again.
                    Thread.Sleep(1000);
                    lost.Dispose();
                    Assert.True(WaitFor(() => !connection.VendorConnectionObject.Connected));
                    back = new StandInServer(lost.Port);
                    while (session.Received.TryDequeue(out _))
                    {
                    }
                    Assert.Equal(VendorConnection.ConnectedOkStatus, connection.Reconnect());
                    Assert.True(WaitFor(() => connection.VendorConnectionObject.Connected));
                    Assert.True(WaitFor(() => session.Received.OfType<App.Alerts.TradingRequestMessage>().Any()));

                    Thread.Sleep(5000);
                    Assert.True(connection.VendorConnectionObject.Connected);
                    string[] log = File.Exists(com.TalnoNor.Trading.util.Utils.TraceFilePath) ? File.ReadAllLines(com.TalnoNor.Trading.util.Utils.TraceFilePath) : new string[0];
                    Assert.DoesNotContain(log, line => line.Contains("Disconnect by ping at " + lost.Address)
                        && DateTime.TryParse(line.Substring(0, Math.Min(23, line.Length)), out DateTime at) && at >= start);
                }
            }
            finally
            {
                PingMonitor.PingInterval = interval;
                PingMonitor.PingPeriod = period;
                lost.Dispose();
                back?.Dispose();
            }
        }

        /// <summary>
        /// While the full log listens, the session's messages become records that the full log
        /// panel shows as rows: the server's logon answer comes in as an input record of code 42
        /// whose row shows its fields by name (also after the panel's JSON export and import), and the
        /// logon sent is an output record.
        /// </summary>
        [Fact]
        public void FullLogShowsTheReceivedLogonAnswer()
        {
            ConcurrentQueue<App.Content2.MessageRecord> records = new ConcurrentQueue<App.Content2.MessageRecord>();
            Action<App.Content2.MessageRecord> listener = records.Enqueue;
            App.Content2.ContentRegistry.ContentCreated += listener;
            try
            {
                using (Session session = Connect("demo"))
                {
                    Assert.Equal(VendorConnection.ConnectedOkStatus, session.Status);
                    Assert.True(WaitFor(() => records.Any(r => r.Code == 42 && r.Side == com.TalnoNor.Trading.Util.FullLogs.FulLogMessageDirection.Input)));
                    Assert.Contains(records, r => r.Code == 42 && r.Side == com.TalnoNor.Trading.Util.FullLogs.FulLogMessageDirection.Output);
                    App.Panels.FullLogRow row = new App.Panels.FullLogRow(records.First(r => r.Code == 42 && r.Side == com.TalnoNor.Trading.Util.FullLogs.FulLogMessageDirection.Input));
                    Assert.Equal("Input", row.getValue(5));
                    Assert.StartsWith("Code='LogonMessage' REQUEST_ID[19]=", (string)row.getValue(6));

                    // The panel's JSON import reads the line its export writes back to the same fields.
                    App.Content2.MessageRecord imported = App.Content2.JsonMessage.FromJson(row.Message.ExportToJson()).ToMessageRecord();
                    Assert.Equal(row.getValue(6), imported.Payload.ToStringView());
                }
            }
            finally
            {
                App.Content2.ContentRegistry.ContentCreated -= listener;
            }
        }

        private Session Connect(string password)
        {
            LoadVendors();
            VendorConnection connection = VendorConnection.Create("connect006", "PFSX I");
            connection.HostName = server.Address;
            connection.UserName = "demo";
            connection.Password = password;
            Session session = new Session(connection);
            // The decoders' order reports (for the event log) read the session's data cache, which a bare
            // connection has not: they are off while it is open.
            TradeApplication.Instance.TradeManager.IsSsrServiceEnabled = false;
            session.Status = connection.Connect();
            return session;
        }

        /// <summary>
        /// VendorServices.LoadVendors over the tests' folder (where the build puts VeldeVo.dll, as
        /// beside the program). Its assembly check is the terminal's start-up hook (UiHelper, which
        /// checks in a sandbox domain): here the same rule, in this domain.
        /// </summary>
        private static void LoadVendors()
        {
            lock (vendorsLock)
            {
                if (vendorsLoaded)
                    return;
                // The plug-in's decoders report orders through the trading manager that the
                // terminal creates at start.
                if (TradeApplication.Instance == null)
                    TradeApplication.Instance = new TradeApplication();
                if (TradeApplication.Instance.TradeManager == null)
                    TradeApplication.Instance.TradeManager = new TradingDataManager(false);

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
                    VendorServices.LoadVendors(Path.GetDirectoryName(typeof(ConnectionTests).Assembly.Location));
                }
                finally
                {
                    VendorServices.CheckAssemblies = previous;
                }
                Assert.Contains("PFSX I", VendorServices.VendorsNames);
                vendorsLoaded = true;
            }
        }

        private static LorbeVik.Cache.Instruments.InstrumentDescription EurUsd()
        {
            return LorbeVik.Cache.Instruments.InstrumentDescription.CreateInstrumentDescription(default, "1", "EUR/USD", "1001", 1);
        }

        private static App.Messages.SubscriptionList Subscription()
        {
            App.Messages.SubscriptionList list = new App.Messages.SubscriptionList();
            list.Add(new App.Messages.SubscribeItem(EurUsd(), 0));
            return list;
        }

        /// <summary>
        /// A buy of 10000 EUR/USD, day order; priority is the order type (10031 market, 10030 limit).
        /// </summary>
        private static App.Messages.OrderRequestMessage Order(int type, string clientId)
        {
            App.Messages.OrderRequestMessage order = new App.Messages.OrderRequestMessage();
            order.Instrument = EurUsd();
            order.DisplayQuantity = 10000;
            order.Price = 1;
            order.Priority = type;
            order.TimeInForce = 10008;
            order.ClientOrderId = clientId;
            return order;
        }

        /// <summary>
        /// The instrument's quote route (id 1) is known to the quote stream. The connection subscribes a route's quotes on the
        /// stream that serves it, learnt from the server's route messages that follow the logon; a subscription
        /// made before that is only logged. The trade stream's route message can come before the quote stream has
        /// joined, so this waits, as the program's quote cache does, for the connection's one finishblocktransfer,
        /// passed on once every stream (the quote stream after its route messages) has ended its initial transfer.
        /// </summary>
        private static bool WaitForQuoteRoute(Session session)
        {
            return WaitFor(() => session.Received.OfType<App.Messages2.PropertyMessage>().Any(p => p.name == "finishblocktransfer"));
        }

        private static bool WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// One connection, the messages it received, and its session closed in Dispose.
        /// </summary>
        private sealed class Session : IDisposable
        {
            public readonly VendorConnection Connection;
            public readonly ConcurrentQueue<Message> Received = new ConcurrentQueue<Message>();
            public string Status;

            public Session(VendorConnection connection)
            {
                Connection = connection;
                connection.MessageArrived += (name, message) => Received.Enqueue(message);
            }

            public void Dispose()
            {
                Connection.Dispose();
                TradeApplication.Instance.TradeManager.IsSsrServiceEnabled = true;
            }
        }
    }
}
