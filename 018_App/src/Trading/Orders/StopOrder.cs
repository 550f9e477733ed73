/*
 * Defines the stop order type, whose single entry field is the stop price and whose order price is
 * that stop price with no separate stop leg. GetPropertyCopy hands out configured clones of the
 * field. SyncPricesFromPosition copies an existing position's price into it, and GetBasePrice
 * reads it back from the extra properties of the entry parameters. Permission requires this type
 * to be allowed and, when stops are sent as stop-limits, the stop-limit type as well.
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
    public class StopOrder : OrderTypeBase
    {
        public override int OrderTypeId => 10073;

        public StopOrder()
        {
            AddOrderEntryProperty();
        }

        protected override void AddOrderEntryProperty()
        {
            // Base properties come first; no SortIndex is set for the stop price here, unlike the
            // price fields of the limit types.
            base.AddOrderEntryProperty();
            OrderProperty property = OrderTypeBase.CreatePriceProperty(OrderTypeBase.StopPriceProperty);
            property.EditorType = PropertyType.Price;
            Properties.Add(property);
        }

        public override OrderProperty GetPropertyCopy(string key, AdvancedParams advancedParams)
        {
            // An unknown key returns null. For keys other than the stop price, the base result
            // replaces the clone.
            OrderProperty property = OrderProperty.FindByName(Properties, key);
            OrderProperty copy = null;
            if (property != null)
            {
                copy = property.Clone();
                if (key == OrderTypeBase.StopPriceProperty)
                {
                    OrderTypeBase.ConfigurePriceProperty(copy, advancedParams);
                    copy.Caption = Localizer.GetString("panel.newOrderEntry.stopPricePanel");
                }
                else
                    copy = base.GetPropertyCopy(key, advancedParams);
            }
            return copy;
        }

        public override ArrayList UpdateDependentProperties(OrderProperty modifiedProp, ArrayList allProperties, AdvancedParams advancedParams) => new ArrayList();

        public override void SyncPricesFromPosition(OrderPosition baseOrderPosition)
        {
            base.SyncPricesFromPosition(baseOrderPosition);
            // After the base sync, a nonzero position price overwrites the stop price. A price of
            // 0, a missing field, or a field whose value is not a double leaves everything as it
            // was.
            if (baseOrderPosition.Price == 0.0)
                return;
            OrderProperty property = OrderProperty.FindByName(Properties, OrderTypeBase.StopPriceProperty);
            if (property == null || !(property.Value is double))
                return;
            property.Value = baseOrderPosition.Price;
        }

        /// <summary>
        /// The stop price is returned as the volume value.
        /// </summary>
        public override decimal ComputeOrderVolume(AdvancedParams advancedParams) => advancedParams.StopPrice;

        public override void GetOrderPrices(AdvancedParams advancedParams, out decimal price, out decimal? stopPrice)
        {
            // The stop price becomes the order price and stopPrice stays null, so the order
            // carries a single price.
            price = advancedParams.StopPrice;
            stopPrice = new decimal?();
        }

        /// <summary>
        /// Returns true, where stop-limit orders return an empty value.
        /// </summary>
        public override bool? GetAllowedSessionState() => new bool?(true);

        public override string GetOrderDescription(hr.OrderMessage baseMessage)
        {
            TradingInstrument chart = baseMessage.Instrument;
            // Prefers StopPrice, then Price, then NaN. Without an instrument the number prints
            // with ToString, e.g. 1.5 gives "stopprice:1.5; ".
            double d = baseMessage.StopPrice ?? baseMessage.Price ?? double.NaN;
            return $"stopprice:{chart?.formatPrice(d) ?? d.ToString()}; ";
        }

        public override double GetBasePrice(AdvancedParams advParams)
        {
            // Returns 0 when there are no extra properties, no stop-price field, or a field whose
            // value is not a double.
            double num = 0.0;
            if (advParams.ExtraProperties != null)
            {
                OrderProperty property = OrderProperty.FindByName(advParams.ExtraProperties, OrderTypeBase.StopPriceProperty);
                if (property != null && property.Value is double)
                    num = (double)property.Value;
            }
            return num;
        }

        public override void AppendSlError(
          StringBuilder allErrorMessages,
          int Operation,
          TriggerPrice? SlTriggerPrice)
        {
            // Stop-loss texts are phrased against the stop price, with 10001 choosing
            // slMoreStopPrice.
            if (Operation == 10001)
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.slMoreStopPrice"));
            else
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.slLessStopPrice"));
        }

        public override void AppendTpError(StringBuilder allErrorMessages, int Operation, TriggerPrice? TpTriggerPrice)
        {
            // Take-profit texts are also phrased against the stop price, with 10001 choosing
            // tpLessStopPrice.
            if (Operation == 10001)
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.tpLessStopPrice"));
            else
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.tpMoreStopPrice"));
        }

        public override SessionStatus GetDefaultValidity() => SessionStatus.GoodTillCancel;

        public override OrderTypeBase CreateCopy() => new StopOrder();

        public override bool IsOrderTypeAllowed(AdvancedParams advancedParams)
        {
            // This type's own id is checked first. When Utils.StopAsStopLimit is set, id 10033,
            // the stop-limit type, must also be allowed for the instrument and visibility.
            bool flag = IsOrderTypeAllowed(OrderTypeId, advancedParams.Instrument, advancedParams.IsVisible);
            return Utils.StopAsStopLimit ? flag && IsOrderTypeAllowed(10033, advancedParams.Instrument, advancedParams.IsVisible) : flag;
        }
    }
}
