using OrderTypes;
using Xunit;

namespace Tests.Core018
{
    public class OrderTypeTests
    {
        private const int Buy = 10000;
        private const int Sell = 10001;

        private static (decimal price, decimal? stopPrice) Prices(int orderTypeId, int side, decimal limitPrice, decimal stopPrice, double marketPrice)
        {
            // as OrderTicket fills the details: the side in Quantity, the limit price in Fee, the
            // stop price in Adjustment
            OrderDetails details = new OrderDetails { Quantity = side, Fee = limitPrice, Adjustment = stopPrice, Ratio = marketPrice };
            OrderTypeBase orderType = OrderTypeBase.CreateOrderType(orderTypeId);
            Assert.Equal(orderTypeId, orderType.OrderTypeId);
            orderType.GetTriggerPrices(details, out decimal price, out decimal? stop);
            return (price, stop);
        }

        /// <summary>
        /// The prices an order is sent with, by its type: a market order at the market price, a
        /// limit order at its limit, a stop order at its stop price, a stop-limit at its limit
        /// with the stop as trigger, a trailing stop at the market price plus (buy) or minus
        /// (sell) its offset.
        /// </summary>
        [Fact]
        public void EachOrderTypeSendsItsOwnPrices()
        {
            Assert.Equal((1.2500m, (decimal?)null), Prices(10031, Buy, 1.2400m, 1.2600m, 1.25));
            Assert.Equal(1.2400m, Prices(10030, Buy, 1.2400m, 0m, 1.25).price);
            Assert.Equal((1.2600m, (decimal?)null), Prices(10073, Buy, 1.2400m, 1.2600m, 1.25));
            Assert.Equal((1.2610m, (decimal?)1.2600m), Prices(10033, Buy, 1.2610m, 1.2600m, 1.25));
            Assert.Equal(1.2520m, Prices(10034, Buy, 0.0020m, 0m, 1.25).price);
            Assert.Equal(1.2480m, Prices(10034, Sell, 0.0020m, 0m, 1.25).price);
        }

        /// <summary>
        /// A protective order placed with a position must be a stop (true) for a stop type, may be
        /// either for a stop-limit (null), and is not for the others; a type code the program does
        /// not know is a market order.
        /// </summary>
        [Fact]
        public void StopFlagByTypeAndUnknownCodeIsMarket()
        {
            Assert.True(OrderTypeBase.CreateOrderType(10073).GetStopFlag());
            Assert.Null(OrderTypeBase.CreateOrderType(10033).GetStopFlag());
            Assert.False(OrderTypeBase.CreateOrderType(10030).GetStopFlag());
            Assert.IsAssignableFrom<MarketOrderType>(OrderTypeBase.CreateOrderType(12345));
        }
    }
}
