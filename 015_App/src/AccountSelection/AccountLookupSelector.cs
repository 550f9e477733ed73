/*
 * Account-backed lookup selector that builds an AccountLookup2 from the data cache's filtered
 * accounts, with the default account preselected and an All item. It places the lookup above the
 * group controls that the base class adds, and forwards each selection change to the base
 * AccountsChanged event. Calls for selection, enable state, theme and localization pass straight
 * to the inner lookup.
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
using AccountLookup;

namespace AccountSelection

{
    internal class AccountLookupSelector : LookupSelectorBase
    {
        private AccountLookup2 accountSelector;

        public override bool AllowMultySelect
        {
            get
            {
                return accountSelector.AllowMultySelect;
            }

            set
            {
                accountSelector.AllowMultySelect = value;
            }
        }

        public override string SelectedValue
        {
            get { return Account.GetAccountsNames(accountSelector.SelectedItems); }
        }

        public override int Count
        {
            get { return accountSelector.Items.Count; }
        }

        /// <summary>
        /// Mirrors ForceShow, which the constructor sets to true, so this reads true unless the
        /// lookup changes it later.
        /// </summary>
        public override bool IgnoreAccountLinkedWorkspace => accountSelector.ForceShow;

        public override bool IsDisabledByAccountLinkedWorkspace => accountSelector.HiddenByPolicy;

        public AccountLookupSelector(string vendorName, AllowedReportParamType paramType) : base(vendorName, paramType)
        {
            accountSelector = new AccountLookup2();
            accountSelector.UseAllItem = true;
            accountSelector.ForceShow = true;
            // The change handler is attached only after the items are added, so any
            // selection-change event raised while filling finds no subscriber yet.
            accountSelector.AddItems(cache.AccountCache.GetFilteredAccounts(true, true, false), false, Account.GetDefaultAccout(), true);
            accountSelector.SelectedItemsChanged += AccountSelector_AccountChanged;

            accountSelector.Location = new Point(0, 0);
            // The lookup takes the top 25 pixels; InitializeGroupControls, called last, puts the
            // group combo and summary box at y=51 below it.
            accountSelector.Size = accountSelector.MinimumSize = new Size(200, 25);
            Controls.Add(accountSelector);
            TooltipTypes.ToolTipR.Instance().SetToolTip(accountSelector, Charting.Localization2.Translate("screen.reportSelector.UserAndGroupLookup.usersLookup.ToolTip"), false, false);

            InitializeGroupControls();
        }

        private void AccountSelector_AccountChanged(List<Account> accounts)
        {
            // Create builds this class only for these two types, so for factory-built instances
            // the check always passes; it stops forwarding only when another type reaches the
            // constructor directly.
            if (paramType != AllowedReportParamType.AccountLookup && paramType != AllowedReportParamType.OPEN_POSITION_ACCOUNT)
                return;

            // Forwards the lookup's current SelectedItems rather than the handler's argument.
            RaiseAccountsChanged(accountSelector.SelectedItems);
        }

        public void SelectAccount(string value)
        {
            var account = global::Charting.UserSession.Current.GetAccountCache().FindAccountByFullName(value);
            // An unknown full name leaves the current selection as it was.
            if(account != null)
            {
                accountSelector.SelectedItems = account.ToList();
            }
        }

        public override void EnableLookup(bool enable)
        {
            accountSelector.Enabled = enable;
        }
        public override void ThemeChanged()
        {
            accountSelector.ThemeChanged();
        }

        public override void Localize()
        {
            accountSelector?.Localize();
        }
    }
}
