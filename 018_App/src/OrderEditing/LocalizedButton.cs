
/*
 * Carries a button's state: localized text and tooltip, plus a Weight and a checked flag that
 * callers set and read directly.
 */
namespace OrderEditing
{
	public class LocalizedButton
	{
		private string textKey;

		private string toolTipKey;

		private double weight;

		private bool isChecked;

		/// <summary>
		/// The stored key is translated on every read, so the text follows the current translation
		/// without rebuilding the button.
		/// </summary>
		public string Text => Charting.Localization2.Translate(textKey);

		public string ToolTip => Charting.Localization2.Translate(toolTipKey);

		public double Weight
		{
			get
			{
				return weight;
			}
			set
			{
				weight = value;
			}
		}

		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				isChecked = value;
			}
		}

		/// <summary>
		/// Only the keys are stored here; Weight and IsChecked keep their defaults until set.
		/// </summary>
		public LocalizedButton(string buttonTextKey, string buttonToolTipKey)
		{
			textKey = buttonTextKey;
			toolTipKey = buttonToolTipKey;
		}
	}
}
