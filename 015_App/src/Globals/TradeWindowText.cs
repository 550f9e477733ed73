namespace Globals
{
	/// <summary>
	/// The program's texts (Localization.Localizer) under the name the basket import template reads them by:
	/// En_SystemGetText(key) is the key's text in the current language, En_SystemGetText(key, language) in the
	/// given one (the template matches a column title in the user's language or in English).
	/// </summary>
	public class TradeWindowText : global::Localization.Localizer
	{
		protected TradeWindowText()
		{
		}
	}
}
