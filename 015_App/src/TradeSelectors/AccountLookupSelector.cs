using System;
using System.Collections.Generic;
using System.Drawing;
using App.Toolbar;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using Globals;
using PanelNameAttribute;

namespace TradeSelectors
{
    /// <summary>
    /// The user selector control for the multiple users. Review <see cref="UserLookupSelector"/>.
    /// </summary>
    internal partial class AccountLookupSelector : LookupSelectorBase
    {
        /// <summary>
        /// Gets the indicator that the multi select is allowed.
        /// </summary>
        /// <value><c>True</c> if multi select is allowed; otherwise, <c>false</c>.</value>
        public override bool AllowMultySelect
        {
            get
            {
                return this.m_LookupUsersGroupsSelector.AllowMultySelect;
            }
            set
            {
                this.m_LookupUsersGroupsSelector.AllowMultySelect = value;
            }
        }

        /// <summary>
        /// Gets the selected value.
        /// </summary>
        /// <value>The selected value.</value>
        public override string SelectedValue
        {
            get
            {
                // All selected accounts are joined into one value through
                // Account.GetAccountsNames, unlike the single-user selector, which returns only
                // the first.
                return Account.GetAccountsNames(this.m_LookupUsersGroupsSelector.SelectedItems);
            }
        }

        /// <summary>
        /// Gets the number of values.
        /// </summary>
        /// <value>The count.</value>
        public override int Count
        {
            get
            {
                return this.m_LookupUsersGroupsSelector.Items.Count;
            }
        }

        /// <summary>
        /// Gets the flag indicating that selector will ignore linked work space.
        /// </summary>
        /// <value>The ignore account linked workspace.</value>
        public override bool IgnoreAccountLinkedWorkspace
        {
            get
            {
                return this.m_LookupUsersGroupsSelector.IsAllLookupWatchlist;
            }
        }

        /// <summary>
        /// Gets the flag indicating that selector is disabled by linked work space.
        /// </summary>
        /// <value>The is disabled by account linked workspace.</value>
        public override bool IsDisabledByAccountLinkedWorkspace
        {
            get
            {
                return this.m_LookupUsersGroupsSelector.IsAllLookupDisabled;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountLookupSelector"/> class.
        /// </summary>
        /// <param name="vendorName">Name of the vendor.</param>
        /// <param name="paramType">Type of the param.</param>
        public AccountLookupSelector(string vendorName, AllowedReportParamType paramType)
            : base(vendorName, paramType)
        {
            this.m_LookupUsersGroupsSelector = new AccountLookup();
            this.m_LookupUsersGroupsSelector.MultipleSelectAll = true;
            this.m_LookupUsersGroupsSelector.IsAllLookupWatchlist = true;
            // Unlike UserLookupSelector, this does not guard m_User, so a vendor with no cache
            // throws here.
            this.m_LookupUsersGroupsSelector.Populate(this.m_User.CacheFactory().GetLoadableAccounts(true, true, false), false, Account.GetDefaultAccout(), true);
            this.m_LookupUsersGroupsSelector.OnUserChanged += this.UsersGroupsLookup_OnUserChanged;
            this.m_LookupUsersGroupsSelector.Location = new Point(0, 0);
            this.m_LookupUsersGroupsSelector.Size = this.m_LookupUsersGroupsSelector.MinimumSize = new Size(200, 25);
            this.Controls.Add(this.m_LookupUsersGroupsSelector);
            TooltipProvider.GetInstance().Associate(this.m_LookupUsersGroupsSelector, Localization.GetString("screen.reportSelector.UserAndGroupLookup.usersLookup.ToolTip"), false, false);

            this.BuildControls();
        }

        /// <summary>
        /// This method is called on users selection changing.
        /// </summary>
        /// <param name="accounts">The accounts.</param>
        private void UsersGroupsLookup_OnUserChanged(List<Account> accounts)
        {
            // Accounts are raised only for the two combo-group parameter types. CreateSelector
            // creates this class only for those types, so the check normally passes.
            if (this.ReportParamType != AllowedReportParamType.SinglSelectionUserAndGroupWithComboGroup && this.ReportParamType != AllowedReportParamType.SinglSelectionUserAndGroupWithComboForAdvisorAndSubAdvisor)
            {
                return;
            }

            // Sends the lookup's current selection, not the accounts argument the event passed in.
            this.RaiseAccountsChanged(this.m_LookupUsersGroupsSelector.SelectedItems);
        }

        /// <summary>
        /// Selects the item.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SelectAccountByName(string value)
        {
            // Resolves the name through the current session's cache, not the vendor cache held in
            // m_User. An unknown name leaves the selection unchanged.
            Account nameIsLogDescendant = Session.AppContext.GetCurrent().DataCache.CacheFactory().GetAccount(value);
            if (nameIsLogDescendant != null)
            {
                this.m_LookupUsersGroupsSelector.SelectedItems = nameIsLogDescendant.ToList();
            }
        }

        /// <summary>
        /// Enables or disables the lookup control.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> the lookup control will enabled; otherwise, it will disabled.</param>
        public override void EnableLookup(bool enable)
        {
            this.m_LookupUsersGroupsSelector.Enabled = enable;
        }

        public override void ThemeChanged()
        {
            this.m_LookupUsersGroupsSelector.ThemeChanged();
        }
    }
}
