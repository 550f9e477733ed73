/*
 * Provides a lookup combo box of users, whose All entry is a User built once for each control with
 * the text All.
 */
using com.TalnoNor.Trading.cache;
using Controls2;

namespace AccountLookup
{
    [ScreenName("UsersLookup")]
    public class UserLookup : AccountLookupComboBox<User>
    {
        private User allUserItem;

        public UserLookup()
        {
            allUserItem = new User(string.Empty, 0, "All", string.Empty, 0, null);
        }

        public override User DefaultAllItem
        {
            get { return allUserItem; }
        }
    }
}
