using System.Collections.Generic;

namespace AccountLookup
{
    partial class ActionGroupOrderComparer : IComparer<RibbonCommand>
    {
        /// <summary>The group IDs in their toolbar order (the caller's own list).</summary>
        private List<string> ActionGroups;
    }
}
