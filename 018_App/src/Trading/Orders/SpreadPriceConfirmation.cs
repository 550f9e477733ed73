/*
 * Confirms an order priced at a spread by adding a spread description and, for spread-measure
 * settings, a price recomputed from the order's base price. GetConfirmParameters computes both
 * values, then overwrites Price and SpreadValue in the base map. BuildConfirmationString passes
 * that map to the shared template with the spread text in the final slot.
 */
using System.Collections.Generic;
using LorbeVik.Cache.Orders;

namespace Trading.Orders
{
	public class SpreadPriceConfirmation : OrderTypeConfirmation
	{
		public SpreadPriceConfirmation(AdvancedParams orderTypeAdvancedParams) : base(orderTypeAdvancedParams)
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
				OrderTypeConfirmation.GetParamPrefix(OrderConfirmationParameter.Price, this.advancedParams),
				parameters[OrderConfirmationParameter.Price],
				string.Empty,
				string.Empty,
				OrderTypeConfirmation.GetParamPrefix(OrderConfirmationParameter.Route, this.advancedParams),
				parameters[OrderConfirmationParameter.Route],
				OrderTypeConfirmation.GetParamPrefix(this.AccountParameter, this.advancedParams),
				parameters[this.AccountParameter],
				string.Empty,
				string.Empty,
				string.Empty,
				" " + parameters[OrderConfirmationParameter.SpreadValue]
			}, null);
		}

		public override hw.bnj<OrderConfirmationParameter> GetConfirmParameters()
		{
			string priceText = this.advancedParams.PriceText;
			string spreadText = string.Empty;
			// A null Spread, or a kind other than the two handled here, leaves the spread text
			// empty.
			if (this.advancedParams.Spread != null)
			{
				if (this.advancedParams.Spread.Kind == SpreadSettings.SpreadType.UserSpread)
				{
					spreadText = Localizer.aaqt("screen.closePosition.manual.Confirm.UsingUsersSpreadPlan");
				}
				else if (this.advancedParams.Spread.Kind == SpreadSettings.SpreadType.SpreadMeasure)
				{
					string key = "screen.closePosition.manual.Confirm.UsingCustomSpread";
					string[] array = new string[2];
					// The "0.##########" format shows up to ten decimals without trailing zeros.
					// For example, 0.5 becomes "0.5" and 2.0 becomes "2".
					array[0] = string.Format("{0:0.##########}", this.advancedParams.Spread.Value);
					SpreadSettings.SpreadMeasure? measure = this.advancedParams.Spread.Measure;
					array[1] = Localizer.aaqt("controls.SpreadControl.SpreadMeasure." + measure.ToString());
					spreadText = Localizer.aaqt(key, array, null);
				}
			}
			// Only a spread-measure setting changes the price. Otherwise Price keeps PriceText.
			if (this.advancedParams.Spread != null && this.advancedParams.Spread.Kind == SpreadSettings.SpreadType.SpreadMeasure)
			{
				OrderProperty priceProperty = OrderProperty.aahe(this.advancedParams.ExtraProperties, "Price");
				// A missing base price counts as 0.0, so the result is the spread value alone with
				// its sign.
				double basePrice = (priceProperty.ayng == null) ? 0.0 : ((double)priceProperty.ayng);
				// Position type 10000 adds the spread, and every other value subtracts it.
				int direction = (this.advancedParams.PositionType == 10000) ? 1 : -1;
				SpreadSettings.SpreadMeasure? measure = this.advancedParams.Spread.Measure;
				double spreadPrice;
				if (measure == SpreadSettings.SpreadMeasure.Price)
				{
					// Spread.Value must hold a value here, because .Value on an empty nullable
					// throws InvalidOperationException. For example, base 100, spread 0.5 and
					// direction -1 give 99.5.
					spreadPrice = basePrice + this.advancedParams.Spread.Value.Value * (double)direction;
				}
				else if (measure == SpreadSettings.SpreadMeasure.BasisPoints)
				{
					double spreadCoef = com.TalnoNor.Trading.cache.SpreadPlan.getSpreadCoef(this.advancedParams.Instrument, FormatKind.FormatKindValue2, 1.0);
					// The basis-point spread scales the base price by the plan coefficient times
					// the spread value, applied in the chosen direction.
					spreadPrice = basePrice + basePrice * spreadCoef * this.advancedParams.Spread.Value.Value * (double)direction;
				}
				else
				{
					// Any other measure lets the instrument apply the signed spread through
					// CalculatePrice.
					spreadPrice = (double)this.advancedParams.Instrument.CalculatePrice(basePrice, (decimal)direction * (decimal)this.advancedParams.Spread.Value.Value, false);
				}
				// The computed price is formatted to the instrument's price precision before it
				// replaces PriceText.
				priceText = this.advancedParams.Instrument.formatPricePrecision(spreadPrice);
			}
			hw.bnj<OrderConfirmationParameter> result = base.GetConfirmParameters();
			result.ayix[OrderConfirmationParameter.Price] = priceText;
			result.ayix[OrderConfirmationParameter.SpreadValue] = spreadText;
			return result;
		}
	}
}
