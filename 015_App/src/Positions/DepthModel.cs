namespace Positions
{
	/// <summary>
	/// The order-entry settings of one depth table, which the table hands to each of its level rows: whether a click
	/// on a level enters an order, how sizes are shown (LotsMode) and the quantity limit of an order entered from it.
	/// </summary>
	public class DepthModel
	{
		public bool OrderEntryEnabled { get; set; }

		public LotsMode LotsMode { get; set; }

		public int QuantityLimit { get; set; }
	}
}
