/*
 * Finds instruments in a single drop-down form. The form takes the instrument list from a
 * provider, filters it by text, exchange and instrument type, and builds a tree grouped by
 * exchange, type and series group, with futures and options nested further under root, expiry and
 * strike levels. Filter handlers only set selectionChanged; the background timer tick in
 * OnDataChanged later calls PopulateIntrumentsControl, whose static BuildQuickTree fills the tree
 * and reports exchanges and per-type counts through UpdateFilterComponent, which refills the combo
 * boxes and labels. Nodes carrying a lazy-load event name fetch contracts, expiry dates or strikes
 * when expanded. ShowForm opens the form for an AdvancedSymbolLookup control and SelectInstruments
 * shows it modally and returns descriptions; both reset the shared state through
 * clearAdvancedLookUpData first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Controls.Trees;
using AppSettings;
using Calendar;
using Localization;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Ui2;

namespace AccountLookup
{
    [ControlName("AdvancedSymbolLookupDropDownForm")]
    public partial class AdvancedSymbolLookupDropDownForm : DropDownForm, ISymbolCacheUpdateRequest, ISearchRequest
    {
        /// <summary>
        /// Sentinel type made by casting -1, used in two roles. As a dictionary key it holds the
        /// running total across all types. In selectedInstrTypes it means "no type restriction":
        /// BuildQuickTree skips its type test when the filter contains it. Every combo builder
        /// skips this key, so it never appears as a selectable item.
        /// </summary>
        private const InstrumentTypeEnum AllTypes = (InstrumentTypeEnum)(-1);

        #region Public static properties

        /// <summary>
        /// The form is created on first read, with no locking. Dispose sets the field back to null,
        /// so the first read after disposal builds a fresh form. Static members such as ShowForm,
        /// SelectInstruments and BuildQuickTree work through the static field, so they rely on this
        /// property having been read first.
        /// </summary>
        public static AdvancedSymbolLookupDropDownForm Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AdvancedSymbolLookupDropDownForm();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the static lookup that opened the form. HideForm clears it, so it is null
        /// whenever the form is not serving a lookup, including every modal SelectInstruments
        /// session.
        /// </summary>
        public AdvancedSymbolLookup CurrentLookup => currentLookup;

        /// <summary>
        /// Mirrors the tree's SelectionMode. It reads false and ignores writes until the tree
        /// exists. It decides whether OnDataChanged shows a count on the OK button, whether
        /// GetInstrumentsSelection expands group nodes into their instruments, and whether
        /// okButton_Click pushes the items to the lookup.
        /// </summary>
        private bool IsMultiSelect
        {
            get
            {
                if (quickTree == null)
                    return false;
                return quickTree.SelectionMode == TreeSelectionMode.Multiple;
            }
            set
            {
                if (quickTree != null)
                    quickTree.SelectionMode = value ? TreeSelectionMode.Multiple : TreeSelectionMode.Single;
            }
        }

        /// <summary>
        /// Types in this set are dropped by BuildQuickTree before any counting, so they appear
        /// neither in the tree nor in the type counts. ShowForm takes the set from the lookup, and
        /// clearAdvancedLookUpData resets it to null, which means nothing is ignored.
        /// </summary>
        public HashSet<InstrumentTypeEnum> InstrumentTypesToIgnore
        {
            get => instrTypesToIgnoreSet;
            set => instrTypesToIgnoreSet = value;
        }

        /// <summary>
        /// Prefers the machine settings of the current provider and falls back to the current
        /// user's data cache when there is no provider or it has no settings. The result is re-read
        /// on every access. It drives the tick throttle in OnDataChanged, the extra type entries
        /// and combo layout in UpdateInstrTypeComboBoxData, and the forced exchange and type levels
        /// in BuildQuickTree.
        /// </summary>
        private bool CurrentMachineIsNJ
        {
            get
            {
                if (dataProvider != null && dataProvider.MachineSettings != null)
                    return dataProvider.MachineSettings.CurrentMachineIsNJ();
                return ((IMachineSettings)AppContext2.AppContext.CurrentUser().DataCache.GetMachineSettings()).CurrentMachineIsNJ();
            }
        }

        private bool CurrentMachineIsTT => AppContext2.AppContext.CurrentUser().DataCache.DCache.GetPermissions().isAllowedForMyUser("FUNCTION_INSTRUMENT_LOOKUP_INSTRUMENT_TYPE_SEARCH_MODE");

        /// <summary>
        /// Reads the soft setting on every access and parses it as an integer cast to
        /// SearchDisplayMode. A missing or non-numeric value gives CheckedList. Because nothing is
        /// cached, a changed setting takes effect on the next read.
        /// </summary>
        private SearchDisplayMode ExchangeDisplayMode
        {
            get
            {
                var settingValue = AppContext2.AppContext.CurrentUser().DataCache.GetSoftSettingValue("FUNCTION_INSTRUMENT_LOOKUP_EXCHANGE_SEARCH_MODE", null);
                if (int.TryParse(settingValue, out var result))
                    return (SearchDisplayMode)result;

                return SearchDisplayMode.CheckedList;
            }
        }

        /// <summary>
        /// Uses the same parsing and CheckedList fallback as ExchangeDisplayMode, for the
        /// instrument-type filter. SingleList switches the type picker to anotherComboBox. It also
        /// makes clearAdvancedLookUpData start the type filter with one concrete type instead of
        /// AllTypes.
        /// </summary>
        private SearchDisplayMode InstrumentTypeDisplayMode
        {
            get
            {
                var settingValue = AppContext2.AppContext.CurrentUser().DataCache.GetSoftSettingValue("FUNCTION_INSTRUMENT_LOOKUP_INSTRUMENT_TYPE_SEARCH_MODE", null);
                if (int.TryParse(settingValue, out var result))
                    return (SearchDisplayMode)result;

                return SearchDisplayMode.CheckedList;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// True puts the tree in checkbox mode. Nodes are built with checkboxes, the selection is
        /// read from CheckedNodes, checking a node does not close the form, and the select-all box
        /// checks nodes instead of selecting them. ShowForm turns it on only for compact lookups
        /// that use confirm buttons.
        /// </summary>
        public bool ShowSelectAll
        {
            get => showSelectAllState;
            set
            {
                showSelectAllState = value;
                selectAllCheckBox.Visible = value;
            }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// While true, OnDataChanged will not start another rebuild. The setter touches the loading
        /// picture control, which is why background code always sets it through
        /// MainForm.BeginInvoke.
        /// </summary>
        private bool WindowIsLoading
        {
            get => loadingFlag;
            set
            {
                loadingFlag = value;
                loadingPicture.Visible = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Fields are set before InitializeComponent and the tree afterwards, because the tree is
        /// built in code and added to treePanel. The loading picture is parented to the tree and
        /// brought to front so it draws over the nodes.
        /// </summary>
        public AdvancedSymbolLookupDropDownForm()
            : base()
        {
            selectedInstrTypes = new List<InstrumentTypeEnum>();

            selectedExchanges = new List<string>();
            showInstrumentsCount = true;

            // Default expand mode; clearAdvancedLookUpData restores it on every show, and
            // BuildQuickTree applies it after each unfiltered rebuild.
            expandMode = ExpandMode.ExchangesOpened;

            InitializeComponent();

            // Both expand buttons share expandTypesButton_Click, and this tag is how the handler
            // tells them apart.
            expandTypesButton.Tag = ExpandMode.TypesOpened;
            expandExchangesButton.Tag = ExpandMode.ExchangesOpened;
            selectAllCheckBox.Visible = false;

            quickTree = new InstrumentTree(false);
            quickTree.Dock = DockStyle.Fill;
            quickTree.Location = new Point(5, 5);
            quickTree.EnableFillEmptySpace = true;
            quickTree.NodeCheckedChanged += QuickTree_NodeChecked;
            quickTree.NodeExpandRequested += quickTree_NodeExpandCollapseRequested;
            quickTree.Scroll += quickTree_OnScroll;
            // Collapsing a node and scrolling go to the same handler, which closes any visible
            // tooltip popup.
            quickTree.NodeCollapsed += quickTree_OnScroll;
            this.treePanel.Controls.Add(quickTree);

            loadingPicture = new PictureBox();
            loadingPicture.Image = ThemeManager.Current2().ThemePalette.GetBitmap("h_chart.loadingHistory.gif", false);
            loadingPicture.Visible = false;
            loadingPicture.Size = loadingPicture.Image.Size;
            loadingPicture.BackColor = Color.Transparent;
            quickTree.Controls.Add(loadingPicture);
            loadingPicture.BringToFront();

            HasCaption = false;

            // The tick source depends on Utils.isUsingAppTheme. Dispose removes the subscription
            // from the same window, and OnDataChanged then runs on every tick of that timer.
            if (Utils.isUsingAppTheme)
                RssManagement.AppState.MainWindow.BackgroundTimerElapsed += OnDataChanged;
            else
                NetTrader.MainForm.Instance.BackgroundTimerElapsed += OnDataChanged;
            // The checked-list buttons report selection through SelectionChanged, and the
            // single-choice combos through SelectedIndexChanged. All four handlers return early
            // while suppressEvents is set.
            exchangeComboBox.SelectionChanged += OnSelectAllExchanges;
            typeComboBox.SelectionChanged += OnSelectAllNodes;
            this.anotherComboBox.SelectedIndexChanged += new System.EventHandler(this.anotherComboBox_SelectedIndexChanged);
            this.exchangeSingleComboBox.SelectedIndexChanged += new System.EventHandler(this.exchangeSingleComboBox_SelectedIndexChanged);
            // BuildQuickTree turns batch mode on while it fills the tree and back off in its
            // finally block, so the tree starts out of batch mode.
            quickTree.BatchPopulationMode = false;

            // These run last because both touch the tree and the controls created above.
            ThemeChanged();
            Localize();
        }

        #endregion

        #region Private Methods

        private void quickTree_OnScroll(object sender, EventArgs e)
        {
            ToolTipHelper.ToolTipService().CloseVisiblePopup();
        }

        /// <summary>
        /// In single-list exchange mode, the exchange filter becomes exactly the chosen exchange.
        /// Setting selectionChanged defers the rebuild to the next throttled tick.
        /// UpdateExchangeComboBoxData sets SelectedIndex itself, which also lands here unless
        /// suppressEvents is set.
        /// </summary>
        private void exchangeSingleComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suppressEvents)
                return;

            var obj = exchangeSingleComboBox.Items[exchangeSingleComboBox.SelectedIndex];

            // Entries that are not ComboItem are ignored. The value's string form is compared with
            // each instrument's TradingExchange in BuildQuickTree.
            if (obj == null || !(obj is Utils.ComboItem))
                return;

            var item = obj as Utils.ComboItem;

            selectedExchanges.Clear();
            selectedExchanges.Add(item.value.ToString());
            selectionChanged = true;
        }

        /// <summary>
        /// In single-list type mode, the type filter becomes exactly the chosen type. When the
        /// exchange filter is hidden, the exchange filter is reset to "All Exchanges" so that only
        /// the type restricts the tree. This reset happens before the item check, so it applies
        /// even when the entry is skipped.
        /// </summary>
        private void anotherComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suppressEvents)
                return;

            if (ExchangeDisplayMode == SearchDisplayMode.Hidden)
            {
                selectedExchanges.Clear();
                selectedExchanges.Add("All Exchanges");
            }

            var obj = anotherComboBox.Items[anotherComboBox.SelectedIndex];

            if (obj == null || !(obj is Utils.ComboItem))
                return;

            var item = obj as Utils.ComboItem;

            selectedInstrTypes.Clear();
            // Items carry either the enum value or its integer form, depending on which branch of
            // UpdateInstrTypeComboBoxData built them; both unbox to InstrumentTypeEnum here.
            selectedInstrTypes.Add((InstrumentTypeEnum)item.value);
            selectionChanged = true;
        }

        /// <summary>
        /// Dispatches lazy loading by the node's TreeEventName. BuildQuickTree and the loaders set
        /// three markers: LazyLoadStrikeOnExpand, LazyLoadExpDateOnExpand and
        /// LazyLoadContractOnExpand. Every branch acts only while the node's Expanded flag is
        /// false, and each loader clears the marker when it finishes, so a node fetches its data
        /// once.
        /// </summary>
        private void quickTree_NodeExpandCollapseRequested(object sender, NodeEventArgs ev)
        {
            string eventName = ev.Node.TreeEventName;
            Instrument2 instrTag;
            InstrumentTreeNode parentNode;
            // A strike-level node holds a single stub instrument as its first child. The children
            // are cleared so the fetched strikes replace the stub instead of sitting next to it,
            // and the stub is passed to GetContractsForNode as the search key. A node with no
            // children is just emptied.
            if (eventName == "LazyLoadStrikeOnExpand" && !ev.Node.Expanded)
            {
                // for that case we delete old stub object to prevent redundant child elements
                Instrument2 stubObject = ev.Node.TreeNodes.Count > 0 ? ev.Node.TreeNodes[0].Tag as Instrument2 : null;
                ev.Node.TreeNodes.Clear();
                if (stubObject != null)
                    GetContractsForNode(ev.Node, stubObject);
            }
            instrTag = null;
            // Contract-level nodes keep a tree node in Tag, the last leaf placed under them, and
            // that leaf's Tag is the instrument. This lookup reaches the instrument that decides
            // between the option and futures paths.
            parentNode = ev.Node.Tag as InstrumentTreeNode;
            if (parentNode != null)
            {
                instrTag = parentNode.Tag as Instrument2;
            }
            if (eventName == "LazyLoadExpDateOnExpand")
            {
                // For an expiry-date marker, the instrument is taken from the first grandchild,
                // the first leaf under the first expiry node. It replaces whatever the parent tag
                // gave, and it is null when either level is empty.
                instrTag = ((ev.Node.TreeNodes.Count > 0 && ev.Node.TreeNodes[0].TreeNodes.Count > 0) ? (ev.Node.TreeNodes[0].TreeNodes[0].Tag as Instrument2) : null);
            }
            // For options the event name is not checked: contracts are loaded first, and expiry
            // dates only once AllContractsLoaded is true. For futures each loader needs its
            // matching marker, so a futures node with a strike marker is left alone here.
            if (instrTag != null && instrTag.InstrType == InstrumentTypeEnum.FixedOption && !ev.Node.Expanded)
            {
                if (!instrTag.AllContractsLoaded)
                {
                    LoadContractsForNode(ev.Node, instrTag);
                }
                else if (!instrTag.AllExpDateLoaded)
                {
                    GetExpirationDateForNode(ev.Node, instrTag);
                }
            }
            else if (instrTag != null && instrTag.InstrType == InstrumentTypeEnum.FUTURES && !ev.Node.Expanded)
            {
                if (!instrTag.AllContractsLoaded && eventName == "LazyLoadContractOnExpand")
                {
                    LoadContractsForNode(ev.Node, instrTag);
                }
                else if (!instrTag.AllExpDateLoaded && eventName == "LazyLoadExpDateOnExpand")
                {
                    GetExpirationDateForNode(ev.Node, instrTag);
                }
            }
        }

        /// <summary>
        /// Returns at once in master lookup mode or without a provider. Otherwise it shows the
        /// loading picture and expands the existing children. It then fetches expiry dates on a
        /// thread-pool task and rebuilds the node's children as expiry groups, each holding call
        /// and put strikes. Clearing TreeEventName at the end stops later expansions from fetching
        /// again.
        /// </summary>
        private async void GetExpirationDateForNode(InstrumentTreeNode quickTreeNode, Instrument2 instrument)
        {
            if (currentLookup != null && currentLookup.IsMasterLookupMode)
                return;
            if (dataProvider == null)
                return;

            quickTree.RecalculateLayout();
            quickTree.RefreshTree();
            // Posting through the main form makes the setter run on that form's UI thread whatever
            // thread this method is on.
            NetTrader.MainForm.Instance.BeginInvoke(new Action(() => WindowIsLoading = true));

            foreach (var node in quickTreeNode.TreeNodes)
            {
                if (!node.Expanded)
                    node.Expanded = true;
            }

            // Options are looked up by their forward base instrument, but the exchange always
            // comes from the instrument passed in.
            var baseInstr = instrument.InstrType == InstrumentTypeEnum.FixedOption ? instrument.ForwardBaseInstrument : instrument;
            var dates = await Task<List<Instrument2>>.Factory.StartNew(() => dataProvider.GetExpirationDates(new ContractRequest(baseInstr, instrument.TradingExchange)));
            // A null result leaves the children already expanded and hides the loading picture.
            if (dates == null)
            {
                NetTrader.MainForm.Instance.BeginInvoke(new Action(() => WindowIsLoading = false));
                return;
            }

            quickTreeNode.TreeNodes.Clear();
            foreach (var instr in dates)
            {
                // Instruments that share this text share one expiry node, found by a text search.
                // With SeriesGroupName "A" the text is "A (d)", where d is
                // ExpDate.ToShortDateString(); with no group name it is just d.
                string dateText = !string.IsNullOrEmpty(instr.SeriesGroupName) ? instr.SeriesGroupName + " (" + instr.ExpDate.ToShortDateString() + ")" : instr.ExpDate.ToShortDateString();
                var dateNode = quickTreeNode.TreeNodes.Find(a => a.Text == dateText);
                if (dateNode == null)
                {
                    dateNode = new InstrumentTreeNode(dateText);
                    dateNode.Checkboxes = showSelectAllState;
                    dateNode.Expanded = true;
                    quickTreeNode.TreeNodes.Add(dateNode);
                }

                // PutCall 0 reads as Call and any other value as Put; for example strike 105 with
                // PutCall 1 gives "105 Put". A second instrument with the same strike text under
                // one expiry is dropped, and the first one's tag is kept.
                string strike = instr.StrikePrice.ToString() + " " + (instr.PutCall == 0 ? "Call" : "Put");
                var strikeNode = dateNode.TreeNodes.Find(a => a.Text == strike);
                if (strikeNode == null)
                {
                    strikeNode = new InstrumentTreeNode(strike) { Tag = instr };
                    strikeNode.Checkboxes = true;
                    dateNode.TreeNodes.Add(strikeNode);
                }

                // A strike of -1 or 0 combined with the Exp2 value "fakeNonFixedInstrument" marks
                // a stub. The expiry node then gets the strike marker, so expanding it later loads
                // real strikes through GetContractsForNode.
                if ((instr.StrikePrice == -1 || instr.StrikePrice == 0) && instr.Exp2 == "fakeNonFixedInstrument")
                    dateNode.TreeEventName = "LazyLoadStrikeOnExpand";
            }

            NetTrader.MainForm.Instance.BeginInvoke(new Action(() => WindowIsLoading = false));
            quickTreeNode.TreeEventName = null;
            quickTree.RecalculateLayout();
            quickTree.RefreshTree();
        }

        /// <summary>
        /// Runs on a thread-pool work item and asks the provider to search with the stub
        /// instrument. The callback appends one node per result, with its country flag and the
        /// current checkbox mode. It appends instead of replacing, relying on the expand handler
        /// having cleared the stub first.
        /// </summary>
        private void GetContractsForNode(InstrumentTreeNode quickTreeNode, Instrument2 fakeInstr)
        {
            ThreadPoolHelper.QueueUserWorkItem(new WaitCallback(delegate (object empty)
            {
                quickTree.RecalculateLayout();
                quickTree.RefreshTree();

                NetTrader.MainForm.Instance.BeginInvoke(new Action(() => WindowIsLoading = true));

                if (dataProvider == null)
                    return;

                // The callback adds nodes, clears the marker and refreshes the tree on whatever
                // thread the provider invokes it on. Only the loading flag is posted to the UI
                // thread.
                dataProvider.SearchInstrumentsRequest(delegate (List<Instrument2> iList)
                {
                    if (iList == null)
                        return;
                    foreach (var instrument in iList)
                    {
                        var newNode = new InstrumentTreeNode(instrument.DisplayName, instrument.Description, instrument.TradingExchange) { Tag = instrument };
                        newNode.CountryFlagImage = InstrumentIcons.GetCountryFlag(instrument.CountryId, IconSize.Small);
                        newNode.Checkboxes = showSelectAllState;
                        quickTreeNode.TreeNodes.Add(newNode);
                    }
                    NetTrader.MainForm.Instance.BeginInvoke(new Action(() => WindowIsLoading = false));
                    quickTreeNode.TreeEventName = null;
                    quickTree.RecalculateLayout();
                    quickTree.RefreshTree();
                }, fakeInstr);
            }));
        }

        /// <summary>
        /// Uses the same guards as GetExpirationDateForNode, but it clears the children before
        /// fetching, so the node is empty while the request runs. Each contract becomes a child
        /// node. Inside option trees, each contract also gets an expiry node and a leaf, so the
        /// lazy handlers find the same shape BuildQuickTree produces.
        /// </summary>
        private async void LoadContractsForNode(InstrumentTreeNode quickTreeNode, Instrument2 instrument)
        {
            if (currentLookup != null && currentLookup.IsMasterLookupMode)
                return;
            if (dataProvider == null)
                return;

            quickTreeNode.TreeNodes.Clear();
            NetTrader.MainForm.Instance.BeginInvoke(new Action(() => WindowIsLoading = true));
            quickTree.RecalculateLayout();
            quickTree.RefreshTree();

            var contracts = await Task<List<Instrument2>>.Factory.StartNew(() => dataProvider.GetContracts(new ContractRequest(instrument, instrument.TradingExchange)));
            if (contracts == null)
                return;

            Image optionIcon = InstrumentIcons.GetInstrumentIcon(InstrumentTypeEnum.FixedOption, false, IconSize.Small);
            foreach (var instr in contracts)
            {
                string displayName = instr.DisplayName;
                // The search goes by display name, so a second contract with the same name reuses
                // the first node. It is not added again, but in option trees it still receives its
                // own expiry and leaf pair.
                var contractNode = quickTreeNode.TreeNodes.Find(a => a.Text == instr.DisplayName);

                Instrument2 parentInstrument = null;
                var parentNode = quickTreeNode.Tag as InstrumentTreeNode;
                if (parentNode != null)
                    parentInstrument = parentNode.Tag as Instrument2;

                // Reads the instrument through the node's own Tag, the leaf placed under it. The
                // answer is the same on every pass. OptionsMaster lookups are never treated as
                // option trees.
                bool isOptionTree = parentInstrument != null && parentInstrument.InstrType == InstrumentTypeEnum.FixedOption && (currentLookup == null || currentLookup.LookupMode != AdvancedSymbolLookupMode.OptionsMaster);
                // The text filter applies only outside option trees. It is a case-insensitive
                // substring test on the display name, so filter "AB" keeps "XABY" and drops "XYZ".
                // Contracts that fail it get no node and are skipped below, since contractNode
                // stays null.
                bool filterByText = !string.IsNullOrEmpty(filterText) && !isOptionTree;

                if (contractNode == null)
                {
                    if (!filterByText || displayName.IndexOf(filterText, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        contractNode = new InstrumentTreeNode(displayName) { Tag = instr };
                        contractNode.Checkboxes = showSelectAllState;
                        contractNode.Expanded = true;
                        contractNode.CountryIcon = optionIcon;
                        quickTreeNode.TreeNodes.Add(contractNode);
                    }
                }

                if (isOptionTree && contractNode != null)
                {
                    // Whether strikes are needed comes from the stub marker on the parent's
                    // instrument, not on the contract, so every contract under a stub parent gets
                    // a strike-loading expiry node.
                    bool needStrikes = (parentInstrument.StrikePrice == -1 || parentInstrument.StrikePrice == 0) && parentInstrument.Exp2 == "fakeNonFixedInstrument";
                    // A contract whose expiry dates are missing gets the expiry marker, so
                    // expanding it later reaches GetExpirationDateForNode. The parent's marker is
                    // cleared because its contracts are now present.
                    if (!instr.AllExpDateLoaded)
                    {
                        quickTreeNode.TreeEventName = null;
                        contractNode.TreeEventName = "LazyLoadExpDateOnExpand";
                    }

                    var dateNode = new InstrumentTreeNode(instr.DisplayName);
                    dateNode.Expanded = true;
                    dateNode.Checkboxes = showSelectAllState;
                    dateNode.CountryIcon = optionIcon;
                    contractNode.TreeNodes.Add(dateNode);
                    if (needStrikes)
                        dateNode.TreeEventName = "LazyLoadStrikeOnExpand";

                    var leafNode = new InstrumentTreeNode(instr.DisplayName) { Tag = instr };
                    leafNode.Checkboxes = showSelectAllState;
                    leafNode.CountryIcon = optionIcon;
                    dateNode.TreeNodes.Add(leafNode);
                    // The contract node's Tag points at the leaf, matching the shape the expand
                    // handler walks to find the instrument.
                    contractNode.Tag = leafNode;
                }
            }

            NetTrader.MainForm.Instance.BeginInvoke(new Action(() => WindowIsLoading = false));
            quickTreeNode.TreeEventName = null;
            quickTree.RecalculateLayout();
            quickTree.RefreshTree();
        }

        /// <summary>
        /// Marshals itself onto the combo's UI thread with a blocking Invoke. Exchanges not in the
        /// provider's search list are left out, and so is the "All Exchanges" label. On the
        /// machines selected by CurrentMachineIsNJ, the caller's list is replaced in place with
        /// every provider exchange, sorted, so the caller's list changes too.
        /// </summary>
        private void UpdateExchangeComboBoxData(List<string> exchangeExist)
        {
            if (exchangeComboBox.InvokeRequired)
            {
                exchangeComboBox.Invoke(new Action<List<string>>(UpdateExchangeComboBoxData), exchangeExist);
                return;
            }

            var exchanges = dataProvider.GetExchangesForSearch();
            if (CurrentMachineIsNJ)
            {
                exchangeExist.Clear();
                exchanges.Sort();
                exchangeExist.AddRange(exchanges);
            }
            // In single-list mode the previous index is kept only when it is above 0 and still in
            // range; otherwise the first item is chosen. Assigning SelectedIndex fires
            // exchangeSingleComboBox_SelectedIndexChanged, which replaces selectedExchanges unless
            // suppressEvents is set.
            if (ExchangeDisplayMode == SearchDisplayMode.SingleList)
            {
                var currentCheckedItem = exchangeSingleComboBox.SelectedIndex;
                exchangeSingleComboBox.Items.Clear();

                var newItems = new List<Utils.ComboItem>();
                foreach (var item in exchangeExist)
                {
                    if (item == "All Exchanges" || !exchanges.Contains(item))
                        continue;
                    var ci = new Utils.ComboItem(item, item);
                    newItems.Add(ci);
                }
                exchangeSingleComboBox.Items.AddRange(newItems.ToArray());
                if (currentCheckedItem > 0 && currentCheckedItem < exchangeSingleComboBox.Items.Count)
                    exchangeSingleComboBox.SelectedIndex = currentCheckedItem;
                else
                    exchangeSingleComboBox.SelectedIndex = 0;
                return;
            }

            // With more than one entry, every listed exchange is offered checked. With one entry
            // or none, the checked list is emptied.
            if (exchangeExist.Count > 1)
            {
                var exList = new List<BoolValue>();
                foreach (var item in exchangeExist)
                {
                    if (item == "All Exchanges" || !exchanges.Contains(item))
                        continue;
                    exList.Add(new BoolValue(item, true, item, null));
                }
                exchangeComboBox.Values = exList;
                return;
            }

            if (exchangeComboBox.Values != null)
                exchangeComboBox.Values.Clear();
        }

        /// <summary>
        /// Blocks on the combo's thread like the exchange version. On the machines selected by
        /// CurrentMachineIsNJ, it first writes type keys into the caller's dictionary, which is
        /// BuildQuickTree's InstrTypeCount, so the later UpdateFilterCounts call sees them. Master
        /// or options-master lookups add only FixedOption, and SeriesOnly adds only FUTURES.
        /// Otherwise each type whose localizer key Localizer.IsAllowed rejects is added.
        /// </summary>
        private void UpdateInstrTypeComboBoxData(Dictionary<InstrumentTypeEnum, int> dicCounts)
        {
            if (typeComboBox.InvokeRequired)
            {
                typeComboBox.Invoke(new Action<Dictionary<InstrumentTypeEnum, int>>(UpdateInstrTypeComboBoxData), dicCounts);
                return;
            }
            if (CurrentMachineIsNJ)
            {
                if (instance.dataProvider != null && (instance.dataProvider.IsOptionMasterLookupMode || instance.dataProvider.LookupMode == AdvancedSymbolLookupMode.OptionsMaster))
                {
                    // Each of these assignments stores 1 whether or not the key already existed,
                    // replacing any count BuildQuickTree made for that type.
                    dicCounts[InstrumentTypeEnum.FixedOption] = 1;
                }
                else if (instance.selectionMode == AdvancedSymbolLookupSelectionMode.SeriesOnly)
                {
                    dicCounts[InstrumentTypeEnum.FUTURES] = 1;
                }
                else
                {
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.CFDs"))
                        dicCounts[InstrumentTypeEnum.Equity_CFD] = 1;
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.Futures"))
                        dicCounts[InstrumentTypeEnum.FUTURES] = 1;
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.Forex"))
                        dicCounts[InstrumentTypeEnum.Currency] = 1;
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.Equities"))
                        dicCounts[InstrumentTypeEnum.EQUITIES] = 1;
                    // Options are added only when the provider has ShowOptions set, in addition to
                    // the localizer check.
                    if (instance.dataProvider != null && instance.dataProvider.ShowOptions && !Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.Options"))
                        dicCounts[InstrumentTypeEnum.FixedOption] = 1;
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.indices"))
                        dicCounts[InstrumentTypeEnum.INDICES] = 1;
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.crypto"))
                        dicCounts[InstrumentTypeEnum.Crypto_Exchange] = 1;
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.Spreadbet"))
                        dicCounts[InstrumentTypeEnum.Spread_Bet] = 1;
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.Bonds"))
                        dicCounts[InstrumentTypeEnum.BOND] = 1;
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.ETFs"))
                        dicCounts[InstrumentTypeEnum.ETF] = 1;
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.TBill"))
                        dicCounts[InstrumentTypeEnum.Tbill] = 1;
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.Spot"))
                        dicCounts[InstrumentTypeEnum.SPOT] = 1;
                    if (!Localizer.IsAllowed("panel.AdvancedSymbolLookupDropDownForm.Corporate"))
                        dicCounts[InstrumentTypeEnum.CORPORATE] = 1;
                }

                // Items follow the dictionary's enumeration order. The previous index is restored
                // when it is still in range. Otherwise SeriesOnly picks FUTURES, and other modes
                // try the first selected type, falling back to EQUITIES. Each assignment can fire
                // anotherComboBox_SelectedIndexChanged and so set selectionChanged.
                if (InstrumentTypeDisplayMode == SearchDisplayMode.SingleList)
                {
                    int selectedIndex = anotherComboBox.SelectedIndex;
                    var typeItems = new List<Utils.ComboItem>();
                    foreach (var type in dicCounts.Keys)
                    {
                        if (type == AllTypes)
                            continue;
                        typeItems.Add(new Utils.ComboItem(Utils.GetInstrumentTypeName(type, false, null), type));
                    }
                    anotherComboBox.Items.Clear();
                    anotherComboBox.Items.AddRange(typeItems.ToArray());
                    if (selectedIndex >= 0 && selectedIndex < anotherComboBox.Items.Count)
                    {
                        anotherComboBox.SelectedIndex = selectedIndex;
                        return;
                    }
                    if (instance.selectionMode == AdvancedSymbolLookupSelectionMode.SeriesOnly)
                    {
                        ComboHelper.SelectItemByValue(anotherComboBox, InstrumentTypeEnum.FUTURES);
                        return;
                    }
                    // An empty selectedInstrTypes leaves the combo with no selection.
                    if (selectedInstrTypes.Count > 0 && !ComboHelper.SelectItemByValue(anotherComboBox, selectedInstrTypes[0]))
                    {
                        ComboHelper.SelectItemByValue(anotherComboBox, InstrumentTypeEnum.EQUITIES);
                    }
                }
                else
                {
                    // In checked-list mode every type starts checked, so the type filter becomes
                    // every listed type once SelectionChanged fires.
                    var typeValues = new List<BoolValue>();
                    foreach (var type in dicCounts.Keys)
                    {
                        if (type == AllTypes)
                            continue;
                        typeValues.Add(new BoolValue(Utils.GetInstrumentTypeName(type, false, null), true, type, null));
                    }
                    typeComboBox.Values = typeValues;
                }
                return;
            }

            // AllTypes is always a key when any instruments were processed, so more than one key
            // means at least one real type. Item text is a placeholder number here;
            // UpdateFilterCounts later replaces it with the type name and counts.
            if (dicCounts.Count > 1)
            {
                if (InstrumentTypeDisplayMode == SearchDisplayMode.SingleList)
                {
                    var listTypes = new List<Utils.ComboItem>();
                    foreach (var itms in dicCounts.Keys)
                    {
                        int number = (int)itms;
                        if (itms == AllTypes) continue;
                        var newItems = new Utils.ComboItem(number.ToString(), number);
                        listTypes.Add(newItems);
                    }

                    anotherComboBox.Items.Clear();
                    anotherComboBox.Items.AddRange(listTypes.ToArray());
                    // Index 0 is chosen first, and the loop then moves to the last EQUITIES entry,
                    // so EQUITIES wins whenever it is listed. Each assignment may fire the
                    // selection handler.
                    anotherComboBox.SelectedIndex = 0;

                    for (int i = 0; i < anotherComboBox.Items.Count; i++)
                    {
                        if ((InstrumentTypeEnum)((Utils.ComboItem)anotherComboBox.Items[i]).value == InstrumentTypeEnum.EQUITIES)
                        {
                            anotherComboBox.SelectedIndex = i;
                        }
                    }
                    return;
                }

                List<BoolValue> itemss = new List<BoolValue>();
                foreach (var itms in dicCounts.Keys)
                {
                    int number = (int)itms;
                    if (itms == AllTypes) continue;
                    // The tag is the integer form of the type; UpdateFilterCounts and
                    // OnSelectAllNodes cast it back to InstrumentTypeEnum.
                    itemss.Add(new BoolValue(number, true, number, null));
                }
                typeComboBox.Values = itemss;
                return;
            }

            // Only AllTypes, or nothing, was counted. The lists are cleared, but only when the
            // checked-list button already holds values.
            if (typeComboBox.Values != null)
            {
                if (InstrumentTypeDisplayMode == SearchDisplayMode.SingleList)
                {
                    anotherComboBox.Items.Clear();
                    return;
                }
                typeComboBox.Values.Clear();
            }
        }

        private void UpdateFilterVisibility(bool showExchanges, bool showInstrTypes)
        {
            if (ExchangeDisplayMode == SearchDisplayMode.Hidden && InstrumentTypeDisplayMode == SearchDisplayMode.Hidden)
            {
                anotherComboBox.Visible = false;
                exchangeSingleComboBox.Visible = false;
                typeComboBox.Visible = false;
                exchangeComboBox.Visible = false;
            }
            // Each combination of SingleList with SingleList or Hidden uses the plain combos and
            // hides both checked-list buttons. A single visible combo gets the full 405-pixel row
            // at x 10. When both are shown they get 202 pixels each, exchanges at x 10 and types
            // at x 214.
            if (ExchangeDisplayMode == SearchDisplayMode.Hidden && InstrumentTypeDisplayMode == SearchDisplayMode.SingleList ||
                ExchangeDisplayMode == SearchDisplayMode.SingleList && InstrumentTypeDisplayMode == SearchDisplayMode.Hidden ||
                ExchangeDisplayMode == SearchDisplayMode.SingleList && InstrumentTypeDisplayMode == SearchDisplayMode.SingleList)
            {
                anotherComboBox.Visible = InstrumentTypeDisplayMode == SearchDisplayMode.SingleList;
                exchangeSingleComboBox.Visible = ExchangeDisplayMode == SearchDisplayMode.SingleList;
                exchangeComboBox.Visible = typeComboBox.Visible = false;

                if (ExchangeDisplayMode == SearchDisplayMode.Hidden && InstrumentTypeDisplayMode == SearchDisplayMode.SingleList)
                {
                    anotherComboBox.Location = new System.Drawing.Point(10, 36);
                    anotherComboBox.Size = new System.Drawing.Size(405, 21);
                    return;
                }
                if (ExchangeDisplayMode == SearchDisplayMode.SingleList && InstrumentTypeDisplayMode == SearchDisplayMode.Hidden)
                {
                    exchangeSingleComboBox.Location = new System.Drawing.Point(10, 36);
                    exchangeSingleComboBox.Size = new System.Drawing.Size(405, 21);
                    return;
                }

                anotherComboBox.Location = new System.Drawing.Point(214, 36);
                anotherComboBox.Size = new System.Drawing.Size(202, 21);
                exchangeSingleComboBox.Location = new System.Drawing.Point(10, 36);
                exchangeSingleComboBox.Size = new System.Drawing.Size(202, 21);
                return;
            }

            // Covers every case that includes CheckedList. The type button is shown only when it
            // holds more than one value; the exchange button follows the flag as passed in.
            showInstrTypes &= typeComboBox.Values != null && typeComboBox.Values.Count() > 1;

            exchangeComboBox.Visible = showExchanges;
            typeComboBox.Visible = showInstrTypes;
            anotherComboBox.Visible = false;
            exchangeSingleComboBox.Visible = false;
        }

        /// <summary>
        /// Rebuilds every type label as "Name (filtered/total)", or "Name (total)" when there is no
        /// filter text and both counts agree. For example, 12 equities with 5 passing the filters
        /// read "Equities (5/12)". shownItemCount sums the filtered counts for the "Showing x
        /// items" label and is reset to 0 even when the method returns early.
        /// </summary>
        private void UpdateFilterCounts(Dictionary<InstrumentTypeEnum, int> dicCounts, Dictionary<InstrumentTypeEnum, int> dicFiltersCounts)
        {
            shownItemCount = 0;
            if (InstrumentTypeDisplayMode == SearchDisplayMode.SingleList)
            {
                if (anotherComboBox.Items.Count == 0)
                {
                    return;
                }
                foreach (Utils.ComboItem item in anotherComboBox.Items)
                {
                    var itemType = (InstrumentTypeEnum)item.value;
                    // On the machines selected by CurrentMachineIsNJ, types without a filtered
                    // count are skipped, because UpdateInstrTypeComboBoxData may have added them.
                    // On other machines both dictionaries are read directly.
                    if (!CurrentMachineIsNJ || dicFiltersCounts.ContainsKey(itemType))
                    {
                        string countFilters = " (";
                        if (!string.IsNullOrEmpty(filterText))
                        {
                            countFilters = countFilters + dicFiltersCounts[itemType] + "/";
                        }
                        else if (dicCounts[itemType] != dicFiltersCounts[itemType])
                        {
                            countFilters = countFilters + dicFiltersCounts[itemType] + "/";
                        }
                        shownItemCount += dicFiltersCounts[itemType];
                        item.Text = Utils.GetInstrumentTypeName(itemType, false, null) + countFilters + dicCounts[itemType] + ")";
                    }
                }

                anotherComboBox.Refresh();
                return;
            }
            if (typeComboBox.Values == null)
                return;

            foreach (BoolValue etv in typeComboBox.Values)
            {
                InstrumentTypeEnum itEnum = (InstrumentTypeEnum)etv.Tag;
                if (!CurrentMachineIsNJ || dicFiltersCounts.ContainsKey(itEnum))
                {
                    string countFilters = " (";
                    if (!string.IsNullOrEmpty(filterText))
                    {
                        countFilters = countFilters + dicFiltersCounts[itEnum] + "/";
                    }
                    else if (dicCounts[itEnum] != dicFiltersCounts[itEnum])
                    {
                        countFilters = countFilters + dicFiltersCounts[itEnum] + "/";
                    }
                    shownItemCount += dicFiltersCounts[itEnum];
                    etv.Value = Utils.GetInstrumentTypeName(itEnum, false, null) + countFilters + dicCounts[itEnum] + ")";
                }
            }

            // Sorts by the new label text and stores a new list in Values, so the checked list
            // reorders after every count update.
            typeComboBox.Values = typeComboBox.Values.OrderBy(s => s.Value).ToList();
            typeComboBox.Refresh();
        }

        /// <summary>
        /// The core tree builder. It clears the tree in batch mode, then walks populateList,
        /// counting each type before the filters and again after them. Survivors are bucketed by
        /// exchange, type and series group, with futures and options nested under stub nodes. The
        /// buckets are then emitted in sorted exchange order, adding exchange and type levels only
        /// when their flags are on. Finally it applies the expand mode, restores earlier
        /// selections, sets counts and check states, leaves batch mode, and hands exchanges and
        /// counts to the callback.
        /// </summary>
        private static void BuildQuickTree(InstrumentTree quickTree, List<Instrument2> populateList,
            string currentNameFilter,
            Func<string, Instrument2, bool> customFilter,
            List<string> currentExchangesFilter,
            List<InstrumentTypeEnum> currentTypeFilter,
            List<Instrument2> lastSelectedInstruments,
            HashSet<InstrumentTypeEnum> instrTypesToIgnore = null,
            bool isInstrumentsDefaultsMode = false,
            HashSet<InstrumentTypeEnum> existingInstumentTypes = null,
            UiUpdateHandler UpdateUICallback = null,
            bool showInstrumentsCount = true,
            List<string> AllExchanges = null,
            AdvancedSymbolLookupSelectionMode selectionMode = AdvancedSymbolLookupSelectionMode.Single,
            bool showCheckBoxes = false
            )
        {
            // The builder can run on a thread-pool thread, because StartPopulate queues it, so the
            // current user's TryDecorateThread is called before anything else.
            AppContext2.AppContext.CurrentUser().TryDecorateThread();

            // InstrTypeCount counts every instrument that survives the ignore and options-master
            // checks. instrTypesFilterCounts counts only those that also pass the name, exchange,
            // type and hidden-synthetic checks; its AllTypes entry is taken after the name and
            // exchange checks only. Both start each type at 0 so UpdateFilterCounts can index
            // either. Example: three equities with one passing gives 3 and 1, shown as "(1/3)".
            var InstrTypeCount = new Dictionary<InstrumentTypeEnum, int>();
            var instrTypesFilterCounts = new Dictionary<InstrumentTypeEnum, int>();
            HashSet<string> exchangeExist = new HashSet<string>();
            bool showExchanges = false;
            bool showInstrType = false;
            try
            {
                quickTree.BatchPopulationMode = true;
                quickTree.RootNodes.ClearNodes();
                quickTree.NodeExtendedSearchQuery = currentNameFilter;

                Dictionary<string, Dictionary<InstrumentTypeEnum, Dictionary<SeriesGroups, List<InstrumentTreeNode>>>> ExchangeInstrType
                    = new Dictionary<string, Dictionary<InstrumentTypeEnum, Dictionary<SeriesGroups, List<InstrumentTreeNode>>>>();
                List<InstrumentTreeNode> SelectedInstrFromDefaultsList = new List<InstrumentTreeNode>();

                // In defaults mode, an "All Exchanges" bucket holding an empty entry for every
                // existing type is made up front, so those types get nodes even with no
                // instruments. A null list becomes empty so the main block still runs.
                if (isInstrumentsDefaultsMode && existingInstumentTypes != null)
                {
                    ExchangeInstrType["All Exchanges"] = new Dictionary<InstrumentTypeEnum, Dictionary<SeriesGroups, List<InstrumentTreeNode>>>();
                    foreach (var existInstrType in existingInstumentTypes)
                    {
                        ExchangeInstrType["All Exchanges"][existInstrType] = new Dictionary<SeriesGroups, List<InstrumentTreeNode>>();
                    }
                    exchangeExist.Add("All Exchanges");
                    if (populateList == null)
                        populateList = new List<Instrument2>();
                }
                if (populateList != null)
                {
                    InstrTypeCount[AllTypes] = 0;
                    instrTypesFilterCounts[AllTypes] = 0;
                    bool hasFakeParentOptions = false;
                    Image icon = InstrumentIcons.GetInstrumentIcon(InstrumentTypeEnum.FixedOption, false, IconSize.Small);
                    for (int i = 0; i < populateList.Count; i++)
                    {
                        string group;
                        if (instrTypesToIgnore != null && instrTypesToIgnore.Contains(populateList[i].InstrType))
                            continue;
                        // OptionsMaster lookups keep only FixedOption instruments.
                        if (currentLookup != null && currentLookup.LookupMode == AdvancedSymbolLookupMode.OptionsMaster && populateList[i].InstrType != InstrumentTypeEnum.FixedOption)
                            continue;

                        // The CFD flag overrides the instrument's own type, so every CFD is
                        // counted and grouped as Equity_CFD.
                        InstrumentTypeEnum InstrType = populateList[i].CFD ? InstrumentTypeEnum.Equity_CFD : populateList[i].InstrType;
                        if (!InstrTypeCount.ContainsKey(InstrType))
                        {
                            InstrTypeCount[InstrType] = 0;
                            instrTypesFilterCounts[InstrType] = 0;
                        }
                        InstrTypeCount[InstrType]++;
                        InstrTypeCount[AllTypes]++;

                        // In defaults mode every instrument lands in the single "All Exchanges"
                        // bucket.
                        string strExchange = isInstrumentsDefaultsMode ? "All Exchanges" : populateList[i].TradingExchange;
                        string companyName = populateList[i].getCompanyName();

                        if (!string.IsNullOrEmpty(companyName))
                        {
                            // A company name is appended in parentheses to form the text the
                            // filter sees: display "X" with company "Y" gives "X (Y)".
                            companyName = '(' + companyName + ')';
                        }

                        string displayName = populateList[i].DisplayName;
                        string fullName = !string.IsNullOrEmpty(companyName) ? displayName + " " + companyName : displayName;

                        string symbol = fullName;
                        // The custom filter is consulted only when there is filter text.
                        // Instruments rejected here or by the exchange test are already counted in
                        // InstrTypeCount, which is what gives labels their total.
                        if (!string.IsNullOrEmpty(currentNameFilter) && !customFilter(symbol, populateList[i]))
                            continue;
                        // The exchange test passes when the filter holds the "All Exchanges" label
                        // or the instrument's exchange. An empty filter rejects every instrument.
                        if (!currentExchangesFilter.Contains("All Exchanges") && !currentExchangesFilter.Contains(strExchange))
                            continue;

                        instrTypesFilterCounts[AllTypes]++;
                        if (!currentTypeFilter.Contains(AllTypes) && !currentTypeFilter.Contains(InstrType))
                            continue;
                        // Synthetics whose name contains "SYNTHETIC_HIDDEN" are dropped after the
                        // AllTypes filtered count but before their own type's count.
                        if (populateList[i].InstrType == InstrumentTypeEnum.Exchange_Synthetic && populateList[i].DisplayName.Contains("SYNTHETIC_HIDDEN"))
                            continue;

                        instrTypesFilterCounts[InstrType]++;

                        // exchangeExist gains only exchanges that have at least one surviving
                        // instrument, and each gets its bucket at the same time. In defaults mode
                        // the "All Exchanges" bucket made earlier is reused.
                        if (!exchangeExist.Contains(strExchange))
                        {
                            exchangeExist.Add(strExchange);
                            ExchangeInstrType[strExchange] = new Dictionary<InstrumentTypeEnum, Dictionary<SeriesGroups, List<InstrumentTreeNode>>>();
                        }

                        if (!ExchangeInstrType[strExchange].ContainsKey(InstrType))
                        {
                            ExchangeInstrType[strExchange][InstrType] = new Dictionary<SeriesGroups, List<InstrumentTreeNode>>();
                        }

                        // The group is matched by a linear search on CaseInterpretation; a new
                        // SeriesGroups key with an empty node list is made on the first miss.
                        group = populateList[i].getInstrumentGroupName();
                        var seriesGroup = ExchangeInstrType[strExchange][InstrType].Keys.FirstOrDefault(key => key.CaseInterpretation == group);

                        if (seriesGroup == null)
                        {
                            seriesGroup = new SeriesGroups(group);
                            ExchangeInstrType[strExchange][InstrType][seriesGroup] = new List<InstrumentTreeNode>();
                        }

                        InstrumentTreeNode qt = null;
                        Image menuIcon = InstrumentIcons.GetInstrumentIcon(populateList[i], false, IconSize.Small);

                        // Because && binds tighter than ||, futures take this path even without a
                        // forward base, while options need one.
                        if (InstrType == InstrumentTypeEnum.FixedOption && populateList[i].ForwardBaseInstrument != null
                            || InstrType == InstrumentTypeEnum.FUTURES)
                        {
                            var instr = populateList[i];

                            // for FOP grouped by category name
                            companyName = instr.ForwardBaseInstrument != null ? instr.ForwardBaseInstrument.Description : instr.Description;

                            string stubName;
                            string stubSourceDescription;
                            // Options group under their base's SourceName, or its DisplayName when
                            // that is empty. Futures use their own SourceName. Instruments with
                            // the same stub name in the same series group share one stub node.
                            if (instr.isOptionSymbol())
                            {
                                stubName = !string.IsNullOrEmpty(instr.ForwardBaseInstrument.SourceName) ? instr.ForwardBaseInstrument.SourceName : instr.ForwardBaseInstrument.DisplayName;
                                stubSourceDescription = instr.ForwardBaseInstrument.SourceDescription != null ? instr.ForwardBaseInstrument.SourceDescription : instr.ForwardBaseInstrument.Description;
                            }
                            else
                            {
                                stubName = instr.SourceName;
                                stubSourceDescription = instr.SourceDescription;
                            }

                            InstrumentTreeNode foundStubNode = null;
                            if (ExchangeInstrType[strExchange][InstrType][seriesGroup] != null)
                            {
                                foreach (var item in ExchangeInstrType[strExchange][InstrType][seriesGroup])
                                {
                                    if (item.Text == stubName)
                                    {
                                        foundStubNode = item;
                                        break;
                                    }
                                }
                            }

                            // A new stub whose name equals the filter text exactly increments
                            // MatchFilteredCount on its series group.
                            if (foundStubNode == null)
                            {
                                foundStubNode = new InstrumentTreeNode(stubName, stubSourceDescription, string.Empty);
                                ExchangeInstrType[strExchange][InstrType][seriesGroup].Add(foundStubNode);

                                // needed to check search filtering
                                if (stubName.Equals(currentNameFilter))
                                {
                                    seriesGroup.MatchFilteredCount++;
                                }
                            }

                            // Option symbols get the full stub, root, expiry and leaf tree unless
                            // a lookup excludes it. A lookup excludes it when the exchange source
                            // is local settings and it is in master mode, or when the source is
                            // the datafeed and it is in OptionsMaster mode.
                            bool isOptionTree = instr.isOptionSymbol()
                                && (currentLookup == null
                                    || (Utils.ExchangesSource == ExchangesSource.LocalSetting && !currentLookup.IsMasterLookupMode)
                                    || (Utils.ExchangesSource == ExchangesSource.Datafeed && currentLookup.LookupMode != AdvancedSymbolLookupMode.OptionsMaster));

                            if (isOptionTree)
                            {
                                string expName = instr.ForwardBaseInstrument.DisplayName;
                                // When the base is a future, the root is looked up under the stub:
                                // its text is the base name, bare or followed by " (source)", and
                                // its Tag equals the instrument's SourceName. Otherwise the stub
                                // itself serves as the root.
                                InstrumentTreeNode dateNode = instr.ForwardBaseInstrument != null && instr.ForwardBaseInstrument.isFutureSymbol()
                                    ? foundStubNode.TreeNodes.Find(a => (a.Text == expName || a.Text == expName + " (" + instr.SourceName + ")") && (a.Tag as string) == instr.SourceName)
                                    : foundStubNode;
                                bool dateNodeExpanded = false;
                                if (null == dateNode)
                                {
                                    // SubTag1 keeps the bare base name. When another root already
                                    // has that name but came from a different source, the new root
                                    // gets " (source)" appended. Existing siblings without " ("
                                    // get their Tag appended the same way, so roots "R" from
                                    // sources A and B become "R (A)" and "R (B)".
                                    if (foundStubNode.TreeNodes.Where(a => a.SubTag1 == expName).Count() > 0)
                                    {
                                        expName = expName + " (" + instr.SourceName + ")";
                                        // rename other options
                                        foreach (var child in foundStubNode.TreeNodes)
                                        {
                                            if (!child.Text.Contains(" ("))
                                                child.Text = child.Text + " (" + child.Tag?.ToString() + ")";
                                        }
                                    }
                                    var dsc = !instr.ForwardBaseInstrument.isOptionSymbol() ? instr.ForwardBaseInstrument.Description : string.Empty;
                                    dateNode = new InstrumentTreeNode(expName, dsc) { Tag = instr.SourceName, SubTag1 = instr.ForwardBaseInstrument.DisplayName };
                                    dateNode.Checkboxes = showCheckBoxes;
                                    dateNodeExpanded = instr.ForwardBaseInstrument != null ? !instr.ForwardBaseInstrument.AllContractsLoaded : false;
                                    foundStubNode.TreeNodes.Add(dateNode);
                                }
                                // The expiry level is keyed by the short date string and shared by
                                // every option with that expiry under the root.
                                var dateSubNode = dateNode.TreeNodes.Find(a => a.Text == instr.ExpDate.ToShortDateString());
                                if (null == dateSubNode)
                                {
                                    dateSubNode = new InstrumentTreeNode(instr.ExpDate.ToShortDateString(), instr.SeriesDescription);
                                    dateSubNode.Checkboxes = showCheckBoxes;
                                    dateNode.TreeNodes.Add(dateSubNode);
                                }

                                qt = new InstrumentTreeNode(instr.DisplayName, instr.Description, strExchange) { Tag = instr };
                                qt.Checkboxes = showCheckBoxes;
                                // Markers are placed level by level. A stub strike puts the strike
                                // marker on the expiry node. Missing expiry dates put the expiry
                                // marker on the root. Missing contracts then overwrite the root's
                                // marker with the contract marker, so the contract marker wins
                                // when both apply.
                                bool needContractsLoaded = (instr.StrikePrice == -1 || instr.StrikePrice == 0) && instr.Exp2 == "fakeNonFixedInstrument";
                                dateSubNode.TreeNodes.Add(qt);
                                bool needExpDateLoaded = !instr.AllExpDateLoaded;
                                if (needContractsLoaded)
                                    dateSubNode.TreeEventName = "LazyLoadStrikeOnExpand";
                                if (needExpDateLoaded)
                                    dateNode.TreeEventName = "LazyLoadExpDateOnExpand";
                                if (!instr.AllContractsLoaded)
                                    dateNode.TreeEventName = "LazyLoadContractOnExpand";

                                // The stub's Tag ends up holding the last leaf added under it,
                                // which the expand handler follows to reach an instrument.
                                foundStubNode.Tag = qt;

                                if (!string.IsNullOrEmpty(currentNameFilter) || lastSelectedInstruments != null && lastSelectedInstruments.Contains(instr))
                                {
                                    foundStubNode.Expanded = dateNode.Expanded = qt.Expanded = false;
                                }

                                // Each level's Expanded flag is set from whether its data still
                                // needs loading. The stub follows its base's missing contracts,
                                // the root follows missing expiry dates, and the expiry node
                                // follows missing strikes.
                                foundStubNode.Expanded = dateNodeExpanded;
                                dateNode.Expanded = needExpDateLoaded;
                                dateSubNode.Expanded = needContractsLoaded;
                                dateSubNode.CountryIcon = icon;
                                dateNode.CountryIcon = menuIcon;
                                foundStubNode.CountryIcon = menuIcon;
                            }
                            else if (currentLookup != null && currentLookup.IsMasterLookupMode)
                            {
                                hasFakeParentOptions = true;
                                if (instr.ForwardBaseInstrument.isFutureSymbol())
                                {
                                    qt = new InstrumentTreeNode(displayName, string.Empty, strExchange);
                                    qt.Checkboxes = showCheckBoxes;
                                    qt.Tag = instr;
                                    foundStubNode.TreeNodes.Add(qt);
                                    foundStubNode.Tag = qt;
                                }
                                else
                                {
                                    foundStubNode.Text = displayName;
                                    foundStubNode.TextBrief = companyName;
                                    foundStubNode.Tag = instr;
                                    qt = foundStubNode;
                                }
                            }
                            else
                            {
                                // Other futures and options get one leaf under the stub. The stub
                                // gets the contract marker when contracts are missing, except in
                                // SeriesOnly mode, where leaves are also made uncheckable so the
                                // series node is what gets picked.
                                bool needContractsLoaded = !instr.AllContractsLoaded;
                                if (needContractsLoaded && selectionMode != AdvancedSymbolLookupSelectionMode.SeriesOnly)
                                    foundStubNode.TreeEventName = "LazyLoadContractOnExpand";
                                foundStubNode.Expanded = needContractsLoaded;
                                qt = new InstrumentTreeNode(displayName, instr.getCompanyName(), strExchange);
                                qt.Checkboxes = showCheckBoxes;
                                qt.Tag = instr;
                                if (selectionMode == AdvancedSymbolLookupSelectionMode.SeriesOnly)
                                    qt.Checkable = false;
                                foundStubNode.TreeNodes.Add(qt);
                                foundStubNode.Tag = qt;
                            }

                            foundStubNode.CountryIcon = menuIcon;
                        }
                        else
                        {
                            // All remaining types become flat leaves in their bucket, and an exact
                            // display-name match with the filter increments MatchFilteredCount.
                            qt = new InstrumentTreeNode(displayName, companyName, strExchange);
                            qt.Checkboxes = showCheckBoxes;
                            qt.Tag = populateList[i];
                            ExchangeInstrType[strExchange][InstrType][seriesGroup].Add(qt);
                            // needed to check search filtering
                            if (displayName.Equals(currentNameFilter))
                            {
                                seriesGroup.MatchFilteredCount++;
                            }
                        }

                        // Instruments passed in as earlier choices are checked in checkbox mode
                        // and selected otherwise. They are also collected for the selection,
                        // expansion and scrolling steps below. Matching uses List.Contains, so it
                        // depends on Instrument2 equality.
                        if (lastSelectedInstruments != null && lastSelectedInstruments.Contains(populateList[i]))
                        {
                            if (showCheckBoxes)
                                qt.ExplicitChecked = true;
                            else
                                qt.Selected = true;
                            SelectedInstrFromDefaultsList.Add(qt);
                        }

                        qt.CountryIcon = menuIcon;
                        qt.CountryFlagImage = InstrumentIcons.GetCountryFlag(populateList[i].CountryId, IconSize.Small);
                    }

                    // showInstrType needs more than two type keys, which is AllTypes plus at least
                    // two real types; it is also on in defaults mode or when master-mode option
                    // stubs were built. For example, only equities gives the keys AllTypes and
                    // EQUITIES, which is two, so no type level is added.
                    showExchanges = !isInstrumentsDefaultsMode && exchangeExist.Count > 0;

                    showInstrType = (isInstrumentsDefaultsMode || InstrTypeCount.Count > 2) | hasFakeParentOptions;

                    // The machines selected by CurrentMachineIsNJ always show both levels. The
                    // check works without a form instance by falling back to the user's data
                    // cache.
                    bool isNJ = instance != null
                        ? instance.CurrentMachineIsNJ
                        : ((IMachineSettings)AppContext2.AppContext.CurrentUser().DataCache.GetMachineSettings()).CurrentMachineIsNJ();
                    if (isNJ)
                    {
                        showExchanges = true;
                        showInstrType = true;
                    }

                    // Which exchanges appear, and in what order, comes from the AllExchanges
                    // argument or the provider's search list. Exchanges found in the data but
                    // missing from that list are dropped from the tree, except "Off-exchange",
                    // which is added to it.
                    var allExchanges = AllExchanges ?? instance?.dataProvider?.GetExchangesForSearch();
                    if (allExchanges == null)
                        allExchanges = new List<string>();

                    if (exchangeExist.Contains("Off-exchange"))
                        allExchanges.Add("Off-exchange");

                    // The exchange list is sorted alphabetically after filtering. exchangeExist is
                    // replaced with it, so the callback reports exactly the exchanges that get
                    // nodes.
                    var filteredExchangesList = allExchanges.Where(x => exchangeExist.Contains(x)).ToList();

                    if (isInstrumentsDefaultsMode)
                        filteredExchangesList.Add("All Exchanges");

                    filteredExchangesList.Sort();
                    exchangeExist = new HashSet<string>(filteredExchangesList);

                    // Convert dictionary to treeview
                    foreach (string exch in filteredExchangesList)
                    {
                        string exchange = exch;
                        if (ExchangeInstrType.ContainsKey(exchange))
                        {
                            InstrumentTreeNode exchangeBaseNode = new InstrumentTreeNode(exch);
                            exchangeBaseNode.Checkboxes = showCheckBoxes;
                            exchangeBaseNode.ShowCountOfInstruments = showInstrumentsCount;
                            exchangeBaseNode.Tag = "parent_exchange_node";

                            // Types are emitted in order of their display names, not their enum
                            // values.
                            foreach (var onetype in ExchangeInstrType[exchange].Keys.OrderBy(key => Utils.GetInstrumentTypeName(key, false, null)))
                            {
                                // In defaults mode with filter text, a type whose "All Exchanges"
                                // entry has no series groups is skipped.
                                if (isInstrumentsDefaultsMode && !string.IsNullOrEmpty(currentNameFilter) && ExchangeInstrType["All Exchanges"][onetype].Count == 0)
                                    continue;

                                Image typeIcon = InstrumentIcons.GetInstrumentIcon(onetype, false, IconSize.Small);
                                InstrumentTreeNode instrTypeNode = new InstrumentTreeNode(Utils.GetInstrumentTypeName(onetype, false, null));
                                instrTypeNode.Checkboxes = showCheckBoxes;
                                instrTypeNode.Tag = "instrument_type" + onetype;
                                instrTypeNode.ShowCountOfInstruments = showInstrumentsCount;
                                // The type node goes under the exchange when both levels are
                                // shown, or at the root when only types are. When neither is shown
                                // it stays detached and its contents are placed elsewhere.
                                if (showExchanges && showInstrType)
                                    exchangeBaseNode.TreeNodes.Add(instrTypeNode);
                                else if (showInstrType)
                                    quickTree.RootNodes.Add(instrTypeNode);

                                var sortedSeriesGroupNames = ExchangeInstrType[exchange][onetype].Keys.ToList();
                                sortedSeriesGroupNames.Sort();
                                foreach (var seriesGroupName in sortedSeriesGroupNames)
                                {
                                    InstrumentTreeNode seriesGroupNode = null;

                                    // A series group gets its own node only when its name is
                                    // non-empty and the type has more than one group, so a single
                                    // group is flattened into its parent.
                                    if (!string.IsNullOrEmpty(seriesGroupName.CaseInterpretation) && ExchangeInstrType[exchange][onetype].Keys.Count > 1)
                                    {
                                        seriesGroupNode = new InstrumentTreeNode(seriesGroupName.CaseInterpretation);
                                        seriesGroupNode.CountryIcon = typeIcon;
                                        seriesGroupNode.Checkboxes = showCheckBoxes;
                                    }

                                    // Group nodes attach to the deepest level that is shown: the
                                    // type, then the exchange, then the root.
                                    if (showInstrType && seriesGroupNode != null)
                                    {
                                        instrTypeNode.TreeNodes.Add(seriesGroupNode);
                                    }
                                    else if (showExchanges && seriesGroupNode != null)
                                    {
                                        exchangeBaseNode.TreeNodes.Add(seriesGroupNode);
                                    }
                                    else if (seriesGroupNode != null)
                                    {
                                        quickTree.RootNodes.Add(seriesGroupNode);
                                    }

                                    new NodeGroup();

                                    // Leaves go into their group node when one exists, otherwise
                                    // to the deepest level shown, or to the root.
                                    foreach (InstrumentTreeNode qt in ExchangeInstrType[exchange][onetype][seriesGroupName])
                                    {
                                        if (seriesGroupNode != null)
                                        {
                                            seriesGroupNode.TreeNodes.Add(qt);
                                        }
                                        else if (showInstrType)
                                        {
                                            instrTypeNode.TreeNodes.Add(qt);
                                        }
                                        else if (showExchanges && qt != null)
                                        {
                                            exchangeBaseNode.TreeNodes.Add(qt);
                                        }
                                        else
                                        {
                                            quickTree.RootNodes.Add(qt);
                                        }

                                        // The type node takes its icon the first time a child is
                                        // an instrument, an expiry-marked node, or a stub whose
                                        // Tag is a leaf. In defaults mode every type gets the icon
                                        // anyway.
                                        if (instrTypeNode.CountryIcon == null && qt.Tag is Instrument2)
                                        {
                                            instrTypeNode.CountryIcon = typeIcon;
                                        }
                                        else if (instrTypeNode.CountryIcon == null && qt.TreeEventName == "LazyLoadExpDateOnExpand")
                                        {
                                            instrTypeNode.CountryIcon = typeIcon;
                                        }
                                        else if (instrTypeNode.CountryIcon == null && qt.Tag is InstrumentTreeNode)
                                        {
                                            instrTypeNode.CountryIcon = typeIcon;
                                        }
                                    }
                                }

                                if (isInstrumentsDefaultsMode && instrTypeNode.CountryIcon == null)
                                {
                                    instrTypeNode.CountryIcon = typeIcon;
                                }
                            }

                            // The exchange node is added to the root only after its subtree is
                            // complete.
                            if (showExchanges)
                            {
                                quickTree.RootNodes.Add(exchangeBaseNode);
                            }
                        }
                    }
                }

                // The stored expand mode is applied only to unfiltered trees, and it acts on the
                // singleton form rather than on the tree argument.
                if (string.IsNullOrEmpty(currentNameFilter))
                {
                    switch (Instance.expandMode)
                    {
                        case ExpandMode.Collapsed:
                            instance.CollapseAll_Click(null, null);
                            break;
                        case ExpandMode.ExchangesOpened:
                        case ExpandMode.TypesOpened:
                            instance.ExpandButtonsAndNodes(instance.expandMode);
                            break;
                    }
                }

                if (!showCheckBoxes && SelectedInstrFromDefaultsList.Count > 0)
                    quickTree.SelectedNodes.AddRange(SelectedInstrFromDefaultsList);

                // In unfiltered selection mode, a chosen leaf under lazy-load levels is replaced
                // by a higher node. For options in tree view that is the node two levels up when
                // it carries the expiry marker, or its parent when that node carries the contract
                // marker. For futures, and for options outside tree view, it is the parent when
                // that parent carries the contract marker. Then every ancestor whose Expanded flag
                // is true is set to false.
                if (!showCheckBoxes && string.IsNullOrEmpty(currentNameFilter))
                {
                    foreach (var item in SelectedInstrFromDefaultsList)
                    {
                        InstrumentTreeNode selectNode = item;
                        if (item.Tag is Instrument2)
                        {
                            var instr = item.Tag as Instrument2;
                            var showTypesAndEx = currentLookup == null || Utils.ExchangesSource == ExchangesSource.Datafeed && currentLookup.LookupMode != AdvancedSymbolLookupMode.OptionsMaster;
                            if (instr.InstrType == InstrumentTypeEnum.FixedOption && showTypesAndEx)
                            {
                                InstrumentTreeNode instrParent = quickTree.GetParentNode(quickTree.GetParentNode(item, null), null);
                                if (instrParent != null && instrParent.TreeEventName == "LazyLoadExpDateOnExpand")
                                    selectNode = instrParent;
                                else if (instrParent != null && instrParent.TreeEventName == "LazyLoadContractOnExpand")
                                    selectNode = quickTree.GetParentNode(instrParent, null);
                            }
                            else if (instr.InstrType == InstrumentTypeEnum.FUTURES || instr.InstrType == InstrumentTypeEnum.FixedOption && !showTypesAndEx)
                            {
                                InstrumentTreeNode instrParent = quickTree.GetParentNode(item, null);
                                if (selectNode != null)
                                {
                                    if (instrParent?.TreeEventName == "LazyLoadContractOnExpand")
                                        selectNode = instrParent;
                                }
                            }
                        }
                        selectNode.Selected = true;

                        for (InstrumentTreeNode parent = quickTree.GetParentNode(selectNode, null); parent != null; parent = quickTree.GetParentNode(parent, null))
                        {
                            if (parent.Expanded)
                                parent.Expanded = false;
                        }
                    }
                }

                // Instrument counts are recomputed from the finished tree, root by root.
                foreach (InstrumentTreeNode node in quickTree.RootNodes)
                {
                    RefreshQuickTreeCount(node);
                }

                if (quickTree.SelectedNodes.Count > 0)
                {
                    quickTree.EnsureNodeVisible(quickTree.SelectedNodes[0]);
                }

                if (showCheckBoxes)
                {
                    List<InstrumentTreeNode> checkedNodes = quickTree.CheckedNodes;
                    if (checkedNodes.Count > 0)
                    {
                        quickTree.EnsureNodeVisible(checkedNodes[0]);
                    }
                    // Leaves were checked one by one, so each root's check state is refreshed to
                    // bring the parent checkboxes in line.
                    foreach (InstrumentTreeNode node in quickTree.RootNodes)
                    {
                        quickTree.RefreshCheckState(node);
                    }
                }
            }
            catch (Exception x)
            {
                Utils.ProcessUnexpectedException(x, "Error populating symbol lookup:");
            }
            finally
            {
                quickTree.BatchPopulationMode = false;
                quickTree.RefreshTree();
            }

            if (UpdateUICallback != null)
                UpdateUICallback(exchangeExist.ToList(), InstrTypeCount, instrTypesFilterCounts, showExchanges, showInstrType);
        }

        /// <summary>
        /// Public entry for other callers. The name filter matches the full name or the company
        /// name through an OR search query. Instrument counts are off, exchanges come from the
        /// singleton's provider, selection mode is Single, and checkboxes are off.
        /// </summary>
        public static void BuildQuickTree(InstrumentTree quickTree, List<Instrument2> populateList,
            string currentNameFilter,
            List<string> currentExchangeFilter,
            List<InstrumentTypeEnum> currentTypeFilter,
            List<Instrument2> lastSelectedInstruments,
            HashSet<InstrumentTypeEnum> instrTypesToIgnore = null,
            bool isInstrumentsDefaultsMode = false,
            HashSet<InstrumentTypeEnum> existingInstumentTypes = null,
            UiUpdateHandler UpdateUICallback = null)
        {
            var orSearch = new SymbolSearch.Filters.OrSearchQuery(currentNameFilter);
            Func<string, Instrument2, bool> customFilter = (symbol, instrument) => orSearch.Matches(symbol) || orSearch.Matches(instrument.getCompanyName());
            BuildQuickTree(quickTree, populateList, currentNameFilter, customFilter, currentExchangeFilter, currentTypeFilter, lastSelectedInstruments,
                instrTypesToIgnore, isInstrumentsDefaultsMode, existingInstumentTypes, UpdateUICallback, false, null, AdvancedSymbolLookupSelectionMode.Single, false);
        }

        /// <summary>
        /// Without filter text, the provider's list serves as both the full and filtered list, and
        /// the custom filter is never called. With filter text, the provider is searched
        /// asynchronously while the loading picture shows, and results are merged into a copy of
        /// the full list. The list is then sorted for the filter and handed to BuildQuickTree with
        /// the form's current filters and UpdateFilterComponent as the callback.
        /// </summary>
        private async void PopulateIntrumentsControl(List<string> exchanges = null, List<InstrumentTypeEnum> instrumentTypes = null)
        {
            List<Instrument2> fullList;
            List<Instrument2> filteredList;
            // The filter text is read once, so a change during the await cannot mix two filters in
            // one build.
            string currentFilter = filterText;

            if (string.IsNullOrEmpty(currentFilter))
            {
                // Both variables point at the provider's own list, so the Sort below reorders that
                // list in place.
                fullList = filteredList = dataProvider.Instruments;
            }
            else
            {
                NetTrader.MainForm.Instance.BeginInvoke(new Action(() => WindowIsLoading = true));
                LookupResult result = await dataProvider.SearchAsync(currentFilter, exchanges, instrumentTypes, !string.IsNullOrEmpty(currentFilter), true,
                    currentLookup != null ? currentLookup.LookupMode : AdvancedSymbolLookupMode.Default);
                // A cancelled or null search leaves the tree as it was and clears WindowIsLoading.
                if (result == null || result.IsCancelled)
                {
                    NetTrader.MainForm.Instance.BeginInvoke(new Action(() => WindowIsLoading = false));
                    return;
                }

                filteredList = result.Instruments ?? new List<Instrument2>();
                fullList = new List<Instrument2>(dataProvider.Instruments);
                // Each result is swapped for the provider's instrument with the same
                // InstrumentDescription, so the custom filter's Contains and the earlier-selection
                // matching find the same objects. Results with no match are kept and appended to
                // the full list.
                filteredList = filteredList.Select(x => fullList.FirstOrDefault(y => y.InstrumentDescription == x.InstrumentDescription) ?? x).ToList();
                fullList.AddRange(filteredList.Where(x => !fullList.Contains(x)));
            }

            Func<string, Instrument2, bool> customFilter = (symbol, instrument) => filteredList.Contains(instrument);
            // A null provider list skips the sort, and BuildQuickTree then skips its fill loop,
            // leaving the tree empty.
            if (fullList != null)
                fullList.Sort(new SymbolOrderComparer(currentFilter));

            BuildQuickTree(quickTree, fullList, currentFilter, customFilter, selectedExchanges, selectedInstrTypes, lastSelectedInstruments,
                instrTypesToIgnoreSet, false, null, new UiUpdateHandler(UpdateFilterComponent), showInstrumentsCount,
                dataProvider.GetExchangesForSearch(), selectionMode, showSelectAllState);
        }

        /// <summary>
        /// Counts the leaves below a node. A node whose children all count 0, meaning they are
        /// leaves, takes its own child count instead. Example: an exchange over a type with three
        /// leaves gives the type 3 and the exchange 3. The count is stored only on nodes that show
        /// it, but it is always returned upward.
        /// </summary>
        private static int RefreshQuickTreeCount(InstrumentTreeNode node)
        {
            int count = 0;
            foreach (InstrumentTreeNode child in node.TreeNodes)
            {
                count += RefreshQuickTreeCount(child);
            }
            if (count == 0)
                count += node.TreeNodes.Count;
            if (node.ShowCountOfInstruments)
                node.InstrumentCount = count;
            return count;
        }

        /// <summary>
        /// Posts all work to the main form's UI thread. needsRefresh gates rebuilding the combos:
        /// ShowForm and SelectInstruments set it, and it is cleared after the first rebuild, so
        /// later rebuilds only update counts and labels. Exceptions are reported, not thrown.
        /// </summary>
        private void UpdateFilterComponent(List<string> allExch, Dictionary<InstrumentTypeEnum, int> dicCounts, Dictionary<InstrumentTypeEnum, int> dicFiltersCounts, bool showExchanges, bool showInstrTypes)
        {
            NetTrader.MainForm.Instance.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (needsRefresh)
                    {
                        if (showExchanges)
                        {
                            // The "All Exchanges" label goes first, so on the machines selected by
                            // CurrentMachineIsNJ visibility is decided by more than one entry, the
                            // label plus at least one exchange.
                            allExch.Insert(0, "All Exchanges");
                        }

                        UpdateExchangeComboBoxData(allExch);

                        UpdateInstrTypeComboBoxData(dicCounts);

                        if (CurrentMachineIsNJ)
                        {
                            showExchanges = allExch.Count > 1;
                            showInstrTypes = dicCounts.Count > 1;
                        }

                        UpdateFilterVisibility(showExchanges, showInstrTypes);

                        needsRefresh = false;
                    }

                    UpdateFilterCounts(dicCounts, dicFiltersCounts);

                    exchangeComboBox.UpdateText();
                    typeComboBox.UpdateText();

                    UpdateShowingItemsLabel();

                    quickTree.RefreshTree();

                    // Clearing the loading flag here is what lets OnDataChanged start the next
                    // rebuild.
                    WindowIsLoading = false;
                    if (quickTree.SelectedNodes.Count <= 0)
                    {
                        this.infoPanel.Height = 25;
                    }
                }
                catch (Exception x)
                {
                    Utils.ProcessUnexpectedException(x);
                }
            }));
        }

        /// <summary>
        /// When the shared UI control needs Invoke, the caller is already off the UI thread and
        /// population runs directly. On the UI thread it is queued to the thread pool instead, so
        /// BuildQuickTree's synchronous work does not start on the UI thread.
        /// </summary>
        private void StartPopulate()
        {
            if (ComboHelper.UiControl.InvokeRequired)
            {
                PopulateIntrumentsControl(null, null);
                return;
            }
            ThreadPoolHelper.QueueUserWorkItem(new WaitCallback(o => PopulateIntrumentsControl(null, null)));
        }

        /// <summary>
        /// The text is stripped of non-alphanumeric characters, and unchanged results are ignored.
        /// Resetting refreshTicks delays the rebuild: the next tick makes it 1, so the rebuild
        /// waits until the counter wraps, three ticks later on most machines or eleven on those
        /// selected by CurrentMachineIsNJ. Every keystroke restarts that wait.
        /// </summary>
        void FilterTextbox_TextChanged(object sender, EventArgs e)
        {
            var textBox = sender as AdvancedTextBox;
            if (textBox == null)
                return;
            var newFilter = NumberFormat.ClearNonAlphanumeric(textBox.Text);

            if (this.suppressEvents || this.filterText == newFilter)
                return;

            this.filterText = newFilter;
            this.refreshTicks = 0;

            selectionChanged = true;
        }

        /// <summary>
        /// Runs on every background timer tick. refreshTicks cycles 0 to 2, or 0 to 10 on the
        /// machines selected by CurrentMachineIsNJ, and a rebuild starts only on the tick where it
        /// wraps to 0. It also needs the form not to be loading and selectionChanged to be set. So
        /// there is at most one rebuild every three or eleven ticks.
        /// </summary>
        public void OnDataChanged()
        {
            string okButtonText;

            refreshTicks++;
            if (CurrentMachineIsNJ && refreshTicks > 10 || !CurrentMachineIsNJ && refreshTicks > 2)
                refreshTicks = 0;

            if (!WindowIsLoading && selectionChanged && refreshTicks == 0)
            {
                selectionChanged = false;
                List<string> exchanges = null;
                List<InstrumentTypeEnum> instrumentTypes = null;

                var user = AppContext2.AppContext.CurrentUser();
                // For the machines selected by CurrentMachineIsNJ that load provider data in
                // identifier mode, the search is narrowed on the provider side. Selecting "All
                // Exchanges" sends null exchanges, meaning no restriction. AllTypes expands to
                // every type in the checked list plus Index_CFD, and Equity_CFD also adds
                // Index_CFD. For example, [Equity_CFD] becomes [Equity_CFD, Index_CFD,
                // Equity_CFD].
                if (CurrentMachineIsNJ && user.DataCache.LoadProvidersDataForIdentifierMode() && user.DataCache.DCache.GetDatafeedProviders() != null)
                {
                    exchanges = new List<string>();

                    foreach (var exchange in selectedExchanges)
                    {
                        if (exchange != "All Exchanges")
                            exchanges.Add(exchange);
                        else
                        {
                            exchanges = null;
                            break;
                        }
                    }

                    instrumentTypes = new List<InstrumentTypeEnum>();

                    foreach (var type in selectedInstrTypes)
                    {
                        if (type == AllTypes)
                        {
                            foreach (BoolValue childType in typeComboBox.Values)
                            {
                                instrumentTypes.Add((InstrumentTypeEnum)childType.Tag);
                            }
                            instrumentTypes.Add(InstrumentTypeEnum.Index_CFD);
                            break;
                        }
                        if (type == InstrumentTypeEnum.Equity_CFD)
                        {
                            instrumentTypes.Add(InstrumentTypeEnum.Equity_CFD);
                            instrumentTypes.Add(InstrumentTypeEnum.Index_CFD);
                        }
                        instrumentTypes.Add(type);
                    }
                }

                PopulateIntrumentsControl(exchanges, instrumentTypes);
            }
            // buttonTicks cycles 0 to 2, so the OK button is updated every third tick. Both
            // updates are posted to the button's thread.
            buttonTicks++;
            if (buttonTicks > 2)
                buttonTicks = 0;
            if (buttonTicks != 0)
                return;
            if (this.okButton.Created)
            {
                okButtonText = ShowSelectAll ? Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.Select") : Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.Add");
                // In multi-select mode the button shows the selection size, such as "Add [3]", and
                // is disabled when nothing is selected. In single mode it is enabled only for an
                // instrument node, or for any node in SeriesOnly mode.
                if (IsMultiSelect)
                {
                    int count = GetInstrumentsSelectionDescriptions().Count;
                    try
                    {
                        if (okButton.Created)
                            okButton.BeginInvoke(new Action(delegate
                            {
                                okButton.Enabled = (count > 0);
                                okButton.Text = count > 0 ? okButtonText + " [" + count + "]" : okButtonText;
                            }));
                    }
                    catch
                    { }
                }
                else
                {
                    okButton.BeginInvoke(new Action(delegate
                    {
                        InstrumentTreeNode lastSelectedNode = this.quickTree.SelectedNode;
                        this.okButton.Enabled = (lastSelectedNode != null && (lastSelectedNode.Tag is Instrument2 || selectionMode == AdvancedSymbolLookupSelectionMode.SeriesOnly));
                        okButton.Text = okButtonText;
                    }));
                }
            }
        }

        /// <summary>
        /// Sets the select-all box without running OnSelectDeselectAllChecked, by raising
        /// suppressCheckChanged around the change.
        /// </summary>
        private void SetMultipleSelectedMode(bool state)
        {
            instance.suppressCheckChanged = true;
            instance.selectAllCheckBox.CheckState = state ? CheckState.Checked : CheckState.Unchecked;
            instance.suppressCheckChanged = false;
        }

        /// <summary>
        /// Down arrow selects the first root when nothing is selected and moves focus to the tree.
        /// </summary>
        private void FilterTextbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down)
            {
                if (quickTree.RootNodes.Count > 0)
                {
                    if (quickTree.SelectedNodes.Count == 0)
                    {
                        quickTree.SelectedNode = quickTree.RootNodes[0];
                    }
                    quickTree.RefreshTree();
                }

                quickTree.Focus();
            }
        }

        /// <summary>
        /// Rebuilds the exchange filter from the checked items' tags, which are exchange names.
        /// With none checked the filter is empty and BuildQuickTree's exchange test rejects every
        /// instrument.
        /// </summary>
        private void OnSelectAllExchanges()
        {
            if (suppressEvents)
                return;
            selectedExchanges.Clear();
            foreach (BoolValue item in exchangeComboBox.Values)
            {
                if (item.Checked)
                    selectedExchanges.Add(item.Tag.ToString());
            }
            selectionChanged = true;
        }

        /// <summary>
        /// Rebuilds the type filter from the checked items' tags. With none checked, no instrument
        /// passes the type test.
        /// </summary>
        private void OnSelectAllNodes()
        {
            if (suppressEvents)
                return;
            selectedInstrTypes.Clear();
            foreach (BoolValue item in typeComboBox.Values)
            {
                if (item.Checked)
                    selectedInstrTypes.Add((InstrumentTypeEnum)item.Tag);
            }
            selectionChanged = true;
        }

        /// <summary>
        /// Uses shownItemCount from the last UpdateFilterCounts, not the provider's total.
        /// </summary>
        private void UpdateShowingItemsLabel()
        {
            if (dataProvider != null)
            {
                showingItemsLabel.Text = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.Showing x items", new string[] { shownItemCount.ToString() }, null);
            }
            else
            {
                showingItemsLabel.Text = "";
            }
        }

        /// <summary>
        /// Does nothing when nothing is selected. A modal session records okClicked for
        /// SelectInstruments to read after ShowDialog returns. A non-modal multi-select pushes the
        /// selection to the lookup. A non-modal single selection is not handled here; it goes
        /// through QuickTree_NodeChecked or Enter.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (GetInstrumentsSelectionDescriptions().Count == 0)
                return;

            if (base.Modal)
            {
                okClicked = true;
                HideForm();
                return;
            }

            if (IsMultiSelect && currentLookup != null)
            {
                currentLookup.SetItemsAsync(GetSelectedInstruments());
                HideForm();
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            HideForm();
        }

        /// <summary>
        /// Ignored while suppressCheckChanged is set. In checkbox mode every root's check state is
        /// set to match the box. Otherwise the tree selects everything or clears its selection.
        /// Both run through Utils.RunInBackground.
        /// </summary>
        private void OnSelectDeselectAllChecked(object sender, EventArgs e)
        {
            if (suppressCheckChanged) return;

            if (showSelectAllState)
            {
                Utils.RunInBackground(new BackgroundWorkItem(new WaitCallback(delegate (object obj)
                {
                    bool chose = selectAllCheckBox.Checked;
                    foreach (InstrumentTreeNode item in quickTree.RootNodes)
                    {
                        quickTree.SetNodeCheckState(item, chose ? CheckState.Checked : CheckState.Unchecked, false, true);
                    }
                }), null));
                return;
            }

            Utils.RunInBackground(new BackgroundWorkItem(new WaitCallback(delegate (object obj)
            {
                if (selectAllCheckBox.Checked)
                {
                    quickTree.SelectAll();
                    return;
                }
                quickTree.SelectedNodes.Clear();
            }), null));
        }

        /// <summary>
        /// A modal session treats a checked node as pressing OK. In checkbox mode the form stays
        /// open. Otherwise, when something is selected, the node's instrument goes to the lookup
        /// and the form closes; a non-instrument node passes null.
        /// </summary>
        private void QuickTree_NodeChecked(object sender, NodeEventArgs ev)
        {
            if (base.Modal)
            {
                okButton_Click(okButton, EventArgs.Empty);
                return;
            }

            if (showSelectAllState)
                return;

            if (GetInstrumentsSelectionDescriptions().Count == 0)
                return;

            if (currentLookup != null)
                currentLookup.SelectInstrumentAsync(ev.Node.Tag as Instrument2);

            HideForm();
        }

        /// <summary>
        /// Escape closes the form. Enter acts as OK when modal; otherwise it sends the first
        /// selected instrument to the lookup and closes.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.KeyCode == Keys.Escape)
            {
                HideForm();
            }
            else if (e.KeyCode == Keys.Enter)
            {
                if (base.Modal)
                {
                    okButton_Click(okButton, EventArgs.Empty);
                    return;
                }

                var list = GetSelectedInstruments();

                if (list != null && list.Count > 0)
                {
                    if (currentLookup != null)
                        currentLookup.SelectInstrumentAsync(list[0]);

                    HideForm();
                }
            }
        }

        /// <summary>
        /// When focus is elsewhere, letters, allowed abbreviation symbols and backspace are
        /// redirected to the filter box, appended or removing the last character, with the caret
        /// moved to the end. The change then runs through FilterTextbox_TextChanged.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (filterTextBox.ContainsFocus)
                return;
            if (char.IsLetter(e.KeyChar) || Utils.GetAllowedAbbreviationSymbols().Contains(e.KeyChar) || e.KeyChar == '\b')
            {
                filterTextBox.Focus();
                if (e.KeyChar == '\b')
                {
                    if (filterTextBox.Text.Length > 0)
                        filterTextBox.Text = filterTextBox.Text.Remove(filterTextBox.Text.Length - 1);
                }
                else filterTextBox.Text += e.KeyChar;
                filterTextBox.SelectionStart = filterTextBox.Text.Length;
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Reports false while either checked-list drop-down is open.
        /// </summary>
        protected override bool ChekOtherVisibleParams()
        {
            return !exchangeComboBox.IsDroppedDown && !typeComboBox.IsDroppedDown;
        }

        /// <summary>
        /// The item label shown here counts the provider's whole list; UpdateShowingItemsLabel
        /// later replaces it with the filtered count.
        /// </summary>
        public override void Localize()
        {
            this.Text = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.Header");

            ToolTipHelper.ToolTipService().SetTooltip(filterTextBox, Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.filterTextBox.ToolTip"), false, false);
            filterTextBox.WatermarkText = Localizer.Text("AdvancedSymbolLookup.filterTextBox.WatermarkText");

            ToolTipHelper.ToolTipService().SetTooltip(exchangeComboBox, Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.ToolTip"), false, false);

            okButton.Text = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.Add");

            cancelButton.Text = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.Cancel");

            selectAllCheckBox.Text = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.Select all");
            if (dataProvider != null)
            {
                showingItemsLabel.Text = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.Showing x items", new string[] { dataProvider.Instruments.Count.ToString() }, null);
            }
            else
            {
                showingItemsLabel.Text = "";
            }

            quickTree.EmptyTableText = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.table.EmptyTableText");

            exchangeComboBox.AllLabel = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.All exchanges");
            exchangeComboBox.NoneLabel = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.No exchanges");
            exchangeComboBox.CheckedItemsLabel = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.exchanges");
            exchangeComboBox.UpdateText();

            typeComboBox.AllLabel = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.typeComboBox.All types");
            typeComboBox.NoneLabel = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.typeComboBox.No types");
            typeComboBox.CheckedItemsLabel = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.typeComboBox.types");

            collapseAllButton.Tooltip = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.collapceAllButton");
            expandExchangesButton.Tooltip = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.expandExchangesButton");
            expandTypesButton.Tooltip = Localizer.Text("panel.AdvancedSymbolLookupDropDownForm.expandTypesButton");
            typeComboBox.UpdateText();
            quickTree.Localize();
        }

        /// <summary>
        /// The tree is checked for null before use. The even-row brush is a clone, so the tree gets
        /// its own brush instead of the palette's.
        /// </summary>
        public override void ThemeChanged()
        {
            if (quickTree != null)
            {
                quickTree.ThemeChanged();
                quickTree.EvenNodeColor = (SolidBrush)ThemeManager.Current2().ThemePalette.TableBackcolorBrush.Clone();
            }

            this.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            selectAllCheckBox.BackColor = ThemeManager.Current2().ThemePalette.Window_ConfirmAreaBackgroundColor;
            buttonsPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_ConfirmAreaBackgroundColor;
            buttonsPanel.separatorPanel.SetSplitterLeftColor(ThemeManager.Current2().ThemePalette.Window_SeparatorConfirmTopColor);
            buttonsPanel.separatorPanel.SplitterRightColor = ThemeManager.Current2().ThemePalette.Window_SeparatorConfirmBottomColor;
            linkLabel.LinkColor = ThemeManager.Current2().ThemePalette.LinkColor;
            collapseAllButton.Image = ThemeManager.Current2().ThemePalette.GetBitmap(@"components.advanced_symbol_lookup.16x16_icon_all_default.png", false);
            expandExchangesButton.Image = ThemeManager.Current2().ThemePalette.GetBitmap(@"components.advanced_symbol_lookup.16x16_icon_NodeExchanges_default.png", false);
            expandTypesButton.Image = ThemeManager.Current2().ThemePalette.GetBitmap(@"components.advanced_symbol_lookup.16x16_icon_NodeTypes_default.png", false);
            filterTextBox.ThemeChanged();
        }

        /// <summary>
        /// clearAdvancedLookUpData leaves a single space in the filter box, and it is emptied here.
        /// ShowForm also calls this method directly after showing the form.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (Visible)
            {
                if (filterTextBox.Text == " ")
                {
                    filterTextBox.Text = string.Empty;
                }

                quickTree.EnsureSelectionVisible();
                filterTextBox.Focus();
            }
        }

        /// <summary>
        /// Removes the timer subscription from the same window the constructor chose, and the combo
        /// handlers. It then clears the singleton so the next Instance read creates a new form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (Utils.isUsingAppTheme && RssManagement.AppState.MainWindow != null)
            {
                RssManagement.AppState.MainWindow.BackgroundTimerElapsed -= OnDataChanged;
            }
            else if (!Utils.isUsingAppTheme)
            {
                NetTrader.MainForm.Instance.BackgroundTimerElapsed -= OnDataChanged;
            }

            if (exchangeComboBox != null)
            {
                exchangeComboBox.SelectionChanged -= OnSelectAllExchanges;
            }

            if (typeComboBox != null)
            {
                typeComboBox.SelectionChanged -= OnSelectAllNodes;
            }
            instance = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns at once when the form is already visible or the parameter is not a lookup.
        /// suppressEvents is held during setup so refilled combos do not fire filter handlers, and
        /// it is cleared in finally. Any exception during setup or show is swallowed.
        /// </summary>
        public override void ShowForm(Point Location, object parameter = null)
        {
            AdvancedSymbolLookup lookup = parameter as AdvancedSymbolLookup;

            if (Instance.Visible || lookup == null)
                return;

            // Checkbox mode is used only for compact lookups that show confirm buttons.
            instance.ShowSelectAll = lookup.IsCompact && lookup.UseConfirmButtons;
            instance.precision = lookup.Precision;
            instance.suppressEvents = true;
            instance.showInstrumentsCount = true;
            instance.selectionMode = AdvancedSymbolLookupSelectionMode.Single;
            try
            {
                clearAdvancedLookUpData(lookup, lookup.IsCompact);
                instance.quickTree.SelectionMode = lookup.IsCompact ? TreeSelectionMode.Multiple : TreeSelectionMode.Single;
                lastSelectedInstruments = new List<Instrument2>();

                // Non-null instruments already in the lookup become the earlier selection that
                // BuildQuickTree checks or selects.
                var tmpLst = lookup.Instruments;
                for (int i = 0; i < tmpLst.Count; i++)
                {
                    if (tmpLst[i] == null)
                        continue;
                    lastSelectedInstruments.Add(tmpLst[i]);
                }

                dataProvider = lookup.LookupDataProvider;
                needsRefresh = true;
                InstrumentTypesToIgnore = lookup.InstrumentTypes;
                StartPopulate();

                Point b = Point.Empty;
                if (lookup.Parent != null)
                {
                    // The popup starts 5 pixels up and left of the lookup's screen position, and
                    // CorrectPopupLocation then adjusts it to the host rectangle.
                    b = lookup.Parent.PointToScreen(lookup.Location);
                    b.X -= 5;
                    b.Y -= 5;

                    Rectangle hostRect = new Rectangle(b.X, b.Y, instance.Width, instance.Height);
                    b = AdvancedComboBox.CorrectPopupLocation(lookup, hostRect, false);
                    instance.Location = b;
                }

                instance.IsMultiSelect = lookup.IsCompact;
                instance.Localize();

                instance.TopMost = true;
                instance.Owner = lookup.FindForm();
                instance.ShowInTaskbar = lookup.UseConfirmButtons;

                WindowHelper.SetWindowPosition(instance.Handle, 4);
                base.ShowForm(b, null);

                OnShown(EventArgs.Empty);
            }
            catch
            {
            }
            finally
            {
                instance.suppressEvents = false;
            }
        }

        /// <summary>
        /// Shows the form modally. It returns null when the form is already visible or when setup
        /// throws, an empty list when closed without OK, and the selected descriptions otherwise.
        /// Unlike ShowForm, it clears suppressEvents before population starts.
        /// </summary>
        public static List<InstrumentDescription> SelectInstruments(InstrumentProvider dataProvider, Form parentForm, bool allowMultySelect, HashSet<InstrumentTypeEnum> instrTypesToIgnore = null,
            bool getSymbolWithRoute = false,
            bool showInstrumentsCount = true,
            AdvancedSymbolLookupSelectionMode selectionMode = AdvancedSymbolLookupSelectionMode.Single)
        {
            if (Instance.Visible)
                return null;

            instance.ShowSelectAll = false;
            instance.suppressEvents = true;
            instance.showInstrumentsCount = showInstrumentsCount;
            instance.selectionMode = selectionMode;

            try
            {
                clearAdvancedLookUpData(null, true);

                instance.IsMultiSelect = allowMultySelect;
                Rectangle rect = Screen.FromPoint(Cursor.Position).Bounds;

                if (parentForm != null)
                {
                    rect = Screen.FromControl(parentForm).Bounds;
                }

                // Centers the form on the parent's screen, or on the screen under the cursor. For
                // example, a 1920 by 1080 screen at the origin and the 530 by 582 size set by
                // clearAdvancedLookUpData give (695, 249).
                instance.Location = new Point(rect.X + rect.Width / 2 - instance.Width / 2, rect.Y + rect.Height / 2 - instance.Height / 2);
                instance.lastSelectedInstruments = new List<Instrument2>();
                instance.dataProvider = dataProvider;
                instance.needsRefresh = true;
                instance.suppressEvents = false;
                instance.instrTypesToIgnoreSet = instrTypesToIgnore;
                instance.StartPopulate();
                instance.Localize();
                instance.UpdateShowingItemsLabel();
                instance.TopMost = true;
                instance.ShowInTaskbar = true;

                instance.ShowDialog(parentForm);

                if (instance.okClicked)
                {
                    return instance.GetInstrumentsSelectionDescriptions();
                }

                return new List<InstrumentDescription>();
            }
            catch
            {
            }
            finally
            {
                instance.suppressEvents = false;
            }

            return null;
        }

        /// <summary>
        /// Multiple mode maps to multi-select; every other mode is passed through as single
        /// selection with that mode.
        /// </summary>
        public static List<InstrumentDescription> SelectInstruments(InstrumentProvider dataProvider, Form parentForm, AdvancedSymbolLookupSelectionMode selectionMode, HashSet<InstrumentTypeEnum> instrTypesToIgnore = null,
            bool getSymbolWithRoute = false,
            bool showInstrumentsCount = true)
        {
            if (Instance.Visible)
                return null;

            return SelectInstruments(dataProvider, parentForm, selectionMode == AdvancedSymbolLookupSelectionMode.Multiple, instrTypesToIgnore,
            getSymbolWithRoute,
            showInstrumentsCount,
            selectionMode);
        }

        /// <summary>
        /// In checkbox mode it collects the instruments of checked nodes. Otherwise it collects
        /// selected nodes, where a non-instrument node contributes every instrument in its subtree.
        /// The HashSet removes duplicates, so the returned list has no defined order.
        /// </summary>
        private List<Instrument2> GetSelectedInstruments()
        {
            HashSet<Instrument2> resultFilterDescriptions = new HashSet<Instrument2>();
            if (showSelectAllState)
            {
                foreach (InstrumentTreeNode item in instance.quickTree.CheckedNodes)
                {
                    if (item.Tag is Instrument2)
                    {
                        Instrument2 filterDescription = item.Tag as Instrument2;
                        if (filterDescription != null)
                            resultFilterDescriptions.Add(filterDescription);
                    }
                }
            }
            else
            {
                foreach (InstrumentTreeNode tmpNode in instance.quickTree.SelectedNodes)
                {
                    Instrument2 filterDescription = tmpNode.Tag as Instrument2;
                    if (filterDescription != null)
                        resultFilterDescriptions.Add(filterDescription);
                    else
                    {
                        foreach (Instrument2 item in GetFullSelection(tmpNode))
                        {
                            resultFilterDescriptions.Add(item);
                        }
                    }
                }
            }
            return resultFilterDescriptions.ToList();
        }

        /// <summary>
        /// Recursion stops at instrument nodes: children under an instrument-tagged node are not
        /// visited.
        /// </summary>
        private HashSet<Instrument2> GetFullSelection(InstrumentTreeNode baseNode)
        {
            HashSet<Instrument2> instrumentsList = new HashSet<Instrument2>();

            foreach (InstrumentTreeNode qt in baseNode.TreeNodes)
            {
                Instrument2 instrument = qt.Tag as Instrument2;
                if (instrument != null)
                {
                    instrumentsList.Add(instrument);
                }
                else
                {
                    foreach (Instrument2 item in GetFullSelection(qt))
                    {
                        instrumentsList.Add(item);
                    }
                }
            }

            return instrumentsList;
        }

        private List<InstrumentDescription> GetInstrumentsSelectionDescriptions()
        {
            List<InstrumentDescription> list = new List<InstrumentDescription>();
            foreach (Instrument2 item in GetInstrumentsSelection())
            {
                list.Add(item != null ? item.InstrumentDescription : null);
            }
            return list;
        }

        /// <summary>
        /// Differs from GetSelectedInstruments for selected group nodes. They contribute their
        /// instruments only in multi-select mode when they have no lazy marker or their Expanded
        /// flag is false, or in SeriesOnly mode. Used for the OK button count and for confirming
        /// the selection.
        /// </summary>
        private HashSet<Instrument2> GetInstrumentsSelection()
        {
            HashSet<Instrument2> finalList = new HashSet<Instrument2>();

            if (showSelectAllState)
            {
                foreach (InstrumentTreeNode item in instance.quickTree.CheckedNodes)
                {
                    if (item.Tag is Instrument2)
                    {
                        Instrument2 filterDescription = item.Tag as Instrument2;
                        if (filterDescription != null)
                            finalList.Add(filterDescription);
                    }
                }
            }
            else
            {
                for (int i = 0; i < instance.quickTree.SelectedNodes.Count; i++)
                {
                    InstrumentTreeNode tmpNode = instance.quickTree.SelectedNodes[i];
                    if (tmpNode.Tag is Instrument2)
                    {
                        Instrument2 filterDescription = tmpNode.Tag as Instrument2;
                        if (filterDescription != null)
                            finalList.Add(filterDescription);
                    }
                    else if (IsMultiSelect && (tmpNode.TreeEventName == null || !tmpNode.Expanded) || selectionMode == AdvancedSymbolLookupSelectionMode.SeriesOnly)
                    {
                        GetAllInstruments(tmpNode.TreeNodes, finalList);
                    }
                }
            }

            return finalList;
        }

        /// <summary>
        /// Descends into a child unless it carries a lazy marker and its Expanded flag is true. It
        /// also adds the child's instrument, so unlike GetFullSelection it looks under instrument
        /// nodes as well.
        /// </summary>
        private void GetAllInstruments(List<InstrumentTreeNode> nodes, HashSet<Instrument2> selectedUnique)
        {
            foreach (InstrumentTreeNode qt in nodes)
            {
                if (qt.TreeEventName == null || !qt.Expanded)
                    GetAllInstruments(qt.TreeNodes, selectedUnique);
                Instrument2 baseDescr = qt.Tag as Instrument2;

                if (baseDescr != null)
                    selectedUnique.Add(baseDescr);
            }
        }

        /// <summary>
        /// A modal session is closed, which ends ShowDialog. The drop-downs and owner are released
        /// before the base hide, and the current lookup is cleared last.
        /// </summary>
        public override void HideForm(object parameter = null)
        {
            ToolTipHelper.ToolTipService().CloseVisiblePopup();
            if (Modal)
            {
                Close();
            }

            exchangeComboBox.CloseSelection();
            typeComboBox.CloseSelection();
            Owner = null;

            base.HideForm(null);

            clearAdvancedLookUp();
        }

        /// <summary>
        /// Resets the shared filter state before each show. The type filter starts as AllTypes,
        /// except in single-list type mode, where it starts with the lookup's selected type or
        /// EQUITIES. The exchange filter starts as "All Exchanges". It also disables OK, quietly
        /// unchecks select-all, fixes the size at 530 by 582, and shows the buttons panel and
        /// footer for modal use or lookups with confirm buttons.
        /// </summary>
        private static void clearAdvancedLookUpData(AdvancedSymbolLookup lookup, bool modal)
        {
            instance.expandMode = ExpandMode.ExchangesOpened;
            instance.precision = null;
            instance.instrTypesToIgnoreSet = null;
            instance.filterText = "";
            instance.selectedInstrTypes.Clear();
            instance.selectedExchanges.Clear();
            currentLookup = lookup;
            instance.filterTextBox.Text = " ";
            InstrumentTypeEnum currentInstrType = AllTypes;

            if (instance.InstrumentTypeDisplayMode == SearchDisplayMode.SingleList)
            {
                if (lookup != null && lookup.SelectedInstrument != null)
                {
                    currentInstrType = lookup.SelectedInstrument.InstrType;
                }
                else
                    currentInstrType = InstrumentTypeEnum.EQUITIES;
            }
            instance.selectedInstrTypes.Add(currentInstrType);
            instance.selectedExchanges.Add("All Exchanges");
            instance.okClicked = false;
            instance.okButton.Enabled = false;
            instance.SetMultipleSelectedMode(false);
            instance.Size = new System.Drawing.Size(530, 582);

            instance.buttonsPanel.Visible = modal || (lookup != null && lookup.UseConfirmButtons);
            instance.DrawThemeFooter = modal || (lookup != null && lookup.UseConfirmButtons);
        }

        /// <summary>
        /// Records Collapsed, so later unfiltered rebuilds stay collapsed. It scrolls to the top
        /// when nothing is selected, and otherwise brings the first root into view.
        /// </summary>
        private void CollapseAll_Click(object sender, EventArgs e)
        {
            instance.expandMode = ExpandMode.Collapsed;
            quickTree.CollapseAll();
            if (quickTree.SelectedNodes.Count == 0)
            {
                quickTree.ScrollToTop(null);
                return;
            }
            quickTree.EnsureNodeVisible(quickTree.RootNodes.FirstOrDefault());
        }

        /// <summary>
        /// The tag chooses the mode; a sender that is not an AdvancedButton only refreshes the
        /// tree.
        /// </summary>
        private void expandTypesButton_Click(object sender, EventArgs e)
        {
            AdvancedButton button = sender as AdvancedButton;

            if (button != null)
                ExpandButtonsAndNodes((ExpandMode)button.Tag);
            this.quickTree.RefreshTree();
        }

        /// <summary>
        /// Collapses everything first, which briefly records Collapsed, then records the requested
        /// mode. Every root is expanded, and in TypesOpened mode their children are expanded too.
        /// With exchange roots, that shows each exchange's types and, in TypesOpened, what is under
        /// each type.
        /// </summary>
        private void ExpandButtonsAndNodes(ExpandMode type)
        {
            bool expandNodes = false;

            if (type == ExpandMode.ExchangesOpened)
            {
                expandNodes = false;
            }
            else if (type == ExpandMode.TypesOpened)
            {
                expandNodes = true;
            }

            CollapseAll_Click(null, null);
            instance.expandMode = type;

            foreach (InstrumentTreeNode qt in quickTree.RootNodes)
            {
                quickTree.ExpandNode(qt, false, false, false);
                if (expandNodes)
                {
                    foreach (InstrumentTreeNode qt2 in qt.TreeNodes)
                    {
                        quickTree.ExpandNode(qt2, false, false, false);
                    }
                }
            }
        }

        private static void clearAdvancedLookUp()
        {
            currentLookup = null;
        }

        /// <summary>
        /// The loading picture is centered horizontally with its bottom edge 15 pixels above the
        /// tree panel's middle. OK and Cancel sit 3 pixels either side of the buttons panel's
        /// center: a 419-pixel panel with 100-pixel buttons puts OK at x 106 and Cancel at x 212.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (loadingPicture != null)
                loadingPicture.Location = new Point(treePanel.Width / 2 - loadingPicture.Width / 2, treePanel.Height / 2 - (loadingPicture.Height + 15));
            if (okButton != null)
                okButton.Location = new Point(buttonsPanel.Width / 2 - (okButton.Width + 3), okButton.Location.Y);
            if (cancelButton != null)
                cancelButton.Location = new Point(buttonsPanel.Width / 2 + 3, cancelButton.Location.Y);
        }

        /// <summary>
        /// Controls are added with the Fill panel first. Because WinForms docks in reverse z-order,
        /// the top, info and button panels claim their edges before treePanel fills the rest.
        /// UpdateFilterVisibility and OnResize later change some of these positions.
        /// </summary>
        private void InitializeComponent()
        {
            this.okButton = new AdvancedButton();
            this.cancelButton = new AdvancedButton();
            this.selectAllCheckBox = new AdvancedCheckBox();
            this.topPanel = new Panel();
            this.filterTextBox = new AdvancedTextBox();
            this.typeComboBox = new CheckedListButton(null, null, null);
            this.exchangeComboBox = new CheckedListButton(null, null, null);
            this.anotherComboBox = new AdvancedComboBox();
            this.exchangeSingleComboBox = new AdvancedComboBox();
            this.buttonsPanel = new AdvancedPanel();
            this.infoPanel = new Panel();
            this.expandTypesButton = new AdvancedButton();
            this.expandExchangesButton = new AdvancedButton();
            this.collapseAllButton = new AdvancedButton();
            this.showingItemsLabel = new AdvancedLabel();
            this.linkLabel = new AdvancedLinkLabel();
            this.treePanel = new Panel();
            ((System.ComponentModel.ISupportInitialize)(this.okButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
            this.topPanel.SuspendLayout();
            this.buttonsPanel.SuspendLayout();
            this.infoPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.expandTypesButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.expandExchangesButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.collapseAllButton)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Checked = false;
            this.okButton.DialogResult = DialogResult.None;
            this.okButton.Image = null;
            this.okButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.okButton.ImageCheked = null;
            this.okButton.LinkArea = new LinkArea(0, 0);
            this.okButton.Location = new Point(204, 10);
            this.okButton.MinimumDropDownSize = new Size(0, 0);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(100, 23);
            this.okButton.TabIndex = 2;
            this.okButton.AdvancedButtonStyle = AdvancedButtonStyle.Button;
            this.okButton.Text = "OK";
            this.okButton.Tooltip = null;
            this.okButton.TooltipSubButton = null;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Checked = false;
            this.cancelButton.DialogResult = DialogResult.None;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.cancelButton.ImageCheked = null;
            this.cancelButton.LinkArea = new LinkArea(0, 0);
            this.cancelButton.Location = new Point(310, 10);
            this.cancelButton.MinimumDropDownSize = new Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(100, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.Button;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Tooltip = null;
            this.cancelButton.TooltipSubButton = null;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // selectAllCheckBox
            // 
            this.selectAllCheckBox.BackColor = Color.FromArgb(200, 200, 200);
            this.selectAllCheckBox.Location = new Point(7, 10);
            this.selectAllCheckBox.Name = "selectAllCheckBox";
            this.selectAllCheckBox.Size = new Size(104, 24);
            this.selectAllCheckBox.TabIndex = 2;
            this.selectAllCheckBox.Text = "Select all";
            this.selectAllCheckBox.UseVisualStyleBackColor = false;
            this.selectAllCheckBox.CheckedChanged += new System.EventHandler(this.OnSelectDeselectAllChecked);
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.filterTextBox);
            this.topPanel.Controls.Add(this.typeComboBox);
            this.topPanel.Controls.Add(this.exchangeComboBox);
            this.topPanel.Controls.Add(this.anotherComboBox);
            this.topPanel.Controls.Add(this.exchangeSingleComboBox);
            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.Location = new Point(2, 2);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new Size(419, 35);
            this.topPanel.TabIndex = 1;
            // 
            // filterTextBox
            // 
            this.filterTextBox.AutoCompleteMode = AutoCompleteMode.None;
            this.filterTextBox.AutoCompleteSource = AutoCompleteSource.None;
            this.filterTextBox.BackColor = Color.Transparent;
            this.filterTextBox.ForceHideScrollbar = false;
            this.filterTextBox.Location = new Point(10, 9);
            this.filterTextBox.MaxLength = 32767;
            this.filterTextBox.MinimumSize = new Size(185, 25);
            this.filterTextBox.Multiline = false;
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.PasswordChar = '\0';
            this.filterTextBox.ReadOnly = false;
            this.filterTextBox.ScrollBars = ScrollBars.Vertical;
            this.filterTextBox.SelectionLength = 0;
            this.filterTextBox.SelectionStart = 0;
            this.filterTextBox.Size = new Size(185, 25);
            this.filterTextBox.TabIndex = 0;
            this.filterTextBox.WatermarkText = "";
            this.filterTextBox.WordWrap = true;
            this.filterTextBox.CharacterCasing = CharacterCasing.Upper;
            this.filterTextBox.TextChanged += new System.EventHandler(this.FilterTextbox_TextChanged);
            this.filterTextBox.KeyDown += new KeyEventHandler(this.FilterTextbox_KeyDown);
            // 
            // typeComboBox
            // 
            this.typeComboBox.AllLabel = "All";
            this.typeComboBox.BackColor = Color.Gray;
            this.typeComboBox.Values = null;
            this.typeComboBox.CheckedItemsLabel = "Items Cheked";
            this.typeComboBox.Location = new Point(335, 9);
            this.typeComboBox.Name = "typeComboBox";
            this.typeComboBox.NoneLabel = "None";
            this.typeComboBox.Size = new Size(124, 25);
            this.typeComboBox.TabIndex = 2;
            // 
            // exchangeComboBox
            // 
            this.exchangeComboBox.AllLabel = "All";
            this.exchangeComboBox.BackColor = Color.Gray;
            this.exchangeComboBox.Values = null;
            this.exchangeComboBox.CheckedItemsLabel = "Items Cheked";
            this.exchangeComboBox.Location = new Point(203, 9);
            this.exchangeComboBox.Name = "exchangeComboBox";
            this.exchangeComboBox.NoneLabel = "None";
            this.exchangeComboBox.Size = new Size(124, 25);
            this.exchangeComboBox.TabIndex = 2;
            // 
            // anotherComboBox
            // 
            this.anotherComboBox.Location = new Point(10, 9);
            this.anotherComboBox.BackColor = Color.Gray;
            this.anotherComboBox.Size = new Size(124, 25);
            this.anotherComboBox.TabIndex = 2;
            this.anotherComboBox.Name = "anotherComboBox";
            this.anotherComboBox.Visible = false;
            // 
            // exchangeSingleComboBox
            // 
            this.exchangeSingleComboBox.Location = new Point(10, 9);
            this.exchangeSingleComboBox.BackColor = Color.Gray;
            this.exchangeSingleComboBox.Size = new Size(412, 25);
            this.exchangeSingleComboBox.TabIndex = 2;
            this.exchangeSingleComboBox.Name = "exchangeSingleComboBox";
            this.exchangeSingleComboBox.Visible = false;
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Controls.Add(this.okButton);
            this.buttonsPanel.Controls.Add(this.selectAllCheckBox);
            this.buttonsPanel.Dock = DockStyle.Bottom;
            this.buttonsPanel.Location = new Point(2, 314);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new Size(419, 45);
            this.buttonsPanel.TabIndex = 3;
            // 
            // infoPanel
            // 
            this.infoPanel.Controls.Add(this.expandTypesButton);
            this.infoPanel.Controls.Add(this.expandExchangesButton);
            this.infoPanel.Controls.Add(this.collapseAllButton);
            this.infoPanel.Controls.Add(this.showingItemsLabel);
            this.infoPanel.Dock = DockStyle.Bottom;
            this.infoPanel.Location = new Point(2, 279);
            this.infoPanel.Name = "infoPanel";
            this.infoPanel.Padding = new Padding(0, 0, 7, 0);
            this.infoPanel.Size = new Size(419, 25);
            this.infoPanel.TabIndex = 4;
            // 
            // expandTypesButton
            // 
            this.expandTypesButton.Checked = false;
            this.expandTypesButton.DialogResult = DialogResult.None;
            this.expandTypesButton.Image = null;
            this.expandTypesButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.expandTypesButton.ImageCheked = null;
            this.expandTypesButton.Location = new Point(68, 0);
            this.expandTypesButton.MinimumDropDownSize = new Size(0, 0);
            this.expandTypesButton.Name = "expandTypesButton";
            this.expandTypesButton.Size = new Size(21, 21);
            this.expandTypesButton.TabIndex = 3;
            this.expandTypesButton.AdvancedButtonStyle = AdvancedButtonStyle.Icon;
            this.expandTypesButton.Tooltip = null;
            this.expandTypesButton.TooltipSubButton = null;
            this.expandTypesButton.Click += new System.EventHandler(this.expandTypesButton_Click);
            // 
            // expandExchangesButton
            // 
            this.expandExchangesButton.Checked = false;
            this.expandExchangesButton.DialogResult = DialogResult.None;
            this.expandExchangesButton.Image = null;
            this.expandExchangesButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.expandExchangesButton.ImageCheked = null;
            this.expandExchangesButton.Location = new Point(39, 0);
            this.expandExchangesButton.MinimumDropDownSize = new Size(0, 0);
            this.expandExchangesButton.Name = "expandExchangesButton";
            this.expandExchangesButton.Size = new Size(21, 21);
            this.expandExchangesButton.TabIndex = 2;
            this.expandExchangesButton.AdvancedButtonStyle = AdvancedButtonStyle.Icon;
            this.expandExchangesButton.Tooltip = null;
            this.expandExchangesButton.TooltipSubButton = null;
            this.expandExchangesButton.Click += new System.EventHandler(this.expandTypesButton_Click);
            // 
            // collapseAllButton
            // 
            this.collapseAllButton.Checked = false;
            this.collapseAllButton.DialogResult = DialogResult.None;
            this.collapseAllButton.Image = null;
            this.collapseAllButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.collapseAllButton.ImageCheked = null;
            this.collapseAllButton.Location = new Point(10, 0);
            this.collapseAllButton.MinimumDropDownSize = new Size(0, 0);
            this.collapseAllButton.Name = "collapceAllButton";
            this.collapseAllButton.Size = new Size(21, 21);
            this.collapseAllButton.TabIndex = 1;
            this.collapseAllButton.AdvancedButtonStyle = AdvancedButtonStyle.Icon;
            this.collapseAllButton.Tooltip = null;
            this.collapseAllButton.TooltipSubButton = null;
            this.collapseAllButton.Click += new System.EventHandler(this.CollapseAll_Click);
            // 
            // showingItemsLabel
            // 
            this.showingItemsLabel.AutoSize = true;
            this.showingItemsLabel.Dock = DockStyle.Right;
            this.showingItemsLabel.CustomBackColor = Color.Empty;
            this.showingItemsLabel.CustomForeColor = Color.Empty;
            this.showingItemsLabel.CustomShadowColor = Color.Empty;
            this.showingItemsLabel.Location = new Point(310, 0);
            this.showingItemsLabel.Name = "showingItems";
            this.showingItemsLabel.ShowToolTip = false;
            this.showingItemsLabel.Size = new Size(84, 26);
            this.showingItemsLabel.MinimumSize = new Size(0, 26);
            this.showingItemsLabel.TabIndex = 6;
            this.showingItemsLabel.Text = "showingItems";
            this.showingItemsLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.showingItemsLabel.TextAlignment = StringAlignment.Center;
            this.showingItemsLabel.TextLineAlignment = StringAlignment.Center;
            this.showingItemsLabel.Visible = true;
            // 
            // treePanel
            // 
            this.treePanel.Dock = DockStyle.Fill;
            this.treePanel.Location = new Point(2, 59);
            this.treePanel.Name = "treePanel";
            this.treePanel.Padding = new Padding(10, 8, 10, 3);
            this.treePanel.Size = new Size(419, 220);
            this.treePanel.TabIndex = 5;
            // 
            // AdvancedSymbolLookupDropDownForm
            // 
            this.ClientSize = new Size(423, 361);
            this.Controls.Add(this.treePanel);
            this.Controls.Add(this.infoPanel);
            this.Controls.Add(this.buttonsPanel);
            this.Controls.Add(this.topPanel);
            this.MaximumSize = new Size(1024, 768);
            this.MinimumSize = new Size(320, 300);
            this.Name = "AdvancedSymbolLookupDropDownForm";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "AdvancedSymbolLookupDropDownForm";
            ((System.ComponentModel.ISupportInitialize)(this.okButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
            this.topPanel.ResumeLayout(false);
            this.buttonsPanel.ResumeLayout(false);
            this.infoPanel.ResumeLayout(false);
            this.infoPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.expandTypesButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.expandExchangesButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.collapseAllButton)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
