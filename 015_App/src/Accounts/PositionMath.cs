namespace Accounts
{
	/// <summary>
	/// The two currency legs of a position as the currency exposure rows total them: the base leg is the
	/// position's amount in its base currency (positive for a buy, negative for a sell), the counter leg the
	/// opposite amount in the quote currency at the open price.
	/// </summary>
	public static class PositionMath
	{
		public static decimal GetBaseAmount(OrderTypes.Position2 position)
		{
			if (position == null)
				return 0m;
			decimal amount = (decimal)position.GetAmount();
			return position.GetSide() == 10000 ? amount : -amount;
		}

		public static decimal GetCounterAmount(OrderTypes.Position2 position)
		{
			if (position == null)
				return 0m;
			return -GetBaseAmount(position) * (decimal)position.GetOpenPrice();
		}
	}
}
