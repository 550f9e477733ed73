/*
 * Value type with a decimal amount, a double ratio and an int count; assignment copies all three
 * fields.
 */
namespace Trading.History
{
	public struct PriceSnapshot
	{
		public decimal Amount;

		public double Ratio;

		public int Count;
	}
}
