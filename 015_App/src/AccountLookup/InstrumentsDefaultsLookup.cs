/*
 * A user control that lists instruments with their per-instrument default settings in a tree,
 * backed by a registry object assigned through SelectedNode. Assigning the registry resolves its
 * instrument descriptions asynchronously through the session's instrument cache, adds each one to
 * a name-keyed dictionary and to the registry, then rebuilds the tree from the sorted dictionary
 * values. Typing in the search box only sets a flag, and a 100 ms timer raised on the UI thread
 * turns that flag into a single rebuild. Selecting a node raises SelectionChanged with the
 * registry item for that instrument or instrument type, or null. Deleting through the node
 * buttons, the context menu or the Delete key removes instruments from both the dictionary and the
 * registry, and ReleaseResources cancels pending loads and detaches the handlers.
 */
using Instruments2;
using Core2;
using __naa27f2c88c766c94e1d58d31;
using System.Threading.Tasks;
using App.Trees;
using __nea952cebd9d84b68f296905b;
using Resources;
using LorbeVik.Cache.Instruments;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Controls2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.Drawing;
using System.ComponentModel;
using System.Timers;
using __nd2716bc18dd2c4f79f2704ca;
using SelectionMode = App.Trees.SelectionMode;
using InstrumentsDefaultsStorage = InstrumentDefaults.InstrumentDefaultsRegistry;
using IThemeChangedListener = Resources.IThemeable;

namespace AccountLookup
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    using InstrumentDefaults = global::InstrumentDefaults.InstrumentTypeDefaults;
    [ScreenName("InstrumentsDefaultsLookup")]
    public partial class InstrumentsDefaultsLookup : UserControl, IThemeChangedListener, CellBase
    {
        /// <summary>
        /// Setting a non-null registry starts loading its instruments without awaiting the task;
        /// nothing here clears instrumentsByName, so instruments already added stay in the tree.
        /// </summary>
        public InstrumentsDefaultsStorage SelectedNode
        {
            get => storage;
            set
            {
                storage = value;
                if (storage != null) LoadInstrumentsAsync(storage.InstrumentDescriptions);
            }
        }

        public HashSet<InstrumentTypeEnum> InstrumentTypeFilter { get => instrumentTypeFilter; set => instrumentTypeFilter = value; }
        public List<Trading.Orders.IInstrument> SelectedInstruments { get => selectedInstruments; set => selectedInstruments = value; }

        /// <summary>
        /// Counts only the selected nodes, not every node in the tree.
        /// </summary>
        public int NodeCount => qtreeInstruments.SelectedNodes.Count;

        public event SelectionChangedHandler SelectionChanged;
        /// <summary>
        /// The lock, comparer, token source and dictionary must exist before the final RefreshTree,
        /// which reads the dictionary and the tree created by InitializeComponent.
        /// </summary>
        public InstrumentsDefaultsLookup()
        {
            filterLock = new object();
            // This set is passed to the selection dialog in AddInstrumentButton_Click, so only
            // FOREX instruments can be picked there.
            allowedInstrumentTypes = new HashSet<InstrumentTypeEnum>() { InstrumentTypeEnum.FOREX };
            instrumentComparer = new InstrumentComparer();
            cancellationTokenSource = new CancellationTokenSource();
            InitializeComponent();
            Guid = GuidFactory.NewGuid();
            contextMenu = new ChartActionToolStrip();
            contextMenu.Renderer = (ToolStripRenderer)App.Runtime.ThemedMenuRenderer.Instance;

            ToolStripMenuItem mi = new ToolStripMenuItem(Charting.Localization2.Translate("builder.ribbon.edit.Delete"));
            mi.Click += DeleteMenuItem_Click;
            contextMenu.Items.Add(mi);
            ContextMenuStrip = contextMenu;

            qtreeInstruments.SelectionChanged += Tree_SelectionChanged;
            ((Control)tbSymbolSearch).TextChanged += SymbolSearch_TextChanged;
            btnAddInstrument.Click += AddInstrumentButton_Click;

            // SynchronizingObject makes the timer raise Elapsed through this control, so
            // FilterTimer_Elapsed can touch the tree directly; the timer keeps ticking for the
            // control's whole life.
            filterTimer = new System.Timers.Timer(100);
            filterTimer.Elapsed += FilterTimer_Elapsed;
            filterTimer.SynchronizingObject = this;
            filterTimer.Start();

            // Keys are instrument.ToString(), so two instruments with the same text count as one
            // and only the first is kept.
            instrumentsByName = new Dictionary<string, Trading.Orders.IInstrument>();

            // The loading image is a child of the tree so it overlays the nodes; OnResize
            // positions it and IsLoading shows or hides it.
            loadingPicture = new AdvancedPictureBox();
            loadingPicture.Image = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.loadingHistory.gif", false);
            loadingPicture.Visible = false;
            loadingPicture.Size = loadingPicture.Image.Size;
            loadingPicture.BackColor = Color.Transparent;
            qtreeInstruments.Controls.Add(loadingPicture);
            loadingPicture.BringToFront();

            RefreshTree();
        }

        private void RefreshTree()
        {
            // Despite the variable name, GetSortedInstruments returns a copy already sorted by
            // InstrumentComparer; it returns null only when the dictionary is null.
            List<Trading.Orders.IInstrument> unsortedInstruments = GetSortedInstruments();
            if (unsortedInstruments == null) return;
            List<Trading.Orders.IInstrument> instrumentList = new List<Trading.Orders.IInstrument>();
            if (selectedInstrument != null) instrumentList.Add(selectedInstrument);

            // The current selectedInstrument is passed as a one-item list, or an empty list if
            // none is set, together with the current search text and InstrumentTypeFilter.
            AdvancedSymbolLookupDropDownForm.Populate(qtreeInstruments, unsortedInstruments, searchText, new List<string>() { "All Exchanges" },
                new List<InstrumentTypeEnum> { (InstrumentTypeEnum)(-1) }, instrumentList, null, true,
                InstrumentTypeFilter, null);

            var nodes = qtreeInstruments.VisibleNodes;
            var rootNode = qtreeInstruments.SelectedNode;

            // Buttons are added after Populate because Populate builds new nodes that have none.
            AddDeleteButtons();

            // With no selection and no search text, the node tagged with the last selected
            // instrument type string is reselected, falling back to the first visible node.
            if (rootNode == null && nodes != null && nodes.Count > 0 && String.IsNullOrEmpty(searchText))
            {
                var instrumentType = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(nodes, (el) => el.Tag is string && (string)el.Tag == selectedInstrumentType));
                qtreeInstruments.SelectedNode = instrumentType ?? nodes[0];
            }

            // Called even if the selection did not change, so listeners always receive the item
            // for the node that is selected after the rebuild.
            Tree_SelectionChanged(null, null);
        }

        /// <summary>
        /// Returns how many nodes across all root nodes received a delete button.
        /// </summary>
        private int AddDeleteButtons()
        {
            int counter = 0;
            foreach (InstrumentTreeNode node in qtreeInstruments.RootNodes)
            {
                counter += AddDeleteButtons(node);
            }

            return counter;
        }

        /// <summary>
        /// Post-order walk: a node that is neither an instrument-type nor an exchange node always
        /// gets a button, while a group node gets one only if some descendant did. For example, a
        /// type node with two instrument children gets 1 + 1 from them, receives a button, and
        /// returns 3; a type node with no children returns 0 and gets none.
        /// </summary>
        private int AddDeleteButtons(InstrumentTreeNode node)
        {
            int counter = 0;
            foreach (InstrumentTreeNode child in node.Childs)
                counter += AddDeleteButtons(child);

            bool isInstrumentTypeNode = IsInstrumentTypeNode(node);
            bool isExchangeNode = IsExchangeNode(node);

            if (isInstrumentTypeNode || isExchangeNode)
            {
                if (counter == 0)
                    return counter;
            }

            counter++;

            // The image set holds the normal and hover icons, and its Click calls
            // DeleteNode(object).
            node.ftd = new NodeImageSet
            {
                Image = AppContext2.Instance.ThemeColors.GetBitmap("g_login.16x16_icon_connections_remove.png", false),
                HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("g_login.16x16_icon_connections_remove_hover.png", false),
                Click = DeleteNode,
            };

            return counter;
        }

        /// <summary>
        /// Loads the given instruments into the tree.
        /// </summary>
        /// <param name="instrumentDescriptions"></param>
        public async Task LoadInstrumentsAsync(IEnumerable<InstrumentDescription> instrumentDescriptions)
        {
            // A bulk cache call first finds which tradable ids map to at least one non-fixed
            // instrument; only those descriptions are then resolved one by one, each resolved
            // instrument being added to the dictionary and the registry.
            try
            {
                IsLoading = true;
                bool firstInstrument = true;
                var tradableIds = instrumentDescriptions.Select(desc => desc.TradableId).ToList();
                var instrumentsDict = await global::Charting.UserSession.Current.GetInstrumentCache().GetNonFixedInstrumentsByTradableIDsAsync(tradableIds, cancellationTokenSource.Token);
                // The ContainsKey check keeps the indexer from throwing, and ids that map to an
                // empty list are dropped.
                var suitableInstrumentDescriptions = instrumentDescriptions.Where(desc => instrumentsDict.ContainsKey(desc.TradableId) && instrumentsDict[desc.TradableId].Count > 0).ToList();
                foreach (var instrumentDescription in suitableInstrumentDescriptions)
                {
                    var instrument = await ResolveInstrumentAsync(instrumentDescription);

                    // The first instrument that resolves becomes selectedInstrument, so
                    // RefreshTree passes it to Populate.
                    if (instrument != null && firstInstrument)
                    {
                        selectedInstrument = instrument;
                        firstInstrument = false;
                    }

                    // Cancellation is checked after each instrument is resolved, so
                    // ReleaseResources stops the loop at the next iteration.
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                }

                IsLoading = false;

                RefreshTree();
            }
            catch (OperationCanceledException) { }
            catch
            {
                // On any other failure the overlay is hidden and the tree is rebuilt from whatever
                // instruments were added before the error.
                IsLoading = false;
                RefreshTree();
            }
        }

        public void SetDefaultInstrument(Trading.Orders.IInstrument instrument)
        {
            // AddInstrument returns its argument even when the name already exists, so the
            // instance passed in becomes selected while the dictionary keeps the earlier one.
            selectedInstrument = AddInstrument(instrument);
            RefreshTree();
        }

        async Task<Trading.Orders.IInstrument> ResolveInstrumentAsync(InstrumentDescription id)
        {
            // A null result from the cache passes through AddInstrument unchanged and is returned
            // as null.
            var instrument = AddInstrument(await global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentAsync(id));
            return instrument;
        }

        /// <summary>
        /// Add symbol to tree view if it's
        /// not already there.
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>
        Trading.Orders.IInstrument AddInstrument(Trading.Orders.IInstrument instrument)
        {
            // The registry gets AddInstrumentDefault only for names not yet in the dictionary;
            // storage must be set whenever a new instrument arrives.
            if (instrument != null && !instrumentsByName.ContainsKey(instrument.ToString()))
            {
                instrumentsByName[instrument.ToString()] = instrument;
                storage.AddInstrumentDefault(instrument);
            }

            return instrument;
        }

        /// <summary>
        /// Get the list of symbols in the instruments
        /// treeview.
        /// </summary>
        /// <returns></returns>
        List<Trading.Orders.IInstrument> GetSortedInstruments()
        {
            if (instrumentsByName == null) return null;
            // Sorting a copy of the values leaves the dictionary's own order unchanged.
            var sorted = instrumentsByName.Values.ToList();
            sorted.Sort(instrumentComparer);
            return sorted;
        }

        /// <summary>
        /// Cancellation comes first so a running LoadInstrumentsAsync stops before it touches the
        /// fields that are set to null below. The timer is stopped and disposed only here, because
        /// Dispose does not call this method.
        /// </summary>
        public void ReleaseResources()
        {
            cancellationTokenSource.Cancel();

            if (contextMenu != null)
            {
                contextMenu.Items.Clear();
                contextMenu.Dispose();
                contextMenu = null;
            }

            if (qtreeInstruments != null)
            {
                qtreeInstruments.VisibleNodes.Clear();
                qtreeInstruments.SelectionChanged -= Tree_SelectionChanged;
                qtreeInstruments = null;
            }

            if (tbSymbolSearch != null)
            {
                ((Control)tbSymbolSearch).TextChanged -= SymbolSearch_TextChanged;
                tbSymbolSearch = null;
            }

            if (btnAddInstrument != null)
            {
                btnAddInstrument.Click -= AddInstrumentButton_Click;
                btnAddInstrument = null;
            }

            if (filterTimer != null)
            {
                filterTimer.Stop();
                filterTimer.Elapsed -= FilterTimer_Elapsed;
                filterTimer.Dispose();
                filterTimer = null;
            }
        }

        /// <summary>
        /// The setter also shows or hides the loading overlay, so it must run on the UI thread.
        /// </summary>
        private bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                loadingPicture.Visible = value;
            }
        }

        public string Guid { get; private set; }

        void OnSelectionChanged(InstrumentDefaults insDefItem)
        {
            if (SelectionChanged != null)
                SelectionChanged(insDefItem);
        }

        /// <summary>
        /// Delete removes every selected node unless focus is in the search box, where the key
        /// edits the text instead; the key is still passed on to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Delete && !tbSymbolSearch.ContainsFocus)
            {
                // The selection is copied because DeleteNode removes nodes and clears the
                // selection while the loop runs.
                var selectedNodes = qtreeInstruments.SelectedNodes.ToList();
                foreach (InstrumentTreeNode selectedNode in selectedNodes)
                    DeleteNode(selectedNode);
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Protected and Private Methods


        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Fixed layout: the 25-pixel add button sits at the left, the search box starts at x =
            // 27, and the tree starts below the 25-pixel header.
            btnAddInstrument.Location = new Point(0, 0);
            tbSymbolSearch.Location = new Point(27, 0);
            qtreeInstruments.Location = new Point(0, 28);

            // The overlay is centred horizontally and placed its own height plus 15 pixels above
            // the vertical centre; with a 200×369 tree and a 32×32 image it lands at (84, 137).
            if (loadingPicture != null)
                loadingPicture.Location = new Point(qtreeInstruments.Width / 2 - loadingPicture.Width / 2, qtreeInstruments.Height / 2 - (loadingPicture.Height + 15));
        }

        /// <summary>
        /// Filters the displayed symbols based on the search text.
        /// </summary>
        private void FilterTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer raises Elapsed through its synchronizing object on the UI thread; the lock
            // lets only one refresh run at a time.
            lock (filterLock)
            {
                // Clearing the flag before rebuilding means a burst of keystrokes produces at most
                // one rebuild per 100 ms tick, and idle ticks do nothing.
                if (searchTextChanged)
                {
                    searchTextChanged = false;
                    RefreshTree();
                }
            }
        }

        private void DeleteMenuItem_Click(object sender, EventArgs e)
        {
            var selectedNodes = qtreeInstruments.SelectedNodes.ToList();
            foreach (InstrumentTreeNode selectedNode in selectedNodes)
                DeleteNode(selectedNode);
        }

        /// <summary>
        /// Delete the node and remove the associated
        /// instrument.
        /// </summary>
        private void DeleteNode(object o)
        {
            // Handler for a node's delete button; it takes the node from the event arguments and
            // deletes it like a selected node.
            var node = ((NodeButtonEventArgs)o).ful;
            DeleteNode(node);
        }

        /// <summary>
        /// Children are deleted first, so every instrument beneath the node leaves the registry and
        /// the dictionary. Instrument-type and exchange nodes return before RemoveNode, so only
        /// their descendants are removed from the tree.
        /// </summary>
        private void DeleteNode(InstrumentTreeNode nodeToDelete)
        {
            var nodeChildren = nodeToDelete.Childs.ToList();
            foreach (var child in nodeChildren)
                DeleteNode(child);

            var instrument = nodeToDelete.Tag as Trading.Orders.IInstrument;
            if (instrument != null)
            {
                storage.RemoveInstrument(instrument);
                instrumentsByName.Remove(instrument.ToString());
            }

            var nodes = qtreeInstruments.VisibleNodes;
            if (nodes == null)
                return;
            bool isInstrumentTypeNode = IsInstrumentTypeNode(nodeToDelete);
            bool isExchangeNode = IsExchangeNode(nodeToDelete);

            if (isInstrumentTypeNode || isExchangeNode)
                return;

            int idx;
            // Walks backwards through the visible nodes from the deleted node's index. If the node
            // is not visible, IndexOf gives -1, the loop is skipped, and the node is removed
            // directly.
            for (idx = nodes.IndexOf(nodeToDelete); idx >= 0; idx--)
            {
                var node = nodes[idx];
                if (node != nodeToDelete)
                {
                    // Reaching a level-1 node ends the walk; its button is cleared unless one of
                    // its instrument-type children still has one.
                    if (node.realLevel == 1)
                    {
                        if (HasInstrumentTypeChildWithButton(node))
                            break;
                        else
                        {
                            node.ftd = null;
                            break;
                        }
                    }
                    else if (node.realLevel < nodeToDelete.realLevel && node.Childs.Count == 1 && node.Childs[0] == nodeToDelete && !IsInstrumentTypeNode(node))
                    {
                        nodeToDelete = node;
                        continue;
                    }
                    else if (node.Childs.Count == 1 && node.Childs.Contains(nodeToDelete))
                        node.ftd = null;
                }
            }

            qtreeInstruments.RemoveNode(nodeToDelete);
            // The selection is cleared and listeners are then notified, so they receive null.
            qtreeInstruments.SelectedNode = null;

            Tree_SelectionChanged(null, null);
        }

        private bool IsInstrumentTypeNode(InstrumentTreeNode node)
        {
            // Type tags are "instrument_type" followed by an InstrumentTypeEnum member name, which
            // Tree_SelectionChanged parses.
            return node.Tag is string && ((string)node.Tag).StartsWith("instrument_type");
        }

        private bool IsExchangeNode(InstrumentTreeNode node)
        {
            return node.Tag != null && node.Tag.ToString() == "parent_exchange_node";
        }

        private bool HasInstrumentTypeChildWithButton(InstrumentTreeNode node)
        {
            foreach (InstrumentTreeNode child in node.Childs)
            {
                if (IsInstrumentTypeNode(child) && child.ftd != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a new symbol to the treeview.
        /// </summary>
        private void AddInstrumentButton_Click(object sender, EventArgs e)
        {
            // The dialog allows a single selection among allowedInstrumentTypes and is seeded with
            // SelectedInstruments; a non-empty result goes through the same unawaited load path as
            // assigning the registry.
            List<InstrumentDescription> descriptions = AdvancedSymbolLookupDropDownForm.SelectInstruments(InstrumentDataProvider.ForSelection(SelectedInstruments), null, true, allowedInstrumentTypes, false, true, SelectionMode.Single);
            if (descriptions.Count == 0)
                return;
            else LoadInstrumentsAsync(descriptions);
        }

        private void SymbolSearch_TextChanged(object sender, EventArgs e)
        {
            // Only records the new text; the timer performs the rebuild.
            if (searchText != tbSymbolSearch.Text)
            {
                searchText = tbSymbolSearch.Text;
                searchTextChanged = true;
            }
        }

        private void Tree_SelectionChanged(object sender, EventArgs e)
        {
            // The handler can be reached off the UI thread, so it re-posts itself to the UI
            // thread before it touches the tree.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => Tree_SelectionChanged(sender, e)));
                return;
            }

            // Three cases are handled: an instrument tag, an instrument-type tag, and anything
            // else or no registry, which gives null.
            var val = qtreeInstruments.SelectedNode;
            if (storage == null || val == null)
            {
                OnSelectionChanged(null);
                return;
            }
            var instrument = val.Tag as Trading.Orders.IInstrument;
            if (instrument != null)
            {
                // The instrument is remembered for reselection after the next rebuild, and
                // ApplyLotSettings is applied to its registry item before listeners see it.
                selectedInstrument = instrument;
                var insDefItem = storage.GetItemForInstrument(instrument);
                InstrumentsDefaultsStorage.ApplyLotSettings(instrument, insDefItem);
                OnSelectionChanged(insDefItem);
                return;
            }

            if (val.Tag is string instType && instType.StartsWith("instrument_type"))
            {
                // The raw tag is stored so RefreshTree can reselect the type node. For example,
                // "instrument_typeFOREX" leaves "FOREX", which parses to InstrumentTypeEnum.FOREX;
                // Enum.Parse throws if the rest is not a member name.
                selectedInstrumentType = instType;
                string instrumentTypeName = instType.Substring("instrument_type".Length);
                OnSelectionChanged(storage.GetItemForType((InstrumentTypeEnum)Enum.Parse(typeof(InstrumentTypeEnum), instrumentTypeName)));
                return;
            }

            OnSelectionChanged(null);
        }
        #endregion

        #region IThemeChangedListener Members

        /// <summary>
        /// Each field is checked for null so theming still works after ReleaseResources has cleared
        /// the fields.
        /// </summary>
        public void ThemeChanged()
        {
            if (btnAddInstrument != null)
            {
                btnAddInstrument.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_add.png", false);
                btnAddInstrument.ImageAlign = ContentAlignment.MiddleCenter;
            }

            if (qtreeInstruments != null)
                qtreeInstruments.ThemeChanged();

            if (tbSymbolSearch != null)
                tbSymbolSearch.ThemeChanged();
        }

        #endregion

        /// <summary>
        /// Clean-up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the timer and the token source are
            // handled in ReleaseResources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            btnAddInstrument = new AdvancedButton();
            tbSymbolSearch = new AdvancedTextBox();
            qtreeInstruments = new InstrumentQuickTree(true);
            headerPanel = new UnifiedControl();
            this.headerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnAddInstrument)).BeginInit();
            this.SuspendLayout();
            // 
            // headerPanel
            // 
            this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel.Height = 25;

            // 
            // btnAddInstrument
            // 
            this.btnAddInstrument.Name = "btnAddInstrument";
            this.btnAddInstrument.Size = new System.Drawing.Size(25, 25);
            this.btnAddInstrument.TabIndex = 1;
            
            this.btnAddInstrument.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.ToolBar;

            this.tbSymbolSearch.Width = 173;
            tbSymbolSearch.MaxLength = 32767;
            
            tbSymbolSearch.Name = "tbSymbolSearch";
            this.tbSymbolSearch.TabIndex = 2;

            qtreeInstruments.Name = "qtreeInstruments";
            qtreeInstruments.Size = new System.Drawing.Size(200, 369);
            qtreeInstruments.PaintSuspended = false;
            qtreeInstruments.fln = ItemOpenClick.SingleClick;
            qtreeInstruments.TabIndex = 0;
            qtreeInstruments.flb = true;
            qtreeInstruments.SelectionMode = App.Trees.SelectionMode.Multiple;
            this.Controls.Add(headerPanel);
            this.Controls.Add(qtreeInstruments);

            this.headerPanel.Controls.Add(tbSymbolSearch);
            this.headerPanel.Controls.Add(btnAddInstrument);

            this.Name = "InstrumentsDefaultsLookup";
            this.Size = new System.Drawing.Size(200, 404);
            ((System.ComponentModel.ISupportInitialize)(this.btnAddInstrument)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }

}
