using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using App.Toolbar;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using Globals;
using PanelNameAttribute;

namespace TradeSelectors
{
    /// <summary>
    /// The user selector control for the single user.
    /// </summary>
    internal partial class UserLookupSelector : LookupSelectorBase
    {
        /// <summary>
        /// Gets the indicator that the multi select is allowed.
        /// </summary>
        /// <value><c>True</c> if multi select is allowed; otherwise, <c>false</c>.</value>
        public override bool AllowMultySelect
        {
            // Forwards to the inner user lookup; this control keeps no state of its own for it.
            get
            {
                return this.m_LookupUserSelector.AllowMultySelect;
            }
            set
            {
                this.m_LookupUserSelector.AllowMultySelect = value;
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
                // Returns only the first selected user as text, and null when nothing is selected.
                return this.m_LookupUserSelector.SelectedItems.FirstOrDefault()?.ToString();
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
                return this.m_LookupUserSelector.Items.Count;
            }
        }

        /// <summary>
        /// Gets the flag indicating that selector will ignore linked work space. This flag is always <c>true</c> for single  user selector.
        /// </summary>
        /// <value>The ignore account linked workspace.</value>
        public override bool IgnoreAccountLinkedWorkspace
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the flag indicating that selector is disabled by linked work space. This flag is always <c>false</c> for single  user selector.
        /// </summary>
        /// <value>The is disabled by account linked workspace.</value>
        public override bool IsDisabledByAccountLinkedWorkspace
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserLookupSelector"/> class.
        /// </summary>
        /// <param name="vendorName">Name of the vendor.</param>
        /// <param name="paramType">Type of the param.</param>
        public UserLookupSelector(string vendorName, AllowedReportParamType paramType)
            : base(vendorName, paramType)
        {
            this.m_LookupUserSelector = new UserLookup();
            this.m_LookupUserSelector.MultipleSelectAll = true;
            this.m_LookupUserSelector.IsFilterTextContains = true;
            // m_User can be null if the vendor lookup fails, so an empty user list is populated
            // instead of throwing.
            this.m_LookupUserSelector.Populate(this.m_User?.CacheFactory().GetAllUsers() ?? new List<User>(), false, null, true);

            this.m_LookupUserSelector.Location = new Point(0, 0);
            // The size and the minimum size share one value, so the lookup cannot shrink below 200
            // by 25.
            this.m_LookupUserSelector.Size = this.m_LookupUserSelector.MinimumSize = new Size(200, 25);
            this.Controls.Add(this.m_LookupUserSelector);
            TooltipProvider.GetInstance().Associate(this.m_LookupUserSelector, Localization.GetString("screen.reportSelector.UserAndGroupLookup.usersLookup.ToolTip"), false, false);

            // BuildControls must run after the lookup is added, because the group combo and
            // summary check box are laid out below it at y = 51.
            this.BuildControls();
        }

        /// <summary>
        /// Enables or disables the lookup control.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> the lookup control will enabled; otherwise, it will disabled.</param>
        public override void EnableLookup(bool enable)
        {
            this.m_LookupUserSelector.Enabled = enable;
        }

        public override void ThemeChanged()
        {
            this.m_LookupUserSelector.ThemeChanged();
        }
    }
}
