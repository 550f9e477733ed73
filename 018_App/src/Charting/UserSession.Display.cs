namespace Charting
{
	public partial class UserSession
	{
		/// <summary>The balance table shows strikes with the account's base currency (no such setting here: off).</summary>
		public bool ShowBaseCurrency => false;

		/// <summary>The session may keep its events locally (the event log reads its files): yes.</summary>
		public bool IsCachingPossible() => true;

		/// <summary>The totals currency the user chose (none: inactive) and the user's own totals switch (off).</summary>
		public com.TalnoNor.Trading.cache.PriceTypeInfo GetDefaultSessionInfo() => new com.TalnoNor.Trading.cache.PriceTypeInfo();

		public com.TalnoNor.Trading.cache.TotalsSettings GetUserSettings() => new com.TalnoNor.Trading.cache.TotalsSettings();
	}
}
