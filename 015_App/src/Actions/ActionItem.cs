using System;
using System.Collections.Generic;

namespace Actions
{
    public class SeparatorAction : ActionItem
    {
        public SeparatorAction() : base("SEPARATOR", "SEPARATOR_NAME", "SEPARATOR_TOOLTIP", "", null, null, null, -1)
        {
        }
    }

    public class ActionGroup : ActionItem
    {
        public ActionGroup(string key)
            : base("GROUP", key, "", "", null, null, null, -1)
        {
            // A new group starts with an empty child list.
            pec = new List<ActionItem>();
        }

        public ActionGroup(string ID, string key)
            : base(ID, key, "", "", null, null, null, -1)
        {
            pec = new List<ActionItem>();
        }
    }

    public class ListOrderComparer
    {
        private readonly List<string> _groupOrder;

        public ListOrderComparer(List<string> AdvancedStripActionGroups)
        {
            _groupOrder = AdvancedStripActionGroups;
        }

        public int Compare(ActionItem x, ActionItem y)
        {
            if (x.ovp != y.ovp)
            {
                // Values not in _groupOrder score 0 and listed ones score index plus one, so
                // unlisted values sort before every listed one. Two different unlisted values both
                // score 0 and compare equal, without falling through to owk.
                int num = 0;
                if (_groupOrder.Contains(x.ovp))
                {
                    num = _groupOrder.IndexOf(x.ovp) + 1;
                }

                int value = 0;
                if (_groupOrder.Contains(y.ovp))
                {
                    value = _groupOrder.IndexOf(y.ovp) + 1;
                }

                return num.CompareTo(value);
            }

            // Equal ovp values are ordered by owk alone.
            return x.owk.CompareTo(y.owk);
        }
    }

    internal class DefaultActionComparer
    {
        public int Compare(ActionItem x, ActionItem y)
        {
            if (x.ovp != y.ovp)
            {
                // ovp values are compared directly here, not through any user-chosen order.
                return x.ovp.CompareTo(y.ovp);
            }

            return x.owk.CompareTo(y.owk);
        }
    }
}
