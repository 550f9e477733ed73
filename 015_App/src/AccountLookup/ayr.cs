/*
 * Defines two kinds of ribbon command, separators and groups, and two ways of sorting commands.
 * Both comparers order commands by group first, and by Rendering within a group.
 * ActionGroupOrderComparer ranks groups by their position in a supplied list, while
 * DefaultItemComparer compares the group IDs themselves.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AccountLookup
{
    public class MenuSeparator : RibbonCommand
    {
        /// <summary>
        /// Every separator passes the same fixed identifiers to the base constructor, so separators
        /// cannot be told apart by ID.
        /// </summary>
        public MenuSeparator()
            : base("SEPARATOR", "SEPARATOR_NAME", "SEPARATOR_TOOLTIP", "", null, null, null, -1)
        {

        }

    }

    /// <summary>
    /// 动作组
    /// </summary>
    public partial class MenuGroup : RibbonCommand
    {

        public MenuGroup(string key)
            : base("GROUP", key, "", "", null, null, null, -1)
        {
            // The child list starts empty so that callers can add commands straight away.
            this.Items = new List<RibbonCommand>();
        }

        public MenuGroup(string ID, string key)
            : base(ID, key, "", "", null, null, null, -1)
        {
            this.Items = new List<RibbonCommand>();
        }
    }

    /// <summary>
    /// 根据AdvancedStripActionGroups类型数组排序
    /// </summary>
    public partial class ActionGroupOrderComparer
    {
        public ActionGroupOrderComparer(List<string> AdvancedStripActionGroups)
        {
            // The list is stored by reference, so later changes to it change the ordering.
            this.ActionGroups = AdvancedStripActionGroups;
        }
        /// <summary>
        /// 比较
        /// </summary>
        public int Compare(RibbonCommand x, RibbonCommand y)
        {
            if (x.GroupID != y.GroupID)
            {
                int randering_x = 0;
                if (ActionGroups.Contains(x.GroupID))
                {
                    // For a list ["A","B"], A ranks 1, B ranks 2 and any unlisted group ranks 0,
                    // so unlisted groups sort before listed ones.
                    randering_x = ActionGroups.IndexOf(x.GroupID) + 1;
                }

                int randering_y = 0;
                if (ActionGroups.Contains(y.GroupID))
                {
                    randering_y = ActionGroups.IndexOf(y.GroupID) + 1;
                }

                // Two different unlisted groups both rank 0, so they are then ordered by group ID.
                return randering_x != randering_y ? randering_x.CompareTo(randering_y) : string.CompareOrdinal(x.GroupID, y.GroupID);
            }
            else
            {
                // Within one group, commands are ordered by their Rendering value.
                return x.Rendering.CompareTo(y.Rendering);
            }
        }
    }

    /// <summary>
    /// 根据动作组排序
    /// </summary>
    class DefaultItemComparer : IComparer<RibbonCommand>
    {
        /// <summary>
        /// 比较
        /// </summary>
        public int Compare(RibbonCommand x, RibbonCommand y)
        {
            if (x.GroupID != y.GroupID)
            {
                // This uses culture-sensitive string comparison, whereas the other comparer's
                // tie-break is ordinal.
                return x.GroupID.CompareTo(y.GroupID);
            }
            else
            {
                return x.Rendering.CompareTo(y.Rendering);
            }
        }
    }
}
