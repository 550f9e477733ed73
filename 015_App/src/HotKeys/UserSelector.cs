using AccountLookup;
using AppSettings;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Localization;
using Orders2;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace HotKeys
{
    /// <summary>
    /// User and Group lookup control for report selector screen
    /// </summary>
    [ControlName("UserSelector")]
    public class UserSelector : AdvancedPanel, IThemeable
    {
        private DataCache2 dataCache;
        private bool isSettingAccount;
        private bool allowAll;
        private AdvancedAccountLookup usersLookup;
        private bool isInitialized;
        private IContainer components = null;

        #region Public Members

        /// <summary>
        /// sets or gets the selected account in selection dropDown
        /// </summary>
        public string SelectedLogins
        {
            get
            {
                return usersLookup.SelectedItems;
            }
            set
            {
                usersLookup.SelectedItems = value;
            }
        }

        public IEnumerable<String> GetSelectedAccounts(bool addMAM = false)
        {
            // The literal "All" is the lookup's whole-list selection; it is expanded to every
            // account login from the multi-cache, so the result does not depend on what the lookup
            // holds.
            if (SelectedLogins == "All")
            {
                return AppContext2.AppContext.CurrentUser().MultiCache.getAllAccounts(addMAM, true).Select(acc => acc.AccountLogin);
            }
            // Returns null when nothing is selected; callers such as RefreshUsers call ToList on
            // it and would throw.
            return SelectedLogins?.Split(',');
        }

        /// <summary>
        /// gets the lookup control
        /// </summary>
        public AdvancedLookup Lookup
        {
            get
            {
                return usersLookup;
            }
        }

        public void SetAccount(string account)
        {
            try
            {
                // The flag is cleared only when the assignment succeeds; if it throws, the flag
                // stays true after the exception is logged.
                isSettingAccount = true;
                SelectedLogins = account;
                isSettingAccount = false;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        #endregion

        public bool AllowAll
        {
            get
            {
                return allowAll;
            }
            set
            {
                allowAll = value;
            }
        }

        #region CTR

        /// <summary>
        /// Parameterless constructor (required by the designer)
        /// </summary>
        public UserSelector()
        {
            allowAll = true;
            isInitialized = true;
            // InitializeComponent runs before the lookup is created, so it must not touch
            // usersLookup.
            InitializeComponent();

            usersLookup = new AdvancedAccountLookup();
            usersLookup.IsEmbedded = true;
            usersLookup.Bounds = new Rectangle(0, 0, 200, 25);
            usersLookup.SelectedItemsChanged += new AccountChangedHandler(OnLookupSelectionChanged);
            usersLookup.MinimumSize = new Size(47, 25);
            // Multi-select is on by default, which lets RefreshUsers fall back to the "All"
            // selection.
            usersLookup.MultiSelect = true;
            Controls.Add(usersLookup);
            UpdateTooltip();

        }

        public UserSelector(DataCache2 multiCache)
            : this()
        {
            // The chained constructor already set the tooltip; it is set again here after the
            // cache is assigned.
            dataCache = multiCache;
            UpdateTooltip();
            ThemeChanged();
        }

        public void UpdateTooltip()
        {
            if (usersLookup != null)
                ToolTipHelper.ToolTipService().SetToolTip(usersLookup, Localizer.GetString("usersLookup.Tooltip.Text"), false, false);
        }

        public void ThemeChanged()
        {
            if (usersLookup != null)
                usersLookup.ThemeChanged();
        }

        #endregion

        #region Protected Override Members

        /// <summary>
        /// Fit the combobox when the size of the control changes
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            LayoutHelper.FitControl(Width, usersLookup, null, 200, 98);
        }
        #endregion

        /// <summary>
        /// populates the comboBox with all the users according to the Lookup request reply callback 
        /// </summary>
        /// <param name="def"></param>
        public virtual void PopulateUsers(String def, bool addMAM = true)
        {
            // Without a data cache the call does nothing and the lookup keeps its previous items.
            if (dataCache != null)
            {
                List<Account> acc = AccountQueries.GetSortedAccounts(dataCache, null, addMAM);
                usersLookup.AddItemsWithClear(new List<object>(acc), true, dataCache.GetPassiveDataCache().getUserOrGroupByName(def));
            }

        }

        /// <summary>
        /// populates the control with custom set of users and
        /// sets the default selected account if found in the list
        /// </summary>
        /// <param name="def">default account to be selected</param>
        /// <param name="accountsToPopulate">custom list of Accounts to populate thecombo</param>
        public virtual void PopulateUsers(String def, List<object> accountsToPopulate)
        {
            if (dataCache != null)
            {
                usersLookup.AddItemsWithClear(accountsToPopulate, true, dataCache.GetPassiveDataCache().getUserOrGroupByName(def));
            }
        }

        /// <summary>
        /// changes the sharable data cache being used in the control
        /// </summary>
        /// <param name="dataCache"></param>
        public void SetDataCache(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        private void OnLookupSelectionChanged(string text)
        {
            OnUserChanged();
        }

        /// <summary>
        /// user change event
        /// </summary>
        public event EventHandler UserChanged;

        protected virtual void OnUserChanged()
        {
            if (UserChanged != null)
                UserChanged(this, EventArgs.Empty);
        }


        public delegate void EditingFinishHandler(object sender, bool apply);

        public event EditingFinishHandler EditingFinish;

        public void FinishEditing(bool apply)
        {
            if (EditingFinish != null)
                EditingFinish(this, apply);
        }


        /// <summary>
        /// clean resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// set usersComboBox items selected
        /// </summary>
        /// <param name="selectedAccounts">selected accounts</param>
        public void SelectAccounts(List<string> selectedAccounts)
        {
            if (selectedAccounts == null || selectedAccounts.Count == 0)
                return;

            // Builds a comma-separated list with a trailing comma, for example ["A","B"] becomes
            // "A,B,".
            string itemsToSelect = "";
            for (int i = 0; i < selectedAccounts.Count; i++)
            {
                itemsToSelect += selectedAccounts[i] + ",";
            }

            if (!string.IsNullOrEmpty(itemsToSelect))
                usersLookup.SelectedItems = itemsToSelect;

        }
        public void RefreshUsers(bool addMAM = false)
        {
            // Captures the selection before PopulateUsers clears and refills the lookup, so it can
            // be restored afterwards. "All" is expanded with the MAM accounts, as the refilled list
            // holds them.
            var selectedUsers = GetSelectedAccounts(true).ToList();
            PopulateUsers(null);
            var selectedUserAccounts = Lookup.Items
                .OfType<Account>()
                .Where(acc => selectedUsers.Contains(acc.AccountLogin))
                .Select(acc => acc.AccountLogin).ToList();
            // Counts the real accounts, excluding an "All" entry if present; for example 5 items
            // including "All" gives 4.
            int allIndex = Lookup.Items.Contains("All") ? Lookup.Items.Count - 1 : Lookup.Items.Count;
            // If no saved account survived the refresh, or every account is selected, the
            // selection collapses to "All" (multi-select) or empty.
            if (selectedUserAccounts.Count == 0 || selectedUserAccounts.Count == allIndex)
            {
                if (Lookup.Items.Count > 1 && Lookup.MultiSelect)
                    SelectedLogins = "All";
                else
                    SelectedLogins = Utils.empty;
                return;
            }

            SelectAccounts(selectedUserAccounts);
        }

        /// <summary>
        /// Initial loading of the User Selector control not released at design time
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            Name = "UserSelector";
            Size = new Size(224, 26);
            Padding = new Padding(0);

            ResumeLayout(false);
            PerformLayout();
        }

    }
}
