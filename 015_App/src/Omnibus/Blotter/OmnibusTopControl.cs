/*
 * Provides the account selection bar above the omnibus views: a multi-select lookup filled from
 * the omnibus cache, with a refresh button at the right edge. A change in the lookup selection and
 * a click on the button both call UpdateCharts, which raises AccountSelectionChanged with a list
 * of account identifiers. The lookup is refilled whenever the omnibus cache reports an update,
 * moved to the UI thread when needed. The selection can be saved and restored through Properties,
 * callBack and PanelXmlSettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using AdvancedStyle = com.TalnoNor.Trading.controls.AdvancedStyle;
using Account = com.TalnoNor.Trading.cache.Account;

namespace Omnibus.Blotter {
    /// <summary>
    /// Top panel control for omnibus account selection.
    /// </summary>
    [Controls2.ScreenName("OmnibusTopControl")]
    partial class OmnibusTopControl : System.Windows.Forms.Control, ILocalizable, Resources.IThemeable, Resources.IPropertyProvider, CellBase {

        ///<summary>
        /// Panels guid 
        ///</summary>
        public string Guid { get { return _guid; } }

        ///<summary>
        /// Public data changed event
        ///</summary>
        ///<param name="accounts">selected accounts</param>
        public event Action<List<string>> AccountSelectionChanged;


        ///<summary>
        /// Account selection bar
        ///</summary>
        ///<param name="application">Parent app</param>
        public OmnibusTopControl(Charting.AppContext application) {
            _guid = GuidFactory.NewGuid();

            Dock = DockStyle.Top;
            Height = 26;

            InitializeControl();

            // UseAllItem is switched on before the first fill, so populateAccounts can select the
            // all-accounts item while nothing is selected yet.
            usersLookup.UseAllItem = true;
            populateAccounts();

            // The cache listener is added only after the first fill and is removed in Dispose.
            global::Charting.UserSession.Current.DCache.GetOmnibusCache().AddUpdateListener(OnUpdateData);

            // Theme and text are applied here, once InitializeControl has created both child
            // controls.
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Refreshes accounts list on the UI thread when needed.
        /// </summary>
        void OnUpdateData(){
            // When the cache update comes from another thread, Invoke runs the refill on the UI
            // thread and blocks the caller until it finishes. If AppContext.Instance or the UI
            // thread control is missing, the refill runs on the calling thread.
            if (Charting.AppContext.Instance != null && Bindings2.ComboBoxHelper.UiThreadControl != null && Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired) {
                Bindings2.ComboBoxHelper.UiThreadControl.Invoke(new Action(() => {
                    populateAccounts();
                }));
            }
            else {
                populateAccounts();
            }
        }

        /// <summary>
        /// Creates and initializes the user controls.
        /// </summary>
        void InitializeControl() {
            usersLookup = new AccountLookup.AccountLookup2();
            // Layout is suspended while the lookup is configured, and ResumeLayout(false) skips an
            // immediate layout pass; positions are set later in OnResize.
            SuspendLayout();
            usersLookup.DropDownStyle = ComboBoxStyle.DropDownList;
            usersLookup.DroppedDown = false;
            usersLookup.Location = new Point(0, 0);
            usersLookup.MaxDisplayedItems = 10;
            usersLookup.MaxDropDownWidth = 400;
            usersLookup.MinDropDownWidth = 20;
            usersLookup.AllowMultySelect = true;
            usersLookup.AllowMultyFilterSaving = true;
            usersLookup.Name = "usersLookup";
            usersLookup.SelectedIndex = -1;
            usersLookup.SelectedItem = null;
            usersLookup.Size = new Size(75, 23);
            usersLookup.TabIndex = 0;
            usersLookup.ToolStripItemGroupIndex = -1;
            usersLookup.ToolStripItemText = "Accounts lookup";
            usersLookup.TooltipDirection = AdvancedControls.TooltipPlacement.None;
            usersLookup.UseVisualStyleBackColor = true;
            // The lookup's SelectedItemsChanged and the button's Click both lead to UpdateCharts.
            usersLookup.SelectedItemsChanged += OnUsersLookupSelectionChanged;
            refreshAllChartsButton = new AdvancedStyle.AdvancedButton();
            refreshAllChartsButton.ImageAlign = ContentAlignment.MiddleCenter;
            refreshAllChartsButton.
MainButtonGroupLocation = AdvancedStyle.AdvancedButtonGroupLocation.Right;
            refreshAllChartsButton.Width = 25;
            refreshAllChartsButton.Name = "refreshAllChartsButton";
            refreshAllChartsButton.Click += new EventHandler(OnRefreshClick);
            ResumeLayout(false);

            Controls.Add(usersLookup);
            Controls.Add(refreshAllChartsButton);
        }

        /// <summary>
        /// Refreshes the accounts lookup source.
        /// </summary>
        public void RefreshAccounts() {
            populateAccounts();
        }

        /// <summary>
        /// Publishes the current account selection.
        /// </summary>
        void OnRefreshClick(object sender, System.EventArgs e){
            UpdateCharts();
        }

        /// <summary>
        /// Publishes the selection after lookup selection changes.
        /// </summary>
        void OnUsersLookupSelectionChanged(List<Account> accounts){
            UpdateCharts();
        }

        protected override void OnResize(System.EventArgs e) {
            base.OnResize(e);

            if (refreshAllChartsButton != null) {
                // The button stays at the right edge: with Width 300 and a button width of 25 it
                // sits at x = 275.
                refreshAllChartsButton.Location = new Point(Width - refreshAllChartsButton.Width, 0);
            }

            // The lookup is refitted to the current width on every resize.
            Contracts.LayoutHelper.FitLookup(Width, usersLookup, null, 200, 98);
        }

        ///<summary>
        /// Localization processing
        ///</summary>
        public void Localize() {
            if (refreshAllChartsButton != null){
                refreshAllChartsButton.Tooltip =
Charting.Localization2.Translate("panel.OmnubusAccountManagementPanel.TopPanel.RefreshData");
            }
            if (usersLookup != null)
            {
                usersLookup.Localize();
            }
        }

        ///<summary>
        /// Theme changed response
        ///</summary>
        public void ThemeChanged() {
            if (refreshAllChartsButton != null){
                // Bitmaps are read from the current theme on each call, so a theme switch picks up
                // the matching icons.
                var theme = AppContext2.Instance.ThemeColors;
                var style = AdvancedControls.ButtonStyleMap.Create(AdvancedStyle.AdvancedButtonStyle.Blue);
                var icon_refresh = theme.GetBitmap("common_icons.icon_refresh.png", false);
                var icon_refreshD = theme.GetBitmap("common_icons.icon_refresh_disabled.png", false);
                var icon_refreshH = theme.GetBitmap("common_icons.icon_refresh_hover.png", false);
                style.SetImages(icon_refresh, icon_refreshH, icon_refreshH, icon_refreshD);
                refreshAllChartsButton.ApplyStyles(style);
            }
            if (usersLookup != null)
            {
                usersLookup.ThemeChanged();
            }
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            // The lookup handler and the omnibus cache listener are both detached only when the
            // lookup exists.
            if (usersLookup != null)
            {
                usersLookup.SelectedItemsChanged -= OnUsersLookupSelectionChanged;
                global::Charting.UserSession.Current.DCache.GetOmnibusCache().RemoveUpdateListener(OnUpdateData);
            }
        }

        public System.Collections.ArrayList Properties {
            get {
                // A single entry, OmnibusAccount, holds the lookup's currently selected items.
                return new System.Collections.ArrayList {
                    new PropertyItem("OmnibusAccount", usersLookup.SelectedItems, 3, "property.hidden")
};
            }
        }

        public void callBack(System.Collections.ArrayList properties) {
            var _comboBoxShowAllData = PropertyItem.Find(properties, "OmnibusAccount");

            // Only a string value is applied: it is looked up with FindAccount, and a found
            // account replaces the lookup selection. Any other value, or an unknown account,
            // leaves the selection unchanged.
            if (_comboBoxShowAllData != null && _comboBoxShowAllData.Value is string && usersLookup != null){
                string lookupResult = (string) _comboBoxShowAllData.
Value;
                var account = global::Charting.UserSession.Current.DCache.FindAccount(lookupResult);
                if (account != null){
                    usersLookup.SelectedItems = account.ToList();
                }
            }
        }

        public XmlElement PanelXmlSettings {
            // The control passes itself to the shared PanelXmlSerializer for both saving and
            // loading.
            get { return SettingsStorage.PanelXmlSerializer.Save(this); }
            set { SettingsStorage.PanelXmlSerializer.Load(this, value); }
        }

        /// <summary>
        /// Publishes selected accounts for dependent panels.
        /// </summary>
        void UpdateCharts(){
            var accounts = usersLookup.SelectedItems;

            // With the all-accounts item selected, the list holds the Id of every omnibus account
            // in the cache rather than the lookup entries. Otherwise it holds the AccountLogin of
            // each selected account.
            if (Account.IsAllLookupAccount(accounts)) {
                var omnibusChildrens = global::Charting.UserSession.Current.DCache.GetOmnibusCache().GetOmnibusAccounts();

                AccountSelectionChanged?.Invoke(omnibusChildrens.Select(x => x.Id).ToList());
            }
            else {
                AccountSelectionChanged?.Invoke(accounts.Select(x => x.AccountLogin).ToList());
            }
        }

        /// <summary>
        /// Loads available accounts into the lookup control.
        /// </summary>
        void populateAccounts() {
            var accounts = global::Charting.UserSession.Current.DCache.GetOmnibusCache().GetAccounts();
            // The first fill selects "all"; later fills keep the accounts the user or the saved
            // settings selected.
            bool firstFill = usersLookup.SelectedItems.Count == 0;
            // This reload runs on every refill, including those triggered by cache updates, and
            // the count taken just before it decides the selection afterwards.
            usersLookup.AddItems(accounts, true, null, true);
            if (firstFill)
                usersLookup.SelectedItems = AccountLookup.
AccountLookup2.AllAccountItem.ToList();
        }
    }
}
