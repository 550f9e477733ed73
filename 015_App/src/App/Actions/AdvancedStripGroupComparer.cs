using System;
using System.Collections.Generic;

namespace App.Actions
{
    /// <summary>Orders actions by the position of their group in a given list, then by their action order.</summary>
    public partial class AdvancedStripGroupComparer
    {
        /// <summary>Initializes a new instance of the App.Actions.AdvancedStripGroupComparer class.</summary>
        /// <param name="AdvancedStripActionGroups">The group names in their display order.</param>
        public AdvancedStripGroupComparer(List<string> AdvancedStripActionGroups)
        {
            // The list is held by reference, so later changes to it alter the ordering.
            this._AdvancedStripActionGroups = AdvancedStripActionGroups;
        }

        /// <summary>Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.</summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>
        /// Less than zero if x is less than y, zero if x equals y, greater than zero if x is greater than y.
        /// </returns>
        public int Compare(ActionBase x, ActionBase y)
        {
            if (x.ActionGroup != y.ActionGroup)
            {
                // A group found at index 0 maps to 1, leaving 0 for groups not in the list, so
                // unlisted groups sort first. For example, with list {"Trade","View"}, "View"
                // gives 2 and "Other" gives 0.
                int xx = this._AdvancedStripActionGroups.Contains(x.ActionGroup) ? this._AdvancedStripActionGroups.IndexOf(x.ActionGroup) + 1 : 0;
                int yy = this._AdvancedStripActionGroups.Contains(y.ActionGroup) ? this._AdvancedStripActionGroups.IndexOf(y.ActionGroup) + 1 : 0;
                // Two different unlisted groups both give 0, so they are then ordered by group name.
                int result = xx.CompareTo(yy);
                if (result != 0)
                {
                    return result;
                }
                return string.CompareOrdinal(x.ActionGroup, y.ActionGroup);
            }
            return x.ActionOrder.CompareTo(y.ActionOrder);
        }
    }

    class ActionGroupSortComparer
    {
        public int Compare(ActionBase x, ActionBase y)
        {
            if (x.ActionGroup != y.ActionGroup)
            {
                // Ordinal rules do not apply here: string CompareTo is culture-sensitive.
                return x.ActionGroup.CompareTo(y.ActionGroup);
            }
            return x.ActionOrder.CompareTo(y.ActionOrder);
        }
    }
}
