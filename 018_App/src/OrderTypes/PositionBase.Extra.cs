namespace OrderTypes
{
	/// <summary>
	/// The leverage and the strategy id the order and position tables and the modify forms show: the position and order
	/// messages here carry neither, so the leverage is null (none shown) and the strategy id empty.
	/// </summary>
	public abstract partial class PositionBase
	{
		public short? GetLeverage() => null;

		public string GetStrategyId() => string.Empty;
	}
}
