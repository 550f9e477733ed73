/*
 * Builds the confirmation text for a pair of linked orders, with one line per leg, on top of the
 * shared OrderTypeConfirmation logic. GetConfirmParameters starts from the base parameter map. It
 * then overwrites the first leg's order type and price and adds the second leg's type, TIF,
 * operation and price. Each of these comes from advancedParams or, when OrderSideType is set, from
 * that object's fields. BuildConfirmationString reads the map back through the virtual
 * GetConfirmParameters and passes it, slot by slot, into the shared confirmation template.
 */
using System.Collections.Generic;
using LorbeVik.Cache.Orders;

namespace Trading.Orders
{
	public class OcoConfirmation : OrderTypeConfirmation
	{
		public OcoConfirmation(AdvancedParams orderTypeAdvancedParams) : base(orderTypeAdvancedParams)
		{
		}

		protected override string BuildConfirmationString()
		{
			// This calls the virtual GetConfirmParameters, so the map read here is the overridden
			// one below. Route is blanked there, so FormatInstrument never joins a route onto the
			// instrument name.
			SortedDictionary<OrderConfirmationParameter, string> parameters = this.GetConfirmParameters().ayix;
			// The same Amount entry is shown for both legs. The second leg's TIF is appended as
			// stored rather than through FormatTifAndLeverage, so it carries whatever parentheses
			// GetConfirmParameters gave it.
			return Localizer.aaqt("general.trading.confirmationString", new string[]
			{
				"OCO orders " + OrderTypeConfirmation.GetParamPrefix(this.AccountParameter, this.advancedParams) + " " + parameters[this.AccountParameter] + ":\n",
				"\n" + parameters[OrderConfirmationParameter.Operation],
				parameters[OrderConfirmationParameter.OrderType] + OrderTypeConfirmation.FormatTifAndLeverage(parameters),
				parameters[OrderConfirmationParameter.Amount] + ", ",
				OrderTypeConfirmation.FormatInstrument(parameters),
				OrderTypeConfirmation.GetParamPrefix(OrderConfirmationParameter.Price, this.advancedParams),
				parameters[OrderConfirmationParameter.Price] + ",",
				"\n" + parameters[OrderConfirmationParameter.SecondOrderOperation],
				parameters[OrderConfirmationParameter.SecondOrderType] + parameters[OrderConfirmationParameter.SecondOrderTif],
				parameters[OrderConfirmationParameter.Amount] + ", ",
				OrderTypeConfirmation.GetParamPrefix(OrderConfirmationParameter.Price, this.advancedParams),
				parameters[OrderConfirmationParameter.SecondOrderPrice],
				OrderTypeConfirmation.FormatInstrument(parameters),
				string.Empty
			}, null) + "\n" + string.Empty;
		}

		public override hw.bnj<OrderConfirmationParameter> GetConfirmParameters()
		{
			// These are the defaults used when OrderSideType is null. The first leg's price comes
			// from PriceText and the second leg's price comes from QuantityText.
			string firstOrderType = OrderTypeCatalog.OQUB(10030, null);
			string firstPrice = this.advancedParams.PriceText;
			string secondOrderType = OrderTypeCatalog.OQUB(10073, null);
			string secondTif = this.advancedParams.Description;
			string secondOperation = this.advancedParams.Note;
			string secondPrice = this.advancedParams.QuantityText;
			if (this.advancedParams.OrderSideType != null)
			{
				// Each OrderSideType field replaces its default unless it is -1. For example, VQgB
				// of -1 keeps Description as the second TIF, while any other value yields "(" +
				// aaoa(VQgB) + ")".
				firstOrderType = ((this.advancedParams.OrderSideType.WAgB == -1) ? OrderTypeCatalog.OQUB(10030, null) : OrderTypeCatalog.OQUB(this.advancedParams.OrderSideType.WAgB, null));
				secondOperation = ((this.advancedParams.OrderSideType.VggB == -1) ? this.advancedParams.Note : Localizer.aaqt("general.trading." + BindingRules.aany(this.advancedParams.OrderSideType.VggB)));
				secondTif = ((this.advancedParams.OrderSideType.VQgB == -1) ? this.advancedParams.Description : ("(" + BindingRules.aaoa(this.advancedParams.OrderSideType.VQgB) + ")"));
				secondOrderType = ((this.advancedParams.OrderSideType.VwgB == -1) ? OrderTypeCatalog.OQUB(10073, null) : OrderTypeCatalog.OQUB(this.advancedParams.OrderSideType.VwgB, null));
			}
			// The base map already holds the account, amount, instrument and stop-loss/take-profit
			// entries. The indexer writes below replace or add entries without the duplicate-key
			// exception that Add would throw.
			hw.bnj<OrderConfirmationParameter> result = base.GetConfirmParameters();
			SortedDictionary<OrderConfirmationParameter, string> parameters = result.ayix;
			// The base stores Hint under Route. Blanking it leaves no route in this confirmation.
			parameters[OrderConfirmationParameter.Route] = string.Empty;
			parameters[OrderConfirmationParameter.OrderType] = firstOrderType;
			parameters[OrderConfirmationParameter.Price] = firstPrice;
			parameters[OrderConfirmationParameter.SecondOrderType] = secondOrderType;
			parameters[OrderConfirmationParameter.SecondOrderTif] = secondTif;
			parameters[OrderConfirmationParameter.SecondOrderOperation] = secondOperation;
			parameters[OrderConfirmationParameter.SecondOrderPrice] = secondPrice;
			return result;
		}
	}
}
