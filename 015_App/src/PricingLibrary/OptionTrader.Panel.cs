namespace PricingLibrary
{
	public partial class OptionTrader
	{
		/// <summary>The panel's lots setting reaches the trader's views (= ShowLots).</summary>
		public void UpdateSettings(bool showLots)
		{
			ShowLots = showLots;
		}
	}
}
