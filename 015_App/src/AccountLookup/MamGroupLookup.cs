/*
 * Provides a lookup combo box of account groups, whose All entry is a group named All that the
 * constructor builds once for each control.
 */
using Controls2;
using Instruments2;

namespace AccountLookup
{
    using AccountGroup = OrderTypes.AccountGroup;
    [ScreenName("MamGroupLookup")]
    class MamGroupLookup : AccountLookupComboBox<AccountGroup>
    {
        private AccountGroup allMamGroupItem;

        public MamGroupLookup()
        {
            var mamGroup = new AccountGroup();
            mamGroup.Name = "All";
            allMamGroupItem = mamGroup;
        }
        public override AccountGroup DefaultAllItem
        {
            get { return allMamGroupItem; }
        }
    }
}
