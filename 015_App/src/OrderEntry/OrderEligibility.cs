namespace OrderEntry
{
	/// <summary>Which trading actions ask the user first.</summary>
	public static class OrderEligibility
	{
		/// <summary>Closing or cancelling this position asks first when it carries a stop loss or take profit (the dialog lets the user choose what goes with it).</summary>
		public static bool IsDialogRequired(OrderTypes.PositionBase position)
		{
			return position != null && position.HasProtection;
		}
	}
}
