namespace ActionMenu
{
    /// <summary>
    /// A separator for an action strip
    /// </summary>
    public class SeparatorItem: MenuItem
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public SeparatorItem()
            //-------------
            : base("SEPARATOR", "SEPARATOR_NAME", "SEPARATOR_TOOLTIP", "", null, null, null, -1)
        {
        }
        #endregion
    }

    /// <summary>
    /// A group of actions for an action strip
    /// </summary>
    public class GroupItem: MenuItem
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key">Key of the group</param>
        public GroupItem(string key):
            //-------------
            base("GROUP", key, "", "", null, null, null, -1)
        {
            // The list starts empty so that actions can be added to the group right away.
            Children = new System.Collections.Generic.List<MenuItem>();
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ID">Identifier of the group</param>
        /// <param name="key">Key of the group</param>
        public GroupItem(string ID, string key) :
            //-------------
            base(ID, key, "", "", null, null, null, -1)
        {
            Children = new System.Collections.Generic.List<MenuItem>();
        }
        #endregion
    }

    #region class GroupOrderComparer
    /// <summary>
    /// Orders menu items by a configured group order, then by Position within one group. Pass an
    /// instance's Compare as a Comparison delegate when sorting.
    /// </summary>
    public class GroupOrderComparer {
        private System.Collections.Generic.List<string> groupOrder;

        public GroupOrderComparer(System.Collections.Generic.List<string> AdvancedStripActionGroups){
            groupOrder = AdvancedStripActionGroups;
        }

        public int Compare(MenuItem x, MenuItem y) {
            if (x.GroupName != y.GroupName) {
                int pos_x = 0;
                // A group missing from the list gets 0, so unlisted groups sort before every
                // listed group. With order {"B","A"}, "A" gets 2, "B" gets 1 and "C" gets 0.
                if (groupOrder.Contains(x.GroupName)) {
                    pos_x = groupOrder.IndexOf(x.GroupName) + 1;
                }
                int pos_y = 0;
                if (groupOrder.Contains(y.GroupName)) {
                    pos_y = groupOrder.IndexOf(y.GroupName) + 1;
                }
                // Two different unlisted groups both get 0 and are then ordered by group name.
                return pos_x != pos_y ? pos_x.CompareTo(pos_y) : string.CompareOrdinal(x.GroupName, y.GroupName);
            }
            else {
                return x.Position.CompareTo(y.Position);
            }
        }
    }
    #endregion

    internal class ItemComparer {
        public int Compare(MenuItem x, MenuItem y) {
            if (x.GroupName != y.GroupName) {
                // Compares group names with the current culture's rules, not ordinally. A null
                // GroupName on x throws here.
                return x.GroupName.CompareTo(y.GroupName);

            } else {
                return x.Position.CompareTo(y.Position);
            }
        }
    }

}
