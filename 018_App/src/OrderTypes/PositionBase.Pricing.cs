namespace OrderTypes
{
	/// <summary>
	/// The currency a position's or order's price is in (its instrument's quote currency, Exp2; null without an
	/// instrument) and its price by kind: the open price, or else the current market price the quotes keep.
	/// </summary>
	public abstract partial class PositionBase
	{
		public string GetCurrency() => this.instrument?.Exp2;

		public double GetPrice(bool openPrice) => openPrice ? GetOpenPrice() : GetCurrentPrice();
	}
}
