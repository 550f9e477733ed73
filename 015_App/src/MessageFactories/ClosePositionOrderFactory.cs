namespace MessageFactories
{
	/// <summary>
	/// The request that closes a position: the position's own close request (Position2.CreateOrderRequest: its
	/// instrument, account, side and amount, the first time in force its route allows) marked with the place the
	/// close comes from. The positions panel calls it ClosePositionOrderFactory, the scalper ClosePositionMessageFactory.
	/// </summary>
	public static class ClosePositionOrderFactory
	{
		public static App.Messages.OrderDetailsMessage Create(OrderTypes.Position2 position, com.TalnoNor.Trading.util.PlacedFrom placedFrom)
		{
			// The two placement enums carry the same numbers (SCALPER = 17 in both).
			return position?.CreateOrderRequest((Charting.ActiveTradeManager.PlacedFrom)(int)placedFrom);
		}
	}
}
