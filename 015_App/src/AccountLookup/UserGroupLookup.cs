/*
 * Provides a lookup combo box of group messages, whose All entry is built once for each control
 * with zero ids and the text All.
 */
using Controls2;
using GroupItem = App.Alerts.GroupMessage;

namespace AccountLookup
{
    [ScreenName("UserGroupsLookup")]
    internal class UserGroupLookup : AccountLookupComboBox<GroupItem>
    {
        private GroupItem allGroupItem;

        public UserGroupLookup()
        {
            allGroupItem = new GroupItem(0, 0, "All", null);
        }

        public override GroupItem DefaultAllItem
        {
            get { return allGroupItem; }
        }
    }
}
