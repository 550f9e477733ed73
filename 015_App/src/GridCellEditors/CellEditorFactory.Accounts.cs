using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using MultiSelectBox = AccountLookup.AccountLookup2;

namespace GridCellEditors
{
    public partial class CellEditorFactory
    {
        // The account box raises its applied selection as Action<List<Account>> (no sender); each box gets its own
        // handler that hands the box to OnAccountsApplied, kept here so the same handler can be taken off again.
        private static readonly ConditionalWeakTable<Control, Action<List<Account>>> accountsAppliedHandlers =
            new ConditionalWeakTable<Control, Action<List<Account>>>();

        /// <summary>The account box's applied selection ends the edit (OnAccountsApplied with the box as sender).</summary>
        private static void HookAccountsApplied(MultiSelectBox box)
        {
            UnhookAccountsApplied(box);
            Action<List<Account>> handler = accounts => OnAccountsApplied(box, true);
            accountsAppliedHandlers.Add(box, handler);
            box.SelectedItemsChanged += handler;
        }

        private static void UnhookAccountsApplied(MultiSelectBox box)
        {
            Action<List<Account>> handler;
            if (box != null && accountsAppliedHandlers.TryGetValue(box, out handler))
            {
                box.SelectedItemsChanged -= handler;
                accountsAppliedHandlers.Remove(box);
            }
        }
    }
}
