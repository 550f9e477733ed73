namespace Instruments2
{
	/// <summary>
	/// The order-type codes of a position's bracket orders, as the close-positions list labels its rows: the
	/// stop-loss (OCO_SL) and take-profit (OCO_PL) legs are the codes OrderTypes.OrderTypeMapper names "Stop-loss"
	/// (10072) and "Take-profit" (10071). OCO_SL_PARTIAL_FILL, the stop-loss leg of a partly filled order, has no
	/// code of its own in this terminal's order types, so it is no code (-1): such a leg is labelled as the
	/// stop-loss.
	/// </summary>
	public static class OrderType
	{
		public const int OCO_SL = 10072;
		public const int OCO_PL = 10071;
		public const int OCO_SL_PARTIAL_FILL = -1;
	}
}
