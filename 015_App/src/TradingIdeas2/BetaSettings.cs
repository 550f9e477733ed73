namespace TradingIdeas2
{
	/// <summary>
	/// The terminal's beta switches. BetaMode: the beta account model (accounts from the account store, the
	/// default account from the account manager); this terminal has no beta mode, so it is off and the screens
	/// take the released calls.
	/// </summary>
	internal static class BetaSettings
	{
		internal static class BetaMode
		{
			public static bool IsEnabled()
			{
				return false;
			}
		}
	}
}
