namespace OrderEntry2
{
	public partial class TimeFrameSelector
	{
		/// <summary>
		/// The instrument source the popup lists time frames for; no host gives one, so the popup opens
		/// without an instrument (the time frames of no particular symbol).
		/// </summary>
		private ITimeFrameInstrumentSource instrumentProvider;

		/// <summary>The chart the selector belongs to (the chart panel hands it when it builds the selector).</summary>
		public Charting.AdvancedChartControl parent;

		/// <summary>
		/// The selector's localization (ILocalizable) is its RefreshTexts.
		/// </summary>
		public void Localize()
		{
			RefreshTexts();
		}
	}
}
