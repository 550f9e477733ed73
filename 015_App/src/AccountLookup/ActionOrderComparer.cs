/*
 * Sorts ribbon items by where their group sits in a list given at construction, then by order
 * value within one group, so listed groups follow list order and any group not in the list ranks
 * as zero.
 */
using System.Collections.Generic;

namespace AccountLookup
{
    public class ActionOrderComparer
    {
        // Fields
        private List<string> actionGroups;

        // Methods
        public ActionOrderComparer(List<string> AdvancedStripActionGroups)
        {
            this.actionGroups = AdvancedStripActionGroups;
        }

        public int Compare(RibbonItem x, RibbonItem y)
        {
            if (x.Group != y.Group)
            {
                int num = 0;
                int num2 = 0;
                if (this.actionGroups.Contains(x.Group))
                {
                    // The index is shifted by one so zero stays free for unlisted groups; with the
                    // list [A, B], group B ranks 2 and an unlisted group ranks 0, so the unlisted
                    // one sorts first.
                    num = this.actionGroups.IndexOf(x.Group) + 1;
                }
                if (this.actionGroups.Contains(y.Group))
                {
                    num2 = this.actionGroups.IndexOf(y.Group) + 1;
                }
                // Two different groups that are both unlisted are then ordered by group name.
                return num != num2 ? num.CompareTo(num2) : string.CompareOrdinal(x.Group, y.Group);
            }
            return x.Order.CompareTo(y.Order);
        }
    }
}
