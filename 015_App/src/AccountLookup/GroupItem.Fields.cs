using System.Collections.Generic;

namespace AccountLookup
{
    partial class GroupItem
    {
        private List<RibbonItem> Items;
    }
}
