using System;

namespace AccountLookup
{
    partial class MenuGroup
    {
        /// <summary>
        /// Handlers the menu strip attaches to this group's drop-down when it builds the group's item.
        /// </summary>
        public EventHandler DropDownOpening;
        public EventHandler DropDownClosed;
    }
}
