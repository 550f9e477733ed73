/*
 * Confirms a trailing-stop order. The shown value is either an offset or a price, chosen by
 * IsAccountLocked through PriceParameter. GetConfirmParameters formats PriceText as an instrument
 * offset when unlocked and stores it under the chosen key. BuildConfirmationString reads that same
 * key, so the prefix ("with offset" or "at") and the value always agree.
 */
using System;
using System.Collections.Generic;
using LorbeVik.Cache.Orders;

namespace Trading.Orders
{
	public class TrailingStopConfirmation : OrderTypeConfirmation
	{
		public TrailingStopConfirmation(AdvancedParams orderTypeAdvancedParams) : base(orderTypeAdvancedParams)
		{
		}

		protected override string BuildConfirmationString()
		{
			SortedDictionary<OrderConfirmationParameter, string> parameters = this.GetConfirmParameters().ayix;
			// The prefix is "with offset" for Offset. For Price it is "at", unless both
			// QuantityText and PriceText are null.
			string prefix = OrderTypeConfirmation.GetParamPrefix(this.PriceParameter, this.advancedParams);
			string cashQuantity = null;
			return Localizer.aaqt("general.trading.confirmationString", new string[]
			{
				parameters[OrderConfirmationParameter.Operation],
				parameters[OrderConfirmationParameter.OrderType] + " " + OrderTypeConfirmation.FormatTifAndLeverage(parameters),
				(!parameters.TryGetValue(OrderConfirmationParameter.CashQty, out cashQuantity)) ? parameters[OrderConfirmationParameter.Amount] : cashQuantity,
				OrderTypeConfirmation.FormatInstrument(parameters),
				prefix,
				parameters[this.PriceParameter],
				string.Empty,
				string.Empty,
				OrderTypeConfirmation.GetParamPrefix(OrderConfirmationParameter.Route, this.advancedParams),
				parameters[OrderConfirmationParameter.Route],
				OrderTypeConfirmation.GetParamPrefix(this.AccountParameter, this.advancedParams),
				parameters[this.AccountParameter],
				string.Empty,
				string.Empty,
				string.Empty
			}, null);
		}

		/// <summary>
		/// Unlocked accounts show an offset and locked accounts show a plain price.
		/// </summary>
		private OrderConfirmationParameter PriceParameter
		{
			get
			{
				if (!this.advancedParams.IsAccountLocked)
				{
					return OrderConfirmationParameter.Offset;
				}
				return OrderConfirmationParameter.Price;
			}
		}

		public override hw.bnj<OrderConfirmationParameter> GetConfirmParameters()
		{
			string text = this.advancedParams.PriceText;
			try
			{
				// Convert.ToDecimal turns a null string into 0, so null text is formatted as a
				// zero offset.
				if (!this.advancedParams.IsAccountLocked)
				{
					// If the text cannot be converted or formatted, the exception is swallowed and
					// the raw PriceText is kept.
					text = this.advancedParams.Instrument.formatOffset(Convert.ToDecimal(text), true, false);
				}
			}
			catch
			{
			}
			hw.bnj<OrderConfirmationParameter> result = base.GetConfirmParameters();
			// The value is written under whichever key PriceParameter picks, the same key
			// BuildConfirmationString reads.
			result.ayix[this.PriceParameter] = text;
			return result;
		}
	}
}
