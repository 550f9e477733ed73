/*
 * Builds the confirmation sentence for an order that shows either a price or an offset, chosen by
 * advancedParams.IsStopLoss. PriceParameter picks the key, and CollectParameters stores the Symbol
 * text under it, formatted through formatOffset when it is an offset. BuildConfirmationText uses
 * that same key for both the prefix and the value slot.
 */
namespace OrderTypes
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using Charting;
    using LorbeVik.Cache.Orders;

    #endregion

    /// <summary>Provides the content of a new order confirmation dialog.</summary>
	public class OffsetOrderConfirmation : OrderConfirmation
    {
        /// <summary>
        /// This is evaluated on every read: a true IsStopLoss gives Price with the at prefix, and a
        /// false one gives Offset with the with-offset prefix. CollectParameters and
        /// BuildConfirmationText both read it, so the key written matches the key read as long as
        /// IsStopLoss does not change between the two calls.
        /// </summary>
        private OrderConfirmationParameter PriceParameter => advancedParams.IsStopLoss ? OrderConfirmationParameter.Price : OrderConfirmationParameter.Offset;

        /// <summary> Initializes a new instance of the OffsetOrderConfirmation class. </summary>
        public OffsetOrderConfirmation(OrderDetails orderTypeAdvancedParams)
            : base(orderTypeAdvancedParams)
        {
        }

        /// <summary>Returns part of the order confirmation concerning order type.</summary>
		protected override string BuildConfirmationText()
        {
            var confirmParams = CollectParameters();
            var prefixForPrice = OrderConfirmation.GetParameterPrefix(PriceParameter, advancedParams);
            return Localization2.TranslateWithParams(
                        "general.trading.confirmationString",
                        new[] {
                            confirmParams[OrderConfirmationParameter.Operation],
                            confirmParams[OrderConfirmationParameter.OrderType] + " " + OrderConfirmation.FormatTimeInForce(confirmParams),
                            confirmParams[OrderConfirmationParameter.Amount],
                            OrderConfirmation.FormatInstrument(confirmParams),
                            prefixForPrice,
                            confirmParams[PriceParameter],
                            String.Empty,
                            String.Empty,
                            OrderConfirmation.GetParameterPrefix(OrderConfirmationParameter.Route, advancedParams),
                            confirmParams[OrderConfirmationParameter.Route],
                            OrderConfirmation.GetParameterPrefix(AccountParameter, advancedParams),
                            confirmParams[AccountParameter],
                            String.Empty,
                            String.Empty,
                            String.Empty},
                        null);
        }

        /// <summary>Gets all parameters that need to be shown in order confirm message.</summary>
        public override SortedDictionary<OrderConfirmationParameter, string> CollectParameters()
        {
            var price = advancedParams.Symbol;
            try
            {
                // Only offsets are reformatted. The Symbol text is parsed with Convert.ToDecimal,
                // which returns 0 for a null string, and the result is passed to formatOffset.
                if (!advancedParams.IsStopLoss)
                    price = advancedParams.Request.formatOffset(Convert.ToDecimal(price), true, false);
            }
            catch
            {
                // just to beat unexpected cases.
            }
            // If parsing or formatting threw, for example on the text abc, the empty catch leaves
            // price holding the raw Symbol text, which is then shown unformatted.
            var res = base.CollectParameters();
            res[PriceParameter] = price;
            return res;
        }
    }
}
