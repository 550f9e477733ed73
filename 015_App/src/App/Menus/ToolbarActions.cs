/*
 * Defines separator and group menu entries and two comparers that sort menu entries by action
 * group, then by Order within a group. ActionGroupOrderComparer ranks groups by their position in
 * a supplied list, while MenuEntryComparer compares group names as strings.
 */
using System.Collections.Generic;

namespace App.Menus
{
    public class MenuSeparator : MenuEntry
    {
        public MenuSeparator()
            : base("SEPARATOR", "SEPARATOR_NAME", "SEPARATOR_TOOLTIP", "")
        {
        }
    }

    public class MenuGroup : MenuEntry
    {
        public MenuGroup(string key) : base("GROUP", key, "", "")
        {
            // Each group starts with an empty child list.
            Children = new List<MenuEntry>();
        }

        public MenuGroup(string ID, string key) : base(ID, key, "", "")
        {
            Children = new List<MenuEntry>();
        }
    }

    public partial class ActionGroupOrderComparer
    {
        public ActionGroupOrderComparer(List<string> AdvancedStripActionGroups)
        {
            // The list is kept by reference, so later edits to it change the ordering.
            actionGroups = AdvancedStripActionGroups;
        }
        public int Compare(MenuEntry x, MenuEntry y)
        {

            if (x.ActionGroup != y.ActionGroup)
            {
                var x1 = 0;
                if (actionGroups.Contains(x.ActionGroup))
                {
                    // Listed groups rank from 1; with list ["Edit","View"], Edit is 1, View is 2
                    // and any unlisted group is 0, so unlisted groups sort first.
                    x1 = actionGroups.IndexOf(x.ActionGroup) + 1;
                }
                var y1 = 0;
                if (actionGroups.Contains(y.ActionGroup))
                {
                    y1 = actionGroups.IndexOf(y.ActionGroup) + 1;
                }
                // Two different unlisted groups both rank 0 and are then ordered by group name.
                return x1 != y1 ? x1.CompareTo(y1) : string.CompareOrdinal(x.ActionGroup, y.ActionGroup);
            }
            return x.Order.CompareTo(y.Order);
        }
    }

    class MenuEntryComparer
    {
        public int Compare(MenuEntry x, MenuEntry y)
        {
            if (x.ActionGroup != y.ActionGroup)
            {
                // This is a culture-sensitive string comparison, unlike the ordinal comparison
                // used for unlisted groups.
                return x.ActionGroup.CompareTo(y.ActionGroup);
            }
            else
            {
                return x.Order.CompareTo(y.Order);
            }
        }
    }
}
