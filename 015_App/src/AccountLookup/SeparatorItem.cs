/*
 * A separator ribbon item whose base arguments are all fixed constants.
 */
namespace AccountLookup
{
	public class SeparatorItem : RibbonItem
	{
		public SeparatorItem()
			: base("SEPARATOR", "SEPARATOR_NAME", "SEPARATOR_TOOLTIP", "", null, null, null, -1)
		{
		}
	}
}
