/*
 * Pairs an integer Index with a broker item stored in tgb.
 */
namespace App.ConnectionSetup
{
	public partial class IndexedItem
	{
		public int Index;

		public IndexedItem(int index, BrokerModels.BrokerItem item)
		{
			Index = index;
			tgb = item;
		}
	}
}
