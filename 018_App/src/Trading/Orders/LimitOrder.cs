/*
 * Defines the limit order type: one limit-price entry field, prices taken straight from the entry
 * parameters, and a text summary of a submitted order's price. The constructor registers the entry
 * properties, and GetPropertyCopy hands out configured clones of them by name. The static
 * price-text builder is shared with stop-limit orders. Error texts for attached stop-loss and
 * take-profit orders are phrased against the limit price.
 */
using bq;
using hr;
using System.Collections;
using System.Text;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;

namespace Trading.Orders 
{
    public class LimitOrder : OrderTypeBase
    {
        public override int OrderTypeId => 10030;

        public LimitOrder() => AddOrderEntryProperty();

        protected override void AddOrderEntryProperty()
        {
            // Base entry properties are added first, then the limit price with SortIndex 0 so it
            // sorts ahead of them.
            base.AddOrderEntryProperty();
            OrderProperty property = OrderTypeBase.CreatePriceProperty(OrderTypeBase.LimitPriceProperty);
            property.EditorType = PropertyType.Price;
            property.SortIndex = 0;
            Properties.Add(property);
        }

        public override OrderProperty GetPropertyCopy(string key, AdvancedParams advancedParams)
        {
            // The stored template is cloned so callers can edit the copy without changing
            // Properties, and an unknown key returns null. For keys other than the limit price,
            // the base result replaces the clone.
            OrderProperty property = OrderProperty.FindByName(Properties, key)?.Clone();
            if (property != null)
            {
                if (key == OrderTypeBase.LimitPriceProperty)
                {
                    OrderTypeBase.ConfigurePriceProperty(property, advancedParams);
                    property.Caption = Localizer.GetString("panel.newOrderEntry.limitPricePanel");
                }
                else
                    property = base.GetPropertyCopy(key, advancedParams);
            }
            return property;
        }

        /// <summary>
        /// Editing one field never changes another for this type, so an empty list is returned.
        /// </summary>
        public override ArrayList UpdateDependentProperties(OrderProperty modifiedProp, ArrayList allProperties, AdvancedParams advancedParams) => new ArrayList();

        /// <summary>
        /// The limit price itself is returned as the volume value.
        /// </summary>
        public override decimal ComputeOrderVolume(AdvancedParams advancedParams) => advancedParams.Price;

        public override void GetOrderPrices(AdvancedParams advancedParams, out decimal price, out decimal? stopPrice)
        {
            price = advancedParams.Price;
            stopPrice = new decimal?(advancedParams.StopPrice);
        }

        public override string GetOrderDescription(hr.OrderMessage baseMessage) => LimitOrder.BuildLimitPriceText(baseMessage);

        public static string BuildLimitPriceText(hr.OrderMessage pTable)
        {
            TradingInstrument chart = pTable.Instrument;
            // A missing price becomes -1, so a missing or negative price leaves the bare word
            // "price".
            double num = pTable.Price.HasValue ? pTable.Price.Value : -1.0;
            string str = "price";
            // A LimitOrderMessage with Precision prints up to ten raw decimals, e.g. 1.2345 gives
            // "price:1.2345; ". Otherwise the instrument formats the price, falling back to
            // ToString when there is no instrument.
            if (num >= 0.0)
                str = !(pTable is LimitOrderMessage limitMessage) || !limitMessage.Precision.HasValue
                    ? str + $":{chart?.formatPrice(num) ?? num.ToString()}; "
                    : str + $":{num.ToString("0.##########")}; ";
            return str;
        }

        public override void AppendSlError(
          StringBuilder allErrorMessages,
          int Operation,
          TriggerPrice? SlTriggerPrice)
        {
            // Operation 10001 selects slMoreLimitPrice; every other operation selects
            // slLessLimitPrice.
            if (Operation == 10001)
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.slMoreLimitPrice"));
            else
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.slLessLimitPrice"));
        }

        public override void AppendTpError(StringBuilder allErrorMessages, int Operation, TriggerPrice? TpTriggerPrice)
        {
            // Mirrors the stop-loss case with the direction reversed: 10001 gives
            // tpLessLimitPrice.
            if (Operation == 10001)
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.tpLessLimitPrice"));
            else
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.tpMoreLimitPrice"));
        }

        /// <summary>
        /// New limit orders default to day validity, unlike the good-till-cancel default of the
        /// stop types.
        /// </summary>
        public override SessionStatus GetDefaultValidity() => SessionStatus.Day;

        public override OrderTypeBase CreateCopy() => new LimitOrder();
    }
}
