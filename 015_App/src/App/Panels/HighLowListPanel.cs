/*
 * Shows market high and low events in two read-only tables: new highs and high retests go in the
 * right-hand table, new lows and low retests in the left, which keeps half the panel width.
 * Messages from every HighLowbyLogic algorithm in the session's algorithm cache arrive in
 * ProcessMessage, which moves to the UI thread, takes locker and routes each accepted item into a
 * table by its event type. Exchanges seen in the data collect in highs and feed the exchange
 * selector. Changing the exchange or symbol selection runs a filter pass that drops rows which no
 * longer match. populate resubscribes and applies an exchange selection restored through callBack,
 * and layout XML keeps each table's columns under highTable and lowTable elements.
 */
using Accounts;
using AccountLookup;
using AccountSelection;
using Algorithms;
using App.HighLowList;
using ChartToolbars;
using com.TalnoNor.Trading.commons.cache.Algorithm;
using com.TalnoNor.Trading.commons.cache.Algorithm.HighLow;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Data2;
using Exchanges;
using HighLowEvents;
using Instruments2;
using QuickTableControls;
using Resources;
using SettingsStorage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using LorbeVik.Cache.Instruments;

using InstrumentDesc = Trading.Orders.IInstrument;
using IAlgorithmPanel = Algorithms.IMessageHandler;
using EventNotification = App.Alerts.AlgorithmBaseMessage;
using BusinessEventNotification = App.Alerts.AlgorithmHighLowMessage;
// The symbol lookup's instrument kinds (what SetInstrumentTypeFilter takes): the list offers shares (STOCK).
using InstrumentSortType = SymbolOptions.SymbolOptions2;
using Algorithm2 = Algorithms.AlgorithmInfo;
using AlgorithmCacheCollection = Algorithms.AlgorithmCache;

namespace App.Panels
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    [ScreenName("HighLowListPanel")]
    public partial class HighLowListPanel : ApplicationPanelBase, IAlgorithmPanel
    {
        /// <summary>
        /// Order matters here: highs and locker must exist before any message can arrive,
        /// InitializeControls must build the controls before jbInit configures the tables, and
        /// ThemeChanged and Localize must run last because they style and label those controls.
        /// </summary>
        public HighLowListPanel(global::Charting.AppContext app) : base(app)
        {
            highs = new List<string>();
            locker = new object();
            InitializeControls();
            headerButtons = HeaderButtonFlags.Settings;
            filterVisible = true;
            allowFilter = true;
            jbInit();
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Builds the three toolbar menu items with their localization keys in Tag; Localize fills
        /// in their Text later, and HighLow_Shown adds them to a table's strip. Both tables then
        /// get identical setup.
        /// </summary>
        public override void jbInit()
        {
            // RecalculateTotal does nothing while this holds MinDate.
            lastTotalCalcDateTime = Utils.MinDate;

            clearAll = new ToolStripMenuItem();
            clearAll.Tag = "panel.watchlist.menu.clearAll";
            clearAll.Click += ClearAll_Click;

            sep4 = new ToolStripMenuItem();
            sep4.Tag = "panel.menu.filter.Find";
            sep4.Click += Sep4_Click;

            colmng = new ToolStripMenuItem();
            colmng.Tag = "panel.menu.ColumnsManager";
            colmng.Click += Colmng_Click;

            // Needs tableHigh and tableLow already created by InitializeControls.
            ConfigureTable(tableHigh);
            ConfigureTable(tableLow);
        }

        /// <summary>
        /// Returns the table whose context menu opened last, as set in
        /// CurrentColumns_beforeWriteXml. It is null until a menu has opened.
        /// </summary>
        public override IQuickTableHost GetColumns()
        {
            return currentColumns;
        }

        /// <summary>
        /// A QuickTable sender becomes the current table. Colmng_Click passes the panel itself, so
        /// in that case the table chosen by the context menu stays current.
        /// </summary>
        public override void clickColumnManager(object sender, EventArgs e)
        {
            if (sender is QuickTable newColumns)
            {
                currentColumns = newColumns;
            }
            base.clickColumnManager(sender, e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Only leftPanel (the low table) is sized; highPanel is docked Fill and takes the
            // rest, so an 800-pixel panel splits 400 and 400.
            if (leftPanel != null)
            {
                leftPanel.Width = Width / 2;
            }
        }

        /// <summary>
        /// Each call starts over: the lookup is rebuilt, rows and collected exchanges are cleared,
        /// and all algorithm subscriptions are dropped before they are taken again, so repeated
        /// calls end with one subscription per algorithm.
        /// </summary>
        public override void populate()
        {
            base.populate();
            ConfigureSymbolLookup();
            clearAllItemsTables();
            UnsubscribeAlgorithms();
            if (symbolLookupExchangesBoolValueListPreselect != null)
            {
                // highs was just emptied, so the union yields the saved exchange codes taken from
                // each saved value's Value, with duplicates removed.
                highs = highs.Union(symbolLookupExchangesBoolValueListPreselect.Select((Utils.BoolValue state) => state.Value?.ToString())).ToList();
                // The saved values go into the selector first, so AddExchangesToSymbolLookup reads
                // their checked states while it rebuilds the list. The field is then set to null
                // so the saved selection is applied only once.
                exchangeComboBox.Values = symbolLookupExchangesBoolValueListPreselect;
                AddExchangesToSymbolLookup();
                symbolLookupExchangesBoolValueListPreselect = null;
            }
            SubscribeAlgorithms();
        }

        public override void destroy()
        {
            // Rows are cleared and subscriptions dropped before the base teardown runs.
            clearAllItemsTables();
            UnsubscribeAlgorithms();
            base.destroy();
        }

        private void clearAllItemsTables()
        {
            tableHigh.ResetRows();
            tableLow.ResetRows();
            // Emptying highs means the exchange list is rebuilt only from later messages or from a
            // restored selection.
            highs.Clear();
        }

        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                // Hiding the toolbar also hides toolbarPanel, which holds the exchange selector
                // and the symbol lookup.
                toolbarPanel.Visible = base.ShowToolBar = value;
            }
        }

        public override string PanelHeader => global::Charting.Localization2.Translate("Externalpanels.HighLowList.Header");

        /// <summary>
        /// Acts only when lastTotalCalcDateTime has moved off MinDate. It then resets it and forces
        /// every row in both tables to redraw under locker, so the redraw cannot interleave with
        /// the filter pass or with message inserts.
        /// </summary>
        public override void RecalculateTotal()
        {
            if (lastTotalCalcDateTime != Utils.MinDate)
            {
                lock (locker)
                {
                    lastTotalCalcDateTime = Utils.MinDate;
                    tableHigh?.UpdateAllItems(true);
                    tableLow?.UpdateAllItems(true);
                }
            }
        }

        public override void UpdateSettings(bool showLots)
        {
            // Rows are refreshed before the base call, so both tables pick up the new settings.
            tableHigh?.UpdateAllItems(true);
            tableLow?.UpdateAllItems(true);
            base.UpdateSettings(showLots);
        }


        /// <summary>
        /// This string is also the layout name that ResetToDefaults looks up.
        /// </summary>
        public override string ToString()
        {
            return "NAME_ALGORITHM_HIGH_LOW_LIST_PANEL";
        }

        /// <summary>
        /// The detached window gets 70% of the default width and 80% of the height; 1000x600
        /// becomes 700x480.
        /// </summary>
        protected override Rectangle CorrectDefaultDetachSize(Rectangle r)
        {
            r.Width = (int)(r.Width * 0.7);
            r.Height = (int)(r.Height * 0.8);
            return r;
        }

        public override void ResetToDefaults()
        {
            XmlElement common = TemplateStore.Instance.GetDefaultLayout(ToString()); // the program's template (common layout)
            XmlElement user = TemplateStore.Instance.GetAutoLayout(ToString()); // the user's template over it
            // Both layouts must exist. The common one is applied first, then the user's, so user
            // values win for panel settings and for table columns. If either is missing, no layout
            // is applied and the tables only rebuild their current columns.
            if (common != null && user != null)
            {
                base.SetXmlSettings(common);
                base.SetXmlSettings(user);
                SetXmlSettingsTables(common);
                SetXmlSettingsTables(user);
            }
            else
            {
                tableHigh.RefreshColumns(true);
                tableLow.RefreshColumns(true);
            }
        }

        /// <summary>
        /// Reads the first child element under the first highTable and lowTable elements, which is
        /// the shape GetXmlSettings writes. GetElementsByTagName searches every descendant, and a
        /// missing or empty wrapper leaves that table's columns as they were.
        /// </summary>
        private void SetXmlSettingsTables(XmlElement layoutCommon)
        {
            XmlNodeList list2 = layoutCommon.GetElementsByTagName("highTable");
            if (((list2 != null) && (list2.Count > 0)) && (list2[0].ChildNodes.Count > 0))
            {
                XmlElement element = list2[0].ChildNodes[0] as XmlElement;
                if (element != null)
                {
                    tableHigh.ReadColumns(element, false);
                }
            }
            XmlNodeList list = layoutCommon.GetElementsByTagName("lowTable");
            if (((list != null) && (list.Count > 0)) && (list[0].ChildNodes.Count > 0))
            {
                XmlElement element2 = list[0].ChildNodes[0] as XmlElement;
                if (element2 != null)
                {
                    tableLow.ReadColumns(element2, false);
                }
            }
        }

        public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            XmlElement element = base.GetXmlSettings(isCommon, allowHidden, isTemplate);
            // Each table's column XML is wrapped in its own named element and appended after the
            // base settings, so SetXmlSettingsTables can find it by tag name.
            XmlElement newChild = element.OwnerDocument.CreateElement("highTable");
            newChild.AppendChild(tableHigh.BuildXml(isCommon));
            element.AppendChild(newChild);
            XmlElement element3 = element.OwnerDocument.CreateElement("lowTable");
            element3.AppendChild(tableLow.BuildXml(isCommon));
            element.AppendChild(element3);
            return element;
        }

        public override void SetXmlSettings(XmlElement element)
        {
            // A null element is ignored, so the panel keeps its current settings.
            if (element == null)
            {
                return;
            }
            base.SetXmlSettings(element);
            SetXmlSettingsTables(element);
        }

        /// <summary>
        /// Runs on SelectionChanged of either table. Selecting in one table clears the other, so at
        /// most one high/low row is selected across the panel.
        /// </summary>
        private void Table_EventRowClicked(object sender, EventArgs e)
        {
            QuickTable table = sender as QuickTable;
            if (table == null || table.SelectedTableRows.Count == 0)
            {
                return;
            }
            if (table == tableLow)
            {
                tableHigh.ClearSelectedItems();
            }
            else
            {
                tableLow.ClearSelectedItems();
            }
            HighLowItem highLowData = table.SelectedTableRows[0].Item as HighLowItem;
            if (highLowData != null)
            {
                // When clickType is 0, a selection does not send the instrument to linked windows.
                if (clickType == 0)
                {
                    return;
                }
                InstrumentDesc instrument = highLowData.Instrument;
                // ProcessHighLowData resolves the instrument only for items with an empty
                // InstrumentId, so other rows reach here with none. For them a best-match
                // instrument is found from the tradable id and quote route, and if that fails
                // nothing is linked.
                if (instrument == null)
                {
                    instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetBestMatchNonFixedInstrumentByTradableId(highLowData.Data.TradableId, highLowData.Data.QuoteRouteId);
                }
                if (instrument == null)
                {
                    return;
                }
                // currentSymbol holds an InstrumentDescription, so it is compared with the
                // instrument's InstrumentDescription.
                if (currentSymbol == null || !currentSymbol.Equals(instrument.InstrumentDescription))
                {
                    // The link goes out only when the instrument changes, so selecting another row
                    // of the same instrument does not send it again.
                    SymbolLinking_Out(instrument.InstrumentDescription);
                }
                currentSymbol = instrument.InstrumentDescription;
            }
        }

        private void Table_ColumnVisibilityChanged(QuickTable table, int index)
        {
            // Only a column that becomes visible has its cells recomputed; hiding a column does
            // nothing here.
            if (table.tableColumns[index].Visible)
            {
                table.UpdateColumnCells(index, true);
            }
        }

        private void AddExchangesToSymbolLookup()
        {
            // This is called both from the UI thread and from populate. It posts itself to the combo
            // box's thread before touching its values, without waiting: the caller may hold locker,
            // which the filter pass at the end takes on that thread.
            if (exchangeComboBox.InvokeRequired)
            {
                exchangeComboBox.BeginInvoke(new Action(AddExchangesToSymbolLookup));
                return;
            }

            // Snapshot of the current checked state per exchange tag, so states survive the list
            // being rebuilt.
            Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
            if (exchangeComboBox.Values != null)
            {
                for (int i = 0; i < exchangeComboBox.Values.Count; i++)
                {
                    Utils.BoolValue exchange = exchangeComboBox.Values[i];
                    dictionary[exchange.Tag.ToString()] = exchange.Checked;
                }
            }

            // Sorting keeps the selector's entries in alphabetical order as new exchanges are
            // appended to highs.
            highs.Sort();
            // When every entry is checked (including an empty selector, where both counts are 0),
            // every exchange comes back checked, new ones included. Otherwise known exchanges keep
            // their state and new ones start unchecked. For example, with A checked, B unchecked
            // and highs now A,B,C, the result is A on, B off, C off; with A and B both checked,
            // all three come back on.
            bool flag = exchangeComboBox.Count == exchangeComboBox.SelectedCount;
            List<Utils.BoolValue> list = new List<Utils.BoolValue>();
            for (int j = 0; j < highs.Count; j++)
            {
                bool flag2 = flag;
                if (!flag)
                {
                    if (dictionary.TryGetValue(highs[j], out bool value))
                    {
                        flag2 = value;
                    }
                    else
                    {
                        flag2 = false;
                    }
                }
                list.Add(new Utils.BoolValue(highs[j], flag2, highs[j], null));
            }
            exchangeComboBox.Values = list;
            exchangeComboBox.RefreshButtonText();
            // Runs the filter pass straight away, so rows whose exchange is now unchecked are
            // removed.
            SymbolLookup_ItemChecked(exchangeComboBox, EventArgs.Empty);
        }

        private void ConfigureSymbolLookup()
        {
            // These lists gather, across all HighLowbyLogic algorithms, the routes and the
            // ExcludedIds values the lookup filter tests against. The lambda below captures them.
            List<int> availableRoutes = new List<int>();
            List<int> availableInstrumentGroups = new List<int>();
            try
            {
                symbolLookup.SetInstrumentTypeFilter(InstrumentSortType.STOCK);
                // If Core is null or the cache is missing, nothing is collected. The lists stay
                // empty and the filter then returns true for every instrument.
                AlgorithmCacheCollection highVolAlgorithmCacheItemCollection = (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.marketDepthCache;
                if (highVolAlgorithmCacheItemCollection != null)
                {
                    foreach (Algorithm2 cacheItem in highVolAlgorithmCacheItemCollection.GetAlgorithmsByType(AlgorithmType.HighLowbyLogic))
                    {
                        availableRoutes.AddRange(cacheItem.Routes());
                        availableInstrumentGroups.AddRange(cacheItem.ExcludedIds);
                    }
                }
                // Returns true for an instrument whose group is not among the collected ids, or
                // whose quote route is not among the collected routes. It returns false only when
                // both match.
                symbolLookup.DataProvider.ExcludeFilter = (InstrumentDesc instrument) => !availableInstrumentGroups.Contains(instrument.GroupId) || !availableRoutes.Contains(instrument.QuoteRouteId);
                symbolLookup.ResetLookup(null, true);
            }
            catch (Exception exc)
            {
                // On any failure the exception is logged and the lookup keeps whatever was applied
                // before the throw.
                Utils.LogException(exc);
            }
        }

        private void SymbolLookup_SymbolChanged(object sender)
        {
            SymbolLookup_ItemChecked();
        }

        private void SymbolLookup_ItemChecked(object sender, EventArgs e)
        {
            SymbolLookup_ItemChecked();
        }

        private void SymbolLookup_ItemChecked()
        {
            // Both tables are filtered under locker, so a pass cannot interleave with message
            // inserts or with RecalculateTotal.
            lock (locker)
            {
                SymbolLookup_ItemChecked(tableHigh);
                SymbolLookup_ItemChecked(tableLow);
            }
        }

        /// <summary>
        /// Matching rows are gathered first and removed afterwards, so removing rows cannot shift
        /// the indices while the scan runs. Rows that are not HighLowItem are kept. Removed rows
        /// are not brought back when the selection widens; only later messages add rows.
        /// </summary>
        private void SymbolLookup_ItemChecked(QuickTable table)
        {
            if (table != null)
            {
                List<ITableItem> list = new List<ITableItem>();
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    HighLowItem highLowData = table.Rows[i].Item as HighLowItem;
                    if (highLowData != null && !IsExchangeChecked(highLowData.Data))
                    {
                        list.Add(table.Rows[i].Item);
                    }
                }
                for (int j = 0; j < list.Count; j++)
                {
                    table.RemoveRow(list[j].ItemId);
                }
            }
        }
        public override ArrayList Properties
        {
            set
            {
                base.Properties = value;
            }
            get
            {
                // The current table is captured in both activeTable and tempColumns, so callBack
                // applies the edited row limit to the table the dialog was opened for.
                activeTable = tempColumns = currentColumns;
                ArrayList hashtable = base.Properties;
                PropertyItem item;
                if (activeTable != null)
                {
                    // The row-limit property is offered only once a table has been chosen through
                    // its context menu.
                    item = new PropertyItem("property.MaxRowsTable", activeTable.MaxRowCount, 0, "property.appearance");
                    item.EditorKind = (ChartStyles.PropertyEditorKind)1;
                    hashtable.Add(item);
                }
                // The exchange selection is serialized into a hidden property, so it is saved with
                // the panel's properties and returned to callBack.
                item = new PropertyItem("SelectedExchanges", SettingsSerializer.Serialize(exchangeComboBox.Values), 3, "property.hidden");
                hashtable.Add(item);
                return hashtable;
            }
        }

        public override void callBack(ArrayList properties)
        {
            // Restores the table captured when the properties were read, in case activeTable was
            // overwritten after that.
            if (tempColumns != null)
            {
                activeTable = tempColumns;
            }
            base.callBack(properties);
            if (activeTable != null)
            {
                PropertyItem item2 = PropertyItem.Find(properties, "property.MaxRowsTable");
                if (item2 != null)
                {
                    // The edited value is cast straight to int and becomes that table's row limit.
                    activeTable.MaxRowCount = (int)item2.Value;
                }
            }
            PropertyItem item3 = PropertyItem.Find(properties, "SelectedExchanges");
            if (item3 != null)
            {
                string str = item3.Value as string;
                if (str != null)
                {
                    // The selection is not applied here. It is held until populate, which applies
                    // it and clears it, and while it is held each message also rebuilds the
                    // exchange list.
                    symbolLookupExchangesBoolValueListPreselect = SettingsSerializer.Deserialize<List<Utils.BoolValue>>(str);
                }
            }
        }

        /// <summary>
        /// Subscribes the panel to each HighLowbyLogic algorithm in the cache, and the panel then
        /// receives their messages in ProcessMessage. If Core is null or the cache is missing,
        /// nothing is subscribed.
        /// </summary>
        public void SubscribeAlgorithms()
        {
            AlgorithmCacheCollection highVolAlgorithmCacheItemCollection = (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.marketDepthCache;
            if (highVolAlgorithmCacheItemCollection != null)
            {
                foreach (Algorithm2 cacheItem in highVolAlgorithmCacheItemCollection.GetAlgorithmsByType(AlgorithmType.HighLowbyLogic))
                {
                    highVolAlgorithmCacheItemCollection.Subscribe(this, cacheItem.Id);
                }
            }
        }

        /// <summary>
        /// Mirrors SubscribeAlgorithms for the same set of algorithm ids. If Core is null, nothing
        /// is unsubscribed.
        /// </summary>
        public void UnsubscribeAlgorithms()
        {
            AlgorithmCacheCollection highVolAlgorithmCacheItemCollection = (Core == null ? null : global::Charting.UserSession.Current)?.DCache?.marketDepthCache;
            if (highVolAlgorithmCacheItemCollection != null)
            {
                foreach (Algorithm2 cacheItem in highVolAlgorithmCacheItemCollection.GetAlgorithmsByType(AlgorithmType.HighLowbyLogic))
                {
                    highVolAlgorithmCacheItemCollection.Unsubscribe(this, cacheItem.Id);
                }
            }
        }

        /// <summary>
        /// Adds clear-all, find and column-manager items whenever a table's strip is shown.
        /// CurrentColumns_beforeWriteXml calls ResetItems on that strip when its menu opens.
        /// </summary>
        private void HighLow_Shown(object sender, EventArgs e)
        {
            ChartActionToolStrip toolStrip = sender as ChartActionToolStrip;
            if (toolStrip != null)
            {
                toolStrip.Items.AddRange(new ToolStripMenuItem[]
                {
                    clearAll,
                    sep4,
                    colmng
                });
            }
        }

        private void Colmng_Click(object sender, EventArgs e)
        {
            clickColumnManager(this, EventArgs.Empty);
        }

        /// <summary>
        /// The first use builds the search control for the current table inside the toolbar. Later
        /// uses point the existing control at the current table, then the find is started.
        /// </summary>
        private void Sep4_Click(object sender, EventArgs e)
        {
            if (findTarget == null)
            {
                InitializeSearchControl(currentColumns, toolbarPanel);
            }
            else
            {
                SetUpSearchControl(currentColumns, toolbarPanel, false);
            }
            clickFind(this, e);
        }

        private void ClearAll_Click(object sender, EventArgs e)
        {
            // Clears only the table whose menu was opened. The collected exchanges and the other
            // table stay as they are.
            currentColumns?.ResetRows();
        }

        /// <summary>
        /// Wired to ContextMenuOpening. The table whose menu opens becomes currentColumns, which is
        /// the table that clear-all, find, the column manager and the row-limit property then act
        /// on.
        /// </summary>
        private void CurrentColumns_beforeWriteXml(object sender, CancelEventArgs e)
        {
            currentColumns = sender as QuickTable;
            currentColumns?.toolstrip?.ResetItems();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (highLabelPanel != null)
            {
                highLabelPanel.BorderColor = AppContext2.Instance.ThemeColors.Colors.HighLowListPanel_PanelBorderColor;
            }
            if (lowLabelPanel != null)
            {
                lowLabelPanel.BorderColor = AppContext2.Instance.ThemeColors.Colors.HighLowListPanel_PanelBorderColor;
            }
            if (highLabel != null)
            {
                highLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderForeColor;
                highLabel.CustomBackColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderBackColor;
            }
            if (lowLabel != null)
            {
                lowLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderForeColor;
                lowLabel.CustomBackColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderBackColor;
            }
            // Column 3 is the price column, as the PriceHigh and PriceLow description keys in
            // Localize show. It takes the up color in the high table and the down color in the low
            // table. Both steps run only when the table's RowFilter is set.
            if (tableHigh?.RowFilter != null)
            {
                tableHigh.ThemeChanged();
                tableHigh.tableColumns[3].ForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueUpForeColor;
            }
            if (tableLow?.RowFilter != null)
            {
                tableLow.ThemeChanged();
                tableLow.tableColumns[3].ForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
            }
            if (leftPanel != null)
            {
                leftPanel.Separator.SetBackColor(AppContext2.Instance.ThemeColors.Colors.HighLowListPanel_PanelSeparatorColor);
            }
            symbolLookup?.LoadThemeResources();
        }

        public override void Localize()
        {
            base.Localize();
            if (highLabel != null)
            {
                highLabel.Text = global::Charting.Localization2.Translate("panel.watchlist.High");
            }
            if (lowLabel != null)
            {
                lowLabel.Text = global::Charting.Localization2.Translate("panel.watchlist.Low");
            }
            // The empty-table text and the column 3 description are set only when RowFilter is
            // set, the same condition ThemeChanged uses.
            if (tableHigh?.RowFilter != null)
            {
                tableHigh.EmptyText = global::Charting.Localization2.Translate("general.WaitingForData");
                tableHigh.tableColumns[3].Description = global::Charting.Localization2.Translate("Externalpanels.HighLowList.Item.PriceHigh.descr");
            }
            if (tableLow?.RowFilter != null)
            {
                tableLow.EmptyText = global::Charting.Localization2.Translate("general.WaitingForData");
                tableLow.tableColumns[3].Description = global::Charting.Localization2.Translate("Externalpanels.HighLowList.Item.PriceLow.descr");
            }
            if (clearAll != null)
            {
                clearAll.Text = global::Charting.Localization2.Translate("panel.watchlist.menu.clearAll");
            }
            if (sep4 != null)
            {
                sep4.Text = global::Charting.Localization2.Translate("panel.menu.filter.Find");
            }
            if (colmng != null)
            {
                colmng.Text = global::Charting.Localization2.Translate("panel.menu.ColumnsManager");
            }
            if (exchangeComboBox != null)
            {
                exchangeComboBox.AllItemsText = global::Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.All exchanges");
                exchangeComboBox.NoItemsText = global::Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.No exchanges");
                exchangeComboBox.ItemsCheckedText = global::Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.exchanges");
                exchangeComboBox.RefreshButtonText();
            }
        }

        /// <summary>
        /// Messages from other threads are posted to the UI thread without waiting, so the caller
        /// is not blocked. Messages that are not high/low messages are ignored.
        /// </summary>
        public void ProcessMessage(EventNotification message)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<EventNotification>(ProcessMessage), new object[]
                {
                    message
                });
                return;
            }
            BusinessEventNotification businessEventNotification = message as BusinessEventNotification;
            if (businessEventNotification == null)
            {
                return;
            }
            lock (locker)
            {
                // The exchange list is rebuilt only when a new exchange appeared or a restored
                // selection is still pending. Otherwise only rows are added.
                if (ProcessHighLowData(businessEventNotification.GetHighLowData()) || symbolLookupExchangesBoolValueListPreselect != null)
                {
                    AddExchangesToSymbolLookup();
                }
            }
        }

        /// <summary>
        /// Returns true when at least one new non-empty exchange was recorded. An exchange is
        /// recorded even when its item is then filtered out, so it still shows in the selector.
        /// Event types other than the four listed are dropped without a row.
        /// </summary>
        private bool ProcessHighLowData(List<HighLowData> highLowDataItems)
        {
            bool result = false;
            foreach (HighLowData highLowData in highLowDataItems)
            {
                if (IsHighLowList(highLowData))
                {
                    if (!string.IsNullOrEmpty(highLowData.Exchange) && !highs.Contains(highLowData.Exchange))
                    {
                        highs.Add(highLowData.Exchange);
                        result = true;
                    }
                    if (IsExchangeChecked(highLowData))
                    {
                        // The instrument is looked up only when the item has no InstrumentId;
                        // otherwise the row is built without one and Table_EventRowClicked
                        // resolves it on click.
                        InstrumentDesc instrumentDesc = string.IsNullOrEmpty(highLowData.InstrumentId) ? global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByIds(highLowData.TradableId, highLowData.QuoteRouteId) : null;
                        HighLowItem item = new HighLowItem(highLowData, instrumentDesc, Core.GetSettings()); // the row's third argument is the session's settings
                        switch (highLowData.EventType)
                        {
                            case HighLowEventType.NewHigh:
                            case HighLowEventType.HighRetest:
                                tableHigh.GetOrCreateRow(item);
                                break;
                            case HighLowEventType.NewLow:
                            case HighLowEventType.LowRetest:
                                tableLow.GetOrCreateRow(item);
                                break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// An item passes only if both tests pass. With every exchange checked the exchange test is
        /// skipped; with 3 of 5 checked, the item's Exchange must equal a checked entry's tag. With
        /// the lookup in its all-selected state the symbol test is skipped; otherwise the item's
        /// tradable id, as a string, and its quote route must both match a selected instrument.
        /// </summary>
        private bool IsExchangeChecked(HighLowData highLowData)
        {
            bool flag = true;
            if (exchangeComboBox.SelectedCount != exchangeComboBox.Count)
            {
                flag = exchangeComboBox.CheckedValues.Any((Utils.BoolValue exchange) => exchange.Tag.ToString() == highLowData.Exchange);
            }
            bool flag2 = true;
            if (!symbolLookup.IsAllSelected)
            {
                flag2 = symbolLookup.Instruments.Any((InstrumentDesc instrument) => instrument.TradableId == highLowData.TradableId.ToString() && instrument.QuoteRouteId == highLowData.QuoteRouteId);
            }
            return flag && flag2;
        }

        /// <summary>
        /// For monthly items, IsExcluded must be false for the first flag and true for the second.
        /// For other items, only IsExcluded with false is asked, and the item is accepted when it
        /// is true.
        /// </summary>
        private bool IsHighLowList(HighLowData highLowData)
        {
            ExchangeConfig exchangeConfig = global::Charting.UserSession.Current.DCache.GetExchangeConfig();
            string symbolId = highLowData.SymbolId.ToString();
            int routeId = highLowData.RouteId;
            string market = highLowData.Market;
            if (highLowData.Monthly)
            {
                return !exchangeConfig.IsExcluded(false, symbolId, routeId, market) && exchangeConfig.IsExcluded(true, symbolId, routeId, market);
            }
            return exchangeConfig.IsExcluded(false, symbolId, routeId, market);
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout with layout suspended, so docking is computed once when it resumes.
        /// WinForms docks the last-added control first, so mainPanel (Fill) is added before
        /// toolbarPanel (Top), highPanel before leftPanel, and each table before its label panel.
        /// This way every Fill control takes the space left after the Top or Left control.
        /// </summary>
        private void InitializeControls()
        {
            mainPanel = new AdvancedControls.AdvancedPanel();
            toolbarPanel = new AdvancedControls.AdvancedPanel();
            leftPanel = new AdvancedContainer();
            highPanel = new AdvancedContainer();
            lowLabelPanel = new AdvancedControls.AdvancedPanel();
            lowLabel = new AdvancedLabel();
            highLabel = new AdvancedLabel();
            highLabelPanel = new AdvancedControls.AdvancedPanel();
            tableHigh = new QuickTable();
            tableLow = new QuickTable();
            exchangeComboBox = new MultiCheckBoxSelector(null, null, null);
            symbolLookup = new AdvancedSymbolLookup(null, TradeHistory.SubscriptionFlags.HighLowList, null);

            mainPanel.SuspendLayout();
            toolbarPanel.SuspendLayout();
            leftPanel.SuspendLayout();
            highPanel.SuspendLayout();
            lowLabelPanel.SuspendLayout();
            highLabelPanel.SuspendLayout();
            SuspendLayout();

            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Name = "mainPanel";
            mainPanel.Controls.Add(highPanel);
            mainPanel.Controls.Add(leftPanel);

            toolbarPanel.Dock = DockStyle.Top;
            toolbarPanel.BorderColor = Color.Empty;
            toolbarPanel.Height = 30;
            toolbarPanel.Name = "toolbarPanel";
            toolbarPanel.Controls.Add(exchangeComboBox);
            toolbarPanel.Controls.Add(symbolLookup);

            leftPanel.Controls.Add(tableLow);
            leftPanel.Controls.Add(lowLabelPanel);
            leftPanel.Dock = DockStyle.Left;
            leftPanel.Padding = new Padding(0, 0, 1, 0);
            leftPanel.Location = new Point(0, 0);
            leftPanel.Name = "lowPanel";
            leftPanel.Size = new Size(200, 450);
            leftPanel.TabIndex = 0;

            highPanel.Controls.Add(tableHigh);
            highPanel.Controls.Add(highLabelPanel);
            highPanel.Dock = DockStyle.Fill;
            highPanel.Location = new Point(200, 0);
            highPanel.Name = "HighPanel";
            highPanel.Size = new Size(600, 450);
            highPanel.TabIndex = 1;

            lowLabelPanel.BorderColor = Color.Empty;
            lowLabelPanel.Controls.Add(lowLabel);
            lowLabelPanel.Dock = DockStyle.Top;
            lowLabelPanel.Height = 30;
            lowLabelPanel.Padding = new Padding(1, 1, 1, 0);
            lowLabelPanel.Name = "LowLabelPanel";

            highLabelPanel.BorderColor = Color.Empty;
            highLabelPanel.Controls.Add(highLabel);
            highLabelPanel.Dock = DockStyle.Top;
            highLabelPanel.Height = 30;
            highLabelPanel.Padding = new Padding(1, 1, 1, 0);
            highLabelPanel.Name = "HighLabelPanel";

            tableLow.Name = "lowTable";
            tableLow.Dock = DockStyle.Fill;

            tableHigh.Name = "highTable";
            tableHigh.Dock = DockStyle.Fill;

            lowLabel.CustomBackColor = Color.Empty;
            lowLabel.CustomForeColor = Color.Empty;
            lowLabel.CustomShadowColor = Color.Empty;
            lowLabel.Dock = DockStyle.Fill;
            lowLabel.Location = new Point(0, 0);
            lowLabel.Name = "lowLabel";
            lowLabel.ShowToolTip = false;
            lowLabel.Size = new Size(200, 30);
            lowLabel.TabIndex = 0;
            // Placeholder text that Localize replaces with the translated High or Low caption.
            lowLabel.Text = "advancedLabel1";
            lowLabel.TextAlign = ContentAlignment.MiddleLeft;
            lowLabel.TextAlignment = StringAlignment.Center;
            lowLabel.TextLineAlignment = StringAlignment.Center;

            highLabel.CustomBackColor = Color.Empty;
            highLabel.CustomForeColor = Color.Empty;
            highLabel.CustomShadowColor = Color.Empty;
            highLabel.Dock = DockStyle.Fill;
            highLabel.Location = new Point(0, 0);
            highLabel.Name = "highLabel";
            highLabel.ShowToolTip = false;
            highLabel.Size = new Size(600, 30);
            highLabel.TabIndex = 1;
            highLabel.Text = "advancedLabel2";
            highLabel.TextAlign = ContentAlignment.MiddleLeft;
            highLabel.TextAlignment = StringAlignment.Center;
            highLabel.TextLineAlignment = StringAlignment.Center;

            exchangeComboBox.AllItemsText = "All";
            exchangeComboBox.Values = null;
            exchangeComboBox.ItemsCheckedText = "Items Checked";
            exchangeComboBox.Name = "exchangeComboBox";
            exchangeComboBox.NoItemsText = "None";
            exchangeComboBox.Size = new Size(200, 25);
            exchangeComboBox.Location = new Point(155, 0);
            // Changing the exchange selection runs the filter pass on both tables.
            exchangeComboBox.ValueSelectionChanged += new EventHandler(SymbolLookup_ItemChecked);

            symbolLookup.Location = new Point(0, 0);
            symbolLookup.MaximumSize = new Size(150, 25);
            symbolLookup.Size = new Size(150, 25);
            symbolLookup.IsListModeEnabled = true;
            symbolLookup.SearchOnType = true;
            symbolLookup.SearchOnItem = true;
            symbolLookup.Name = "symbolsLookup";
            symbolLookup.SymbolChanged += new ScreenEventHandler(SymbolLookup_SymbolChanged);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            // The form is not top-level, so it can be hosted inside another container.
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Controls.Add(mainPanel);
            Controls.Add(toolbarPanel);
            Name = "HighLowListPanel";
            Text = "HighLowListPanel";
            StartPosition = FormStartPosition.CenterScreen;

            lowLabelPanel.ResumeLayout(false);
            highLabelPanel.ResumeLayout(false);
            leftPanel.ResumeLayout(false);
            highPanel.ResumeLayout(false);
            toolbarPanel.ResumeLayout(false);
            mainPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        private void ConfigureTable(QuickTable table)
        {
            // Binds the table to an empty HighLowItem, which supplies its columns and binds the
            // panel as owner. The row limit of 100 set below is the default that the MaxRowsTable
            // property can change.
            table.BindTable(new HighLowItem(null, null, null), this);
            table.IsReadOnly = true;
            table.AllowSorting = false;
            table.AllowTotal = false;
            table.DisplayMode = TableSelectionMode.FullRow;
            table.MaxRowCount = 100;
            table.Mode = QuickTableMode.Simple;
            table.ShowMenuButton = true;
            // Opening a table's context menu makes that table current before any menu item acts.
            table.ContextMenuOpening = new CancelEventHandler(CurrentColumns_beforeWriteXml);
            table.toolstrip = new ChartActionToolStrip();
            table.toolstrip.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            table.toolstrip.Shown += new EventHandler(HighLow_Shown);
            table.SelectionChanged += new EventHandler(Table_EventRowClicked);
            table.ColumnVisibleChanged += new ColumnEventHandler(Table_ColumnVisibilityChanged);
        }

        private IContainer components = null;
        private AdvancedControls.AdvancedPanel mainPanel;
        private AdvancedControls.AdvancedPanel toolbarPanel;
        private MultiCheckBoxSelector exchangeComboBox;
        private QuickTable tableHigh;
        private QuickTable tableLow;
        private AdvancedSymbolLookup symbolLookup;
        private AdvancedContainer leftPanel;
        private AdvancedContainer highPanel;
        private AdvancedControls.AdvancedPanel lowLabelPanel;
        private AdvancedLabel lowLabel;
        private AdvancedControls.AdvancedPanel highLabelPanel;
        private AdvancedLabel highLabel;
        private ToolStripMenuItem clearAll;
        private ToolStripMenuItem sep4;
        private ToolStripMenuItem colmng;
        /// <summary>
        /// Exchange codes seen in messages or restored from a saved selection. It is the source of
        /// the selector's entries and is sorted when they are rebuilt.
        /// </summary>
        private List<string> highs;
        /// <summary>
        /// Guards the tables during message inserts, filter passes and RecalculateTotal.
        /// </summary>
        private object locker;
        private DateTime lastTotalCalcDateTime;
        /// <summary>
        /// Exchange selection restored by callBack and not yet applied. It is non-null only until
        /// the next populate.
        /// </summary>
        private List<Utils.BoolValue> symbolLookupExchangesBoolValueListPreselect;
        /// <summary>
        /// The table chosen by the last context menu; the menu commands act on it.
        /// </summary>
        private QuickTable currentColumns;
        private QuickTable tempColumns;
        private QuickTable activeTable;
        /// <summary>
        /// The last instrument sent to linked windows, used to skip sending the same one again.
        /// </summary>
        private InstrumentDescription currentSymbol;
    }
}
