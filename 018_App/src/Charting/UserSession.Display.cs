namespace Charting
{
	public partial class UserSession
	{
		/// <summary>The balance table shows strikes with the account's base currency (no such setting here: off).</summary>
		public bool ShowBaseCurrency => false;

		/// <summary>The session may keep its events locally (the event log reads its files): yes.</summary>
		public bool IsCachingPossible() => true;
	}
}
