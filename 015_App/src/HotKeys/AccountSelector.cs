/*
 * Builds a small composite control that lets a report screen pick accounts or users from one
 * vendor's data cache, or instead pick a group with an optional summary flag. The constructor
 * fills the lookup from that cache according to the report parameter type, and fills the group
 * combo from the shared multi-cache. GroupModeEnabled then switches input between the lookup and
 * the group combo with its summary box. Lookup selection changes are passed on as AccountChanged
 * only in the account modes.
 */
using AccountLookup;
using AppSettings;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using IOrderEntryView;
using Localization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
namespace HotKeys
{
    /// <summary>
    /// Embedded usersLookup control that composed of a LookupField and an AdvancedComboBox
    /// allows user to filter the lookup entries based on the selected group
    /// </summary>
    public class AccountSelector : UserControl, IThemeable
    {
        private AdvancedAccountLookup usersLookup;
        private AdvancedComboBox byGroupComboBox;
        private AdvancedCheckBox summaryCheckBox;
        /// <summary>
        /// Decides both what the lookup is filled with and whether lookup selection changes raise
        /// AccountChanged.
        /// </summary>
        private AllowedReportParamType paramType;
        /// <summary>
        /// Ends up true only when at least one group exists and the passive cache allows group
        /// selection; it drives the combo's visibility and HasAccountChoices.
        /// </summary>
        private bool isByGroupCb = false;
        /// <summary>
        /// Holds the last value given to GroupModeEnabled; the enabled state of the three child
        /// controls is set in that setter, not read from here.
        /// </summary>
        private bool isByAllCb;

        /// <summary>
        /// Gets whether the selection by group is available
        /// </summary>
        public bool HasAccountChoices
        {
            get
            {
                return isByGroupCb;
            }
        }

        /// <summary>
        /// fires when account change
        /// </summary>
        public event Panels.AccountChangedHandler AccountChanged;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="vendorName"></param>
        /// <param name="paramType"></param>
        public AccountSelector(string vendorName, AllowedReportParamType paramType)
        {
            usersLookup = new AdvancedAccountLookup();
            usersLookup.IsEmbedded = true;
            this.paramType = paramType;
            
            // The cache can be null; each fill below checks for that and leaves the lookup empty.
            DataCache dataCache = AppContext2.AppContext.CurrentUser().MultiCache.GetDataCache(vendorName);
            usersLookup.DataCache = dataCache;
            // The account and baAccount modes load Account objects; every other parameter type
            // switches the lookup to user mode and loads each user's string form instead.
            if (paramType == AllowedReportParamType.account || paramType == AllowedReportParamType.baAccount)
            {
                List<Account> acc = null;
                if (dataCache != null)
                    acc = dataCache.getAllAccounts(true, true);

                if (acc != null)
                    usersLookup.AddItemsWithClear(new List<object>(acc), false, Utils.empty);
            }
            else
            {
                usersLookup.IsUserMode = true;
                User[] users = null;
                if (dataCache != null)
                    users = dataCache.getAllUsers();

                if (users != null)
                {
                    List<object> userList = new List<object>();
                    for (int i = 0; i < users.Length; i++)
                        userList.Add(users[i].ToString());

                    usersLookup.AddItemsWithClear(userList, false, null);
                }
            }
            usersLookup.OnSelectionChanged += new SelectionChangedHandler(OnUsersLookupSelectionChanged);
            usersLookup.Location = new Point(0, 0);
            usersLookup.Width = 200;
            usersLookup.Height = 25;
            Controls.Add(usersLookup);
            ToolTipHelper.ToolTipService().SetToolTip(usersLookup, Localizer.GetString("screen.reportSelector.UserAndGroupLookup.usersLookup.ToolTip"), false, false);

            // The combo sits under the lookup at y=51 and starts disabled; only setting
            // GroupModeEnabled to true enables it.
            byGroupComboBox = new AdvancedComboBox();
            byGroupComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            byGroupComboBox.Location = new Point(0, 51);
            byGroupComboBox.Width = 120;
            byGroupComboBox.Height = 25;

            List<ComboItem2> list = AppContext2.AppContext.CurrentUser().MultiCache.getAllGroups();
            byGroupComboBox.Items.Clear();
            for (int ix = 0; ix < list.Count; ix++)
                byGroupComboBox.Items.Add(list[ix]);

            isByGroupCb = false;
            if (byGroupComboBox.Items.Count > 0)
            {
                // With groups present the first one is preselected, so SelectedGroup returns an
                // item before the user picks one, while visibility still depends on the passive
                // cache's permission.
                isByGroupCb = AppContext2.AppContext.CurrentUser().MultiCache.GetPassiveDataCache().IsGroupSelectionAllowed();
                byGroupComboBox.SelectedIndex = 0;
            }
            else
            {
                isByGroupCb = false;
            }

            byGroupComboBox.Visible = isByGroupCb;
            byGroupComboBox.DropDownWidth = 195;
            byGroupComboBox.Enabled = false;
            Controls.Add(byGroupComboBox);
            ToolTipHelper.ToolTipService().SetToolTip(byGroupComboBox, Localizer.GetString("screen.reportSelector.UserAndGroupLookup.byGroupCombobox.ToolTip"), false, false);

            // Placed to the right of the combo (the combo spans x 0 to 120, the box starts at 130)
            // and, like the combo, disabled until group mode is turned on.
            summaryCheckBox = new AdvancedCheckBox();
            summaryCheckBox.Checked = false;
            summaryCheckBox.Enabled = false;
            summaryCheckBox.Text = Localizer.GetString("screen.reportSelector.summary");
            summaryCheckBox.Location = new Point(130, 51);
            summaryCheckBox.Width = 75;
            summaryCheckBox.Height = 20;
            Controls.Add(summaryCheckBox);

        }

        private void OnUsersLookupSelectionChanged(LookupArgs lookup, string newAccount)
        {
            // In user mode, selection changes end here without raising the event.
            if (paramType != AllowedReportParamType.account && paramType != AllowedReportParamType.baAccount)
                return;

            if (AccountChanged != null)
                AccountChanged(newAccount);
        }

        public bool MultiSelect
        {
            get
            {
                return usersLookup.MultiSelect;
            }
            set
            {
                usersLookup.MultiSelect = value;
            }
        }

        /// <summary>
        /// Stored value of isByAllCb
        /// </summary>
        public bool GroupModeEnabled
        {
            get
            {
                return isByAllCb;
            }
            set
            {
                isByAllCb = value;
                // True enables the group combo and summary box and disables the lookup; false does
                // the reverse, so after any set exactly one of the two input paths is usable.
                if (isByAllCb)
                {
                    summaryCheckBox.Enabled = true;
                    byGroupComboBox.Enabled = true;
                    usersLookup.Enabled = false;
                }
                else
                {
                    summaryCheckBox.Enabled = false;
                    byGroupComboBox.Enabled = false;
                    usersLookup.Enabled = true;
                }
            }
        }
            
        /// <summary>
        /// Gets the account selected in the usersLookup control
        /// </summary>
        public String SelectedAccounts
        {
            get
            {
                return usersLookup.SelectedItems;
            }
        }

        /// <summary>
        /// Writes straight to the lookup; SelectedAccounts reads the same property back.
        /// </summary>
        public void SetSelectedItems(string value)
        {
            usersLookup.SelectedItems = value;
        }

        /// <summary>
        /// Gets or sets the selected item in the AdvancedComboBox
        /// </summary>
        public ComboItem2 SelectedGroup
        {
            get
            {
                return byGroupComboBox.SelectedItem as ComboItem2;
            }
            set
            {                
                // A group not among the combo's items is ignored and the current selection stays.
                if (byGroupComboBox.Items.Contains(value))
                    byGroupComboBox.SelectedItem = value;
            }
        }

        /// <summary>
        /// Gets or sets the summary checkbox value
        /// </summary>
        public bool IsSummary
        {
            get
            {
                return summaryCheckBox.Checked;
            }
            set
            {
                summaryCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Only the lookup is re-themed; the combo and checkbox are left as they are.
        /// </summary>
        public void ThemeChanged()
        {
            if (usersLookup != null)
                usersLookup.ThemeChanged();
        }
    }
}
