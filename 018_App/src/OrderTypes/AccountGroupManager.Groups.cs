using System.Collections.Generic;

namespace OrderTypes
{
    public partial class AccountGroupManager
    {
        /// <summary>All the groups (the stored list itself, as the MAM manager prunes their members in place).</summary>
        public List<AccountGroup> GetGroups() => groups;
    }
}
