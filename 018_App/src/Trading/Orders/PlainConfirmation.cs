/*
 * Confirmation for order types that Create maps to no dedicated subclass. The sentence part is
 * empty, so GetConfirmationText yields only the localized prefix plus the stop-loss/take-profit
 * suffix. Its parameter map skips the base field mapping and holds just the BuildConfirmParameters
 * entries, extraParameters, the footer and the parameters factory.
 */
using System.Collections.Generic;
using LorbeVik.Cache.Orders;

namespace Trading.Orders
{
	public class PlainConfirmation : cvy
	{
		public PlainConfirmation(AdvancedParams orderTypeAdvancedParams) : base(orderTypeAdvancedParams)
		{
		}

		public override hw.bnj<OrderConfirmationParameter> GetConfirmParameters()
		{
			hw.bnj<OrderConfirmationParameter> result = this.BuildConfirmParameters();
			foreach (KeyValuePair<OrderConfirmationParameter, string> keyValuePair in this.extraParameters)
			{
				result.ayix.Add(keyValuePair.Key, keyValuePair.Value);
			}
			if (!string.IsNullOrEmpty(this.advancedParams.Footer))
			{
				result.ayiz = this.advancedParams.Footer;
			}
			result.ayiy = this.advancedParams.ConfirmationParametersFactory;
			return result;
		}

		protected override string BuildConfirmationString()
		{
			return string.Empty;
		}
	}
}
