/*
 * Defines the stop-limit order type with identifier 10076. Its constructor adds a limit price and
 * a stop price template to the base properties, and GetPropertyCopy labels each one and configures
 * it through ApplyPriceSettings. IsOrderTypeAllowed offers the type only when its limit and stop
 * parts are both allowed for the instrument, a time-in-force fits, and the account rule permits
 * bound orders. Volume follows UseStopPrice, and message texts and SL/TP errors come from the
 * limit and stop-limit helpers and localized keys.
 */
using System.Collections;
using System.Text;
using bq;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;

namespace Trading.Orders
{
	public class StopLimitOrderProperties : OrderTypeBase
    {
        public override int OrderTypeId => 10076;

        public StopLimitOrderProperties()
        {
            AddOrderEntryProperty();
        }

        protected override void AddOrderEntryProperty()
        {
            base.AddOrderEntryProperty();
            OrderProperty property = CreatePriceProperty(PriceProperty);
            property.Category = PropertyType.Price;
            // The stop price gets sort index 0 and the limit price 1, so an ascending sort lists
            // the stop price first.
            property.SortIndex = 1;
            Properties.Add(property);
            property = CreatePriceProperty(StopPriceProperty);
            property.Category = PropertyType.Price;
            property.SortIndex = 0;
            Properties.Add(property);
        }

        public override OrderProperty GetPropertyCopy(string key, AdvancedParams advancedParams)
        {
            // Returns null for an unknown key. Price keys are adjusted on the clone, and other
            // keys are handed to the base class.
            OrderProperty source = OrderProperty.FindByName(Properties, key);
            OrderProperty property = null;
            if (source != null)
            {
                property = source.Clone();
                switch (key)
                {
                    case PriceProperty:
                        property.DisplayName = Localizer.Translate("panel.newOrderEntry.limitPricePanel");
                        OrderTypeBase.ApplyPriceSettings(property, advancedParams);
                        break;
                    case StopPriceProperty:
                        property.DisplayName = Localizer.Translate("panel.newOrderEntry.stopPricePanel");
                        OrderTypeBase.ApplyPriceSettings(property, advancedParams);
                        break;
                    default:
                        property = base.GetPropertyCopy(key, advancedParams);
                        break;
                }
            }
            return property;
        }

        public override ArrayList UpdateDependentProperties(OrderProperty modifiedProp, ArrayList allProperties, AdvancedParams advancedParams)
        {
            // No property here depends on another, so each call returns a new empty list.
            return new ArrayList();
        }

        /// <summary>
        /// True as soon as any time-in-force in BindingRules.TifValues is allowed for the
        /// instrument and order type id. False without an instrument or account, or when none is
        /// allowed.
        /// </summary>
        private bool HasAllowedTif(AdvancedParams advancedParams, int id)
        {
            if (advancedParams.Instrument == null || advancedParams.Account == null)
            {
                return false;
            }
            
            for (int i = 0; i < BindingRules.TifValues.Length; i++)
            {
                if (OrderEntry.IsTifAllowed(advancedParams.Instrument, BindingRules.TifValues[i], id))
                {
                    return true;
                }
            }
            return false;
        }

        public override bool IsOrderTypeAllowed(AdvancedParams advancedParams)
        {
            if (Localizer.IsEmpty(OrderTypeKey))
            {
                return false;
            }
            if (advancedParams.IsReadOnly)
            {
                return false;
            }
            // The limit part is checked under 10073, or under 10033 when legacy order types are
            // on, and the stop part under 10030.
            int labelId = ((!Utils.UseLegacyOrderTypes) ? 10073 : 10033);
            bool hasAllowedTif = HasAllowedTif(advancedParams, OrderTypeId);
            bool limitAllowed = IsOrderTypeAllowed(labelId, advancedParams.Instrument, fillDefaultProp: true);
            bool stopAllowed = IsOrderTypeAllowed(10030, advancedParams.Instrument, fillDefaultProp: true);
            bool bothAllowed = limitAllowed & stopAllowed;
            // All conditions must hold; an empty order-type label or a read-only state already
            // returned false above without running these checks.
            return (hasAllowedTif && bothAllowed && IsRuleAllowed(advancedParams.Account, "FUNCTION_BINDEDORDERS") && advancedParams.OrderKind != OrderStateKind.XYEndpoints);
        }

        public override decimal ComputeOrderVolume(AdvancedParams advancedParams)
        {
            // Uses the stop price as volume when UseStopPrice is set, otherwise the limit price.
            if (advancedParams.UseStopPrice)
            {
                return advancedParams.StopPrice;
            }
            return advancedParams.Price;
        }

        public override string GetExtraMessage(hr.OrderMessage baseMessage)
        {
            return StopLimitOrder.BuildStopPriceText(baseMessage);
        }

        public override string GetOrderDescription(hr.OrderMessage pTable)
        {
            return LimitOrder.BuildLimitPriceText(pTable);
        }

        public override void AppendSlError(StringBuilder allErrorMessages, int Operation, TriggerPrice? SlTriggerPrice)
        {
            // Operation 10001 selects the general.trading.slMoreLimitPrice text, and any other
            // value selects slLessLimitPrice.
            if (Operation == 10001)
            {
                allErrorMessages.AppendLine(Localizer.Translate("general.trading.slMoreLimitPrice"));
            }
            else
            {
                allErrorMessages.AppendLine(Localizer.Translate("general.trading.slLessLimitPrice"));
            }
        }

        public override void AppendTpError(StringBuilder allErrorMessages, int Operation, TriggerPrice? TpTriggerPrice)
        {
            // The take-profit texts are paired the opposite way: 10001 gives tpLessLimitPrice and
            // other values give tpMoreLimitPrice.
            if (Operation == 10001)
            {
                allErrorMessages.AppendLine(Localizer.Translate("general.trading.tpLessLimitPrice"));
            }
            else
            {
                allErrorMessages.AppendLine(Localizer.Translate("general.trading.tpMoreLimitPrice"));
            }
        }

        public override OrderTypeBase CreateCopy() => new StopLimitOrderProperties();
    }
}
