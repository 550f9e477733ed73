using com.TalnoNor.Trading.cache;

namespace Charting
{
	/// <summary>
	/// The session's settings for the level-1 figures the tables show: the account whose spread formats the bid and
	/// ask (GetPriceFormat) and whose view the change percent is taken in (GetChangeBase) - the session's default
	/// account (the one selected in the settings, else the first of the connection).
	/// </summary>
	public class SessionQuoteSettings
	{
		public Account GetPriceFormat() => Account.GetDefaultAccout();

		public Account GetChangeBase() => Account.GetDefaultAccout();
	}
}
