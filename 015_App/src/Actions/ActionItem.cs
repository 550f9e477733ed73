using System;
using System.Collections.Generic;

namespace Actions
{
    public class SeparatorAction : AccountLookup.RibbonCommand
    {
        public SeparatorAction() : base("SEPARATOR", "SEPARATOR_NAME", "SEPARATOR_TOOLTIP", "", null, null, null, -1)
        {
        }
    }

    public class ActionGroup : AccountLookup.RibbonCommand
    {
        public ActionGroup(string key)
            : base("GROUP", key, "", "", null, null, null, -1)
        {
            // A new group starts with an empty child list.
            Items = new List<AccountLookup.RibbonCommand>();
        }

        public ActionGroup(string ID, string key)
            : base(ID, key, "", "", null, null, null, -1)
        {
            Items = new List<AccountLookup.RibbonCommand>();
        }
    }

    public class ListOrderComparer
    {
        private readonly List<string> _groupOrder;

        public ListOrderComparer(List<string> AdvancedStripActionGroups)
        {
            _groupOrder = AdvancedStripActionGroups;
        }

        public int Compare(AccountLookup.RibbonCommand x, AccountLookup.RibbonCommand y)
        {
            if (x.GroupID != y.GroupID)
            {
                // Values not in _groupOrder score 0 and listed ones score index plus one, so
                // unlisted values sort before every listed one. Two different unlisted values both
                // score 0 and are then ordered by GroupID.
                int num = 0;
                if (_groupOrder.Contains(x.GroupID))
                {
                    num = _groupOrder.IndexOf(x.GroupID) + 1;
                }

                int value = 0;
                if (_groupOrder.Contains(y.GroupID))
                {
                    value = _groupOrder.IndexOf(y.GroupID) + 1;
                }

                return num != value ? num.CompareTo(value) : string.CompareOrdinal(x.GroupID, y.GroupID);
            }

            // Equal GroupID values are ordered by Rendering alone.
            return x.Rendering.CompareTo(y.Rendering);
        }
    }

    internal class DefaultActionComparer
    {
        public int Compare(AccountLookup.RibbonCommand x, AccountLookup.RibbonCommand y)
        {
            if (x.GroupID != y.GroupID)
            {
                // GroupID values are compared directly here, not through any user-chosen order.
                return x.GroupID.CompareTo(y.GroupID);
            }

            return x.Rendering.CompareTo(y.Rendering);
        }
    }
}
