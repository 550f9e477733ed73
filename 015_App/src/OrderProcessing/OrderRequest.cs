namespace OrderProcessing
{
	/// <summary>
	/// A request the order processor has built and not yet sent: the modify request of the order or position
	/// it changes (none when the order or position was not found in the account's books).
	/// </summary>
	public class OrderRequest
	{
		public OrderRequest(OrderEntry.OrderModifyRequest modifyRequest)
		{
			ModifyRequest = modifyRequest;
		}

		public OrderEntry.OrderModifyRequest ModifyRequest { get; }
	}
}
