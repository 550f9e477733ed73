/*
 * Defines the stop-limit order type with two price entry fields, stop and limit, both taken
 * directly from the entry parameters. The stop price sorts first and the limit price second, and
 * each clone gets price configuration and its own caption. Order descriptions reuse
 * LimitOrder.BuildLimitPriceText for the limit part and add a separate stop-price fragment through
 * GetExtraMessage. Error texts use the stop price for stop-loss checks and the limit price for
 * take-profit checks.
 */
using bq;
using hr;
using System.Collections;
using System.Text;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;

namespace Trading.Orders 
{
    public class StopLimitOrder : OrderTypeBase
    {
        public override int OrderTypeId => 10033;

        public StopLimitOrder() => AddOrderEntryProperty();

        protected override void AddOrderEntryProperty()
        {
            // SortIndex 0 puts the stop price ahead of the limit price (1), even though the limit
            // is added to Properties first.
            base.AddOrderEntryProperty();
            OrderProperty limitProperty = OrderTypeBase.CreatePriceProperty(OrderTypeBase.LimitPriceProperty);
            limitProperty.EditorType = PropertyType.Price;
            limitProperty.SortIndex = 1;
            Properties.Add(limitProperty);
            OrderProperty stopProperty = OrderTypeBase.CreatePriceProperty(OrderTypeBase.StopPriceProperty);
            stopProperty.EditorType = PropertyType.Price;
            stopProperty.SortIndex = 0;
            Properties.Add(stopProperty);
        }

        public override OrderProperty GetPropertyCopy(string key, AdvancedParams advancedParams)
        {
            // An unknown key returns null. For keys other than the two prices, the base result
            // replaces the clone.
            OrderProperty property = OrderProperty.FindByName(Properties, key);
            OrderProperty copy = null;
            if (property != null)
            {
                copy = property.Clone();
                switch (key)
                {
                    // Both price keys get the same price configuration and differ only in caption.
                    case OrderTypeBase.LimitPriceProperty:
                        OrderTypeBase.ConfigurePriceProperty(copy, advancedParams);
                        copy.Caption = Localizer.GetString("panel.newOrderEntry.limitPricePanel");
                        break;
                    case OrderTypeBase.StopPriceProperty:
                        OrderTypeBase.ConfigurePriceProperty(copy, advancedParams);
                        copy.Caption = Localizer.GetString("panel.newOrderEntry.stopPricePanel");
                        break;
                    default:
                        copy = base.GetPropertyCopy(key, advancedParams);
                        break;
                }
            }
            return copy;
        }

        public override ArrayList UpdateDependentProperties(OrderProperty modifiedProp, ArrayList allProperties, AdvancedParams advancedParams) => new ArrayList();

        /// <summary>
        /// The limit price is returned as the volume value.
        /// </summary>
        public override decimal ComputeOrderVolume(AdvancedParams advancedParams) => advancedParams.Price;

        public override void GetOrderPrices(AdvancedParams advancedParams, out decimal price, out decimal? stopPrice)
        {
            // Both legs come straight from the entry parameters: Price is the limit and StopPrice
            // is the stop.
            price = advancedParams.Price;
            stopPrice = new decimal?(advancedParams.StopPrice);
        }

        /// <summary>
        /// Returns an empty value, where stop and trailing-stop orders return true.
        /// </summary>
        public override bool? GetAllowedSessionState() => new bool?();

        public override string GetOrderDescription(hr.OrderMessage baseMessage) => LimitOrder.BuildLimitPriceText(baseMessage);

        public override string GetExtraMessage(hr.OrderMessage baseMessage) => StopLimitOrder.BuildStopPriceText(baseMessage);

        /// <summary>
        /// Emits "stopprice:" plus the instrument-formatted value and "; ", but only when a stop
        /// price exists and the instrument is known; otherwise it returns an empty string. Unlike
        /// the limit text, there is no ToString fallback.
        /// </summary>
        public static string BuildStopPriceText(hr.OrderMessage pTable)
        {
            string str = "";
            if (pTable.StopPrice.HasValue)
            {
                TradingInstrument chart = pTable.Instrument;
                double num = pTable.StopPrice.Value;
                if (chart != null)
                    str += string.Format("{0}:{1}; ", (object)"stopprice", (object)chart.formatPrice(num));
            }
            return str;
        }

        public override void AppendSlError(
          StringBuilder allErrorMessages,
          int Operation,
          TriggerPrice? SlTriggerPrice)
        {
            // Stop-loss checks are phrased against the stop price: 10001 gives slMoreStopPrice,
            // and other operations give slLessStopPrice.
            if (Operation == 10001)
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.slMoreStopPrice"));
            else
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.slLessStopPrice"));
        }

        public override void AppendTpError(StringBuilder allErrorMessages, int Operation, TriggerPrice? TpTriggerPrice)
        {
            // Take-profit checks reuse the limit-order messages, phrased against the limit price.
            if (Operation == 10001)
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.tpLessLimitPrice"));
            else
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.tpMoreLimitPrice"));
        }

        public override OrderTypeBase CreateCopy() => new StopLimitOrder();

        /// <summary>
        /// Defaults to good-till-cancel, unlike a plain limit order's day validity.
        /// </summary>
        public override SessionStatus GetDefaultValidity() => SessionStatus.GoodTillCancel;
    }
}
