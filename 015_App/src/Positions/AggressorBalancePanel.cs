// The balance bars' layout table (the older rendering's BalanceBarsLayout): a plain table layout.
using zh = System.Windows.Forms.TableLayoutPanel;

namespace Positions
{
    [Controls2.ScreenNameAttribute("AggressorBalancePanel")]
    public partial class AggressorBalancePanel : App.Panels.ApplicationPanelBase
    {
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                // The toolbar strip kfa follows the same flag as the base property, so hiding the
                // toolbar also hides the symbol lookup, the trade selector and the search host
                // kez, all of which live in that strip.
                this.kfa.Visible = (base.ShowToolBar = value);
                // Changing the strip's visibility changes the height left for the blocks below it,
                // so each collapsible block resizes its content to its new height.
                this.RefreshCollapsiblePanels();
                // The search control is bound to whichever table the selected tab shows, and it
                // gets no host panel while the toolbar is hidden. This relies on a tab always
                // being selected, which the constructor sets up by selecting index 0.
                QuickTableControls.QuickTable a = this.keq.SelectedTabItem.AttachedControl as QuickTableControls.QuickTable;
                base.SetUpSearchControl(a, this.ShowToolBar ? this.kez : null, false);
            }
        }

        public override void ReInitialize()
        {
            base.ReInitialize();
            // Besides the base reset, the trade selector's current selection is cleared.
            this.kev.ResetSelection();
        }

        public override global::System.Xml.XmlElement XmlSettings
        {
            get
            {
                global::System.Xml.XmlElement xmlSettings = base.XmlSettings;
                // Each of the four tables writes its state under its own wrapper element:
                // buyersTable, sellersTable, balanceTable and totalTable. An exception at any step
                // is swallowed, so the returned settings keep whatever wrapper elements were
                // appended before it.
                try
                {
                    global::System.Xml.XmlElement xmlElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("buyersTable");
                    xmlElement.AppendChild(this.keg.StateXml);
                    xmlSettings.AppendChild(xmlElement);
                    global::System.Xml.XmlElement xmlElement2 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("sellersTable");
                    xmlElement2.AppendChild(this.keh.StateXml);
                    xmlSettings.AppendChild(xmlElement2);
                    global::System.Xml.XmlElement xmlElement3 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("balanceTable");
                    xmlElement3.AppendChild(this.kei.StateXml);
                    xmlSettings.AppendChild(xmlElement3);
                    global::System.Xml.XmlElement xmlElement4 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("totalTable");
                    xmlElement4.AppendChild(this.kej.StateXml);
                    xmlSettings.AppendChild(xmlElement4);
                }
                catch
                {
                }
                return xmlSettings;
            }
            set
            {
                // Wrapper elements are matched by name among the direct children only. The table
                // state is the wrapper's first child node, taken as an element, which is null if
                // that node is not an element. A table whose wrapper is absent keeps its current
                // state.
                base.XmlSettings = value;
                for (int i = 0; i < value.ChildNodes.Count; i++)
                {
                    if (value.ChildNodes[i].NodeType == global::System.Xml.XmlNodeType.Element && value.ChildNodes[i].Name == "buyersTable")
                    {
                        this.keg.StateXml = (value.ChildNodes[i] as global::System.Xml.XmlElement).ChildNodes[0] as global::System.Xml.XmlElement;
                    }
                    if (value.ChildNodes[i].NodeType == global::System.Xml.XmlNodeType.Element && value.ChildNodes[i].Name == "sellersTable")
                    {
                        this.keh.StateXml = (value.ChildNodes[i] as global::System.Xml.XmlElement).ChildNodes[0] as global::System.Xml.XmlElement;
                    }
                    if (value.ChildNodes[i].NodeType == global::System.Xml.XmlNodeType.Element && value.ChildNodes[i].Name == "balanceTable")
                    {
                        this.kei.StateXml = (value.ChildNodes[i] as global::System.Xml.XmlElement).ChildNodes[0] as global::System.Xml.XmlElement;
                    }
                    if (value.ChildNodes[i].NodeType == global::System.Xml.XmlNodeType.Element && value.ChildNodes[i].Name == "totalTable")
                    {
                        this.kej.StateXml = (value.ChildNodes[i] as global::System.Xml.XmlElement).ChildNodes[0] as global::System.Xml.XmlElement;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the whole layout in code. A top strip kfa holds the symbol lookup, the trade
        /// selector and the search host. Below it, kfd holds two nested horizontal splitters that
        /// stack three collapsible blocks: the tables (kfh), the bar table (kfi) and the chart
        /// (kfj). No data is loaded here; a load follows a symbol selection through
        /// OnSymbolChanged, OnPeriodChanged and ScheduleReload.
        /// </summary>
        public AggressorBalancePanel(Charting.AppContext application, bool satelite) : base(application, satelite)
        {
            // Live quotes that arrive while history is loading are parked in this queue and
            // replayed at the end of LoadHistory.
            this.kgl = new global::System.Collections.Concurrent.ConcurrentQueue<com.TalnoNor.Trading.message.QuoteMessage>();
            this.HeaderButtons = App.Panels.HeaderButtonFlags.Settings;
            // All trade types count until callBack restores a saved choice.
            this.kfs = AggressorBalancePanel.IncludedTradesType.All;
            // Holds the selected brokers, keyed by external id, each with its chart colour,
            // history and checked flag. It is saved in Properties and kept across reloads, unlike
            // the tables, which ResetData clears.
            this.kft = new global::System.Collections.Concurrent.ConcurrentDictionary<string, com.TalnoNor.Trading.Charts.ColorAndHistoryPair>();
            this.kfq = new OrderTypes.InstrumentStatistics();
            this.kfp = new BrokerColorPool(AppContext2.Instance.GetTheme());
            this.zch = true;
            this.zdq = true;
            // kgb counts RecalculateTotal calls toward the refresh on every second call. kgc is
            // the next free row of the bar table, since row 0 holds the column labels.
            this.kgb = 0;
            this.kgc = 1;
            // kfd fills the panel and hosts the splitter stack. kfa, docked at the top with a
            // height of 34, is the toolbar strip.
            this.kfd = new AdvancedControls.AdvancedPanel();
            this.kfd.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.kfd.Padding = new global::System.Windows.Forms.Padding(0, 8, 0, 0);
            base.Controls.Add(this.kfd);
            this.kfa = new AdvancedControls.AdvancedPanel();
            this.kfa.Dock = global::System.Windows.Forms.DockStyle.Top;
            this.kfa.Height = 34;
            this.kfa.Padding = new global::System.Windows.Forms.Padding(0, 8, 0, 0);
            base.Controls.Add(this.kfa);
            // The symbol lookup kew sits at the left of the strip. Its SymbolChanged event is what
            // starts each data load.
            this.kew = new AccountLookup.AdvancedSymbolLookup(AccountLookup.InstrumentFilter.Create(Data2.InstrumentSortType.BySymbol, null), global::Charting.UserSession.Current, TradeHistory.SubscriptionFlags.AggressorBalance, null);
            this.kew.SymbolChanged += this.OnSymbolChanged;
            this.kew.SetBounds(8, 8, 150, 21);
            this.kfa.Controls.Add(this.kew);
            // kez hosts the search control at the strip's right edge. Its x is computed from kfa's
            // width at this point, and the right anchor keeps that gap when the strip resizes.
            this.kez = new global::System.Windows.Forms.Panel();
            this.kez.Size = new global::System.Drawing.Size(22, 25);
            this.kez.AutoSize = true;
            this.kez.Location = new global::System.Drawing.Point(this.kfa.Width - this.kez.Width - 8, 8);
            this.kez.Anchor = (global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Right);
            this.kfa.Controls.Add(this.kez);
            // kfb holds the tab strip and the four tables; it becomes the content of the data
            // block kfh.
            this.kfb = new AdvancedControls.AdvancedPanel();
            this.kfb.Size = new global::System.Drawing.Size(620, 500);
            // Four labels form row 0 of the bar table and head its columns. ClearBrokerBars keeps
            // them and removes everything else.
            this.kem = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.kem.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;
            this.kem.Dock = global::System.Windows.Forms.DockStyle.Top;
            this.kem.Anchor = (global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left);
            this.ken = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.ken.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;
            this.ken.Dock = global::System.Windows.Forms.DockStyle.Top;
            this.ken.Anchor = (global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left);
            this.keo = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.keo.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;
            this.keo.Dock = global::System.Windows.Forms.DockStyle.Top;
            this.keo.Anchor = (global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left);
            this.kep = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.kep.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;
            this.kep.Dock = global::System.Windows.Forms.DockStyle.Top;
            this.kep.Anchor = (global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left);
            this.kfc = new AdvancedControls.AdvancedPanel();
            this.kfc.Size = new global::System.Drawing.Size(620, 145);
            // kel, created through the zh alias as a TableLayoutPanel, has four equal columns, one
            // per measure: buy, sell, balance and total. Each selected broker adds one row of four
            // value bars below the labels.
            this.kel = new zh();
            this.kel.AutoSize = true;
            this.kel.AutoSizeMode = global::System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.kel.Anchor = (global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right);
            this.kel.Width = this.Width - 89;
            this.kel.ColumnCount = 4;
            this.kel.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 25f));
            this.kel.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 25f));
            this.kel.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 25f));
            this.kel.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 25f));
            this.kfc.Controls.Add(this.kel);
            this.kel.Controls.Add(this.kem, 0, 0);
            this.kel.Controls.Add(this.ken, 1, 0);
            this.kel.Controls.Add(this.keo, 2, 0);
            this.kel.Controls.Add(this.kep, 3, 0);
            // The chart kex fills this group, which becomes the content of the evolution block
            // kfj.
            global::AdvancedControls.AdvancedPanel chartGroup = new AdvancedControls.AdvancedPanel();
            chartGroup.Size = new global::System.Drawing.Size(620, 169);
            this.kex = new AggressorBalanceChart();
            this.kex.Dock = global::System.Windows.Forms.DockStyle.Fill;
            chartGroup.Controls.Add(this.kex);
            // keg, keh, kei and kej are set up alike for buyers, sellers, balance and total. Each
            // table's Name is part of the row key that GetBrokerItems and ApplyBrokerState look
            // up, so renaming a table changes those keys.
            this.keg = new QuickTableControls.QuickTable();
            this.keg.Name = "Buyer";
            // The table is bound to an empty item as its row template; real rows are created later
            // by UpdateRow.
            this.keg.BindTable(new Accounts.AggressoBalanceItem(string.Empty, null, null), this);
            this.keg.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.keg.Visible = false;
            this.keg.PopupMenu = this.PopupMenu;
            this.keg.AutoSizeColumns = true;
            this.keg.AllowSorting = true;
            this.keg.AllowColumnReorder = true;
            this.keg.AllowTotal = true;
            // All four tables sort by column 2. keg leaves sortDescending unset, while the other
            // three set it to true.
            this.keg.SortColumnIndex = 2;
            this.keg.tableColumns[4].qzx = true;
            this.keg.tableColumns[5].qzx = true;
            // Column 0 is the checkbox that selects a broker. OnAfterEditItem turns an edit in
            // that column into ToggleBroker.
            this.keg.tableColumns[0].IsCheckBox = true;
            this.keg.AfterEditItem += this.OnAfterEditItem;
            this.keg.ShowFilterRow = false;
            // Each table accepts drops. OnTableDragEnter decides which payloads are accepted, and
            // OnTableDragDrop passes them on to AccessControl.
            this.keg.AllowDrop = true;
            this.keg.DragEnter += this.OnTableDragEnter;
            this.keg.DragDrop += this.OnTableDragDrop;
            this.kfb.Controls.Add(this.keg);
            this.keh = new QuickTableControls.QuickTable();
            this.keh.Name = "Seller";
            this.keh.BindTable(new Accounts.AggressoBalanceItem(string.Empty, null, null), this);
            this.keh.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.keh.Visible = false;
            this.keh.PopupMenu = this.PopupMenu;
            this.keh.AutoSizeColumns = true;
            this.keh.AllowSorting = true;
            this.keh.AllowColumnReorder = true;
            this.keh.AllowTotal = true;
            this.keh.sortDescending = true;
            this.keh.tableColumns[4].qzx = true;
            this.keh.tableColumns[5].qzx = true;
            this.keh.AfterEditItem += this.OnAfterEditItem;
            this.keh.tableColumns[0].IsCheckBox = true;
            this.keh.ShowFilterRow = false;
            this.keh.SortColumnIndex = 2;
            this.keh.AllowDrop = true;
            this.keh.DragEnter += this.OnTableDragEnter;
            this.keh.DragDrop += this.OnTableDragDrop;
            this.kfb.Controls.Add(this.keh);
            this.kei = new QuickTableControls.QuickTable();
            this.kei.Name = "Balance";
            this.kei.BindTable(new Accounts.AggressoBalanceItem(string.Empty, null, null), this);
            this.kei.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.kei.Visible = false;
            this.kei.PopupMenu = this.PopupMenu;
            this.kei.AutoSizeColumns = true;
            this.kei.AllowSorting = true;
            this.kei.AllowColumnReorder = true;
            this.kei.AllowTotal = true;
            this.kei.sortDescending = true;
            this.kei.tableColumns[4].qzx = true;
            this.kei.tableColumns[5].qzx = true;
            this.kei.AfterEditItem += this.OnAfterEditItem;
            this.kei.tableColumns[0].IsCheckBox = true;
            this.kei.ShowFilterRow = false;
            this.kei.SortColumnIndex = 2;
            this.kei.AllowDrop = true;
            this.kei.DragEnter += this.OnTableDragEnter;
            this.kei.DragDrop += this.OnTableDragDrop;
            this.kfb.Controls.Add(this.kei);
            this.kej = new QuickTableControls.QuickTable();
            this.kej.Name = "Total";
            this.kej.BindTable(new Accounts.AggressoBalanceItem(string.Empty, null, null), this);
            this.kej.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.kej.Visible = false;
            this.kej.PopupMenu = this.PopupMenu;
            this.kej.AutoSizeColumns = true;
            this.kej.AllowSorting = true;
            this.kej.AllowColumnReorder = true;
            this.kej.AllowTotal = true;
            this.kej.sortDescending = true;
            this.kej.tableColumns[4].qzx = true;
            this.kej.tableColumns[5].qzx = true;
            // Only the total table hides column 5.
            this.kej.tableColumns[5].Hidden = true;
            this.kej.AfterEditItem += this.OnAfterEditItem;
            this.kej.tableColumns[0].IsCheckBox = true;
            this.kej.ShowFilterRow = false;
            this.kej.SortColumnIndex = 2;
            this.kej.AllowDrop = true;
            this.kej.DragEnter += this.OnTableDragEnter;
            this.kej.DragDrop += this.OnTableDragDrop;
            this.kfb.Controls.Add(this.kej);
            // kek is the loading overlay. LoadHistory starts and stops it, and destroy disposes
            // it.
            this.kek = new WaitingController(this);
            // The tab strip shows one table at a time. Each tab's AttachedControl is the table it
            // shows, and OnSelectedTabChanged makes that table the PositionStore.
            this.keq = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip();
            this.keq.Dock = global::System.Windows.Forms.DockStyle.Top;
            this.keq.DrawBottomLine = true;
            this.keq.LeftPadding = 8;
            this.keq.OffsetBetweenTabs = 2;
            this.keq.Name = "tabStrip";
            this.keq.SelectedTabItem = null;
            this.keq.ShowTooltips = false;
            this.keq.Height = 25;
            this.keq.TabIndex = 0;
            this.keq.AdvancedTabStripStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStripStyle.TabConnectedToContainer;
            this.keq.addButton.Visible = false;
            this.keq.SelectedTabChanged += this.OnSelectedTabChanged;
            this.kfb.Controls.Add(this.keq);
            this.ker = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabItem("Buyers");
            this.ker.AllowClose = false;
            this.ker.AttachedControl = this.keg;
            this.keq.TabItems.AddTabItem(this.ker);
            this.kes = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabItem("Sellers");
            this.kes.AllowClose = false;
            this.kes.AttachedControl = this.keh;
            this.keq.TabItems.AddTabItem(this.kes);
            this.ket = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabItem("Balance");
            this.ket.AllowClose = false;
            this.ket.AttachedControl = this.kei;
            this.keq.TabItems.AddTabItem(this.ket);
            this.keu = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabItem("Total");
            this.keu.AllowClose = false;
            this.keu.AttachedControl = this.kej;
            this.keq.TabItems.AddTabItem(this.keu);
            // Starting on the first tab keeps SelectedTabItem non-null, which ShowToolBar and
            // ResetToDefaults rely on.
            this.keq.SelectedTabIndex = 0;
            // The search control is first set up with no table. SetUpSearchControl binds it to a
            // table when the tab changes or the toolbar is toggled.
            base.InitializeSearchControl(null, this.kez);
            this.CommandHandler.Padding = new global::System.Windows.Forms.Padding(0, 0, 0, 0);
            this.CreateTradeSelector();
            this.BuildPopupMenu(false);
            // Each block wraps its content under a 25-pixel header, and the collapse handlers
            // shrink a collapsed block to that same 25 pixels.
            this.kfh = new OrderEntry2.CollapsiblePanel(this.kfb, new global::System.Windows.Forms.Panel(), 25);
            this.kfh.CollapseState_Changed += this.OnDataCollapseChanged;
            this.kfh.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.kfi = new OrderEntry2.CollapsiblePanel(this.kfc, new global::System.Windows.Forms.Panel(), 25);
            this.kfi.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.kfi.CollapseState_Changed += this.OnDiagramsCollapseChanged;
            this.kfj = new OrderEntry2.CollapsiblePanel(chartGroup, new global::System.Windows.Forms.Panel(), 25);
            this.kfj.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.kfj.CollapseState_Changed += this.OnEvolutionCollapseChanged;
            // kff stacks the bar block over the chart block, and kfe stacks the data block over
            // kff. So kfe's splitter sits between the tables and the two lower blocks. Both
            // containers share the handlers for hover highlight, grip drawing and focus.
            this.kff = new global::System.Windows.Forms.SplitContainer();
            this.kff.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.kff.SplitterWidth = 4;
            this.kff.Orientation = global::System.Windows.Forms.Orientation.Horizontal;
            this.kff.Panel1.Controls.Add(this.kfi);
            this.kff.Panel2.Controls.Add(this.kfj);
            this.kff.SplitterMoved += this.OnSplitterMoved;
            this.kff.Paint += this.OnSplitterPaint;
            this.kff.MouseEnter += this.OnSplitterMouseEnter;
            this.kff.MouseLeave += this.OnSplitterMouseLeave;
            this.kff.GotFocus += this.OnSplitterGotFocus;
            this.kfe = new global::System.Windows.Forms.SplitContainer();
            this.kfe.SplitterWidth = 4;
            this.kfe.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.kfe.Orientation = global::System.Windows.Forms.Orientation.Horizontal;
            this.kfe.Panel1.Controls.Add(this.kfh);
            this.kfe.SplitterMoved += this.OnSplitterMoved;
            this.kfe.GotFocus += this.OnSplitterGotFocus;
            this.kfe.Paint += this.OnSplitterPaint;
            this.kfe.MouseEnter += this.OnSplitterMouseEnter;
            this.kfe.MouseLeave += this.OnSplitterMouseLeave;
            this.kfe.Panel2.Controls.Add(this.kff);
            this.kfd.Controls.Add(this.kfe);
            this.ProcessHotkeysMenu();
            // OnPanelLoad hides the lower blocks when the panel is first loaded.
            this.Load += this.OnPanelLoad;
            // Splitter distances start at -1, meaning that no saved position exists yet. The blocks
            // count as hidden until a load shows them, so a load before that keeps the restored ones.
            this.kgd = -1;
            this.kge = -1;
            this.kfz = true;
            this.kgg = false;
            this.kgh = false;
            this.kgi = false;
            // Captions and theme colours are applied last, once every control they touch exists.
            // Both methods null-check their controls.
            this.Localize();
            this.ThemeChanged();
        }

        /// <summary>
        /// A dropped string is wrapped in a one-element array, and a dropped object[] is passed as
        /// it is; either goes to AccessControl.attach together with this panel. Nothing happens
        /// when AccessControl has no instance or the data is null. Here a string payload is checked
        /// first, whereas OnTableDragEnter checks for object[] first.
        /// </summary>
        private void OnTableDragDrop(object sender, global::System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(string)))
            {
                object obj = e.Data.GetData(typeof(string));
                if (obj != null && App.Panels.AccessControl.Instance != null)
                {
                    App.Panels.AccessControl.Instance.attach(this, new object[]
                    {
                        obj
                    });
                    return;
                }
            }
            else if (e.Data.GetDataPresent(typeof(object[])))
            {
                object[] array = (object[])e.Data.GetData(typeof(object[]));
                if (array != null && App.Panels.AccessControl.Instance != null)
                {
                    App.Panels.AccessControl.Instance.attach(this, array);
                }
            }
        }

        /// <summary>
        /// Decides the drag effect from the dragged objects. The effect is Copy when the first
        /// object's exact runtime type is listed in singleTypes, and None otherwise. The loop
        /// returns on its first pass, so later objects are never checked, and an empty array falls
        /// through to None. The comparison is type equality, so subclasses of a listed type are
        /// refused.
        /// </summary>
        private void OnTableDragEnter(object sender, global::System.Windows.Forms.DragEventArgs e)
        {
            object[] array = null;
            if (e.Data.GetDataPresent(typeof(object[])))
            {
                array = (object[])e.Data.GetData(typeof(object[]));
            }
            else if (e.Data.GetDataPresent(typeof(string)))
            {
                array = new object[]
                {
                    e.Data.GetData(typeof(string))
                };
            }
            if (array != null)
            {
                foreach (object obj in array)
                {
                    bool flag = true;
                    global::System.Type[] array2 = this.singleTypes;
                    for (int j = 0; j < array2.Length; j++)
                    {
                        if (obj.GetType() == array2[j])
                        {
                            flag = false;
                        }
                    }
                    if (flag)
                    {
                        e.Effect = global::System.Windows.Forms.DragDropEffects.None;
                        return;
                    }
                    e.Effect = global::System.Windows.Forms.DragDropEffects.Copy;
                    return;
                }
            }
            e.Effect = global::System.Windows.Forms.DragDropEffects.None;
        }

        /// <summary>
        /// kfy is false before the first load completes and during every load. While it is false,
        /// quotes are queued instead of applied, so they do not mix with history being rebuilt;
        /// LoadHistory replays the queue afterwards.
        /// </summary>
        public override void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {
            if (!this.kfy)
            {
                this.kgl.Enqueue(message);
                return;
            }
            this.ProcessQuote(message);
        }

        /// <summary>
        /// Applies one live trade to the statistics in kfq. Only a Quote3Message counts, and only
        /// when its trade type passes the kfs filter and broker data is present with a source id
        /// other than 0 and -1. The result reaches the screen through two dirty flags read by
        /// RecalculateTotal: kfx for the tables, set on every counted trade, and kfw for the chart,
        /// set only when the buyer or seller is a selected broker. Any exception drops the message.
        /// </summary>
        private void ProcessQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {
            try
            {
                com.TalnoNor.Trading.message.Quote3Message quote3Message = message as com.TalnoNor.Trading.message.Quote3Message;
                if (quote3Message == null)
                {
                    return;
                }
                if (!AggressorBalancePanel.IsIncludedTrade(this.kfs, quote3Message.LType) || !quote3Message.Brokers.HasValue || quote3Message.Brokers.Value.GetSourceId() == 0L || quote3Message.Brokers.Value.GetSourceId() == -1L)
                {
                    return;
                }
                int buyerId;
                int sellerId;
                // AddQuote returns the ids of both sides. They are mapped to external ids because
                // kft is keyed by external id.
                this.kfq.AddQuote(quote3Message, AggressorBalancePanel.GetSessionStart(this.kfk), out buyerId, out sellerId);
                if (this.kft.ContainsKey(this.kfq.GetExternalId(buyerId)) || this.kft.ContainsKey(this.kfq.GetExternalId(sellerId)))
                {
                    this.kfw = true;
                }
                this.kfx = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is called periodically. Table sorting, bar layout and chart refresh run only on
        /// every second call, which batches the bursts of updates coming from live trades, and
        /// only once the panel has its window (they are invoked on it).
        /// </summary>
        public override void RecalculateTotal()
        {
            this.kgb++;
            this.kgf++;
            // For example, calls 1 and 2 raise kgb to 1 and 2; on the second call it is reset to 0
            // and the refresh runs, so calls 2, 4 and 6 refresh. Without a window handle the
            // counter keeps growing, and the first call after the handle exists refreshes.
            if (this.kgb >= 2 && this.IsHandleCreated)
            {
                this.kgb = 0;
                this.SortTables();
                // ArrangeBars moves controls, so it is marshalled to kel's thread with a blocking
                // Invoke.
                this.kel.Invoke(new global::System.Action(delegate()
                {
                    this.ArrangeBars();
                }));
                if (this.kfw)
                {
                    this.kfw = false;
                    // Each selected broker's history is rebuilt from kfq for the current session,
                    // then handed to the chart on the chart's own thread.
                    foreach (string key in this.kft.Keys)
                    {
                        this.kft[key].history = this.kfq.GetSessionHistory(this.kft[key].id, AggressorBalancePanel.GetSessionStart(this.kfk));
                    }
                    this.kex.Invoke(new global::System.Action(delegate()
                    {
                        this.kex.SetHistories(this.kft);
                    }));
                }
                // The tables are refreshed only when a trade was counted since the last refresh.
                if (this.kfx)
                {
                    this.kfx = false;
                    this.RefreshTables();
                }
            }
            // A reload armed by ScheduleReload starts once kgf exceeds 1. ScheduleReload sets kgf
            // to 0, so the load begins on the second call after it. Each further ScheduleReload in
            // between resets the count, so a burst of requests leads to a single load. The from
            // and to times computed by OnPeriodChanged reach the loader thread in a Hashtable.
            if (this.kgj && this.kgf > 1)
            {
                this.kgj = false;
                global::System.Collections.Hashtable hashtable = new global::System.Collections.Hashtable();
                hashtable["from"] = this.kfo;
                hashtable["to"] = this.kfn;
                // While the lower blocks are shown, their splitter positions are saved first, so
                // that ShowCharts at the end of the load puts them back where they were.
                if (!this.kfz)
                {
                    this.SaveSplitterDistances();
                }
                this.kfm = Core2.ThreadPool2.StartThread(new global::System.Threading.WaitCallback(this.LoadHistory), hashtable);
            }
            base.RecalculateTotal();
        }

        /// <summary>
        /// Marks the chart histories dirty, so the next batched tick of RecalculateTotal rebuilds
        /// them, and recomputes the evolution header.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            this.kfw = true;
            this.UpdateEvolutionHeader();
        }

        /// <summary>
        /// LoadHistory reads and clears kgm and passes it to every history query of that load.
        /// </summary>
        public void ForceReload()
        {
            this.kgm = true;
            this.OnPeriodChanged(null, global::System.EventArgs.Empty);
        }

        /// <summary>
        /// Nothing is done until the user session is ready. The linked-instrument task is started
        /// without being awaited: when a restored symbol is pending in kga, the task finishes after
        /// base.populate has run, and with no pending symbol the lookup is reset at once.
        /// </summary>
        public override void populate()
        {
            if (!global::Charting.UserSession.Current.IsReady)
            {
                return;
            }
            this.LoadLinkedInstrumentAsync();
            base.populate();
        }

        /// <summary>
        /// Note listeners are removed and any running load is aborted before the overlay is
        /// disposed. kek is then set to null; LoadHistory and ThemeChanged null-check it.
        /// </summary>
        public override void destroy()
        {
            this.UnsubscribeNotes();
            this.StopLoading();
            global::System.ComponentModel.Component component = this.kek;
            if (component != null)
            {
                component.Dispose();
            }
            this.kek = null;
            base.destroy();
        }

        /// <summary>
        /// Applies a symbol linked from another panel. A description the instrument cache cannot
        /// resolve is ignored. An empty lookup is reset first. The selection is made only when it
        /// differs from the current one, so linking the current symbol does not start a second load
        /// through OnSymbolChanged.
        /// </summary>
        public override void SymbolLinking_In(global::LorbeVik.Cache.Instruments.InstrumentDescription symbol, App.Panels.ApplicationPanelBase app = null)
        {
            if (symbol != null && this.kew != null)
            {
                Trading.Orders.IInstrument instrument = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(symbol);
                if (instrument == null)
                {
                    return;
                }
                if (this.kew.IsEmpty && this.FeatureToggles != null && global::Charting.UserSession.Current != null)
                {
                    this.kew.ResetLookup(null, false);
                }
                if (this.kew.SelectedInstrument != instrument)
                {
                    this.kew.SelectInstrumentInternalAsync(instrument, false);
                }
            }
        }

        /// <summary>
        /// Tab captions and the bar-table column labels use the same translation keys, so they show
        /// the same words. The block headers (ahnt) are set here, and UpdateEvolutionHeader later
        /// adds the session date to the evolution header when brokers are selected.
        /// </summary>
        public override void Localize()
        {
            if (this.ker != null)
            {
                this.ker.Text = Charting.Localization2.Translate("panel.aggressorBalancePanel.Buyers");
            }
            if (this.kes != null)
            {
                this.kes.Text = Charting.Localization2.Translate("panel.aggressorBalancePanel.Sellers");
            }
            if (this.ket != null)
            {
                this.ket.Text = Charting.Localization2.Translate("panel.aggressorBalancePanel.Balance");
            }
            if (this.keu != null)
            {
                this.keu.Text = Charting.Localization2.Translate("panel.aggressorBalancePanel.Total");
            }
            if (this.keg != null)
            {
                this.keg.EmptyText = Charting.Localization2.Translate("panel.aggressorBalancePanel.NoData");
                this.keg.Localize();
            }
            if (this.keh != null)
            {
                this.keh.EmptyText = Charting.Localization2.Translate("panel.aggressorBalancePanel.NoData");
                this.keh.Localize();
            }
            if (this.kei != null)
            {
                this.kei.EmptyText = Charting.Localization2.Translate("panel.aggressorBalancePanel.NoData");
                this.kei.Localize();
            }
            if (this.kej != null)
            {
                this.kej.EmptyText = Charting.Localization2.Translate("panel.aggressorBalancePanel.NoData");
                this.kej.Localize();
            }
            if (this.kew != null)
            {
                Forms2.ToolTipService.Instance().SetToolTip(this.kew, Charting.Localization2.Translate("panel.aggressorBalancePanel.symbolsLookup.ToolTip"), false, false);
            }
            if (this.kfh != null)
            {
                this.kfh.ahnt = Charting.Localization2.Translate("panel.aggressorBalancePanel.DataBlock");
            }
            if (this.kfi != null)
            {
                this.kfi.ahnt = Charting.Localization2.Translate("panel.aggressorBalancePanel.DiagramsBlock");
            }
            if (this.kfj != null)
            {
                this.kfj.ahnt = Charting.Localization2.Translate("panel.aggressorBalancePanel.EvolutionInTimeBlock");
            }
            if (this.kem != null)
            {
                this.kem.Text = Charting.Localization2.Translate("panel.aggressorBalancePanel.Buyers");
            }
            if (this.ken != null)
            {
                this.ken.Text = Charting.Localization2.Translate("panel.aggressorBalancePanel.Sellers");
            }
            if (this.keo != null)
            {
                this.keo.Text = Charting.Localization2.Translate("panel.aggressorBalancePanel.Balance");
            }
            if (this.kep != null)
            {
                this.kep.Text = Charting.Localization2.Translate("panel.aggressorBalancePanel.Total");
            }
            ChartViews.ChartHost chartHost = this.kex;
            if (chartHost != null)
            {
                chartHost.Localize();
            }
            OrderEntry2.NewTradeSelector tradeSelector = this.kev;
            if (tradeSelector != null)
            {
                tradeSelector.RefreshCaptions();
            }
            base.Localize();
        }

        /// <summary>
        /// Applies theme colours to each container and child control, then re-colours the brokers:
        /// the colour pool kfp receives the new theme, and RefreshBarColors maps each existing
        /// bar's colour through it. The splitter grip bitmap kfl and the hover brush kgk used by
        /// OnSplitterPaint are also loaded here. The constructor calls this method, so both exist
        /// before any splitter paints.
        /// </summary>
        public override void ThemeChanged()
        {
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            if (this.kfb != null)
            {
                this.kfb.BackColor = AppContext2.Instance.ThemeColors.Colors.CollapsiblePanel_BackColor;
            }
            if (this.kew != null)
            {
                this.kew.LoadThemeResources();
            }
            if (this.keq != null)
            {
                this.keq.ThemeChanged();
            }
            if (this.keg != null)
            {
                this.keg.ThemeChanged();
            }
            if (this.keh != null)
            {
                this.keh.ThemeChanged();
            }
            if (this.kei != null)
            {
                this.kei.ThemeChanged();
            }
            if (this.kej != null)
            {
                this.kej.ThemeChanged();
            }
            if (this.kfd != null)
            {
                this.kfd.BackColor = AppContext2.Instance.ThemeColors.Colors.AccountPerformance_ContainerBackColor;
            }
            OrderEntry2.NewTradeSelector tradeSelector = this.kev;
            if (tradeSelector != null)
            {
                tradeSelector.ThemeChanged();
            }
            if (this.kfc != null)
            {
                this.kfc.BackColor = AppContext2.Instance.ThemeColors.Colors.AccountPerformance_CollapsedPanelBackColor;
            }
            OrderEntry2.CollapsiblePanel dataBlock = this.kfh;
            if (dataBlock != null)
            {
                dataBlock.ThemeChanged();
            }
            OrderEntry2.CollapsiblePanel diagramsBlock = this.kfi;
            if (diagramsBlock != null)
            {
                diagramsBlock.ThemeChanged();
            }
            OrderEntry2.CollapsiblePanel evolutionBlock = this.kfj;
            if (evolutionBlock != null)
            {
                evolutionBlock.ThemeChanged();
            }
            BrokerColorPool colorPool = this.kfp;
            if (colorPool != null)
            {
                colorPool.kjs(AppContext2.Instance.GetTheme());
            }
            this.RefreshBarColors();
            ChartViews.ChartHost chartHost = this.kex;
            if (chartHost != null)
            {
                chartHost.ThemeChanged();
            }
            WaitingController loadingOverlay = this.kek;
            if (loadingOverlay != null)
            {
                loadingOverlay.ThemeChanged();
            }
            this.kfl = AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.dragger_horizontal.png", false);
            if (this.kfe != null)
            {
                this.kfe.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            }
            if (this.kff != null)
            {
                this.kff.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            }
            this.kgk = BrushFactory.CreateSolidBrush(AppContext2.Instance.ThemeColors.Colors.SplitterHoverColor);
            base.ThemeChanged();
        }

        /// <summary>
        /// Returns a fixed key that is not translated; PanelHeader below gives the translated
        /// title.
        /// </summary>
        public override string ToString()
        {
            return "NAME_AGGRESSOR_BALANCE_PANEL_NEW";
        }

        public override string PanelHeader
        {
            get
            {
                return Charting.Localization2.Translate("panel.aggressorBalancePanel");
            }
        }

        /// <summary>
        /// Returns the lookup's current selection, which OnSymbolChanged copies into kfr (returned
        /// by getInstrument) once it has cleared the old data.
        /// </summary>
        public override Trading.Orders.IInstrument GetLinkingSymbol()
        {
            if (this.kew == null)
            {
                return null;
            }
            return this.kew.SelectedInstrument;
        }

        /// <summary>
        /// A detached window always gets 635 by 757 pixels, whatever size is passed in; only the
        /// position of r is kept.
        /// </summary>
        protected override global::System.Drawing.Rectangle CorrectDefaultDetachSize(global::System.Drawing.Rectangle r)
        {
            r.Width = 635;
            r.Height = 757;
            return r;
        }

        /// <summary>
        /// Resizing the panel changes the blocks' heights, so each block resizes its content to
        /// match.
        /// </summary>
        protected override void OnResize(global::System.EventArgs e)
        {
            base.OnResize(e);
            this.RefreshCollapsiblePanels();
        }

        /// <summary>
        /// Returns the instrument last applied by OnSymbolChanged, which is the one the statistics
        /// and the note subscription belong to.
        /// </summary>
        public override Trading.Orders.IInstrument getInstrument()
        {
            return this.kfr;
        }

        /// <summary>
        /// Only the table on the selected tab is reset; the other three tables keep their columns.
        /// </summary>
        public override void ResetToDefaults()
        {
            QuickTableControls.QuickTable table = this.keq.SelectedTabItem.AttachedControl as QuickTableControls.QuickTable;
            if (table != null)
            {
                table.RefreshColumns(true);
            }
        }

        /// <summary>
        /// Keeps the base vertical padding and fixes the left and right padding at 1 pixel.
        /// </summary>
        internal override void UpdatePadding()
        {
            base.UpdatePadding();
            base.SetPanelPadding(new global::System.Windows.Forms.Padding(1, this.PanelPadding.Top, 1, this.PanelPadding.Bottom));
        }

        /// <summary>
        /// Saves the panel state: the symbol, the trade selector's own properties, the trade filter
        /// as a combo property, the selected brokers, the selected tab, the three collapsed flags
        /// and two splitter positions. A splitter position is saved as -1 while the lower blocks
        /// are hidden (kfz) or while that splitter's block is collapsed, because the live distance
        /// then is not a user-set position. A saved -1 makes RestoreDataSplitter and
        /// RestoreChartsSplitter fall back to 30 percent of kfd's height.
        /// </summary>
        public override global::System.Collections.ArrayList Properties
        {
            get
            {
                global::System.Collections.ArrayList properties = base.Properties;
                properties.Add(new PropertyItem("Symbol", CachedInstrument.SerializeInstrument(this.kew?.SelectedInstrument), 3, "property.hidden"));
                properties.AddRange(this.kev.GetProperties());
                PropertyItem tradeTypeProperty = new PropertyItem("panel.aggressorBalancePanel.tradeType", (int)this.kfs, 185, "property.appearance");
                tradeTypeProperty.__nc886bc6262302a859163d5fb = 0;
                // Each combo item pairs a translated caption with the enum value cast to int;
                // callBack casts the stored int back to IncludedTradesType.
                object[] tradeTypeItems = new global::com.TalnoNor.Trading.util.Utils.ComboItem[]
                {
                    new global::com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("panel.aggressorBalancePanel.includedTrades.All"), (int)AggressorBalancePanel.IncludedTradesType.All),
                    new global::com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("panel.aggressorBalancePanel.includedTrades.Standard"), (int)AggressorBalancePanel.IncludedTradesType.Standard),
                    new global::com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("panel.aggressorBalancePanel.includedTrades.Auction"), (int)AggressorBalancePanel.IncludedTradesType.Auction),
                    new global::com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("panel.aggressorBalancePanel.includedTrades.CrossTrade"), (int)AggressorBalancePanel.IncludedTradesType.CrossTrade),
                    new global::com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("panel.aggressorBalancePanel.includedTrades.RLP"), (int)AggressorBalancePanel.IncludedTradesType.Rlp),
                    new global::com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("panel.aggressorBalancePanel.includedTrades.StandardAuction"), (int)AggressorBalancePanel.IncludedTradesType.StandardAuction),
                    new global::com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("panel.aggressorBalancePanel.includedTrades.StandardCrossTrade"), (int)AggressorBalancePanel.IncludedTradesType.StandardCrossTrade),
                    new global::com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("panel.aggressorBalancePanel.includedTrades.AuctionCrossTrade"), (int)AggressorBalancePanel.IncludedTradesType.AuctionCrossTrade)
                };
                tradeTypeProperty.ArgAsObject = tradeTypeItems;
                properties.Add(new PropertyItem("SelectedBrokers", global::Serialization.SettingsSerializer.Serialize(this.kft), 3, "property.hidden"));
                properties.Add(tradeTypeProperty);
                properties.Add(new PropertyItem("TabStrip.SelectedTab", this.keq.SelectedTabIndex, 0, "property.hidden"));
                properties.Add(new PropertyItem("LastDataCollapsedState", this.kgg, 4, "property.hidden"));
                properties.Add(new PropertyItem("LastDiagramsCollapsedState", this.kgh, 4, "property.hidden"));
                properties.Add(new PropertyItem("LastEvolutionIntimeCollapsedState", this.kgi, 4, "property.hidden"));
                properties.Add(new PropertyItem("LastSplitter1Distance", (this.kfz || this.kgg) ? -1 : this.kfe.SplitterDistance, 0, "property.hidden"));
                properties.Add(new PropertyItem("LastSplitter2Distance", (this.kfz || this.kgh) ? -1 : this.kff.SplitterDistance, 0, "property.hidden"));
                return properties;
            }
        }

        /// <summary>
        /// Restores what Properties saved. The symbol is only parked in kga, and
        /// LoadLinkedInstrumentAsync resolves it when populate runs. Splitter distances and
        /// collapsed flags go into fields that ShowCharts applies after the next load. A change of
        /// trade filter clears the chart and schedules a reload, because the statistics were built
        /// with the old filter.
        /// </summary>
        public override void callBack(global::System.Collections.ArrayList properties)
        {
            bool tradeTypeChanged = false;
            PropertyItem property = PropertyItem.Find(properties, "Symbol");
            if (property != null && property.Value != null && this.kew != null)
            {
                this.kga = CachedInstrument.DeserializeInstrument(property.Value.ToString());
            }
            property = PropertyItem.Find(properties, "panel.aggressorBalancePanel.tradeType");
            if (property != null && property.Value is int)
            {
                AggressorBalancePanel.IncludedTradesType includedTrades = (AggressorBalancePanel.IncludedTradesType)((int)property.Value);
                if (this.kfs != includedTrades)
                {
                    tradeTypeChanged = true;
                }
                this.kfs = includedTrades;
            }
            try
            {
                property = PropertyItem.Find(properties, "SelectedBrokers");
                if (property != null)
                {
                    // A parse failure is swallowed and leaves the previous kft in place. A null
                    // result is replaced by an empty dictionary, so later code can always
                    // enumerate kft.
                    this.kft = global::Serialization.SettingsSerializer.Deserialize<global::System.Collections.Concurrent.ConcurrentDictionary<string, com.TalnoNor.Trading.Charts.ColorAndHistoryPair>>(property.Value.ToString());
                    if (this.kft == null)
                    {
                        this.kft = new global::System.Collections.Concurrent.ConcurrentDictionary<string, com.TalnoNor.Trading.Charts.ColorAndHistoryPair>();
                    }
                }
            }
            catch
            {
            }
            property = PropertyItem.Find(properties, "TabStrip.SelectedTab");
            if (property != null && property.Value is int)
            {
                this.keq.SelectedTabIndex = (int)property.Value;
            }
            property = PropertyItem.Find(properties, "LastSplitter1Distance");
            if (property != null)
            {
                this.kgd = (int)property.Value;
            }
            property = PropertyItem.Find(properties, "LastSplitter2Distance");
            if (property != null)
            {
                this.kge = (int)property.Value;
            }
            property = PropertyItem.Find(properties, "LastDataCollapsedState");
            if (property != null)
            {
                this.kgg = (bool)property.Value;
            }
            property = PropertyItem.Find(properties, "LastDiagramsCollapsedState");
            if (property != null)
            {
                this.kgh = (bool)property.Value;
            }
            property = PropertyItem.Find(properties, "LastEvolutionIntimeCollapsedState");
            if (property != null)
            {
                this.kgi = (bool)property.Value;
            }
            // The trade selector reads its own entries from the same property list.
            this.kev.ApplyProperties(properties);
            if (tradeTypeChanged)
            {
                this.kex.Clear();
                this.ScheduleReload(false, null);
            }
            base.callBack(properties);
        }

        /// <summary>
        /// Only records the state for Properties. This is the bottom block, so no splitter has to
        /// move.
        /// </summary>
        private void OnEvolutionCollapseChanged(object sender, global::System.EventArgs e)
        {
            OrderEntry2.CollapsiblePanel block = sender as OrderEntry2.CollapsiblePanel;
            this.kgi = block.Collapsed;
        }

        /// <summary>
        /// Collapsing stores the block's height in kfu, shrinks the block to its 25-pixel header,
        /// moves kff's splitter just below that header and fixes the splitter. Expanding puts the
        /// splitter back at kfu and frees it. Example: a 200-pixel block at y 0 collapses to a
        /// splitter distance of 25 and returns to 200 when expanded.
        /// </summary>
        private void OnDiagramsCollapseChanged(object sender, global::System.EventArgs e)
        {
            OrderEntry2.CollapsiblePanel block = sender as OrderEntry2.CollapsiblePanel;
            this.kgh = block.Collapsed;
            if (block.Collapsed)
            {
                this.kfu = block.Height;
                block.Height = 25;
                this.kff.SplitterDistance = block.Location.Y + 25;
                this.kff.IsSplitterFixed = true;
                return;
            }
            this.kff.SplitterDistance = this.kfu;
            this.kff.IsSplitterFixed = false;
        }

        /// <summary>
        /// Works like the diagrams handler but on kfe, with the height kept in kfv and the splitter
        /// set to 25. When the diagrams block is already collapsed too, kff is also pinned at 25,
        /// so both headers stay stacked at the top. Expanding restores only kfe; kff keeps its
        /// current state.
        /// </summary>
        private void OnDataCollapseChanged(object sender, global::System.EventArgs e)
        {
            OrderEntry2.CollapsiblePanel block = sender as OrderEntry2.CollapsiblePanel;
            this.kgg = block.Collapsed;
            if (block.Collapsed)
            {
                this.kfv = block.Height;
                block.Height = 25;
                this.kfe.SplitterDistance = 25;
                this.kfe.IsSplitterFixed = true;
                if (this.kfi.Collapsed)
                {
                    this.kff.SplitterDistance = 25;
                    this.kff.IsSplitterFixed = true;
                    return;
                }
            }
            else
            {
                this.kfe.SplitterDistance = this.kfv;
                this.kfe.IsSplitterFixed = false;
            }
        }

        /// <summary>
        /// Computes the load window into kfo (from) and kfn (to), then schedules a reload. It
        /// returns early until OnSymbolChanged has set the session kfk. By default the window is
        /// the current session's range at server time, and Daily applies GetSessionStart to kfo
        /// once more. Range takes the start day from the picker, converted to server time, and
        /// gives it the current session's opening time of day; the end comes from GetRangeEnd of
        /// the picker's end date. Example: picking the 3rd with sessions opening at 08:00 gives kfo
        /// on the 3rd at 08:00.
        /// </summary>
        private void OnPeriodChanged(object sender, global::System.EventArgs e)
        {
            if (this.kfk == null)
            {
                return;
            }
            this.kev.RangePicker.AutoSize = true;
            this.kfo = AggressorBalancePanel.GetSessionStart(this.kfk, com.TalnoNor.Trading.util.Utils.ServerUtcTime);
            this.kfn = AggressorBalancePanel.GetSessionEnd(this.kfk, com.TalnoNor.Trading.util.Utils.ServerUtcTime);
            this.kev.ajst.Visible = false;
            // The switch reads the combo item's value, which CreateTradeSelector sets to the
            // untranslated key, so the user's language does not affect which case is taken.
            switch ((this.kev.ajss.SelectedItem as com.TalnoNor.Trading.util.Utils.ComboItem).value.ToString())
            {
                case "panel.selector.DC.Daily":
                    this.kfo = AggressorBalancePanel.GetSessionStart(this.kfk, this.kfo);
                    break;
                case "panel.selector.DC.Range":
                    // ajst is shown only in Range mode.
                    this.kev.ajst.Visible = true;
                    this.kfo = this.kev.RangePicker.Value;
                    this.kfo = Charting.AppContext.Instance.GetSettings().ToServerTime(this.kfo, global::Charting.UserSession.Current.DCache, false);
                    this.kfn = this.GetRangeEnd(this.kev.RangePicker.ToValue);
                    global::System.TimeSpan timeOfDay = AggressorBalancePanel.GetSessionStart(this.kfk).TimeOfDay;
                    this.kfo = new global::System.DateTime(this.kfo.Year, this.kfo.Month, this.kfo.Day, timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);
                    break;
            }
            this.ScheduleReload(true, null);
        }

        /// <summary>
        /// Returns the session end for the chosen date, capped at the server's current time.
        /// Example: with a session ending at 16:30 today and server time 11:00, the result is
        /// 11:00; for a past day the result is that day's own session end.
        /// </summary>
        private global::System.DateTime GetRangeEnd(global::System.DateTime selectedDate)
        {
            global::System.DateTime rangeEnd = AggressorBalancePanel.GetSessionEnd(this.kfk, selectedDate);
            if (!(rangeEnd > com.TalnoNor.Trading.util.Utils.ServerUtcTime))
            {
                return rangeEnd;
            }
            return com.TalnoNor.Trading.util.Utils.ServerUtcTime;
        }

        /// <summary>
        /// The blocks stay hidden until a history load has shown them. A restored panel in a
        /// background tab can load its history before it is first shown and has its size; that
        /// load is run again, so that its end shows the blocks at their saved heights.
        /// </summary>
        private void OnPanelLoad(object sender, global::System.EventArgs e)
        {
            this.HideCharts();
            if (this.kfy)
            {
                this.ScheduleReload(false, null);
            }
        }

        /// <summary>
        /// Raised when the trade selector completes a range pick. A running load is only aborted,
        /// with no new reload scheduled. Without a running load, the period is recomputed, which
        /// schedules a reload.
        /// </summary>
        private void OnRangeCompleted()
        {
            if (this.kfm != null)
            {
                this.StopLoading();
                return;
            }
            this.OnPeriodChanged(null, null);
        }

        /// <summary>
        /// Moving a splitter changes the blocks' heights, so each block resizes its content.
        /// </summary>
        private void OnSplitterMoved(object sender, global::System.Windows.Forms.SplitterEventArgs e)
        {
            this.RefreshCollapsiblePanels();
        }

        /// <summary>
        /// Focus is moved to kfd, so a splitter container does not keep the keyboard focus.
        /// </summary>
        private void OnSplitterGotFocus(object sender, global::System.EventArgs e)
        {
            this.kfd.Select();
        }

        /// <summary>
        /// kfg holds the splitter container under the mouse. Both mouse handlers repaint the
        /// container to show or remove the hover highlight.
        /// </summary>
        private void OnSplitterMouseLeave(object sender, global::System.EventArgs e)
        {
            this.kfg = null;
            (sender as global::System.Windows.Forms.SplitContainer).Invalidate();
        }

        private void OnSplitterMouseEnter(object sender, global::System.EventArgs e)
        {
            this.kfg = (sender as global::System.Windows.Forms.SplitContainer);
            (sender as global::System.Windows.Forms.SplitContainer).Invalidate();
        }

        /// <summary>
        /// The hover fill is drawn only on the container whose splitter rectangle equals the
        /// hovered one's, and only when that splitter can move. The grip image is drawn on each
        /// movable splitter, at the splitter distance and 5 pixels left of the panel's centre. A
        /// fixed splitter, as after a block collapses, shows neither.
        /// </summary>
        private void OnSplitterPaint(object sender, global::System.Windows.Forms.PaintEventArgs e)
        {
            global::System.Windows.Forms.SplitContainer splitContainer = sender as global::System.Windows.Forms.SplitContainer;
            if (splitContainer != null)
            {
                if (this.kfg != null && this.kfg.SplitterRectangle == splitContainer.SplitterRectangle && !splitContainer.IsSplitterFixed)
                {
                    e.Graphics.FillRectangle(this.kgk, 0, splitContainer.SplitterDistance, this.Width, splitContainer.SplitterWidth);
                }
                if (!splitContainer.IsSplitterFixed)
                {
                    e.Graphics.DrawImage(this.kfl, this.Width / 2 - this.kfl.Width / 2 - 5, splitContainer.SplitterDistance);
                }
            }
        }

        /// <summary>
        /// Only edits in column 0, the checkbox, change a broker's selection. Any exception is
        /// logged and not rethrown.
        /// </summary>
        private void OnAfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            try
            {
                if (index == 0)
                {
                    this.ToggleBroker(item);
                }
            }
            catch (global::System.Exception ex)
            {
                com.TalnoNor.Trading.util.Utils.Log(ex.Message, new object[0]);
            }
        }

        /// <summary>
        /// The newly selected table becomes PositionStore, and its columns are marked dirty. The
        /// search control is rebound only once CommandHandler exists.
        /// </summary>
        private void OnSelectedTabChanged(AdvancedControls.TabItemPair ev)
        {
            this.PositionStore = (ev.RightTab.AttachedControl as QuickTableControls.QuickTable);
            if (this.CommandHandler != null)
            {
                base.SetUpSearchControl(this.PositionStore, this.kez, false);
            }
            this.PositionStore.MarkColumnsDirty();
        }

        /// <summary>
        /// Runs when the lookup's selection changes; a selection equal to kfr does nothing. The
        /// order matters. The session kfk is read first, because OnPeriodChanged needs it. The note
        /// subscription is removed while kfr still holds the old instrument and is added again
        /// after kfr is set. Bars, chart and the buyer, seller and balance rows are cleared before
        /// the statistics are pointed at the new instrument's series. OnPeriodChanged then
        /// schedules the load.
        /// </summary>
        private void OnSymbolChanged(object sender)
        {
            if (this.kfr == this.kew.SelectedInstrument)
            {
                return;
            }
            this.kfk = this.kew.SelectedInstrument.Session;
            this.ClearBrokerBars();
            this.kex.Clear();
            this.UnsubscribeNotes();
            this.keg.ResetRows();
            this.keh.ResetRows();
            this.kei.ResetRows();
            this.keg.UpdateAllItems(false);
            this.keh.UpdateAllItems(false);
            this.kei.UpdateAllItems(false);
            this.kfr = this.kew.SelectedInstrument;
            this.SubscribeNotes();
            if (this.kfr != null)
            {
                this.SymbolLinking_Out(this.kfr?.InstrumentDescription);
            }
            this.kfq.Instruments = ((CachedInstrument)this.kew.SelectedInstrument).DataCache.GetSeriesEntry(this.kew.SelectedInstrument);
            this.OnPeriodChanged(null, null);
        }

        private void AddBrokerBars(int brokerId, global::System.Drawing.Color color)
        {
            if (this.kel.InvokeRequired)
            {
                this.kel.Invoke(new global::System.Action<int, global::System.Drawing.Color>(this.AddBrokerBars), new object[]
                {
                    brokerId,
                    color
                });
                return;
            }
            string externalId = this.kfq.GetExternalId(brokerId);
            com.TalnoNor.Trading.Charts.ColorAndHistoryPair colorAndHistoryPair;
            if (this.kft.TryGetValue(externalId, out colorAndHistoryPair) && colorAndHistoryPair.isChecked)
            {
                return;
            }
            string sourceName;
            global::System.Collections.Generic.List<Accounts.AggressoBalanceItem> items = this.GetBrokerItems(brokerId, out sourceName);
            object columnTag = new object();
            double value = global::System.Convert.ToDouble(items[0]?.getValue(Accounts.AggressoBalanceItem.aofs));
            string label = items[0]?.getColumnLabel(Accounts.AggressoBalanceItem.aofs, out columnTag);
            // The percent sign is appended only when the value is a number; a NaN value keeps its
            // label unchanged. A null label becomes just " %".
            if (!double.IsNaN(value))
            {
                label += " %";
            }
            OrderEntry2.ValueBar buyBar = new OrderEntry2.ValueBar(0.0, 100.0, value);
            buyBar.agup = sourceName;
            buyBar.DisplayText = label;
            buyBar.Tag = new OrderTypes.AggressorKey
            {
                BrokerId = brokerId,
                BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Buyer
            };
            buyBar.Anchor = (global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right);
            buyBar.Height = 25;
            buyBar.Margin = new global::System.Windows.Forms.Padding(4, 4, 5, 0);
            buyBar.aguo = new global::System.Drawing.SolidBrush(color);
            value = global::System.Convert.ToDouble(items[1]?.getValue(Accounts.AggressoBalanceItem.aofs));
            label = items[1]?.getColumnLabel(Accounts.AggressoBalanceItem.aofs, out columnTag);
            if (!double.IsNaN(value))
            {
                label += " %";
            }
            OrderEntry2.ValueBar sellBar = new OrderEntry2.ValueBar(0.0, 100.0, value);
            sellBar.agup = sourceName;
            sellBar.DisplayText = label;
            sellBar.Tag = new OrderTypes.AggressorKey
            {
                BrokerId = brokerId,
                BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Seller
            };
            sellBar.Anchor = (global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right);
            sellBar.Height = 25;
            sellBar.Margin = new global::System.Windows.Forms.Padding(4, 4, 5, 0);
            sellBar.aguo = new global::System.Drawing.SolidBrush(color);
            OrderEntry2.ValueBar balanceBar = new OrderEntry2.ValueBar(this.kfq.MinQuantity, this.kfq.MaxQuantity, global::System.Convert.ToDouble(items[2]?.getValue(Accounts.AggressoBalanceItem.aoft)));
            balanceBar.agup = sourceName;
            balanceBar.DisplayText = global::System.Convert.ToString(items[2]?.getColumnLabel(Accounts.AggressoBalanceItem.aoft, out columnTag));
            balanceBar.agun = OrderEntry2.ValueBarMode.Centered;
            balanceBar.Tag = new OrderTypes.AggressorKey
            {
                BrokerId = brokerId,
                BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Balance
            };
            balanceBar.Anchor = (global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right);
            balanceBar.Height = 25;
            balanceBar.Margin = new global::System.Windows.Forms.Padding(4, 4, 5, 0);
            balanceBar.aguo = new global::System.Drawing.SolidBrush(color);
            value = global::System.Convert.ToDouble(items[3]?.getValue(Accounts.AggressoBalanceItem.aofs));
            label = items[3]?.getColumnLabel(Accounts.AggressoBalanceItem.aofs, out columnTag);
            if (!double.IsNaN(value))
            {
                label += " %";
            }
            OrderEntry2.ValueBar totalBar = new OrderEntry2.ValueBar(0.0, 100.0, value);
            totalBar.agup = sourceName;
            totalBar.DisplayText = label;
            totalBar.Tag = new OrderTypes.AggressorKey
            {
                BrokerId = brokerId,
                BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Seller
            };
            totalBar.Anchor = (global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right);
            totalBar.Height = 25;
            totalBar.Margin = new global::System.Windows.Forms.Padding(4, 4, 4, 0);
            totalBar.aguo = new global::System.Drawing.SolidBrush(color);
            // The four bars take row kgc for now; ArrangeBars then moves each of them to its
            // ranked row.
            this.kel.Controls.Add(buyBar, 0, this.kgc);
            this.kel.Controls.Add(sellBar, 1, this.kgc);
            this.kel.Controls.Add(balanceBar, 2, this.kgc);
            this.kel.Controls.Add(totalBar, 3, this.kgc);
            this.kgc++;
            // Row styles are only ever added, 29 pixels each, which fits the 25-pixel bar plus its
            // 4-pixel top margin. A style left over from an earlier broker is reused.
            if (this.kel.RowStyles.Count < this.kgc)
            {
                this.kel.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 29f));
            }
            this.ArrangeBars();
        }

        /// <summary>
        /// Removes the broker's bars, then gives back one row: kgc goes down by one and the last
        /// row style is dropped. All row styles are 29 pixels and ArrangeBars reassigns the rows,
        /// so the style removed does not have to be the broker's own.
        /// </summary>
        private void RemoveBrokerBars(int brokerId)
        {
            this.kel.SuspendLayout();
            foreach (OrderEntry2.ValueBar bar in this.GetBrokerBars(brokerId))
            {
                this.kel.Controls.Remove(bar);
            }
            this.kgc--;
            this.kel.RowStyles.RemoveAt(this.kel.RowStyles.Count - 1);
            this.kel.ResumeLayout();
            this.ArrangeBars();
        }

        /// <summary>
        /// Updates a broker's existing bars in place from its current rows. It does nothing when
        /// the broker has no bars, so only brokers shown in the bar table are touched. The bars
        /// come in GetBrokerBars order, so bars 0 to 3 line up with items 0 to 3. The balance bar's
        /// range is read again from kfq on each call.
        /// </summary>
        private void UpdateBrokerBars(int brokerId)
        {
            string brokerName;
            global::System.Collections.Generic.List<Accounts.AggressoBalanceItem> items = this.GetBrokerItems(brokerId, out brokerName);
            global::System.Collections.Generic.List<OrderEntry2.ValueBar> bars = this.GetBrokerBars(brokerId);
            if (items.Count == 0 || bars.Count == 0)
            {
                return;
            }
            object columnTag;
            if (items[0] != null)
            {
                bars[0].agum = (double)items[0].getValue(Accounts.AggressoBalanceItem.aofs);
                bars[0].DisplayText = items[0].getColumnLabel(Accounts.AggressoBalanceItem.aofs, out columnTag) + " %";
                bars[0].Invalidate();
            }
            if (items[1] != null)
            {
                bars[1].agum = (double)items[1].getValue(Accounts.AggressoBalanceItem.aofs);
                bars[1].DisplayText = items[1].getColumnLabel(Accounts.AggressoBalanceItem.aofs, out columnTag) + " %";
                bars[1].Invalidate();
            }
            if (items[2] != null)
            {
                bars[2].agum = (double)items[2].getValue(Accounts.AggressoBalanceItem.aoft);
                bars[2].DisplayText = items[2].getColumnLabel(Accounts.AggressoBalanceItem.aoft, out columnTag);
                bars[2].aguk = this.kfq.MinQuantity;
                bars[2].agul = this.kfq.MaxQuantity;
                bars[2].Invalidate();
            }
            if (items[3] != null)
            {
                bars[3].agum = (double)items[3].getValue(Accounts.AggressoBalanceItem.aofs);
                bars[3].DisplayText = items[3].getColumnLabel(Accounts.AggressoBalanceItem.aofs, out columnTag) + " %";
                bars[3].Invalidate();
            }
        }

        /// <summary>
        /// Removes every control except the header labels, on kel's thread. kgc and the row styles
        /// are left as they are.
        /// </summary>
        private void ClearBrokerBars()
        {
            if (this.kel.InvokeRequired)
            {
                this.kel.Invoke(new global::System.Action(this.ClearBrokerBars));
                return;
            }
            global::System.Collections.Generic.List<global::System.Windows.Forms.Control> list = new global::System.Collections.Generic.List<global::System.Windows.Forms.Control>();
            foreach (object obj in this.kel.Controls)
            {
                if (!(obj is global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel))
                {
                    list.Add((global::System.Windows.Forms.Control)obj);
                }
            }
            foreach (global::System.Windows.Forms.Control control in list)
            {
                this.kel.Controls.Remove(control);
            }
        }

        /// <summary>
        /// Ranks the bars of each column on their own. Bars are sorted by value, largest first, and
        /// placed in rows 1, 2 and so on, so one broker's four bars can end up in different rows.
        /// Outside the balance column, each bar's Ratio is set from its value, rounded to two
        /// places, against the column's top value. With fewer than five controls the table holds
        /// only its four labels, and nothing is done.
        /// </summary>
        private void ArrangeBars()
        {
            if (this.kel.Controls.Count < 5)
            {
                return;
            }
            this.kel.SuspendLayout();
            for (int i = 0; i < this.kel.ColumnCount; i++)
            {
                global::System.Linq.IOrderedEnumerable<OrderEntry2.ValueBar> orderedEnumerable = global::System.Linq.Enumerable.OrderByDescending<OrderEntry2.ValueBar, double>(this.GetBarsInColumn(i), (OrderEntry2.ValueBar c) => c.agum);
                double maxValue = global::System.Math.Round(global::System.Linq.Enumerable.First<OrderEntry2.ValueBar>(orderedEnumerable).agum, 2);
                for (int j = 0; j < global::System.Linq.Enumerable.Count<OrderEntry2.ValueBar>(orderedEnumerable); j++)
                {
                    OrderEntry2.ValueBar bar = global::System.Linq.Enumerable.ElementAt<OrderEntry2.ValueBar>(orderedEnumerable, j);
                    // Column 2, the balance, is only reordered; its Ratio is not changed here.
                    if (i != 2)
                    {
                        double roundedValue = global::System.Math.Round(bar.agum, 2);
                        // A zero value gets Ratio 0. This also covers a column whose top value is
                        // 0, which keeps the division below from dividing by zero. A value that
                        // rounds to 0.00 without being 0, under a larger top value, gets a fixed
                        // 0.1 instead; for example, 0.004 under a top value of 5.
                        if (bar.agum == 0.0)
                        {
                            bar.Ratio = 0.0;
                        }
                        else if (roundedValue == 0.0 && roundedValue != maxValue)
                        {
                            bar.Ratio = 0.1;
                        }
                        else if (roundedValue == maxValue)
                        {
                            bar.Ratio = 100.0;
                        }
                        else
                        {
                            bar.Ratio = roundedValue / maxValue;
                        }
                    }
                    this.kel.SetRow(bar, j + 1);
                }
            }
            this.kel.ResumeLayout();
        }

        /// <summary>
        /// After each bar re-reads its own theme, its brush is replaced by one whose colour kfp.kjq
        /// returns for the old colour.
        /// </summary>
        private void RefreshBarColors()
        {
            if (this.kel == null)
            {
                return;
            }
            foreach (OrderEntry2.ValueBar bar in global::System.Linq.Enumerable.OfType<OrderEntry2.ValueBar>(this.kel.Controls))
            {
                bar.ThemeChanged();
                bar.aguo = new global::System.Drawing.SolidBrush(this.kfp.kjq(bar.aguo.Color));
            }
        }

        /// <summary>
        /// The broker's four bars in the bar table, in the order AddBrokerBars added them (Buy, Sell,
        /// Balance, Total): the value bars whose AggressorKey tag names that broker. Empty when the
        /// broker has no bars.
        /// </summary>
        private global::System.Collections.Generic.List<OrderEntry2.ValueBar> GetBrokerBars(int brokerId)
        {
            global::System.Collections.Generic.List<OrderEntry2.ValueBar> list = new global::System.Collections.Generic.List<OrderEntry2.ValueBar>();
            for (int i = 0; i < this.kel.Controls.Count; i++)
            {
                OrderEntry2.ValueBar bar = this.kel.Controls[i] as OrderEntry2.ValueBar;
                if (bar != null && bar.Tag is OrderTypes.AggressorKey key && key.BrokerId == brokerId)
                {
                    list.Add(bar);
                }
            }
            return list;
        }

        /// <summary>
        /// Collects the value bars placed in one column; the labels in row 0 are not value bars and
        /// are left out.
        /// </summary>
        private global::System.Collections.Generic.List<OrderEntry2.ValueBar> GetBarsInColumn(int column)
        {
            global::System.Collections.Generic.List<OrderEntry2.ValueBar> list = new global::System.Collections.Generic.List<OrderEntry2.ValueBar>();
            for (int i = 0; i < this.kel.Controls.Count; i++)
            {
                if (this.kel.GetColumn(this.kel.Controls[i]) == column && this.kel.Controls[i] is OrderEntry2.ValueBar)
                {
                    list.Add((OrderEntry2.ValueBar)this.kel.Controls[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Adds a broker to kft with its session history and colour, then hands the whole set to
        /// the chart. A broker without an external id, or one already in kft, is not added, and an
        /// existing entry keeps its own colour and history. The numeric id is stored on the entry
        /// so RecalculateTotal can rebuild its history.
        /// </summary>
        private void AddBrokerHistory(int brokerId, global::System.Drawing.Color color)
        {
            global::System.Collections.Concurrent.ConcurrentDictionary<global::System.DateTime, double> history = this.kfq.GetSessionHistory(brokerId, AggressorBalancePanel.GetSessionStart(this.kfk));
            com.TalnoNor.Trading.Charts.ColorAndHistoryPair value = new com.TalnoNor.Trading.Charts.ColorAndHistoryPair
            {
                history = history,
                color = color,
                ExternalId = this.kfq.GetExternalId(brokerId)
            };
            if (string.IsNullOrEmpty(value.ExternalId) || this.kft.ContainsKey(value.ExternalId))
            {
                return;
            }
            value.id = brokerId;
            this.kft.TryAdd(value.ExternalId, value);
            this.UpdateEvolutionHeader();
            this.kex.SetHistories(this.kft);
        }

        /// <summary>
        /// Removes a broker from kft and from the chart and returns the colour it used, so
        /// SetBrokerChecked can give that colour back to the pool. The result is Color.Empty when
        /// the broker was not in kft.
        /// </summary>
        private global::System.Drawing.Color RemoveBrokerHistory(int brokerId)
        {
            global::System.Drawing.Color result;
            string externalId = this.kfq.GetExternalId(brokerId);
            if (this.kft.ContainsKey(externalId))
            {
                result = this.kft[externalId].color;
                com.TalnoNor.Trading.Charts.ColorAndHistoryPair colorAndHistoryPair;
                this.kft.TryRemove(externalId, out colorAndHistoryPair);
                this.kex.SetHistories(this.kft);
            }
            else
            {
                result = global::System.Drawing.Color.Empty;
            }
            this.UpdateEvolutionHeader();
            return result;
        }

        /// <summary>
        /// Shows the lower blocks again. kfz goes false first, so from then on Properties saves the
        /// live splitter positions. The splitters are restored, and each block's collapsed state is
        /// set back from the saved flags on that block's own thread. Any exception is swallowed,
        /// leaving the blocks in whatever state they had reached.
        /// </summary>
        private void ShowCharts()
        {
            try
            {
                this.kfz = false;
                this.RestoreDataSplitter();
                this.RestoreChartsSplitter();
                if (this.kfh.InvokeRequired)
                {
                    this.kfh.Invoke(new global::System.Action(delegate()
                    {
                        this.kfh.Collapsed = this.kgg;
                    }));
                }
                else
                {
                    this.kfh.Collapsed = this.kgg;
                }
                if (this.kfi.InvokeRequired)
                {
                    this.kfi.Invoke(new global::System.Action(delegate()
                    {
                        this.kfi.Collapsed = this.kgh;
                    }));
                }
                else
                {
                    this.kfi.Collapsed = this.kgh;
                }
                if (this.kfj.InvokeRequired)
                {
                    this.kfj.Invoke(new global::System.Action(delegate()
                    {
                        this.kfj.Collapsed = this.kgi;
                    }));
                }
                else
                {
                    this.kfj.Collapsed = this.kgi;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Un-collapses kfe's lower panel and sets the splitter to the saved kgd, or to 30 percent
        /// of kfd's height when none is saved; a 600-pixel kfd gives 180. The minimum sizes of 25
        /// are set after the distance.
        /// </summary>
        private void RestoreDataSplitter()
        {
            if (this.kfe.InvokeRequired)
            {
                this.kfe.Invoke(new global::System.Action(delegate()
                {
                    this.RestoreDataSplitter();
                }));
                return;
            }
            this.kfe.Panel2Collapsed = false;
            this.kfe.SplitterDistance = ((this.kgd == -1) ? ((int)((double)this.kfd.Height * 0.3)) : this.kgd);
            this.kfe.Panel1MinSize = 25;
            this.kfe.Panel2MinSize = 25;
        }

        /// <summary>
        /// Does the same for kff with kge. The default is also 30 percent of kfd's height, not of
        /// kff's.
        /// </summary>
        private void RestoreChartsSplitter()
        {
            if (this.kff.InvokeRequired)
            {
                this.kff.Invoke(new global::System.Action(delegate()
                {
                    this.RestoreChartsSplitter();
                }));
                return;
            }
            this.kff.SplitterDistance = ((this.kge == -1) ? ((int)((double)this.kfd.Height * 0.3)) : this.kge);
            this.kff.Panel1MinSize = 25;
            this.kff.Panel2MinSize = 25;
        }

        /// <summary>
        /// Hides the diagram and chart blocks by collapsing kfe's lower panel and moving its
        /// splitter to the bottom of kfd, so only the data block shows. kfz is set first, so it
        /// stays true even if setting the distance throws; that exception is swallowed.
        /// </summary>
        private void HideCharts()
        {
            if (this.kfe.InvokeRequired)
            {
                this.kfe.Invoke(new global::System.Action(delegate()
                {
                    this.HideCharts();
                }));
                return;
            }
            try
            {
                this.kfz = true;
                this.kfe.Panel2Collapsed = true;
                this.kfe.SplitterDistance = this.kfd.Height;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each existing block resizes its content to its current height. Resizes, splitter moves
        /// and toolbar toggles call this.
        /// </summary>
        private void RefreshCollapsiblePanels()
        {
            OrderEntry2.CollapsiblePanel dataBlock = this.kfh;
            if (dataBlock != null)
            {
                dataBlock.ResizeContentToHeight();
            }
            OrderEntry2.CollapsiblePanel diagramsBlock = this.kfi;
            if (diagramsBlock != null)
            {
                diagramsBlock.ResizeContentToHeight();
            }
            OrderEntry2.CollapsiblePanel evolutionBlock = this.kfj;
            if (evolutionBlock == null)
            {
                return;
            }
            evolutionBlock.ResizeContentToHeight();
        }

        /// <summary>
        /// On kfj's thread, sets the evolution header. When any broker is in kft, the caption is
        /// followed by the session's date in short format in brackets; otherwise the caption stands
        /// alone.
        /// </summary>
        private void UpdateEvolutionHeader()
        {
            if (this.kfj.InvokeRequired)
            {
                this.kfj.Invoke(new global::System.Action(this.UpdateEvolutionHeader));
                return;
            }
            if (this.kft.Count > 0)
            {
                this.kfj.ahnt = string.Concat(new string[]
                {
                    Charting.Localization2.Translate("panel.aggressorBalancePanel.EvolutionInTimeBlock"),
                    " (",
                    AggressorBalancePanel.GetSessionDisplayDate(this.kfk).Date.ToShortDateString(),
                    ")"
                });
            }
            else
            {
                this.kfj.ahnt = Charting.Localization2.Translate("panel.aggressorBalancePanel.EvolutionInTimeBlock");
            }
            this.kfj.Invalidate();
        }

        /// <summary>
        /// Stores the live distances for the next ShowCharts. Both callers do this only while the
        /// lower blocks are shown, since hidden blocks would give the collapsed position.
        /// </summary>
        private void SaveSplitterDistances()
        {
            this.kgd = this.kfe.SplitterDistance;
            this.kge = this.kff.SplitterDistance;
        }

        /// <summary>
        /// Maps the filter to the aggressor flags it accepts. Standard means Bid or Ask, and each
        /// combined filter accepts the union of its parts. All accepts every flag, and an unknown
        /// filter value accepts none.
        /// </summary>
        private static bool IsIncludedTrade(AggressorBalancePanel.IncludedTradesType includedTrades, com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType type)
        {
            switch (includedTrades)
            {
                case AggressorBalancePanel.IncludedTradesType.All:
                    return true;
                case AggressorBalancePanel.IncludedTradesType.Standard:
                    return type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Bid || type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Ask;
                case AggressorBalancePanel.IncludedTradesType.Auction:
                    return type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Auction;
                case AggressorBalancePanel.IncludedTradesType.CrossTrade:
                    return type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.CrossTrade;
                case AggressorBalancePanel.IncludedTradesType.Rlp:
                    return type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.RLP;
                case AggressorBalancePanel.IncludedTradesType.StandardAuction:
                    return type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Bid || type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Ask || type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Auction;
                case AggressorBalancePanel.IncludedTradesType.StandardCrossTrade:
                    return type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Bid || type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Ask || type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.CrossTrade;
                case AggressorBalancePanel.IncludedTradesType.AuctionCrossTrade:
                    return type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Auction || type == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.CrossTrade;
                default:
                    return false;
            }
        }

        /// <summary>
        /// GetSessionStart and GetSessionEnd return the first and second items of the session's
        /// period range around the given time. Without a time, the server's current UTC time is
        /// used.
        /// </summary>
        private static global::System.DateTime GetSessionStart(com.TalnoNor.Trading.cache.Session sess)
        {
            return AggressorBalancePanel.GetSessionStart(sess, com.TalnoNor.Trading.util.Utils.ServerUtcTime);
        }

        private static global::System.DateTime GetSessionStart(com.TalnoNor.Trading.cache.Session sess, global::System.DateTime dateTime)
        {
            return sess.GetSessionPeriodRange(dateTime, true, false).Item1;
        }

        private static global::System.DateTime GetSessionEnd(com.TalnoNor.Trading.cache.Session sess, global::System.DateTime dateTime)
        {
            return sess.GetSessionPeriodRange(dateTime, true, false).Item2;
        }

        /// <summary>
        /// Joins the session start's calendar date with the server's current time of day, then
        /// converts the result to local time for display; UpdateEvolutionHeader uses only its date.
        /// </summary>
        private static global::System.DateTime GetSessionDisplayDate(com.TalnoNor.Trading.cache.Session sess)
        {
            global::System.DateTime sessionDate = AggressorBalancePanel.GetSessionStart(sess).Date;
            global::System.DateTime dateTime = new global::System.DateTime(sessionDate.Year, sessionDate.Month, sessionDate.Day, com.TalnoNor.Trading.util.Utils.ServerUtcTime.Hour, com.TalnoNor.Trading.util.Utils.ServerUtcTime.Minute, com.TalnoNor.Trading.util.Utils.ServerUtcTime.Second);
            return Charting.AppContext.Instance.GetSettings().ToLocalTime(dateTime, global::Charting.UserSession.Current.DCache);
        }

        /// <summary>
        /// Builds one history request for a time span given in ticks, for the current user's
        /// account, or an empty account when there is no user. The forceReoload flag from
        /// ForceReload goes to SetAlreadySubscribed, and trade history is requested.
        /// </summary>
        private Parties.HistoryQuery CreateHistoryQuery(Trading.Orders.IInstrument instrument, long from, long to, bool forceReoload)
        {
            Parties.HistoryQuery query = new Parties.HistoryQuery
            {
                InstrumentsAccount = (global::Charting.UserSession.Current?.GetCurrentUser()?.Account?.AccountId ?? string.Empty)
            };
            query.SetInstrument(instrument);
            query.Options = new Parties.TimeFrame(0, 4);
            query.StartTicks = from;
            query.EndTicks = to;
            query.SetAlreadySubscribed(forceReoload);
            query.SetTradesHistory(true);
            return query;
        }

        /// <summary>
        /// Subscribes this panel to note messages of kfr; with no instrument it does nothing.
        /// UnsubscribeNotes must run while kfr still holds the subscribed instrument, as it does in
        /// OnSymbolChanged and destroy.
        /// </summary>
        private void SubscribeNotes()
        {
            Trading.Orders.IInstrument instrument = this.kfr;
            if (instrument == null)
            {
                return;
            }
            instrument.SubscribeListener(this, TradeHistory.SubscriptionFlags.NoteMessage, TradeHistory.SubscriptionSource.Low, true);
        }

        private void UnsubscribeNotes()
        {
            Trading.Orders.IInstrument instrument = this.kfr;
            if (instrument == null)
            {
                return;
            }
            instrument.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.NoteMessage, TradeHistory.SubscriptionSource.Low);
        }

        /// <summary>
        /// Creates or updates one broker's row for one measure in a table; the row key is the key's
        /// string. With hideRow set, the row is removed instead. A new row's checkbox cell gets a
        /// fresh style of kind 4 and is disabled. An existing row gets the new data, but the
        /// checked flag is first copied over from the old data, so a recalculation never clears a
        /// broker's selection. Every path ends with ProcessUpdates.
        /// </summary>
        private void UpdateRow(OrderTypes.AggressorKey key, QuickTableControls.QuickTable table, com.TalnoNor.Trading.cache.InstrumentStatisticData data, bool hideRow = false)
        {
            QuickTableControls.TableRow row = table.FindRow(key.ToString());
            if (hideRow)
            {
                if (row != null)
                {
                    table.RemoveRow(key.ToString());
                }
                table.ProcessUpdates();
                return;
            }
            if (row == null)
            {
                QuickTableControls.TableRow newRow = table.GetOrCreateRow(new Accounts.AggressoBalanceItem(key.ToString(), this.kfr, data));
                newRow.Cells[0, true].Style = new QuickTableControls.CellStyle();
                newRow.Cells[0, true].Style.Kind = 4;
                newRow.Cells[0, true].IsEnabled = false;
            }
            else if (row.Item is Accounts.AggressoBalanceItem)
            {
                Accounts.AggressoBalanceItem item = row.Item as Accounts.AggressoBalanceItem;
                data.IsChecked = item.aofu.IsChecked;
                item.aofu = data;
                row.NeedsAlertCheck = true;
                row.IsDirty = true;
                // The broker's bars follow its row; UpdateBrokerBars does nothing for a broker
                // without bars.
                this.UpdateBrokerBars(key.BrokerId);
            }
            table.ProcessUpdates();
        }

        /// <summary>
        /// Requests a sort of each table in turn. An exception stops the remaining tables and is
        /// swallowed.
        /// </summary>
        private void SortTables()
        {
            try
            {
                this.keg.SortRowsAsync(new object());
                this.keh.SortRowsAsync(new object());
                this.kei.SortRowsAsync(new object());
                this.kej.SortRowsAsync(new object());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the groups of each table in turn. An exception stops the remaining tables and
        /// is swallowed.
        /// </summary>
        private void RebuildTableGroups()
        {
            try
            {
                this.keg.RebuildGroups(new object());
                this.keh.RebuildGroups(new object());
                this.kei.RebuildGroups(new object());
                this.kej.RebuildGroups(new object());
            }
            catch
            {
            }
        }

        /// <summary>
        /// After a load has rebuilt the statistics, puts each saved broker back. Its numeric id is
        /// looked up again from its external id, its rows in all four tables are created or
        /// refreshed, and it is checked with its saved colour, which adds its bars again. This
        /// relies on LoadHistory having cleared the isChecked flags; otherwise AddBrokerBars would
        /// skip the broker. Runs on kel's thread, and exceptions are swallowed.
        /// </summary>
        private void RestoreSelectedBrokers()
        {
            try
            {
                if (this.kel.InvokeRequired)
                {
                    this.kel.Invoke(new global::System.Action(this.RestoreSelectedBrokers));
                    return;
                }
                foreach (global::System.Collections.Generic.KeyValuePair<string, com.TalnoNor.Trading.Charts.ColorAndHistoryPair> keyValuePair in this.kft)
                {
                    keyValuePair.Value.id = this.kfq.GetInstrumentId(keyValuePair.Key);
                    this.UpdateRow(new OrderTypes.AggressorKey
                    {
                        BrokerId = keyValuePair.Value.id,
                        BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Buyer
                    }, this.keg, this.kfq.GetBuyerStatistic(keyValuePair.Value.id), false);
                    this.UpdateRow(new OrderTypes.AggressorKey
                    {
                        BrokerId = keyValuePair.Value.id,
                        BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Seller
                    }, this.keh, this.kfq.GetSellerStatistic(keyValuePair.Value.id), false);
                    this.UpdateRow(new OrderTypes.AggressorKey
                    {
                        BrokerId = keyValuePair.Value.id,
                        BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Balance
                    }, this.kei, this.kfq.GetBrokerDifference(keyValuePair.Value.id), false);
                    this.UpdateRow(new OrderTypes.AggressorKey
                    {
                        BrokerId = keyValuePair.Value.id,
                        BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Total
                    }, this.kej, this.kfq.GetBrokerTotal(keyValuePair.Value.id), false);
                    this.SetBrokerChecked(this.kfq.GetInstrumentId(keyValuePair.Key), true, keyValuePair.Value.color);
                    // kfw makes the next batched tick rebuild the chart histories for the restored
                    // brokers.
                    this.kfw = true;
                }
                this.kfw = true;
                this.UpdateEvolutionHeader();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Flips the broker's current selection. Passing the default colour lets ApplyBrokerState
        /// take a new colour from the pool when the broker is checked.
        /// </summary>
        private void ToggleBroker(ITableItem item)
        {
            Accounts.AggressoBalanceItem balanceItem = (Accounts.AggressoBalanceItem)item;
            bool state = !balanceItem.aofu.IsChecked;
            this.SetBrokerChecked((int)balanceItem.aofu.SourceId, state, default(global::System.Drawing.Color));
        }

        /// <summary>
        /// Applies a selection change and keeps bars, chart and block visibility in step; a
        /// brokerId of -1 is ignored. Bars and history change only when ApplyBrokerState flipped at
        /// least one row, so checking an already checked broker adds nothing twice. Unchecking
        /// returns the broker's colour to the pool. The result is true when something changed.
        /// </summary>
        private bool SetBrokerChecked(int brokerId, bool state, global::System.Drawing.Color color = default(global::System.Drawing.Color))
        {
            bool result = false;
            if (brokerId == -1)
            {
                return result;
            }
            int affectedRows;
            color = this.ApplyBrokerState(brokerId, state, out affectedRows, color);
            if (affectedRows != 0)
            {
                if (state)
                {
                    this.AddBrokerBars(brokerId, color);
                    this.AddBrokerHistory(brokerId, color);
                    this.kft[this.kfq.GetExternalId(brokerId)].isChecked = true;
                }
                else
                {
                    this.RemoveBrokerBars(brokerId);
                    color = this.RemoveBrokerHistory(brokerId);
                    this.kfp.kjn(color);
                }
                result = true;
            }
            // When no selected broker is left, the splitter positions are saved and the lower
            // blocks hidden. When the blocks are hidden and at least one broker is selected, they
            // are shown.
            if (!this.kfz)
            {
                if (!global::System.Linq.Enumerable.Any<global::System.Collections.Generic.KeyValuePair<string, com.TalnoNor.Trading.Charts.ColorAndHistoryPair>>(this.kft, (global::System.Collections.Generic.KeyValuePair<string, com.TalnoNor.Trading.Charts.ColorAndHistoryPair> b) => b.Value.isChecked))
                {
                    this.SaveSplitterDistances();
                    this.HideCharts();
                }
            }
            if (this.kfz && global::System.Linq.Enumerable.Any<global::System.Collections.Generic.KeyValuePair<string, com.TalnoNor.Trading.Charts.ColorAndHistoryPair>>(this.kft, (global::System.Collections.Generic.KeyValuePair<string, com.TalnoNor.Trading.Charts.ColorAndHistoryPair> b) => b.Value.isChecked))
            {
                this.ShowCharts();
            }
            return result;
        }

        /// <summary>
        /// Returns the broker's items from the buyer, seller, balance and total tables, always four
        /// entries in that order, with null for any table that has no row for the broker. The name
        /// comes from the last row found, so total wins over balance, seller and buyer.
        /// </summary>
        private global::System.Collections.Generic.List<Accounts.AggressoBalanceItem> GetBrokerItems(int brokerId, out string brokerName)
        {
            brokerName = string.Empty;
            global::System.Collections.Generic.List<Accounts.AggressoBalanceItem> list = new global::System.Collections.Generic.List<Accounts.AggressoBalanceItem>();
            QuickTableControls.TableRow buyerRow = this.keg.FindRow(brokerId.ToString() + this.keg.Name);
            QuickTableControls.TableRow sellerRow = this.keh.FindRow(brokerId.ToString() + this.keh.Name);
            QuickTableControls.TableRow balanceRow = this.kei.FindRow(brokerId.ToString() + this.kei.Name);
            QuickTableControls.TableRow totalRow = this.kej.FindRow(brokerId.ToString() + this.kej.Name);
            Accounts.AggressoBalanceItem buyerItem;
            if (buyerRow == null)
            {
                buyerItem = null;
            }
            else
            {
                buyerItem = (Accounts.AggressoBalanceItem)buyerRow.Item;
                brokerName = buyerItem.Symbol;
            }
            Accounts.AggressoBalanceItem sellerItem;
            if (sellerRow == null)
            {
                sellerItem = null;
            }
            else
            {
                sellerItem = (Accounts.AggressoBalanceItem)sellerRow.Item;
                brokerName = sellerItem.Symbol;
            }
            Accounts.AggressoBalanceItem balanceItem;
            if (balanceRow == null)
            {
                balanceItem = null;
            }
            else
            {
                balanceItem = (Accounts.AggressoBalanceItem)balanceRow.Item;
                brokerName = balanceItem.Symbol;
            }
            Accounts.AggressoBalanceItem totalItem;
            if (totalRow == null)
            {
                totalItem = null;
            }
            else
            {
                totalItem = (Accounts.AggressoBalanceItem)totalRow.Item;
                brokerName = totalItem.Symbol;
            }
            list.Add(buyerItem);
            list.Add(sellerItem);
            list.Add(balanceItem);
            list.Add(totalItem);
            return list;
        }

        /// <summary>
        /// Sets the checked flag and the highlight of cell 1 on each of the broker's four rows and
        /// returns the colour used. Checking uses the given colour, or the pool's next colour when
        /// the given one is empty. Unchecking reads the buyer row's fore colour, or the default
        /// colour when there is no buyer row, and clears the highlights. affectedRows counts rows
        /// whose flag really changed: for example, 4 for a broker checked for the first time with a
        /// row in every table, and 0 when all four were already set.
        /// </summary>
        private global::System.Drawing.Color ApplyBrokerState(int brokerId, bool state, out int affectedRows, global::System.Drawing.Color color = default(global::System.Drawing.Color))
        {
            affectedRows = 0;
            global::System.Collections.Generic.List<QuickTableControls.TableRow> list = new global::System.Collections.Generic.List<QuickTableControls.TableRow>();
            list.Add(this.keg.FindRow(brokerId.ToString() + this.keg.Name));
            list.Add(this.keh.FindRow(brokerId.ToString() + this.keh.Name));
            list.Add(this.kei.FindRow(brokerId.ToString() + this.kei.Name));
            list.Add(this.kej.FindRow(brokerId.ToString() + this.kej.Name));
            if (state)
            {
                color = (color.IsEmpty ? this.kfp.kjm() : color);
            }
            else
            {
                global::System.Drawing.Color? rowColor = list[0]?.ForeColor;
                color = rowColor.GetValueOrDefault();
            }
            foreach (QuickTableControls.TableRow row in list)
            {
                if (row != null)
                {
                    if (state)
                    {
                        row.Cells[1, true].HighlightColor = color;
                    }
                    else
                    {
                        row.Cells[1, true].HighlightColor = global::System.Drawing.Color.Empty;
                    }
                    Accounts.AggressoBalanceItem item = row.Item as Accounts.AggressoBalanceItem;
                    if (item.aofu.IsChecked != state)
                    {
                        affectedRows++;
                        item.aofu.IsChecked = state;
                    }
                    item.Row.RefreshColumns(row.Item);
                }
            }
            return color;
        }

        /// <summary>
        /// Resolves a symbol restored by callBack and hands it to the lookup. kga is cleared, so
        /// the restored symbol is used once; with nothing pending, the lookup is reset with null.
        /// </summary>
        private async global::System.Threading.Tasks.Task LoadLinkedInstrumentAsync()
        {
            Trading.Orders.IInstrument instrument = null;
            if (this.kga != null)
            {
                instrument = await global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentAsync(this.kga);
                this.kga = null;
            }
            this.kew.ResetLookup(instrument, false);
        }

        /// <summary>
        /// Runs on a worker thread started by RecalculateTotal. It clears all data, then sets kfy
        /// to false so that newQuote queues live trades, and loads the window day by day. Its
        /// finally block replays the queued quotes, restores the selected brokers and shows the
        /// blocks. Without a selected instrument it returns before kfy is changed.
        /// </summary>
        private void LoadHistory(object state)
        {
            this.ResetData(true);
            if (this.kew == null || this.kew.SelectedInstrument == null)
            {
                return;
            }
            this.kfy = false;
            if (state == null)
            {
                return;
            }
            WaitingController loadingOverlay = this.kek;
            if (loadingOverlay != null)
            {
                loadingOverlay.Start();
            }
            global::System.Collections.Hashtable hashtable = (global::System.Collections.Hashtable)state;
            long lastTradeTime = 0L;
            try
            {
                global::System.DateTime from = (global::System.DateTime)hashtable["from"];
                global::System.DateTime to = (global::System.DateTime)hashtable["to"];
                // kgm is consumed here, so only this load passes the force flag.
                bool forceReload = this.kgm;
                this.kgm = false;
                // 864000000000 ticks are one day. Each pass requests one day starting at dayStart,
                // and the loop runs while dayStart is not after to. Example: from the 1st at 08:00
                // to the 3rd at 16:30 gives three requests, starting at 08:00 on the 1st, 2nd and
                // 3rd.
                for (long dayStart = from.Ticks; dayStart <= to.Ticks; dayStart += 864000000000L)
                {
                    long dayEnd = dayStart + 864000000000L;
                    Parties.HistoryQuery query = this.CreateHistoryQuery(this.kew.SelectedInstrument, dayStart, dayEnd, forceReload);
                    global::System.Collections.Generic.List<Parties.HistoryEntry> trades = this.Core.GetTradePrintHistory()?.LoadHistory(query);
                    if (trades == null)
                    {
                        // A null result ends the load; the finally block still replays the queue
                        // and shows the blocks.
                        return;
                    }
                    // A day with 400000 or more trades is only logged, and its trades are still
                    // used.
                    if (trades.Count >= 400000)
                    {
                        com.TalnoNor.Trading.util.Utils.Log("History Limit Reached", new object[0]);
                    }
                    foreach (Parties.HistoryEntry trade in trades)
                    {
                        if (AggressorBalancePanel.IsIncludedTrade(this.kfs, trade.AgressorFlag))
                        {
                            this.kfq.AddInterval(trade, AggressorBalancePanel.GetSessionStart(this.kfk));
                            // lastTradeTime is the time of the last trade counted from history.
                            // Queued quotes not later than it are skipped in the finally block as
                            // already counted.
                            lastTradeTime = trade.LeftTicks;
                        }
                    }
                }
                // The checked flags are cleared so that RestoreSelectedBrokers in the finally
                // block can check each saved broker again and rebuild its bars.
                foreach (global::System.Collections.Generic.KeyValuePair<string, com.TalnoNor.Trading.Charts.ColorAndHistoryPair> keyValuePair in this.kft)
                {
                    keyValuePair.Value.isChecked = false;
                }
                this.RefreshTables();
            }
            catch (global::System.Exception)
            {
            }
            finally
            {
                global::com.TalnoNor.Trading.message.QuoteMessage quoteMessage;
                while (this.kgl.TryDequeue(out quoteMessage))
                {
                    if (quoteMessage.cTime.Ticks > lastTradeTime)
                    {
                        this.ProcessQuote(quoteMessage);
                    }
                }
                // The live-processing flag is set back only after the queue is drained. From here
                // on newQuote applies trades directly instead of queuing them; a message queued
                // after the drain but before the flag flips is picked up by a second drain.
                this.kfy = true;
                while (this.kgl.TryDequeue(out quoteMessage))
                {
                    if (quoteMessage.cTime.Ticks > lastTradeTime)
                    {
                        this.ProcessQuote(quoteMessage);
                    }
                }
                WaitingController overlay = this.kek;
                if (overlay != null)
                {
                    overlay.Stop();
                }
                // kfm is cleared before the brokers are restored, so from here on OnRangeCompleted
                // sees no running load.
                this.kfm = null;
                this.SortTables();
                this.RestoreSelectedBrokers();
                this.RebuildTableGroups();
                // ShowCharts runs after every load that reached the try block, so the lower blocks
                // appear even when no broker is selected; SetBrokerChecked hides them again when
                // the last broker is unchecked.
                this.ShowCharts();
            }
        }

        /// <summary>
        /// Recalculates kfq for the selected instrument, then writes each statistic set into its
        /// table, one row per broker, through UpdateRow, which also refreshes that broker's bars.
        /// </summary>
        private void RefreshTables()
        {
            this.kfq.Recalculate(this.kew.SelectedInstrument);
            foreach (com.TalnoNor.Trading.cache.InstrumentStatisticData buyerData in this.kfq.GetBuyerStatistics())
            {
                this.UpdateRow(new OrderTypes.AggressorKey
                {
                    BrokerId = buyerData.SourceId,
                    BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Buyer
                }, this.keg, buyerData, false);
            }
            foreach (com.TalnoNor.Trading.cache.InstrumentStatisticData sellerData in this.kfq.GetSellerStatistics())
            {
                this.UpdateRow(new OrderTypes.AggressorKey
                {
                    BrokerId = sellerData.SourceId,
                    BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Seller
                }, this.keh, sellerData, false);
            }
            foreach (com.TalnoNor.Trading.cache.InstrumentStatisticData balanceData in this.kfq.GetBrokerDifferences())
            {
                this.UpdateRow(new OrderTypes.AggressorKey
                {
                    BrokerId = balanceData.SourceId,
                    BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Balance
                }, this.kei, balanceData, false);
            }
            foreach (com.TalnoNor.Trading.cache.InstrumentStatisticData totalData in this.kfq.GetTotalStatistics())
            {
                this.UpdateRow(new OrderTypes.AggressorKey
                {
                    BrokerId = totalData.SourceId,
                    BalanceType = com.TalnoNor.Trading.cache.AggressorBalanceType.Total
                }, this.kej, totalData, false);
            }
        }

        /// <summary>
        /// Aborts any running load and arms kgj; RecalculateTotal starts the load two calls later.
        /// Any exception is swallowed.
        /// </summary>
        private void ScheduleReload(bool resetseries = true, global::System.Action reloadCallback = null)
        {
            try
            {
                this.StopLoading();
                this.kgj = true;
                this.kgf = 0;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on its own thread with the load that was current when StopLoading was called. If
        /// another load has started since, state no longer matches kfm, and nothing is done.
        /// Otherwise the load is aborted, the data reset and kfm cleared. With no load running,
        /// both are null, so only the reset happens.
        /// </summary>
        private void AbortLoading(object state)
        {
            if (!ReferenceEquals(state, this.kfm))
            {
                return;
            }
            try
            {
                this.kfm?.Abort();
                this.ResetData(true);
            }
            catch
            {
            }
            finally
            {
                try
                {
                    this.kfm = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The abort runs on a separate thread, so the caller does not wait for it.
        /// </summary>
        private void StopLoading()
        {
            Core2.ThreadPool2.StartThread(new global::System.Threading.WaitCallback(this.AbortLoading), this.kfm);
        }

        /// <summary>
        /// Builds the trade selector kev inside the toolbar strip. Both range pickers allow dates
        /// from 90 days ago to today by the local clock, and both start at the server's current
        /// time shown in local time. The mode combo offers Daily and Range, each with its
        /// untranslated key as the value. The selected index is set before OnPeriodChanged is
        /// attached, so building the selector does not call it.
        /// </summary>
        private void CreateTradeSelector()
        {
            this.kev = new OrderEntry2.NewTradeSelector(false, false);
            this.kev.ajsd = false;
            this.kev.Dock = global::System.Windows.Forms.DockStyle.Top;
            this.kev.Padding = new global::System.Windows.Forms.Padding(116, 0, 0, 0);
            this.kev.Height = 25;
            this.kev.Location = new global::System.Drawing.Point(116, 1);
            this.kev.RangePicker.Format = global::System.Windows.Forms.DateTimePickerFormat.Short;
            this.kev.RangePicker.MinDate = global::System.DateTime.Now.Date.AddDays(-90.0);
            this.kev.RangePicker.MaxDate = global::System.DateTime.Now.Date;
            this.kev.RangePicker.ToMinDate = global::System.DateTime.Now.Date.AddDays(-90.0);
            this.kev.RangePicker.ToMaxDate = global::System.DateTime.Now.Date;
            this.kev.RangePicker.Value = Charting.AppContext.Instance.GetSettings().ToLocalTime(com.TalnoNor.Trading.util.Utils.ServerUtcTime, global::Charting.UserSession.Current.DCache);
            this.kev.RangePicker.ToValue = Charting.AppContext.Instance.GetSettings().ToLocalTime(com.TalnoNor.Trading.util.Utils.ServerUtcTime, global::Charting.UserSession.Current.DCache);
            this.kev.RangePicker.DateTimePickerType = com.TalnoNor.Trading.controls.AdvancedStyle.DateTimePickerType.Range;
            this.kev.AttachToHost(null);
            this.kev.GetRangeCompleted += this.OnRangeCompleted;
            this.kev.ajss.Items.Clear();
            this.kev.ajss.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.Daily"), "panel.selector.DC.Daily"));
            this.kev.ajss.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("panel.selector.DC.Range"), "panel.selector.DC.Range"));
            this.kev.ajss.SelectedIndex = 0;
            this.kev.ajss.SelectedIndexChanged += this.OnPeriodChanged;
            this.kfa.Controls.Add(this.kev);
        }

        /// <summary>
        /// Clears all four tables, the bars and the statistics in kfq; kft and its colours are
        /// kept.
        /// </summary>
        private void ResetData(bool resetSeries = true)
        {
            this.keg.ResetRows();
            this.keh.ResetRows();
            this.kei.ResetRows();
            this.kej.ResetRows();
            this.ClearBrokerBars();
            this.kfq.Reset();
        }
    }
}
