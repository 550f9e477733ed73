/*
 * Builds the confirmation sentence for a market order from the base parameter set, adding no entry
 * of its own, so the two price slots of the shared template stay empty.
 */
namespace OrderTypes
{
    #region Usings

    using System;
    using Charting;
    using LorbeVik.Cache.Orders;

    #endregion

    /// <summary>Provides the content of a new order confirmation dialog.</summary>
	public class MarketOrderConfirmation : OrderConfirmation
    {
        /// <summary> Initializes a new instance of the MarketOrderConfirmation class. </summary>
        public MarketOrderConfirmation(OrderDetails orderTypeAdvancedParams)
            : base(orderTypeAdvancedParams)
        {
        }
        /// <summary>Returns part of the order confirmation concerning order type.</summary>
		protected override string BuildConfirmationText()
        {
            // The inherited CollectParameters is used unchanged, and every key read below is one
            // of the fixed keys the base sets.
            var confirmParams = CollectParameters();
            // Where the priced builders put a prefix and a price, this builder passes two empty
            // strings; all other slots keep the same positions in the confirmationString template.
            return Localization2.TranslateWithParams(
                        "general.trading.confirmationString",
                        new[] {
                            confirmParams[OrderConfirmationParameter.Operation],
                            confirmParams[OrderConfirmationParameter.OrderType] + OrderConfirmation.FormatTimeInForce(confirmParams),
                            confirmParams[OrderConfirmationParameter.Amount],
                            OrderConfirmation.FormatInstrument(confirmParams),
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
    }
}
