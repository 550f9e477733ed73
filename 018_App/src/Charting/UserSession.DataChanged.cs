using System;

namespace Charting
{
	/// <summary>
	/// The order entry's notice that the session's trading data changed, over the trade manager's account list
	/// (AddAccountsHandler). Kept apart from the other handlers: its argument type is the order entry's (Core2).
	/// </summary>
	public partial class UserSession
	{
		/// <summary>The session's trading data changed (the account list of the trade manager): the order entry re-checks
		/// whether trading is allowed and redraws.</summary>
		public void AddDataChangedHandler(EventHandler<Core2.DataChangedEventArgs> handler)
		{
			this.AddAccountsHandler(handler, (sender, accounts) => handler(sender, new Core2.DataChangedEventArgs()));
		}

		public void RemoveDataChangedHandler(EventHandler<Core2.DataChangedEventArgs> handler)
		{
			this.RemoveAccountsHandler(handler);
		}
	}
}
