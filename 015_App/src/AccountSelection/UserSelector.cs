/*
 * Standalone account selector control that wraps one multi-select AccountLookup2 with an All item.
 * It is built without accounts: PopulateUsers and PopulateAccounts fill the list only once a data
 * cache is supplied through the constructor or SetDataCache. ApplyDefaultSelection repopulates the
 * list, then chooses between the All item, the default account and the prior selection. Selection
 * changes in the lookup surface as UserChanged, while EditingFinished fires only when a caller
 * invokes RaiseEditingFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AccountLookup;
using ApplicationHost = Charting.UserSession;

namespace AccountSelection
{
    [Controls2.ScreenName("UserSelector")]
    public partial class UserSelector : UserControl
    {
        private ApplicationHost dataCache;
        private bool blockInternalAccountChangeEvent;
        private bool showUserType;
        private AccountLookup2 usersLookup;
        private bool initialized;
        private System.ComponentModel.IContainer components;

        public void SelectAllAccounts()
        {

            // Replaces the selection with a list made from the lookup's DefaultAllItem.
            SelectedAccounts = (usersLookup.DefaultAllItem as Account).ToList() ;

        }

        public List<Account> SelectedAccounts
        {
            get
            {
                return usersLookup.SelectedItems;
            }

            set
            {
                
                // Passes the value straight through, null or empty lists included;
                // SetSelectedAccounts is the variant that ignores those.
                usersLookup.SelectedItems = value;

            }
        }

        internal AccountLookup2 AccountLookup
        {
            get
            {
                return usersLookup;
            }
        }


        public void SetAccounts(List<Account> accounts)
        {
            try
            {
                // The flag is cleared only on success; an exception leaves it set. Panels read it
                // as IsPopulating.
                blockInternalAccountChangeEvent = true;
                SelectedAccounts = accounts;
                blockInternalAccountChangeEvent = false;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Only stores and returns showUserType, which the constructor sets to true; nothing else
        /// here reads it.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return showUserType;
            }
            set
            {
                showUserType = value;

            }
        }

 
        public UserSelector()
        {
            showUserType = true;
            initialized = true;
          
            // InitializeComponent runs first, so the control's own name and size are set before
            // the lookup is added.
            InitializeComponent();

            usersLookup = new AccountLookup2();
            usersLookup.UseAllItem = true;
            // Starts at 200x25; OnSizeChanged later repositions it for the control's width.
            usersLookup.Bounds = new Rectangle(0, 0, 200, 25); 
            usersLookup.SelectedItemsChanged += UserLookupDropDown_AccountChanged;
            usersLookup.MinimumSize = new Size(47, 25);

            usersLookup.AllowMultySelect = true;

            Controls.Add(usersLookup);
            RefreshTooltip();
        }

        /// <summary>
        /// Chains to the parameterless constructor, then refreshes the tooltip and applies the
        /// theme again.
        /// </summary>
        public UserSelector(ApplicationHost multiCache) : this()
        {
            dataCache = multiCache;

            RefreshTooltip();
            ThemeChanged();
        }

        public void RefreshTooltip()
        {
            if (usersLookup != null)
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(usersLookup, Charting.Localization2.Translate("usersLookup.Tooltip.Text"), false, false);
                usersLookup.Localize();
            }
        }

        public void ThemeChanged()
        {
            if (usersLookup != null)
            {
                usersLookup.ThemeChanged();
            }
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Recomputes the lookup's position from the new width through SelectorLayout; no
            // second control is passed.
            SelectorLayout.SetMultiModeComboBoxPosition(this.Width, usersLookup, null, 200, 98);
        }

        public virtual void PopulateUsers(string def, bool addMAM = true)
        {
            // Without a data cache both populate methods do nothing, so the list keeps its current
            // items.
            if (dataCache != null)
            {
                var accs = dataCache.GetAccountCache().GetFilteredAccounts(addMAM, true, false);
                // The default account is looked up by full name in the manager's AccountsStore,
                // not in the account cache the list comes from.
                usersLookup.AddItems(accs, true, dataCache.Manager.AccountsStore.FindAccountByFullName(def), true);
            }
        }

        public virtual void PopulateAccounts(string def, List<Account> accountsToPopulate)
        {
            if (dataCache != null)
            {
                usersLookup.AddItems(accountsToPopulate, true, dataCache.Manager.AccountsStore.FindAccountByFullName(def), true);
            }
        }

        public void SetDataCache(ApplicationHost dataCache)
        {
            this.dataCache = dataCache;
        }

        private void UserLookupDropDown_AccountChanged(List<Account> accounts)
        {
            OnUserChanged();
        }

        protected virtual void OnUserChanged()
        {
            if (UserChanged != null)
                UserChanged(this, EventArgs.Empty);
        }

        public event EventHandler UserChanged;

        public delegate void EditingFinishHandler(object sender, bool apply);

        public event EditingFinishHandler EditingFinished;

        public void RaiseEditingFinished(bool apply)
        {
            if (EditingFinished != null)
                EditingFinished(this, apply);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void SetSelectedAccounts(List<Account> selectedAccounts)
        {

            // Null or empty input keeps the current selection.
            if (selectedAccounts == null || selectedAccounts.Count == 0)
                return;

            usersLookup.SelectedItems = selectedAccounts;
        }


        public void ApplyDefaultSelection(bool addMAM = false)
        {
            // Read before PopulateUsers calls AddItems, so whether the All item was chosen is
            // judged on the old selection.
            bool issAllAccount = Account.IsAllLookupAccount(SelectedAccounts);

            PopulateUsers(null, true);

            // An earlier All selection is restored only when more than one item exists and
            // multi-select is on.
            if (issAllAccount && usersLookup.Items.Count > 1 && usersLookup.AllowMultySelect)
            {
                SelectedAccounts = AccountLookup2.AllAccountItem.ToList();
                return;
            }

            var selectedAccount = SelectedAccounts;

            // Counts the real accounts: with items [All, A, B, C] this is 3, so selecting A, B and
            // C counts as selecting everything.
            var count = usersLookup.Items.Contains("All") ? (usersLookup.Items.Count - 1) : usersLookup.Items.Count;


            // Nothing selected, or every account selected, falls back to the All item when
            // multi-select and more than one item allow it; otherwise it falls back to the default
            // account, or to an empty list when there is none.
            if (selectedAccount.Count == 0 || selectedAccount.Count == count)
            {
                if(usersLookup.Items.Count > 1 && usersLookup.AllowMultySelect)
                {
                    SelectedAccounts = AccountLookup2.AllAccountItem.ToList();
                }
                else
                {
                    SelectedAccounts = Account.GetDefaultAccout()?.ToList() ?? new List<Account>() ;
                }
              
                return;
            }

            // A partial selection is reapplied exactly as it was read after repopulation.
            SetSelectedAccounts(selectedAccount);
        }

        /// <summary>
        /// Sets the control's name, its 224x26 size and zero padding inside a layout suspension.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "UserSelector";
            this.Size = new Size(224, 26);
            this.Padding = new Padding(0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
