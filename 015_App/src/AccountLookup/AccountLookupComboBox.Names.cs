using System;
using System.Collections.Generic;

namespace AccountLookup
{
    /// <summary>
    /// The lookup's filling and its selection event under the names the asset balances panel uses.
    /// </summary>
    partial class AccountLookupComboBox<T>
    {
        /// <summary>AddItems: the entries the lookup offers, the one selected by default and whether the choice is kept.</summary>
        public void Init(List<T> newItems, bool saveChoice, T defValue, bool setFirstItemByDefault = true)
        {
            AddItems(newItems, saveChoice, defValue, setFirstItemByDefault);
        }

        /// <summary>
        /// The selection the user applied (SelectedItemsChanged: a multi-selection is taken over with the
        /// drop-down's OK, a single one on the click).
        /// </summary>
        public event Action<List<T>> SelectionApplied
        {
            add { SelectedItemsChanged += value; }
            remove { SelectedItemsChanged -= value; }
        }
    }
}
