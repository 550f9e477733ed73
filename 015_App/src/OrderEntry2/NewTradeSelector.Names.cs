using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
	public partial class NewTradeSelector
	{
		/// <summary>
		/// The selector's localization (ILocalizable) is its RefreshCaptions.
		/// </summary>
		public void Localize()
		{
			RefreshCaptions();
		}

		/// <summary>
		/// The period combo (Daily, 24 hours, 7/30/90 days, Range) under the name the aggressor
		/// balance panel fills and reads it by.
		/// </summary>
		public AdvancedComboBox ajss => periodComboBox;
	}
}
