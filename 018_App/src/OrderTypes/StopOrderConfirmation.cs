/*
 * Builds the confirmation sentence for a stop order. CollectParameters adds StopPrice, taken from
 * TradableId, to the base set, and BuildConfirmationText places the at prefix and that value in
 * the price slots of the shared template.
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
	public class StopOrderConfirmation : OrderConfirmation
    {
        /// <summary> Initializes a new instance of the StopOrderConfirmation class. </summary>
        public StopOrderConfirmation(OrderDetails orderTypeAdvancedParams)
            : base(orderTypeAdvancedParams)
        {
        }
        /// <summary>Returns part of the order confirmation concerning order type.</summary>
		protected override string BuildConfirmationText()
        {
            // The override of CollectParameters in this class matters here: StopPrice is not one
            // of the fixed keys the base sets, so without it the indexer read below would throw
            // KeyNotFoundException unless an extra parameter supplied that key.
            var confirmParams = CollectParameters();
            return Localization2.TranslateWithParams(
                        "general.trading.confirmationString",
                        new[] {
                            confirmParams[OrderConfirmationParameter.Operation],
                            confirmParams[OrderConfirmationParameter.OrderType] + OrderConfirmation.FormatTimeInForce(confirmParams),
                            confirmParams[OrderConfirmationParameter.Amount],
                            OrderConfirmation.FormatInstrument(confirmParams),
                            OrderConfirmation.GetParameterPrefix(OrderConfirmationParameter.StopPrice, advancedParams),
                            confirmParams[OrderConfirmationParameter.StopPrice],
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
            var res = base.CollectParameters();
            // Because this is an indexer assignment made after the base call, it overwrites any
            // StopPrice that came in through extra parameters.
            res[OrderConfirmationParameter.StopPrice] = advancedParams.TradableId;
            return res;
        }
    }
}
