/*
 * Shows a one-row vertical table with two figures read from the Bovespa data cache: the Selic cash
 * value and the rolling points. The constructor places a single SynolioAdditionalResultItem, built
 * over a result record, in the data provider's Data and then configures the QuickTable2 grid. Each
 * UpdateItemsAsync refills the record from the cache and redraws the grid. The provider turns a
 * key such as "0" into that column's label through GetLabelByKey. BuildColumnItems makes one
 * provider item per column while keeping any colors already cached, and ReInitialize rebuilds
 * these items on the UI thread.
 */
using com.TalnoNor.Trading.controls.cache;
using App.Assets;
using HotKeys;
using QuickTables;
using System.Collections.Generic;
using System.Windows.Forms;

namespace App.ResultPanels
{
    /// <summary>
    /// Header panel showing the Synolio fair-value extra results as one vertical two-column table fed
    /// from the Bovespa data cache.
    /// </summary>
    public class SynolioResultPanel : VerticalApplicationPanel
    {
        #region members
        /// <summary>
        /// Record handed to the single row item and refilled from the cache by UpdateItemsAsync.
        /// </summary>
        private SynolioResultData _SynolioAdditionalResultTableItem;
        private AccountDetailsRow _detailsRow;
        /// <summary>
        /// Can be null; UpdateItemsAsync then leaves the record unchanged, while Properties and
        /// callBack use it directly.
        /// </summary>
        private BovespaDataCache bovespaDataCache;
        #endregion

        #region constructor
        public SynolioResultPanel(AppContext baseApplication, SessionSettings sett, BovespaDataCache bovespaDataCache) : base(baseApplication, sett)
        {
            _SynolioAdditionalResultTableItem = new SynolioResultData();
            _detailsRow = new AccountDetailsRow();

            this.FeatureFlags = baseApplication;
            this.settings = sett;
            this.bovespaDataCache = bovespaDataCache;

            TopLevel = false;
            Dock = System.Windows.Forms.DockStyle.Top;
            this.Height = 75;

            SupportsLinking = IsInvertedMode = HideNotUsedColorsOnSettings = false;

            IsFromTemplate = false;
            IsFloating = false;
            IsMaximized = false;

            Visible = true;

            LastStoredConfigIsDirty = true;

            //! Avoid form buttons 
            FormBorderStyle = FormBorderStyle.None;
            // Must run before ReInitialize and before any label or key lookup, because GetLabel
            // and GetVisibleColumnKeys read dataProvider.Data as a list of this item type and use
            // its first element; dataProvider must already exist at this point.
            _InitialiseTheVerticalPanel();

            SelectionState = new QuickTable2();
            // The code below sets alignments on tableColumns 0 and 1, so the grid set up from the
            // details row must have at least two columns.
            SelectionState.Initialize(_detailsRow, null);
            SelectionState.Location = new System.Drawing.Point(0, 0);
            SelectionState.Dock = System.Windows.Forms.DockStyle.Fill;

            SelectionState.UseSingleHeader = false;
            SelectionState.UseHeader = false;
            SelectionState.AutomaticItemSize = true;
            SelectionState.HeaderVisible = true;
            SelectionState.ShowRowHeaders = false;
            SelectionState.RowsPerItem = 2;
            SelectionState.SortedColumnIndex = 3;
            SelectionState.UpdateInThread = true;
            SelectionState.AllowTotal = false;
            SelectionState.ContextMenuList = toolStrip;

            SelectionState.LastRowRecordHasTotalColor = false;
            SelectionState.AllowColumnResize = true;
            SelectionState.GroupMode = GridGroupMode.Flat;

            SelectionState.tableColumns[0].Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            SelectionState.tableColumns[1].Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            SelectionState.FillLastColumn = true;
            SelectionState.AutoResizeColumns = true;
            SelectionState.RowSelectionMode = QuickTables.SelectionMode.None;
            UpdatePanelName();

            BuildPopupMenu(true);
            ProcessHotkeysMenu();

            CanShowInformationCenter(new System.Windows.Forms.Padding(0));
            IgnorePrintLastGlobalConfigCall = true;

            this.Controls.Add(SelectionState);

            // Builds the provider's column items and refreshes the table once the grid is part of
            // Controls; Localize then sets the header texts.
            ReInitialize();

            ThemeChanged();
            Localize();
        }
        #endregion
        #region Get Data Overrides
        public override void UpdateItemsAsync()
        {
            // The base update runs first; the cache values are then copied into the record and
            // UpdateData redraws the grid.
            base.UpdateItemsAsync();
            // Without a cache the record keeps its previous values and the grid is not asked to
            // redraw.
            if (bovespaDataCache == null) return;
            _SynolioAdditionalResultTableItem.CashSelicYear = bovespaDataCache.getPelaSelic();
            _SynolioAdditionalResultTableItem.Future = bovespaDataCache.getPontoRolagem();    //! "Future"

            SelectionState.UpdateData();
        }
        #endregion

        #region initializers
        void _InitialiseTheVerticalPanel()
        {
            List<SynolioAdditionalResultItem> columnsList = new List<SynolioAdditionalResultItem>();
            // Exactly one row item is created, so every column label is read from index 0 of this
            // list.
            columnsList.Add(new SynolioAdditionalResultItem(_SynolioAdditionalResultTableItem));

            dataProvider.Data = columnsList;
        }
        #endregion


        public override void ReInitialize()
        {
            // When called from another thread, the work is queued on the control's thread with
            // BeginInvoke and this call returns at once, before the rebuild has run.
            if (InvokeRequired)
            {
                BeginInvoke(new Localization.ActionCallback(
                    ReInitialize));
                return;
            }

            base.ReInitialize();
            // Passing the provider in lets BuildColumnItems keep the colors already stored in its
            // CachedItems.
            dataProvider.CachedItems = BuildColumnItems(dataProvider, settings);
            dataProvider.DataProvider(dataProvider, settings);
            RefreshTable();
        }

        public override string PanelHeader
        {
            get
            {
                return Localization.Localizer.GetString("panel.synolio.resultTable.Name");
            }
        }

        public override void InitializeDataProvider()
        {
            dataProvider = new VerticalPanelDataProvider2(settings);

            // CachedItems here is whatever the new provider starts with, so columns get the
            // default theme colors unless it already holds items.
            dataProvider.CachedItems = BuildColumnItems(dataProvider, settings);

            // Callbacks the provider uses: the text for a key, the list of visible keys, clearing
            // the data, and a per-settings item list that is always empty here.
            dataProvider.GetText = GetLabelByKey;
            dataProvider.GetItemIds = GetVisibleColumnKeys;
            dataProvider.CleanUp = ClearItems;
            dataProvider.GetItemsSettings = EmptyColumnItems;
        }


        // GetText
        public string GetLabelByKey(string key, VerticalPanelDataProvider2 provider = null, SessionSettings settings = null)
        {
            object value;
            // The provider and settings arguments are ignored; the lookup goes through this
            // panel's own dataProvider, and the raw value is discarded.
            return GetLabel(key, dataProvider, out value).ToString();
        }

        public static List<VerticalPanelDataProviderItem> BuildColumnItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            List<VerticalPanelDataProviderItem> items = new List<VerticalPanelDataProviderItem>();
            SynolioAdditionalResultItem SynolioAdditionalResultTableItem = new SynolioAdditionalResultItem();
            for (int i = 0; i < SynolioAdditionalResultTableItem.ColumnCount(); i++)
            {
                // Looks up an already cached item for this column by its id string; with no cache,
                // or an empty one, this is null and the defaults below apply.
                VerticalPanelDataProviderItem _localVerticalPanelDataProviderItem = VerticalPanelDataProvider.CachedItems == null || VerticalPanelDataProvider.CachedItems.Count == 0 ? null : VerticalPanelDataProvider.CachedItems.Find(m => m.Id == i.ToString());

                ColumnParams getColumnParams = SynolioAdditionalResultTableItem.GetColumnParams(i);

                System.Drawing.Color headerForeColor = System.Drawing.Color.Empty;
                System.Drawing.Color valueForeColor = System.Drawing.Color.Empty;

                // Only the first column gets theme colors by default; the second starts with
                // Color.Empty for both header and value.
                if (i == 0)
                {
                    headerForeColor = ThemeManager.Current2().ThemePalette.SynolioResultControl_GreenItemColor;
                    valueForeColor = ThemeManager.Current2().ThemePalette.SynolioResultControl_YellowItemColor;
                }
                
                // Example with two columns and no cache: items "0" and "1" get SortIndex 0 and 1,
                // are visible unless their ColumnParams mark them hidden, and only "0" carries the
                // green header and yellow value colors. A cached item overrides all four colors
                // for its column.
                items.Add(new VerticalPanelDataProviderItem()
                {
                    id = i.ToString(), 
                    Hidden = getColumnParams.Hidden, 
                    visible = !getColumnParams.Hidden, 
                    localizationKey = getColumnParams.Name, 
                    SortIndex = i,
                    ValueBackColor = _localVerticalPanelDataProviderItem == null ? System.Drawing.Color.Empty : _localVerticalPanelDataProviderItem.ValueBackColor,
                    ValueForeColor = _localVerticalPanelDataProviderItem == null ? valueForeColor : _localVerticalPanelDataProviderItem.ValueForeColor,
                    HeaderBackColor = _localVerticalPanelDataProviderItem == null ? System.Drawing.Color.Empty : _localVerticalPanelDataProviderItem.HeaderBackColor,
                    HeaderForeColor = _localVerticalPanelDataProviderItem == null ? headerForeColor : _localVerticalPanelDataProviderItem.HeaderForeColor
                });
            }

            // SortIndex equals the loop index, so this leaves the order 0, 1 unchanged.
            items.Sort((a, b) =>
            {
                return a.SortIndex.CompareTo(b.SortIndex);
            });

            return items;
        }

        /// <summary>
        /// Returns a new empty list on every call.
        /// </summary>
        public static List<VerticalPanelDataProviderItem> EmptyColumnItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            return new List<VerticalPanelDataProviderItem>();
        }

        private static string GetLabel(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider, out object value)
        {
            // value stays null when the lookup fails.
            value = null;
            try
            {
                List<SynolioAdditionalResultItem> dataList = VerticalPanelDataProvider.Data as List<SynolioAdditionalResultItem>;
                // The key is the column index as text. A non-numeric key, a missing or empty list,
                // or any exception from getColumnLabel ends in the handler, which logs the error
                // and returns an empty string.
                int i = int.Parse(key);

                return dataList[0].getColumnLabel(i, out value);

            }
            catch(System.Exception e)
            {
                com.TalnoNor.Trading.util.Utils.printError(e);
            }

            return "";
        }

        public static List<string> GetVisibleColumnKeys(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            // The as-cast yields null when Data is not a list of these items, which gives an empty
            // key list; a list that does exist must hold at least one item.
            List<SynolioAdditionalResultItem> dataList = VerticalPanelDataProvider.Data as List<SynolioAdditionalResultItem>;
            List<string> itemList = new List<string>();
            if (dataList == null) return itemList;

            // Keys are the visible column indexes as strings, for example "0" and "1" when neither
            // column is hidden.
            foreach (int i in GetVisibleColumnIndexes(dataList[0]))
            {
                itemList.Add(i.ToString());
            }

            return itemList;
        }

        public static List<int> GetVisibleColumnIndexes(SynolioAdditionalResultItem SynolioAdditionalResultTableItem)
        {
            List<int> _itemsToDisplayIndex = new List<int>();
            // A null item gives no columns.
            if (SynolioAdditionalResultTableItem == null) return _itemsToDisplayIndex;

            for (int i = 0; i < SynolioAdditionalResultTableItem.ColumnCount(); i++)
            {
                if (!SynolioAdditionalResultTableItem.GetColumnParams(i).Hidden)
                {
                    _itemsToDisplayIndex.Add(i);
                }
            }

            return _itemsToDisplayIndex;
        }

        public static List<string> GetVisibleColumnLocalizationKeys(SynolioAdditionalResultItem SynolioAdditionalResultTableItem)
        {
            List<string> _itemsToDisplayId = new List<string>();
            foreach (int i in GetVisibleColumnIndexes(SynolioAdditionalResultTableItem))
            {
                string localizationKey = SynolioAdditionalResultTableItem.GetColumnParams(i).Name;
                // Keys the localizer flags as development-only are left out, so this can return
                // fewer keys than GetVisibleColumnIndexes returns indexes.
                if (!Localization.Localizer.IsKeyForDevelop(localizationKey))
                {
                    _itemsToDisplayId.Add(localizationKey);
                }
            }

            return _itemsToDisplayId;
        }

        public static void ClearItems(VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
            List<SynolioAdditionalResultItem> dataList = VerticalPanelDataProvider.Data as List<SynolioAdditionalResultItem>;
            // The list is emptied in place and stays the provider's Data; a Data value that is not
            // such a list is left untouched.
            if(dataList != null)
                dataList.Clear();
        }

        public override void Localize()
        {
            base.Localize();
            // Headers use their own localization keys, separate from the ColumnParams names the
            // rows are labelled with; HeaderText and headerStr both get the same text.
            if (SelectionState != null)
            {
                SelectionState.tableColumns[0].HeaderText = SelectionState.tableColumns[0].headerStr = Localization.Localizer.GetString("panel.synolio.additionalResultTable.CashSelicYear");
                SelectionState.tableColumns[1].HeaderText = SelectionState.tableColumns[1].headerStr = Localization.Localizer.GetString("panel.synolio.additionalResultTable.Future");
            }
        }

        public override System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList arrayList = base.Properties;
                // The cache's properties are appended after the panel's own, and callBack below
                // passes the edited list to the base first and then to the cache.
                arrayList.AddRange(bovespaDataCache.GetProperties());

                return arrayList;
            }
        }

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);
            bovespaDataCache.callBack(properties);
        }
    }
}
