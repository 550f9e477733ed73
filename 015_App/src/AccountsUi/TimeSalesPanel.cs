/*
 * Shows a time-and-sales table for one instrument, or for every market-depth instrument in the
 * all-symbols mode. Listener callbacks enter through newQuote, which only pushes each message onto
 * a queue. ProcessMessage then sends trade messages to AddTrade and quote messages to SetQuote.
 * SetQuote records the latest bid and ask, and ClassifyTrade uses them to pick each trade row's
 * category and colours. A history request runs ProcessHistory on a pool thread and feeds the
 * returned trades through the same AddTrade. Live trades that arrive during that load are held in
 * messagesMock until FinishLoading drains them. Settings and colours are exchanged as DynProperty
 * lists through Properties/callBack and ColorProperties/CallbackColorProperties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Runtime.Script.Settings;
using AccountLookup;
using AccountsPanel;
using Alerts;
using AppSettings;
using Calendar;
using CoreTypes;
using HotKeys;
using InstrumentFilters;
using IOrderEntryView;
using Localization;
using Messaging;
using PanelEnums;
using Panels;
using QuickTables;
using Scripting;
using WidgetKit;

namespace AccountsUi
{
    [ControlName("TimeSalesPanel")]
    public class TimeSalesPanel : ApplicationPanel
    {
        /// <summary>
        /// Default row time format, with whole seconds only; the constructor starts with it, and
        /// the Properties combo offers it as one of two choices.
        /// </summary>
        private static readonly string AGREGATED_TIME_FORMAT = "HH:mm:ss";
        /// <summary>
        /// Alternative time format that adds milliseconds; callBack copies whichever format is
        /// chosen into every existing row.
        /// </summary>
        private static readonly string CUSTOM_TIME_FORMAT = "HH:mm:ss:fff";

        /// <summary>
        /// Set in the constructor from whether a localizer key is hidden. It decides whether PRINT
        /// events are subscribed next to QUOTE, whether the ask/bid menu item is visible, and
        /// whether callBack reads the ask/bid property.
        /// </summary>
        private bool _IsQuoteLevel1;
        /// <summary>
        /// Right-anchored holder inside the lookup strip; the ShowToolBar setter moves the search
        /// control into it or takes it out.
        /// </summary>
        private Panel inputPanel;
        private string time_format;
        /// <summary>
        /// Overlay inside the table that holds lbNoDataNotify; it is hidden by default and shown by
        /// InfoPanelVisibilityAndSetText.
        /// </summary>
        private Panel searchPanel;
        private AdvancedLabel lbNoDataNotify;
        /// <summary>
        /// True at construction. The public LoadInstrument sets it to false directly, and from then
        /// on ProcessMessage filters live messages and ClassifyTrade ignores bid/ask.
        /// </summary>
        private bool m_RealTime;
        /// <summary>
        /// Backs ShowAskBidInfo. When true, SetQuote adds a quote row per changed quote and the
        /// bid/ask columns are shown.
        /// </summary>
        private bool m_IsQuoteMode;
        /// <summary>
        /// All-symbols mode: the panel listens to every market-depth instrument in _MdSymbols
        /// instead of one m_mTableInstrument.
        /// </summary>
        private bool m_IsShowMDMode;
        /// <summary>
        /// Symbol name restored by callBack from the hidden "symbol" property; PopulateSymbols
        /// looks it up and then clears it.
        /// </summary>
        private string m_symName;
        /// <summary>
        /// Set by each AddTrade call and cleared by SetQuote, so the first quote after a trade adds
        /// a row even when it equals the previous quote.
        /// </summary>
        private bool columnsPropertiesLoaded;
        /// <summary>
        /// When true, AddTrade merges a trade into the top row if CanAggregate accepts it; toggling
        /// it changes only later trades.
        /// </summary>
        private bool isAggregated;
        /// <summary>
        /// Descriptions subscribed in all-symbols mode; UninitializePanel unsubscribes each one and
        /// empties the list.
        /// </summary>
        private List<InstrumentDescription> _MdSymbols;
        /// <summary>
        /// Hosting panel, if any; ParentGridInnerPanel defers to it, and destroy drops the
        /// reference.
        /// </summary>
        private ApplicationPanel m_ParentPanel;
        /// <summary>
        /// Strip docked at the top that holds the symbol lookup and inputPanel; its Height and
        /// Visible follow the toolbar and real-time state.
        /// </summary>
        private AdvancedPanel _SecurityListControlParent;
        private AdvancedSymbolLookup _SecurityListControl;
        private bool m_IsShowSpecialToolBar;
        /// <summary>
        /// Set when the toolbar was shown only because the lookup got keyboard focus; losing focus
        /// or choosing a symbol hides it again and clears the flag.
        /// </summary>
        private bool tempNeedToHideTooltip;
        /// <summary>
        /// Backs LotsMode: General follows the application-wide lots setting, Lots forces lots,
        /// RealSize forces real sizes.
        /// </summary>
        private LotsMode sechduleLotSizeType;
        /// <summary>
        /// Decimal places used when isRoundedLots is on; it is copied into each new row and used in
        /// SetQuote's size strings.
        /// </summary>
        private int lotPrecision;
        private bool isRoundedLots;
        /// <summary>
        /// Last bid, ask and sizes seen by SetQuote. They are kept even when quote rows are off, so
        /// ClassifyTradeForPanel can still place trades against the spread.
        /// </summary>
        private double prevAsk;
        private double prevBid;
        private double prevAskSize;
        private double prevBidSize;
        /// <summary>
        /// Text colours per trade category, loaded from the theme and overridable through
        /// CallbackColorProperties; GetThemeColorsForAgressorFlag pairs each with its background
        /// below.
        /// </summary>
        private Color tsMidLoBrush;
        private Color tsMidHiBrush;
        private Color tsBidLoBrush;
        private Color tsBidBrush;
        private Color tsAskHiBrush;
        private Color tsAskBrush;
        private Color tsQuoteBrush;
        /// <summary>
        /// Background colours matching the text colours above, in the same order of categories.
        /// </summary>
        private Color tsMidLoBrushBak;
        private Color tsMidHiBrushBak;
        private Color tsBidLoBrushBak;
        private Color tsBidBrushBak;
        private Color tsAskHiBrushBak;
        private Color tsAskBrushBak;
        private Color tsQuoteBrushBak;
        /// <summary>
        /// Scratch copy of the quote used by ClassifyTradeForPanel; it is zeroed in all-symbols
        /// mode.
        /// </summary>
        private double currentBid;
        private double currentAsk;
        /// <summary>
        /// Running row id: its string becomes each new row's id, and it is raised with Interlocked
        /// because rows are added from both the history worker and the queue processor.
        /// </summary>
        private int countRequestIndex;
        /// <summary>
        /// Context-menu items built in jbInit; preparePopup syncs their Checked and Visible state
        /// before the menu opens.
        /// </summary>
        private ToolStripMenuItem toolStripShowAskBidInfo;
        private ToolStripMenuItem toolStripAggregation;
        private ToolStripMenuItem mmClearTable;
        private ToolStripMenuItem toolStripShowScroll;
        /// <summary>
        /// Instrument currently shown and subscribed; getInstrument returns it, and it can lag
        /// behind the lookup's selection while an async selection is pending.
        /// </summary>
        private Instrument2 m_mTableInstrument;
        /// <summary>
        /// Set when the panel is embedded in a chart. In that mode the lookup, the overlay and the
        /// menu items are hidden, and live trades are buffered during loads.
        /// </summary>
        private bool _IsIntegratedChart;
        /// <summary>
        /// "Show only different counterparties" setting. When on, AddTrade skips trades without an
        /// exchange whose buyer and seller sources are equal.
        /// </summary>
        private bool _SeparatedSourceMode;
        private string StrDataNotFound;
        private string StrLoading;
        /// <summary>
        /// Backs IsSeparatedSourceMode; it selects the buyer/seller source columns over the
        /// exchange column and tightens CanAggregate.
        /// </summary>
        private bool m_IsSeparatedSourceMode;
        /// <summary>
        /// Live trades held back while a history load runs in the chart mode. It also serves as the
        /// lock that keeps ProcessMessage and ProcessCachedTrades from interleaving rows.
        /// </summary>
        private Queue<Quote3Message> messagesMock;
        private Type[] allowedDropTypes;
        /// <summary>
        /// Built by the public LoadInstrument. In history mode only live messages inside the
        /// requested range that pass the broker filter get through, and while it is null every
        /// message is dropped.
        /// </summary>
        private Func<QuoteMessage, bool> _tradeFilter;
        /// <summary>
        /// Thread returned for the queued ProcessHistory job; a non-null value is what IsLoading
        /// reports.
        /// </summary>
        private Thread _RequestTradesHistory;
        /// <summary>
        /// Previous Quote1Message seen in the chart's INDIVIDUAL mode; its Bid is handed to
        /// GetQuote3Message when the next quote is turned into a trade.
        /// </summary>
        private Quote1Message lastPrint;
        /// <summary>
        /// Queue that decouples listener callbacks from table work; its Process event calls
        /// ProcessMessage for each pushed message.
        /// </summary>
        private SimpleMessageQueue<QuoteMessage> _MessageQueue;

        /// <summary>
        /// Этот Евент произойдет когда Всё, действительно ВСЁ загрузится в окно, даже данные с сервера. (Независимо от того, куда грузим)
        /// </summary>
        public event EventHandler DataLoadFinished;
        /// <summary>
        /// Raised at the end of FinishLoading, whether the history load finished or was aborted.
        /// </summary>
        private void FireDataLoadFinish()
        {
            // Reads the field once, so a handler removed between the check and the call still
            // raises the event on the copy taken here.
            if (DataLoadFinished != null)
                this.DataLoadFinished(this, EventArgs.Empty);
        }

        private bool _RealTime
        {
            get
            {
                return m_RealTime;
            }
            set
            {
                // Puts the table into loading mode before the lookup strip is resized and the row
                // limit changes.
                SelectionState.SetLoadingMode();
                m_RealTime = value;
                // History mode makes the lookup strip taller (52 instead of 26) and raises the row
                // cap from 100 to 100000, so a whole range fits. The public LoadInstrument writes
                // m_RealTime directly, so these steps do not run on that path.
                if (!m_RealTime)
                {
                    _SecurityListControlParent.Height = 52;
                }
                else
                {
                    _SecurityListControlParent.Height = 26;
                }
                SelectionState.MaxRows = m_RealTime ? 100 : 100000;
            }
        }

        public bool ShowAskBidInfo
        {
            get
            {
                return m_IsQuoteMode;
            }
            set
            {
                m_IsQuoteMode = value;
                // Turning the info off also deletes the quote rows already in the table, through
                // UninitializeQuote, before the columns are hidden.
                if (!value)
                {
                    UninitializeQuote();
                }

                RefreshColumnVisibility();
            }
        }

        [Obsolete("Не использовать, старый хлам")]
        public bool IsTimeSalesMode
        {
            get
            {
                return m_IsShowMDMode;
            }
            set
            {
                m_IsShowMDMode = value;
                // Entering the mode drops the single-instrument subscription, subscribes every
                // market-depth instrument and renames the panel; leaving it unsubscribes them all.
                if (m_IsShowMDMode)
                {
                    if (m_mTableInstrument != null)
                    {
                        UnsubscribeFromThisInstrument();
                        m_mTableInstrument = null;
                    }
                    InitializePanel();
                    this.VisName = Localizer.GetString("panel.timeSales");
                }
                else
                {
                    UninitializePanel();
                }

                if (m_IsShowMDMode)
                {
                    // Chained assignment: the ShowAskBidInfo setter runs first and removes quote
                    // rows, then isAggregated becomes false, since neither applies across many
                    // instruments.
                    isAggregated = ShowAskBidInfo = false;
                }

                // The menu items stay disabled for as long as the mode is on, matching the
                // disabled DynProperty entries in Properties.
                if (toolStripShowAskBidInfo != null)
                    toolStripShowAskBidInfo.Enabled = !m_IsShowMDMode;

                if (toolStripAggregation != null)
                    toolStripAggregation.Enabled = !m_IsShowMDMode;
            }
        }

        /// <summary>
        /// Reads the lookup's current choice, which may differ from m_mTableInstrument until
        /// symbolsLookup_SelectedItemsChange has run.
        /// </summary>
        public Instrument2 SelectedInstrument
        {
            get { return _SecurityListControl.SelectedInstrument; }
        }

        /// <summary>
        /// Subscribes QUOTE on every market-depth instrument and records each description, so
        /// UninitializePanel can later unsubscribe them by description.
        /// </summary>
        private void InitializePanel()
        {
            List<Instrument2> list = FeatureFlags.FunctionAccess.getInstrumentStorage().GetInstruments(InstrumentTypeFilter.MarketDepth);
            for (int i = 0; i < list.Count; i++)
            {
                // The null-conditional skips the subscription for a null entry in the storage
                // list.
                list[i]?.SubscribeListener(this, QuoteEvent.QUOTE);
                _MdSymbols.Add(list[i]?.InstrumentDescription);
            }
        }

        /// <summary>
        /// Unsubscribes through FunctionAccess by description rather than through the instrument
        /// objects, then empties the list so a later InitializePanel starts fresh.
        /// </summary>
        private void UninitializePanel()
        {
            for (int j = 0; j < _MdSymbols.Count; j++)
            {
                AppContext2.AppContext.CurrentUser().FunctionAccess.UnsubscribeListener(_MdSymbols[j], this, QuoteEvent.QUOTE);
            }
            _MdSymbols.Clear();
        }

        public ApplicationPanel ParentPanel
        {
            get
            {
                return m_ParentPanel;
            }
            set
            {
                m_ParentPanel = value;
            }
        }

        /// <summary>
        /// An embedded panel reports its host's grid panel, so layout code sees the host's grid
        /// instead of its own.
        /// </summary>
        public override GridPanel ParentGridInnerPanel
        {
            get
            {
                if (m_ParentPanel != null)
                    return m_ParentPanel.ParentGridInnerPanel;
                else
                    return base.ParentGridInnerPanel;
            }
        }

        public bool IsToolBarVisible
        {
            get
            {
                return m_IsShowSpecialToolBar;
            }
            set
            {
                // Without the special toolbar the first column is hidden and the Find/Manager
                // shortcut hints are blanked by ProcessHotkeysMenu.
                m_IsShowSpecialToolBar = value;
                ShowToolBar = m_IsShowSpecialToolBar;
                SelectionState.tableColumns[0].Hidden = !m_IsShowSpecialToolBar;
                SelectionState.AutoSizeColumns();
                ProcessHotkeysMenu();
            }
        }

        /// <summary>
        /// Основной настроечный параметр для отображения/скрытия контрола выбоора символа.
        /// </summary>
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                // Sets the base flag and the strip's visibility together, then attaches the search
                // control to inputPanel only while the toolbar is shown.
                _SecurityListControlParent.Visible = base.ShowToolBar = value;
                SetUpSearchControl(null, ShowToolBar ? inputPanel : null, false);
            }
        }

        /// <summary>
        /// Reloads every trade-category colour pair and the table colours from the current palette,
        /// then recolours the rows already present.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            var theme = ThemeManager.Current2().ThemePalette;

            tsMidLoBrush = theme.TS_cMIDLO;
            tsMidHiBrush = theme.TS_cMIDHI;
            tsBidLoBrush = theme.TS_cBIDLO;
            tsBidBrush = theme.TS_cBID;
            tsAskHiBrush = theme.TS_cASKHI;
            tsAskBrush = theme.TS_cASK;
            tsQuoteBrush = theme.TS_cQUOTE;

            tsAskHiBrushBak = theme.TS_cASKHIbackground;
            tsAskBrushBak = theme.TS_cASKbackground;
            tsBidBrushBak = theme.TS_cBIDbackground;
            tsBidLoBrushBak = theme.TS_cBIDLObackground;
            tsMidLoBrushBak = theme.TS_cMIDLObackground;
            tsQuoteBrushBak = theme.TS_cQUOTEbackground;

            if (SelectionState != null)
            {
                // A chart-embedded table keeps the background it was given instead of the
                // palette's table colour.
                if (!_IsIntegratedChart)
                {
                    SelectionState.TableColor = theme.TS_TableBackColor;
                }

                SelectionState.GridColor = theme.TS_GridColor;
                SelectionState.RowBackGroundColor = theme.TS_RowBackColor;
                SelectionState.SelectedBackGroundColor = theme.TS_SelectionBackColor;
                SelectionState.SelectedFontColor = theme.TS_SelectionForeColor;
                // Up/down cell colours are written to every column alike; ColorProperties later
                // reads them back from column 0 only.
                for (int i = 0; i < SelectionState.tableColumns.Count; i++)
                {
                    SelectionState.tableColumns[i].Back0UpColorCell = theme.TS_ValueUpBackColor;
                    SelectionState.tableColumns[i].Font0UpColorCell = theme.TS_ValueUpForeColor;
                    SelectionState.tableColumns[i].Back0DownColorCell = theme.TS_ValueDownBackColor;
                    SelectionState.tableColumns[i].Font0DownColorCell = theme.TS_ValueDownForeColor;
                }

                // Existing rows keep the colours fixed when they were added, so they are
                // recoloured here to the new palette.
                this.SetUpMDForeColorArray();
            }

            if (SelectionState != null)
            {
                this.SelectionState.AutoSizeColumns();
            }

            if (_SecurityListControl != null)
            {
                _SecurityListControl.ApplyTheme();
            }

            if (_SecurityListControlParent != null)
            {
                _SecurityListControlParent.BackColor = theme.Window_BackgroundColor;
            }
        }

        /// <summary>
        /// Read by AddTrade and SetQuote for each message; it is also copied into each new row, so
        /// changing it does not restyle rows that already exist.
        /// </summary>
        public LotsMode LotsMode
        {
            get
            {
                return sechduleLotSizeType;
            }
            set
            {
                sechduleLotSizeType = value;
            }
        }

        public int RoundedLotsPrecision
        {
            get
            {
                return lotPrecision;
            }
            set
            {
                lotPrecision = value;
            }
        }

        /// <summary>
        /// Switches between the exchange column and the buyer/seller source columns, then
        /// recalculates the table layout.
        /// </summary>
        public bool IsSeparatedSourceMode
        {
            get
            {
                return m_IsSeparatedSourceMode;
            }
            set
            {
                m_IsSeparatedSourceMode = value;
                UpdateTableColumnVisiblity(value);
                SelectionState?.calculate();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Re-fits the symbol lookup after each resize, using the panel width less 25.
            LayoutHelper.ApplyBoundsCorrection(Width - 25, _SecurityListControl, null, 200, 98);
        }

        /// <summary>
        /// Конструктор, инициализиурющий эссет и простые свойства.
        /// </summary>
        public TimeSalesPanel(AppContext2.AppContext app, bool addDetailsPanel, bool isQuoteLevel1, bool satelite, bool chartIntegrated = false, bool sendKeyDownToHotkey = false)
           : base(app, satelite)
        {
            // Defaults must be set before jbInit, because jbInit builds the table header with
            // time_format.
            time_format = AGREGATED_TIME_FORMAT;
            m_RealTime = true;
            _MdSymbols = new List<InstrumentDescription>();
            m_IsShowSpecialToolBar = true;
            messagesMock = new Queue<Quote3Message>();

            // The quote-level flag depends only on whether this localizer key is hidden, so it is
            // fixed for the panel's lifetime.
            _IsQuoteLevel1 = !Localizer.IsKeyHidden("TimeAndSales.Quote2Subscribe");

            _IsIntegratedChart = chartIntegrated;

            IgnoreLinking = true;
            CanSelectInputLanguage = true;

            SendKeyDownToHotkey = sendKeyDownToHotkey;

            // Creates SelectionState and the menu; every later line that touches SelectionState
            // depends on this call coming first.
            jbInit();

            // The lookup strip is created after jbInit and docked at the top, above the table that
            // fills the rest of the panel.
            _SecurityListControlParent = new AdvancedPanel();
            _SecurityListControlParent.Dock = DockStyle.Top;
            _SecurityListControlParent.TabStop = false;
            this.Controls.Add(_SecurityListControlParent);

            inputPanel = new Panel();
            inputPanel.Size = new Size(22, 25);
            inputPanel.AutoSize = true;
            // Anchored at the right edge, so inputPanel follows the strip's width as it resizes.
            inputPanel.Location = new Point(_SecurityListControlParent.Width - inputPanel.Width, 0);
            inputPanel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _SecurityListControlParent.Controls.Add(inputPanel);

            SelectionState.enableColorationOfFixedBackground = true;
            // Drag handlers let strings or object arrays be dropped on the table to link a symbol;
            // see the two handlers below.
            SelectionState.DragEnter += new DragEventHandler(tradesTable_OnDragEnter);
            SelectionState.DragDrop += new DragEventHandler(tradesTable_OnDragDrop);
            // create SymbolLinking component
            if (chartIntegrated)
            {
                // The chart-embedded panel gets no host for the search control, because its lookup
                // strip is hidden.
                this.InitializeSearchControl(null, null);
            }
            else
            {
                this.InitializeSearchControl(null, inputPanel);

                //убираем scroll window с правой стороны
                SearchControlPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            }
            // The lookup raises SymbolSelected on each choice, which drives subscription changes
            // in symbolsLookup_SelectedItemsChange.
            _SecurityListControl = new AdvancedSymbolLookup(app.FunctionAccess);
            _SecurityListControl.SymbolSelected += new SymbolEventHandler(symbolsLookup_SelectedItemsChange);
            _SecurityListControl.LostFocus += new EventHandler(OnSummaryLookupOnLostFocus);
            _SecurityListControl.SetBounds(0, 0, 200, 21);
            _SecurityListControlParent.Controls.Add(_SecurityListControl);

            SymbolLinkComponent = _SecurityListControl;
            // The strip height is fitted to the lookup plus 3 pixels. The next line runs the
            // ShowToolBar setter, which needs the strip and inputPanel built above.
            _SecurityListControlParent.Height = _SecurityListControl.Height + 3;
            IsToolBarVisible = true; // if true - visible panel on top for symbol selection 

            // Applies palette colours now that both the table and the lookup exist.
            ThemeChanged();

            IsActivationInitialized = true;
            UpdatePanelName();
            this.HelpTopic = "timesales.helpindex"; //Set F1 help topic

            RefreshColumnVisibility();
            Localize();
            ProcessHotkeysMenu();

            // Chart-embedded layout: no lookup or linking, first column hidden, column 4
            // invisible, no auto-size and MaxRows -1.
            if (chartIntegrated)
            {
                _SecurityListControlParent.Visible = false;
                bSymbolLinking = false;
                ShowToolTips = false;
                SelectionState.tableColumns[0].Hidden = true;
                SelectionState.tableColumns[1].IsFixed = false;
                SelectionState.tableColumns[4].Visible = false;
                SelectionState.ColumnAutoSizeMode = ColumnAutoSize.MODE_OFF;
                SelectionState.MaxRows = -1;
                ShowToolBar = false;
            }

            AllowedDropTypes = singleTypes;

            // Created last; newQuote pushes every listener message here, and ProcessMessage
            // handles them one at a time.
            _MessageQueue = new SimpleMessageQueue<QuoteMessage>("TimeSalesProcessor", true);
            _MessageQueue.Process += this.ProcessMessage;
        }

        public Type[] AllowedDropTypes
        {
            get
            {
                return allowedDropTypes;
            }
            set
            {
                allowedDropTypes = value;
            }
        }

        /// <summary>
        /// A dropped string or object array is forwarded to the window manager as a linking
        /// request; any other data is ignored.
        /// </summary>
        private void tradesTable_OnDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(string)))
            {
                object myObject = e.Data.GetData(typeof(string));
                if (myObject != null && PanelFactory.WindowManager != null)
                {
                    PanelFactory.WindowManager.NotifySymbolLinking(this, new object[] { myObject });
                    // The string path returns after notifying, so a drop is never linked twice.
                    return;
                }
            }
            else if (e.Data.GetDataPresent(typeof(object[])))
            {
                object[] objs = (object[])e.Data.GetData(typeof(object[]));
                if (objs != null && PanelFactory.WindowManager != null)
                {
                    PanelFactory.WindowManager.NotifySymbolLinking(this, objs);
                }
            }
        }

        /// <summary>
        /// Decides the drag cursor from the first dropped object only: Copy if its exact runtime
        /// type is in AllowedDropTypes, None otherwise. Because GetType is compared for equality,
        /// subclasses do not match.
        /// </summary>
        private void tradesTable_OnDragEnter(object sender, DragEventArgs e)
        {
            object[] objs = null;

            if (e.Data.GetDataPresent(typeof(object[])))
                objs = (object[])e.Data.GetData(typeof(object[]));
            else if (e.Data.GetDataPresent(typeof(string)))
                objs = new object[] { e.Data.GetData(typeof(string)) };

            if (objs != null)
            {
                foreach (object obj in objs)
                {
                    // correctType stays true when no allowed type matches, and that true leads to
                    // the None effect below.
                    bool correctType = true;

                    foreach (Type singleType in AllowedDropTypes)
                    {
                        if (obj.GetType() == singleType)
                        {
                            correctType = false;
                        }
                    }

                    if (correctType)
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                    else
                    {
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                }
            }
            // Reached when no array or string is present, or when an array is empty, so the drop
            // is refused.
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Loads history only for RANGE grouping with a readable interval; the two interval values
        /// are used as DateTime ticks. Any other settings do nothing.
        /// </summary>
        public void LoadInstrument(Instrument2 instrument, DelimitedPropertySettings settings, ClusterFilter brokerFilter)
        {
            double ticks1;
            double ticks2;
            if (settings != null && settings.GroupingMode == DelimitedGroupingMode.RANGE && settings.RangeSelection.GetInterval(out ticks1, out ticks2))
            {
                this.LoadInstrument(instrument, new DateTime((long)ticks1), new DateTime((long)ticks2), brokerFilter);
            }
        }

        /// <summary>
        /// Switches the panel to history mode. The listener event follows the instrument's volume
        /// mode: QUOTE for SUM and PRINT otherwise. Both events are unsubscribed from the
        /// previous instrument.
        /// </summary>
        public void LoadInstrument(Instrument2 newInstrument, DateTime dt1, DateTime dt2, ClusterFilter brokerFilter)
        {
            if (newInstrument == null)
                return;

            // Column visibility is updated before the early subscription change, so the source
            // columns match the new instrument while it loads.
            UpdateColumnsVisibility(newInstrument);
            m_RealTime = false;
            // The subscription changes only when the instrument changes, and the new event type
            // follows that instrument's volume mode.
            if (m_mTableInstrument != newInstrument)
            {
                m_mTableInstrument?.UnsubscribeListener(this, QuoteEvent.QUOTE);
                m_mTableInstrument?.UnsubscribeListener(this, QuoteEvent.PRINT);
                m_mTableInstrument = newInstrument;
                m_mTableInstrument?.SubscribeListener(this, m_mTableInstrument.VolumeHistoryMode == VolumeHistoryMode.SUM ? QuoteEvent.QUOTE : QuoteEvent.PRINT);
            }

            // dt1, converted to server time, is passed first and becomes the range start in
            // ProcessHistory; dt2 becomes the end, whatever the local names say.
            DateTime toDate_SERV = AppContext2.AppContext.CurrentUser().getUtils().getServerTimeForDateTime(dt1, AppContext2.AppContext.CurrentUser().FunctionAccess.DCache);
            DateTime fromDate_SERV = AppContext2.AppContext.CurrentUser().getUtils().getServerTimeForDateTime(dt2, AppContext2.AppContext.CurrentUser().FunctionAccess.DCache);

            LoadInstrument(toDate_SERV, fromDate_SERV, brokerFilter);

            // The filter is assigned after the job is queued. Until then ProcessMessage uses the
            // previous filter, or drops everything if there is none. It compares live message
            // times with the unconverted dt1 and dt2.
            _tradeFilter = (QuoteMessage message) =>
            {
                DateTime dateToCheck = message.cTime;
                return dateToCheck >= dt1 && dateToCheck <= dt2 && brokerFilter.CheckMessage(message);
            };
        }

        /// <summary>
        /// Tracks at most one history job: any running load is cancelled before the next is queued.
        /// </summary>
        private void LoadInstrument(DateTime toDate_SERV, DateTime fromDate_SERV, ClusterFilter brokerFilter)
        {
            if (m_mTableInstrument == null)
            {
                return;
            }

            CancelLoading();
            SelectionState.SetLoadingMode();
            SelectionState.NoDataString = StrLoading;
            // The argument array order (instrument, start, end, filter) must match the unpacking
            // at the top of ProcessHistory.
            _RequestTradesHistory = ThreadPoolHelper.QueueJob(new WaitCallback(ProcessHistory), new object[] { m_mTableInstrument, toDate_SERV, fromDate_SERV, brokerFilter });

            if (LoadingStateChanged != null)
                LoadingStateChanged();
        }

        /// <summary>
        /// Aborts the worker, whose ProcessHistory catches the abort and still runs FinishLoading.
        /// It is called before each new load and from destroy. LoadingStateChanged fires even when
        /// nothing was running.
        /// </summary>
        public void CancelLoading()
        {
            if (_RequestTradesHistory != null)
            {
                _RequestTradesHistory.Abort();
                _RequestTradesHistory = null;
            }

            if (LoadingStateChanged != null)
            {
                LoadingStateChanged();
            }
        }

        public bool IsLoading
        {
            get { return _RequestTradesHistory != null; }
        }
        public event ActionCallback LoadingStateChanged;

        /// <summary>
        /// Runs on a pool thread. It requests the trades in range, turns each accepted record into
        /// a Quote3Message for AddTrade, and always ends in FinishLoading through the finally
        /// block.
        /// </summary>
        private void ProcessHistory(object obj)
        {
            object[] r = (object[])obj;
            Instrument2 instr = (Instrument2)r[0];
            DateTime startDt = (DateTime)r[1];
            DateTime endDt = (DateTime)r[2];
            ClusterFilter brokerFilter = (ClusterFilter)r[3];

            bool isInfoPanelVisible = true;
            bool isAborting = false;
            ChartUpdate response = null;

            try
            {
                AppContext2.AppContext currentUser = AppContext2.AppContext.CurrentUser();
                // With no current local tag or account, the request uses an empty account id and
                // no spread plan.
                var currentAccount = (currentUser.FunctionAccess != null && currentUser.FunctionAccess.GetCurrentLocalTag() != null && currentUser.FunctionAccess.GetCurrentLocalTag().Account != null) ?
                    currentUser.FunctionAccess.GetCurrentLocalTag().Account : null;
                // The server-time range is converted back to local ticks; rStart and rEnd bound
                // both the request and the record filter below.
                long rStart = currentUser.getUtils().getLocalTimeForDateTime(startDt, currentUser.FunctionAccess.DCache, false).Ticks;
                long rEnd = currentUser.getUtils().getLocalTimeForDateTime(endDt, currentUser.FunctionAccess.DCache, false).Ticks;

                TradesRequestProperties props = new TradesRequestProperties();
                props.AccountID = currentAccount != null ? currentAccount.AccountId : "";
                props.RangeStartTime = rStart;
                props.RangeEndTime = rEnd;
                props.setTradable(instr);
                props.SetRealTimeLoad(false);
                props.SetQuote2RequestMode(_IsIntegratedChart);
                // The series code is chosen by the instrument's volume mode, SUM against any other
                // mode.
                props.SetVolumeHistory(new ChartSeries(instr.VolumeHistoryMode == VolumeHistoryMode.SUM ? 4 : 1, currentAccount != null ? currentAccount.SpreadPlan : null));

                //--- not allow to request data from the future ---
                long MDNowTicks = Utils.GetNow().Ticks;
                // Clamps the end to the current time, so a range ending tomorrow stops at now; the
                // property is written again with the clamped value.
                if (rEnd > Utils.GetNow().Ticks)
                    rEnd = MDNowTicks;
                props.RangeEndTime = rEnd;

                try
                {
                    // Other pending request jobs make this request bypass the cache.
                    if (currentUser.GetThreadSystem().GetRequestJobs().Count > 0)
                    {
                        props.SetUseCache(false);
                    }
                    AppContext2.AppContext app = FeatureFlags ?? AppContext2.AppContext.CurrentUser();
                    response = ChartUpdate.Request(instr != null ? instr.InstrumentDescription : null, props, app.FunctionAccess, true);
                    // Polls every 100 ms until the response stops loading. There is no timeout, so
                    // only CancelLoading's abort ends a wait that never finishes.
                    while (response.Loading)
                    {
                        Thread.Sleep(100);
                    }
                }
                catch (ThreadAbortException)
                {
                    // Rethrown so the outer handler marks the load as aborted; any other failure
                    // is reported and leaves response null, so no rows are added.
                    throw;
                }
                catch (Exception ex)
                {
                    Utils.manageException(ex);
                    response = null;
                }

                if (response != null && response.Count > 0)
                {
                    int N = response.Count;
                    QuoteTable quotesBidAsk = FeatureFlags.FunctionAccess.DCache.getQuotesByInstrument(instr);
                    for (int i = 0; i < N; i++)
                    {
                        // Keeps records in the half-open range [rStart, rEnd): a trade exactly at
                        // rEnd is excluded.
                        if (response.GetTrades()[i].TimeTicks >= rStart && response.GetTrades()[i].TimeTicks < rEnd)
                        {
                            TradeRecord t = response.GetTrades()[i];
                            // SUM mode takes PriceBar[1] and the record's size; any other mode
                            // takes PriceBar[0] and counts each print as size 1.
                            double price = instr.VolumeHistoryMode == VolumeHistoryMode.SUM ? t.PriceBar[1] : t.PriceBar[0];
                            double size = instr.VolumeHistoryMode == VolumeHistoryMode.SUM ? t.Size : 1;
                            Quote3Message.AgressorFlagType agressorFlag = t.AggressorFlag;
                            if (brokerFilter.CheckMessage(t.SourceIds))
                            {
                                // In INDIVIDUAL mode the side is inferred from the previous
                                // record's price: previous 10.00 and this 10.05 gives BUY, 9.95
                                // gives SELL, and an equal price keeps the record's own flag. The
                                // previous record is used even when it was itself filtered out.
                                if (instr.VolumeHistoryMode == VolumeHistoryMode.INDIVIDUAL && i > 0)
                                {
                                    double ltt = response.GetTrades()[i - 1].PriceBar[0];
                                    if (price > ltt)
                                        agressorFlag = Quote3Message.AgressorFlagType.BUY;
                                    else if (price < ltt)
                                        agressorFlag = Quote3Message.AgressorFlagType.SELL;
                                }
                                Quote3Message quote = new Quote3Message();
                                quote.TradableId = instr.TradableId;
                                quote.QuoteRouteId = instr.QuoteRouteId;
                                quote.Price = price;
                                quote.Size = size;
                                quote.LType = agressorFlag;
                                quote.cTime = t.LeftTime;
                                // Buyer and seller sources are filled only when the instrument has
                                // a quote table and the record carries source ids.
                                if (quotesBidAsk != null && t.SourceIds.HasValue)
                                {
                                    quote.BuyerSource = quotesBidAsk.GetSource(t.SourceIds.Value.BuyerId);
                                    quote.SellerSource = quotesBidAsk.GetSource(t.SourceIds.Value.SellerId);
                                }
                                AddTrade(quote, instr);
                            }
                        }
                    }
                }
                // The info overlay stays hidden when the table has any rows, including rows that
                // were there before this load.
                if (SelectionState.TableRows.Count > 0)
                {
                    isInfoPanelVisible = false;
                }
            }
            catch (ThreadAbortException)
            {
                isAborting = true;
            }
            catch
            {
                // Any other failure puts the table back into loading mode; the finally block still
                // finishes the load.
                SelectionState.SetLoadingMode();
            }
            finally
            {
                // The response is released before FinishLoading, even when processing failed
                // partway.
                if (response != null)
                    response.Remove();
                FinishLoading(isInfoPanelVisible, isAborting);
            }
        }

        /// <summary>
        /// Called on the worker thread at the end of every load. An aborted load discards the
        /// buffered live trades. A completed one clears the job reference and drains them, so they
        /// land above the history rows.
        /// </summary>
        public void FinishLoading(bool isInfoPanelVisible, bool isAborting)
        {
            SelectionState.NoDataString = StrDataNotFound;

            if (isAborting)
            {
                SelectionState.SetLoadingMode();
                lock (messagesMock) messagesMock.Clear();
                // A newer load that has already started keeps the loading text instead of the
                // overlay.
                if (IsLoading)
                    SelectionState.NoDataString = StrLoading;
                else
                    ShowInfoPanel(isInfoPanelVisible);
            }
            else
            {
                _RequestTradesHistory = null;
                ProcessCachedTrades();
                ShowInfoPanel(isInfoPanelVisible);
            }

            // Columns are auto-sized only when no rows were shown, since AddTrade already
            // auto-sizes after each row it adds.
            if (isInfoPanelVisible)
                SelectionState.AutoSizeColumns();

            FireDataLoadFinish();

            if (LoadingStateChanged != null)
                LoadingStateChanged();
        }

        /// <summary>
        /// Drains under the same lock ProcessMessage takes, so a live trade cannot be added while
        /// the buffer is being emptied.
        /// </summary>
        protected virtual void ProcessCachedTrades()
        {
            lock (messagesMock)
            {
                while (messagesMock.Count > 0)
                {
                    AddTrade(messagesMock.Dequeue(), m_mTableInstrument);
                }
            }
        }

        /// <summary>
        /// Uses searchPanel.Invoke because the caller is the history worker thread; Invoke waits
        /// until the UI thread has applied the change.
        /// </summary>
        protected void ShowInfoPanel(bool isInfoPanelVisible)
        {
            if (isInfoPanelVisible)
            {
                string msg = Localizer.GetString("panel.timeSales.No data available");
                searchPanel.Invoke(new Action<bool, string>(InfoPanelVisibilityAndSetText), new object[] { true, msg });
                return;
            }
            searchPanel.Invoke(new Action<bool, string>(InfoPanelVisibilityAndSetText), new object[] { false, null });
        }

        protected virtual void InfoPanelVisibilityAndSetText(bool vis, string text = null)
        {
            // A chart-embedded panel never shows the overlay; it relies on the table's
            // NoDataString instead.
            if (vis && !_IsIntegratedChart)
            {
                searchPanel.Visible = true;
                searchPanel.BringToFront();
                lbNoDataNotify.Text = text;
            }
            else
                searchPanel.Visible = false;
        }

        private void OnSummaryLookupOnLostFocus(object sender, EventArgs e)
        {
            // Hides the toolbar only if it was opened by OnLookupGetFocus, and the flag is then
            // cleared.
            if (tempNeedToHideTooltip)
            {
                ShowToolBar = false;
                tempNeedToHideTooltip = false;
            }
        }

        /// <summary>
        /// Returns the instrument being shown, not the lookup's pending selection.
        /// </summary>
        public override Instrument2 getInstrument()
        {
            return m_mTableInstrument;
        }

        /// <summary>
        /// Translate panel content
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (_SecurityListControl != null)
            {
                _SecurityListControl.Localize();
                ToolTipHelper.ToolTipService().SetToolTip(_SecurityListControl, Localizer.GetString("symbolsLookup.Tooltip.Text"), false, false);
            }

            // The loading and no-data strings are loaded only for the chart mode; for a standalone
            // panel they stay unset.
            if (_IsIntegratedChart)
            {
                StrDataNotFound = Localizer.GetString("panel.timeSales.NoDataToDisplay");
                StrLoading = Localizer.GetString("panel.timeSales.LoadingData");

                if (SelectionState != null)
                {
                    SelectionState.NoDataString = StrDataNotFound;
                }
            }
        }

        public override void ProcessHotkeysMenu()
        {
            base.ProcessHotkeysMenu();
            // Without the toolbar the Find and Manager commands have no visible target, so their
            // shortcut hints are blanked.
            if (!m_IsShowSpecialToolBar)
            {
                ToolStripMenuItem find = GetMenuCommandById("panel.menu.filter.Find");
                if (find != null)
                {
                    find.ShortcutKeyDisplayString = "";
                }
                find = GetMenuCommandById("panel.menu.filter.Manager");
                if (find != null)
                {
                    find.ShortcutKeyDisplayString = "";
                }
            }
        }

        /// <summary>
        /// Runs on each lookup choice. It resets quote state, switches the subscription to the
        /// chosen instrument and publishes it to linked panels; a null choice with "all symbols"
        /// selected enters all-symbols mode.
        /// </summary>
        protected virtual void symbolsLookup_SelectedItemsChange(object sender)
        {
            // Zeroing the previous bid makes ClassifyTrade fall back to the trade's own flag until
            // the new symbol's first quote arrives; SetQuote's first ask and bid deltas are then
            // measured from zero.
            prevAsk = prevBid = 0;
            InfoPanelVisibilityAndSetText(false, null);
            if (tempNeedToHideTooltip)
            {
                ShowToolBar = false;
                tempNeedToHideTooltip = false;
            }

            Instrument2 instrument = SelectedInstrument;

            UpdateColumnsVisibility(instrument);

            if (instrument != null)
            {
                // Leaving all-symbols mode unsubscribes the market-depth instruments before the
                // single subscription below.
                if (IsTimeSalesMode)
                    IsTimeSalesMode = false;
                try
                {
                    if (_SecurityListControl.SelectedInstrument != instrument)
                    {
                        _SecurityListControl.SelectInstrumentAsync(instrument);
                        return;
                    }

                    // All-symbols mode adds the instrument to the set it listens to, and inserts a
                    // divider row with the instrument name instead of switching instruments.
                    if (m_IsShowMDMode)
                    {
                        if (!_MdSymbols.Contains(instrument.InstrumentDescription))
                        {
                            instrument.SubscribeListener(this, QuoteEvent.QUOTE);
                            _MdSymbols.Add(instrument.InstrumentDescription);
                        }

                        List<EventLineData> newElements = new List<EventLineData>();
                        newElements.Add(new ColumnCondition(0, EventLineRowType.DIVIDER, instrument.InstrumentDescription.InstrumentName));
                        if (newElements.Count > 0)
                            SelectionState.AddEventLines(newElements, false, false);

                        return;
                    }

                    // The old instrument is unsubscribed only when it has a data cache, matching
                    // the condition under which it was subscribed below.
                    if (m_mTableInstrument != null && m_mTableInstrument.DataCache != null)
                    {
                        UnsubscribeFromThisInstrument();
                    }

                    SelectionState.SetLoadingMode();

                    m_mTableInstrument = instrument;

                    // Without a data cache the instrument is recorded but not subscribed, so the
                    // table stays in loading mode.
                    if (m_mTableInstrument.DataCache != null)
                    {
                        // Separated-source mode is set before subscribing, so the first trades
                        // already land in the right columns and aggregate under the right rules.
                        IsSeparatedSourceMode = Route.IsSeparatedSourceMode(m_mTableInstrument);
                        ResetSelectionState();
                        SubscribeToThisInstrument();
                        UpdatePanelName();
                        this.SymbolLinking_Out(m_mTableInstrument?.InstrumentDescription);
                    }
                }
                catch (Exception ex)
                {
                    Utils.manageException(ex);
                }
            }
            else if (_SecurityListControl.IsAllSymbolsSelected && IsToolBarVisible)
            {
                IsTimeSalesMode = true;
            }
        }

        /// <summary>
        /// The chart's INDIVIDUAL mode listens to PRINT only. Otherwise QUOTE is subscribed, plus
        /// PRINT when the quote-level flag is set.
        /// </summary>
        private void SubscribeToThisInstrument()
        {
            if (_IsIntegratedChart && m_mTableInstrument.VolumeHistoryMode == VolumeHistoryMode.INDIVIDUAL)
            {
                m_mTableInstrument?.SubscribeListener(this, QuoteEvent.PRINT);
                return;
            }
            m_mTableInstrument?.SubscribeListener(this, QuoteEvent.QUOTE);
            if (_IsQuoteLevel1)
            {
                m_mTableInstrument?.SubscribeListener(this, QuoteEvent.PRINT);
            }
        }

        /// <summary>
        /// Mirrors SubscribeToThisInstrument branch for branch. If the chart flag or the volume
        /// mode changed in between, a different event set is removed than was added.
        /// </summary>
        private void UnsubscribeFromThisInstrument()
        {
            if (_IsIntegratedChart && m_mTableInstrument.VolumeHistoryMode == VolumeHistoryMode.INDIVIDUAL)
            {
                m_mTableInstrument?.UnsubscribeListener(this, QuoteEvent.PRINT);
                return;
            }
            m_mTableInstrument?.UnsubscribeListener(this, QuoteEvent.QUOTE);
            if (_IsQuoteLevel1)
            {
                m_mTableInstrument?.UnsubscribeListener(this, QuoteEvent.PRINT);
            }
        }

        private void UpdateColumnsVisibility(Instrument2 instrument)
        {
            // A null instrument counts as not separated, which shows the exchange column.
            bool isSepatatedSourceMode = instrument != null ? Route.IsSeparatedSourceMode(instrument) : false;
            UpdateTableColumnVisiblity(isSepatatedSourceMode);
        }

        /// <summary>
        /// Exchange (column 4) and buyer/seller sources (12, 13) are shown for opposite modes; a
        /// hidden localizer key hides a column in either mode.
        /// </summary>
        protected virtual void UpdateTableColumnVisiblity(bool isSepatatedSourceMode)
        {
            SelectionState.tableColumns[4].Hidden = Localizer.IsKeyHidden("panel.timeSales.Exchange") || isSepatatedSourceMode;
            SelectionState.tableColumns[12].Hidden = Localizer.IsKeyHidden("panel.timeSales.BuyerSource") || !isSepatatedSourceMode;
            SelectionState.tableColumns[13].Hidden = Localizer.IsKeyHidden("panel.timeSales.SellerSource") || !isSepatatedSourceMode;
        }

        public override Instrument2 GetLinkingSymbol()
        {
            // Links the lookup's selection, not m_mTableInstrument, so a pending selection is what
            // linked panels receive.
            if (_SecurityListControl != null && _SecurityListControl.SelectedInstrument != null)
            {
                return _SecurityListControl.SelectedInstrument;
            }
            else return null;
        }

        /// <summary>
        /// Resolves the incoming symbol through the instrument storage; unknown symbols are
        /// ignored.
        /// </summary>
        public override void SymbolLinking_In(InstrumentDescription symbol, ApplicationPanel app = null)
        {
            base.SymbolLinking_In(symbol, null);
            if (symbol != null && _SecurityListControl != null)
            {
                Instrument2 instrument = AppContext2.AppContext.CurrentUser().FunctionAccess.getInstrumentStorage().getInstrumentByDescription(symbol);
                if (instrument == null)
                    return;
                // An empty lookup list is reset first, so it can hold the incoming instrument.
                if (((ArrayList)_SecurityListControl.ItemsProperty).Count == 0 && FeatureFlags != null && FeatureFlags.FunctionAccess != null)
                {
                    _SecurityListControl.Reset(null, false);
                }
                // Selects only when the instrument differs, so an echoed link does not trigger
                // another selection change.
                if (_SecurityListControl.SelectedInstrument != instrument)
                {
                    _SecurityListControl.SelectInstrumentAsync(instrument);
                }
            }
        }

        public override string PanelHeader
        {
            get
            {
                return Localizer.GetString("panel.timeSales");
            }
        }

        public override void populate()
        {
            // Does nothing until the panel has finished loading; otherwise it re-selects the saved
            // symbol before base population.
            if (State != PanelState.Loaded)
            {
                return;
            }
            if (SelectionState != null)
            {
                SelectionState.SetLoadingMode();
            }
            PopulateSymbols();
            base.populate();
        }

        public override void ReInitialize()
        {
            base.ReInitialize();
            // Re-resolves the shown instrument by description after reinitialisation, which can
            // yield a different object or null.
            if (m_mTableInstrument != null)
                m_mTableInstrument = FeatureFlags.FunctionAccess.getInstrumentStorage().getInstrumentByDescription(m_mTableInstrument?.InstrumentDescription);
            RefreshColumnVisibility();
            UpdateColumnsVisibility(m_mTableInstrument);
        }

        /// <summary>
        /// Деструктор
        /// </summary>
        public override void destroy()
        {
            // Cancels any history load first, then detaches lookup events, then releases the
            // instrument subscriptions. Removing freshly created delegates works because delegate
            // equality compares target and method.
            CancelLoading();
            if (_SecurityListControl != null)
            {
                _SecurityListControl.SymbolSelected -= new SymbolEventHandler(symbolsLookup_SelectedItemsChange);
                _SecurityListControl.LostFocus -= new EventHandler(OnSummaryLookupOnLostFocus);
            }
            if (m_mTableInstrument != null && m_mTableInstrument.DataCache != null)
            {
                UnsubscribeFromThisInstrument();
            }
            if (m_IsShowMDMode)
            {
                UninitializePanel();
            }

            m_ParentPanel = null;
            base.destroy();
        }

        public override void ApplyColumns(List<TableColumnInfo> columns)
        {
            // Restored column settings can change visibility, so the quote and source rules are
            // applied again.
            base.ApplyColumns(columns);
            RefreshColumnVisibility();
        }

        public void ResetSelectionState()
        {
        }

        /// <summary>
        /// Looks up the symbol saved by callBack and resets the lookup to it. Exceptions are
        /// reported here because an async void method cannot pass them to its caller.
        /// </summary>
        protected virtual async void PopulateSymbols()
        {
            try
            {
                Instrument2 instrument = await AppContext2.AppContext.CurrentUser().FunctionAccess.getInstrumentStorage().getInstrumentBySymbolNameAsync(m_symName);
                _SecurityListControl.SetInstrumentTypeFilter(InstrumentTypeFilter.All);
                _SecurityListControl.Reset(instrument, false);
                // Clears the saved name, so a later populate does not apply it again.
                m_symName = null;
            }
            catch (Exception ex) { Utils.manageException(ex); }
        }

        /// <summary>
        /// Adds one trade row, or merges it into the top row when aggregation allows. It is called
        /// from both the history worker and the queue processor, and it drops messages silently on
        /// failure but rethrows aborts.
        /// </summary>
        protected void AddTrade(Quote3Message mess, Instrument2 instrument)
        {
            try
            {
                // Tells SetQuote that a trade came in since the last quote, so the next quote adds
                // a row even if unchanged.
                columnsPropertiesLoaded = true;
                string dealpriceString = "";
                string size = "";
                double realV = mess.Size;

                if (FeatureFlags == null)
                    return;

                // In all-symbols mode each message's instrument is found by its tradable and route
                // ids; otherwise the given instrument is used.
                Instrument2 localInstrument = m_IsShowMDMode ? FeatureFlags.FunctionAccess.getInstrumentStorage().getInstrumentByRouteId(mess.TradableId, mess.QuoteRouteId) : instrument;
                // The message is dropped only when both the tradable id and the route id differ.
                if (localInstrument != null && localInstrument.TradableId != mess.TradableId && localInstrument.QuoteRouteId != mess.QuoteRouteId)
                {
                    return;
                }

                if (localInstrument != null && FeatureFlags != null)
                {
                    // The LotsMode override wins over the application setting. In SUM mode a size
                    // of 500 with LotSize 100 shows as 5 lots.
                    bool showLots = AppContext2.AppContext.CurrentUser().getUtils().IsLotsMode();
                    if (LotsMode == LotsMode.Lots)
                    {
                        showLots = true;
                    }
                    else if (LotsMode == LotsMode.RealSize)
                    {
                        showLots = false;
                    }

                    if (showLots && localInstrument.VolumeHistoryMode == VolumeHistoryMode.SUM)
                    {
                        realV /= localInstrument.LotSize;
                    }
                }

                try
                {
                    try
                    {
                        // PreventSave2 brackets the table change and is reset in the finally block
                        // even when the row is skipped.
                        SelectionState.PreventSave2 = true;

                        int agressorFlag = -1;
                        TimeSaleType tsItemType = ClassifyTradeForPanel(mess, localInstrument, out agressorFlag);

                        // Rows are added on top, so row 0 is the most recent trade and the only
                        // one aggregation can merge into.
                        TimeSaleItem prevItem = SelectionState.TableRows.Count > 0 ? SelectionState.TableRows[0].RowData as TimeSaleItem : null;

                        if (isAggregated && CanAggregate(mess, tsItemType, prevItem))
                        {
                            // When merging in separated mode, the side opposite the aggressor
                            // becomes "-" (seller for BUY, buyer for SELL), since more than one
                            // counterparty is now combined on it.
                            if (IsSeparatedSourceMode)
                            {
                                if (mess.LType == Quote3Message.AgressorFlagType.BUY)
                                    prevItem.SellerSource = "-";
                                else
                                    prevItem.BuyerSource = "-";
                            }

                            prevItem.Volume += realV;
                            SelectionState.RedrawRowByItem(prevItem.RowKey);
                        }
                        else
                        {
                            PairColor pColors = GetThemeColorsForAgressorFlag(tsItemType);
                            TimeSaleItem itemb = null;

                            // Trades with an exchange fill the exchange column; the others fill
                            // buyer and seller sources, with the non-aggressor side shown as "-"
                            // when aggregation is on.
                            if (mess.Exchange != null)
                            {
                                itemb = new TimeSaleItem(countRequestIndex.ToString(), localInstrument,
                                    mess.cTime, size, mess.Price, realV, mess.Exchange, dealpriceString, 0, 0, "", FeatureFlags.getUtils(),
                                    agressorFlag, pColors.Color1, pColors.Color2);
                            }
                            else if (!_SeparatedSourceMode || mess.BuyerSource != mess.SellerSource)
                            {
                                itemb = new TimeSaleItem(countRequestIndex.ToString(), localInstrument,
                                    mess.cTime, size, mess.Price, realV,
                                    isAggregated && mess.LType == Quote3Message.AgressorFlagType.SELL ? "-" : mess.BuyerSource,
                                    isAggregated && mess.LType == Quote3Message.AgressorFlagType.BUY ? "-" : mess.SellerSource,
                                    dealpriceString, 0, 0, "", FeatureFlags.getUtils(),
                                    agressorFlag,
                                    pColors.Color1, pColors.Color2);
                            }
                            // With the counterparty filter on, a trade whose buyer and seller
                            // match gets no row; returning here also skips the auto-size and the
                            // id increment after the finally block.
                            if (itemb == null)
                            {
                                return;
                            }
                            // Display settings are copied per row, so later changes to lot
                            // settings affect only new rows; callBack updates only the time format
                            // of existing rows.
                            itemb._Precision = lotPrecision;
                            itemb._IsRoundedLots = isRoundedLots;
                            itemb._sechduleLotSizeType = LotsMode;
                            itemb._TimeFormat = time_format;
                            itemb.Mode = tsItemType;

                            SelectionState.AddRow(itemb);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    SelectionState.PreventSave2 = false;
                }
                SelectionState.AutoSizeColumns();
                Interlocked.Increment(ref countRequestIndex);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Merging needs the same category, an exactly equal price and the same exchange. In
        /// separated mode the trade also must not be CROSS or UNCROSS and must share the buyer or
        /// the seller with the top row.
        /// </summary>
        protected virtual bool CanAggregate(Quote3Message mess, TimeSaleType messItemType, TimeSaleItem prevItem)
        {
            if (prevItem == null || mess == null)
                return false;

            return prevItem.Mode == messItemType && prevItem.PRICE == mess.Price && prevItem.BasedOn == mess.Exchange &&
                (!IsSeparatedSourceMode || (mess.LType != Quote3Message.AgressorFlagType.CROSS
                && mess.LType != Quote3Message.AgressorFlagType.UNCROSS && (prevItem.BuyerSource == mess.BuyerSource || prevItem.SellerSource == mess.SellerSource)));
        }

        public TimeSaleType ClassifyTradeForPanel(Quote3Message mess, Instrument2 globalInstrument, out int correctAgressorFlag)
        {
            // Starts from the last quote seen. All-symbols mode zeroes it, since that quote may
            // belong to another instrument, which makes ClassifyTrade use the trade's flag alone.
            currentBid = prevBid;
            currentAsk = prevAsk;
            correctAgressorFlag = (int)mess.LType;

            if (m_IsShowMDMode)
            {
                currentBid = 0;
                currentAsk = 0;
            }

            return TimeSalesPanel.ClassifyTrade(mess, currentBid, currentAsk, _RealTime, out correctAgressorFlag);
        }

        /// <summary>
        /// Places a trade against the spread. With bid 10.00 and ask 10.02, a SELL at 9.99 is BidLo
        /// and a BUY at 10.03 is AskHi. A trade at 10.01 inside the spread is decided by its flag.
        /// </summary>
        public static TimeSaleType ClassifyTrade(Quote3Message mess, double curBid, double curAsk, bool RealTime, out int correctAgressorFlag)
        {
            correctAgressorFlag = (int)mess.LType;

            // CROSS and UNCROSS trades are Mid whatever the price.
            if (correctAgressorFlag == (int)Quote3Message.AgressorFlagType.CROSS || correctAgressorFlag == (int)Quote3Message.AgressorFlagType.UNCROSS)
            {
                return TimeSaleType.Mid;
            }
            else if (curBid == 0 || curBid >= curAsk || !RealTime)
            {
                if (mess.LType == Quote3Message.AgressorFlagType.BUY)
                {
                    return TimeSaleType.Ask;
                }
                else if (mess.LType == Quote3Message.AgressorFlagType.SELL)
                {
                    return TimeSaleType.Bid;
                }
                else
                {
                    return TimeSaleType.Mid;
                }
            }
            else
            {
                // Below the bid: SELL, or the raw values -1 and 255, give BidLo. Any other flag is
                // rewritten to BUY and shown as Ask.
                if (mess.Price < curBid)
                {
                    if (mess.LType == Quote3Message.AgressorFlagType.SELL || (int)mess.LType == -1 || (int)mess.LType == 255)
                    {
                        correctAgressorFlag = (int)Quote3Message.AgressorFlagType.SELL;
                        return TimeSaleType.BidLo;
                    }
                    else
                    {
                        correctAgressorFlag = (int)Quote3Message.AgressorFlagType.BUY;
                        return TimeSaleType.Ask;
                    }
                }
                else if (mess.Price == curBid)
                {
                    // At the bid: the same flags as above give Bid, and any other flag is
                    // rewritten to BUY and shown as Ask.
                    if (mess.LType == Quote3Message.AgressorFlagType.SELL || (int)mess.LType == -1 || (int)mess.LType == 255)
                    {
                        correctAgressorFlag = (int)Quote3Message.AgressorFlagType.SELL;
                        return TimeSaleType.Bid;
                    }
                    else
                    {
                        correctAgressorFlag = (int)Quote3Message.AgressorFlagType.BUY;
                        return TimeSaleType.Ask;
                    }
                }
                else if (mess.Price > curAsk)
                {
                    // Above the ask: BUY, -1 or 255 give AskHi. Any other flag is rewritten to
                    // SELL and shown as Bid.
                    if (mess.LType == Quote3Message.AgressorFlagType.BUY || (int)mess.LType == -1 || (int)mess.LType == 255)
                    {
                        correctAgressorFlag = (int)Quote3Message.AgressorFlagType.BUY;
                        return TimeSaleType.AskHi;
                    }
                    else
                    {
                        correctAgressorFlag = (int)Quote3Message.AgressorFlagType.SELL;
                        return TimeSaleType.Bid;
                    }
                }
                else if (mess.Price == curAsk)
                {
                    // At the ask: the same flags as above give Ask, and any other flag is
                    // rewritten to SELL and shown as Bid.
                    if (mess.LType == Quote3Message.AgressorFlagType.BUY || (int)mess.LType == -1 || (int)mess.LType == 255)
                    {
                        correctAgressorFlag = (int)Quote3Message.AgressorFlagType.BUY;
                        return TimeSaleType.Ask;
                    }
                    else
                    {
                        correctAgressorFlag = (int)Quote3Message.AgressorFlagType.SELL;
                        return TimeSaleType.Bid;
                    }
                }
                else
                {
                    // Strictly inside the spread the price says nothing, so the flag decides, as
                    // in the fallback branch.
                    if (mess.LType == Quote3Message.AgressorFlagType.BUY)
                    {
                        return TimeSaleType.Ask;
                    }
                    else if (mess.LType == Quote3Message.AgressorFlagType.SELL)
                    {
                        return TimeSaleType.Bid;
                    }
                    else
                    {
                        return TimeSaleType.Mid;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the context menu and the trade table with its no-data overlay; the constructor
        /// relies on SelectionState existing once this returns.
        /// </summary>
        public override void jbInit()
        {
            mmClearTable = new ToolStripMenuItem(Localizer.GetString("panel.timeSales.menu.ClearAll"));
            mmClearTable.Tag = "panel.timeSales.menu.ClearAll";
            mmClearTable.Click += new EventHandler(clickClearall);
            toolStrip.Items.Add(mmClearTable);

            toolStripShowAskBidInfo = new ToolStripMenuItem(Localizer.GetString("panel.timeSales.menu.ShowAskBidInfo"));
            toolStripShowAskBidInfo.Tag = "panel.timeSales.menu.ShowAskBidInfo";
            toolStripShowAskBidInfo.Visible = true;
            // The ask/bid and aggregation items share one click handler, which tells them apart by
            // sender.
            toolStripShowAskBidInfo.Click += new EventHandler(ShowAgregateAskBidClick);
            toolStrip.Items.Add(toolStripShowAskBidInfo);

            toolStripAggregation = new ToolStripMenuItem(Localizer.GetString("panel.timeSales.menu.Aggregation"));
            toolStripAggregation.Tag = "panel.timeSales.menu.Aggregation";
            toolStripAggregation.Click += new EventHandler(ShowAgregateAskBidClick);
            toolStrip.Items.Add(toolStripAggregation);

            toolStripShowScroll = new ToolStripMenuItem(Localizer.GetString("panel.timeSales.menu.ShowAskBidInfo.ShowScrollbar"));
            toolStripShowScroll.Tag = "panel.timeSales.menu.ShowAskBidInfo.ShowScrollbar";
            toolStripShowScroll.Click += new EventHandler(ShowScrollbarClick);
            // Checked means the scrollbar is shown, which is the inverse of the table's
            // IsScrollMode.
            toolStripShowScroll.Checked = true;
            toolStrip.Items.Add(toolStripShowScroll);

            BuildPopupMenu(true);
            ResizePanel(410, 450);
            CenterOnOwner();

            SelectionState = new QuickTable2();
            SelectionState.setHeader(new TimeSaleItem(time_format), this);
            SelectionState.Dock = DockStyle.Fill;

            SelectionState._isIntegratedChart = _IsIntegratedChart;
            SelectionState.SelectionMode = QuickTables.SelectionMode.FullRow;
            // Matches the real-time row cap that the _RealTime setter uses.
            SelectionState.MaxRows = 100;
            SelectionState.ColumnAutoSizeMode = ColumnAutoSize.MODE_COLUMNS;
            // New rows go on top, which AddTrade relies on when it merges into row 0.
            SelectionState.AddRowsOnTop = true;

            SelectionState.disableColoringMode_columnProperty = true;

            this.Controls.Add(SelectionState);

            // add context menu to the trade table
            SelectionState.PopupMenu = toolStrip;

            // Dropped watchlist rows arrive through ItemDropped and select that row's symbol.
            SelectionState.DropTypes.Add(typeof(WatchlistRow));

            SelectionState.ItemDropped += PrintsPanel_addColumnClickEventListener;

            SelectionState.tableColumns[6].Alignment = DataGridViewContentAlignment.MiddleCenter;
            SelectionState.tableColumns[7].Alignment = DataGridViewContentAlignment.MiddleCenter;
            SelectionState.tableColumns[8].Alignment = DataGridViewContentAlignment.MiddleCenter;

            SelectionState.AllowTotal = false;
            SelectionState.TabStop = false;

            // "No Data Available" block
            lbNoDataNotify = new AdvancedLabel();
            lbNoDataNotify.Location = new Point(5, 5);
            lbNoDataNotify.Size = new Size(100, 55);
            lbNoDataNotify.TextAlign = ContentAlignment.MiddleCenter;
            lbNoDataNotify.WordWrap = true;
            lbNoDataNotify.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

            // The overlay lives inside the table and fills it, so showing it covers the rows until
            // it is hidden again.
            searchPanel = new Panel();
            searchPanel.Location = new Point(10, 10);
            searchPanel.Size = new Size(100, 100);
            searchPanel.AutoSize = true;
            searchPanel.Dock = DockStyle.Fill;
            searchPanel.Visible = false;
            searchPanel.ContextMenuStrip = toolStrip;
            searchPanel.Controls.Add(lbNoDataNotify);
            searchPanel.BringToFront();

            SelectionState.Controls.Add(searchPanel);
            Flags = PanelFlags.Sizable;
        }

        /// <summary>
        /// With the toolbar, a dropped watchlist row selects its symbol in the lookup; without it,
        /// the host is asked through SymbolRequested.
        /// </summary>
        private void PrintsPanel_addColumnClickEventListener(object sender, EventArgs e)
        {
            WatchlistRow trade = sender as WatchlistRow;
            if (trade != null)
            {
                if (m_IsShowSpecialToolBar)
                {
                    if (_SecurityListControl != null)
                    {
                        _SecurityListControl.SelectInstrumentAsync(AppContext2.AppContext.CurrentUser().FunctionAccess.getInstrumentStorage().getInstrumentByDescription(trade.Description));
                        return;
                    }
                }
                else if (SymbolRequested != null)
                {
                    SymbolRequested(trade.Description);
                }
            }
        }

        public event Action<InstrumentDescription> SymbolRequested;

        protected override void OnLookupGetFocus(KeyPressEventArgs e)
        {
            // Opens a hidden toolbar so the lookup can take typed input, and marks it to be hidden
            // again afterwards.
            if (!ShowToolBar)
            {
                tempNeedToHideTooltip = true;
                ShowToolBar = true;
            }
            base.OnLookupGetFocus(e);
        }

        /// <summary>
        /// Syncs checks with the current state before the menu opens; the chart-embedded panel
        /// hides all four items.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();

            if (toolStripAggregation != null)
            {
                toolStripAggregation.Visible = !Localizer.IsKeyHidden("panel.timeSales.menu.Aggregation");
                toolStripAggregation.Checked = isAggregated;
            }

            if (toolStripShowAskBidInfo != null)
            {
                toolStripShowAskBidInfo.Visible = _IsQuoteLevel1;
                toolStripShowAskBidInfo.Checked = ShowAskBidInfo;
            }

            if (toolStripShowScroll != null)
            {
                toolStripShowScroll.Checked = !SelectionState.IsScrollMode;
            }

            if (_IsIntegratedChart)
            {
                mmClearTable.Visible = false;
                toolStripShowAskBidInfo.Visible = false;
                toolStripAggregation.Visible = false;
                toolStripShowScroll.Visible = false;
            }
        }

        /// <summary>
        /// Попап меню
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowAgregateAskBidClick(Object sender, EventArgs e)
        {
            try
            {
                // Toggling aggregation affects only trades added later; existing rows are not
                // merged.
                if (sender == toolStripAggregation)
                {
                    isAggregated = !isAggregated;
                }
                else if (sender == toolStripShowAskBidInfo)
                {
                    ShowAskBidInfo = !ShowAskBidInfo;
                }
            }
            catch (Exception ex)
            {
                Utils.manageException(ex);
            }
        }

        /// <summary>
        /// Columns 6 to 10 (bid, ask, sizes and their sources) are shown only in quote mode, and
        /// only when their localizer key is not hidden.
        /// </summary>
        public void RefreshColumnVisibility()
        {
            try
            {
                if (SelectionState != null)
                {
                    SelectionState.tableColumns[6].Hidden = !Localizer.IsKeyHidden("panel.timeSales.bid") ? !m_IsQuoteMode : true;
                    SelectionState.tableColumns[7].Hidden = !Localizer.IsKeyHidden("panel.timeSales.ask") ? !m_IsQuoteMode : true;
                    SelectionState.tableColumns[8].Hidden = !Localizer.IsKeyHidden("panel.timeSales.AskBidSize") ? !m_IsQuoteMode : true;
                    SelectionState.tableColumns[9].Hidden = !Localizer.IsKeyHidden("panel.timeSales.BidSource") ? !m_IsQuoteMode : true;
                    SelectionState.tableColumns[10].Hidden = !Localizer.IsKeyHidden("panel.timeSales.AskSource") ? !m_IsQuoteMode : true;

                    SelectionState.calculate();
                    SelectionState.AutoSizeColumns();
                }
            }
            catch (Exception ex)
            {
                Utils.manageException(ex);
            }
        }

        /// <summary>
        /// Collects the ids of quote rows first and removes them afterwards, so removing rows does
        /// not shift the indexes still to be read.
        /// </summary>
        private void UninitializeQuote()
        {
            try
            {
                if (SelectionState == null)
                {
                    return;
                }
                SelectionState.PreventSave2 = true;
                List<string> ids = new List<String>();
                for (int i = 0; i < SelectionState.TableRows.Count; i++)
                {
                    if (((TimeSaleItem)SelectionState.TableRows[i].RowData).isQuote)
                    {
                        ids.Add(((TimeSaleItem)SelectionState.TableRows[i].RowData).ItemId);
                    }
                }
                for (int i = 0; i < ids.Count; i++)
                {
                    SelectionState.removeItemById(ids[i]);
                }
            }
            catch { }
            finally
            {
                SelectionState.PreventSave2 = false;
            }
            // Runs after the finally block, so columns are resized even if the removal failed
            // partway.
            SelectionState.AutoSizeColumns();
        }

        private void ShowScrollbarClick(Object sender, EventArgs e)
        {
            if (SelectionState != null)
            {
                SelectionState.IsScrollMode = !SelectionState.IsScrollMode;
            }
            // Keeps the menu check as the inverse of the table's scroll mode.
            toolStripShowScroll.Checked = !SelectionState.IsScrollMode;
        }

        public override string ToString()
        {
            return "TRADESPANEL";
        }

        /// <summary>
        /// Only queues the message, so the listener's thread is not held up by table work.
        /// </summary>
        public override void newQuote(QuoteMessage message)
        {
            _MessageQueue.Push(message);
        }

        private void ProcessMessage(QuoteMessage message)
        {
            // In history mode only live messages accepted by _tradeFilter are shown; a missing
            // filter drops them all.
            if (!_RealTime)
            {
                if (_tradeFilter == null || !_tradeFilter(message))
                    return;
            }

            // Type 4 messages are trades. In the chart mode they are buffered while history loads,
            // and the lock is held during AddTrade so they cannot interleave with the drain.
            if (message.Type == 4)
            {
                lock (messagesMock)
                {
                    if (_IsIntegratedChart && IsLoading)
                    {
                        messagesMock.Enqueue((Quote3Message)message);
                    }
                    else
                    {
                        AddTrade((Quote3Message)message, m_mTableInstrument);
                    }
                }
            }

            // Type 1 messages are quotes: standalone panels record them through SetQuote, and
            // chart-embedded panels use them only in INDIVIDUAL mode.
            if (message.Type == 1)
            {
                Quote1Message quote1 = message as Quote1Message;
                if (quote1 == null) return;

                if (_IsIntegratedChart)
                {
                    if (m_mTableInstrument != null && m_mTableInstrument.VolumeHistoryMode == VolumeHistoryMode.INDIVIDUAL)
                    {
                        // Each quote becomes a trade built with the previous quote's bid (-1 for
                        // the first); it is then buffered or added like a trade.
                        Quote3Message item = quote1.GetQuote3Message(lastPrint != null ? lastPrint.Bid : -1);

                        lock (messagesMock)
                        {
                            if (IsLoading)
                            {
                                messagesMock.Enqueue(item);
                            }
                            else
                            {
                                AddTrade(item, m_mTableInstrument);
                            }
                        }
                        lastPrint = quote1;
                        return;
                    }
                }
                else
                {
                    SetQuote(quote1);
                }
            }
        }

        /// <summary>
        /// Оверрайд для того, чтобы всегда ставить оригинал.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            RefreshColumnVisibility();
            UpdateColumnsVisibility(m_mTableInstrument);

            // The chart-embedded panel keeps column 0 and the exchange column hidden after
            // defaults are restored.
            if (_IsIntegratedChart)
            {
                UpdateTableColumnVisiblity(IsSeparatedSourceMode);
                SelectionState.tableColumns[0].Hidden = true;
                SelectionState.tableColumns[0].Visible = false;
                SelectionState.tableColumns[4].Visible = false;
            }
            else
            {
                SelectionState.tableColumns[0].Hidden = !m_IsShowSpecialToolBar;
            }

            // Clears all rows, then reapplies preferences and the layout.
            SelectionState.clear();
            SelectionState.updatePreferences();
            SelectionState.calculate();
        }
        // ============================================================ 
        // Method SetQuote 
        // ============================================================ 

        private void SetQuote(Quote1Message mess)
        {
            if (m_mTableInstrument == null || m_mTableInstrument.DataCache == null)
                return;
            try
            {
                double asku = mess.Ask;
                double bidu = mess.Bid;
                // Sizes are reformatted to zero decimals before they are compared, so very small
                // size changes do not count as a new quote.
                double askSize = Utils.reformat(mess.AskSize, 0);
                double bidSize = Utils.reformat(mess.BidSize, 0);

                bool showLots = AppContext2.AppContext.CurrentUser().getUtils().IsLotsMode();
                if (LotsMode == LotsMode.Lots)
                {
                    showLots = true;
                }
                else if (LotsMode == LotsMode.RealSize)
                {
                    showLots = false;
                }

                // An identical quote is skipped unless a trade arrived since the last one.
                if (bidu == prevBid && asku == prevAsk && askSize == prevAskSize && bidSize == prevBidSize && !columnsPropertiesLoaded)
                {
                    return;
                }
                columnsPropertiesLoaded = false;

                // Deltas are taken before the previous values are overwritten: a bid moving from
                // 10.00 to 10.01 marks the bid cell Up.
                double deltaAsk = asku - prevAsk;
                double deltaBid = bidu - prevBid;

                prevAsk = asku;
                prevBid = bidu;

                prevAskSize = askSize;
                prevBidSize = bidSize;

                if (m_IsQuoteMode)
                {
                    TimeSaleItem prevItem = null;
                    string strPACGid = "";
                    string TIMEdata = "";
                    string strAskBidSize = "";
                    TreeRow row;

                    if (showLots)
                    {
                        // Rounded lots divide by LotSize and round as decimal, half to even: a
                        // size of 250 with LotSize 100 gives 2.5, which rounds to 2 and shows as
                        // "2.00" at precision 2.
                        if (isRoundedLots)
                        {
                            bidSize = (double)Math.Round((decimal)(bidSize / m_mTableInstrument.LotSize));
                            askSize = (double)Math.Round((decimal)(askSize / m_mTableInstrument.LotSize));

                            strAskBidSize = bidSize.ToString("F" + RoundedLotsPrecision) + " x " + askSize.ToString("F" + RoundedLotsPrecision);
                        }
                        else
                        {
                            // Unrounded lots are formatted by the data cache from the size in
                            // lots.
                            string strBidLotSize = m_mTableInstrument.DataCache.getSizeByQuantity(m_mTableInstrument, bidSize / m_mTableInstrument.LotSize, showLots, Utils.NULL_CODE);
                            string strAskLotSize = m_mTableInstrument.DataCache.getSizeByQuantity(m_mTableInstrument, askSize / m_mTableInstrument.LotSize, showLots, Utils.NULL_CODE);
                            strAskBidSize = strBidLotSize + " x " + strAskLotSize;
                        }
                    }
                    else if (isRoundedLots)
                    {
                        strAskBidSize = bidSize.ToString("F" + lotPrecision) + "x" + askSize.ToString("F" + lotPrecision);
                    }
                    else
                    {
                        strAskBidSize = m_mTableInstrument.DataCache.getSizeByQuantity(m_mTableInstrument, bidSize, showLots, Utils.NULL_CODE) + "x" + m_mTableInstrument.DataCache.getSizeByQuantity(m_mTableInstrument, askSize, showLots, Utils.NULL_CODE);
                    }

                    // Quote rows carry ask, bid and the size string, but no price or volume.
                    prevItem = new TimeSaleItem(countRequestIndex.ToString(), m_mTableInstrument, mess.cTime, "action",
                                                                 0, 0, "", "", asku, bidu, strAskBidSize, strPACGid,
                                                                 TIMEdata, FeatureFlags.getUtils(), -2);
                    // Quote rows share the running id counter with trade rows, so row ids stay
                    // distinct.
                    Interlocked.Increment(ref countRequestIndex);
                    prevItem.isQuote = true;

                    prevItem._Precision = lotPrecision;
                    prevItem._IsRoundedLots = isRoundedLots;
                    prevItem._sechduleLotSizeType = LotsMode;
                    prevItem.Mode = TimeSaleType.Quote;
                    prevItem._TimeFormat = time_format;

                    row = SelectionState.AddRow(prevItem);

                    // Colouring is skipped when the table returns no row.
                    if (row != null)
                    {
                        row.BackColour = tsQuoteBrushBak;
                        row.ForeColour = tsQuoteBrush;
                        if (deltaBid > 0)
                            prevItem.BidColorChaningState = QuoteChangeDirection.Up;
                        else if (deltaBid < 0)
                            prevItem.BidColorChaningState = QuoteChangeDirection.Down;

                        if (deltaAsk > 0)
                            prevItem.AskColorChaningState = QuoteChangeDirection.Up;
                        else if (deltaAsk < 0)
                            prevItem.AskColorChaningState = QuoteChangeDirection.Down;

                        SetQuoteRowColor(prevItem, row);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Colours the ask cell (7) and the bid cell (6) from column 0's up/down colours. The Down
        /// case writes the same fields with the down colours, and None leaves them unchanged.
        /// </summary>
        private void SetQuoteRowColor(TimeSaleItem prevItem, TreeRow row)
        {
            switch (prevItem.AskColorChaningState)
            {
                case QuoteChangeDirection.Up:
                    row._GroupDatas[7].FontUpColor = SelectionState.tableColumns[0].UpForeColor;
                    row._GroupDatas[7].BackUpColor = SelectionState.tableColumns[0].Back0UpColorCell;
                    break;
                case QuoteChangeDirection.Down:
                    row._GroupDatas[7].FontUpColor = SelectionState.tableColumns[0].DownForeColor;
                    row._GroupDatas[7].BackUpColor = SelectionState.tableColumns[0].Back0DownColorCell;
                    break;
                case QuoteChangeDirection.None:
                    break;
            }
            switch (prevItem.BidColorChaningState)
            {
                case QuoteChangeDirection.Up:
                    row._GroupDatas[6].FontUpColor = SelectionState.tableColumns[0].UpForeColor;
                    row._GroupDatas[6].BackUpColor = SelectionState.tableColumns[0].Back0UpColorCell;
                    break;
                case QuoteChangeDirection.Down:
                    row._GroupDatas[6].FontUpColor = SelectionState.tableColumns[0].DownForeColor;
                    row._GroupDatas[6].BackUpColor = SelectionState.tableColumns[0].Back0DownColorCell;
                    break;
                case QuoteChangeDirection.None:
                    break;
            }
        }

        #region PROPERTIES
        /// <summary>
        /// Builds the settings list: sort options are removed, and the row cap, lots options and
        /// ask/bid switch appear only in the modes that use them.
        /// </summary>
        public override ArrayList Properties {
            get {
                ArrayList list = base.Properties;
                DynProperty.RemoveProperty(list, "property.AutoSort");
                DynProperty.RemoveProperty(list, "sortLocked");

                DynProperty prop;

                if (!_IsIntegratedChart)
                {
                    prop = new DynProperty("property.MaxRowsTable", (object)SelectionState.MaxRows, 0, "property.appearance");
                    prop.SortIndex = -2;
                    list.Add(prop);
                }

                if (IsToolBarVisible)
                {
                    // The combo stores 0 (General, labelled with the current application mode), 2
                    // (Lots) and 1 (RealSize); callBack casts the stored int directly to LotsMode.
                    prop = new DynProperty("LotsMode", (object)(int)LotsMode, 0xb9, "property.appearance");
                    prop.SortIndex = -1;
                    prop.ObjectVariants = new object[]
                                              {
                                                  new Utils.ComboItem(
                                                      Localizer.GetString(
                                                          "MDLotsMode.General",
                                                          new string[]
                                                              {
                                                                  CoreApp.getUtils().IsLotsMode()
                                                                      ? Localizer.GetString("MDLotsMode.General.lots")
                                                                      : Localizer.GetString("MDLotsMode.General.real size")
                                                              }, null), 0), new Utils.ComboItem(Localizer.GetString("MDLotsMode.Lots"), 2), new Utils.ComboItem(Localizer.GetString("MDLotsMode.RealSize"), 1) , 
                                              };
                    list.Add(prop);

                    // One value carries both the rounding switch and its precision, limited to 0
                    // to 10 in steps of 1.
                    prop = new DynProperty("property.TimeSales.RoundedLotsPrecision",
                        new BoolNumeric(isRoundedLots, RoundedLotsPrecision), 0xba, "property.appearance");
                    prop.SortIndex = 0;
                    prop.Increment = 1;
                    prop.Minimal = 0;
                    prop.Maximal = 10;
                    prop.DecimalPlaces = 0;

                    list.Add(prop);
                }

                prop = new DynProperty("HideScrollBar", (object)SelectionState.IsScrollMode, 4, "property.hidden");
                prop.SortIndex = 10;
                list.Add(prop);

                if (!_IsIntegratedChart)
                {
                    // Shown in the appearance group only with the quote-level flag, and disabled
                    // in all-symbols mode.
                    prop = new DynProperty("property.IsShowAskBidInfo", (object)ShowAskBidInfo, 4, _IsQuoteLevel1 ? "property.appearance" : "property.hidden");
                    prop.Enabled = !m_IsShowMDMode;
                    prop.SortIndex = 12;
                    list.Add(prop);
                }

                prop = new DynProperty("property.IsAggregated", (object)isAggregated, 4, "property.appearance");
                prop.SortIndex = 13;
                prop.Enabled = !m_IsShowMDMode;
                list.Add(prop);

                prop = new DynProperty("property.Time format", (object)time_format, 0xb9, "property.appearance");
                prop.SortIndex = -1;
                prop.ObjectVariants = new object[]{
                    new Utils.ComboItem(Localizer.GetString("panel.timeSales.TimeFormat.Miliseconsd"), CUSTOM_TIME_FORMAT), 
                    new Utils.ComboItem(Localizer.GetString("panel.timeSales.TimeFormat.Seconds"), AGREGATED_TIME_FORMAT) 
                };
                list.Add(prop);

                // The counterparty filter is offered only when the shown instrument uses separated
                // sources.
                if (!Localizer.IsKeyHidden("property.ShowOnlyDifferentCounterparties") && Route.IsSeparatedSourceMode(m_mTableInstrument))
                {
                    prop = new DynProperty("property.ShowOnlyDifferentCounterparties", (object)_SeparatedSourceMode, 4, "property.appearance");
                    prop.SortIndex = 14;
                    list.Add(prop);
                }

                if (_SecurityListControl.SelectedInstrument != null)
                {
                    // The symbol is saved hidden and without its route; callBack parses it back
                    // into m_symName for the next populate.
                    prop = new DynProperty("symbol", (object)NumberFormat.GenerateSymbolNameWithoutRoute(_SecurityListControl.SelectedInstrument), 3, "property.hidden");
                    list.Add(prop);
                }

                return list;
            }
        }

        /// <summary>
        /// Applies saved or edited settings in order. One try block covers them all, so an
        /// exception such as an unparsable lots string skips every setting after it.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            try {
                DynProperty prop = DynProperty.FindProperty(properties, "property.MaxRowsTable");
                if (prop != null)
                    SelectionState.MaxRows = (int)prop.Value;

                // The ask/bid setting is read only when the quote-level flag is set.
                if (_IsQuoteLevel1)
                {
                    prop = DynProperty.FindProperty(properties, "property.IsShowAskBidInfo");
                    if (prop != null && prop.Value is bool)
                        ShowAskBidInfo = (bool)prop.Value;
                }

                prop = DynProperty.FindProperty(properties, "property.IsAggregated");
                if (prop != null && prop.Value is bool)
                    isAggregated = (bool)prop.Value;

                prop = DynProperty.FindProperty(properties, "HideScrollBar");
                if (SelectionState != null && prop != null && prop.Value is bool)
                    SelectionState.IsScrollMode = (bool)prop.Value;

                if (IsToolBarVisible)
                {
                    object modeObj = DynProperty.GetValue(properties, "LotsMode");
                    int mode = (int)LotsMode;
                    // The lots mode can arrive as an int or a numeric string; any other value
                    // keeps the current mode.
                    if (modeObj is int)
                        mode = (int)modeObj;
                    else if (modeObj is string)
                        mode = int.Parse((string)modeObj);
                    LotsMode = (LotsMode)mode;

                    DynProperty precisionProp = DynProperty.FindProperty(properties, "property.TimeSales.RoundedLotsPrecision");
                    if (precisionProp != null)
                    {
                        isRoundedLots = ((BoolNumeric)precisionProp.Value).IsRounded;
                        RoundedLotsPrecision = (int)((BoolNumeric)precisionProp.Value).Value;
                    }
                }

                // A new time format is pushed into every existing row, unlike the lot settings,
                // which affect only new rows.
                prop = DynProperty.FindProperty(properties, "property.Time format");
                if (SelectionState != null && prop != null && prop.Value is string)
                {
                    time_format = prop.Value.ToString();
                    for (int i = 0; i < SelectionState.TableRows.Count; i++)
                        ((TimeSaleItem)SelectionState.TableRows[i].RowData)._TimeFormat = time_format;
                }

                prop = DynProperty.FindProperty(properties, "symbol");
                if (prop != null)
                {
                    var val = prop.Value as string;
                    if (val != null && val.Length > 0)
                    {
                        m_symName = NumberFormat.ParseSymbolName(val);
                    }
                }

                prop = DynProperty.FindProperty(properties, "property.ShowOnlyDifferentCounterparties");
                if (prop != null)
                {
                    _SeparatedSourceMode = (bool)prop.Value;
                }
            }
            catch (Exception ex)
            {
                Utils.manageException(ex, "TradesPanel::callBack");
            }
        }

        /// <summary>
        /// Each colour pair replaces only the parts that are not empty, so an empty half keeps the
        /// current colour. Existing rows are recoloured at the end.
        /// </summary>
        public override void CallbackColorProperties(ArrayList properties)
        {
            try {
                base.CallbackColorProperties(properties);

                // Tick colours are written to every column alike, matching ThemeChanged.
                DynProperty prop = DynProperty.FindProperty(properties, "property.UpTick");
                if (prop != null && prop.Value is PairColor)
                {
                    PairColor color = (PairColor)prop.Value;
                    for (int i = 0; i < SelectionState.tableColumns.Count; i++)
                    {
                        SelectionState.tableColumns[i].Font0UpColorCell = ColorHelper.IsEmptyColor(color.Color1) ? SelectionState.tableColumns[i].Font0UpColorCell : color.Color1;
                        SelectionState.tableColumns[i].Back0UpColorCell = ColorHelper.IsEmptyColor(color.Color2) ? SelectionState.tableColumns[i].Back0UpColorCell : color.Color2;
                    }
                }

                prop = DynProperty.FindProperty(properties, "property.DownTick");
                if (prop != null && prop.Value is PairColor)
                {
                    PairColor color = (PairColor)prop.Value;
                    for (int i = 0; i < SelectionState.tableColumns.Count; i++)
                    {
                        SelectionState.tableColumns[i].Font0DownColorCell = ColorHelper.IsEmptyColor(color.Color1) ? SelectionState.tableColumns[i].Font0DownColorCell : color.Color1;
                        SelectionState.tableColumns[i].Back0DownColorCell = ColorHelper.IsEmptyColor(color.Color2) ? SelectionState.tableColumns[i].Back0DownColorCell : color.Color2;
                    }
                }

                prop = DynProperty.FindProperty(properties, "property.cMIDLO");
                if (prop != null && prop.Value is PairColor)
                {
                    PairColor color = (PairColor)prop.Value;
                    tsMidLoBrush = ColorHelper.IsEmptyColor(color.Color1) ? tsMidLoBrush : color.Color1;
                    tsMidLoBrushBak = ColorHelper.IsEmptyColor(color.Color2) ? tsMidLoBrushBak : color.Color2;
                }

                prop = DynProperty.FindProperty(properties, "cMIDHI");
                if (prop != null && prop.Value is PairColor)
                {
                    PairColor color = (PairColor)prop.Value;
                    tsMidHiBrush = ColorHelper.IsEmptyColor(color.Color1) ? tsMidHiBrush : color.Color1;
                    tsMidHiBrushBak = ColorHelper.IsEmptyColor(color.Color2) ? tsMidHiBrushBak : color.Color2;
                }

                prop = DynProperty.FindProperty(properties, "property.cBIDLO");
                if (prop != null && prop.Value is PairColor)
                {
                    PairColor color = (PairColor)prop.Value;
                    tsBidLoBrush = ColorHelper.IsEmptyColor(color.Color1) ? tsBidLoBrush : color.Color1;
                    tsBidLoBrushBak = ColorHelper.IsEmptyColor(color.Color2) ? tsBidLoBrushBak : color.Color2;
                }

                prop = DynProperty.FindProperty(properties, "property.cBID");
                if (prop != null && prop.Value is PairColor)
                {
                    PairColor color = (PairColor)prop.Value;
                    tsBidBrush = ColorHelper.IsEmptyColor(color.Color1) ? tsBidBrush : color.Color1;
                    tsBidBrushBak = ColorHelper.IsEmptyColor(color.Color2) ? tsBidBrushBak : color.Color2;
                }

                prop = DynProperty.FindProperty(properties, "property.cASKHI");
                if (prop != null && prop.Value is PairColor)
                {
                    PairColor color = (PairColor)prop.Value;
                    tsAskHiBrush = ColorHelper.IsEmptyColor(color.Color1) ? tsAskHiBrush : color.Color1;
                    tsAskHiBrushBak = ColorHelper.IsEmptyColor(color.Color2) ? tsAskHiBrushBak : color.Color2;
                }

                prop = DynProperty.FindProperty(properties, "property.cASK");
                if (prop != null && prop.Value is PairColor)
                {
                    PairColor color = (PairColor)prop.Value;
                    tsAskBrush = ColorHelper.IsEmptyColor(color.Color1) ? tsAskBrush : color.Color1;
                    tsAskBrushBak = ColorHelper.IsEmptyColor(color.Color2) ? tsAskBrushBak : color.Color2;
                }

                prop = DynProperty.FindProperty(properties, "property.cQUOTE");
                if (prop != null && prop.Value is PairColor)
                {
                    PairColor color = (PairColor)prop.Value;
                    tsQuoteBrush = ColorHelper.IsEmptyColor(color.Color1) ? tsQuoteBrush : color.Color1;
                    tsQuoteBrushBak = ColorHelper.IsEmptyColor(color.Color2) ? tsQuoteBrushBak : color.Color2;
                }

                if (SelectionState == null)
                    return;

                this.SetUpMDForeColorArray();
            }
            catch { }
        }

        /// <summary>
        /// Recolours every row from its stored category; quote rows also get their bid/ask cell
        /// colours reapplied.
        /// </summary>
        private void SetUpMDForeColorArray()
        {
            if (SelectionState == null || SelectionState.TableRows == null || SelectionState.TableRows.Count == 0)
                return;

            for (int i = 0; i < SelectionState.TableRows.Count; i++)
            {
                TreeRow row = SelectionState.TableRows[i];
                TimeSaleItem tItem = row.RowData as TimeSaleItem;
                if (tItem != null)
                {
                    PairColor color = GetThemeColorsForAgressorFlag(tItem.Mode);
                    tItem.SetColors(color.Color1, color.Color2);
                    SetQuoteRowColor(tItem, row);
                }
            }
        }

        /// <summary>
        /// Passes only the up/down tick colours on to CallbackColorProperties after column
        /// properties have been applied.
        /// </summary>
        public override void AfterAppluColumnPropertiesCallback(ArrayList properties)
        {
            ArrayList list = new ArrayList();
            DynProperty up = DynProperty.FindProperty(properties, "property.UpTick");
            if (up != null)
            {
                list.Add(up);
            }

            DynProperty dn = DynProperty.FindProperty(properties, "property.DownTick");
            if (dn != null)
            {
                list.Add(dn);
            }

            CallbackColorProperties(list);
        }

        /// <summary>
        /// Base colours go under the table group, and the tick colours and per-category colours
        /// under the prints group; the tick colours are read from column 0.
        /// </summary>
        public override ArrayList ColorProperties
        {
            get
            {
                ArrayList list = new ArrayList();

                String tableSettingsColorGroup = "#0#" + Localizer.GetString("tablesettings.tableGroup");
                String printsSettingsColorGroup = "#1#" + Localizer.GetString("tablesettings.printsGroup");

                ArrayList baseColorProps = base.ColorProperties;
                foreach (DynProperty item in baseColorProps)
                {
                    item.SeparatorGroup = tableSettingsColorGroup;
                }
                list.AddRange(baseColorProps.ToArray());

                DynProperty prop = new DynProperty("property.UpTick", new PairColor(SelectionState.tableColumns[0].Font0UpColorCell, SelectionState.tableColumns[0].Back0UpColorCell), 0xb7, "property.colors_param");
                prop.SeparatorGroup = tableSettingsColorGroup;
                prop.SortIndex = -2;
                list.Add(prop);

                prop = new DynProperty("property.DownTick", new PairColor(SelectionState.tableColumns[0].Font0DownColorCell, SelectionState.tableColumns[0].Back0DownColorCell), 0xb7, "property.colors_param");
                prop.SeparatorGroup = tableSettingsColorGroup;
                prop.SortIndex = -1;
                list.Add(prop);

                string themeGroup = "property.colors_param";

                prop = new DynProperty("property.cMIDLO", new PairColor(tsMidLoBrush, tsMidLoBrushBak), 0xb7, themeGroup);
                prop.SeparatorGroup = printsSettingsColorGroup;
                prop.SortIndex = 5;
                list.Add(prop);

                prop = new DynProperty("property.cBIDLO", new PairColor(tsBidLoBrush, tsBidLoBrushBak), 0xb7, themeGroup);
                prop.SeparatorGroup = printsSettingsColorGroup;
                prop.SortIndex = 4;
                list.Add(prop);

                prop = new DynProperty("property.cBID", new PairColor(tsBidBrush, tsBidBrushBak), 0xb7, themeGroup);
                prop.SeparatorGroup = printsSettingsColorGroup;
                prop.SortIndex = 3;
                list.Add(prop);

                prop = new DynProperty("property.cASKHI", new PairColor(tsAskHiBrush, tsAskHiBrushBak), 0xb7, themeGroup);
                prop.SeparatorGroup = printsSettingsColorGroup;
                prop.SortIndex = 1;
                list.Add(prop);

                prop = new DynProperty("property.cASK", new PairColor(tsAskBrush, tsAskBrushBak), 0xb7, themeGroup);
                prop.SeparatorGroup = printsSettingsColorGroup;
                prop.SortIndex = 2;
                list.Add(prop);

                prop = new DynProperty("property.cQUOTE", new PairColor(tsQuoteBrush, tsQuoteBrushBak), 0xb7, themeGroup);
                prop.SeparatorGroup = printsSettingsColorGroup;
                prop.SortIndex = 6;
                list.Add(prop);

                return list;
            }
        }

        /// <summary>
        /// Maps a trade category to its text and background pair; Mid uses the MidLo colours, and
        /// any other category yields null.
        /// </summary>
        private PairColor GetThemeColorsForAgressorFlag(TimeSaleType tsItemType)
        {
            switch (tsItemType)
            {
                case TimeSaleType.AskHi:
                    return new PairColor(tsAskHiBrush, tsAskHiBrushBak);
                case TimeSaleType.Ask:
                    return new PairColor(tsAskBrush, tsAskBrushBak);
                case TimeSaleType.Bid:
                    return new PairColor(tsBidBrush, tsBidBrushBak);
                case TimeSaleType.BidLo:
                    return new PairColor(tsBidLoBrush, tsBidLoBrushBak);
                case TimeSaleType.Mid:
                    return new PairColor(tsMidLoBrush, tsMidLoBrushBak);
                case TimeSaleType.Quote:
                    return new PairColor(tsQuoteBrush, tsQuoteBrushBak);
                default:
                    return null;
            }
        }

        public override void ClosePanel(ClosePanelReason reason = ClosePanelReason.CLOSE)
        {
            // The chart-embedded panel ignores EXTERNAL close requests; any other reason, or a
            // standalone panel, closes normally.
            if (!_IsIntegratedChart || reason != ClosePanelReason.EXTERNAL)
            {
                base.ClosePanel(reason);
            }
        }

        /// <summary>
        /// Saves the panel XML and the properties XML as two named items that LoadSettings reads
        /// back.
        /// </summary>
        public List<SettingItem> SaveSettings()
        {
            return new List<SettingItem>()
            {
                new PanelSettingItem("settings", XmlSettings.OuterXml, "property.appearance", 0),
                new PanelSettingItem("props", xmlProperties.OuterXml, "property.appearance", 0)
            };
        }

        /// <summary>
        /// Restores each item by name and ignores unknown names. XmlResolver is null, so no
        /// external resources are fetched while parsing. Invalid XML throws from LoadXml, since
        /// nothing here catches it.
        /// </summary>
        public void LoadSettings(List<SettingItem> settings)
        {
            if (settings != null)
            {
                for (int i = 0; i < settings.Count; i++)
                {
                    if (settings[i].Name == "settings")
                    {
                        var xml = new XmlDocument();
                        xml.XmlResolver = null;
                        xml.LoadXml(settings[i].Value as string);
                        var el = xml?.DocumentElement;
                        if (el != null)
                        {
                            XmlSettings = el;
                        }
                    }
                    else if (settings[i].Name == "props")
                    {
                        var xml = new XmlDocument();
                        xml.XmlResolver = null;
                        xml.LoadXml(settings[i].Value as string);
                        var el = xml?.DocumentElement;
                        if (el != null)
                        {
                            xmlProperties = el;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
