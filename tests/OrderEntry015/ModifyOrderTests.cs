using System.Collections.Generic;
using IInstrument = Trading.Orders.IInstrument;
using LorbeVik.Cache.Instruments;
using OrderEntry;
using OrderTypes;
using TradeHistory;
using Xunit;

namespace Tests.OrderEntry015
{
    public class ModifyOrderTests
    {
        /// <summary>An instrument of the active data cache, built from its message as the cache builds the server's.</summary>
        private static IInstrument EurUsd(TradingDataManager manager)
        {
            com.TalnoNor.Trading.message.InstrumentMessage message = new com.TalnoNor.Trading.message.InstrumentMessage { Name = "EURUSD", Descr = "Euro", Precision = 5, PointSize = 0.00001, LotSize = 1, InstrType = InstrumentTypeEnum.FOREX };
            return new Trading.Orders.CachedInstrument(manager.ActiveCache, manager.DCache, message, "1001", 1);
        }

        /// <summary>
        /// The modify screen's price of a working limit order starts at the order's price: the screen
        /// (ModifyOrderPanel.Populate) makes the order's type for the order (CreateAdvanced, Attach) and
        /// clones each parameter for its context, a modification (IsNewOrder false). The same type for a
        /// new order's context starts at the market instead (no quote yet: the instrument's smallest step).
        /// </summary>
        [Fact]
        public void ModifyScreenPriceStartsAtTheOrdersPrice()
        {
            TradeApplication app = TradeApplication.Instance ?? new TradeApplication();
            if (app.Session == null)
            {
                app.Initialize();
            }
            if (app.TradeManager.DCache == null)
            {
                app.TradeManager.AddVendor("Local");
                app.TradeManager.ApplyActiveConnections(new List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }
            IInstrument eurUsd = EurUsd(app.TradeManager);
            ProtectiveOrder order = new ProtectiveOrder(app.TradeManager.DCache, null, "42", 10030, 10000, 1.2345, 1, null, eurUsd, null);

            OrderTypeBase type = OrderTypeBase.CreateOrderType(10030).CreateAdvanced();
            type.UpdatePricesFromPosition(order);

            ChartStyles.PropertyItem modified = type.CloneAdvancedParam(OrderTypeBase.PricePropertyName, new OrderValidationContext { Request = eurUsd, IsActive = false });
            Assert.Equal(1.2345, (double)modified.Value);

            ChartStyles.PropertyItem entered = type.CloneAdvancedParam(OrderTypeBase.PricePropertyName, new OrderValidationContext { Request = eurUsd });
            Assert.Equal((double)eurUsd.MinDelta, (double)entered.Value);
        }
    }
}
