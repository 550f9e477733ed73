using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using Tests.Connect006;
using TradeHistory;
using Trading.Orders;
using Xunit;

namespace Tests.Core018
{
    public class TradeCacheTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public TradeCacheTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A market order filled by the server is kept as the connection's trade execution of that
        /// order, and the fill is announced to the trades panels (OrderUpdated) as it comes.
        /// </summary>
        [Fact]
        public void FilledOrderIsKeptAndAnnouncedAsATradeExecution()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                List<TradeExecution> announced = new List<TradeExecution>();
                cache.TradeCache.OrderUpdated += (sender, trade) => { lock (announced) announced.Add(trade); };
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);

                Assert.True(PositionTests.WaitFor(() => cache.TradeCache.Items.Count == 1), "the buy was not filled");
                TradeExecution fill = (TradeExecution)cache.TradeCache.Items[0];
                Assert.Equal("1001", fill.TradableId);
                Assert.Equal(PositionTests.Buy, fill.Operation);
                // The cache stores the trade before it announces it, on the connection's thread.
                Assert.True(PositionTests.WaitFor(() => { lock (announced) return announced.Count > 0; }), "the fill was not announced");
                lock (announced) Assert.Same(fill, Assert.Single(announced));
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A trade message with no open cross price (zero, as for ordinary trades) still builds the
        /// trade execution, with the commission as sent; a cross price divides it.
        /// </summary>
        [Fact]
        public void TradeWithZeroCrossPriceKeepsItsCommission()
        {
            var message = new com.TalnoNor.Trading.message.TradeMessage { TradeId = "7", AccountId = "1", Comission = 2, OpenCrossPrise = 0 };
            Assert.Equal(2m, new TradeExecution(null, message).Commission);
            message.OpenCrossPrise = 2;
            Assert.Equal(1m, new TradeExecution(null, message).Commission);
        }
    }
}
