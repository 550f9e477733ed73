/*
 * Confirms a stop-limit order by showing both its stop and its limit price. GetConfirmParameters
 * replaces the base order type with two catalog names joined by "-" and adds StopPrice from
 * QuantityText and LimitPrice from PriceText. BuildConfirmationString feeds these to the template,
 * with a "/" slot between the two prices.
 */
using System.Collections.Generic;
using LorbeVik.Cache.Orders;

namespace Trading.Orders
{
	public class StopLimitConfirmation : OrderTypeConfirmation
	{
		public StopLimitConfirmation(AdvancedParams orderTypeAdvancedParams) : base(orderTypeAdvancedParams)
		{
		}

		protected override string BuildConfirmationString()
		{
			SortedDictionary<OrderConfirmationParameter, string> parameters = this.GetConfirmParameters().ayix;
			string cashQuantity = null;
			return Localizer.aaqt("general.trading.confirmationString", new string[]
			{
				parameters[OrderConfirmationParameter.Operation],
				parameters[OrderConfirmationParameter.OrderType] + OrderTypeConfirmation.FormatTifAndLeverage(parameters),
				(!parameters.TryGetValue(OrderConfirmationParameter.CashQty, out cashQuantity)) ? parameters[OrderConfirmationParameter.Amount] : cashQuantity,
				OrderTypeConfirmation.FormatInstrument(parameters),
				OrderTypeConfirmation.GetParamPrefix(OrderConfirmationParameter.StopPrice, this.advancedParams),
				parameters[OrderConfirmationParameter.StopPrice],
				"/",
				parameters[OrderConfirmationParameter.LimitPrice],
				OrderTypeConfirmation.GetParamPrefix(OrderConfirmationParameter.Route, this.advancedParams),
				parameters[OrderConfirmationParameter.Route],
				OrderTypeConfirmation.GetParamPrefix(this.AccountParameter, this.advancedParams),
				parameters[this.AccountParameter],
				string.Empty,
				string.Empty,
				string.Empty
			}, null);
		}

		public override hw.bnj<OrderConfirmationParameter> GetConfirmParameters()
		{
			hw.bnj<OrderConfirmationParameter> result = base.GetConfirmParameters();
			// Indexer writes replace the base order type and add the price keys that
			// BuildConfirmationString indexes.
			result.ayix[OrderConfirmationParameter.OrderType] = OrderTypeCatalog.OQUB(10073, null) + "-" + OrderTypeCatalog.OQUB(10030, null);
			result.ayix[OrderConfirmationParameter.StopPrice] = this.advancedParams.QuantityText;
			result.ayix[OrderConfirmationParameter.LimitPrice] = this.advancedParams.PriceText;
			return result;
		}
	}
}
