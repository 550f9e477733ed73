using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LorbeVik.Cache.Instruments;

namespace OrderEntry2
{
	partial class NumericComboCtrl
	{
		private const string AmountValuesPrefix = "AmountValues_";

		/// <summary>
		/// Reads back the recent amounts stored by <see cref="HiddenAmountProperties"/>: each
		/// "AmountValues_&lt;type&gt;" property holds one instrument type's amounts joined by '|',
		/// oldest first.
		/// </summary>
		public void ApplyProperties(ArrayList properties)
		{
			if (properties == null)
				return;
			foreach (object item in properties)
			{
				var property = item as Charting.DynProperty;
				if (property == null || property.Name == null || !property.Name.StartsWith(AmountValuesPrefix, StringComparison.Ordinal))
					continue;
				InstrumentTypeEnum key;
				if (!Enum.TryParse(property.Name.Substring(AmountValuesPrefix.Length), out key))
					continue;
				var queue = new Queue<decimal>();
				string text = property.Value as string;
				if (!string.IsNullOrEmpty(text))
				{
					foreach (string part in text.Split('|'))
					{
						decimal value;
						if (decimal.TryParse(part, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
							queue.Enqueue(value);
					}
				}
				aisb[key] = queue;
			}
		}
	}
}
