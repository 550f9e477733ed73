/*
 * Holds a pair of decimal amounts named Lower and Upper, with no check relating them.
 */
namespace OrderEditing
{
	public class AmountPair
	{
		public decimal Lower;

		public decimal Upper;
	}
}
