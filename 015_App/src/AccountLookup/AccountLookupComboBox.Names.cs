using System;
using System.Collections.Generic;
using System.Linq;

namespace AccountLookup
{
    /// <summary>
    /// The lookup's filling and its selection event under the names the asset balances panel uses.
    /// </summary>
    partial class AccountLookupComboBox<T>
    {

        /// <summary>
        /// Whether the lookup widens itself to its text. It keeps the width it is given (a text that does not fit shows
        /// in its tooltip), so this stays false; the account performance panel sizes it itself and turns it off.
        /// </summary>
        public bool AutoWidth { get; set; }

        /// <summary>
        /// A multi-selection (the lookup's filter) is kept when the entries are loaded again: the entries still
        /// offered stay selected (matched by their text, as the single choice is). Off by default.
        /// </summary>
        public bool AllowMultyFilterSaving { get; set; }

        private void RestoreMultySelection(List<T> kept)
        {
            if (kept == null || kept.Count == 0)
                return;
            List<T> still = Items.OfType<T>().Where(item => kept.Any(k => k.ToString() == item.ToString())).ToList();
            if (still.Count > 0)
                SelectedItems = still;
        }

        /// <summary>
        /// Whether the drop-down offers its filter box to search the entries by typing (true by default; the asset
        /// balances panel's lookups turn it off, and the drop-down then shows the entries without the box).
        /// </summary>
        public bool AllowSearch { get; set; } = true;
    }
}
