namespace OrderEntry
{
	/// <summary>The validity (TIF code) of an order or position being modified.</summary>
	public static class TimeInForce
	{
		/// <summary>An order's own TIF; a position's is the default TIF of a market order on its instrument.</summary>
		public static int GetDuration(OrderTypes.PositionBase position)
		{
			if (position is OrderTypes.ProtectiveOrder order)
				return order.TimeInForce;
			return com.TalnoNor.Trading.util.Utils.GetDefaultTif(10031, position?.GetInstrument());
		}
	}
}
