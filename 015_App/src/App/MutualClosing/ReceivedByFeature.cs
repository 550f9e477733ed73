namespace App.MutualClosing
{
	/// <summary>
	/// Whether the "received by" choice (how the dealer received the client's instruction) is offered: the
	/// dealer-admin function, as the order types show their received-by field (ReceivedByOptions.IsDealerAdmin).
	/// </summary>
	internal static class ReceivedByFeature
	{
		public static bool IsEnabled()
		{
			return global::Trading.Orders.ReceivedByOptions.IsDealerAdmin();
		}
	}
}
