/*
 * Orders menu items by action group name with a culture-sensitive string comparison, then by Order
 * within a group.
 */
using System;
using System.Linq;

namespace Menus
{
    internal class MenuItemComparer
    {
        public int Compare(MenuItemBase x, MenuItemBase y)
        {
            if (x.ActionGroup != y.ActionGroup)
            {
                return x.ActionGroup.CompareTo(y.ActionGroup);
            }
            return x.Order.CompareTo(y.Order);
        }
    }
}
