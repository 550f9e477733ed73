/*
 * Wraps a multi-select account lookup in a bordered panel, fills it from a data cache and forwards
 * the lookup's selection changes as a plain UserChanged event. A data cache must be supplied
 * through the cache constructor or SetDataCache before PopulateUsers or PopulateAccounts do
 * anything. SetAccounts, SelectAccounts and ResetSelection all write the lookup's SelectedItems.
 * ResetSelection repopulates the list and then chooses between the All entry, the default account
 * and the previous selection.
 */
using App.Toolbar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Globals;
using PanelNameAttribute;
using Session;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TradeSelectors
{
    /// <summary>
    /// Class represents the user selector control with a multiple item support.
    /// </summary>
    [Codedom("UserSelector")]
    public partial class UserSelectorControl : BorderedPanel, IThemeLocalizable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserSelectorControl" /> class.
        /// </summary>
        public UserSelectorControl()
            : base()
        {
            isAllowEditing = true;
            isMergeIntoOneString = true;
            InitializeComponent();

            // The lookup is created after InitializeComponent and added to Controls here. Every
            // other member reaches it through m_LookupMultyUsers.
            m_LookupMultyUsers = new AccountLookup();
            this.m_LookupMultyUsers.MultipleSelectAll = true;
            this.m_LookupMultyUsers.Bounds = new System.Drawing.Rectangle(0, 0, 200, 25);
            this.m_LookupMultyUsers.OnUserChanged += new Action<List<Account>>(m_LookupMultyUsers_OnUserChanged);
            this.m_LookupMultyUsers.MinimumSize = new Size(47, 25);
            this.m_LookupMultyUsers.AllowMultySelect = true;
            this.Controls.Add(m_LookupMultyUsers);
            RefreshTooltip();
        }

        public UserSelectorControl(IDataCache multiCache)
            :
            this()
        {
            // The chained constructor has already built the lookup, so the tooltip and theme can
            // be applied right after the cache is stored.
            this.mDataCache = multiCache;
            RefreshTooltip();
            ThemeChanged();
        }

        public void RefreshTooltip()
        {
            if (m_LookupMultyUsers != null)
            {
                TooltipProvider.GetInstance().Associate(m_LookupMultyUsers, Localization.GetString("usersLookup.Tooltip.Text"), false, false);
            }
        }

        public void ThemeChanged()
        {
            if (m_LookupMultyUsers != null)
            {
                m_LookupMultyUsers.ThemeChanged();
            }
        }

        /// <summary>
        /// Handles the SizeChanged event of the UserSelector control.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            //alignment of the buttons of the panel
            PanelLAlignControlUtils.ControlsSizesUpdate(this.Width, this.m_LookupMultyUsers, null, 200, 98);
        }

        public void SelectAllUsers()
        {
            // Selects the lookup's default All item through the SelectedAccounts setter.
            SelectedAccounts = m_LookupMultyUsers.DefaultAllItem.ToList();
        }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public List<Account> SelectedAccounts
        {
            get
            {
                return m_LookupMultyUsers.SelectedItems;
            }
            set
            {
                m_LookupMultyUsers.SelectedItems = value;
            }
        }

        internal AccountLookup LookupControl
        {
            get
            {
                return this.m_LookupMultyUsers;
            }
        }


        public void SetAccounts(List<Account> accounts)
        {
            try
            {
                // isRestoredFlag marks the assignment as a restore while it runs. A failure is
                // logged instead of being passed to the caller.
                isRestoredFlag = true;

                SelectedAccounts = accounts;

                isRestoredFlag = false;
            }
            catch (Exception ex)
            {
                Utils.PrintException(ex);
            }
        }

        public bool AllowEditing
        {
            get { return isAllowEditing; }
            set { isAllowEditing = value; }
        }

        public virtual void PopulateUsers(string def, bool addMAM = true)
        {
            // Does nothing without a cache. The def name is resolved through the cache to the
            // default account passed to Populate.
            if (mDataCache != null)
            {
                List<Account> loadableAccounts = mDataCache.CacheFactory().GetLoadableAccounts(addMAM, true, false);
                this.m_LookupMultyUsers.Populate(loadableAccounts, true, mDataCache.CacheFactory().GetAccount(def), true);
            }
        }

        public virtual void PopulateAccounts(string def, List<Account> accountsToPopulate)
        {
            if (mDataCache != null)
            {
                // Same as PopulateUsers, except the caller supplies the list instead of the
                // cache's loadable accounts.
                this.m_LookupMultyUsers.Populate(accountsToPopulate, true, mDataCache.CacheFactory().GetAccount(def), true);
            }
        }

        public void SetDataCache(IDataCache dataCache)
        {
            this.mDataCache = dataCache;
        }

        void m_LookupMultyUsers_OnUserChanged(List<Account> accounts)
        {
            // The lookup's account list is not passed on, so UserChanged listeners read
            // SelectedAccounts instead.
            OnUserChanged();
        }

        protected virtual void  OnUserChanged()
        {
 	        if(UserChanged!= null)
            {
                UserChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler UserChanged;

        public event LooseFocusHandler EditingFinished;

        public void NotifyEditingFinished(bool apply)
        {
            // Passes the apply flag to every EditingFinished subscriber, and does nothing when
            // there are none.
            if (EditingFinished != null)
                EditingFinished.Invoke(this, apply);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void SelectAccounts(List<Account> selectedAccounts)
        {
            // A null or empty list leaves the current selection untouched.
            if (selectedAccounts == null || selectedAccounts.Count == 0)
                return;

            this.m_LookupMultyUsers.SelectedItems = selectedAccounts;
        }

        public void ResetSelection(bool addMAM = false)
        {
            // Whether All was selected is captured before repopulating, because PopulateUsers
            // replaces the lookup's items.
            bool isAllSelected = Account.IsAllLookupAccount(this.SelectedAccounts);
            this.PopulateUsers(null, true);
            if (isAllSelected && this.LookupControl.Items.Count > 1 && this.LookupControl.AllowMultySelect)
            {
                this.SelectedAccounts = AccountLookup.AllItem.ToList();
                return;
            }

            List<Account> selectedAccounts = this.SelectedAccounts;
            // The count leaves out an All entry so it can be compared with the number of real
            // accounts. Example: items All, A and B give a count of 2. A selection of A and B, or
            // of nothing, then resets to All when multi-select is on and there is more than one
            // item; otherwise it resets to the default account, or to an empty list if there is
            // none.
            int count = this.LookupControl.Items.Contains("All") ? this.LookupControl.Items.Count - 1 : this.LookupControl.Items.Count;
            if (selectedAccounts.Count == 0 || selectedAccounts.Count == count)
            {
                if (this.LookupControl.Items.Count > 1 && this.LookupControl.AllowMultySelect)
                {
                    this.SelectedAccounts = AccountLookup.AllItem.ToList();
                    return;
                }

                this.SelectedAccounts = Account.GetDefaultAccout()?.ToList() ?? new List<Account>();
            }
            else
            {
                // A partial selection is written back after repopulating.
                this.SelectAccounts(selectedAccounts);
            }
        }

        /// <summary>
        /// Sets only the panel's name, size and padding. The constructor adds the lookup.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // UserSelector
            //
            this.Name = "UserSelector";
            this.Size = new System.Drawing.Size(224, 26);
            this.Padding = new Padding(0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
