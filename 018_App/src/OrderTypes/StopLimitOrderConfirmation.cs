/*
 * Builds the confirmation sentence for a stop-limit order. CollectParameters replaces the order
 * type text with two names from OrderTypeMapper joined by a hyphen, and stores TradableId as the
 * stop price and Symbol as the limit price. BuildConfirmationText shows them as stop/limit after a
 * single at prefix.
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
	public class StopLimitOrderConfirmation : OrderConfirmation
    {
        /// <summary> Initializes a new instance of the StopLimitOrderConfirmation class. </summary>
        public StopLimitOrderConfirmation(OrderDetails orderTypeAdvancedParams)
            : base(orderTypeAdvancedParams)
        {
        }

        /// <summary>Returns part of the order confirmation concerning order type.</summary>
		protected override string BuildConfirmationText()
        {
            var confirmParams = CollectParameters();
            // The slot that other builders leave empty holds a slash here, so the two prices
            // appear as stop/limit, for example 1.20/1.19.
            return Localization2.TranslateWithParams(
                        "general.trading.confirmationString",
                        new[] {
                            confirmParams[OrderConfirmationParameter.Operation],
                            confirmParams[OrderConfirmationParameter.OrderType] + OrderConfirmation.FormatTimeInForce(confirmParams),
                            confirmParams[OrderConfirmationParameter.Amount],
                            OrderConfirmation.FormatInstrument(confirmParams),
                            OrderConfirmation.GetParameterPrefix(OrderConfirmationParameter.StopPrice, advancedParams),
                            confirmParams[OrderConfirmationParameter.StopPrice],
                            "/",
                            confirmParams[OrderConfirmationParameter.LimitPrice],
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
            // 10073 and 10030 are the same ids that Create maps to StopOrderConfirmation and
            // LimitOrderConfirmation, so the type text joins those two names with a hyphen.
            res[OrderConfirmationParameter.OrderType] = OrderTypeMapper.GetOrderTypeName(10073, null) + "-" + OrderTypeMapper.GetOrderTypeName(10030, null);
            // The StopPrice prefix is dropped only when both TradableId and Symbol are null, so an
            // empty stop with a limit set still shows the at prefix.
            res[OrderConfirmationParameter.StopPrice] = advancedParams.TradableId;
            res[OrderConfirmationParameter.LimitPrice] = advancedParams.Symbol;
            return res;
        }
    }
}
