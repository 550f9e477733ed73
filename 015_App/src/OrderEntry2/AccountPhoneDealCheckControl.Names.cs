namespace OrderEntry2
{
	public partial class AccountPhoneDealCheckControl
	{
		/// <summary>
		/// The control's localization (ILocalizable) is its ApplyLocalizedTexts.
		/// </summary>
		public void Localize()
		{
			ApplyLocalizedTexts();
		}
	}
}
