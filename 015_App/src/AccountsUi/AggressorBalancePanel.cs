/*
 * Shows, for the selected instrument, per-broker aggressor statistics in four tabbed tables
 * (buyers, sellers, balance, total), a grid of value bars for checked brokers, and a time-history
 * chart. Choosing a symbol or period schedules a reload. RecalculateTotal later starts LoadHistory
 * on a pool thread, which fetches the history one day per request into the dispatcher. Live quotes
 * that arrive during the load wait in pendingQuotes and are replayed afterwards. After that, live
 * quotes feed the dispatcher and set dirty flags, which RecalculateTotal consumes on every second
 * call to refresh the tables, bars and chart. Checking a broker row colors it, adds its bars and
 * chart series, and shows the lower panes.
 */
using AccountLookup;
using AccountsPanel;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.Charts;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using CoreTypes;
using HistoryCharts;
using HotKeys;
using Localization;
using OrderEntry;
using Panels;
using QuickTables;
using LorbeVik.Cache.Instruments;
using WidgetKit;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace AccountsUi
{
    [ControlName("AggressorBalancePanel")]
    public partial class AggressorBalancePanel : ApplicationPanel
    {
        /// <summary>
        /// Showing or hiding the toolbar changes the space left for the collapsible blocks, so
        /// their content is resized. The current tab's search control is moved into searchHost when
        /// the toolbar is shown, and detached (given a null host) when it is hidden.
        /// </summary>
        public override bool ShowToolBar
        {
            get => base.ShowToolBar;
            set
            {
                ((System.Windows.Forms.Control)toolbarPanel).Visible = base.ShowToolBar = value;
                ResizeBlocks();

                var currentPanel = tabStrip.SelectedTabItem.AttachedControl as QuickTable2;
                SetUpSearchControl(currentPanel, ShowToolBar ? searchHost : null, false);
            }
        }

        /// <summary>
        /// The getter adds one wrapper element per table (buyersTable, sellersTable, balanceTable,
        /// totalTable), each holding that table's layout XML. Any exception is swallowed, so the
        /// result may carry only the wrappers appended before the failure. The setter reads the
        /// same wrappers back and takes the first child of each as the table's XML. A wrapper that
        /// is absent leaves that table's layout unchanged.
        /// </summary>
        public override System.Xml.XmlElement XmlSettings
        {
            get
            {
                var result = base.XmlSettings;
                try
                {
                    System.Xml.XmlElement buyers = XmlDocumentFactory.Document.CreateElement("buyersTable");
                    buyers.AppendChild(buyersTable.TableXml);
                    result.AppendChild(buyers);

                    System.Xml.XmlElement sellers = XmlDocumentFactory.Document.CreateElement("sellersTable");
                    sellers.AppendChild(sellersTable.TableXml);
                    result.AppendChild(sellers);

                    System.Xml.XmlElement balance = XmlDocumentFactory.Document.CreateElement("balanceTable");
                    balance.AppendChild(balanceTable.TableXml);
                    result.AppendChild(balance);

                    System.Xml.XmlElement total = XmlDocumentFactory.Document.CreateElement("totalTable");
                    total.AppendChild(totalTable.TableXml);
                    result.AppendChild(total);
                }
                catch { }

                return result;
            }
            set
            {
                base.XmlSettings = value;
                // Wrappers are matched by name among the direct children in any order. A repeated
                // name is applied again, so the last one wins.
                for (int xr = 0; xr < value.ChildNodes.Count; xr++)
                {
                    if (value.ChildNodes[xr].NodeType == System.Xml.XmlNodeType.Element && value.ChildNodes[xr].Name == "buyersTable")
                    {
                        buyersTable.TableXml = (value.ChildNodes[xr] as System.Xml.XmlElement).ChildNodes[0] as System.Xml.XmlElement;
                    }
                    if (value.ChildNodes[xr].NodeType == System.Xml.XmlNodeType.Element && value.ChildNodes[xr].Name == "sellersTable")
                    {
                        sellersTable.TableXml = (value.ChildNodes[xr] as System.Xml.XmlElement).ChildNodes[0] as System.Xml.XmlElement;
                    }
                    if (value.ChildNodes[xr].NodeType == System.Xml.XmlNodeType.Element && value.ChildNodes[xr].Name == "balanceTable")
                    {
                        balanceTable.TableXml = (value.ChildNodes[xr] as System.Xml.XmlElement).ChildNodes[0] as System.Xml.XmlElement;
                    }
                    if (value.ChildNodes[xr].NodeType == System.Xml.XmlNodeType.Element && value.ChildNodes[xr].Name == "totalTable")
                    {
                        totalTable.TableXml = (value.ChildNodes[xr] as System.Xml.XmlElement).ChildNodes[0] as System.Xml.XmlElement;
                    }
                }
            }
        }


        /// <summary>
        /// Builds the whole control tree in code. A top toolbar holds the symbol lookup, period
        /// selector and search host. Below it, an outer split has the table block in its first pane
        /// and, in its second, an inner split with the bars block over the chart block. The closing
        /// Localize and ThemeChanged calls style every control, so they must come after all
        /// controls exist.
        /// </summary>
        public AggressorBalancePanel(AppContext2.AppContext application, bool satelite) : base(application, satelite)
        {
            pendingQuotes = new ConcurrentQueue<QuoteMessage>();
            // colorPool starts from the current theme's broker colors and hands out one color per
            // checked broker. selectedBrokers is keyed by broker name, not by id.
            includedTrades = IncludedTrades.All; selectedBrokers = new ConcurrentDictionary<string, ColorAndHistoryPair>(); dispatcher = new AggressorBalanceDispatcher(); colorPool = new BrokerColorPool(AppContext2.ThemeManager.Current2().BrokerColors);
            // barRowCount starts at 1 because row 0 of the bars grid holds the four column header
            // labels. tickCounter paces the refresh in RecalculateTotal.
            SupportsLinking = true; SupportsToolbar = true; tickCounter = 0; barRowCount = 1;

            containerPanel = new AdvancedPanel();
            containerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            Controls.Add(containerPanel);

            toolbarPanel = new AdvancedPanel();
            toolbarPanel.Dock = System.Windows.Forms.DockStyle.Top;
            toolbarPanel.Height = 26;
            Controls.Add(toolbarPanel);

            // The lookup searches instruments. Its SymbolSelected event drives OnSymbolSelected,
            // which clears the display and schedules the reload for a new symbol.
            symbolLookup = new AdvancedSymbolLookup(InstrumentProvider.Create(SymbolSearch.SearchMode.Instruments, null), FeatureFlags.FunctionAccess);
            symbolLookup.SymbolSelected += OnSymbolSelected;
            symbolLookup.SetBounds(0, 0, 150, 21);
            toolbarPanel.Controls.Add(symbolLookup);

            searchHost = new System.Windows.Forms.Panel();
            searchHost.Size = new System.Drawing.Size(22, 22);
            searchHost.AutoSize = true;
            // Placed at the toolbar's right edge and anchored right so it follows resizing. The
            // search control for the current tab is hosted here.
            searchHost.Location = new System.Drawing.Point(toolbarPanel.Width - searchHost.Width, 0);
            searchHost.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            toolbarPanel.Controls.Add(searchHost);

            dataPanel = new AdvancedPanel();

            dataPanel.Size = new System.Drawing.Size(620, 500);
            dataPanel.Padding = new Padding(0, 5, 0, 5);

            buyersLabel = new AdvancedLabel();
            buyersLabel.TextAlign = ContentAlignment.MiddleCenter;
            buyersLabel.Dock = DockStyle.Top;
            buyersLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            sellersLabel = new AdvancedLabel();
            sellersLabel.TextAlign = ContentAlignment.MiddleCenter;
            sellersLabel.Dock = DockStyle.Top;
            sellersLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            balanceLabel = new AdvancedLabel();
            balanceLabel.TextAlign = ContentAlignment.MiddleCenter;
            balanceLabel.Dock = DockStyle.Top;
            balanceLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            totalLabel = new AdvancedLabel();
            totalLabel.TextAlign = ContentAlignment.MiddleCenter;
            totalLabel.Dock = DockStyle.Top;
            totalLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            diagramsPanel = new AdvancedPanel();
            diagramsPanel.Size = new System.Drawing.Size(620, 145);

            // A four-column grid at 25 percent each. Column 0 is buyers, 1 sellers, 2 balance and
            // 3 total, matching the order of the labels added to row 0 and of the bars
            // AddBrokerBars appends.
            barsTable = new BalanceBarsLayout();
            barsTable.AutoSize = true;
            barsTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            barsTable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            barsTable.Width = Width - 89;
            barsTable.ColumnCount = 4;
            barsTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            barsTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            barsTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            barsTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            diagramsPanel.Controls.Add(barsTable);
            barsTable.Controls.Add(buyersLabel, 0, 0);
            barsTable.Controls.Add(sellersLabel, 1, 0);
            barsTable.Controls.Add(balanceLabel, 2, 0);
            barsTable.Controls.Add(totalLabel, 3, 0);

            AdvancedPanel evolutionPanel = new AdvancedPanel();
            evolutionPanel.Size = new System.Drawing.Size(620, 169);

            historyChart = new BrokerHistoryChart();
            historyChart.Dock = System.Windows.Forms.DockStyle.Fill;
            evolutionPanel.Controls.Add(historyChart);

            // All four tables share this location and size, so they sit on top of each other.
            // Example: with dataPanel at 620 by 500 and bottom padding 5, size is 610 by 467.
            Point point = new Point(5, 28);
            Size size = new Size(dataPanel.Width - point.X * 2, dataPanel.Height - point.Y - dataPanel.Padding.Bottom);

            // Each table is initialized with an empty BrokerStatisticItem and this panel. Column 0
            // is the check box that toggles a broker, columns 4 and 5 are right aligned, and
            // sorting starts on column 2. The buyers table keeps the default sort direction, while
            // the other three set SortDescending.
            buyersTable = new QuickTable2();
            buyersTable.Name = "Buyer";
            buyersTable.Initialize(new BrokerStatisticItem(string.Empty, null, null), this);
            buyersTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            buyersTable.Location = point;
            buyersTable.Size = size;
            buyersTable.Visible = false;
            buyersTable.HostToolStrip = toolStrip;
            buyersTable.AutoSizeColumns = true;
            buyersTable.AllowSort = true;
            buyersTable.AllowColumnMove = true;
            buyersTable.AllowTotal = true;
            buyersTable.SortedColumnIndex = 2;
            buyersTable.tableColumns[4].RightAligned = true;
            buyersTable.tableColumns[5].RightAligned = true;
            buyersTable.tableColumns[0].CheckBoxColumn = true;
            // AfterEdit routes check-box edits to OnTableCellEdited. The drag events forward
            // dropped items to the window manager.
            buyersTable.AfterEdit += OnTableCellEdited;
            buyersTable.ShowFilterRow = false;
            buyersTable.AcceptsDrop = true;
            buyersTable.DragEnter += OnDragEnter;
            buyersTable.DragDrop += OnDragDrop;
            dataPanel.Controls.Add(buyersTable);

            sellersTable = new QuickTable2();
            sellersTable.Name = "Seller";
            sellersTable.Initialize(new BrokerStatisticItem(string.Empty, null, null), this);
            sellersTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            sellersTable.Location = point;
            sellersTable.Size = size;
            sellersTable.Visible = false;
            sellersTable.HostToolStrip = toolStrip;
            sellersTable.AutoSizeColumns = true;
            sellersTable.AllowSort = true;
            sellersTable.AllowColumnMove = true;
            sellersTable.AllowTotal = true;
            sellersTable.SortDescending = true;
            sellersTable.tableColumns[4].RightAligned = true;
            sellersTable.tableColumns[5].RightAligned = true;
            sellersTable.AfterEdit += OnTableCellEdited;
            sellersTable.tableColumns[0].CheckBoxColumn = true;
            sellersTable.ShowFilterRow = false;
            sellersTable.SortedColumnIndex = 2;
            sellersTable.AcceptsDrop = true;
            sellersTable.DragEnter += OnDragEnter;
            sellersTable.DragDrop += OnDragDrop;
            dataPanel.Controls.Add(sellersTable);

            balanceTable = new QuickTable2();
            balanceTable.Name = "Balance";
            balanceTable.Initialize(new BrokerStatisticItem(string.Empty, null, null), this);
            balanceTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            balanceTable.Location = point;
            balanceTable.Size = size;
            balanceTable.Visible = false;
            balanceTable.HostToolStrip = toolStrip;
            balanceTable.AutoSizeColumns = true;
            balanceTable.AllowSort = true;
            balanceTable.AllowColumnMove = true;
            balanceTable.AllowTotal = true;
            balanceTable.SortDescending = true;
            balanceTable.tableColumns[4].RightAligned = true;
            balanceTable.tableColumns[5].RightAligned = true;
            balanceTable.AfterEdit += OnTableCellEdited;
            balanceTable.tableColumns[0].CheckBoxColumn = true;
            balanceTable.ShowFilterRow = false;
            balanceTable.SortedColumnIndex = 2;
            balanceTable.AcceptsDrop = true;
            balanceTable.DragEnter += OnDragEnter;
            balanceTable.DragDrop += OnDragDrop;
            dataPanel.Controls.Add(balanceTable);

            // Configured like the other three tables, except that column 5 is hidden.
            totalTable = new QuickTable2();
            totalTable.Name = "Total";
            totalTable.Initialize(new BrokerStatisticItem(string.Empty, null, null), this);
            totalTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            totalTable.Location = point;
            totalTable.Size = size;
            totalTable.Visible = false;
            totalTable.HostToolStrip = toolStrip;
            totalTable.AutoSizeColumns = true;
            totalTable.AllowSort = true;
            totalTable.AllowColumnMove = true;
            totalTable.AllowTotal = true;
            totalTable.SortDescending = true;
            totalTable.tableColumns[4].RightAligned = true;
            totalTable.tableColumns[5].RightAligned = true;
            totalTable.tableColumns[5].Hidden = true;
            totalTable.AfterEdit += OnTableCellEdited;
            totalTable.tableColumns[0].CheckBoxColumn = true;
            totalTable.ShowFilterRow = false;
            totalTable.SortedColumnIndex = 2;
            totalTable.AcceptsDrop = true;
            totalTable.DragEnter += OnDragEnter;
            totalTable.DragDrop += OnDragDrop;
            dataPanel.Controls.Add(totalTable);

            // The overlay is started and stopped by LoadHistory, re-themed in ThemeChanged and
            // disposed in destroy.
            loadingOverlay = new Overlays.LoadingOverlay(this);

            tabStrip = new AdvancedTabStrip();
            tabStrip.Dock = System.Windows.Forms.DockStyle.Top;
            tabStrip.Location = new System.Drawing.Point(5, 5);
            tabStrip.Name = "tabStrip";
            tabStrip.SelectedTabItem = null;
            tabStrip.ShowTooltips = false;
            tabStrip.Size = new System.Drawing.Size(1161, 25);
            tabStrip.TabIndex = 0;
            tabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.NormalDocumentWindow;
            tabStrip.addButton.Visible = false;
            // Switching tabs makes the attached table the SelectionState, moves the search control
            // onto it when one exists, and refreshes that table's view. The null check covers a
            // tab change raised before InitializeSearchControl has run, such as the initial
            // selection below.
            tabStrip.SelectedTabChanged += (ev) =>
            {
                this.SelectionState = ev.TabItem.AttachedControl as QuickTable2;
                if( this.SearchControl != null ) SetUpSearchControl( SelectionState, searchHost, false );
                SelectionState.RefreshView();
            };
            dataPanel.Controls.Add(tabStrip);

            buyersTab = new AdvancedTabItem("Buyers");
            buyersTab.AllowClose = false;
            buyersTab.AttachedControl = buyersTable;
            tabStrip.TabItems.Add(buyersTab);

            sellersTab = new AdvancedTabItem("Sellers");
            sellersTab.AllowClose = false;
            sellersTab.AttachedControl = sellersTable;
            tabStrip.TabItems.Add(sellersTab);

            balanceTab = new AdvancedTabItem("Balance");
            balanceTab.AllowClose = false;
            balanceTab.AttachedControl = balanceTable;
            tabStrip.TabItems.Add(balanceTab);

            totalTab = new AdvancedTabItem("Total");
            totalTab.AllowClose = false;
            totalTab.AttachedControl = totalTable;
            tabStrip.TabItems.Add(totalTab);

            // The first tab is selected before the search control is created.
            // InitializeSearchControl therefore starts with no target table, and later tab changes
            // attach it.
            tabStrip.SelectedTabIndex = 0;
            InitializeSearchControl( null, searchHost );

            SearchControl.Padding = new System.Windows.Forms.Padding( 0, 0, 0, 0 );

            CreatePeriodSelector();
            BuildPopupMenu(false);

            // Each block is built with 25, the same value the collapse handlers use as the
            // collapsed height and the splitter restore code uses as the minimum pane size.
            dataBlock = new CollapsiblePanel(dataPanel, new System.Windows.Forms.Panel(), 25);
            dataBlock.CollapseState_Changed += OnDataBlockCollapseChanged;
            dataBlock.Dock = System.Windows.Forms.DockStyle.Fill;

            diagramsBlock = new CollapsiblePanel(diagramsPanel, new System.Windows.Forms.Panel(), 25);
            diagramsBlock.Dock = System.Windows.Forms.DockStyle.Fill;
            diagramsBlock.CollapseState_Changed += OnDiagramsBlockCollapseChanged;

            evolutionBlock = new CollapsiblePanel(evolutionPanel, new System.Windows.Forms.Panel(), 25);
            evolutionBlock.Dock = System.Windows.Forms.DockStyle.Fill;
            evolutionBlock.CollapseState_Changed += OnEvolutionBlockCollapseChanged;

            // innerSplit stacks the bars block above the chart block, and outerSplit stacks the
            // table block above innerSplit. Both splits share the same hover, paint, focus and
            // move handlers.
            innerSplit = new System.Windows.Forms.SplitContainer();
            innerSplit.Dock = System.Windows.Forms.DockStyle.Fill;
            innerSplit.SplitterWidth = 4;
            innerSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
            innerSplit.Panel1.Controls.Add(diagramsBlock);
            innerSplit.Panel2.Controls.Add(evolutionBlock);
            innerSplit.SplitterMoved += OnSplitterMoved;
            innerSplit.Paint += OnSplitterPaint;
            innerSplit.MouseEnter += OnSplitterMouseEnter;
            innerSplit.MouseLeave += OnSplitterMouseLeave;
            innerSplit.GotFocus += OnSplitterGotFocus;

            outerSplit = new System.Windows.Forms.SplitContainer();
            outerSplit.SplitterWidth = 4;
            outerSplit.Dock = System.Windows.Forms.DockStyle.Fill;
            outerSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
            outerSplit.Panel1.Controls.Add(dataBlock);
            outerSplit.SplitterMoved += OnSplitterMoved;
            outerSplit.GotFocus += OnSplitterGotFocus;
            outerSplit.Paint += OnSplitterPaint;
            outerSplit.MouseEnter += OnSplitterMouseEnter;
            outerSplit.MouseLeave += OnSplitterMouseLeave;
            outerSplit.Panel2.Controls.Add(innerSplit);
            containerPanel.Controls.Add(outerSplit);

            ProcessHotkeysMenu();

            // The lower panes are hidden once the control loads. They come back after a history
            // load, or as soon as a broker is checked.
            Load += OnLoad;
            // A splitter distance of -1 means no saved position. The restore methods then use 30
            // percent of the container height instead.
            splitter1Distance = -1; splitter2Distance = -1; dataCollapsed = false; diagramsCollapsed = false; evolutionCollapsed = false;

            Localize();
            ThemeChanged();
        }

        /// <summary>
        /// Only edits in column 0, the check-box column, act. They flip the broker's checked state
        /// across all four tables. Any exception is shown as a notification instead of propagating
        /// out of the grid event.
        /// </summary>
        private void OnTableCellEdited(object sender, GridItem item, int index, object value, int comboIndex)
        {
            try
            {
                if (index == 0)
                {
                    ToggleBroker(item);
                }
            }
            catch (Exception ex)
            {
                Utils.Notify(ex.Message);
            }
        }

        /// <summary>
        /// While the mouse is over a movable splitter, its strip is filled with the theme hover
        /// color across the panel width. Hover is recognized by comparing splitter rectangles, not
        /// references. Every movable splitter also gets the dragger image near the middle, shifted
        /// 5 pixels left. Example: panel width 600 and image width 20 put the image at x 285. A
        /// fixed splitter, as set when a block collapses, gets neither.
        /// </summary>
        private void OnSplitterPaint(object sender, PaintEventArgs e)
        {
            var senderSplit = sender as System.Windows.Forms.SplitContainer;
            if (senderSplit != null)
            {
                if (hoveredSplit != null && hoveredSplit.SplitterRectangle == senderSplit.SplitterRectangle && !senderSplit.IsSplitterFixed)
                    e.Graphics.FillRectangle(AppContext2.ThemeManager.Current2().ThemePalette.SplitterHoverColorBrush, 0, senderSplit.SplitterDistance,
                            this.Width, senderSplit.SplitterWidth);
                if (!senderSplit.IsSplitterFixed) e.Graphics.DrawImage(draggerImage, this.Width / 2 - draggerImage.Width / 2 - 5, senderSplit.SplitterDistance);
            }            
        }

        /// <summary>
        /// Mouse enter and leave record which split is hovered and invalidate it, so
        /// OnSplitterPaint redraws it with or without the highlight.
        /// </summary>
        private void OnSplitterMouseLeave(object sender, EventArgs e)
        {
            hoveredSplit = null;
            ((SplitContainer)sender).Invalidate();
        }

        private void OnSplitterMouseEnter(object sender, EventArgs e)
        {
            hoveredSplit = ((SplitContainer)sender);
            ((SplitContainer)sender).Invalidate();
        }

        /// <summary>
        /// Focus given to a splitter is moved straight to containerPanel, so the splitter itself
        /// does not keep keyboard focus.
        /// </summary>
        private void OnSplitterGotFocus(object sender, EventArgs e)
        {
            containerPanel.Select();
        }

        #region [    DragDrop / DragEnter    ]

        /// <summary>
        /// A dropped string is wrapped in a one-item array, while an object array is passed as is.
        /// String data is checked first here, the reverse of OnDragEnter. Nothing happens when no
        /// window manager is set or the data is null.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(string)))
            {
                object dataDrop = e.Data.GetData(typeof(string));
                if (dataDrop != null)
                {
                    if (PanelFactory.WindowManager != null)
                    {
                        PanelFactory.WindowManager.HandleDrop(this, new object[] { dataDrop });
                    }
                }
            }
            else if (e.Data.GetDataPresent(typeof(object[])))
            {
                object[] dataDrop = (object[])e.Data.GetData(typeof(object[]));
                if (dataDrop != null)
                {
                    if (PanelFactory.WindowManager != null)
                    {
                        PanelFactory.WindowManager.HandleDrop(this, dataDrop);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first dropped item decides, because both branches of the check return. The
        /// effect is Copy when that item's exact runtime type is listed in singleTypes, and None
        /// otherwise. isSingleType becomes false on a match, and false leads to Copy. Subclasses do
        /// not match. An empty array, or data in neither format, gives None.
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            object[] dataDrop = null;
            if (e.Data.GetDataPresent(typeof(object[])))
            {
                dataDrop = (object[])e.Data.GetData(typeof(object[]));
            }
            else if (e.Data.GetDataPresent(typeof(string)))
            {
                dataDrop = new object[] { e.Data.GetData(typeof(string)) };
            }

            if (dataDrop != null)
            {
                foreach (var data in dataDrop)
                {
                    bool isSingleType = true;
                    foreach (var type in singleTypes)
                    {
                        if (data.GetType() == type)
                        {
                            isSingleType = false;
                        }
                    }
                    if (isSingleType)
                    {
                        e.Effect = System.Windows.Forms.DragDropEffects.None;
                        return;
                    }
                    else
                    {
                        e.Effect = System.Windows.Forms.DragDropEffects.Copy;
                        return;
                    }
                }
            }
            e.Effect = System.Windows.Forms.DragDropEffects.None;
        }
        #endregion

        #region [    Событие CallHistoryQuote   ]
        /// <summary>
        /// Until a history load completes, live quotes are only queued. LoadHistory later replays
        /// just the queued quotes newer than the last history trade it processed. Quotes no newer
        /// than the loaded history are dropped rather than added a second time.
        /// </summary>
        public override void newQuote(QuoteMessage message)
        {

            if (!historyLoaded)
            {
                pendingQuotes.Enqueue(message);
                return;
            }
            this.processNewQuote(message);
        }

        /// <summary>
        /// Only Quote3Message quotes of an included trade type, with a broker id other than 0 or
        /// -1, reach the dispatcher. AddQuote reports two ids. If the name of either is among the
        /// selected brokers, the chart is marked for rebuilding. The tables are always marked for
        /// refresh. The refresh itself happens later in RecalculateTotal. Exceptions here are
        /// swallowed.
        /// </summary>
        private void processNewQuote(QuoteMessage message)
        {
            try
            {
                int brokerId, sessionId;

                Quote3Message msg = message as Quote3Message;
                if (msg == null)
                { return; }

                if (!IsIncluded(includedTrades, msg.LType))
                { return; }

                if (!msg.Brokers.HasValue || msg.Brokers.Value.BrokerId == 0 || msg.Brokers.Value.BrokerId == -1)
                {
                    return;
                }

                dispatcher.AddQuote(msg, GetSessionStart(mainSession), out brokerId, out sessionId);

                if (selectedBrokers.ContainsKey(dispatcher.GetBrokerName(brokerId)) || selectedBrokers.ContainsKey(dispatcher.GetBrokerName(sessionId)))
                {
                    chartDirty = true;
                }
                tablesDirty = true;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Acts as the panel's timer. Tables, bars and chart are refreshed on every second call,
        /// and a scheduled reload starts on the second call after ScheduleReload. Example:
        /// ScheduleReload sets reloadTicks to 0. The next call raises it to 1 and waits; the call
        /// after raises it to 2 and starts LoadHistory.
        /// </summary>
        public override void RecalculateTotal()
        {
            tickCounter++;

            reloadTicks++;
            if (tickCounter >= 2)
            {
                tickCounter = 0;

                // Updates of all four tables are suspended around this batch and resumed
                // afterwards, whether or not anything was refreshed.
                BeginTablesUpdate();
                // Bars are rearranged on the bars grid's UI thread through Invoke, even when no
                // quote arrived.
                barsTable.Invoke(new Action(() => this.RecalculateBars()));

                // For each selected broker, the history is fetched again by its stored id for the
                // current session start. The whole dictionary then goes to the chart on its UI
                // thread.
                if (chartDirty)
                {
                    chartDirty = false;

                    foreach (var pair in selectedBrokers.Keys)
                    {
                        selectedBrokers[pair].history = dispatcher.GetHistory(selectedBrokers[pair].id, GetSessionStart(mainSession));
                    }
                    historyChart.Invoke(new Action(() => { historyChart.SetBrokers(selectedBrokers); }));
                }

                //Обработка пришедших сообщений
                if (tablesDirty)
                {
                    // The flag is cleared before the refresh, so a quote arriving during
                    // RefreshTables sets it again and is picked up on a later call.
                    tablesDirty = false;
                    RefreshTables();
                }
                EndTablesUpdate();
            }

            // The load receives the period bounds through a Hashtable with from and to keys, which
            // LoadHistory reads back.
            if (reloadPending && reloadTicks > 1)
            {
                reloadPending = false;
                Hashtable parameters = new Hashtable();
                parameters["from"] = periodStart;
                parameters["to"] = periodEnd;

                // Splitter positions are saved first unless the lower panes are already hidden,
                // because the load ends by restoring them through ShowLowerPanels.
                if (!panelsHidden)
                {
                    SaveSplitterDistances();
                }

                // loadThread keeps the handle so StopLoad and AbortLoad can cancel it and
                // OnRangeApplied can tell a load is running.
                loadThread = AppContext2.ThreadPoolHelper.Start(new WaitCallback(LoadHistory), parameters);
            }
            base.RecalculateTotal();
        }

        /// <summary>
        /// A settings change marks the chart dirty so its series are rebuilt on the next refresh,
        /// and the chart block header is refreshed.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);

            chartDirty = true;
            UpdateEvolutionHeader();
        }

        /// <summary>
        /// Does nothing until the user is logged in. Otherwise it resolves a symbol restored by
        /// callBack, then runs the base populate. LoadPendingSymbol is async void, so the base call
        /// does not wait for the symbol to resolve.
        /// </summary>
        public override void populate()
        {
            if (!AppContext2.AppContext.CurrentUser().FunctionAccess.IsLoggedIn())
            {
                return;
            }

            LoadPendingSymbol();
            base.populate();
        }

        /// <summary>
        /// Stops the live feed first, then cancels any load, then disposes the overlay. Clearing
        /// the field makes later null-conditional calls skip the overlay.
        /// </summary>
        public override void destroy()
        {
            Unsubscribe();
            StopLoad();

            loadingOverlay?.Dispose();
            loadingOverlay = null;

            base.destroy();
        }

        /// <summary>
        /// Resolves the linked description to the cache's instrument and selects it only if it
        /// differs, by reference, from the current one. An empty lookup list is reset first when
        /// feature flags and function access are present.
        /// </summary>
        public override void SymbolLinking_In(InstrumentDescription symbol, ApplicationPanel app = null)
        {
            if (symbol == null || symbolLookup == null) return;
            Instrument2 realInstrument = ((IInstrumentCache)AppContext2.AppContext.CurrentUser().FunctionAccess.GetInstrumentCache()).FindInstrument(symbol);
            if ((object)realInstrument == null) return;

            if (symbolLookup.ItemsProperty.Count == 0 && FeatureFlags != null && FeatureFlags.FunctionAccess != null) symbolLookup.Reset( null, false );

            if ((object)symbolLookup.SelectedInstrument != (object)realInstrument)
            {
                symbolLookup.SelectInstrumentAsync(realInstrument);
            }
        }

        /// <summary>
        /// Every control is null-checked before use. Tab headers and summary labels share the same
        /// localization keys.
        /// </summary>
        public override void Localize()
        {
            // Tabs Header Localize
            if (buyersTab != null)
            {
                buyersTab.Text = Localizer.Get("panel.aggressorBalancePanel.Buyers");
            }
            if (sellersTab != null)
            {
                sellersTab.Text = Localizer.Get("panel.aggressorBalancePanel.Sellers");
            }
            if (balanceTab != null)
            {
                balanceTab.Text = Localizer.Get("panel.aggressorBalancePanel.Balance");
            }
            if (totalTab != null)
            {
                totalTab.Text = Localizer.Get("panel.aggressorBalancePanel.Total");
            }

            //Buyer/Seller/Balance/TotalTable Localize
            if (buyersTable != null)
            {
                buyersTable.NoDataText = Localizer.Get("panel.aggressorBalancePanel.NoData");
                buyersTable.Localize();
            }
            if (sellersTable != null)
            {
                sellersTable.NoDataText = Localizer.Get("panel.aggressorBalancePanel.NoData");
                sellersTable.Localize();
            }
            if (balanceTable != null)
            {
                balanceTable.NoDataText = Localizer.Get("panel.aggressorBalancePanel.NoData");
                balanceTable.Localize();
            }
            if (totalTable != null)
            {
                totalTable.NoDataText = Localizer.Get("panel.aggressorBalancePanel.NoData");
                totalTable.Localize();
            }

            //Symbol toolbar
            if (symbolLookup != null)
            {
                ToolTipHelper.ToolTipService().SetToolTip(symbolLookup, Localizer.Get("panel.aggressorBalancePanel.symbolsLookup.ToolTip"), false, false);
            }

            //Collapsible Panels
            if (dataBlock != null)
            {
                dataBlock.HeaderText = Localizer.Get("panel.aggressorBalancePanel.DataBlock");
            }
            if (diagramsBlock != null)
            {
                diagramsBlock.HeaderText = Localizer.Get("panel.aggressorBalancePanel.DiagramsBlock");
            }
            if (evolutionBlock != null)
            {
                evolutionBlock.HeaderText = Localizer.Get("panel.aggressorBalancePanel.EvolutionInTimeBlock");
            }


            //Summary labels
            if (buyersLabel != null)
            {
                buyersLabel.Text = Localizer.Get("panel.aggressorBalancePanel.Buyers");
            }
            if (sellersLabel != null)
            {
                sellersLabel.Text = Localizer.Get("panel.aggressorBalancePanel.Sellers");
            }
            if (balanceLabel != null)
            {
                balanceLabel.Text = Localizer.Get("panel.aggressorBalancePanel.Balance");
            }
            if (totalLabel != null)
            {
                totalLabel.Text = Localizer.Get("panel.aggressorBalancePanel.Total");
            }


            //Chart Localize
            ((IWidget)historyChart)?.Localize();

            periodSelector?.RefreshLocalization();

            base.Localize();
        }

        /// <summary>
        /// Re-applies the current theme to every part. The color pool gets the new broker palette
        /// before UpdateBarColors maps each existing bar's color through it. The dragger image used
        /// by OnSplitterPaint is reloaded here, and ThemeChanged also runs at the end of the
        /// constructor.
        /// </summary>
        public override void ThemeChanged()
        {
            this.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;

            if (dataPanel != null)
            {
                dataPanel.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.CollapsiblePanel_BackColor;
            }
            if (symbolLookup != null)
            {
                symbolLookup.ApplyTheme();
            }
            if (tabStrip != null)
            {
                tabStrip.ThemeChanged();
            }
            if (buyersTable != null)
            {
                buyersTable.ThemeChanged();
            }
            if (sellersTable != null)
            {
                sellersTable.ThemeChanged();
            }
            if (balanceTable != null)
            {
                balanceTable.ThemeChanged();
            }
            if (totalTable != null)
            {
                totalTable.ThemeChanged();
            }
            if (containerPanel != null)
            {
                containerPanel.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.AccountPerformance_ContainerBackColor;
            }

            periodSelector?.ThemeChanged();

            if (diagramsPanel != null)
            {
                diagramsPanel.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.AccountPerformance_CollapsedPanelBackColor;
            }
            dataBlock?.ThemeChanged();

            diagramsBlock?.ThemeChanged();

            evolutionBlock?.ThemeChanged();

            colorPool?.SetPalette(AppContext2.ThemeManager.Current2().BrokerColors);
            UpdateBarColors(); //update color of bars

            ((IWidget)historyChart)?.ThemeChanged();
            loadingOverlay?.ApplyTheme();

            draggerImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap(
                "b_toolbar.dragger_horizontal.png", false);

            if(outerSplit != null)
            {
                this.outerSplit.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            }

            if( innerSplit != null )
            {
                this.innerSplit.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            }

            base.ThemeChanged();
        }

        /// <summary>
        /// A fixed identifier that is not localized. The visible title comes from PanelHeader.
        /// </summary>
        public override string ToString()
        {
            return "NAME_AGGRESSOR_BALANCE_PANEL_NEW";
        }

        public override string PanelHeader
        {
            get
            {
                return Localizer.Get("panel.aggressorBalancePanel");
            }
        }

        public override Instrument2 GetLinkingSymbol()
        {
            return symbolLookup?.SelectedInstrument;
        }

        /// <summary>
        /// A detached window opens at 635 by 757, whatever size the incoming rectangle has; its
        /// position is kept.
        /// </summary>
        protected override System.Drawing.Rectangle CorrectDefaultDetachSize( System.Drawing.Rectangle r )
        {
            r.Width = 635;
            r.Height = 757;
            return r;
        }

        #region [    Изменение размера окна   ]
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ResizeBlocks();
        }
        #endregion

        #region [    Изменение инструмента    ]
        /// <summary>
        /// Returns the instrument stored by OnSymbolSelected, not the lookup's current selection.
        /// </summary>
        public override Instrument2 getInstrument()
        {
            return instrument;
        }
        #endregion

        /// <summary>
        /// Only the table on the current tab has its columns reset.
        /// </summary>
        public override void ResetToDefaults()
        {
            (tabStrip.SelectedTabItem.AttachedControl as QuickTable2)?.ResetColumns( true );
        }

        #region [    Save - Load настроек     ]
        /// <summary>
        /// Besides the base list and the period selector's entries, this stores the symbol, the
        /// trade type as an int, the selected brokers serialized to text, the current tab and the
        /// three collapse flags. A splitter distance is written as -1 when the lower panes are
        /// hidden or the block above it is collapsed. On restore, -1 falls back to 30 percent of
        /// the container height. Example: a container height of 700 gives 210.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList lstProps = base.Properties;

                lstProps.Add(new DynProperty("Symbol", NumberFormat.FormatInstrument(symbolLookup?.SelectedInstrument), 3, "property.hidden"));
                lstProps.AddRange(periodSelector.BuildPropertyList());

                DynProperty propTradesToInclude =
                    new DynProperty("panel.aggressorBalancePanel.tradeType", (int)includedTrades, 185, "property.appearance");
                propTradesToInclude.COMBOBOX_TYPE = 0;
                // The combo values 0 to 7 are read back in callBack by casting to IncludedTrades,
                // so their order must stay in line with that enum.
                propTradesToInclude.ObjectVariants = new Utils.ComboItem[]
                    {
                    new Utils.ComboItem(Localizer.Get("panel.aggressorBalancePanel.includedTrades.All"), 0),
                    new Utils.ComboItem(Localizer.Get("panel.aggressorBalancePanel.includedTrades.Standard"), 1),
                    new Utils.ComboItem(Localizer.Get("panel.aggressorBalancePanel.includedTrades.Auction"), 2),
                    new Utils.ComboItem(Localizer.Get("panel.aggressorBalancePanel.includedTrades.CrossTrade"), 3),
                    new Utils.ComboItem(Localizer.Get("panel.aggressorBalancePanel.includedTrades.RLP"), 4),
                    new Utils.ComboItem(Localizer.Get("panel.aggressorBalancePanel.includedTrades.StandardAuction"), 5),
                    new Utils.ComboItem(Localizer.Get("panel.aggressorBalancePanel.includedTrades.StandardCrossTrade"), 6),
                    new Utils.ComboItem(Localizer.Get("panel.aggressorBalancePanel.includedTrades.AuctionCrossTrade"), 7),
                    };

                lstProps.Add(new DynProperty("SelectedBrokers", SettingsSerializer.Serialize(selectedBrokers), 3, "property.hidden"));
                lstProps.Add(propTradesToInclude);
                lstProps.Add(new DynProperty("TabStrip.SelectedTab", tabStrip.SelectedTabIndex, 0, "property.hidden"));
                lstProps.Add(new DynProperty("LastDataCollapsedState", dataCollapsed, 4, "property.hidden"));
                lstProps.Add(new DynProperty("LastDiagramsCollapsedState", diagramsCollapsed, 4, "property.hidden"));
                lstProps.Add(new DynProperty("LastEvolutionIntimeCollapsedState", evolutionCollapsed, 4, "property.hidden"));
                lstProps.Add(new DynProperty("LastSplitter1Distance", panelsHidden || dataCollapsed ? -1 : outerSplit.SplitterDistance, 0, "property.hidden"));
                lstProps.Add(new DynProperty("LastSplitter2Distance", panelsHidden || diagramsCollapsed ? -1 : innerSplit.SplitterDistance, 0, "property.hidden"));


                return lstProps;
            }
        }


        /// <summary>
        /// Restores what Properties wrote. The symbol is only parsed into pendingSymbol here, and
        /// populate resolves it later. Only a changed trade type clears the chart and schedules a
        /// reload, because the loaded data was filtered with the old type.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            bool tradesChanged = false;
            DynProperty prop = DynProperty.FindProperty(properties, "Symbol");
            if (prop != null && prop.Value != null && symbolLookup != null)
            {
                pendingSymbol = NumberFormat.ParseInstrument(prop.Value.ToString());
            }

            prop = DynProperty.FindProperty(properties, "panel.aggressorBalancePanel.tradeType");
            if (prop != null && prop.Value is int)
            {
                IncludedTrades oldIncludedTrades = includedTrades;
                includedTrades = (IncludedTrades)(int)prop.Value;
                if (oldIncludedTrades != includedTrades)
                {
                    tradesChanged = true;
                }
            }
            try
            {
                prop = DynProperty.FindProperty(properties, "SelectedBrokers");
                if (prop != null)
                {
                    // Broker names and colors come back from the saved text, and
                    // RestoreSelectedBrokers looks their ids up again by name after each load. A
                    // failure to deserialize or cast is swallowed and leaves the previous
                    // dictionary. A null result is replaced by an empty dictionary.
                    selectedBrokers = (ConcurrentDictionary<string, ColorAndHistoryPair>)SettingsSerializer.Deserialize(prop.Value.ToString());
                    if (selectedBrokers == null)
                    {
                        selectedBrokers = new ConcurrentDictionary<string, ColorAndHistoryPair>();
                    }
                }
            }
            catch { }

            prop = DynProperty.FindProperty(properties, "TabStrip.SelectedTab");
            if (prop != null && prop.Value is int)
            {
                tabStrip.SelectedTabIndex = (int)prop.Value;
            }

            // These distances feed RestoreUpperSplitter and RestoreLowerSplitter. The collapse
            // flags read below are reapplied by ShowLowerPanels.
            prop = DynProperty.FindProperty(properties, "LastSplitter1Distance");
            if (prop != null)
            {
                splitter1Distance = (int)prop.Value;
            }

            prop = DynProperty.FindProperty(properties, "LastSplitter2Distance");
            if (prop != null)
            {
                splitter2Distance = (int)prop.Value;
            }

            prop = DynProperty.FindProperty(properties, "LastDataCollapsedState");
            if (prop != null)
            {
                dataCollapsed = (bool)prop.Value;
            }

            prop = DynProperty.FindProperty(properties, "LastDiagramsCollapsedState");
            if (prop != null)
            {
                diagramsCollapsed = (bool)prop.Value;
            }

            prop = DynProperty.FindProperty(properties, "LastEvolutionIntimeCollapsedState");
            if (prop != null)
            {
                evolutionCollapsed = (bool)prop.Value;
            }

            // The period selector reads its own entries from the same list.
            periodSelector.ApplyProperties(properties);

            if (tradesChanged)
            {
                historyChart.ClearHistory();
                ScheduleReload(false, null);
            }
            base.callBack(properties);
        }

        #endregion

        #region [    Обработчики событий      ]
        /// <summary>
        /// Only the collapse flag is recorded; Properties saves it and ShowLowerPanels reapplies
        /// it.
        /// </summary>
        private void OnEvolutionBlockCollapseChanged(object sender, EventArgs e)
        {
            CollapsiblePanel collapsiblePanel = sender as CollapsiblePanel;
            evolutionCollapsed = collapsiblePanel.Collapsed;
        }

        /// <summary>
        /// On collapse, the block's height is remembered in diagramsHeight, the block shrinks to
        /// 25, and the splitter moves to just below it. The splitter is then fixed so it cannot be
        /// dragged. Example: a block at Y 0 puts the splitter at 25. Expanding moves the splitter
        /// back to the remembered height and frees it.
        /// </summary>
        private void OnDiagramsBlockCollapseChanged(object sender, EventArgs e)
        {
            CollapsiblePanel collapsiblePanel = sender as CollapsiblePanel;
            diagramsCollapsed = collapsiblePanel.Collapsed;

            //Case when upper panel collapses
            if (collapsiblePanel.Collapsed)
            {
                //Setting new height to the upper panel
                diagramsHeight = collapsiblePanel.Height;
                collapsiblePanel.Height = 25;
                innerSplit.SplitterDistance = collapsiblePanel.Location.Y + 25;
                innerSplit.IsSplitterFixed = true;
            }
            else
            {
                innerSplit.SplitterDistance = diagramsHeight;
                innerSplit.IsSplitterFixed = false;
            }
        }

        /// <summary>
        /// Works like the diagrams handler but on the outer split, with the splitter at 25. When
        /// the diagrams block is already collapsed, the inner splitter is also pulled to 25 and
        /// fixed. Expanding restores only the outer split.
        /// </summary>
        private void OnDataBlockCollapseChanged(object sender, EventArgs e)
        {
            CollapsiblePanel collapsiblePanel = sender as CollapsiblePanel;
            dataCollapsed = collapsiblePanel.Collapsed;

            if (collapsiblePanel.Collapsed)
            {
                dataHeight = collapsiblePanel.Height;
                collapsiblePanel.Height = 25;
                outerSplit.SplitterDistance = 25;
                outerSplit.IsSplitterFixed = true;
                if (diagramsBlock.Collapsed)
                {
                    innerSplit.SplitterDistance = 25;
                    innerSplit.IsSplitterFixed = true;
                }
            }
            else
            {
                outerSplit.SplitterDistance = dataHeight;
                outerSplit.IsSplitterFixed = false;
            }
        }


        /// <summary>
        /// Without a main session, which is set when a symbol is chosen, nothing happens. Both
        /// bounds start as today at the session's begin and end times, and Daily keeps them. Range
        /// replaces the start with the picked date, converted from exchange time, at the session's
        /// begin time; the end stays today's session end. Example: a date three days back with
        /// begin 10:00 and end 18:45 spans from that day at 10:00 to today at 18:45. Every path
        /// schedules a reload.
        /// </summary>
        private void OnPeriodChanged(object sender, EventArgs e)
        {
            if (mainSession == null)
            {
                return;
            }

            periodStart = new DateTime(Utils.GetNow().Year, Utils.GetNow().Month, Utils.GetNow().Day, mainSession.Begin.Hours, mainSession.Begin.Minutes, mainSession.Begin.Seconds);
            periodEnd = new DateTime(Utils.GetNow().Year, Utils.GetNow().Month, Utils.GetNow().Day, mainSession.End.Hours, mainSession.End.Minutes, mainSession.End.Seconds);

            periodSelector.RangeBox.Visible = false;

            // The combo values are the localization keys set in CreatePeriodSelector, not the
            // translated text.
            switch ((periodSelector.PeriodCombo.SelectedItem as Utils.ComboItem).value.ToString())
            {
                case "panel.selector.DC.Daily":
                    periodStart = new DateTime(periodStart.Year, periodStart.Month, periodStart.Day,
                        mainSession.Begin.Hours, mainSession.Begin.Minutes, mainSession.Begin.Seconds);
                    break;
                case "panel.selector.DC.Range":
                    periodSelector.RangeBox.Visible = true;
                    periodStart = periodSelector.RangePicker.Value;
                    periodStart = AppContext2.AppContext.CurrentUser().GetTimeConverter().FromExchangeTime(periodStart, AppContext2.AppContext.CurrentUser().FunctionAccess.DCache, false);
                    var time = GetSessionStart(mainSession).TimeOfDay;
                    periodStart = new DateTime(periodStart.Year, periodStart.Month, periodStart.Day, time.Hours, time.Minutes, time.Seconds);
                    break;
                default:
                    break;
            }

            ScheduleReload(true, null);
        }
        #endregion

        private void OnLoad(object sender, System.EventArgs e)
        {
            HideLowerPanels();
        }

        /// <summary>
        /// If a load is running, this only cancels it and schedules nothing. Otherwise it
        /// recomputes the period, which schedules a reload.
        /// </summary>
        private void OnRangeApplied()
        {
            if (loadThread != null)
            {
                StopLoad();
            }
            else
            {
                OnPeriodChanged(null, null);
            }
        }

        #region GRID CALLBACKS

        /// <summary>
        /// Moving either splitter changes block sizes, so their content is resized.
        /// </summary>
        private void OnSplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
        {
            ResizeBlocks();
        }

        #endregion

        /// <summary>
        /// Reselecting the same instance does nothing. Otherwise the main session is taken first,
        /// and First throws if no session is marked main. Unsubscribe runs while instrument still
        /// holds the old value, and Subscribe runs after it holds the new one. The dispatcher gets
        /// the new instrument's statistics before OnPeriodChanged schedules the reload.
        /// </summary>
        private void OnSymbolSelected(object sender)
        {
            if ((object)instrument == (object)symbolLookup.SelectedInstrument)
            {
                return;
            }

            mainSession = symbolLookup.SelectedInstrument.TradingSessionsList.First(s => s.IsMain);
            ClearBars();
            historyChart.ClearHistory();
            Unsubscribe();
            buyersTable.ClearRows();
            sellersTable.ClearRows();
            balanceTable.ClearRows();
            buyersTable.ShowTotalRow(false);
            sellersTable.ShowTotalRow(false);
            balanceTable.ShowTotalRow(false);

            instrument = symbolLookup.SelectedInstrument;
            Subscribe();
            if (instrument != null)
            {
                // The new symbol is sent out to linked panels.
                SymbolLinking_Out(instrument?.InstrumentDescription);
            }

            dispatcher.InstrumentStatistics = ((TradableInstrument)symbolLookup.SelectedInstrument).DataCache.GetStatistics(symbolLookup.SelectedInstrument);
            OnPeriodChanged(null, null);
        }

        #region [    Добавить брокера в Grid,таблицы и на графики и убрать   ]
        /// <summary>
        /// Marshals itself to the UI thread. A broker already checked in selectedBrokers is
        /// skipped, so its bars are not added twice. Otherwise one bar per column is built from the
        /// broker's row in each table, in the order GetBrokerItems returns, and appended as a new
        /// grid row. RecalculateBars then sorts the rows and scales the lengths.
        /// </summary>
        private void AddBrokerBars(int brokerId, Color color)
        {
            if (barsTable.InvokeRequired)
            {
                barsTable.Invoke(new Action<int, Color>(AddBrokerBars), brokerId, color);
                return;
            }

            var brokerName = dispatcher.GetBrokerName(brokerId);
            if (selectedBrokers.TryGetValue(brokerName, out var data) && data.isChecked)
            {
                return;
            }

            string brName;
            List<BrokerStatisticItem> mglist = GetBrokerItems(brokerId, out brName);

            object obj = new object();
            double cellValue = Convert.ToDouble(mglist[0]?.getValue(BrokerStatisticItem.PercentColumn));
            string cellLabel = mglist[0]?.getColumnLabel(BrokerStatisticItem.PercentColumn, out obj);
            if (!double.IsNaN(cellValue))
            {
                cellLabel += " %";
            }

            ValueBarControl pb1 = new ValueBarControl(0, 100, cellValue);
            pb1.Caption = brName;
            pb1.LabelText = cellLabel;
            pb1.Tag = new BrokerRowKey { BrokerId = brokerId, Type = AggressorBalanceType.Buyer };
            pb1.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            pb1.Height = 25;
            pb1.Margin = new System.Windows.Forms.Padding(4, 4, 5, 0);
            pb1.BarBrush = new System.Drawing.SolidBrush(color);
            
            cellValue = Convert.ToDouble(mglist[1]?.getValue(BrokerStatisticItem.PercentColumn));
            cellLabel = mglist[1]?.getColumnLabel(BrokerStatisticItem.PercentColumn, out obj);
            if (!double.IsNaN(cellValue))
            {
                cellLabel += " %";
            }
            ValueBarControl pbb1 = new ValueBarControl(0, 100, cellValue);
            pbb1.Caption = brName;
            pbb1.LabelText = cellLabel;
            pbb1.Tag = new BrokerRowKey { BrokerId = brokerId, Type = AggressorBalanceType.Seller };
            pbb1.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            pbb1.Height = 25;
            pbb1.Margin = new System.Windows.Forms.Padding(4, 4, 5, 0);
            pbb1.BarBrush = new System.Drawing.SolidBrush(color);

            // The balance bar uses the value column, ranges from the dispatcher's balance minimum
            // to its maximum, and uses the centered style.
            ValueBarControl pb2 = new ValueBarControl(dispatcher.GetBalanceMin(), dispatcher.GetBalanceMax(), Convert.ToDouble(mglist[2]?.getValue(BrokerStatisticItem.ValueColumn)));
            pb2.Caption = brName;
            pb2.LabelText = Convert.ToString(mglist[2]?.getColumnLabel(BrokerStatisticItem.ValueColumn, out obj));
            pb2.Style = BarStyle.Centered;
            pb2.Tag = new BrokerRowKey { BrokerId = brokerId, Type = AggressorBalanceType.Balance };
            pb2.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            pb2.Height = 25;
            pb2.Margin = new System.Windows.Forms.Padding(4, 4, 5, 0);
            pb2.BarBrush = new System.Drawing.SolidBrush(color);

            cellValue = Convert.ToDouble(mglist[3]?.getValue(BrokerStatisticItem.PercentColumn));
            cellLabel = mglist[3]?.getColumnLabel(BrokerStatisticItem.PercentColumn, out obj);
            if (!double.IsNaN(cellValue))
            {
                cellLabel += " %";
            }
            ValueBarControl pbbb1 = new ValueBarControl(0, 100, cellValue);
            pbbb1.Caption = brName;
            pbbb1.LabelText = cellLabel;
            pbbb1.Tag = new BrokerRowKey { BrokerId = brokerId, Type = AggressorBalanceType.Seller };
            pbbb1.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            pbbb1.Height = 25;
            pbbb1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
            pbbb1.BarBrush = new System.Drawing.SolidBrush(color);

            // All four bars go into the row at barRowCount. A 29-pixel absolute row style is added
            // only when the grid has fewer styles than barRowCount, so styles left over after
            // removals are reused.
            barsTable.Controls.Add(pb1, 0, barRowCount);
            barsTable.Controls.Add(pbb1, 1, barRowCount);
            barsTable.Controls.Add(pb2, 2, barRowCount);
            barsTable.Controls.Add(pbbb1, 3, barRowCount);

            barRowCount++;
            if (barsTable.RowStyles.Count < barRowCount)
            {
                barsTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            }
            RecalculateBars();
        }

        /// <summary>
        /// Removes the broker's bars with layout suspended, then drops one row count and the last
        /// row style. RecalculateBars then reassigns rows from 1, which closes the gap left by the
        /// removed row.
        /// </summary>
        private void RemoveBrokerBars(int BrokerId)
        {
            barsTable.SuspendLayout();
            foreach (ValueBarControl ph in GetBrokerBars(BrokerId))
            {
                barsTable.Controls.Remove(ph);
            }
            barRowCount--;
            barsTable.RowStyles.RemoveAt(barsTable.RowStyles.Count - 1);
            barsTable.ResumeLayout();
            RecalculateBars();
        }

        /// <summary>
        /// Refreshes the values and labels of a broker's existing bars in place; a broker without
        /// bars is left alone. Item i of the list feeds bar i, so both lists must keep the same
        /// column order. The balance bar's range is reread from the dispatcher on each call.
        /// </summary>
        private void UpdateBrokerBars(int brokerId)
        {
            object obj;
            string brName;
            List<BrokerStatisticItem> mglist = GetBrokerItems(brokerId, out brName);

            var brbars = GetBrokerBars(brokerId);
            if (mglist.Count == 0 || brbars.Count == 0)
            {
                return;
            }

            if (mglist[0] != null)
            {
                brbars[0].Value = (double)mglist[0].getValue(BrokerStatisticItem.PercentColumn);
                brbars[0].LabelText = mglist[0].getColumnLabel(BrokerStatisticItem.PercentColumn, out obj) + " %";
                brbars[0].Invalidate();
            }

            if (mglist[1] != null)
            {
                brbars[1].Value = (double)mglist[1].getValue(BrokerStatisticItem.PercentColumn);
                brbars[1].LabelText = mglist[1].getColumnLabel(BrokerStatisticItem.PercentColumn, out obj) + " %";
                brbars[1].Invalidate();
            }

            if (mglist[2] != null)
            {
                brbars[2].Value = (double)mglist[2].getValue(BrokerStatisticItem.ValueColumn);
                brbars[2].LabelText = mglist[2].getColumnLabel(BrokerStatisticItem.ValueColumn, out obj);
                brbars[2].Minimum = dispatcher.GetBalanceMin();
                brbars[2].Maximum = dispatcher.GetBalanceMax();
                brbars[2].Invalidate();
            }

            if (mglist[3] != null)
            {
                brbars[3].Value = (double)mglist[3].getValue(BrokerStatisticItem.PercentColumn);
                brbars[3].LabelText = mglist[3].getColumnLabel(BrokerStatisticItem.PercentColumn, out obj) + " %";
                brbars[3].Invalidate();
            }
        }

        /// <summary>
        /// Removes every control except the AdvancedLabel headers in row 0. The controls are
        /// collected first, because removing from Controls while iterating it would break the
        /// enumeration.
        /// </summary>
        private void ClearBars()
        {
            if (barsTable.InvokeRequired)
            {
                barsTable.Invoke(new Action(ClearBars));
                return;
            }

            List<Control> lstControls = new List<Control>();
            foreach (Control control in barsTable.Controls)
            {
                if (!(control is AdvancedLabel))
                {
                    lstControls.Add(control);
                }
            }

            foreach (Control control in lstControls)
            {
                barsTable.Controls.Remove(control);
            }
        }

        /// <summary>
		/// Пересчитывает длины столбцов в зависимости от значений отображаемых данных
		/// </summary>
		private void RecalculateBars()
        {
            // Fewer than five controls means only the four header labels exist, so there are no
            // bars to arrange. Each column's bars are sorted by value, highest first with ties in
            // their original order, and placed in rows 1 onward. Lengths are set for every column
            // except balance. Example: values 40.256, 20.1 and 0.004 give maxVal 40.26. The first
            // bar gets 100, the second 20.1 / 40.26 (about 0.5), and the third rounds to 0 without
            // being 0, so it gets 0.1. When every value rounds to 0, each nonzero bar gets 100.
            if (barsTable.Controls.Count < 5)
            {
                return;
            }
            barsTable.SuspendLayout();
            //Пересчет процентной шкалы
            for (int columnIndex = 0; columnIndex < barsTable.ColumnCount; columnIndex++)
            {
                IOrderedEnumerable<ValueBarControl> brIns =
                    from cbar in GetColumnBars(columnIndex)
                    orderby cbar.Value descending
                    select cbar;

                // brIns is a deferred LINQ query, so First, Count and ElementAt each run the sort
                // over the column again.
                double maxVal = Math.Round(brIns.First().Value, 2);
                for (int rowIndex = 0; rowIndex < brIns.Count(); rowIndex++)
                {
                    ValueBarControl curbar = brIns.ElementAt(rowIndex);

                    if (columnIndex != 2)
                    {
                        double rowValue = curbar.Value;
                        double rowRoundedValue = Math.Round(rowValue, 2);
                        //     Если значение бара == 0, то шкала = 0
                        if (rowValue == 0)
                        {
                            curbar.Fraction = 0;
                        }
                        else
                        {
                            //     Если значение бара не равно 0, округленное до сотых равно 0,
                            //     то шкала = 0.1
                            if (rowRoundedValue == 0 && rowRoundedValue != maxVal)
                            {
                                curbar.Fraction = 0.1;
                            }
                            else
                            {
                                //     Если значение равно максимальному значению, округленному до сотых,
                                //     то шкала = 100
                                if (rowRoundedValue == maxVal)
                                {
                                    curbar.Fraction = 100;
                                }
                                else
                                {
                                    //     Значение = значение бара, округленное до сотых / на максимальное
                                    //     значение, округленное до сотых
                                    curbar.Fraction = (rowRoundedValue / maxVal);
                                }
                            }
                        }
                    }
                    barsTable.SetRow(curbar, rowIndex+1);
                }
            }
            barsTable.ResumeLayout();
        }

        /// <summary>
        /// Each bar re-themes itself and then gets a new brush, whose color is the old color mapped
        /// through the color pool's current palette.
        /// </summary>
        private void UpdateBarColors()
        {
            if (barsTable == null)
            {
                return;
            }
            foreach (ValueBarControl b in barsTable.Controls.OfType<ValueBarControl>())
            {
                b.ThemeChanged();
                b.BarBrush = new SolidBrush(colorPool.Translate(b.BarBrush.Color));
            }
        }

        /// <summary>
        /// Picks bars by their grid column. The header label in the same column is skipped by the
        /// type check.
        /// </summary>
        private List<ValueBarControl> GetColumnBars(int column)
        {
            List<ValueBarControl> lstBars = new List<ValueBarControl>();

            for (int i = 0; i < barsTable.Controls.Count; i++)
            {
                if (barsTable.GetColumn(barsTable.Controls[i]) == column)
                {
                    if (barsTable.Controls[i] is ValueBarControl)
                    {
                        lstBars.Add((ValueBarControl)barsTable.Controls[i]);
                    }
                }
            }
            return lstBars;
        }
        #endregion

        #region [    Добавить брокера на графики и убрать (цвет)   ]
        /// <summary>
        /// The broker's history for the current session is wrapped with its color and name. A
        /// broker with no name, or one already in selectedBrokers, is not added, so a broker
        /// restored from settings keeps its existing entry. The whole dictionary then goes to the
        /// chart, and the header shows the session date.
        /// </summary>
        private void AddBrokerToChart(int brokerId, Color color)
        {
            ConcurrentDictionary<DateTime, double> history = dispatcher.GetHistory(brokerId, GetSessionStart(mainSession));

            ColorAndHistoryPair cahp = new ColorAndHistoryPair();
            cahp.history = history;
            cahp.color = color;
            cahp.ExternalId = dispatcher.GetBrokerName(brokerId);

            if (string.IsNullOrEmpty(cahp.ExternalId)) return;
            if (selectedBrokers.ContainsKey(cahp.ExternalId)) return;

            cahp.id = brokerId;
            selectedBrokers.TryAdd(cahp.ExternalId, cahp);

            UpdateEvolutionHeader();
            historyChart.SetBrokers(selectedBrokers);
        }

        /// <summary>
        /// Returns the removed broker's color so ToggleBroker can give it back to the pool.
        /// Color.Empty is returned when the broker was not selected.
        /// </summary>
        private Color RemoveBrokerFromChart(int BrokerId)
        {
            Color color;
            string brName = dispatcher.GetBrokerName(BrokerId);
            if (selectedBrokers.ContainsKey(brName))
            {
                color = selectedBrokers[brName].color;
                selectedBrokers.TryRemove(brName, out _);

                historyChart.SetBrokers(selectedBrokers);
            } else
            {
                color = Color.Empty;
            }
            UpdateEvolutionHeader();
            return color;
        }
        #endregion

        #region [    Зарезервированные функции   ]
        /// <summary>
        /// Показывает нижние панели и восстанавливает их состояние
        /// </summary>
        private void ShowLowerPanels()
        {
            // Splitters are restored before the collapse flags are reapplied. Each block is set
            // through Invoke when needed, because this also runs at the end of LoadHistory, off
            // the UI thread. Exceptions are swallowed.
            try
            {
                panelsHidden = false;
                RestoreUpperSplitter();
                RestoreLowerSplitter();

                if (dataBlock.InvokeRequired)
                {
                    dataBlock.Invoke(new Action(() => dataBlock.Collapsed = dataCollapsed));
                }
                else
                {
                    dataBlock.Collapsed = dataCollapsed;
                }
                if (diagramsBlock.InvokeRequired)
                {
                    diagramsBlock.Invoke(new Action(() => diagramsBlock.Collapsed = diagramsCollapsed));
                }
                else
                {
                    diagramsBlock.Collapsed = diagramsCollapsed;
                }
                if (evolutionBlock.InvokeRequired)
                {
                    evolutionBlock.Invoke(new Action(() => evolutionBlock.Collapsed = evolutionCollapsed));
                }
                else
                {
                    evolutionBlock.Collapsed = evolutionCollapsed;
                }
            }
            catch { }
        }
        /// <summary>
		/// Устанавливает разделитель между верхней и средней панелями
		/// </summary>
		private void RestoreUpperSplitter()
        {
            // Re-enters itself on the UI thread. The second pane is uncollapsed before the
            // distance is set, because HideLowerPanels collapsed it and pushed the splitter to the
            // full height. Example: with no saved distance, a container 600 high gives 180.
            if (outerSplit.InvokeRequired)
            {
                outerSplit.Invoke(new Action(() => RestoreUpperSplitter()));
                return;
            }

            //Устанавливается UpPanel до верхней панели
            outerSplit.Panel2Collapsed = false;
            //Устанавливается Splitter до срей панели
            outerSplit.SplitterDistance = (splitter1Distance == -1 ? (int)(containerPanel.Height * 0.3) : splitter1Distance);
            outerSplit.Panel1MinSize = 25;
            outerSplit.Panel2MinSize = 25;
        }

        /// <summary>
        /// Устанавливает разделитель между средней и нижней панелями
        /// </summary>
        private void RestoreLowerSplitter()
        {
            // Same rule for the inner split. The fallback is 30 percent of the outer container's
            // height, not of the inner split's.
            if (innerSplit.InvokeRequired)
            {
                innerSplit.Invoke(new Action(() => RestoreLowerSplitter()));
                return;
            }

            //Устанавливается Splitter до нижней панели
            innerSplit.SplitterDistance = (splitter2Distance == -1 ? (int)(containerPanel.Height * 0.3) : splitter2Distance);
            innerSplit.Panel1MinSize = 25;
            innerSplit.Panel2MinSize = 25;
        }

        /// <summary>
        /// Скрывает нижние панели
        /// </summary>
        private void HideLowerPanels()
        {
            // Collapses the outer split's second pane, so the table block fills the panel, and
            // sets panelsHidden. ToggleBroker, RecalculateTotal and Properties check that flag.
            // Exceptions are swallowed.
            if (outerSplit.InvokeRequired)
            {
                outerSplit.Invoke(new Action(() => HideLowerPanels()));
                return;
            }

            try
            {
                panelsHidden = true;
                outerSplit.Panel2Collapsed = true;
                outerSplit.SplitterDistance = containerPanel.Height;
            }
            catch { }
        }

        /// <summary>
		/// Пересчитывает размеры содержимого сворачиваемых панелей
		/// </summary>
		private void ResizeBlocks()
        {
            dataBlock?.ResizeContent();
            diagramsBlock?.ResizeContent();
            evolutionBlock?.ResizeContent();
        }

        /// <summary>
        /// Изменяет заголовок графика на заголовок с датой
        /// </summary>
        private void UpdateEvolutionHeader()
        {
            // The session date is appended only while at least one broker is selected.
            if (selectedBrokers.Count > 0)
            {
                evolutionBlock.HeaderText = Localizer.Get("panel.aggressorBalancePanel.EvolutionInTimeBlock") + " (" + GetSessionDate(mainSession).Date.ToShortDateString() + ")";
            }
            else
            {
                evolutionBlock.HeaderText = Localizer.Get("panel.aggressorBalancePanel.EvolutionInTimeBlock");
            }

            evolutionBlock.Invalidate();
        }

        /// <summary>
        /// Сохраняет положение разделителей панелей
        /// </summary>
        private void SaveSplitterDistances()
        {
            // Called before the panes are hidden and before a reload, so ShowLowerPanels can
            // return them to the positions the user left.
            splitter1Distance = outerSplit.SplitterDistance;
            splitter2Distance = innerSplit.SplitterDistance;
        }
        /// <summary>
        /// Unspecified counts as standard. Example: with StandardAuction, Unspecified, Standard and
        /// Auction trades pass, while Crosstrade and RealLifeProtection trades are dropped. A
        /// filter value outside the listed cases excludes every trade.
        /// </summary>
        private static bool IsIncluded(IncludedTrades includedTrades, Quote3Message.AgressorFlagType type)
        {
            switch (includedTrades)
            {
                case IncludedTrades.All:
                    return true;
                case IncludedTrades.Standard:
                    return type == Quote3Message.AgressorFlagType.Unspecified || type == Quote3Message.AgressorFlagType.Standard;
                case IncludedTrades.Auction:
                    return type == Quote3Message.AgressorFlagType.Auction;
                case IncludedTrades.CrossTrade:
                    return type == Quote3Message.AgressorFlagType.Crosstrade;
                case IncludedTrades.Rlp:
                    return type == Quote3Message.AgressorFlagType.RealLifeProtection;
                case IncludedTrades.StandardAuction:
                    return type == Quote3Message.AgressorFlagType.Unspecified || type == Quote3Message.AgressorFlagType.Standard || type == Quote3Message.AgressorFlagType.Auction;
                case IncludedTrades.StandardCrossTrade:
                    return type == Quote3Message.AgressorFlagType.Unspecified || type == Quote3Message.AgressorFlagType.Standard || type == Quote3Message.AgressorFlagType.Crosstrade;
                case IncludedTrades.AuctionCrossTrade:
                    return type == Quote3Message.AgressorFlagType.Auction || type == Quote3Message.AgressorFlagType.Crosstrade;
                default:
                    return false;
            }
        }

        private static DateTime GetSessionStart(TradingSession session)
        {
            DateTime time = new DateTime(
                Utils.GetNow().Year, Utils.GetNow().Month, Utils.GetNow().Day,
                session.Begin.Hours, session.Begin.Minutes, session.Begin.Seconds);

            DateTime endTime = new DateTime(
                time.Year, time.Month, time.Day,
                session.End.Hours, session.End.Minutes, session.End.Seconds);

            // Today's begin is returned once now has reached it; before the open, the previous
            // day's begin is returned. Example: begin 10:00, end 18:45, now 09:30 gives yesterday
            // 10:00; now 12:00 or 20:00 gives today 10:00.
            if (Utils.GetNow() < time)
            {
                time = time.AddDays(-1);
            }
            return time;
        }

        /// <summary>
        /// Combines the date of the current session start with the present clock time, then
        /// converts the result to exchange time for the header. Example: begin 10:00 and now 09:30
        /// give yesterday's date at 09:30.
        /// </summary>
        private static DateTime GetSessionDate(TradingSession session)
        {
            DateTime time = GetSessionStart(session);
            time = time.Date;
            time = new DateTime(
                time.Year, time.Month, time.Day,
                Utils.GetNow().Hour, Utils.GetNow().Minute, Utils.GetNow().Second);
            return AppContext2.AppContext.CurrentUser().GetTimeConverter().ToExchangeTime(time, AppContext2.AppContext.CurrentUser().FunctionAccess.DCache);
        }

        /// <summary>
        /// Builds a detailed request for the logged-in account over the from and to ticks.
        /// LoadHistory calls it once per day of the period.
        /// </summary>
        private static HistoryRequest BuildHistoryRequest(Instrument2 instrument, long from, long to)
        {
            HistoryRequest request = new HistoryRequest
            {
                AccountId = AppContext2.AppContext.CurrentUser().FunctionAccess.GetLoginSession().Account.AccountId
            };
            request.SetInstrument(instrument);
            request.AddSeries(new ChartSeries(0, 4));
            request.FromTicks = from;
            request.ToTicks = to;
            request.SetDetailed(true);
            return request;
        }

        /// <summary>
        /// The pending symbol is cleared after it is awaited, so a second populate does not load it
        /// again. With nothing pending, the lookup is reset with null.
        /// </summary>
        private async void LoadPendingSymbol()
        {
            Instrument2 loaded = null;
            if (pendingSymbol != null)
            {
                loaded = await ((IInstrumentCache)AppContext2.AppContext.CurrentUser().FunctionAccess.GetInstrumentCache()).GetInstrumentAsync(pendingSymbol);
                pendingSymbol = null;
            }
            symbolLookup.Reset(loaded, false);
        }

        private void Subscribe()
        {
            // Registers this panel for aggressor balance quotes on the current instrument.
            // Unsubscribe removes the same registration.
            instrument?.SubscribeListener(this, AppContext2.QuoteEvent.AggressorBalanceQuote);
        }

        private void Unsubscribe()
        {
            instrument?.UnsubscribeListener(this, AppContext2.QuoteEvent.AggressorBalanceQuote);
        }

        /// <summary>
        /// Inserts or updates one broker's row, keyed by BrokerRowKey; with hideRow, the row is
        /// removed instead. A new row gets its first cell formatted and made non-editable. An
        /// existing row takes the new data but keeps its IsChecked value, so a refresh does not
        /// uncheck a broker, and the broker's bars are refreshed. The table is redrawn in every
        /// case.
        /// </summary>
        private void UpdateRow(BrokerRowKey key, QuickTable2 table, InstrumentStatisticData data, bool hideRow = false)
        {
            TreeRow row = table.FindRow(key.ToString());
            if (hideRow)
            {
                if (row != null)
                {
                    table.RemoveRow(key.ToString());
                }
                table.Redraw();
                return;
            }

            if (row == null)
            {
                TreeRow newRow = table.AddRow(new BrokerStatisticItem(key.ToString(), instrument, data));
                newRow.Cells[0].Format = new CellFormat();
                newRow.Cells[0].Format.Alignment = 4;
                newRow.Cells[0].Editable = false;
            } else
            {
                if (row.Item is BrokerStatisticItem)
                {
                    BrokerStatisticItem target = row.Item as BrokerStatisticItem;
                    data.IsChecked = target.Data.IsChecked;
                    target.Data = data;
                    row.Changed = true;
                    row.NeedsRedraw = true;
                    UpdateBrokerBars(key.BrokerId);
                }
            }
            table.Redraw();
        }

        /// <summary>
        /// Suspends updates of all four tables for a batch and must be paired with EndTablesUpdate.
        /// Exceptions are swallowed.
        /// </summary>
        private void BeginTablesUpdate()
        {
            try
            {
                buyersTable.SuspendUpdates(new object());
                sellersTable.SuspendUpdates(new object());
                balanceTable.SuspendUpdates(new object());
                totalTable.SuspendUpdates(new object());
            }
            catch { }
        }

        private void EndTablesUpdate()
        {
            try
            {
                buyersTable.ResumeUpdates(new object());
                sellersTable.ResumeUpdates(new object());
                balanceTable.ResumeUpdates(new object());
                totalTable.ResumeUpdates(new object());
            }
            catch { }
        }

        /// <summary>
        /// Re-applies the saved broker selection after a load. Each broker's current id is looked
        /// up by name and its four rows are written. It is then checked again with its saved color,
        /// so it keeps that color rather than taking a new one from the pool. Enumerating a
        /// ConcurrentDictionary does not throw when ToggleBroker changes entries during the loop.
        /// Exceptions are swallowed.
        /// </summary>
        private void RestoreSelectedBrokers()
        {
            try
            {
                if (barsTable.InvokeRequired)
                {
                    barsTable.Invoke(new Action(RestoreSelectedBrokers));
                    return;
                }
                foreach (var pair in selectedBrokers)
                {
                    pair.Value.id = dispatcher.GetBrokerId(pair.Key);

                    //Добавление строк в таблицы
                    UpdateRow(new BrokerRowKey
                    {
                        BrokerId = pair.Value.id,
                        Type = AggressorBalanceType.Buyer
                    }, buyersTable, dispatcher.GetBuyerData(pair.Value.id));

                    UpdateRow(new BrokerRowKey
                    {
                        BrokerId = pair.Value.id,
                        Type = AggressorBalanceType.Seller
                    }, sellersTable, dispatcher.GetSellerData(pair.Value.id));

                    UpdateRow(new BrokerRowKey
                    {
                        BrokerId = pair.Value.id,
                        Type = AggressorBalanceType.Balance
                    }, balanceTable, dispatcher.GetBalanceData(pair.Value.id));

                    UpdateRow(new BrokerRowKey
                    {
                        BrokerId = pair.Value.id,
                        Type = AggressorBalanceType.Total
                    }, totalTable, dispatcher.GetTotalData(pair.Value.id));

                    ToggleBroker(dispatcher.GetBrokerId(pair.Key), true, pair.Value.color);
                    chartDirty = true;
                }

                chartDirty = true;
                UpdateEvolutionHeader();
            }
            catch { }
        }

        /// <summary>
        /// Flips the state shown in the clicked row, then applies that state to the broker in all
        /// four tables.
        /// </summary>
        private void ToggleBroker(GridItem item)
        {
            var target = (BrokerStatisticItem)item;
            bool isCheckedState = !target.Data.IsChecked;
            ToggleBroker((int)target.Data.SourceId, isCheckedState);
        }
        /// <summary>
        /// Returns true when at least one row changed state; an id of -1 is ignored. When rows
        /// changed, checking adds bars and a chart series and marks the entry checked, while
        /// unchecking removes them and returns the color to the pool. Afterwards, the lower panes
        /// are hidden, with the splitters saved first, when no selected broker is checked. They are
        /// shown again as soon as one is.
        /// </summary>
        private bool ToggleBroker(int brokerId, bool state, System.Drawing.Color color = default)
        {
            bool changed = false;
            if (brokerId == -1) return changed;

            int affectedRows;
            color = ApplyBrokerColor(brokerId, state, out affectedRows, color);

            if (affectedRows != 0)
            {
                if (state)
                {
                    AddBrokerBars(brokerId, color);
                    AddBrokerToChart(brokerId, color);
                    // AddBrokerToChart leaves an existing entry in place, so this assignment is
                    // what marks a restored broker as checked again.
                    selectedBrokers[dispatcher.GetBrokerName(brokerId)].isChecked = true;
                }
                else
                {
                    RemoveBrokerBars(brokerId);
                    color = RemoveBrokerFromChart(brokerId);
                    colorPool.ReturnColor(color);
                }
                changed = true;
            }

            if (!panelsHidden)
            {
                bool isActivegraphExists = selectedBrokers.Any(b => b.Value.isChecked);

                if (isActivegraphExists==false)
                {
                    SaveSplitterDistances();
                    HideLowerPanels();
                }
            }

            if (panelsHidden)
            {
                bool isActivegraphExists = selectedBrokers.Any(b => b.Value.isChecked);

                if (isActivegraphExists)
                {
                    ShowLowerPanels();
                }
            }

            return changed;
        }

        /// <summary>
        /// Always returns four entries in the order buyers, sellers, balance, total, with null
        /// where the broker has no row. Rows are found by the broker id followed by the table name;
        /// for example, 17 and Buyer give 17Buyer. The name comes from the last table that has a
        /// row.
        /// </summary>
        private List<BrokerStatisticItem> GetBrokerItems(int brokerId, out string brokerName)
        {
            brokerName = string.Empty;
            List<BrokerStatisticItem> mglist = new List<BrokerStatisticItem>();

            TreeRow buyersRow = buyersTable.FindRow(brokerId.ToString() + buyersTable.Name);
            TreeRow sellersRow = sellersTable.FindRow(brokerId.ToString() + sellersTable.Name);
            TreeRow balanceRow = balanceTable.FindRow(brokerId.ToString() + balanceTable.Name);
            TreeRow totalRow = totalTable.FindRow(brokerId.ToString() + totalTable.Name);

            BrokerStatisticItem mg = buyersRow == null ? null : (BrokerStatisticItem)buyersRow.Item;
            brokerName = mg == null ? brokerName : mg.BrokerName;

            BrokerStatisticItem mgg = sellersRow == null ? null : (BrokerStatisticItem)sellersRow.Item;
            brokerName = mgg == null ? brokerName : mgg.BrokerName;

            BrokerStatisticItem mgb = balanceRow == null ? null : (BrokerStatisticItem)balanceRow.Item;
            brokerName = mgb == null ? brokerName : mgb.BrokerName;

            BrokerStatisticItem mgt = totalRow == null ? null : (BrokerStatisticItem)totalRow.Item;
            brokerName = mgt == null ? brokerName : mgt.BrokerName;

            mglist.Add(mg);
            mglist.Add(mgg);
            mglist.Add(mgb);
            mglist.Add(mgt);
            return mglist;
        }

        /// <summary>
        /// Checking uses the given color, or takes a new one from the pool when none is given, and
        /// puts it in cell 1 of every row the broker has; unchecking clears that cell. affectedRows
        /// counts rows whose checked state actually changed. A broker with rows in all four tables
        /// going from unchecked to checked gives 4. Repeating the same state gives 0, and
        /// ToggleBroker then leaves the bars and chart alone.
        /// </summary>
        private Color ApplyBrokerColor(int brokerId, bool state, out int affectedRows, System.Drawing.Color color = default)
        {
            affectedRows = 0;
            List<TreeRow> lstRows = new List<TreeRow>();
            lstRows.Add(buyersTable.FindRow(brokerId.ToString() + buyersTable.Name));
            lstRows.Add(sellersTable.FindRow(brokerId.ToString() + sellersTable.Name));
            lstRows.Add(balanceTable.FindRow(brokerId.ToString() + balanceTable.Name));
            lstRows.Add(totalTable.FindRow(brokerId.ToString() + totalTable.Name));

            if (state)
            {
                color = color.IsEmpty ? colorPool.TakeColor() : color;
            }
            else
            {
                // On uncheck, ToggleBroker replaces this color with the one returned by
                // RemoveBrokerFromChart.
                color = lstRows[0]?.ForeColour ?? default;
            }

            foreach (TreeRow row in lstRows)
            {
                if (row != null)
                {
                    //         Устанавливаем цвет если состояние режима "активно"
                    //         Иначе - пустой цвет
                    if (state)
                    {
                        row.Cells[1].BackColour = color;
                    }
                    else
                    {
                        row.Cells[1].BackColour = Color.Empty;
                    }
                    var mgg = row.Item as BrokerStatisticItem;
                    //     Если режим отображения данных меняется, тогда увеличиваем affectedRows на 1
                    if (mgg.Data.IsChecked != state)
                    {
                        affectedRows = affectedRows + 1;
                        mgg.Data.IsChecked = state;
                    }
                    //                 Обновление цвета в таблице
                    mgg.Row.RefreshAllCells(row.Item);
                }
            }
            return color;
        }

        /// <summary>
        /// Runs on a pool thread started from RecalculateTotal. It empties the tables, bars and
        /// dispatcher, then, while historyLoaded is false, loads the period one day per request.
        /// Example: from Monday 10:00 to Wednesday 18:45 sends requests starting Monday, Tuesday
        /// and Wednesday at 10:00, each one day long. Included trades go to the dispatcher, and the
        /// time of the last one processed is kept for filtering queued quotes.
        /// </summary>
        private void LoadHistory(object obj)
        {
            ClearData();
            if (symbolLookup == null || symbolLookup.SelectedInstrument == null)
            {
                return;
            }

            this.historyLoaded = false;
            if (obj == null)
            {
                return;
            }
            loadingOverlay?.StartWaiting();

            Hashtable parameters = (Hashtable)obj;

            // Stays 0 when no included trade was loaded, and then every queued quote is replayed.
            long newestDateTime = 0;
            try
            {
                var start = (DateTime)parameters["from"];
                DateTime end = (DateTime)parameters["to"];

                for (long f = start.Ticks; f <= end.Ticks; f += TimeSpan.TicksPerDay)
                {
                    var request = BuildHistoryRequest(symbolLookup.SelectedInstrument, f, f + TimeSpan.TicksPerDay);

                    List<HistoryTrade> trades = CoreApp.GetHistoryClient()?.LoadAggressorTrades(request);

                    // If the client is missing, trades is null and this throws; the catch below
                    // reports it and the finally block still replays queued quotes and restores
                    // the brokers.
                    if (trades.Count >= 400000)
                    {
                        // The notice is shown for any day whose request returns 400000 or more
                        // trades. The trades that were returned are still processed.
                        Utils.Notify("History Limit Reached");
                    }

                    foreach (var result in trades)
                    {
                        if (!IsIncluded(includedTrades, result.AgressorFlag))
                        {
                            continue;
                        }

                        dispatcher.AddHistoryTrade(result, GetSessionStart(mainSession));
                        newestDateTime = result.TimeTicks;
                    }
                }

                // Checked flags are cleared because ClearData removed the bars.
                // RestoreSelectedBrokers in the finally block checks each broker again, and
                // AddBrokerBars only adds bars for an entry that is not checked.
                foreach (var row in selectedBrokers)
                {
                    row.Value.isChecked = false;
                }

                RefreshTables();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                Utils.Notify(ex.Message);
            }
            finally
            {
                // Only quotes newer than the last history trade are replayed; older ones are
                // dropped from the queue.
                while (pendingQuotes.TryDequeue(out var message))
                {
                    if (message.cTime.Ticks > newestDateTime)
                    {
                        this.processNewQuote(message);
                    }
                }
                // This flag is set only after the queue has been drained, so newQuote keeps
                // queueing until then and live quotes are not processed ahead of older queued
                // ones. A quote queued after the drain loop ends but before the flag flips is
                // picked up by a second drain once the flag is set.
                historyLoaded = true;
                while (pendingQuotes.TryDequeue(out var lateMessage))
                {
                    if (lateMessage.cTime.Ticks > newestDateTime)
                    {
                        this.processNewQuote(lateMessage);
                    }
                }

                // From here on, OnRangeApplied treats the load as finished, because loadThread is
                // null.
                loadingOverlay?.StopWaiting();
                loadThread = null;

                //Обработка пришедших сообщений
                BeginTablesUpdate();
                // Restored rows are written with table updates suspended. The lower panes are then
                // shown whatever the selection.
                RestoreSelectedBrokers();
                EndTablesUpdate();

                ShowLowerPanels();
            }
        }

        /// <summary>
        /// The dispatcher recomputes for the instrument, then one row is written per entry of each
        /// of its four result sets. Rows are never removed here.
        /// </summary>
        private void RefreshTables()
        {
            dispatcher.Recalculate(symbolLookup.SelectedInstrument);

            //Добавление строк в таблицы
            foreach (var data in dispatcher.GetBuyers())
            {
                UpdateRow(new BrokerRowKey { BrokerId = data.SourceId, Type = AggressorBalanceType.Buyer }, buyersTable, data);
            }

            foreach (var data in dispatcher.GetSellers())
            {
                UpdateRow(new BrokerRowKey { BrokerId = data.SourceId, Type = AggressorBalanceType.Seller }, sellersTable, data);
            }

            foreach (var data in dispatcher.GetBalances())
            {
                UpdateRow(new BrokerRowKey { BrokerId = data.SourceId, Type = AggressorBalanceType.Balance }, balanceTable, data);
            }

            foreach (var data in dispatcher.GetTotals())
            {
                UpdateRow(new BrokerRowKey { BrokerId = data.SourceId, Type = AggressorBalanceType.Total }, totalTable, data);
            }
        }

        /// <summary>
        /// Cancels any running load and arms the reload that RecalculateTotal starts two calls
        /// later, so loading never runs on the caller's thread. Exceptions are swallowed.
        /// </summary>
        private void ScheduleReload(bool resetseries = true, Action reloadCallback = null)
        {
            try
            {
                StopLoad();
                reloadPending = true;
                reloadTicks = 0;
            }
            catch { }
        }

        /// <summary>
        /// Runs on a pool thread with the handle that was current when StopLoad was called. If
        /// loadThread has changed since then, the call does nothing, so a newer load is not
        /// aborted. When no load was running, both handles are null, so the data is still cleared.
        /// loadThread is reset in the finally block.
        /// </summary>
        private void AbortLoad(object obj)
        {
            if (!ReferenceEquals(obj, loadThread))
            {
                return;
            }
            try
            {
                loadThread?.Abort();
                ClearData();
                return;
            }
            catch { }
            finally
            {
                try
                {
                    loadThread = null;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Cancellation is handed to a pool thread, so the caller does not wait for the abort.
        /// </summary>
        private void StopLoad()
        {
            AppContext2.ThreadPoolHelper.Start(new WaitCallback(AbortLoad), loadThread);
        }

        /// <summary>
        /// Picks are limited to the last 90 days up to today, and the picker starts at the current
        /// exchange time. The period list is replaced by Daily and Range, with their localization
        /// keys as values for OnPeriodChanged. SelectedIndex is set before SelectedIndexChanged is
        /// attached, so building the selector does not schedule a reload.
        /// </summary>
        private void CreatePeriodSelector()
        {
            periodSelector = new NewTradeSelector(false, false);
            periodSelector.CompactMode = true;
            periodSelector.Dock = System.Windows.Forms.DockStyle.Top;
            periodSelector.Padding = new Padding(108, 0, 0, 0);
            periodSelector.Height = 25;
            periodSelector.Location = new Point(108, 1);

            periodSelector.RangePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            periodSelector.RangePicker.MinDate = DateTime.Now.Date.AddDays(-90);
            periodSelector.RangePicker.MaxDate = DateTime.Now.Date;
            periodSelector.RangePicker.ToMinDate = periodSelector.RangePicker.ToMaxDate = DateTime.Now.Date;
            periodSelector.RangePicker.Value = AppContext2.AppContext.CurrentUser().GetTimeConverter().ToExchangeTime(
                Utils.GetNow(), AppContext2.AppContext.CurrentUser().FunctionAccess.DCache);
            periodSelector.RangePicker.DateTimePickerType = DateTimePickerType.DateRange;
            periodSelector.AttachHost(null);
            periodSelector.AfterGetRange += OnRangeApplied;

            ((System.Collections.ArrayList)periodSelector.PeriodCombo.Items).Clear();
            ((System.Collections.ArrayList)periodSelector.PeriodCombo.Items).Add(new Utils.ComboItem(Localizer.Get("panel.selector.DC.Daily"), "panel.selector.DC.Daily"));
            ((System.Collections.ArrayList)periodSelector.PeriodCombo.Items).Add(new Utils.ComboItem(Localizer.Get("panel.selector.DC.Range"), "panel.selector.DC.Range"));
            periodSelector.PeriodCombo.SelectedIndex = 0;
            periodSelector.PeriodCombo.SelectedIndexChanged += OnPeriodChanged;

            toolbarPanel.Controls.Add(periodSelector);
        }

        /// <summary>
        /// Empties all four tables and the bars, keeping the header labels, and resets the
        /// dispatcher, so the next load starts with no collected data.
        /// </summary>
        private void ClearData(bool resetSeries = true)
        {
            buyersTable.ClearRows();
            sellersTable.ClearRows();
            balanceTable.ClearRows();
            totalTable.ClearRows();
            ClearBars();

            dispatcher.Reset();
        }
        #endregion
    }

}
