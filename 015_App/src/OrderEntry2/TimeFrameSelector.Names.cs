namespace OrderEntry2
{
	public partial class TimeFrameSelector
	{
		/// <summary>
		/// The selector's localization (ILocalizable) is its RefreshTexts.
		/// </summary>
		public void Localize()
		{
			RefreshTexts();
		}
	}
}
