namespace Orders
{
	/// <summary>
	/// The order the market depth panel's order maker builds from its order entry (the program's order builder,
	/// filled) and hands on to be sent, with the callback that gets the result.
	/// </summary>
	public class ClosePositionOrder : Trading.Orders.OrderBuilder
	{
		public ClosePositionOrder(Charting.UserSession session) : base(session)
		{
		}

		public Connections.ResultCallback Callback { get; set; }
	}
}
