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
	}
}
