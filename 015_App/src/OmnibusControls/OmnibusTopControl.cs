/*
 * A top strip with a multi-select account lookup and a refresh button. The lookup is filled from
 * the trading cache's account list and is refilled whenever the cache reports an account update,
 * keeping the current selection. Changing the selection or clicking the button raises
 * SelectionChanged with a list of names. A selection of "All" is expanded to the names of every
 * account group. The selection is saved and restored as one property named "OmnibusAccount"
 * through SettingsSerializer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System.Collections.Generic;

using AccountLookup;
using AppSettings;
using Localization;
using Theming;
using HotKeys;
using SettingsStorage;
using Ui2;
using System.Linq;

namespace OmnibusControls
{
	[ControlName("OmnibusTopControl")]
    internal class OmnibusTopControl : System.Windows.Forms.Control, ITopControllable, ISettingsControllable, IThemeable, IContentControl
	{
        private string id;
        private AdvancedAccountLookup usersLookup;
        private AdvancedButton refreshAllChartsButton;
		private AppContext2.AppContext application;

        public string Guid
        {
            get { return id; }
        }

        /// <summary>
        /// Raised only from FireListSelection, always with a new list of names.
        /// </summary>
        public event Action<List<String>> SelectionChanged;

        public OmnibusTopControl(AppContext2.AppContext application)
		{
            id = GuidOps.CreateNewGuid();
            this.application = application;

			this.Dock = DockStyle.Top;
			this.Height = 26;
            InitComponents();

            // The "All" item is turned on before the first ReloadUsers, which selects "All" when
            // nothing is selected yet.
            usersLookup.ShowAllItem = true;

            ReloadUsers();
            // The update handler is registered only after the lookup exists. Dispose removes the
            // same handler.
            application.TradingApiModel.Cache().Accounts().addOnUpdateAccounts(OnAccountsUpdated);
            ThemeChanged();
            Localize();
        }

        private void OnAccountsUpdated()
        {
            // The reload is passed to the main form only when there is a current user, a main form
            // exists and the call is on another thread. In every other case ReloadUsers runs on
            // the calling thread.
            if (AppContext2.AppContext.CurrentUser() != null
                && ComboHelper.MainForm != null && ComboHelper.MainForm.InvokeRequired)
            {
                // Invoke is synchronous, so the cache's update callback waits until the lookup has
                // been refilled.
                ComboHelper.MainForm.Invoke(new Action(() => { ReloadUsers(); }));
                return;
            }
            ReloadUsers();
        }

        private void InitComponents()
        {
            usersLookup = new AdvancedAccountLookup();
            SuspendLayout();
            usersLookup.HasCorrectValue = false;
            usersLookup.DropDownStyle = ComboBoxStyle.DropDownList;
            usersLookup.DroppedDown = false;
            usersLookup.Location = new System.Drawing.Point(0, 0);
            usersLookup.MaxDisplayedItems = 10;
            usersLookup.MaxDropDownWidth = 400;
            usersLookup.MinDropDownWidth = 20;
            usersLookup.MultiSelect = true;
            usersLookup.Name = "usersLookup";
            usersLookup.SelectedIndex = -1;
            usersLookup.SelectedInstrument = null;
            usersLookup.SelectedItem = null;
            // The selection starts as an empty string, so the first ReloadUsers replaces it with
            // "All".
            usersLookup.SelectedItems = "";
            usersLookup.Size = new System.Drawing.Size(75, 23);
            usersLookup.TabIndex = 0;
            usersLookup.ToolStripItemGroupIndex = -1;
            usersLookup.ToolStripItemText = "Accounts lookup";
            usersLookup.TooltipDirection = TooltipDirection2.Bottom;
            usersLookup.UseVisualStyleBackColor = true;
            usersLookup.SelectedItemsChanged += UsersLookup_SelectedItemsChanged;
            refreshAllChartsButton = new AdvancedButton();
            refreshAllChartsButton.Width = 25;
            refreshAllChartsButton.AdvancedButtonStyle = AdvancedButtonStyle.Light;
            refreshAllChartsButton.Name = "refreshAllChartsButton";
            refreshAllChartsButton.Click += RefreshAllChartsButton_Click;

            // ResumeLayout(false) does not force a layout pass, and the two child controls are
            // added after it.
            this.ResumeLayout(false);


            Controls.Add(usersLookup);
            Controls.Add(refreshAllChartsButton);
            
        }

        public void RefreshAccounts()
        {
            ReloadUsers();
        }

        private void RefreshAllChartsButton_Click(object sender, EventArgs e)
        {
            FireListSelection();
        }

        private void UsersLookup_SelectedItemsChanged(string s)
        {
            FireListSelection();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (refreshAllChartsButton != null)
            {
                // The button is pinned to the right edge. For example, with a Width of 300 and a
                // button width of 25, it sits at x = 275.
                refreshAllChartsButton.Location = new Point(Width - refreshAllChartsButton.Width, 0);
            }
            LayoutHelper.OnResizeTop(Width, usersLookup, null, 200, 98);
        }

        public void Localize()
        {
            if (refreshAllChartsButton != null)
            {
                refreshAllChartsButton.Tooltip = Localizer.GetText("panel.OmnubusAccountManagementPanel.TopPanel.RefreshData");
            }

        }

        public void ThemeChanged()
		{
            if (refreshAllChartsButton != null)
            {
                refreshAllChartsButton.Image = (System.Drawing.Image)ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.icon_refresh.png", false);
            }
         
            if (usersLookup != null)
            {
                usersLookup.ThemeChanged();
            }
        }
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
            if (usersLookup != null)
            {
                // The selection handler and the cache update handler are both removed here.
                // Removing the update handler works because the same instance's method is passed
                // again.
                usersLookup.SelectedItemsChanged -= UsersLookup_SelectedItemsChanged;
                
                application.TradingApiModel.Cache().Accounts().removeOnUpdateAccounts(OnAccountsUpdated);
            }

        }

        public System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList properties = new System.Collections.ArrayList();

                // The whole selection string, as the lookup holds it, is stored under
                // "OmnibusAccount".
                properties.Add(new DynProperty("OmnibusAccount", usersLookup.SelectedItems, 3, "property.hidden"));
                return properties;
            }
        }

        public void callBack(System.Collections.ArrayList properties)
        {
            DynProperty omnibusAccountValue = DynProperty.FindProperty(properties, "OmnibusAccount");
            // The selection is restored only when the property exists, its value is a string and
            // the lookup has been created. Otherwise nothing changes.
            if (omnibusAccountValue != null && omnibusAccountValue.Value is string && usersLookup != null)
            {
                string omnibusAccount = (string)omnibusAccountValue.Value;

                usersLookup.SelectedItems = omnibusAccount;
                
            }
        }
        public XmlElement SettingsXml
        {
            get {return SettingsSerializer.GetProperties(this); }
            set
            {
                SettingsSerializer.SetProperties(this, value);
            }
        }

        private void FireListSelection()
        {
            var acc = usersLookup.SelectedItems;

            // The match is exact and case-sensitive. "All" expands to the names from GetGroups,
            // which is not the GetAccounts list used to fill the lookup.
            if (acc == "All")
            {

                var accs = application.TradingApiModel.Cache().Accounts().GetGroups();

                SelectionChanged?.Invoke(accs.Select(x => x.Name).ToList());
            }
            else
            {
                // Other selections are split on commas with no trimming. For example, "A,B" gives
                // ["A","B"], "A, B" gives ["A"," B"] and an empty string gives [""].
                SelectionChanged?.Invoke(acc.Split(',').ToList());
            }
            

        }

        /// <summary>
        /// Every reload keeps the current selection, and selects "All" only when nothing is
        /// selected yet.
        /// </summary>
        private void ReloadUsers()
        {
            // The selection is read before the items are cleared and added again, then written
            // back afterwards.
            var previousSelection = usersLookup.SelectedItems;
            var cacheUsers = application.TradingApiModel.Cache().Accounts().GetAccounts().ToArray();

            usersLookup.AddItemsWithClear(new List<object>(cacheUsers), true, null);

            usersLookup.SelectedItems = string.IsNullOrEmpty(previousSelection) ? "All" : previousSelection;
        }
        private void OnCacheUsersChanged()
        {
            ReloadUsers();
        }
    }

}
