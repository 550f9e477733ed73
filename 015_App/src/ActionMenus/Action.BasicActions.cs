namespace ActionMenus
{
    public class SeparatorItem : ActionItem
    {
        public SeparatorItem()
            : base("SEPARATOR", "SEPARATOR_NAME", "SEPARATOR_TOOLTIP")
        {
        }
    }

    /// <summary>
    /// Class used to declare a group of actions
    /// </summary>
    public class GroupItem : ActionItem
    {
        public GroupItem(string key)
            : base("GROUP", key)
        {
            // Children start as an empty list so entries can be added at once.
            OUT_Children = new System.Collections.Generic.List<ActionItem>();
        }
        public GroupItem(string ID, string key)
            : base(ID, key)
        {
            OUT_Children = new System.Collections.Generic.List<ActionItem>();
        }
    }

    /// <summary>
    /// Comparer that can be used to sort a collection of ActionItem based on their category first (order given by the AdvancedStripActionGroups list)
    /// and if same category based on their priority
    /// </summary>
    public class GroupOrderComparer
    {
        /// <summary>
        /// List of the action groups to define order
        /// </summary>
        System.Collections.Generic.List<string> IN_AdvancedStripActionGroups;
        public GroupOrderComparer(System.Collections.Generic.List<string> AdvancedStripActionGroups)
        {
            // The list is kept by reference, so later changes to it change the sort order.
            IN_AdvancedStripActionGroups = AdvancedStripActionGroups;
        }

        public int Compare(ActionItem x, ActionItem y)
        {
            if (x.OUT_Category != y.OUT_Category)
            {
                int diffx = 0;
                if (IN_AdvancedStripActionGroups.Contains(x.OUT_Category))
                {
                    // Index is offset by one so a category missing from the list scores 0 and
                    // sorts before every listed category; the first listed category scores 1.
                    diffx = IN_AdvancedStripActionGroups.IndexOf(x.OUT_Category) + 1;
                }

                int diffy = 0;
                if (IN_AdvancedStripActionGroups.Contains(y.OUT_Category))
                {
                    diffy = IN_AdvancedStripActionGroups.IndexOf(y.OUT_Category) + 1;
                }
                // Items whose categories differ never fall through to priority; two unlisted
                // categories are then ordered by category name.
                return diffx != diffy ? diffx.CompareTo(diffy) : string.CompareOrdinal(x.OUT_Category, y.OUT_Category);
            }
            else
            {
                // Priority only decides order inside one category; lower priority values come
                // first.
                return x.OUT_Priority.CompareTo(y.OUT_Priority);
            }
        }
    }

    /// <summary>
    /// Comparer that can be used to sort a collection of ActionItem based on their category first (alphabetical order)
    /// and if same category based on their priority
    /// </summary>
    class DefaultItemComparer
    {
        public int Compare(ActionItem x, ActionItem y)
        {
            if (x.OUT_Category != y.OUT_Category)
            {
                // String.CompareTo is culture-sensitive and ranks a null category before any text;
                // a null category on x throws here.
                return x.OUT_Category.CompareTo(y.OUT_Category);
            }
            else
            {
                return x.OUT_Priority.CompareTo(y.OUT_Priority);
            }
        }
    }
}
