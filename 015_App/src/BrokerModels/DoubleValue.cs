namespace BrokerModels
{
	/// <summary>
	/// A number setting that either follows its default or holds a value of the user's own (the settings
	/// form's field type 223: a number with a toggle button beside it, e.g. the order entry's cross rate).
	/// While the toggle is off the value is the default; switched on, the number is the user's and a new
	/// default no longer replaces it. The toggle button shows the localized text and tooltip of the keys given.
	/// </summary>
	public class DoubleValue
	{
		private readonly string textKey;
		private readonly string tooltipKey;
		private double value;
		private double defaultValue;
		private bool isFree;
		private bool resetToDefault;

		public DoubleValue(string textKey, string tooltipKey)
		{
			this.textKey = textKey;
			this.tooltipKey = tooltipKey;
		}

		public string GetText()
		{
			return Charting.Localization2.Translate(textKey);
		}

		public string GetTooltip()
		{
			return Charting.Localization2.Translate(tooltipKey);
		}

		public double GetValue()
		{
			return value;
		}

		public void SetValue(double newValue)
		{
			value = newValue;
		}

		/// <summary>Whether the next default given also becomes the value (even when the value is the user's own).</summary>
		public void DoResetDefaultValue(bool reset)
		{
			resetToDefault = reset;
		}

		/// <summary>A new default: it becomes the value unless the user holds a value of their own (and no reset was asked).</summary>
		public void UpdatedDefaultValue(double newDefault)
		{
			defaultValue = newDefault;
			if (resetToDefault || !isFree)
			{
				value = newDefault;
				resetToDefault = false;
			}
		}

		/// <summary>The toggle: on, the number is the user's own; off, it goes back to the default.</summary>
		public void SetFreeUnitState(bool free)
		{
			isFree = free;
			if (!free)
			{
				value = defaultValue;
			}
		}
	}
}
