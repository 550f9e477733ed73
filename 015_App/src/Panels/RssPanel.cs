/*
 * Shows RSS news items in a sortable, filterable table, for the feeds checked in a checked-list
 * button on the panel's toolbar. UpdateRSSSources fills that list from the feed cache with every
 * in-use feed checked, and comboBox2ChangeChekedItems turns each change of the checked set into a
 * needUpdateFeeds flag. RecalculateTotal then either starts a FeedLoader because of that flag or
 * reloads once 60 seconds have passed. RSSDataProcessed merges the loaded items into the table and
 * recolours items that appear again. The checked feed ids are saved through Properties and
 * restored through callBack, and RssItem maps one SyndicationItem onto the table's seven columns.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System;
using System.Security.Principal;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ServiceModel.Syndication;
using System.Text;
using AccountLookup;
using QuickTables;
using HotKeys;
using AccountsPanel;
using Contracts;
using AppSettings;
using Localization;
using Calendar;
using Serialization2;
using Ui3;
using AppContext = AppContext2.AppContext;

namespace Panels
{
    [ControlName("RssPanel")]
    public partial class RssPanel : ApplicationPanel
    {
        /// <summary>
        /// The setter shows or hides the search panel, then passes that panel to SetUpSearchControl
        /// only while the toolbar is shown and passes null otherwise.
        /// </summary>
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                this.panel.Visible = base.ShowToolBar = value;
                SetUpSearchControl(null, ShowToolBar ? this.panel : null, false);
            }
        }

        /// <summary>
        /// The getter collects the Tag of every checked entry, which UpdateRSSSources sets to the
        /// feed id, so the set holds feed ids rather than display text; it is empty when no list
        /// exists yet.
        /// </summary>
        private HashSet<string> defaultRssSourcesToCheck
        {
            get
            {
                HashSet<string> res = new HashSet<string>();
                if (comboBoxAdv2.Values != null)
                {
                    foreach (BoolValue bv in comboBoxAdv2.Values)
                    {
                        if (bv.Checked)
                        {
                            res.Add((string)bv.Tag);
                        }
                    }
                }
                return res;
            }
            set
            {
                // Restoring is dropped, not deferred, when the table or the list is not built yet,
                // so callBack must run after both exist for saved choices to apply.
                if (value == null || comboBoxAdv2 == null || comboBoxAdv2.Values == null || SelectionState == null)
                {
                    return;
                }
                foreach (BoolValue bv in comboBoxAdv2.Values)
                {
                    string feedName = (string)bv.Tag;
                    // Entries whose id is missing from the set are unchecked, so an empty set
                    // leaves every feed unchecked.
                    bv.Checked = value.Contains(feedName);
                }
                // Recomputing the selection here is what sets needUpdateFeeds, so restored choices
                // trigger a reload on the next RecalculateTotal.
                comboBox2ChangeChekedItems();
                comboBoxAdv2.UpdateText();
            }
        }

        /// <summary>
        /// Builds the toolbar strip holding the feed list; changing its value opens the RSS
        /// property page, and each change of its checked items goes to comboBox2ChangeChekedItems.
        /// </summary>
        private void InitializeSearchControl()
        {
            comboBoxAdv2 = new CheckedListButton(null, null, new EventHandler(program_ComboBoxValueChanged));
            comboBoxAdv2.Size = new Size(200, 21);
            comboBoxAdv2.Dock = DockStyle.Left;

            this.panel = new Panel();
            this.panel.Size = new Size(200, 24);
            this.panel.Dock = DockStyle.Top;
            // Keeps the panel's existing padding and adds 3 pixels below it.
            this.panel.Padding = new Padding(this.panel.Padding.Left, this.panel.Padding.Top, this.panel.Padding.Right, this.panel.Padding.Bottom+3);
            // The base search setup receives the panel before the feed list is added to it, so the
            // list is docked into an already prepared panel.
            base.InitializeSearchControl(null, this.panel);
            this.panel.Controls.Add(comboBoxAdv2);
            this.Controls.Add(this.panel);
            comboBoxAdv2.SelectionChanged += comboBox2ChangeChekedItems;
        }

        /// <summary>
        /// Creates the news table and seeds its column setup with an RssItem that wraps an empty
        /// SyndicationItem and an empty feed name.
        /// </summary>
        private void InitializeQuickTable()
        {
            SelectionState = new QuickTable2();
            SelectionState.InitializeColumns(new RssItem(new SyndicationItem(), string.Empty), this);
            SelectionState.Dock = DockStyle.Fill;
            this.Controls.Add(SelectionState);
            SelectionState.AllowSorting = true;
            SelectionState.AllowColumnsReorder = true;
            SelectionState.ShowHorizontalLines = true;
            SelectionState.FrozenColumnCount = 0;
            SelectionState.MultiSelect = false;
            SelectionState.AllowFilter = true;
            SelectionState.AllowColumnsHiding = true;
            SelectionState.AllowTotal = false;
            // A double click and the "view" menu item both open the selected article through
            // OpenArticleUrlOnSite.
            SelectionState.MouseDoubleClick += OnQuickTableDoubleClick;
            SelectionState.CellClicked += quickTable_CellClicked;
            SelectionState.AmountFormatter = new QuickTable2.AmountFormatterHandler(SetAmountText);
            SelectionState.PopupMenu = toolStrip;
        }

        /// <summary>
        /// Builds three views of the checked entries: Tag values (feed ids), Value values (source
        /// strings) and (source, id) pairs for the loader. Both old lists are compared with the new
        /// ones as sets, so order does not matter. For example, ids {a,b} becoming {b,a} changes
        /// nothing, while {a,b} becoming {a} marks the feeds for reloading. The load itself is left
        /// to RecalculateTotal.
        /// </summary>
        void comboBox2ChangeChekedItems()
        {
            SelectionState.beginUpdateTable();
            // The button is enabled whenever the list has at least one entry, whatever is checked.
            bool isUncheckedAll = comboBoxAdv2.TotalCount > 0;
            comboBoxAdv2.SetButtonEnabled(isUncheckedAll);

            List<string> selectedFeedsFiltered = new List<string>();
            List<string> selectedFeedsRaw = new List<string>();
            List<KeyValuePair<string, string>> sourceLinkMap = new List<KeyValuePair<string, string>>();
            foreach (BoolValue bv in comboBoxAdv2.CheckedValues)
            {
                selectedFeedsFiltered.Add(bv.Tag as string);
                selectedFeedsRaw.Add(bv.Value as string);
                sourceLinkMap.Add(new KeyValuePair<string, string>(bv.Value as string, bv.Tag as string));
            }

            var prevSources = new HashSet<string>(rssSources);
            var newSources = new HashSet<string>(selectedFeedsFiltered);
            var prevSelectedValues = new HashSet<string>(rssSourceUIValues);
            var newSelectedValues = new HashSet<string>(selectedFeedsRaw);
            if (!prevSources.SetEquals(newSources) || !prevSelectedValues.SetEquals(newSelectedValues))
            {
                // Stored from hash sets, so duplicates are dropped and order is not kept; the link
                // map, by contrast, keeps every checked pair in list order.
                rssSources = new List<string>(newSources);
                rssSourceUIValues = new List<string>(newSelectedValues);
                rssSourceLinkMap = sourceLinkMap;
                needUpdateFeeds = true;
            }
        }

        /// <summary>
        /// Rebuilds the feed list from the cache. Only feeds whose IsUse() is true are listed, and
        /// each is checked again, so earlier unchecking is lost. Errors are printed and the list
        /// may stay partly filled.
        /// </summary>
        private void UpdateRSSSources()
        {
            try
            {
                if (comboBoxAdv2.Values == null)
                {
                    comboBoxAdv2.Values = new List<BoolValue>();
                }
                IList<BoolValue> bvList = comboBoxAdv2.Values;
                // Cleared in place because bvList is the control's own list instance.
                bvList.Clear();

                var feedList = AppContext.CurrentUser().GetTradeCache().GetRssFeedCache().GetAllFeeds();
                foreach (IListEntry feedItem in feedList)
                {
                    if (feedItem.IsUse())
                    {
                        BoolValue bv = new BoolValue();
                        bv.Checked = true;
                        bv.Value = feedItem.GetSource();
                        bv.Tag = feedItem.GetFeedId();
                        bvList.Add(bv);
                    }
                }
                comboBoxAdv2.UpdateText();
                comboBox2ChangeChekedItems();
            }
            catch (Exception e)
            {
                Utils.PrintError(e);
            }
        }

        /// <summary>
        /// Any loader still held is cancelled before a new FeedLoader is created with the current
        /// (source, id) pairs. The download indicator shown here is hidden in the finally block of
        /// RSSDataProcessed.
        /// </summary>
        private void UpdateRSSItemsAll()
        {
            if (rssItemProcessor != null)
            {
                rssItemProcessor.Cancel();
            }
            rssItemDownlStatus.ShowIndicateDownload();
            rssItemProcessor = new FeedLoader(rssSourceLinkMap, new FeedLoader.FeedsLoadedHandler(RSSDataProcessed));
        }

        /// <summary>
        /// Merges the loaded items into the table, using each result's key as the RSS feed column
        /// text. An item with an Id that is already in the table is not added again. The first time
        /// it reappears, it is marked processed and painted with oldItemBackColor. An item without
        /// an Id never matches and is added as a new row on every load. A null table or a null
        /// result returns early, but the finally block still hides the indicator.
        /// </summary>
        private void RSSDataProcessed(List<KeyValuePair<string, List<SyndicationItem>>> feeds)
        {
            try
            {
                if (SelectionState == null)
                {
                    return;
                }
                if (feeds == null)
                {
                    return;
                }

                SelectionState.beginUpdateTable();
                foreach (KeyValuePair<string, List<SyndicationItem>> feedResult in feeds)
                {
                    foreach (SyndicationItem item in feedResult.Value)
                    {
                        TreeRow currItemRow = null;
                        if (item.Id != null)
                        {
                            currItemRow = SelectionState.findRowByKey(item.Id);
                        }
                        if (currItemRow == null)
                        {
                            TreeRow tableRow = SelectionState.addRow(new RssItem(item, feedResult.Key));
                            // -1 applies cell formatting to every column of the new row.
                            TradeColucumnSettingsChanged(-1, tableRow);
                        }
                        else
                        {
                            RssItem rssItemQuick = currItemRow.Data as RssItem;
                            // Only the first repeat changes the row; later loads of the same item
                            // leave it as it is.
                            if (!rssItemQuick.IsProcessed)
                            {
                                rssItemQuick.IsProcessed = true;
                                currItemRow.BackColour = oldItemBackColor;
                                currItemRow.RefreshAllCells(currItemRow.Data);
                            }
                            
                        }
                    }
                }

                // Totals are recalculated before the table is redrawn once for the whole batch.
                SelectionState.RecalculateOrdersSizeTotal(null);
                SelectionState.updateTable();
            }
            catch (Exception e)
            {
                Utils.PrintError(e);
            }
            finally
            {
                rssItemDownlStatus.HideIndicateDownload();
            }
        }

        /// <summary>
        /// Adds the single "view" item; Name and Tag both carry the localisation key so that
        /// preparePopup can find the item by that id.
        /// </summary>
        private void CreateRSSItemsMenu()
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem(Localizer.Get("panel.News.menu.view"));
            menuItem.Click += OpenRSSOnSiteClick;
            menuItem.Name = "panel.News.menu.view";
            menuItem.Tag = "panel.News.menu.view";
            toolStrip.Items.Add(menuItem);
            BuildPopupMenu(true);
        }

        public override void preparePopup()
        {
            base.preparePopup();
            ToolStripMenuItem menuView = GetMenuCommandById("panel.News.menu.view");
            if (menuView != null)
            {
                // Enabled as soon as the table has any row, not by selection; OpenArticleUrlOnSite
                // itself returns when nothing is selected.
                menuView.Enabled = SelectionState != null && SelectionState.RowManager != null && SelectionState.RowManager.Count > 0;
            }
        }

        private void OpenRSSOnSiteClick(object sender, EventArgs e)
        {
            OpenArticleUrlOnSite();
        }

        private void OnQuickTableDoubleClick(object sender, MouseEventArgs e)
        {
            OpenArticleUrlOnSite();
        }

        /// <summary>
        /// Only column 6, the link column in RssItem.getValue, reacts to clicks. The row is taken
        /// from m_tableBeforeFilter at rowIndex, and the cell text is split on commas so that each
        /// link opens separately.
        /// </summary>
        private void quickTable_CellClicked(QuickTable2 table, int columnIndex, int rowIndex)
        {
            if (columnIndex != 6)
            {
                return;
            }
            try
            {
                RssItem currItem = table.m_tableBeforeFilter[rowIndex].Data as RssItem;
                if (currItem != null && columnIndex == 6)
                {
                    object value;
                    string url = currItem.getColumnLabel(columnIndex, out value);
                    if (!string.IsNullOrEmpty(url))
                    {
                        string[] links = url.Split(',');
                        foreach (string link in links)
                        {
                            BrowserPanel.OpenUrl(link);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.PrintError(ex, "RssPanel::quickTable_CellClicked");
            }
        }

        /// <summary>
        /// Applies per-cell formatting to a row. An index of -1 or one outside the column range
        /// covers all columns, for example 0 to Count-1, while 6 covers only column 6. Only column
        /// 6 gets a format, with underline on hover and a mouse type.
        /// </summary>
        private void TradeColucumnSettingsChanged(int indexColumn, TreeRow row)
        {
            if (SelectionState == null || row == null || !(row.Data is RssItem))
            {
                return;
            }

            int startIndex = 0;
            int endIndex = SelectionState.tableColumns.Count - 1;
            if (indexColumn >= 0 && indexColumn < SelectionState.tableColumns.Count)
            {
                startIndex = endIndex = indexColumn;
            }

            for (int i = startIndex; i <= endIndex; i++)
            {
                CellFormat bc = null;
                bool hideAfterFilter = true;
                switch (i)
                {
                    case 6:
                        bc = new CellFormat();
                        bc.MouseType = 51;
                        bc.UnderlineOnHover = true;
                        hideAfterFilter = true;
                        break;
                }
                if (bc != null)
                {
                    // hideAfterFilter is true at this point, so the link cell's HideAfterFilter
                    // becomes false.
                    row.ColumnsData[i].HideAfterFilter = !hideAfterFilter;
                    row.ColumnsData[i].ColumnSetting = bc;
                }
            }
        }

        /// <summary>
        /// Any value change of the feed list opens the RSS node of the properties window instead of
        /// filtering directly.
        /// </summary>
        private void program_ComboBoxValueChanged(object sender, EventArgs e)
        {
            ActionDispatcher.PropertyNode = "property.Rss";
            ActionDispatcher.ShowProperties();
        }

        /// <summary>
        /// Uses only the first selected row and opens each of its links that has an absolute URI;
        /// relative links are skipped.
        /// </summary>
        void OpenArticleUrlOnSite()
        {
            List<TreeRow> rows = SelectionState.SelectedRows;
            if (rows == null || rows.Count == 0)
            {
                return;
            }

            Collection<SyndicationLink> links = (rows[0].Data as RssItem).FeedItem.Links;
            if (links != null)
            {
                foreach (SyndicationLink currLink in links)
                {
                    if (currLink.Uri.IsAbsoluteUri)
                    {
                        BrowserPanel.OpenUrl(currLink.Uri.AbsoluteUri);
                    }
                }
            }
        }

        /// <summary>
        /// Without a table, the base settings update is skipped as well.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            if (SelectionState == null)
            {
                return;
            }
            SelectionState.UpdateSettings(false);
            base.UpdateSettings(showLots);
        }

        /// <summary>
        /// Drives all reloading. A pending theme change first repaints processed rows. A changed
        /// feed selection then reloads at once and restarts the timer. Otherwise a reload happens
        /// only when no loader exists or the held one is not started, and more than 60 seconds have
        /// passed since the last check. For example, 59 seconds after the last check nothing
        /// happens, and at 61 seconds a load starts.
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            if (refreshColors && SelectionState != null)
            {
                refreshColors = false;
                foreach (TreeRow ptr in SelectionState.m_tableBeforeFilter)
                {
                    if ((ptr.Data as RssItem).IsProcessed)
                    {
                        ptr.BackColour = oldItemBackColor;
                        ptr.RefreshAllCells(ptr.Data);
                    }
                }
                SelectionState.updateTable();
            }
            if (needUpdateFeeds)
            {
                needUpdateFeeds = false;
                lastCheckDate = Utils.GetCurrentDate();
                UpdateRSSItemsAll();
            }
            else
            {
                // IsStarted being true keeps a second load from starting while one runs.
                if (rssItemProcessor == null || !rssItemProcessor.IsStarted)
                {
                    DateTime currTime = Utils.GetCurrentDate();
                    if (currTime - lastCheckDate > TimeSpan.FromMilliseconds(60000))
                    {
                        lastCheckDate = currTime;
                        UpdateRSSItemsAll();
                    }
                }
            }
        }

        /// <summary>
        /// The table's no-data text is set only when the feed list exists, because of the early
        /// return above.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (comboBoxAdv2 == null)
            {
                return;
            }
            comboBoxAdv2.AllLabel = Localizer.Get("panel.Rss.AllSources");
            comboBoxAdv2.NoneLabel = Localizer.Get("panel.Rss.NoneSources");
            comboBoxAdv2.CheckedItemsLabel = Localizer.Get("panel.Rss.FeedsChecked");
            comboBoxAdv2.UpdateText();
            SelectionState.textNoData = Localizer.Get("panel.Rss.NoDataToDisplay");
        }

        /// <summary>
        /// Only stores the new colour; the repaint of processed rows waits for the next
        /// RecalculateTotal.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            oldItemBackColor = ThemeManager.Current2().ThemePalette.QuickTable_OldItemBackColor;
            refreshColors = true;
        }

        public override string PanelHeader
        {
            get
            {
                return Localizer.Get("panel.Rss");
            }
        }

        /// <summary>
        /// The copy gets this panel's XmlSettings and replays its Properties through callBack, so
        /// the checked feed ids carry over.
        /// </summary>
        public override ApplicationPanel CreateCopy()
        {
            RssPanel newPanel = PanelFactory.WindowManager.CreateRssPanel(true);
            newPanel.XmlSettings = this.XmlSettings;
            newPanel.callBack(this.Properties);
            return newPanel;
        }

        public override string ToString()
        {
            return "RSS_PANEL";
        }

        /// <summary>
        /// Unhooks the table's mouse handlers and disposes the download indicator before the base
        /// teardown.
        /// </summary>
        public override void destroy()
        {
            if (SelectionState != null)
            {
                SelectionState.MouseDoubleClick -= OnQuickTableDoubleClick;
                SelectionState.CellClicked -= quickTable_CellClicked;
            }
            if (rssItemDownlStatus != null)
            {
                rssItemDownlStatus.Dispose();
            }
            rssItemDownlStatus = null;
            base.destroy();
        }

        /// <summary>
        /// Adds the checked feed ids, serialized, under a hidden property so that callBack and
        /// CreateCopy can restore them.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList props = base.Properties;
                props.Add(new DynProperty("defaultRssSourcesToCheck", Serializer.Serialize(defaultRssSourcesToCheck), 3, "property.hidden"));
                return props;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            DynProperty sources = DynProperty.FindProperty(properties, "defaultRssSourcesToCheck");
            if (sources != null)
            {
                // Assigning goes through the setter, which rechecks the list and sets up a reload.
                defaultRssSourcesToCheck = Serializer.Deserialize<HashSet<string>>((string)sources.Value);
            }
        }

        /// <summary>
        /// Cancels any running loader, unregisters UpdateRSSSources from the feed cache, and
        /// detaches the table's handlers and menu before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (rssItemProcessor != null)
            {
                rssItemProcessor.Cancel();
                rssItemProcessor = null;
            }
            AppContext.CurrentUser().GetTradeCache().GetRssFeedCache().RemoveChangeListener(new ActionCallback(UpdateRSSSources));
            comboBoxAdv2.SelectionChanged -= comboBox2ChangeChekedItems;
            toolStrip.Items.Clear();
            SelectionState.MouseDoubleClick -= OnQuickTableDoubleClick;
            SelectionState.AmountFormatter = null;
            SelectionState.PopupMenu = null;
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "RssPanel";
        }
    }

    public partial class RssItem : ItemBase, IQuickTableItem, IDisposable
    {
        /// <summary>
        /// Each instance takes the next value of the static counter as its fallback id, so the
        /// first item gets "0" and the next "1"; the trade cache goes to ItemBase.
        /// </summary>
        public RssItem(SyndicationItem item, string rssFeedName) : base(AppContext.CurrentUser().GetTradeCache())
        {
            private_itemId = (base_itemId++).ToString();
            FeedItem = item;
            feedName = rssFeedName;
        }

        /// <summary>
        /// Only the constructor and Dispose assign this; after Dispose it is null.
        /// </summary>
        public SyndicationItem FeedItem
        {
            get
            {
                return LocalRssItem;
            }
            private set
            {
                LocalRssItem = value;
            }
        }

        /// <summary>
        /// Set by RSSDataProcessed when an item appears in a later load, and read by
        /// RecalculateTotal to repaint those rows.
        /// </summary>
        public bool IsProcessed
        {
            get
            {
                return localIsViewed;
            }
            set
            {
                localIsViewed = value;
            }
        }

        /// <summary>
        /// Chooses an id in this order: the counter id when FeedItem is null, then a non-empty
        /// SyndicationItem.Id, then the decimal hash of the title followed by the hash of the first
        /// absolute link. With neither of the last two, the result is an empty string.
        /// </summary>
        public string ItemId
        {
            get
            {
                if (FeedItem == null)
                {
                    return private_itemId;
                }
                // The builder is static and shared by all items, so it is cleared before each use.
                id.Remove(0, id.Length);
                if (!string.IsNullOrEmpty(FeedItem.Id))
                {
                    return FeedItem.Id;
                }
                if (FeedItem.Title != null && FeedItem.Title.Text != null)
                {
                    id.Append(FeedItem.Title.Text.GetHashCode());
                }
                if (FeedItem.Links != null && FeedItem.Links.Count > 0 && FeedItem.Links[0].Uri.IsAbsoluteUri) 
                {
                    id.Append(FeedItem.Links[0].Uri.AbsoluteUri.GetHashCode());
                }
                return id.ToString();
            }
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            return value.ToString();
        }

        /// <summary>
        /// Maps columns 0 to 6: publish date formatted from UTC with the user's DCache setting,
        /// feed name, source feed title, item title, summary, categories and links. Any other index
        /// gives null.
        /// </summary>
        public Object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return DateFormatter.Format(FeedItem.PublishDate.UtcDateTime, AppContext.CurrentUser().Settings.DCache);
                case 1:
                    return feedName;
                case 2:
                    if (FeedItem.SourceFeed == null || FeedItem.SourceFeed.Title == null || FeedItem.SourceFeed.Title.Text == null)
                    {
                        return string.Empty;
                    }
                    return FeedItem.SourceFeed.Title.Text;
                case 3:
                    return FeedItem.Title.Text;
                case 4:
                    if (FeedItem.Summary != null && FeedItem.Summary.Text != null)
                    {
                        // "\r\n" is replaced before "\n" so that Windows line breaks become one
                        // space: "a\r\nb" gives "a b" instead of "a\r b".
                        return FeedItem.Summary.Text.Replace("\r\n", " ").Replace("\n", " ").Trim();
                    }
                    else
                    {
                        return string.Empty;
                    }
                case 5:
                    return GetCategoryString();
                case 6:
                    return GetArticleUrlsString();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads the shared static column array without a range check.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        public Account GetCurrentAccount()
        {
            return null;
        }

        public Instrument2 GetCurrentInstrument()
        {
            return null;
        }

        public void Dispose()
        {
            FeedItem = null;
        }

        /// <summary>
        /// Only the date column compares as DateTime; every other column uses the base comparison
        /// type.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex == 0)
            {
                return QuickTableComparingType.DateTime;
            }
            return base.GetDataType(columnIndex);
        }

        /// <summary>
        /// Joins category names with ", " and then cuts the trailing separator, so ["fx","rates"]
        /// gives "fx, rates". The early return for an empty list keeps Remove from being asked for
        /// a negative start.
        /// </summary>
        private string GetCategoryString()
        {
            StringBuilder sb = new StringBuilder();
            if (FeedItem.Categories == null || FeedItem.Categories.Count == 0)
            {
                return string.Empty;
            }
            foreach (SyndicationCategory category in FeedItem.Categories)
            {
                sb.Append(category.Name).Append(", ");
            }
            return sb.Remove(sb.Length - 2, 2).ToString();
        }

        /// <summary>
        /// Same join as the categories, using each link's Uri text; the panel splits this text on
        /// commas again when the link cell is clicked.
        /// </summary>
        private string GetArticleUrlsString()
        {
            StringBuilder sb = new StringBuilder();
            if (FeedItem.Links == null || FeedItem.Links.Count == 0)
            {
                return string.Empty;
            }
            foreach (SyndicationLink currLink in FeedItem.Links)
            {
                sb.Append(currLink.Uri).Append(", ");
            }
            return sb.Remove(sb.Length - 2, 2).ToString();
        }

        /// <summary>
        /// Resets the id counter, creates the shared id builder and defines the seven columns in
        /// the order getValue uses.
        /// </summary>
        static RssItem()
        {
            base_itemId = 0;
            id = new StringBuilder();
            columns = new ColumnParams[]
            {
                new ColumnParams("panel.Rss.QuickTable.Column.Received", 100, ColumnAlignment.Right, false, true, false, false, false, 0, 30, ColumnFormat.None, true),
                new ColumnParams("panel.Rss.QuickTable.Column.RssFeed", 100, ColumnAlignment.Left, false, false, true, false, false, 0, 30, ColumnFormat.None, true),
                new ColumnParams("panel.Rss.QuickTable.Column.Source", 100, ColumnAlignment.Left, false, true, true, false, false, 0, 30, ColumnFormat.None, true),
                new ColumnParams("panel.Rss.QuickTable.Column.Subject", 100, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnFormat.None, true),
                new ColumnParams("panel.Rss.QuickTable.Column.Content", 100, ColumnAlignment.Left, false, false, false, false, false, 0, 30, ColumnFormat.None, true),
                new ColumnParams("panel.Rss.QuickTable.Column.Category", 100, ColumnAlignment.Left, false, false, true, false, false, 0, 30, ColumnFormat.None, true),
                new ColumnParams("panel.Rss.QuickTable.Column.Link", 100, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnFormat.None, true)
            };
        }
    }
}
