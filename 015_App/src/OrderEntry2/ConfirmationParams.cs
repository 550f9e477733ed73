using System;
using System.Collections.Generic;
using LorbeVik.Cache.Orders;

namespace OrderEntry2
{
	/// <summary>
	/// What a confirmation dialog lists: the parameter rows with their texts, and the provider that
	/// reloads the order's values while the dialog is shown (none unless one is given).
	/// </summary>
	public class ConfirmationParams<T> where T : Enum
	{
		private SortedDictionary<T, string> parameterTexts = new SortedDictionary<T, string>();
		private Func<SortedDictionary<OrderConfirmationParameter, string>> provider;

		public void SetDictParameterText(SortedDictionary<T, string> texts)
		{
			parameterTexts = texts;
		}

		public SortedDictionary<T, string> GetConfirmationParamsList()
		{
			return parameterTexts;
		}

		public Func<SortedDictionary<OrderConfirmationParameter, string>> GetConfirmationProvider()
		{
			return provider;
		}
	}
}
