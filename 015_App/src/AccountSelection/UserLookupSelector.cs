/*
 * User-backed lookup selector that builds a multi-select UserLookup from the data cache's users,
 * or from an empty list when the cache is null. It places the base class's group controls below
 * the lookup. It never subscribes to the lookup's selection changes, so it raises no
 * AccountsChanged, and it gives constant answers to the account-linked workspace checks.
 */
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
    internal class UserLookupSelector : LookupSelectorBase
    {
        private UserLookup userSelector;

        public override bool AllowMultySelect
        {
            get
            {
                return userSelector.AllowMultySelect;
            }

            set
            {
                userSelector.AllowMultySelect = value;
            }
        }

        public override string SelectedValue
        {
            // Returns the string form of the first selected user; with nothing selected
            // it returns null.
            get { return userSelector.SelectedItems.FirstOrDefault()?.ToString(); }
        }

        public override int Count
        {
            get { return userSelector.Items.Count; }
        }
        /// <summary>
        /// Constant: user selectors always ignore account-linked workspaces and, per the next
        /// property, are never disabled by one.
        /// </summary>
        public override bool IgnoreAccountLinkedWorkspace => true;


        public override bool IsDisabledByAccountLinkedWorkspace => false;


        public UserLookupSelector(string vendorName, AllowedReportParamType paramType) : base (vendorName, paramType)
        {
            userSelector = new UserLookup();
            userSelector.UseAllItem = true;
            // Multi-select is switched on from the start; the account selector leaves this setting
            // to its lookup's own default.
            userSelector.AllowMultySelect = true;
            userSelector.AddItems(cache?.AccountCache.GetUsers() ?? new List<User>(), false, null, true);
            userSelector.Location = new Point(0, 0);
            userSelector.Size = userSelector.MinimumSize = new Size(200, 25);
            Controls.Add(userSelector);
            TooltipTypes.ToolTipR.Instance().SetToolTip(userSelector, Charting.Localization2.Translate("screen.reportSelector.UserAndGroupLookup.usersLookup.ToolTip"), false, false);
            // Called last, so the group controls are created after the lookup and sit at y=51,
            // below its 25-pixel height.
            InitializeGroupControls();
        }

        public override void EnableLookup(bool enable)
        {
            userSelector.Enabled = enable;
        }
        public override void ThemeChanged()
        {
            userSelector.ThemeChanged();
        }

        public override void Localize()
        {
            userSelector?.Localize();
        }
    }
}
