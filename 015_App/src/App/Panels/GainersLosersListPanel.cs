/*
 * Shows a gainers table and a losers table side by side for one chosen algorithm. Toolbar combos
 * pick the algorithm, filter by exchange and, for multi-range algorithms, pick a data range.
 * ProcessMessage only stores the newest list message under messageLockObject and raises a flag.
 * RecalculateTotal later drains that message, splits its legs into gainers and losers after an
 * entitlement check, refreshes the exchange selector and rebuilds both tables under
 * tablesLockObject. Each rebuild captures the tables' selection, group expand state and scroll
 * value and restores them once the rows are replaced. Saved exchange, algorithm and range choices
 * come back through callBack and take effect on the next fill of the matching combo.
 */
namespace App.Panels
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    using GroupRow = QuickTableControls.GroupRow;
    using IAlgorithmPanel = Algorithms.IMessageHandler;
    using AlgorithmMessage = App.Alerts.AlgorithmBaseMessage;
    using AlgorithmDataMessage = App.Alerts.AlgorithmListMessage;
    using GainersLosersData = AlgorithmSettings.GainersLosersParameters;
    using Algorithm2 = Algorithms.AlgorithmInfo;
    using TableCell = AdvancedControls.AdvancedPanel;
    using SymbolLinkGroup = App.Panels.ApplicationPanelBase.ButtonState;
    using Accounts;
    using AccountLookup;
    using AccountSelection;
    using Algorithms;
    using AlgorithmResults;
    using App.GainersLosers;
    using Bindings2;
    using com.TalnoNor.Trading.commons.cache.Algorithm;
    using com.TalnoNor.Trading.commons.cache.Algorithm.GainersLosers;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.controls.panels;
    using static com.TalnoNor.Trading.util.Utils;
    using Controls2;
    using Core2;
    using QuickTableControls;
    using Resources;
    using Serialization;
    using LorbeVik.Cache.Instruments;
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;

    [ScreenName("GainersLosersListPanel")]
    public class GainersLosersListPanel : ApplicationPanelBase, IAlgorithmPanel
    {
        private Panel panelMain;
        private Panel panelMainHolder;
        private TableCell panelGainersHolder;
        private TableCell panelLosersHolder;
        private AdvancedControls.AdvancedPanel panelGainersTop;
        private AdvancedControls.AdvancedPanel panelLosersTop;
        private AdvancedLabel gainersLabel;
        private AdvancedLabel losersLabel;
        private AdvancedComboBox algorithmsCombobox;
        private MultiCheckBoxSelector exchangeComboBox;
        private AdvancedComboBox rangeComboBox;
        private QuickTable tableControlGainers;
        private QuickTable tableControlLosers;
        /// <summary>
        /// Serializes work on the two tables and the gainers/losers lists: RecalculateTotal's
        /// rebuild, the range and exchange handlers and the group toggle all take it before
        /// touching rows.
        /// </summary>
        private readonly object tablesLockObject = new object();
        /// <summary>
        /// Guards lastAlgoMessage and UnprocessedMessagesExist, which ProcessMessage writes and
        /// RecalculateTotal reads and clears; it is held only for those few assignments, never
        /// during a rebuild.
        /// </summary>
        private readonly object messageLockObject = new object();
        private ToolStripMenuItem groupingByMenu;
        private ToolStripMenuItem groupByExchangeToggle;
        /// <summary>
        /// Instrument last sent out through symbol linking; clicking a row for the same instrument
        /// again does not resend it.
        /// </summary>
        private InstrumentDescription lastInstrumentDescription;
        /// <summary>
        /// Only the newest list message is kept, so several messages arriving between two
        /// RecalculateTotal calls collapse into the last one.
        /// </summary>
        private AlgorithmDataMessage lastAlgoMessage;
        private bool UnprocessedMessagesExist;
        /// <summary>
        /// Exchange selection read back from settings in callBack; the next FillExchanges applies
        /// it once and then sets it to null.
        /// </summary>
        private List<BoolValue> loadedExchanges;
        /// <summary>
        /// Range the user picked or that was restored from settings; FillRanges reselects it
        /// whenever it rebuilds the range combo, falling back to the first range when it is no
        /// longer offered.
        /// </summary>
        private AlgorithmDataRange? selectedRange;
        /// <summary>
        /// Legs of the latest message that passed CanShowItem, before exchange, range and top-count
        /// filtering; FilterTop works from these on every rebuild.
        /// </summary>
        private List<GainersLosersData> gainers;
        private List<GainersLosersData> losers;
        /// <summary>
        /// Taken from the message's SortOrder and used as the Take count in FilterTop; while it is
        /// null, FilterTop returns the whole list without any exchange or range filtering.
        /// </summary>
        private int? topCount;
        /// <summary>
        /// -1 means no algorithm has been subscribed yet; otherwise it is the id to unsubscribe on
        /// change and the key into selectedExchangesPerAlgo.
        /// </summary>
        private long selectedAlgorithmId = -1L;
        /// <summary>
        /// Exchange selection remembered per algorithm id, so switching back to an algorithm
        /// restores its checked exchanges; it is also persisted as a hidden property.
        /// </summary>
        private ConcurrentDictionary<long, ExchangeState> selectedExchangesPerAlgo = new ConcurrentDictionary<long, ExchangeState>();
        /// <summary>
        /// Set after subscribing to an algorithm so that the next FillExchanges loads that
        /// algorithm's saved selection instead of keeping whatever the combo currently shows.
        /// </summary>
        private bool forceSelectedCheck;
        /// <summary>
        /// True while FillRanges fills the range combo, so the SelectedIndexChanged events it
        /// raises store the range but do not rebuild the tables.
        /// </summary>
        private bool selectedRangeChanged;
        private IContainer components;

        public override string PanelHeader => global::Charting.Localization2.Translate("Externalpanels.GainersLosersList.Header");

        /// <summary>
        /// InitializeComponent runs first to set up the hosting form, then jbInit builds the
        /// controls; ThemeChanged and Localize come after because they color and label those
        /// controls.
        /// </summary>
        public GainersLosersListPanel(global::Charting.AppContext app) : base(app)
        {
            InitializeComponent();
            this.HeaderButtons = HeaderButtonFlags.Link;
            this.allowDetach = true;
            this.ShowSettingsButton = true;

            this.jbInit();
            this.ThemeChanged();
            this.Localize();
        }

        /// <summary>
        /// Builds the toolbar strip, the two table halves with their header labels, and the
        /// group-by menu, and wires the combo and menu events to the rebuild handlers.
        /// </summary>
        public override void jbInit()
        {
            panelMain = new Panel
            {
                Dock = DockStyle.Top,
                Height = 30,
                Visible = true
            };

            panelMainHolder = new Panel
            {
                Dock = DockStyle.Fill,
                Visible = true
            };

            panelGainersHolder = new TableCell()
            {
                Dock = DockStyle.Fill,
                Visible = true,
                Padding = new Padding(0, 0, 1, 0)
            };

            panelLosersHolder = new TableCell()
            {
                Dock = DockStyle.Right,
                Visible = true,
            };

            panelGainersTop = new AdvancedControls.AdvancedPanel()
            {
                Dock = DockStyle.Top,
                Visible = true,
                Padding = new Padding(1, 1, 1, 0)
            };

            panelLosersTop = new AdvancedControls.AdvancedPanel()
            {
                Dock = DockStyle.Top,
                Visible = true,
                Padding = new Padding(1, 1, 1, 0)
            };

            gainersLabel = new AdvancedLabel
            {
                Dock = DockStyle.Fill,
                AutoSize = false,
                Visible = true,
                TextAlign = ContentAlignment.MiddleCenter
            };

            losersLabel = new AdvancedLabel
            {
                Dock = DockStyle.Fill,
                AutoSize = false,
                Visible = true,
                TextAlign = ContentAlignment.MiddleCenter
            };

            // WinForms docks the control added last first, so panelMain (Top) takes the top strip
            // and panelMainHolder (Fill) gets what is left.
            Controls.Add(panelMainHolder);
            Controls.Add(panelMain);

            algorithmsCombobox = new AdvancedComboBox()
            {
                Name = "algorithmsCombobox"
            };
            algorithmsCombobox.SelectedIndexChanged += AlgorithmsCombobox_SelectedIndexChanged;

            // Values start null; FillExchanges supplies the exchange list once the first message
            // has been processed.
            exchangeComboBox = new MultiCheckBoxSelector(null, null, null)
            {
                AllItemsText = "All",
                Values = null,
                ItemsCheckedText = "Items Checked",
                Name = "exchangeComboBox",
                NoItemsText = "None"
            };
            // Every check or uncheck rebuilds both tables with the current lists, since FilterTop
            // reads the checked exchanges live from this combo.
            exchangeComboBox.ValueSelectionChanged += ExchangeComboBox_CheckedValueChanged;

            rangeComboBox = new AdvancedComboBox()
            {
                Name = "rangeComboBox"
            };
            rangeComboBox.SelectedIndexChanged += RangeComboBox_SelectedIndexChanged;

            panelMain.Controls.Add(algorithmsCombobox);
            panelMain.Controls.Add(exchangeComboBox);
            panelMain.Controls.Add(rangeComboBox);

            // Only sizes are fixed here; FillAlgorithms and FillRanges place each combo 3 pixels
            // to the right of the one before it, depending on which are visible.
            algorithmsCombobox.Size = new Size(200, 25);
            exchangeComboBox.Size = new Size(200, 25);
            rangeComboBox.Size = new Size(200, 25);

            tableControlGainers = new QuickTable()
            {
                Name = "gainersTable"
            };
            tableControlLosers = new QuickTable()
            {
                Name = "losersTable"
            };

            // SetupTableControl compares its argument with tableControlLosers, so both tables must
            // be assigned before either is set up.
            this.SetupTableControl(tableControlGainers);
            this.SetupTableControl(tableControlLosers);

            // The gainers holder fills the remaining space while the losers holder is docked
            // right; OnResize keeps the losers side at half the panel width.
            panelMainHolder.Controls.Add(panelGainersHolder);
            panelMainHolder.Controls.Add(panelLosersHolder);

            // Each table is added before its header panel, so the Top header docks first and the
            // table fills the space below it.
            panelGainersHolder.Controls.Add(tableControlGainers);
            panelGainersHolder.Controls.Add(panelGainersTop);
            panelGainersTop.Controls.Add(gainersLabel);

            panelLosersHolder.Controls.Add(tableControlLosers);
            panelLosersHolder.Controls.Add(panelLosersTop);
            panelLosersTop.Controls.Add(losersLabel);

            panelGainersTop.Height = panelLosersTop.Height = 30;
            
            topToolStrip = false;

            groupingByMenu = new ToolStripMenuItem();

            groupByExchangeToggle = new ToolStripMenuItem()
            {
                Checked = false
            };
            groupingByMenu.DropDownItems.Add(groupByExchangeToggle);
            groupByExchangeToggle.Click += GroupByExchangeToggle_Click;

            // The same popup menu is also handed to both tables in SetupTableControl, so the
            // group-by item is reachable from either table.
            this.PopupMenu.Items.Add(groupingByMenu);
            this.BuildPopupMenu(true);

        }

        /// <summary>
        /// Stores the range on every change, including the ones FillRanges makes, so that a refill
        /// can reselect it; only a user-driven change rebuilds the tables.
        /// </summary>
        private void RangeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.selectedRange = (rangeComboBox.SelectedItem as ComboItem).value as AlgorithmDataRange?;

            if (this.selectedRangeChanged)
            {
                return;
            }

            lock (tablesLockObject)
            {
                this.UpdateGainersLosersTables();
            }
        }

        /// <summary>
        /// The exchange list itself does not change here; only the checked subset that GetExchanges
        /// reports to FilterTop does.
        /// </summary>
        private void ExchangeComboBox_CheckedValueChanged(object sender, EventArgs e)
        {
            lock (tablesLockObject)
            {
                this.UpdateGainersLosersTables();
            }
        }

        /// <summary>
        /// Rebuilds the range combo from the algorithm's ranges and selects the stored range. For
        /// example, with ranges R1, R2 and a stored R2, R2 is selected; with a stored R3 or no
        /// stored range, R1 is selected. The combo is enabled only when more than one range exists.
        /// </summary>
        private void FillRanges(List<AlgorithmDataRange> availableRanges)
        {
            // Suppresses the rebuild in RangeComboBox_SelectedIndexChanged while items are
            // cleared, added and selected; the flag is reset at the end.
            this.selectedRangeChanged = true;
            rangeComboBox.Items.Clear();
            foreach (var item in availableRanges)
            {
                ComboItem comboItem = new ComboItem(Algorithm2.GetDescription(item), item);
                rangeComboBox.Items.Add(comboItem);
            }

            rangeComboBox.Location = new Point(exchangeComboBox.Location.X + exchangeComboBox.Width + 3, exchangeComboBox.Location.Y);
            rangeComboBox.Visible = true;
            rangeComboBox.Enabled = availableRanges.Count > 1;
            if (this.selectedRange.HasValue)
            {
                // Items are matched by comparing their nullable range value with the stored one,
                // so the stored range is found even though the ComboItem objects are new.
                var item = rangeComboBox.Items.ToArray().FirstOrDefault(i => (i as ComboItem).value as AlgorithmDataRange? == this.selectedRange);

                if (item != null)
                {
                    rangeComboBox.SelectedItem = item;
                }
                else
                {
                    rangeComboBox.SelectedIndex = 0;
                }
            }
            else
            {
                rangeComboBox.SelectedIndex = 0;
            }

            this.selectedRangeChanged = false;
        }

        /// <summary>
        /// Merges the exchanges of the latest message into the exchange selector. Exchanges already
        /// present keep their checked state and are never removed, even when a message no longer
        /// contains them. A new exchange is added checked only if every existing item is checked.
        /// For example, with A and B both checked, an incoming C arrives checked; with only A
        /// checked, C arrives unchecked and its items stay hidden.
        /// </summary>
        private void FillExchanges(List<string> newExchanges)
        {
            // Called from the message-processing path, so it re-enters itself on the combo's UI
            // thread before touching any control.
            if (exchangeComboBox.InvokeRequired)
            {
                exchangeComboBox.Invoke(new Action<List<string>>(this.FillExchanges), newExchanges);
                return;
            }

            // The first fill for an algorithm creates an empty state, which is then kept up to
            // date from the combo below.
            if (!this.selectedExchangesPerAlgo.TryGetValue(this.selectedAlgorithmId, out var selectedState))
            {
                this.selectedExchangesPerAlgo[this.selectedAlgorithmId] = selectedState = new ExchangeState();
            }

            // Restore selected items back
            bool lodded = false; // we loaded something from restore action
            // A selection restored from settings wins over the combo's current values and is
            // consumed here, so it is applied once.
            if (this.loadedExchanges != null)
            {
                exchangeComboBox.Values = this.loadedExchanges;
                this.loadedExchanges = null;

                selectedState.SelectedExchanges = exchangeComboBox.Values;
                selectedState.All = exchangeComboBox.Count == exchangeComboBox.SelectedCount;
                lodded = true;
            }

            List<string> currentExchanges = new();
            bool isAllChecked = true;

            // After an algorithm switch, that algorithm's remembered selection replaces the combo
            // values; its All flag only counts if those values turn out to be null.
            if (this.forceSelectedCheck)
            {
                this.forceSelectedCheck = false;
                isAllChecked = selectedState.All;

                exchangeComboBox.Values = selectedState.SelectedExchanges;
                lodded = true;
            }

            // Exchange names are read from each item's Tag, while GetExchanges filters on Value;
            // BoolValues created below use the same string for both.
            if (exchangeComboBox.Values != null)
            {
                for (int i = 0; i < exchangeComboBox.Values.Count; i++)
                {
                    currentExchanges.Add(exchangeComboBox.Values[i].Tag.ToString());
                }

                isAllChecked = exchangeComboBox.Count == exchangeComboBox.SelectedCount;
            }

            // Sorting both lists lets SequenceEqual treat them as sets. The names from
            // UpdateGainersLoserPanel are already unique, so a differing order alone never forces
            // a rebuild.
            newExchanges.Sort();
            currentExchanges.Sort();

            // The per-algorithm state is refreshed before the early return, so it tracks user
            // edits made to the combo since the last message.
            selectedState.All = exchangeComboBox.Count == exchangeComboBox.SelectedCount;
            selectedState.SelectedExchanges = exchangeComboBox.Values;
            // A restored or forced selection always continues, so the combo is refreshed even when
            // its exchanges match the message.
            if (!lodded && newExchanges.SequenceEqual(currentExchanges))
            {
                //Nothing changed return
                return;
            }

            List<BoolValue> boolValues = new();

            if (exchangeComboBox.Values != null)
            {
                boolValues.AddRange(exchangeComboBox.Values);
            }

            // Only names missing from the combo are appended; entries the message no longer
            // contains stay in the list.
            for (int i = 0; i < newExchanges.Count; i++)
            {
                if (!currentExchanges.Contains(newExchanges[i]))
                {
                    boolValues.Add(new BoolValue(newExchanges[i], isAllChecked, newExchanges[i], null));
                }
            }

            exchangeComboBox.Values = boolValues;
            exchangeComboBox.RefreshButtonText();
            selectedState.All = exchangeComboBox.Count == exchangeComboBox.SelectedCount;
            selectedState.SelectedExchanges = exchangeComboBox.Values;

        }

        /// <summary>
        /// Shared setup for both tables. The empty GainersLosersItem passed to BindTable defines
        /// the columns. Rows are sorted on the change column (index 1). Only the losers table gets
        /// collapsible groups.
        /// </summary>
        private void SetupTableControl(QuickTable table)
        {
            table.Dock = DockStyle.Fill;
            table.HeaderVisible = true;
            table.AllowTotal = false;
            table.AllowTotal = false;
            table.NeedSaveState = false;
            table.DisableEventFiltering = false;
            table.DisplayMode = TableSelectionMode.RowSelect;
            table.SelectionChanged += this.Table_SelectionChanged;
            table.SortColumnIndex = 1;
            table.CollapsibleGroups = table == tableControlLosers;
            table.PopupMenu = this.PopupMenu;
            table.BindTable(new GainersLosersItem(null), this);
        }

        public override string ToString()
        {
            return "NAME_ALGORITHM_GAINERS_LOSERS_LIST_PANEL";
        }

        /// <summary>
        /// Hiding the toolbar also hides panelMain, the strip that holds the three combos.
        /// </summary>
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                this.panelMain.Visible = base.ShowToolBar = value;
            }
        }

        /// <summary>
        /// The losers holder is docked right and gets half the width, leaving the rest to the
        /// gainers side. For example, an 800-pixel panel gives each side 400 pixels. The null check
        /// skips resizes that happen before jbInit has built the tables.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (tableControlLosers != null)
            {
                this.panelLosersHolder.Width = this.Width / 2;
            }
        }

        /// <summary>
        /// FillAlgorithms selects an algorithm, and its change handler subscribes this panel to
        /// that algorithm's messages.
        /// </summary>
        public override void populate()
        {
            base.populate();
            this.FillAlgorithms();
        }

        public override void destroy()
        {
            // Setting the index to -1 fires AlgorithmsCombobox_SelectedIndexChanged, which
            // unsubscribes from the current algorithm and clears both tables without subscribing
            // again. selectedAlgorithmId is left unchanged, so it is still saved.
            algorithmsCombobox.SelectedIndex = -1;
            base.destroy();
        }


        /// <summary>
        /// Drains the pending message under the message lock, then rebuilds under the table lock
        /// with the message lock already released. ProcessMessage is therefore never blocked by a
        /// rebuild. When no new message has arrived, nothing is rebuilt.
        /// </summary>
        public override void RecalculateTotal()
        {
            AlgorithmDataMessage algorithmDataMessage = null;
            var lockObj = this.messageLockObject;
            lock (lockObj)
            {
                if (this.UnprocessedMessagesExist)
                {
                    algorithmDataMessage = this.lastAlgoMessage;
                    this.UnprocessedMessagesExist = false;
                }
            }

            if (algorithmDataMessage != null)
            {
                lockObj = this.tablesLockObject;
                lock (lockObj)
                {
                    this.UpdateGainersLoserPanel(algorithmDataMessage);
                }
            }

            base.RecalculateTotal();
        }

        public override void UpdateSettings(bool showLots)
        {
            // Both tables are redrawn from their existing items; no new message is needed.
            tableControlGainers?.UpdateAllItems(true);
            tableControlLosers?.UpdateAllItems(true);
            base.UpdateSettings(showLots);
        }

        /// <summary>
        /// A detached window starts smaller than the default size. For example, 1000×800 becomes
        /// 700×640, with fractions dropped by the int cast.
        /// </summary>
        protected override Rectangle CorrectDefaultDetachSize(Rectangle r)
        {
            r.Width = (int)(r.Width * 0.7);
            r.Height = (int)(r.Height * 0.8);
            return r;
        }

        /// <summary>
        /// The stock template is applied first and the user's auto layout over it, for both panel
        /// settings and table columns. When either is missing, only the default columns are
        /// refreshed.
        /// </summary>
        public override void ResetToDefaults()
        {
            XmlElement customSettingsCommonXmlElement = TemplateStore.Instance.GetDefaultLayout(ToString()); // the program's (stock) template
            XmlElement customSettingsXmlElement = TemplateStore.Instance.GetAutoLayout(ToString()); // the user's layout over it
            if (customSettingsCommonXmlElement != null && customSettingsXmlElement != null)
            {
                base.SetXmlSettings(customSettingsCommonXmlElement);
                base.SetXmlSettings(customSettingsXmlElement);
                ApplyGainersLosersTablesColumnsLayout(customSettingsCommonXmlElement);
                ApplyGainersLosersTablesColumnsLayout(customSettingsXmlElement);
            }
            else
            {
                //default settings
                tableControlGainers.RefreshColumns(true);
                tableControlLosers.RefreshColumns(true);
            }
        }

        /// <summary>
        /// Expects a gainersTable or losersTable element whose first child is the table's column
        /// XML, as GetXmlSettings writes it. GetElementsByTagName searches all descendants. A
        /// missing element, a missing child or a non-element first child leaves that table's
        /// columns untouched.
        /// </summary>
        private void ApplyGainersLosersTablesColumnsLayout(XmlElement layoutCommon)
        {
            XmlNodeList gainersTableLayoutNodeList = layoutCommon.GetElementsByTagName("gainersTable");
            XmlElement gainersTableLayoutElement;
            if (gainersTableLayoutNodeList != null && gainersTableLayoutNodeList.Count > 0 && gainersTableLayoutNodeList[0].ChildNodes.Count > 0)
            {
                gainersTableLayoutElement = gainersTableLayoutNodeList[0].ChildNodes[0] as XmlElement;
                if (gainersTableLayoutElement != null)
                {
                    tableControlGainers.ReadColumns(gainersTableLayoutElement, false);
                }
            }

            XmlNodeList losersTableLayoutNodeList = layoutCommon.GetElementsByTagName("losersTable");
            if (losersTableLayoutNodeList != null && losersTableLayoutNodeList.Count > 0 && losersTableLayoutNodeList[0].ChildNodes.Count > 0)
            {
                XmlElement losersTableLayoutElement = losersTableLayoutNodeList[0].ChildNodes[0] as XmlElement;
                if (losersTableLayoutElement != null)
                {
                    tableControlLosers.ReadColumns(losersTableLayoutElement, false);
                }
            }
        }

        /// <summary>
        /// Adds one wrapper element per table around its column XML, under the names that
        /// ApplyGainersLosersTablesColumnsLayout looks up.
        /// </summary>
        public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            XmlElement myNode = base.GetXmlSettings(isCommon, allowHidden, isTemplate);

            XmlElement gainersTableXmlElement = myNode.OwnerDocument.CreateElement("gainersTable");
            gainersTableXmlElement.AppendChild(tableControlGainers.BuildXml(isCommon));
            myNode.AppendChild(gainersTableXmlElement);

            XmlElement losersTableXmlElement = myNode.OwnerDocument.CreateElement("losersTable");
            losersTableXmlElement.AppendChild(tableControlLosers.BuildXml(isCommon));
            myNode.AppendChild(losersTableXmlElement);

            return myNode;
        }

        /// <summary>
        /// A null element leaves both the base settings and the columns as they are.
        /// </summary>
        public override void SetXmlSettings(XmlElement element)
        {
            if (element == null)
            {
                return;
            }
            base.SetXmlSettings(element);
            ApplyGainersLosersTablesColumnsLayout(element);
        }

        /// <summary>
        /// Keeps a single selection across both tables and sends the selected instrument to linked
        /// panels. The row's InstrumentID and Exchange are resolved through the instrument cache.
        /// The result is sent only when it differs from the last one sent.
        /// </summary>
        private void Table_SelectionChanged(object sender, EventArgs e)
        {
            QuickTable tableControl = sender as QuickTable;

            // Clearing the other table raises its own SelectionChanged with no selected rows,
            // which this check ignores, so the two handlers do not bounce off each other.
            if (tableControl != null && tableControl.SelectedTableRows.Count > 0)
            {
                if (tableControl == tableControlGainers)
                {
                    tableControlLosers.ClearSelectedItems();
                }
                else
                {
                    tableControlGainers.ClearSelectedItems();
                }

                GainersLosersItem capitalMarketData = tableControl.SelectedTableRows[0].Item as GainersLosersItem;
                if (capitalMarketData != null)
                {
                    // Returning here also skips updating lastInstrumentDescription, so the first
                    // selection after linking is turned on is always sent.
                    if (this.m_linking == SymbolLinkGroup.None)
                    {
                        return;
                    }

                    InstrumentDescription instrumentDescriptionByTradableId = global::Charting.UserSession.Current.GetInstrumentCache().GetBestMatchNonFixedInstrumentByTradableId(capitalMarketData.Tradable.InstrumentID, capitalMarketData.Tradable.Exchange)?.InstrumentDescription;

                    if (this.lastInstrumentDescription == (InstrumentDescription)null || !this.lastInstrumentDescription.Equals(instrumentDescriptionByTradableId))
                    {
                        SymbolLinking_Out(instrumentDescriptionByTradableId);
                    }

                    lastInstrumentDescription = instrumentDescriptionByTradableId;
                }
            }
        }

        /// <summary>
        /// Column index 2 becomes the secondary sort key, which groups rows by that column; -1
        /// removes the grouping. Both tables always get the same setting.
        /// </summary>
        private void GroupByExchangeToggle_Click(object sender, EventArgs e)
        {
            lock (this.tablesLockObject)
            {
                groupByExchangeToggle.Checked = !groupByExchangeToggle.Checked;
                int groupByIndex = groupByExchangeToggle.Checked ? 2 : -1;
                if (tableControlGainers != null)
                {
                    tableControlGainers.SortColumnIndex2 = groupByIndex;
                    tableControlGainers.RebuildGroups(null);
                    tableControlGainers.RequestRepaint();
                }

                if (tableControlLosers != null)
                {
                    tableControlLosers.SortColumnIndex2 = groupByIndex;
                    tableControlLosers.RebuildGroups(null);
                    tableControlLosers.RequestRepaint();
                }
            }
        }
        #region AdditionalProperties
        /// <summary>
        /// The current values are read from the gainers table alone, because callBack always writes
        /// the same value to both tables. The autosize item is placed in the hidden category unless
        /// column autosizing is on.
        /// </summary>
        protected override void AddQuickTableProperties()
        {
            base.AddQuickTableProperties();
            var gridShow = new PropertyItem("property.gridShow", (int)tableControlGainers.CellBorder, 185, "property.appearance")
            {
                ArgAsObject = new object[4]{
                                                      new ComboItem(global::Charting.Localization2.Translate ("property.gridType.none"),3),
                                                      new ComboItem(global::Charting.Localization2.Translate ("property.gridType.all"),2),
                                                      new ComboItem(global::Charting.Localization2.Translate ("property.gridType.vertical"),0),
                                                      new ComboItem(global::Charting.Localization2.Translate ("property.gridType.horisontal"),1)
                                              },
                SortIndex = 0
            };
            this.tableProperties.Add(gridShow);

            gridShow = new PropertyItem("property.autosize", tableControlGainers.IsInteractive, 4, tableControlGainers.AutoSizeColumns ? "property.appearance" : "property.hidden")
            {
                SortIndex = 1
            };
            this.tableProperties.Add(gridShow);
        }

        /// <summary>
        /// Applies grid and interaction settings to both tables at once, then reads the hidden
        /// persisted state. The saved exchanges, algorithm id and range are only stored in fields.
        /// They take effect when FillExchanges, FillAlgorithms or FillRanges next run.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            PropertyItem gridShow = PropertyItem.Find(properties, "property.autosize"); //find by our defined name
            if (gridShow != null)
            {
                tableControlGainers.IsInteractive = tableControlLosers.IsInteractive = (bool)gridShow.Value;
            }

            gridShow = PropertyItem.Find(properties, "property.gridShow"); //find by our defined name
            if (gridShow != null)
            {
                tableControlGainers.CellBorder = tableControlLosers.CellBorder = (CellBorderStyle2)Convert.ToInt32(gridShow.Value);
            }

            gridShow = PropertyItem.Find(properties, "SelectedExchanges");
            if (gridShow != null)
            {
                if (gridShow.Value is string savedJsonData)
                {
                    this.loadedExchanges = SettingsSerializer.Deserialize<List<BoolValue>>(savedJsonData);
                }
            }

            gridShow = PropertyItem.Find(properties, "SelectedExchangesState");
            if (gridShow != null)
            {
                if (gridShow.Value is string savedJsonData)
                {
                    // Replaces the whole per-algorithm map rather than merging it with the current
                    // one.
                    this.selectedExchangesPerAlgo = SettingsSerializer.Deserialize<ConcurrentDictionary<long, ExchangeState>>(savedJsonData);
                }
            }

            gridShow = PropertyItem.Find(properties, "SelectedAlgorithm");
            if (gridShow != null)
            {
                // The algorithm id is accepted only as a string that parses to a long; any other
                // value keeps the current id.
                if (gridShow.Value is string savedJsonData)
                {
                    if (long.TryParse(savedJsonData, out var val))
                    {
                        this.selectedAlgorithmId = val;
                    }
                }
            }

            gridShow = PropertyItem.Find(properties, "SelectedRange");
            if (gridShow != null)
            {
                if (gridShow.Value is string savedJsonData)
                {
                    this.selectedRange = SettingsSerializer.Deserialize<AlgorithmDataRange?>(savedJsonData);
                }
            }

            tableControlGainers.RequestRepaint();
            tableControlLosers.RequestRepaint();
        }


        /// <summary>
        /// Offers one color pair per table, taken from column 0, which is the column that
        /// ThemeChanged and CallbackColorProperties color.
        /// </summary>
        public override ArrayList ColorProperties
        {
            get
            {
                ArrayList arrayList = new ArrayList();
                PropertyItem property;
                ColorPair colorOption;
                int order = -10; // make it less than default so it will be first after default 

                Color fontColor = tableControlGainers.tableColumns[0].ForeColor;
                colorOption = new ColorPair(tableControlGainers.tableColumns[0].BackColor, fontColor);
                property = new PropertyItem("Externalpanels.GainersLosersList.Property.GainersColor", colorOption, 183, "property.colors_param");
                property.SortIndex = order++;
                arrayList.Add(property);

                fontColor = tableControlLosers.tableColumns[0].ForeColor;
                colorOption = new ColorPair(tableControlLosers.tableColumns[0].BackColor, fontColor);
                property = new PropertyItem("Externalpanels.GainersLosersList.Property.LosersColor", colorOption, 183, "property.colors_param");
                property.SortIndex = order;
                arrayList.Add(property);

                return arrayList;
            }
        }

        /// <summary>
        /// FirstColor becomes column 0's background and SecondColor its text color, the same order
        /// in which ColorProperties builds each pair.
        /// </summary>
        public override void CallbackColorProperties(ArrayList properties)
        {
            PropertyItem property = PropertyItem.Find(properties, "Externalpanels.GainersLosersList.Property.GainersColor");
            if (property != null && property.Value is ColorPair)
            {
                ColorPair colorOption = (ColorPair)property.Value;
                tableControlGainers.tableColumns[0].BackColor = colorOption.FirstColor;
                tableControlGainers.tableColumns[0].ForeColor = colorOption.SecondColor;
            }
            property = PropertyItem.Find(properties, "Externalpanels.GainersLosersList.Property.LosersColor");
            if (property != null && property.Value is ColorPair)
            {
                ColorPair colorOption = (ColorPair)property.Value;
                tableControlLosers.tableColumns[0].BackColor = colorOption.FirstColor;
                tableControlLosers.tableColumns[0].ForeColor = colorOption.SecondColor;
            }
        }

        /// <summary>
        /// Adds the per-algorithm exchange map, the algorithm id and the range as hidden properties
        /// for callBack to read back. The single SelectedExchanges value that callBack also accepts
        /// is not written here.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList arrayList = base.Properties;

                PropertyItem property = new PropertyItem("SelectedExchangesState", SettingsSerializer.Serialize(selectedExchangesPerAlgo), 3, "property.hidden");
                arrayList.Add(property);

                property = new PropertyItem("SelectedAlgorithm", this.selectedAlgorithmId, 3, "property.hidden");
                arrayList.Add(property);

                property = new PropertyItem("SelectedRange", SettingsSerializer.Serialize(this.selectedRange), 3, "property.hidden");
                arrayList.Add(property);

                return arrayList;
            }
            set { base.Properties = value; }
        }
        #endregion

        /// <summary>
        /// The null checks allow this to run before jbInit has created the controls. It sets the
        /// waiting text and the headers of columns 0 and 1 of each table, then refreshes the
        /// exchange button text for the new wording.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            
            if (tableControlGainers != null)
            {
                tableControlGainers.EmptyText = global::Charting.Localization2.Translate("general.WaitingForData");
                tableControlGainers.tableColumns[0].HeaderText = global::Charting.Localization2.Translate("Externalpanels.GainersLosersList.Item.GainersSymbols.descr");
                tableControlGainers.tableColumns[1].HeaderText = global::Charting.Localization2.Translate("Externalpanels.GainersLosersList.Item.ChangeGainers.descr");
            }

            if (tableControlLosers != null)
            {
                tableControlLosers.EmptyText = global::Charting.Localization2.Translate("general.WaitingForData");
                tableControlLosers.tableColumns[0].HeaderText = global::Charting.Localization2.Translate("Externalpanels.GainersLosersList.Item.LosersSymbols.descr");
                tableControlLosers.tableColumns[1].HeaderText = global::Charting.Localization2.Translate("Externalpanels.GainersLosersList.Item.ChangeLosers.descr");
            }
            if (this.groupingByMenu != null)
            {
                groupingByMenu.Text = global::Charting.Localization2.Translate("panel.menu.GroupBy");
            }
            if (this.groupByExchangeToggle != null)
            {
                groupByExchangeToggle.Text = global::Charting.Localization2.Translate("AdditionalProperty.Exchange");
            }

            if (this.exchangeComboBox != null)
            {
                exchangeComboBox.AllItemsText = global::Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.All exchanges");

                exchangeComboBox.NoItemsText = global::Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.No exchanges");
                exchangeComboBox.ItemsCheckedText = global::Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.exchanges");

                exchangeComboBox.RefreshButtonText();
            }

            if (gainersLabel != null)
            {
                gainersLabel.Text = global::Charting.Localization2.Translate("Externalpanels.GainersLosersList.Item.GainersSymbols");
            }

            if (losersLabel != null)
            {
                losersLabel.Text = global::Charting.Localization2.Translate("Externalpanels.GainersLosersList.Item.LosersSymbols");
            }
        }

        /// <summary>
        /// Column 0 of each table takes the theme's up or down color as its background. A theme
        /// change therefore overrides colors set through CallbackColorProperties.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            if (tableControlGainers != null)
            {
                tableControlGainers.ThemeChanged();
                tableControlGainers.tableColumns[0].BackColor = AppContext2.Instance.ThemeColors.Colors.TableValueUpForeColor;
            }

            if (tableControlLosers != null)
            {
                tableControlLosers.ThemeChanged();
                tableControlLosers.tableColumns[0].BackColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
            }

            if (panelGainersTop != null)
            {
                panelGainersTop.BorderColor = AppContext2.Instance.ThemeColors.Colors.GainersLosersPanel_PanelBorderColor;
            }

            if (gainersLabel != null)
            {
                gainersLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderForeColor;
                gainersLabel.CustomBackColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderBackColor;
            }

            if (panelLosersTop != null)
            {
                panelLosersTop.BorderColor = AppContext2.Instance.ThemeColors.Colors.GainersLosersPanel_PanelBorderColor;
            }

            if (losersLabel != null)
            {
                losersLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderForeColor;
                losersLabel.CustomBackColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderBackColor;
            }

            if (panelGainersHolder != null)
            {
                this.panelGainersHolder.TopBorder.SetColor(AppContext2.Instance.ThemeColors.Colors.GainersLosersPanel_PanelSeparatorColor);
            }
        }

        /// <summary>
        /// Does no UI work, so any thread can call it. Messages of other types are ignored, and a
        /// list message simply replaces any one still waiting.
        /// </summary>
        public void ProcessMessage(AlgorithmMessage message)
        {
            if (message is AlgorithmDataMessage algorithmDataMessage)
            {
                lock (this.messageLockObject)
                {
                    this.lastAlgoMessage = algorithmDataMessage;
                    this.UnprocessedMessagesExist = true;
                }
            }
        }

        /// <summary>
        /// Splits the message legs that pass CanShowItem into gainers (Winning mode) and losers
        /// (any other mode), collecting each shown leg's market once. For example, legs X (Winning,
        /// market A), Y (Losing, market B) and Z (not entitled) give gainers [X], losers [Y] and
        /// exchanges [A, B].
        /// </summary>
        private void UpdateGainersLoserPanel(AlgorithmDataMessage gainersLosersMessage)
        {
            List<GainersLosersData> gainers = new List<GainersLosersData>();
            List<GainersLosersData> losers = new List<GainersLosersData>();
            List<string> exchanges = new List<string>();
            foreach (GainersLosersData item in gainersLosersMessage.Legs)
            {
                if (!CanShowItem(item))
                {
                    continue;
                }

                if (!exchanges.Contains(item.Market))
                {
                    exchanges.Add(item.Market);
                }

                if (item.GainersLosersMode == Behavior.Winning)
                {
                    gainers.Add(item);
                }
                else
                {
                    losers.Add(item);
                }
            }

            this.gainers = gainers;
            this.losers = losers;
            this.topCount = gainersLosersMessage.SortOrder;
            // The exchange combo is updated before the tables so that GetExchanges already
            // includes any exchanges added from this message.
            this.FillExchanges(exchanges);
            this.UpdateGainersLosersTables();
        }

        /// <summary>
        /// Rebuilds both tables from the stored lists. The selection, group expand state and scroll
        /// value are captured from each table first and restored to the same table afterwards. The
        /// variables are paired by argument position, whatever their names say.
        /// </summary>
        private void UpdateGainersLosersTables()
        {
            string selectedItemLosser = this.GetSelectedItemName(tableControlGainers);
            string selectedItemGainers = this.GetSelectedItemName(tableControlLosers);

            // This value is passed unchanged to ScrollToPosition once the rows have been rebuilt.
            int prevScrollLossers = tableControlGainers.GetBorderWidth();
            int prevScrollGainers = tableControlLosers.GetBorderWidth();

            Dictionary<string, bool> prevExpandCollapseStateLosers = GetExpandCollapseState(tableControlGainers);
            Dictionary<string, bool> prevExpandCollapseStateGainers = GetExpandCollapseState(tableControlLosers);

            tableControlGainers.ResetRows();
            tableControlLosers.ResetRows();
            // When topCount has a value and no exchange is checked, GetExchanges returns an empty
            // list and both tables come out empty.
            List<GainersLosersData> showGainers = this.FilterTop(Behavior.Winning, this.topCount, this.gainers, this.GetExchanges());
            List<GainersLosersData> showLosers = this.FilterTop(Behavior.Losing, this.topCount, this.losers, this.GetExchanges());
            foreach (GainersLosersData gainer in showGainers)
            {
                tableControlGainers.GetOrCreateRow(new GainersLosersItem(gainer));
            }

            foreach (GainersLosersData loser in showLosers)
            {
                tableControlLosers.GetOrCreateRow(new GainersLosersItem(loser));
            }

            ApplyPrevTableState(tableControlGainers, prevExpandCollapseStateLosers, selectedItemLosser, prevScrollLossers);
            ApplyPrevTableState(tableControlLosers, prevExpandCollapseStateGainers, selectedItemGainers, prevScrollGainers);
        }

        /// <summary>
        /// Groups are rebuilt and the rows sorted before expand state and selection are restored,
        /// because ApplyExpandCollapseState finds group rows by GroupKey and ApplySelectedItem only
        /// picks visible rows.
        /// </summary>
        private void ApplyPrevTableState(QuickTable table, Dictionary<string, bool> expandCollapseState, string lastSelectedItem, int lastScrollPosition)
        {
            table.RebuildGroups(null);
            table.SortRowsAsync(null);
            table.ProcessUpdates();

            this.ApplyExpandCollapseState(table, expandCollapseState);
            this.ApplySelectedItem(table, lastSelectedItem);

            table.ScrollToPosition(lastScrollPosition);

            table.RequestRepaint();
        }

        /// <summary>
        /// Only groups whose key was seen before the rebuild are expanded or collapsed; new groups
        /// keep the table's default state.
        /// </summary>
        private void ApplyExpandCollapseState(QuickTable table, Dictionary<string,bool> expandCollapseState)
        {
            if (expandCollapseState == null || expandCollapseState.Count == 0)
            {
                return;
            }
            for (int i = 0; i < table.Rows.Count; i++)
            {
                GroupRow row = table.Rows[i] as GroupRow;
                if (row != null && expandCollapseState.TryGetValue(row.GroupKey, out bool myValue))
                {
                    if (myValue)
                    {
                        table.Rows[i].Expand();
                    } else
                    {
                        table.Rows[i].Collapse();
                    }
                }
            }
        }

        /// <summary>
        /// Selects the first visible row whose instrument description equals the saved one. A row
        /// inside a collapsed group, or one that dropped out of the top list, is not reselected.
        /// </summary>
        private void ApplySelectedItem(QuickTable table, string instrumentName)
        {
            if (instrumentName == null)
            {
                return;
            }
            foreach (TableRow item  in table.Rows)
            {
                GainersLosersItem dataItem = item.Item as GainersLosersItem;
                if (dataItem != null && instrumentName.Equals(dataItem.Tradable.InstrumentDescription) &&  item.Visible)
                {
                    table.SelectItem(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the instrument description of the first selected row only, or null when nothing
        /// is selected or the row holds another item type.
        /// </summary>
        private string GetSelectedItemName(QuickTable table)
        {
            if (table.SelectedTableRows.Count > 0)
            {
                GainersLosersItem capitalMarketData = table.SelectedTableRows[0].Item as GainersLosersItem;
                if (capitalMarketData != null)
                {
                    return capitalMarketData.Tradable.InstrumentDescription;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the Value of each checked item; FilterTop compares these strings with
        /// item.Market.
        /// </summary>
        private List<string> GetExchanges()
        {
            if (exchangeComboBox?.Values == null)
            {
                return new List<string>();
            }
            return exchangeComboBox.Values.Where(value => value.Checked).Select(value => value.Value.ToString()).ToList();
        }

        /// <summary>
        /// Records IsExpanded for each group row by GroupKey, so the state survives ResetRows and
        /// can be restored afterwards.
        /// </summary>
        private Dictionary<string, bool> GetExpandCollapseState(QuickTable table)
        {
            Dictionary<string, bool> result = new Dictionary<string, bool>();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                GroupRow row = table.Rows[i] as GroupRow;
                if (row != null)
                {
                    result.Add(row.GroupKey, row.IsExpanded);
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps items whose market is checked and whose range, if they have one, equals the range
        /// selected in the combo. Gainers are sorted by Threshold descending and losers ascending,
        /// with Market breaking ties, and the first top items are kept. For example, with top 2 and
        /// gainers 9 (C), 5 (B) and 9 (A), the result is 9 (A), 9 (C).
        /// </summary>
        private List<GainersLosersData> FilterTop(Behavior behavior, int? top, List<GainersLosersData> items, List<string> exchanges)
        {
            // A null top bypasses every filter, including exchange and range, and returns the list
            // as it is.
            if (items == null || !top.HasValue)
            {
                return items ?? new List<GainersLosersData>();
            }

            // The range is read from the combo, not from selectedRange. When the combo has no
            // selection this is null, and every item that carries a range is dropped.
            AlgorithmDataRange? selectedRange = (rangeComboBox.SelectedItem as ComboItem)?.value as AlgorithmDataRange?;

            IEnumerable<GainersLosersData> filteredData = items.Where(item =>
            {
                if (exchanges.Contains(item.Market))
                {
                    if (item.DataRange.HasValue)
                    {
                        return item.DataRange == selectedRange;
                    }
                    return true;
                }
                return false;
            });

            if (behavior == Behavior.Winning)
            {
                filteredData = filteredData.OrderByDescending(item => item.Threshold).ThenBy(item => item.Market);
            } else
            {
                filteredData = filteredData.OrderBy(item => item.Threshold).ThenBy(item => item.Market);
            }

            return filteredData.Take(top.Value).ToList();
        }

        /// <summary>
        /// Allow only item that have at data they need
        /// </summary>
        private bool CanShowItem(GainersLosersData gainerLoserData)
        {
            // The record's instrument id, instrument group (type) and market data exchange, as the
            // user's product entitlements match them, while filtering and grouping use item.Market.
            var instrumentDescriptionsCache = global::Charting.UserSession.Current.DCache.TradeRiskCache;
            string instrumentId = gainerLoserData.Interval.ToString();
            int instrumentGroupId = gainerLoserData.Limit;
            string exchange = gainerLoserData.Category;
            // A delayed item is shown only if the user is entitled to the instrument's delayed data
            // and not to its live data. A live item needs the live data.
            if (gainerLoserData.IsEnabled)
            {
                return !instrumentDescriptionsCache.IsInstrumentAllowed(false, instrumentId, instrumentGroupId, exchange) && instrumentDescriptionsCache.IsInstrumentAllowed(true, instrumentId, instrumentGroupId, exchange);
            }
            return instrumentDescriptionsCache.IsInstrumentAllowed(false, instrumentId, instrumentGroupId, exchange);
        }

        /// <summary>
        /// Lists the Gainers and GainersMultiRange algorithms together, sorted by name, and selects
        /// the saved id or else the first entry. Resetting the index first fires the change
        /// handler, which unsubscribes and clears the tables before the list is refilled. The
        /// algorithm combo is shown only when there is a choice; otherwise the exchange combo moves
        /// to the origin.
        /// </summary>
        private void FillAlgorithms()
        {
            algorithmsCombobox.SelectedIndex = -1;
            algorithmsCombobox.Items.Clear();
            int selectedIndex = 0;
            // Without a Core there is no cache, so the combo stays empty and nothing is
            // subscribed.
            AlgorithmCache algorithmsCache = (this.Core == null ? null : global::Charting.UserSession.Current)?.DCache?.marketDepthCache;
            if (algorithmsCache != null)
            {
                List<Algorithm2> instances = algorithmsCache.GetAlgorithmsByType(AlgorithmType.Gainers);
                instances.AddRange(algorithmsCache.GetAlgorithmsByType(AlgorithmType.GainersMultiRange));
                instances.Sort((x, y) => x.GetAlgorithmName().CompareTo(y.GetAlgorithmName()));
                foreach (Algorithm2 nextInstance in instances)
                {
                    ComboItem newItem = new ComboItem(nextInstance.GetAlgorithmName(), nextInstance.Id);
                    algorithmsCombobox.Items.Add(newItem);
                    if (nextInstance.Id == this.selectedAlgorithmId)
                    {
                        selectedIndex = algorithmsCombobox.Items.IndexOf(newItem);
                    }
                }
            }
            if (algorithmsCombobox.Items.Count > 1)
            {
                exchangeComboBox.Location = new Point(algorithmsCombobox.Location.X + algorithmsCombobox.Width + 3, algorithmsCombobox.Location.Y);
                algorithmsCombobox.Visible = true;
            }
            else
            {
                algorithmsCombobox.Visible = false;
                exchangeComboBox.Location = new Point(0, 0);
            }
            // Selecting an entry fires AlgorithmsCombobox_SelectedIndexChanged, which subscribes
            // to that algorithm; index 0 is used when the saved id is not in the list.
            if (algorithmsCombobox.Items.Count > 0)
            {
                algorithmsCombobox.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Unsubscribes from the previous algorithm and clears both tables. For a selected entry,
        /// it then subscribes to the new id and shows the range combo only for multi-range
        /// algorithms. It sets forceSelectedCheck so that the first message for the new algorithm
        /// restores its exchange selection.
        /// </summary>
        private void AlgorithmsCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            AlgorithmCache algorithmsCache = (this.Core == null ? null : global::Charting.UserSession.Current)?.DCache?.marketDepthCache;
            if (this.selectedAlgorithmId != -1)
            {
                algorithmsCache?.Unsubscribe(this, this.selectedAlgorithmId);
            }

            //Clear tables
            tableControlGainers.ResetRows();
            tableControlLosers.ResetRows();

            if (this.algorithmsCombobox.SelectedIndex != -1)
            {
                // The id is stored before subscribing, so the next unsubscribe and the
                // per-algorithm exchange lookup use the new id.
                this.selectedAlgorithmId = algorithmsCombobox.GetSelectedIdFromComboBox<long>();

                Algorithm2 algorithmInstance = algorithmsCache?.GetAlgorithm(this.selectedAlgorithmId);

                if (algorithmInstance != null && algorithmInstance.GetAlgorithmType() == AlgorithmType.GainersMultiRange)
                {
                    this.FillRanges(algorithmInstance.GetDataRanges());
                } else
                {
                    rangeComboBox.Visible = false;
                }

                algorithmsCache?.Subscribe(this, this.selectedAlgorithmId);
                this.forceSelectedCheck = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// TopLevel false and no border let this form be hosted as a child control inside another
        /// container.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.TopLevel = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "GainersLosersListPanel";
            this.Text = "GainersLosersListPanel";
            this.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
