namespace Charting
{
	public partial class AppContext
	{
		/// <summary>
		/// The logged-in user's session (its data cache, current account and trading manager) under the name
		/// the market consensus panel reads it by.
		/// </summary>
		public global::Charting.UserSession LogicManager
		{
			get { return global::Charting.UserSession.Current; }
		}
	}
}
