/*
 * Shows two side-by-side tables of stocks from the Bovespa data cache: the biggest gainers on the
 * left and the biggest losers on the right, up to 12 rows each. UpdateItemsAsync reads each
 * stock's change percent and keeps only stocks whose auction state matches the panel's calculation
 * mode. It sorts them by change and fills both tables through UpdateTable. The table last clicked
 * becomes the selected table. The properties and hotkey callbacks hand that selection back to the
 * base panel, and the XML settings save and reload each table's column layout under the table's
 * own name.
 */
namespace App.ResultPanels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;
    using AccountsPanel;
    using Localization;
    using Panels;
    using QuickTables;

    /// <summary>
    /// Represents a panel with the stocks of the highest and the lowest change
    /// </summary>
    internal class IbovespaPanel : ApplicationPanel
    {
        /// <summary>
        /// Supplies ChangeReference, the reference used when computing each stock's change percent
        /// in both UpdateItemsAsync and UpdateTable.
        /// </summary>
        private SessionSettings settings;
        private BovespaDataCache dataCache;
        private QuickTable2 highTable;
        private QuickTable2 lowTable;
        /// <summary>
        /// Set by OnTableClicked; stays null until either table is clicked, so GetColumns returns
        /// null before then.
        /// </summary>
        private QuickTable2 selectedTable;
        /// <summary>
        /// Holds the selection captured when Properties is read, so callBack can restore it as the
        /// active table.
        /// </summary>
        private QuickTable2 savedTable;
        /// <summary>
        /// Auction mode makes the panel list only stocks currently in auction; any other mode lists
        /// only stocks not in auction.
        /// </summary>
        private CalculateBy calculateBy;

        /// <summary>
        /// Initializes a new instance of the <see cref="IbovespaPanel"/> class.
        /// </summary>
        /// <param name="app">The application.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="bovespaDataCache">The bovespa data cache.</param>
        /// <param name="calculateBy">The calculation strategy of quantity.</param>
        public IbovespaPanel(AppContext2.AppContext app, SessionSettings settings, BovespaDataCache bovespaDataCache, CalculateBy calculateBy)
            : base(app)
        {

            this.app = app;
            this.settings = settings;

            dataCache = bovespaDataCache;

            this.calculateBy = calculateBy;
            TopLevel = false;
            Dock = DockStyle.Top;

            Height = 325;


            SupportsLinking = isRefreshing = isDirty = false;
            hasChanges = false;
            isSorted = false;
            isCollapsed = false;
            Visible = true;
            BackColor = Color.Red;
            isBorderless = true;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

            highTable = new QuickTable2();
            // The model supplies the column definitions (symbol, change), so tableColumns[1] used
            // by ThemeChanged and Localize is the change column.
            highTable.addModel(new QuickTableItem(), null);
            highTable.Dock = DockStyle.Left;
            highTable.FixedRowHeight = false;
            highTable.AllowEdit = false;
            highTable.AllowTotal = false;
            highTable.IsGrouping = true;
            highTable.HeaderVisible = true;
            highTable.ShowSymbol = false;
            highTable.SelectionMode = QuickTables.SelectionMode.None;

            highTable.Name = "quickTableHigh";
            highTable.TableSettings = tableSettings;
            highTable.Clicked = new CancelEventHandler(OnTableClicked);



            lowTable = new QuickTable2();
            lowTable.addModel(new QuickTableItem(), null);
            lowTable.Dock = DockStyle.Fill;
            lowTable.FixedRowHeight = false;
            lowTable.AllowEdit = false;
            lowTable.AllowTotal = false;
            lowTable.IsGrouping = true;
            lowTable.HeaderVisible = true;
            lowTable.ShowSymbol = false;
            lowTable.SelectionMode = QuickTables.SelectionMode.None;

            lowTable.Name = "quickTableLow";
            lowTable.TableSettings = tableSettings;
            // The two tables are linked to each other through ReferenceTable; the reverse link is
            // set once both exist.
            lowTable.ReferenceTable = highTable;
            lowTable.Clicked = new CancelEventHandler(OnTableClicked);

            highTable.ReferenceTable = lowTable;


            // Both tables get exactly 12 placeholder rows, matching the fixed 12-row loop in
            // UpdateTable, which only fills or hides these rows and never adds any.
            SetItemList(highTable, 12);
            SetItemList(lowTable, 12);

            UpdatePanelName();

            BuildPopupMenu(true);
            ProcessHotkeysMenu();

            SetPanelPadding(new Padding(0));

            isInitialized = true;
            // lowTable is added before highTable so that WinForms docking places the left-docked
            // highTable first, and the fill-docked lowTable then takes the remaining width.
            Controls.Add(lowTable);
            Controls.Add(highTable);
            // ThemeChanged and Localize both write to tableColumns[1], so they run only after both
            // tables and their models exist.
            ReInitialize();
            ThemeChanged();
            Localize();

        }
#region Base.SynolioChangablePanel        
        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <returns></returns>
        public override ColumnSet GetColumns()
        {
            return selectedTable;
        }

        #endregion

        #region Base.ChangablePanel

        /// <summary>
        /// Panel header which displayed at table header
        /// </summary>
        /// <value></value>
        public override string PanelHeader
        {
            get { return Localizer.GetString("panel.Ibov"); }
        }
        #endregion
        #region CustomUserControl
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (highTable != null)
            {
                // Keeps the gainers table at half the panel width; for example, at width 801 it
                // gets 400 and lowTable fills the remaining 401.
                highTable.Width = Width / 2;
            }
        }
        #endregion
        #region Initialize

        private void SetItemList(QuickTable2 table, int count)
        {
            for (int i = 0; i < count; i++)
            {
                table.InsertItem(new QuickTableItem(new SynolioData()));
            }
        }
        #endregion

        #region Update

        /// <summary>
        /// Update cells asynchronously 
        /// </summary>
        public override void UpdateItemsAsync()
        {
            base.UpdateItemsAsync();

            // Nothing is redrawn until the cache reports it is loaded, so the tables keep their
            // previous rows.
            if (dataCache == null || !dataCache.IsLoaded())
                return;

            bool isAuction = calculateBy == CalculateBy.Auction;

            // The comparer never reports two keys as equal, so stocks with identical change
            // percents can all be added instead of throwing a duplicate-key exception.
            var sortedStocks = new SortedDictionary<double, BovespaItem>(Comparer<double>.Create((k1, k2) =>
                k1.CompareTo(k2) == 0 ? 1 : k1.CompareTo(k2)));

            foreach (BovespaItem item in dataCache.GetItems().ToList())
            {
                var changePercent = item.GetQuote().Level1.getChangePercent(settings.ChangeReference, isAuction);
                // Stocks without a change percent are left out of both tables.
                if (!changePercent.HasValue)
                {
                    continue;
                }

                var isAuctionNow = item.GetQuote().Level1.IsAuctionNow;

                if (isAuction && !isAuctionNow)
                    continue;
                if (!isAuction && isAuctionNow)
                    continue;

                sortedStocks.Add(changePercent.Value, item);
            }

            // Reversing gives descending order, so the largest gain is first. A stock at exactly 0
            // passes both filters and appears in both tables. For example, changes +2.1, +0.3, 0
            // and -0.5 give gainers 2.1, 0.3, 0 and losers -0.5, 0.
            UpdateTable(highTable, sortedStocks.Reverse().Where(kvp => kvp.Key >= 0).Select(kvp => kvp.Value).ToList(), isAuction);
            // Ascending order puts the deepest loss first. The lists may hold more than 12 stocks,
            // but UpdateTable uses only the first 12.
            UpdateTable(lowTable, sortedStocks.Where(kvp => kvp.Key <= 0).Select(kvp => kvp.Value).ToList(), isAuction);
        }


        public override void RecalculateTotal()
        {
            base.RecalculateTotal();

            highTable?.UpdateTotals(true);
            lowTable?.UpdateTotals(true);
        }
        #endregion

        #region Global events
        /// <summary>
        /// Performs themes change
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (highTable != null)
            {
                highTable.ThemeChanged();
                // Column 1 holds the change value; gainers get the theme's up colour and losers
                // the down colour.
                highTable.tableColumns[1].ValueForeColor = ThemeManager.Current2().ThemePalette.TableValueUpForeColor;
            }
            if (lowTable != null)
            {
                lowTable.ThemeChanged();
                lowTable.tableColumns[1].ValueForeColor = ThemeManager.Current2().ThemePalette.TableValueDownForeColor;
            }

        }

        /// <summary>
        /// Localizes this instance.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (highTable != null)
            {
                highTable.Localize();
                highTable.tableColumns[1].Label =
                    highTable.tableColumns[1].HeaderText =
                    Localizer.GetString("panel.synolio.changeTable.High");
                highTable.MessageText = Localizer.GetString("panel.selector.loading_data");
                // Models are reinitialized after the header text changes so the tables pick up the
                // new labels.
                highTable.ReinitModels();
            }
            if (lowTable != null)
            {
                lowTable.Localize();
                lowTable.tableColumns[1].Label =
                    lowTable.tableColumns[1].HeaderText =
                    Localizer.GetString("panel.synolio.changeTable.Low");
                lowTable.MessageText = Localizer.GetString("panel.selector.loading_data");
                lowTable.ReinitModels();
            }
        }
        #endregion
        #region Local events
        private void OnTableClicked(object sender, CancelEventArgs e)
        {
            // Records which of the two tables the user last interacted with, both for the base
            // panel and for GetColumns.
            activeTable = selectedTable = sender as QuickTable2;
        }

        #endregion

        #region Save/Load Performances
        private void LoadTablesLayout(XmlElement layoutCommon)
        {
            XmlNodeList lst;

            // Reads back what GetXmlSettingsTemplate writes: an element named after the table
            // whose first child is the table's column XML. If the element is missing, empty or its
            // first child is not an element, the table keeps its current layout.
            lst = layoutCommon.GetElementsByTagName(highTable.Name);
            if (lst != null && lst.Count > 0 && lst[0].ChildNodes.Count > 0)
            {
                XmlElement temp = lst[0].ChildNodes[0] as XmlElement;
                if (temp != null)
                    highTable.ReadColumnsXml(temp, false);
            }

            lst = layoutCommon.GetElementsByTagName(lowTable.Name);
            if (lst != null && lst.Count > 0 && lst[0].ChildNodes.Count > 0)
            {
                XmlElement temp = lst[0].ChildNodes[0] as XmlElement;
                if (temp != null)
                    lowTable.ReadColumnsXml(temp, false);
            }
        }
        #region Save Layout For Each Panel

        public override XmlElement GetXmlSettingsTemplate(bool isCommon, bool allowHidden)
        {
            var root = base.GetXmlSettingsTemplate(isCommon, allowHidden);
            var topTableElem = root.OwnerDocument.CreateElement(highTable.Name);
            topTableElem.AppendChild(highTable.CreateXmlTable(isCommon));
            root.AppendChild(topTableElem);

            var bottomTableElem = root.OwnerDocument.CreateElement(lowTable.Name);
            bottomTableElem.AppendChild(lowTable.CreateXmlTable(isCommon));
            root.AppendChild(bottomTableElem);

            return root;
        }

        /// <summary>
        /// A null element is ignored entirely, and the base settings are not applied either.
        /// </summary>
        public override void SetXmlSettingsTemplate(XmlElement element)
        {
            if (element == null)
                return;

            base.SetXmlSettingsTemplate(element);
            LoadTablesLayout(element);
        }


        #endregion

        #endregion

        #region Properties
        public override ArrayList Properties
        {
            get
            {
                // The current selection is saved here because reading the properties is followed
                // by callBack, which restores it as the active table before applying the edited
                // values.
                activeTable = savedTable = selectedTable;
                var list = base.Properties;
                list.AddRange(dataCache.GetProperties());
                return list;
            }
            set
            {
                base.Properties = value;
            }
        }

        #endregion
        #region Hotkeys Actions
        public override void callBack(ArrayList properties)
        {
            if (savedTable != null)
            {
                activeTable = savedTable;
            }
            base.callBack(properties);

            // The base panel processes the edited properties first; the cache then takes the same
            // list, mirroring how Properties appended the cache's own entries.
            dataCache.ApplyProperties(properties);
        }
        #endregion
        #region Internal
        private void UpdateTable(QuickTable2 quickTable, List<BovespaItem> sortedItems, bool isAuction)
        {
            // Row i shows the i-th stock. For example, with 5 stocks, rows 0–4 are filled and rows
            // 5–11 are hidden. Rows that are already hidden are left untouched.
            for (int i = 0; i < 12; i++)
            {
                if (i > sortedItems.Count - 1)
                {
                    if (quickTable.Rows[i].IsVisible)
                    {
                        ((ItemBase)quickTable.Rows[i].RowItem).Empty = false;
                        quickTable.Rows[i].IsVisible = false;
                    }
                    continue;
                }

                var bovespaItem = sortedItems[i];

                var modelItem = (QuickTableItem)quickTable.Rows[i].RowItem;
                modelItem.rowData.Symbol = bovespaItem.GetSymbol();
                // The change is recomputed from the live quote rather than reused from the sort
                // key, using the same reference and auction flag.
                modelItem.rowData.ChangePercent = bovespaItem.GetQuote().Level1.getChangePercent(settings.ChangeReference, isAuction);

                modelItem.Empty = true;
                quickTable.Rows[i].IsVisible = true;

                quickTable.Rows[i].updateItem(modelItem);
            }

            quickTable.RepaintTable();
        }
        #endregion
    }
}
