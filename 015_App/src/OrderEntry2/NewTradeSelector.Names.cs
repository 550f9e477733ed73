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

		// The captions of the host's show / hide criteria toggle, as the event log hands them (the selector has no
		// toggle of its own: held for the host).
		public string ShowCriteriaText { get; set; }
		public string HideCriteriaText { get; set; }

		// A switch the aggressor balance panel clears right after creating the selector (hashed, spelled as called; held).
		public bool ajsd { get; set; }

		// The range picker's panel, shown only while a range entry is chosen: the aggressor balance
		// panel shows it itself for its Range entry (ajst), and the statement panel places its refresh
		// button after the period combo (StartEndSetupControl) and, while that panel is shown
		// (_SeriesControl), after the range picker too.
		public System.Windows.Forms.Panel ajst => rangePanel;
	}
}
