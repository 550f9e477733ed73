namespace TradeHistory
{
	public partial class DataCache2
	{
		private Screens.CloseAccountRequest closeAccountRequest;

		/// <summary>
		/// The user's request to close the account, with its status asked anew from the server.
		/// </summary>
		public Screens.CloseAccountRequest GetCloseAccountRequest()
		{
			if (closeAccountRequest == null)
				closeAccountRequest = new Screens.CloseAccountRequest(this);
			closeAccountRequest.Refresh();
			return closeAccountRequest;
		}
	}
}
