using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Globals;
using PanelNameAttribute;

namespace TradeSelectors
{
    /// <summary>
    /// Base class for the user selector.
    /// </summary>
    public abstract partial class LookupSelectorBase : UserControl, IThemeLocalizable
    {
        /// <summary>
        /// Event of changing user selection.
        /// </summary>
        public event Action<LookupSelectorBase, List<Account>> AccountsChanged;

        /// <summary>
        /// Initializes the instance of <see cref="LookupSelectorBase"/> class.
        /// </summary>
        /// <param name="vendorName">Name of the brokerage that use this user selector.</param>
        /// <param name="paramType">Allowed report param type for this user selector.</param>
        /// <returns>Instance of the <see cref="LookupSelectorBase"/> class.</returns>
        public static LookupSelectorBase CreateSelector(string vendorName, AllowedReportParamType paramType)
        {
            // Only the two combo-group parameter types get the multi-account selector; every other
            // type gets the single-user lookup.
            if (paramType == AllowedReportParamType.SinglSelectionUserAndGroupWithComboGroup || paramType == AllowedReportParamType.SinglSelectionUserAndGroupWithComboForAdvisorAndSubAdvisor)
            {
                return new AccountLookupSelector(vendorName, paramType);
            }

            return new UserLookupSelector(vendorName, paramType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LookupSelectorBase"/> class.
        /// </summary>
        /// <param name="vendorName">Name of the vendor.</param>
        /// <param name="paramType">Type of the param.</param>
        protected LookupSelectorBase(string vendorName, AllowedReportParamType paramType)
        {
            this.ReportParamType = paramType;
            // The vendor-specific cache is resolved once here, and derived constructors populate
            // their lookups from it.
            this.m_User = Session.AppContext.GetCurrent().DataCache.ForVendor(vendorName);
        }

        /// <summary>
        /// Builds the group combo box and the summary check box.
        /// </summary>
        protected void BuildControls()
        {
            //Create group combo box
            this.m_CmbDefault = new AdvancedComboBox();
            this.m_CmbDefault.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_CmbDefault.Location = new Point(0, 51);
            this.m_CmbDefault.Width = 120;
            this.m_CmbDefault.Height = 25;
            // Groups come from the session cache regardless of vendor.
            List<IOrderEntry.AccountGroup> groups = Session.AppContext.GetCurrent().DataCache.GetAllAccountGroups();
            this.m_CmbDefault.Items.Clear();
            for (int i = 0; i < groups.Count; i++)
            {
                this.m_CmbDefault.Items.Add(groups[i]);
            }
            this.m_PanelHasGroupHierarchies = false;
            // Group hierarchies are checked only when at least one group exists; an empty list
            // always hides the combo.
            if (this.m_CmbDefault.Items.Count > 0)
            {
                this.m_PanelHasGroupHierarchies = Session.AppContext.GetCurrent().DataCache.CacheFactory().IsGroupHierarchiesExists();
                // The first group is preselected, so SelectedGroup is not null whenever any group
                // is listed.
                this.m_CmbDefault.SelectedIndex = 0;
            }
            else
            {
                this.m_PanelHasGroupHierarchies = false;
            }
            this.m_CmbDefault.Visible = this.m_PanelHasGroupHierarchies;
            this.m_CmbDefault.DropDownWidth = 195;
            // The combo and the summary check box start disabled. Only IsGroupingEnabled turns
            // them on.
            this.m_CmbDefault.Enabled = false;
            this.Controls.Add(this.m_CmbDefault);
            TooltipProvider.GetInstance().Associate(this.m_CmbDefault, Localization.GetString("screen.reportSelector.UserAndGroupLookup.byGroupCombobox.ToolTip"), false, false);

            //Create summary check box
            this.m_ChkInclDefault = new CheckBoxEx();
            this.m_ChkInclDefault.Checked = false;
            this.m_ChkInclDefault.Enabled = false;
            this.m_ChkInclDefault.Text = Localization.GetString("screen.reportSelector.summary");
            this.m_ChkInclDefault.Location = new Point(130, 51);
            this.m_ChkInclDefault.Width = 75;
            this.m_ChkInclDefault.Height = 20;
            this.Controls.Add(this.m_ChkInclDefault);
        }

        /// <summary>
        /// Used to report the account changing to manager classes.
        /// </summary>
        /// <param name="accounts">The lis of changed accounts.</param>
        protected void RaiseAccountsChanged(List<Account> accounts)
        {
            if (this.AccountsChanged != null)
            {
                this.AccountsChanged(this, accounts);
            }
        }

        /// <summary>
        /// Gets the indicator that panel has group hierarchies.
        /// </summary>
        /// <value>
        /// <c>True</c> if panel has group hierarchies, otherwise <c>false</c>.
        /// </value>
        public bool IsGroupingVisible
        {
            get
            {
                return this.m_PanelHasGroupHierarchies;
            }
        }

        /// <summary>
        /// Gets or sets the indicator that edit mode is enabled.
        /// </summary>
        /// <value>
        /// The indicator that edit mode is enabled.
        /// </value>
        public bool IsGroupingEnabled
        {
            get
            {
                return this.m_IsEditMode;
            }
            // Edit mode is exclusive: the grouping controls are enabled and the account lookup is
            // disabled, and leaving edit mode swaps them back.
            set
            {
                this.m_IsEditMode = value;
                if (this.m_IsEditMode)
                {
                    this.m_ChkInclDefault.Enabled = true;
                    this.m_CmbDefault.Enabled = true;
                    this.EnableLookup(false);
                }
                else
                {
                    this.m_ChkInclDefault.Enabled = false;
                    this.m_CmbDefault.Enabled = false;
                    this.EnableLookup(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected group.
        /// </summary>
        /// <value>
        /// The selected group.
        /// </value>
        public IOrderEntry.AccountGroup SelectedGroup
        {
            get
            {
                return this.m_CmbDefault.SelectedItem as IOrderEntry.AccountGroup;
            }
            set
            {
                // A group that is not in the list, null included, is ignored and the current
                // selection is kept.
                if (this.m_CmbDefault.Items.Contains(value))
                {
                    this.m_CmbDefault.SelectedItem = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the include summary report.
        /// </summary>
        /// <value>
        /// The include summary report.
        /// </value>
        public bool SummaryChecked
        {
            get
            {
                return this.m_ChkInclDefault.Checked;
            }
            set
            {
                this.m_ChkInclDefault.Checked = value;
            }
        }
    }
}
