/*
 * Defines the trailing stop order type, whose only entry field is an offset rather than a price.
 * The offset field is configured from the instrument's offset settings and offset mode.
 * SyncPricesFromPosition turns a protective order's trailing offset into that field, and
 * GetBasePrice turns the field back into ticks and then into a price through Utils.OffsetToPrice.
 * In points mode the field holds ticks times the point size, and both directions apply that
 * scaling. The type needs the trailing-stop account rule as well as the base permission.
 */
using bq;
using hr;
using System;
using System.Collections;
using System.Text;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace Trading.Orders
{
    public class TrailingStopOrder : OrderTypeBase
    {
        public override int OrderTypeId => 10034;

        public TrailingStopOrder() => AddOrderEntryProperty();

        protected override void AddOrderEntryProperty()
        {
            base.AddOrderEntryProperty();
            // The Offset editor type makes this field hold a distance, not a price.
            OrderProperty property = OrderTypeBase.CreatePriceProperty(OrderTypeBase.TrailingOffsetProperty);
            property.EditorType = PropertyType.Offset;
            property.SortIndex = 0;
            Properties.Add(property);
        }

        public override OrderProperty GetPropertyCopy(string key, AdvancedParams advancedParams)
        {
            OrderProperty property = OrderProperty.FindByName(Properties, key);
            OrderProperty copy = null;
            if (property != null)
            {
                copy = property.Clone();
                if (key == OrderTypeBase.TrailingOffsetProperty)
                {
                    // Offset configuration needs an instrument; without one the clone is returned
                    // unconfigured. The step from GetOffsetSettings serves as both the increment
                    // and the minimum, so the field cannot go below one step.
                    if (advancedParams.Instrument != null)
                    {
                        Utils.GetOffsetSettings(advancedParams.Instrument, out int decimals, out decimal step, true, -1.0, -1, -1, -1, -1.0);
                        OffsetModeView offsetModeView = dz.OffsetModeCalculator.GetOffsetMode(advancedParams.Instrument);
                        copy.DecimalPlaces = decimals;
                        copy.Increment = (double)step;
                        copy.Minimum = (double)step;
                        copy.Caption = Localizer.GetString("panel.newOrderEntry.trstopOffset");
                        copy.Suffix = dz.OffsetModeCalculator.GetOffsetUnitText(offsetModeView);
                        // A default value is set only when the entry is enabled: the instrument's
                        // point size in points mode, 0.1 for fractional forex ticks, and 1.0
                        // otherwise.
                        if (advancedParams.IsEnabled)
                            copy.Value = offsetModeView == OffsetModeView.Points ? (object)advancedParams.Instrument.PointSize : (offsetModeView == OffsetModeView.TicksFractionalForForex ? (object)0.1 : (object)1.0);
                    }
                }
                else
                    copy = base.GetPropertyCopy(key, advancedParams);
            }
            return copy;
        }

        /// <summary>
        /// The account rule is checked before the base check, and both must pass.
        /// </summary>
        public override bool IsOrderTypeAllowed(AdvancedParams advancedParams) => OrderTypeBase.IsRuleAllowed(advancedParams.Account, "FUNCTION_TRAILING_STOP") && base.IsOrderTypeAllowed(advancedParams);

        public override ArrayList UpdateDependentProperties(OrderProperty modifiedProp, ArrayList allProperties, AdvancedParams advancedParams) => new ArrayList();

        /// <summary>
        /// Without UseStopPrice the offset is subtracted from the last price, e.g. 100 - 2 = 98.
        /// With it, the offset is added to the original price, e.g. 100 + 2 = 102.
        /// </summary>
        public override decimal ComputeOrderVolume(AdvancedParams advancedParams) => !advancedParams.UseStopPrice ? advancedParams.LastPrice - advancedParams.Price : advancedParams.OriginalPrice + advancedParams.Price;

        public override void GetOrderPrices(AdvancedParams advancedParams, out decimal price, out decimal? stopPrice)
        {
            // Price carries the offset and no stop price is sent.
            price = advancedParams.Price;
            stopPrice = new decimal?();
        }

        public override void SyncPricesFromPosition(OrderPosition baseOrderPosition)
        {
            base.SyncPricesFromPosition(baseOrderPosition);
            // Points scaling needs a known instrument with a nonzero point size; otherwise raw
            // ticks are stored.
            bool pixelOffset = Utils.OffsetMode == OffsetModeView.Points && baseOrderPosition.Instrument != null && baseOrderPosition.Instrument.PointSize != 0.0;
            ProtectiveOrder protectiveOrder = baseOrderPosition as ProtectiveOrder;
            // Only a protective order with a nonzero trailing offset updates the field, and only
            // when the field already holds a double.
            if (protectiveOrder == null || protectiveOrder.TrailingOffset == 0.0)
                return;
            OrderProperty property = OrderProperty.FindByName(Properties, OrderTypeBase.TrailingOffsetProperty);
            if (property == null || !(property.Value is double))
                return;
            double num = 0.0;
            // The side price is the ask for PositionType 10000 and the bid otherwise. With no last
            // quote the reference price stays 0.0.
            Quote1Message quote1Message = baseOrderPosition.QuoteInstrument.LastQuote;
            if (quote1Message != null)
                num = baseOrderPosition.PositionType == 10000 ? quote1Message.AskSpread(baseOrderPosition.Account, baseOrderPosition.QuoteInstrument) : quote1Message.BidSpread(baseOrderPosition.Account, baseOrderPosition.QuoteInstrument);
            // Converts the stored trailing offset into ticks from the current side price.
            // Example: an offset of 0.0050 against an ask of 1.1000 gives the ticks for 0.0050.
            double val = (double)(decimal)baseOrderPosition.Instrument.CaclulateTicks(num, (decimal)protectiveOrder.TrailingOffset);
            // In points mode ticks are multiplied by the point size, e.g. 50 ticks at 0.00001
            // store 0.0005; GetBasePrice divides this back out.
            property.Value = (object)(pixelOffset ? val * baseOrderPosition.Instrument.PointSize : val);
        }

        public override bool? GetAllowedSessionState() => new bool?(true);

        public override string GetOrderDescription(hr.OrderMessage baseMessage)
        {
            TradingInstrument chart = baseMessage.Instrument;
            string str = "stopprice";
            int num1 = 0;
            // An unset OffsetType counts as 0.
            if (baseMessage.OffsetType.HasValue)
                num1 = (int)baseMessage.OffsetType.Value;
            double num2;
            bool flag = true;
            // A trailing value from a modify request's modifier, or from a create request's
            // TrailingStopPrice, is an explicit price and clears flag. Otherwise the message Price
            // is read as an offset, and a missing one becomes NaN.
            if (baseMessage is ModifyRequest modifyRequest && modifyRequest.Modifier?.TrailingStop != null)
            {
                num2 = modifyRequest.Modifier.TrailingStop.Value;
                flag = false;
            }
            else if (baseMessage is CreateRequest createRequest && createRequest.TrailingStopPrice.HasValue)
            {
                num2 = createRequest.TrailingStopPrice.Value;
                flag = false;
            }
            else
                num2 = baseMessage.Price ?? double.NaN;
            // NaN leaves just "stopprice". OffsetType 4 or an explicit price prints through
            // formatPrice. Otherwise formatOffset adds " (offset)", or " (offset points)" in
            // points mode, and without an instrument the value prints with ToString and no suffix.
            if (!double.IsNaN(num2))
            {
                if (num1 == 4 || !flag)
                {
                    str += $":{chart?.formatPrice(num2) ?? num2.ToString()}; ";
                }
                else
                {
                    bool flag2 = Utils.OffsetMode == OffsetModeView.Points && chart != null;
                    string str2 = (chart != null ? chart.formatOffset(num2, true, false) : num2.ToString());
                    string str3 = (chart != null) ? (" (offset" + (flag2 ? " points" : "") + ")") : "";
                    str += $":{str2 + str3}; ";
                }
            }
            return str;
        }

        public override double GetBasePrice(AdvancedParams advParams)
        {
            double d = 0.0;
            if (advParams.ExtraProperties != null)
            {
                OrderProperty property = OrderProperty.FindByName(advParams.ExtraProperties, OrderTypeBase.TrailingOffsetProperty);
                if (property != null && property.Value is double)
                {
                    // In points mode the stored value is divided by the point size, e.g. 0.0005 /
                    // 0.00001 = 50 ticks, and a zero point size gives 0. Otherwise fractional
                    // forex ticks multiply by 10, e.g. 0.5 gives 5, and other modes use the value
                    // unchanged.
                    if (advParams.Instrument != null && (Utils.OffsetMode == OffsetModeView.Points))
                    {
                        decimal pointSize = (decimal)advParams.Instrument.PointSize;
                        d = !(pointSize != Decimal.Zero) ? 0.0 : (double)((decimal)(double)property.Value / pointSize);
                    }
                    else
                        d = dz.OffsetModeCalculator.GetOffsetMode(advParams.Instrument) == OffsetModeView.TicksFractionalForForex ? (double)property.Value * 10.0 : (double)property.Value;
                }
            }
            // A missing or non-double field leaves d at 0, which is still passed to OffsetToPrice
            // with the account and position type.
            return (double)Utils.OffsetToPrice(advParams.Instrument, advParams.Account, advParams.PositionType, (decimal)d);
        }

        public override void AppendSlError(
          StringBuilder allErrorMessages,
          int Operation,
          TriggerPrice? SlTriggerPrice)
        {
            // Stop-loss texts are phrased against the trailing stop price; 10001 selects
            // slMoreTrStopPrice.
            if (Operation == 10001)
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.slMoreTrStopPrice"));
            else
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.slLessTrStopPrice"));
        }

        public override void AppendTpError(StringBuilder allErrorMessages, int Operation, TriggerPrice? TpTriggerPrice)
        {
            // Take-profit texts are phrased against the trailing stop price; 10001 selects
            // tpLessTrStopPrice.
            if (Operation == 10001)
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.tpLessTrStopPrice"));
            else
                allErrorMessages.AppendLine(Localizer.GetString("general.trading.tpMoreTrStopPrice"));
        }

        public override SessionStatus GetDefaultValidity() => SessionStatus.GoodTillCancel;

        public override OrderTypeBase CreateCopy() => new TrailingStopOrder();
    }
}
