/*
 * Builds the confirmation sentence for a limit order. CollectParameters takes the base parameter
 * set and sets LimitPrice to the order's Symbol text. BuildConfirmationText reads that set back to
 * fill the shared confirmationString template, putting a price prefix and the limit price in the
 * price slots.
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
	public class LimitOrderConfirmation : OrderConfirmation
    {
        /// <summary> Initializes a new instance of the LimitOrderConfirmation class. </summary>
        public LimitOrderConfirmation(OrderDetails orderTypeAdvancedParams)
            : base(orderTypeAdvancedParams)
        {
        }
        /// <summary>Returns part of the order confirmation concerning order type.</summary>
		protected override string BuildConfirmationText()
        {
            // Every key read below is set either by the base CollectParameters or by the override
            // in this class, so none of the indexer lookups misses.
            var confirmParams = CollectParameters();
            // The arguments are positional: operation; type with bracketed time in force; amount;
            // instrument; price prefix and value; two empty slots; route prefix and value; account
            // prefix and value; then three empty trailing slots. The sibling builders use the same
            // positions, so a slot should not move here alone.
            return Localization2.TranslateWithParams(
                "general.trading.confirmationString",
                new[] {
                            confirmParams[OrderConfirmationParameter.Operation],
                            confirmParams[OrderConfirmationParameter.OrderType] + OrderConfirmation.FormatTimeInForce(confirmParams),
                            confirmParams[OrderConfirmationParameter.Amount],
                            OrderConfirmation.FormatInstrument(confirmParams),
                            OrderConfirmation.GetParameterPrefix(OrderConfirmationParameter.LimitPrice, advancedParams),
                            confirmParams[OrderConfirmationParameter.LimitPrice],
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
            // This is an indexer assignment made after the base call, so it replaces any
            // LimitPrice entry that came in through extra parameters instead of throwing on a
            // duplicate key.
            res[OrderConfirmationParameter.LimitPrice] = advancedParams.Symbol;
            return res;
        }
    }
}
