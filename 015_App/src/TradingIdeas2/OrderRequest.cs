using System.Collections;
using com.TalnoNor.Trading.cache;
using Execution;
using Trading.Orders;

using HistoryRequests2;
namespace TradingIdeas2
{
    /// <summary>
    /// The order an idea card is about to place, as its confirmation checks it: the instrument,
    /// account, side, type, quantity and prices, with the stop-loss / take-profit legs as prices.
    /// GetWarnings gives the same checks the order tickets run before sending (quantity and sum
    /// limits, account limits, the price against the market, the protective legs), one translated
    /// line each; an empty text means nothing to warn of.
    /// </summary>
    public class OrderRequest
    {
        private IInstrument instrument;
        private Account account;
        private int side;
        private int orderType;
        private bool isIdeaOrder;
        private OrderTriggerState slTp;
        private bool isModify;
        private double quantity;
        private double price;
        private double stopPrice;

        public bool IsIdeaOrder => isIdeaOrder;

        public void SetInstrument(IInstrument value) { instrument = value; }
        public void SetAccount(Account value) { account = value; }
        public void SetSide(int value) { side = value; }
        public void SetOrderType(int value) { orderType = value; }
        public void SetIsIdeaOrder(bool value) { isIdeaOrder = value; }
        public void SetSlTp(OrderTriggerState value) { slTp = value; }
        public void SetIsModify(bool value) { isModify = value; }
        public void SetQuantity(double value) { quantity = value; }
        public void SetPrice(double value) { price = value; }
        public void SetStopPrice(double value) { stopPrice = value; }

        /// <summary>
        /// The warnings of the order: all of them, or only those of the advanced mode
        /// (onlyAdvancedModeErrors); the OCO legs and the order type's advanced parameters when
        /// the order has them. The last argument is taken and not read.
        /// </summary>
        public string GetWarnings(bool onlyAdvancedModeErrors, Trading.Orders.OrderTemplate ocoParams, ArrayList advancedParams, object unused)
        {
            bool hasSl = slTp != null && !slTp.IsStopPriceUnset;
            bool hasTp = slTp != null && !slTp.IsTrailingPriceUnset;
            App.Localization.OrderEntryValidator validator = new App.Localization.OrderEntryValidator
            {
                Instrument = instrument,
                Account = account,
                Operation = side,
                OrderType = orderType,
                StopPrice = hasSl ? slTp.StopPrice : 0,
                LimitPrice = hasTp ? slTp.TrailingPrice : 0,
                SlTriggerPrice = slTp?.StopTriggerPrice,
                TpTriggerPrice = slTp?.LimitTriggerPrice,
                IsTrailingStop = slTp != null && hasSl ? slTp.IsStopLimit : (bool?)null,
                IsSltpEnabled = hasSl || hasTp,
                IsStopLossEnabled = hasSl,
                IsTakeProfitEnabled = hasTp,
                IsModifyOrder = isModify,
                Quantity = quantity,
                Price = price,
                SecondaryPrice = stopPrice
            };
            string warnings = validator.GetValidationErrors(onlyAdvancedModeErrors, ocoParams, advancedParams) ?? string.Empty;
            return warnings + validator.GetTriggerErrors();
        }
    }
}
