/*
 * Shows omnibus account summaries in a sortable grid and reports which account the user selects.
 * The constructor creates a read model, registers OnDataReceived with it and builds the grid.
 * SetAccountsFilter sends a login list to the read model, and each batch it returns replaces all
 * grid rows. A grid selection change becomes a single login, or null, raised through
 * OmnibusSelectedItemChanged. The remaining members pass layout XML, refresh, localization and
 * theme calls to the grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Omnibus.Blotter {

    /// <summary>
    /// Control wrapper for an omnibus accounts data grid panel.
    /// </summary>
    [Controls2.ScreenName("OmnibusAccountsControl")]
    partial class OmnibusAccountsControl : System.Windows.Forms.Control, CellBase {


        ///<summary>
        /// Panels guid 
        ///</summary>
        public string Guid { get { return _guid; } }


        ///<summary>
        /// Accounts grid control
        ///</summary>
        ///<param name="application">Parent application instance.</param>
        ///<param name="parentPanel">Parent panel</param>
        public OmnibusAccountsControl(Charting.AppContext application, App.Panels.ApplicationPanelBase parentPanel) {
            _guid = GuidFactory.NewGuid();

            _appLink = application;
            _parentPanel = parentPanel;

            // The read model is bound to the current user session, and OnDataReceived stays
            // registered until Dispose removes it.
            _accountsReadModel = new Instruments2.OmnibusAccountsReadModel(
global::Charting.UserSession.Current);
            _accountsReadModel.AddListener(OnDataReceived);

            Dock = DockStyle.Fill;

            // _parentPanel must be assigned before this call because BindTable receives it, and
            // the grid must exist before the parent-panel block below hands it out.
            InitializeWinFormsControl();

            // Without a parent panel the grid gets no popup menu, command handler or position
            // store role.
            if (parentPanel != null) {
                parentPanel.BuildPopupMenu(true);

                accountsDataGridPanel
.CommandHandler = parentPanel.CommandHandler;
                parentPanel.PositionStore = accountsDataGridPanel;
            }
        }

        /// <summary>
        /// Handles new data from the read model.
        /// </summary>
        /// <param name="omnibusAccountsData">Omnibus account rows from the read model.</param>
        void OnDataReceived(List<OrderTypes.AccountSummary> omnibusAccountsData) {
            // Each batch replaces the grid contents: rows are reset first, so an empty list leaves
            // the grid empty and a row missing from the new batch disappears.
            accountsDataGridPanel
.ResetRows();

            foreach (var omnibusAccountsDatum in omnibusAccountsData) {
                // Every summary gets a new AccountItem carrying the application settings, or null
                // settings when no application was given.
                accountsDataGridPanel
.GetOrCreateRow(
new MarketDepth.AccountItem(omnibusAccountsDatum, _appLink?.GetSettings()));
            }
        }

        /// <summary>
        /// Creates and configures the winforms accounts grid.
        /// </summary>
        void InitializeWinFormsControl() {
            accountsDataGridPanel
= new QuickTableControls.QuickTable();

            // An empty AccountItem is bound as the row template that defines the table for the
            // parent panel.
            accountsDataGridPanel
.BindTable(new MarketDepth.AccountItem(), _parentPanel);

            accountsDataGridPanel
.AllowSorting = true;
            accountsDataGridPanel
.AllowColumnReorder = true;
            accountsDataGridPanel
.ShowFilterRow = false;
            accountsDataGridPanel
.AllowTotal = false;

            accountsDataGridPanel
.Dock = DockStyle.Fill;
            accountsDataGridPanel
.SelectionChanged +=
new System.EventHandler(OnSelectedItemChanged);

            // Columns are collected and sorted only after all grid options are set.
            accountsDataGridPanel
.CollectUpdateColumns();
            accountsDataGridPanel
.SortColumns();
            Controls.Add(accountsDataGridPanel);
        }

        /// <summary>
        /// Publishes the selected omnibus account login.
        /// </summary>
        void OnSelectedItemChanged(object sender, System.EventArgs e) {
            // Only the first selected row counts; with no selection, or when that row is not an
            // AccountItem, listeners receive null.
            if (accountsDataGridPanel
.SelectedRows.Count > 0)
            {
                var selItem = accountsDataGridPanel
.SelectedRows[0] as MarketDepth.AccountItem;

                if (selItem != null) {
                    OmnibusSelectedItemChanged?.Invoke(selItem.
OmnibusAccount.Login);
                    return;
                }
            }

            OmnibusSelectedItemChanged?.Invoke(null);
        }

        /// <summary>
        /// Passes the selected accounts to the read model.
        /// </summary>
        /// <param name="OnDataReceived">Selected omnibus account logins.</param>
        public void SetAccountsFilter(List<string> OnDataReceived) {
            // The logins are forwarded unchanged, and rows arrive later through OnDataReceived.
            _accountsReadModel.Request(OnDataReceived);
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);

            if (_accountsReadModel != null)
            {
                _accountsReadModel.RemoveListener(this.OnDataReceived);
            }

            if (accountsDataGridPanel
!= null) {
                accountsDataGridPanel
.SelectionChanged -= OnSelectedItemChanged;
            }
        }

        public XmlElement GetTableXml(bool isCommon, bool allowHidden) {
            return accountsDataGridPanel
.BuildXml(isCommon);
        }

        /// <summary>
        /// applies table xml settings
        /// </summary>
        /// <param name="element">xml settings</param>
        public void SetTableXml(System.Xml.XmlElement element) {
            // Every direct child named table is loaded in document order, so where several overlap
            // the last one wins; deeper descendants are not searched.
            for (int idx = 0; idx < element.ChildNodes.Count; idx++) {
                if (element.ChildNodes[idx].Name == "table") {
                    accountsDataGridPanel
.LoadXml((System.Xml.XmlElement)element.ChildNodes[idx]);
                }
            }
        }

        /// <summary>
        /// This maps to the grid's AlertsXml, which is separate from the layout handled by
        /// GetTableXml and SetTableXml.
        /// </summary>
        public System.Xml.XmlElement TableXmlSettings
        {
            get { return accountsDataGridPanel.AlertsXml; }
            set { accountsDataGridPanel.AlertsXml = value; }
        }

        /// <summary>
        /// Applies a pending table refresh
        /// </summary>
        public void ApplyPendingRefresh() {
            // The flag is cleared before the label update, so each pending refresh updates the
            // count label once.
            if (accountsDataGridPanel
.RefreshPending) {
                accountsDataGridPanel
.RefreshPending = false;
                accountsDataGridPanel
.UpdateCountLabel();
            }
        }
        public void RefreshView() {
            accountsDataGridPanel
.UpdateAggregates();
        }

        public void UpdateView() {
            accountsDataGridPanel
.ProcessUpdates();
        }

        public void LocalizeTable() {
            accountsDataGridPanel
?.Localize();
        }

        public void ApplyTheme() {
            accountsDataGridPanel
.ThemeChanged();
        }
    }
}
