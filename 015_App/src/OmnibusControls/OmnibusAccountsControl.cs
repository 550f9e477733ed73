/*
 * Shows a paged grid of accounts that an accounts data source fills, and reports which account the
 * user picks. The constructor builds the grid, then registers a callback with the data source;
 * each time the callback runs it throws away every row and adds one row per account it receives. A
 * selection change sends the first selected row's account name, or null, to AccountChanged.
 * Account filters go to the data source, while settings XML, state restore, totals, reload,
 * localization and theming calls go to the grid.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using TW = Calendar;
using App.Assets;
using System.Xml;
using QuickTables;
using AppSettings;
using Localization;
using Theming;

namespace OmnibusControls
{
	[ControlName("OmnibusAccountsControl")]
    internal class OmnibusAccountsControl : System.Windows.Forms.Control, IContentControl
	{
		private AppContext2.AppContext application;
        private Panels.ApplicationPanel parentPanel;
        private TW.AccountsDataSource omnibusAccountsProvider;

        private QuickTable2 omnibusAccountsGrid;
        private string id;

        /// <summary>
        /// This is a public delegate field, not an event, so assigning to it with = replaces any
        /// handler already set.
        /// </summary>
        public AccountChangedHandler AccountChanged;

        public string Guid
        {
            get { return id; }
        }

        public OmnibusAccountsControl(AppContext2.AppContext application, Panels.ApplicationPanel parentPanel)
		{
            // A new id is made once per instance and is what the Guid property returns.
            id = GuidOps.CreateNewGuid();
            this.application = application;
            this.parentPanel = parentPanel;

            omnibusAccountsProvider = new TW.AccountsDataSource(application.TradingApiModel);
            
            Dock = DockStyle.Fill;
            DeclareControls();
            // Subscription starts once DeclareControls has created the grid the callback fills.
            omnibusAccountsProvider.InitiateDataProvider(OnOmnibusAccountsDataReceived);
            // With no parent panel the popup menu is not built, and the grid is neither linked to
            // a sheet control nor set as the panel's main control.
            if (parentPanel != null)
            {
                parentPanel.BuildPopupMenu(true);
                omnibusAccountsGrid.sheetControl = parentPanel.MainSheetControl;
                parentPanel.MainControl = omnibusAccountsGrid;
            }
        }

        private void OnOmnibusAccountsDataReceived(List<TW.AccountData> omnibusAccountsData)
        {
            // Every callback replaces the whole grid, so an empty list leaves it with no rows.
            omnibusAccountsGrid.ClearRows();

            foreach (var portfolioData in omnibusAccountsData)
            {
                omnibusAccountsGrid.AddRow(
                    new AccountDataTable(portfolioData, application?.OrderExecutionManager())
                    );
            }
        }

        private void DeclareControls()
		{
            omnibusAccountsGrid = new QuickTable2();
            // An empty AccountDataTable is handed to the grid first, and PopulateColumns is called
            // later in this method.
            omnibusAccountsGrid.MainControlInit(new AccountDataTable(), this.parentPanel);

            omnibusAccountsGrid.UsePager = true;

            omnibusAccountsGrid.IsLoading = true;

            omnibusAccountsGrid.AllowFiltering = false;
            omnibusAccountsGrid.AllowHiding = false;
            omnibusAccountsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            omnibusAccountsGrid.SelectionChanged += omnibusAccountsGrid_SelectionChanged;

            omnibusAccountsGrid.PopulateColumns();
            omnibusAccountsGrid.FinishLoading();

            Controls.Add(omnibusAccountsGrid);
        }

        private void omnibusAccountsGrid_SelectionChanged(object sender, EventArgs e)
        {
            // Only the first selected row counts. With no selection, or a first row that is not an
            // AccountDataTable, handlers receive null.
            if (omnibusAccountsGrid.SelectedRows.Count > 0)
            {
                var firstRow = ((omnibusAccountsGrid.SelectedRows[0] as AccountDataTable));
                if (firstRow != null)
                {
                    AccountChanged?.Invoke(firstRow.AccountData.AccountName);
                    return;
                }
            }
            AccountChanged?.Invoke(null);
        }
        public void UpdateAccountFilter(List<string> OnDataReceived)
        {
            // The filter list is passed to the data source as it is.
            omnibusAccountsProvider.SetAccountsFilter(OnDataReceived);
        }
        protected override void Dispose(bool disposing)
		{
            // The base Dispose runs first. The callback is then removed by passing the same method
            // that was registered in the constructor, and this runs whether disposing is true or
            // false.
            base.Dispose(disposing);
            
            if (omnibusAccountsProvider != null)
            {
                omnibusAccountsProvider.Destroy(OnOmnibusAccountsDataReceived);
            }

            if (omnibusAccountsGrid != null)
			{
				omnibusAccountsGrid.SelectionChanged -= omnibusAccountsGrid_SelectionChanged;
			}
		}

        public XmlElement GetSettingsTemplate(bool isCommon, bool allowHidden)
		{
            // The template comes only from the grid's XML table, built with isCommon.
            return omnibusAccountsGrid.CreateXmlTable(isCommon);
		}

		public void ApplySettingsTemplate(XmlElement element)
		{
            // Only direct children named "table" are loaded. If there are several, each is passed
            // to LoadAlertsXml in document order.
            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                if (element.ChildNodes[i].Name == "table")
                {
                    omnibusAccountsGrid.LoadAlertsXml((XmlElement)element.ChildNodes[i]);
                }
            }
		}

        public XmlElement GridXml
        {
            get { return omnibusAccountsGrid.AlertsXml; }
            set { omnibusAccountsGrid.AlertsXml = value; }
        }

        public void RefreshIfDirty()
        {
            // The flag is cleared before RestoreState, so one setting of IsStateSet leads to one
            // restore.
            if (omnibusAccountsGrid.IsStateSet)
            {
                omnibusAccountsGrid.IsStateSet = false;
                omnibusAccountsGrid.RestoreState();
            }
        }

        public void ResetGrid()
        {
            // This only refreshes totals. RefreshGrid is the method that reloads the grid.
            omnibusAccountsGrid.RefreshTotals();
        }

        public void RefreshGrid()
        {
            omnibusAccountsGrid.Reload();
        }

        public void Localize2()
        {
            // The null check lets this run before the grid exists.
            omnibusAccountsGrid?.Localize();
        }

        public void ThemeChanged()
        {
            omnibusAccountsGrid.ThemeChanged();
        }
    }
}
