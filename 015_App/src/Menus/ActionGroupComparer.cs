/*
 * Orders menu items by action group first, then by their Order value within a group. A group found
 * in the constructor's list ranks by its position there, and an unlisted group ranks before every
 * listed one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Menus
{
    public partial class ActionGroupComparer
    {
		public ActionGroupComparer(List<string> AdvancedStripActionGroups)
		{
			ActionGroupOrder = AdvancedStripActionGroups;
		}

        public int Compare(MenuItemBase x, MenuItemBase y)
        {
            if (x.ActionGroup != y.ActionGroup)
            {
                int grpx = 0;
                if (ActionGroupOrder.Contains(x.ActionGroup))
                {
                    // The position is shifted by one so that 0 is left for unlisted groups: with
                    // the list [A, B], B gets 2.
                    grpx = ActionGroupOrder.IndexOf(x.ActionGroup)+1;
                }
                int grpy = 0;
                if (ActionGroupOrder.Contains(y.ActionGroup))
                {
                    grpy = ActionGroupOrder.IndexOf(y.ActionGroup)+1;
                }
                // Two different unlisted groups are then ordered by group name.
                return grpx != grpy ? grpx.CompareTo(grpy) : string.CompareOrdinal(x.ActionGroup, y.ActionGroup);
            }
            return x.Order.CompareTo(y.Order);
        }
    }
}
