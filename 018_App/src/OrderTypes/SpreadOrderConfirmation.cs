/*
 * Builds the confirmation sentence for a spread-based order. CollectParameters picks a translated
 * spread label from PriceSource.Kind. For the SpreadMeasure kind it also recomputes the price from
 * the last leg price, moved by the spread value in a direction set by Quantity; otherwise the
 * price stays the Symbol text. BuildConfirmationText puts that price after the at prefix and
 * appends the spread label as an extra trailing template argument.
 */
namespace OrderTypes
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using Charting;
    using LorbeVik.Cache.Orders;

    #endregion

    /// <summary>Makes the order confirmation entry creator-based functionality.</summary>
    /// <remarks>Implements <see cref="OrderConfirmation"/> (the order confirmation entry creator-based functionality).</remarks>
	public class SpreadOrderConfirmation : OrderConfirmation
    {
        /// <summary>Initializes a new instance of the <see cref="SpreadOrderConfirmation"/> class.</summary>
        /// <param name="orderTypeAdvancedParams">The order type advanced parameters.</param>
        public SpreadOrderConfirmation(OrderDetails orderTypeAdvancedParams)
            : base(orderTypeAdvancedParams)
        {
        }

        /// <summary>Returns part of the order confirmation concerning order type.</summary>
        /// <returns>The part of the order confirmation concerning order type.</returns>
		protected override string BuildConfirmationText()
        {
            var confirmParams = CollectParameters();
            // The sixteenth argument carries the spread label with a leading space. When the label
            // is empty only the space is added, and GetConfirmationText may collapse it with its
            // neighbours.
            return Localization2.TranslateWithParams(
                        "general.trading.confirmationString",
                        new[] {
                            confirmParams[OrderConfirmationParameter.Operation],
                            confirmParams[OrderConfirmationParameter.OrderType] + OrderConfirmation.FormatTimeInForce(confirmParams),
                            confirmParams[OrderConfirmationParameter.Amount],
                            OrderConfirmation.FormatInstrument(confirmParams),
                            OrderConfirmation.GetParameterPrefix(OrderConfirmationParameter.Price, advancedParams),
                            confirmParams[OrderConfirmationParameter.Price],
                            String.Empty,
                            String.Empty,
                            OrderConfirmation.GetParameterPrefix(OrderConfirmationParameter.Route, advancedParams),
                            confirmParams[OrderConfirmationParameter.Route],
                            OrderConfirmation.GetParameterPrefix(AccountParameter, advancedParams),
                            confirmParams[AccountParameter],
                            String.Empty,
                            String.Empty,
                            String.Empty,
                            " " + confirmParams[OrderConfirmationParameter.SpreadValue]
                        },
                        null);
        }

        /// <summary>Gets all parameters that need to be shown in order confirm message.</summary>
        /// <returns>A <see cref="SortedDictionary{TKey,TValue}"/> instance containing order confirmation parameters</returns>
        public override SortedDictionary<OrderConfirmationParameter, string> CollectParameters()
        {
            var price = advancedParams.Symbol;
            var spreadLabel = string.Empty;
            // With no PriceSource, the label stays empty and the price stays the Symbol text.
            if (advancedParams.PriceSource != null)
            {
                // UserSpread shows a fixed translated label. SpreadMeasure formats the value with
                // up to ten decimals and no trailing zeros, so 0.50 shows as 0.5, followed by the
                // translated name of the measure.
                if (advancedParams.PriceSource.Kind == SpreadSettings.SpreadType.UserSpread)
                    spreadLabel = Localization2.Translate("screen.closePosition.manual.Confirm.UsingUsersSpreadPlan");
                else if (advancedParams.PriceSource.Kind == SpreadSettings.SpreadType.SpreadMeasure)
                    spreadLabel = Localization2.TranslateWithParams("screen.closePosition.manual.Confirm.UsingCustomSpread", new[] { string.Format("{0:0.##########}", advancedParams.PriceSource.Value), Localization2.Translate(@"controls.SpreadControl.SpreadMeasure." + advancedParams.PriceSource.Measure.ToString()) }, null);
            }

            // Only the SpreadMeasure kind recomputes the price; UserSpread keeps the Symbol text.
            if (advancedParams.PriceSource != null && advancedParams.PriceSource.Kind == SpreadSettings.SpreadType.SpreadMeasure)
            {
                var ltStruct = DynProperty.FindProperty(advancedParams.Legs, "Price");
                // A missing Price property value counts as 0, so the computation then starts from
                // zero.
                var lastPrice = ltStruct.Value == null ? 0 : (double)ltStruct.Value;
                // A Quantity of exactly 10000 moves the price up, and any other quantity moves it
                // down.
                var signCoef = advancedParams.Quantity == 10000 ? 1 : -1;
                double calculatedPrice;
                switch (advancedParams.PriceSource.Measure)
                {
                    case SpreadSettings.SpreadMeasure.Price:
                        // For example, last price 100, value 0.5 and sign -1 give 99.5.
                        calculatedPrice = lastPrice + (double)advancedParams.PriceSource.Value * signCoef;
                        break;
                    case SpreadSettings.SpreadMeasure.BasisPoints:
                        // The value is scaled by the coefficient from SpreadPlan.getSpreadCoef and
                        // applied relative to the last price. For example, last price 100,
                        // coefficient 0.0001, value 5 and sign 1 give 100 + 100 × 0.0001 × 5 =
                        // 100.05.
                        var priceCoef = com.TalnoNor.Trading.cache.SpreadPlan.getSpreadCoef(advancedParams.Request, DataMode.Last);
                        calculatedPrice = lastPrice + lastPrice * priceCoef * (double)advancedParams.PriceSource.Value * signCoef;
                        break;
                    default:
                        // Other measures delegate to Request.CalculatePrice with the signed value;
                        // PriceSource.Value.Value throws InvalidOperationException when Value is
                        // null.
                        calculatedPrice = (double)advancedParams.Request.CalculatePrice(lastPrice, signCoef * (decimal)advancedParams.PriceSource.Value.Value, false);
                        break;
                }
                // The computed double is formatted through formatPricePrecision and then replaces
                // the Symbol text.
                price = advancedParams.Request.formatPricePrecision(calculatedPrice);
            }

            var res = base.CollectParameters();
            // These are indexer assignments made after the base call, so an entry with the same
            // key from extra parameters is overwritten rather than causing a throw.
            res[OrderConfirmationParameter.Price] = price;
            res[OrderConfirmationParameter.SpreadValue] = spreadLabel;
            return res;
        }
    }
}
