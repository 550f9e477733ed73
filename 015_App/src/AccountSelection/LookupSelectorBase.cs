/*
 * Abstract base for the report lookup selectors. The Create factory picks the account-backed or
 * the user-backed subclass from the parameter type, and the constructor stores that type and
 * resolves the vendor's data cache. InitializeGroupControls adds a group combo box and a summary
 * check box below the subclass's lookup, and UseGroupFilter switches input between the lookup and
 * those group controls. Subclasses must call InitializeGroupControls in their constructor, because
 * the group and summary properties dereference the controls it creates.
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
using ApplicationHost = TradeHistory.DataCache2;
using GroupItem = App.Alerts.GroupMessage;

namespace AccountSelection

{
    public abstract class LookupSelectorBase : UserControl
    {
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox comboBox;
        private AdvancedCheckBox summary;
        protected AllowedReportParamType paramType;
        protected ApplicationHost cache;
        private bool hasGroups;
        private bool groupByIsEnabled;

        /// <summary>
        /// Only AccountLookup and OPEN_POSITION_ACCOUNT yield an AccountLookupSelector; every other
        /// value falls to UserLookupSelector.
        /// </summary>
        public static LookupSelectorBase Create(string vendorName, AllowedReportParamType paramType)
        {
            switch (paramType)
            {
                case AllowedReportParamType.AccountLookup:
                case AllowedReportParamType.OPEN_POSITION_ACCOUNT:
                    return new AccountLookupSelector(vendorName, paramType);
                default:
                    return new UserLookupSelector(vendorName, paramType);
            }
        }

        /// <summary>
        /// Raised only through RaiseAccountsChanged, with the sender and the accounts;
        /// AccountLookupSelector raises it from its selection handler, while UserLookupSelector
        /// never subscribes to selection changes.
        /// </summary>
        public event Action<LookupSelectorBase, List<Account>> AccountsChanged;

        protected LookupSelectorBase(string vendorName, AllowedReportParamType paramType)
        {
            this.paramType = paramType;
            // The cache may be null: UserLookupSelector guards for that when reading users, and
            // this class never reads it.
            cache = global::Charting.UserSession.Current.GetDataCache(vendorName);
        }

        protected void InitializeGroupControls()
        {
            comboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Location = new Point(0, 51);
            comboBox.Width = 120;
            comboBox.Height = 25;

            List<GroupItem> allGroups = global::Charting.UserSession.Current.GetUserGroupsList();

            comboBox.Items.Clear();
            for (int i = 0; i < allGroups.Count; i++)
            {
                comboBox.Items.Add(allGroups[i]);
            }
            // hasGroups ends true only when the session returns at least one group and
            // Manager.HaveGroups() also reports true; otherwise the combo is hidden, though it is
            // still added and still holds any listed groups.
            hasGroups = false;
            if (comboBox.Items.Count > 0)
            {
                hasGroups = global::Charting.UserSession.Current.Manager.HaveGroups();
                // Preselecting index 0 makes SelectedGroup return the first group until it is
                // changed, rather than null.
                comboBox.SelectedIndex = 0;
            }
            else
            {
                hasGroups = false;
            }
            comboBox.Visible = hasGroups;
            comboBox.DropDownWidth = 195;
            // Both group controls start disabled, and only UseGroupFilter enables them.
            comboBox.Enabled = false;
            this.Controls.Add(comboBox);
            TooltipTypes.ToolTipR.Instance().SetToolTip(comboBox, Charting.Localization2.Translate("screen.reportSelector.UserAndGroupLookup.byGroupCombobox.ToolTip"), false, false);


            summary = new AdvancedCheckBox();
            summary.Checked = false;
            summary.Enabled = false;
            summary.Text = Charting.Localization2.Translate("screen.reportSelector.summary");
            // x=130 places the check box just right of the 120-pixel-wide combo, on the same row.
            summary.Location = new Point(130, 51);
            summary.Width = 75;
            summary.Height = 20;
            this.Controls.Add(summary);
        }

        protected void RaiseAccountsChanged(List<Account> accounts)
        {
            AccountsChanged?.Invoke(this, accounts);
        }

        public bool HasGroupItems
        {
            get
            {
                return hasGroups;
            }
        }

        public bool UseGroupFilter
        {
            get
            {
                return groupByIsEnabled;
            }

            set
            {
                groupByIsEnabled = value;

                // Group filtering and the lookup are mutually exclusive: enabling one disables the
                // other through the subclass's EnableLookup.
                if (groupByIsEnabled)
                {
                    summary.Enabled = true;
                    comboBox.Enabled = true;
                    EnableLookup(false);
                }
                else
                {
                    summary.Enabled = false;
                    comboBox.Enabled = false;
                    EnableLookup(true);
                }
            }
        }

        public GroupItem SelectedGroup
        {
            get
            {
                // Null when nothing is selected or when the selected item is not a GroupItem.
                return comboBox.SelectedItem as GroupItem;
            }
            set
            {
                // A value that is not among the combo items is ignored, and the current group
                // stays selected.
                if (comboBox.Items.Contains(value))
                {
                    comboBox.SelectedItem = value;
                }
            }
        }

        public bool IsSummaryChecked
        {
            get
            {
                return summary.Checked;
            }
            set
            {
                summary.Checked = value;
            }
        }

        public abstract bool AllowMultySelect { get; set; }
        public abstract string SelectedValue { get; }
        public abstract int Count { get; }
        /// <summary>
        /// Account selectors map these two to the inner lookup's ForceShow and HiddenByPolicy,
        /// while user selectors return the constants true and false.
        /// </summary>
        public abstract bool IgnoreAccountLinkedWorkspace { get; }
        public abstract bool IsDisabledByAccountLinkedWorkspace { get; }

        public abstract void EnableLookup(bool enable);
        public abstract void ThemeChanged();

        public abstract void Localize();
    }
}
