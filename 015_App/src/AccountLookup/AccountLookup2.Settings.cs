using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace AccountLookup
{
    /// <summary>
    /// The account lookup as the settings form's account picker (MultiSelectBox there): the "All" entry
    /// (AllowAll), an empty selection (AllowNone), the accounts with the one selected (Fill), and the
    /// selection changed (SelectionChanged, the lookup's standard change event).
    /// </summary>
    public partial class AccountLookup2
    {
        /// <summary>AddItems: the accounts offered, whether the choice is kept, the account selected.</summary>
        public void Fill(List<Account> accounts, bool saveChoice, Account selected)
        {
            AddItems(accounts, saveChoice, selected);
        }
    }
}
