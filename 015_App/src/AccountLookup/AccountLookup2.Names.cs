using System;
using System.Collections.Generic;

namespace AccountLookup
{
    /// <summary>
    /// The account combo's members under the names the order entries and panels use: whether the owner
    /// wants it shown (ShowEnabled; the netting-mode policy still hides it unless ForceShow) and the
    /// event raised when the chosen accounts change (SelectedItemsChanged).
    /// </summary>
    public partial class AccountLookup2
    {
        public bool IsVisible
        {
            get { return ShowEnabled; }
            set { ShowEnabled = value; }
        }

        public bool AdvancedVisible
        {
            get { return ShowEnabled; }
            set { ShowEnabled = value; }
        }

        public bool IsShown
        {
            get { return ShowEnabled; }
            set { ShowEnabled = value; }
        }

        public bool ShowSelector
        {
            get { return ShowEnabled; }
            set { ShowEnabled = value; }
        }

        public event Action<List<com.TalnoNor.Trading.cache.Account>> AccountsChanged
        {
            add { SelectedItemsChanged += value; }
            remove { SelectedItemsChanged -= value; }
        }

        /// <summary>AccountsChanged under the ladder view's name.</summary>
        public event Action<List<com.TalnoNor.Trading.cache.Account>> AccountsChangedEvent
        {
            add { SelectedItemsChanged += value; }
            remove { SelectedItemsChanged -= value; }
        }
    }
}
