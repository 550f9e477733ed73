/*
 * A chosen fill price and the LinkState tag that names which quote supplied it.
 */
namespace Connectivity
{
	internal class FillPrice
	{
		public double Price;

		public LinkState PriceSource;
	}
}
