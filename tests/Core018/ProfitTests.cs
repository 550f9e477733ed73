using com.TalnoNor.Trading.cache;
using Trading.Orders;
using Xunit;

namespace Tests.Core018
{
    public class ProfitTests
    {
        private const int Buy = 10000;
        private const int Sell = 10001;

        private static (decimal grossPL, decimal commissionsAndSwaps, decimal? accountGrossPL, decimal? accountCommissionsAndSwaps) Profit(int side, decimal openCrossPrice, decimal? swaps, decimal? commissions)
        {
            // 200 units opened at 1.10, now at 1.15
            return PositionCalculator.CalculateProfit(new PositionValuationInput(null, null, side, 200m, 1.10m, openCrossPrice, 1.15m, swaps, commissions, ProductType.General));
        }

        /// <summary>
        /// A position's profit is its market value plus its (opposite-signed) opening value: a buy
        /// of 200 from 1.10 to 1.15 gains 10, the sell loses 10; the account result adds swaps
        /// and takes off commissions, and is unknown while either is unknown.
        /// </summary>
        [Fact]
        public void ProfitOfLongAndShortWithSwapsAndCommissions()
        {
            var buy = Profit(Buy, 0m, 0.5m, 2m);
            Assert.Equal(10m, buy.grossPL);
            Assert.Equal(8.5m, buy.accountGrossPL);

            var sell = Profit(Sell, 0m, null, 2m);
            Assert.Equal(-10m, sell.grossPL);
            Assert.Null(sell.accountGrossPL);
            Assert.Null(sell.accountCommissionsAndSwaps);
        }

        /// <summary>
        /// With a cross price stored at opening, the opening leg is converted at that price and
        /// the market leg at today's: -220 * 1.2 + 230 = -34.
        /// </summary>
        [Fact]
        public void OpeningLegUsesTheCrossPriceOfTheOpening()
        {
            Assert.Equal(-34m, Profit(Buy, 1.2m, null, null).grossPL);
        }
    }
}
