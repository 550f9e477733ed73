using App.Alerts;
using com.TalnoNor.Trading.cache;
using TradeHistory;
using Xunit;

namespace Tests.Core018
{
    public class AccountTests
    {
        /// <summary>
        /// An account the server sends (message 14: account id and name, the user's pin and login,
        /// the stream it came from) becomes the user's account in the connection's cache, with
        /// the stream its orders go to, found by id or name; a later message for it updates the same
        /// account.
        /// </summary>
        [Fact]
        public void AccountMessageMakesTheUsersAccountWithItsOrderStream()
        {
            DataCache2 cache = new DataCache2(new QuoteCache());
            TradingRequestMessage message = new TradingRequestMessage { OrderId = "101", ClientReference = "demo-101", Instrument = "7", Portfolio = "demo", Currency = "USD", Multiplier = 0, PageSize = 0 };
            message.ClusterNode = "node-1";
            cache.newMessage(this, message);

            User user = cache.AccountCache.FindUserByLogin("demo");
            Assert.NotNull(user);
            Account account = Assert.Single(user.Accounts);
            Assert.Equal("101", account.AccountId);
            Assert.Equal("demo-101", account.AccountLogin);
            Assert.Equal("USD", account.Currency);
            Assert.Equal("node-1", account.ClusterNode);
            // order tickets look the account up by its name, other callers by its id
            Assert.Same(account, cache.AccountCache.FindAccount("demo-101"));
            Assert.Same(account, cache.AccountCache.FindAccount("101"));

            TradingRequestMessage update = new TradingRequestMessage { OrderId = "101", ClientReference = "demo-101", Instrument = "7", Currency = "EUR" };
            cache.newMessage(this, update);
            Assert.Same(account, Assert.Single(cache.AccountCache.FindUserByLogin("demo").Accounts));
            Assert.Equal("EUR", account.Currency);
            Assert.Equal("node-1", account.ClusterNode);
        }
    }
}
