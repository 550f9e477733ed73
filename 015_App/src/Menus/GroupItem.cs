/*
 * Group menu item whose constructors each start an empty child list; the key-only form uses the ID
 * "GROUP".
 */
using System.Collections.Generic;

namespace Menus
{
	public partial class GroupItem : MenuItemBase
	{
		public GroupItem(string key) : base("GROUP", key)
		{
			Items = new List<MenuItemBase>();
		}

		public GroupItem(string ID, string key) : base(ID, key)
		{
			Items = new List<MenuItemBase>();
		}
	}
}
