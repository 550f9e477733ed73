namespace App.Binding
{
	/// <summary>
	/// The settings form's numeric field of type 210 holds a price offset (Charting.PriceOffset, kept as ticks
	/// and shown as a price difference in its display mode). Under the names the form calls: one tick's price
	/// (the numeric's increment, minimum and rounding step), the decimals of the mode, and the offset as a
	/// price difference read and written.
	/// </summary>
	internal static class PriceOffsetNames
	{
		public static decimal GetIncrement(this global::Charting.PriceOffset offset)
		{
			return offset.TickValue;
		}

		public static decimal ToDecimal(this global::Charting.PriceOffset offset)
		{
			return offset.GetPriceOffset();
		}

		public static void SetDecimal(this global::Charting.PriceOffset offset, decimal value)
		{
			offset.SetFromPrice(value);
		}
	}
}
