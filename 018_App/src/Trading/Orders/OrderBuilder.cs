/*
 * Turns the current state of a PositionCalculator2 into an OrderTicket for an account and
 * instrument. IsTradable requires at least one allowed open order type and then defers to
 * ExerciseChecker.CanTrade. BuildOrder reads the calculator's prices and quantity at call time and
 * picks an entry order type. It attaches the limit, the trigger and the stop/take-profit request
 * only when the instrument is not restricted to market orders.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using ap;
using at;
using hv;

namespace Trading.Orders
{
    internal class OrderBuilder
    {
        private const int BuyOrderType = 10000;
        private const int SellOrderType = 10001;
        private const int StopLimitOrderType = 10030;
        private const int MarketOrderType = 10034;

        private readonly PositionCalculator2 calculator;
        public OrderBuilder(PositionCalculator2 calculator)
        {
            this.calculator = calculator;
        }
        public bool IsTradable(Account account, TradingInstrument instrument)
        {
            List<int> list = ExerciseChecker.GetAllowedOrderTypes(account, instrument, false, true, OrderStateKind.Open);
            if (list.Count == 0)
            {
                return false;
            }
            return ExerciseChecker.CanTrade(account);
        }

        public OrderTicket BuildOrder(Account account, TradingInstrument instrument, bool isLong)
        {
            // With Utils.UseRawPrices, the raw calculator prices are sent as offsets; otherwise
            // the regular ones are sent as absolute prices. The entry price is 0 only when raw
            // prices are used and OmitEntryPrice is set.
            OrderRequest order = new OrderRequest
            {
                StopPrice = Utils.UseRawPrices ? this.calculator.RawAskPrice : this.calculator.AskPrice,
                StopType = Utils.UseRawPrices ? PriceType.Offset : PriceType.Absolute,
                TakeProfitStopPrice = Utils.UseRawPrices ? this.calculator.RawBidPrice : this.calculator.BidPrice,
                TakeProfitStopType = Utils.UseRawPrices ? PriceType.Offset : PriceType.Absolute,
                Price = Utils.UseRawPrices && Utils.OmitEntryPrice ? 0 : this.calculator.AskPrice
            };

            int entryOrderType = instrument.IsAllowOrderType(StopLimitOrderType) ? StopLimitOrderType : OrderTypeCatalog.GetOrderTypeId(Utils.DefaultOrderTypeName);

            List<int> orderTypes = ExerciseChecker.GetAllowedOrderTypes(account, instrument, false, true, OrderStateKind.Open);
            // The && operator binds tighter than ||. Market-only therefore holds when the sole
            // allowed type is MarketOrderType, or when the chosen entry type is MarketOrderType
            // and the instrument allows it.
            bool isOnlyMarketOrderAllowed =
                (orderTypes.Count == 1 && orderTypes[0] == MarketOrderType)
                || entryOrderType == MarketOrderType && instrument.IsAllowOrderType(entryOrderType);

            OrderTicket ucache = new OrderTicket
            {
                Quantity = isLong ? BuyOrderType : SellOrderType,
                Price = this.calculator.Quantity,
                DisplayQuantity = entryOrderType
            };

            if (!isOnlyMarketOrderAllowed)
            {
                ucache.LimitPrice = this.calculator.ReferencePrice;
                ucache.TriggerPrice = this.calculator.ReferencePrice;
                ucache.Route = order;
            }

            return ucache;
        }
    }
}
