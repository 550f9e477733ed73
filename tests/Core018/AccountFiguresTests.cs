using System.Collections.Generic;
using App.Alerts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Instruments2;
using TradeHistory;
using Xunit;

namespace Tests.Core018
{
    public class AccountFiguresTests
    {
        /// <summary>
        /// The account details show the figures of the account's balance in its currency, cut (not
        /// rounded) to the currency's decimals; levels the server has not sent (warning level, daily
        /// loss limit) show as zero and as empty text instead of failing the row.
        /// </summary>
        [Fact]
        public void AccountDetailsShowTheBalanceFiguresOfTheAccountCurrency()
        {
            DataCache2 cache = new DataCache2(new QuoteCache());
            cache.newMessage(this, new AssetTypeMessage { MinValue = 1, Name = "USD", Rate = 0.01 });
            TradingRequestMessage message = new TradingRequestMessage { OrderId = "101", ClientReference = "demo-101", Instrument = "7", Portfolio = "demo", Currency = "USD", Multiplier = 0, PageSize = 0 };
            message.Positions = new List<AlertSettings2> { new AlertSettings2 { Mode = 1, Metric02 = 1000.5, Metric01 = 800.129 } };
            cache.newMessage(this, message);

            Account account = cache.AccountCache.FindAccount("101");
            AssetBalance balance = account.assetBalanceDefault;
            Assert.Equal("USD", balance.Asset.Name);
            Assert.Equal(balance.Asset.formatPrice(1000.5), Utils.FormatAssetValue(AssetField.Balance, account, balance));
            Assert.Equal(balance.Asset.formatPrice(800.12), Utils.FormatAssetValue(AssetField.AvailableMargin, account, balance));
            Assert.Equal(balance.Asset.formatPrice(0), Utils.FormatAssetValue(AssetField.MarginWarning, account, balance));
            Assert.Equal(string.Empty, Utils.FormatAssetValue(AssetField.MaxDailyLossLimit, account, balance));
        }

        /// <summary>
        /// The risk levels the server sends with the account reach the account details: the funds
        /// left at the warning level (balance x level %) and the daily loss limit.
        /// </summary>
        [Fact]
        public void AccountDetailsShowTheRiskLevelsTheServerSends()
        {
            DataCache2 cache = new DataCache2(new QuoteCache());
            cache.newMessage(this, new AssetTypeMessage { MinValue = 1, Name = "USD", Rate = 0.01 });
            TradingRequestMessage message = new TradingRequestMessage { OrderId = "101", ClientReference = "demo-101", Instrument = "7", Portfolio = "demo", Currency = "USD", Multiplier = 0, PageSize = 0 };
            message.Positions = new List<AlertSettings2> { new AlertSettings2 { Mode = 1, Metric02 = 1000.5 } };
            message.WarningLevel = 50;
            message.MaxDailyLossLimit = 300;
            cache.newMessage(this, message);

            Account account = cache.AccountCache.FindAccount("101");
            AssetBalance balance = account.assetBalanceDefault;
            Assert.Equal(balance.Asset.formatPrice(500.25), Utils.FormatAssetValue(AssetField.MarginWarning, account, balance));
            Assert.Equal(balance.Asset.formatPrice(300), Utils.FormatAssetValue(AssetField.MaxDailyLossLimit, account, balance));
        }
    }
}
