using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace AccountLookup
{
    /// <summary>
    /// The account lookup as a grid cell's account editor (the cell editors call it MultiSelectBox): the accounts
    /// offered with the cell's selection, one account or several, the popup's select-all box. Sub-accounts are
    /// listed when the caller offers them among the accounts; the lookup adds none of its own.
    /// </summary>
    public partial class AccountLookup2 : GridCellEditors.AccountEditor<Account>
    {
        /// <summary>Whether the cell shows partial (sub-) accounts; they come with the accounts the caller offers.</summary>
        public bool DisplaySubAccounts { get; set; }

        /// <summary>AddItems, then the selection given: one account or a list of them (else the lookup's default).</summary>
        public void SetItems(List<Account> accounts, bool saveChoice, object selection)
        {
            AddItems(accounts, saveChoice, null);
            if (selection is List<Account> selected)
            {
                SelectedItems = selected;
            }
            else if (selection is Account account)
            {
                SelectedItems = new List<Account> { account };
            }
        }
    }
}
