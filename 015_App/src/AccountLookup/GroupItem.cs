/*
 * Group ribbon items start with an empty child list and pass either the fixed "GROUP" value or a
 * caller-given ID as the first base argument.
 */
using System.Collections.Generic;

namespace AccountLookup
{
	public partial class GroupItem : RibbonItem
	{
		public GroupItem(string key)
			: base("GROUP", key, "", "", null, null, null, -1)
		{
			this.Items = new List<RibbonItem>();
		}
		public GroupItem(string ID,string key)
			: base(ID, key, "", "", null, null, null, -1)
		{
			this.Items = new List<RibbonItem>();
		}
	}
}
