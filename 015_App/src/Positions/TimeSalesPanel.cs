/*
 * Shows the trade prints of one instrument in a table, live or for a chosen past period, and
 * colours each row by where the trade sat against the last known bid and ask. Live messages enter
 * through newQuote and are queued to tradesPanelProcessor. TradesPanelProcessor_Process turns
 * trade messages into rows through AddTradeItem, and sends quote messages to SetInProcessQuote1,
 * which updates curBid/curAsk and may add a highlighted quote row. A past period is loaded on a
 * worker thread by GetTicksDataThread; trades that arrive during a chart-integrated load wait in
 * cachedTrades until FinishLoading replays them. Settings and colours round-trip through
 * Properties/callBack and ColorProperties/CallbackColorProperties.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Runtime.Script.Settings;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls;
using Resources;
using Instruments2;
using Core2;
using Controls2;
using Parties;
using Charting;
using RoundingSetting = Charting.CheckedValue;
using Accounts;
using QuickTableControls;
using AccountLookup;
using App.Panels;
using FormActivation;
using Data2;
using TableRow = QuickTableControls.TableRow;
#endregion

using AdvancedStyle = com.TalnoNor.Trading.controls.AdvancedStyle;
using ColumnDefinition = QuickTableControls.QuickTableColumn;
using VolumeProfileData = Charting3.CashFilter;
using InstrumentSortType = SymbolOptions.SymbolOptions2;
using TimeFrame = Parties.TimeFrame;
using ChartDataCollection = Charting3.ChartHost;
using __na862ef9919f5b4e090fc93be = Charting.TimeAndSalesGroup;
using __n1aee3bbaf8a7a907dee17e66 = Charting.TimeAndSalesMode;
namespace Positions
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    /// <summary>
    /// Панель ленты сделок (Time &amp; Sales) по выбранному инструменту
    /// </summary>
    [ScreenName("TimeSalesPanel")]
    public partial class TimeSalesPanel : ApplicationPanelBase
    {
        #region Локальные переменные

        /// <summary>
        /// Источник котировок
        /// </summary>
        private Utilities.EventQueue<QuoteMessage> tradesPanelProcessor;

        /// <summary>
        /// формат времени
        /// </summary>
        protected string timeFormat = m_LongTimeFormat;

        /// <summary>
        /// формат времени с точностью до секунд
        /// </summary>
        protected static string m_LongTimeFormat = "HH:mm:ss";
        /// <summary>The time format a new row starts with (the panel's default, seconds).</summary>
        public static string DefaultTimeFormat => m_LongTimeFormat;

        /// <summary>
        /// формат времени с точностью до миллисекунд
        /// </summary>
        protected static string m_ShortTimeFormat = "HH:mm:ss:fff";

        /// <summary>
        /// Количество знаков после запятой при округлении
        /// </summary>
        private int RoundedLotsRoundToDigits = 0;

        /// <summary>
        /// Отображать ли объем в лотах с округлением
        /// </summary>
        private bool showAsLots;

        /// <summary>
        /// Режим отображения объема
        /// </summary>
        private LotsMode m_LotsMode = LotsMode.General;

        /// <summary>
        /// текущая цена бид на данный момент - для выбора агрессора
        /// </summary>
        protected double curBid;
        /// <summary>
        /// текущая цена аск на данный момент - для выбора агрессора
        /// </summary>
        protected double curAsk;
        /// <summary>
        /// текущий объем аск
        /// </summary>
        private double curAskVol;
        /// <summary>
        /// текущий объем бид
        /// </summary>
        private double curBidVol;
        /// <summary>
        /// Snapshot of curBid taken by GetAgressorItemType just before each classification, so one
        /// ClassifyQuote call works from a single bid value even if curBid is replaced meanwhile.
        /// </summary>
        private double tCurBid;
        /// <summary>
        /// Snapshot of curAsk, taken together with tCurBid in GetAgressorItemType and passed to
        /// ClassifyQuote.
        /// </summary>
        private double tCurAsk;
        /// <summary>
        /// отображать ли аск-бид объем связке таймэндсэйла и стакана
        /// </summary>
        protected bool drawAskBidForTrades;
        /// <summary>
        /// Показывать ли строки котировок аск/бид
        /// </summary>
        private bool _showAskBidInfo;
        /// <summary>
        /// Агрегация сделок
        /// </summary>
        private bool isQuoteLevel2;
        /// <summary>
        /// Показывать только сделки с различными контрагентами
        /// </summary>
        private bool _showOnlyDifferentCounterparties;
        /// <summary>
        /// Backing field of IsSeparatedSource; when true, CanAggregate requires a matching buyer or
        /// seller source, aggregation blanks one source with "-", and the buyer/seller source
        /// columns replace the exchange column.
        /// </summary>
        private bool isSeparatedSource;
        /// <summary>
        /// True in live mode; LoadInstrumentForPeriod sets it to false, after which only messages
        /// accepted by _instrumentStreaming are processed and ClassifyQuote ignores bid/ask and
        /// uses the message flag alone.
        /// </summary>
        private bool m_IsRealTime = true;
        /// <summary>
        /// Fixed in the constructor; when true the header, several menu items and columns are
        /// hidden, trades are cached during loading, and the hotkey close is ignored.
        /// </summary>
        private bool chartIntegrated;
        /// <summary>
        /// Предыдущая котировка
        /// </summary>
        protected Quote1Message previousQuote = null;

        private AdvancedControls.AdvancedPanel TimeSalesHeaderPanel;
        private Panel SymbolsLookupPanel;
        private Panel noData;
        private AdvancedStyle.AdvancedLabel infoLabel;
        private AdvancedSymbolLookup symbolsLookup;
        /// <summary>
        /// Set when OnLookupGetFocus had to reveal a hidden toolbar; the next lost focus or symbol
        /// selection hides the toolbar again and clears this flag.
        /// </summary>
        private bool lookupShownBySysytem;
        /// <summary>
        /// Filled by callBack from the hidden "symbol" property; PopulateSymbols resolves it to an
        /// instrument, selects it in the lookup and then clears it.
        /// </summary>
        private InstrumentDescription instrumentDescriptionToSelect;
        /// <summary>
        /// Set by every AddTradeItem call and cleared by SetInProcessQuote1, so that a quote update
        /// after a trade adds a quote row even when bid, ask and sizes are unchanged.
        /// </summary>
        private bool needRepopulate;
        /// <summary>
        /// Set by AccountLinking_In and consumed by the next RecalculateTotal, which marks every
        /// row dirty once and clears it.
        /// </summary>
        private bool m_NeedRepopulate;
        /// <summary>
        /// Source of row ids: its string value becomes the ItemId of each new trade or quote row,
        /// and it is raised with Interlocked.Increment after each processed trade (aggregated ones
        /// included) and each quote row.
        /// </summary>
        private int itemCounter;

        /// <summary>
        /// Context-menu items created in jbInit; preparePopup refreshes their visibility and check
        /// marks each time the menu opens.
        /// </summary>
        private ToolStripMenuItem clearAllMenuItem;
        private ToolStripMenuItem Quote2SubscribeMenu;
        private ToolStripMenuItem AggregationMenu;
        private ToolStripMenuItem scrollHideUnhideMenu;

        /// <summary>
        /// Instrument whose listener subscriptions this panel holds; it follows the lookup
        /// selection in live mode but is set directly by LoadInstrumentForPeriod, so it can differ
        /// from CurrentInstrument.
        /// </summary>
        private Trading.Orders.IInstrument subscribedInstrument;
        private string noDataText;
        private string loadingText;
        /// <summary>
        /// Trades that arrive while a chart-integrated load runs; every enqueue and drain happens
        /// under a lock on this queue, ProcessCachedTrades replays it after a normal finish, and
        /// FinishLoading clears it after an abort.
        /// </summary>
        private Queue<Quote3Message> cachedTrades = new Queue<Quote3Message>();
        /// <summary>
        /// Types that a dragged object must match exactly for TradesPanel_DragEnter to allow a
        /// copy; the constructor sets it to singleTypes.
        /// </summary>
        private Type[] excludedTypes;
        /// <summary>
        /// Live-message filter built by LoadInstrumentForPeriod from the period bounds and broker
        /// filter; while not real time, a null filter drops every message.
        /// </summary>
        private Func<QuoteMessage, bool> _instrumentStreaming;
        /// <summary>
        /// Non-null while a history load runs; IsLoading reads it, CancelLoading aborts and clears
        /// it, and FinishLoading clears it after a normal finish.
        /// </summary>
        private Thread loadThread;
        private object panelContext;

        /// <summary>
        /// Foreground and background colours for each trade kind; ThemeChanged loads them from the
        /// theme, CallbackColorProperties overrides them with non-empty user colours, and
        /// GetItemColors maps a kind to its pair.
        /// </summary>
        private Color cMIDLO;
        private Color cBIDLO;
        private Color cBID;
        private Color cASKHI;
        private Color cASK;
        private Color cQUOTE;
        private Color cMIDLOBackground;
        private Color cBIDLObackground;
        private Color cBIDbackground;
        private Color cASKHIbackground;
        private Color cASKbackground;
        private Color cQUOTEbackground;

        /// <summary>
        /// Used with noData.Invoke so the loader thread can change the no-data panel on the thread
        /// that owns it.
        /// </summary>
        private delegate void InfoPanelVisibilityAndSetTextDelegate(bool vis, string text);

        #endregion

        /// <summary>
        /// Событие завершения загрузки данных
        /// </summary>
        public event EventHandler DataLoadFinished;

        /// <summary>
        /// Raised at the end of FinishLoading, after aborted loads as well as finished ones.
        /// </summary>
        private void OnDataLoadFinished()
        {
            if (DataLoadFinished != null)
                DataLoadFinished.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Switching modes clears the table first, then sets the header height (52 for history, 26
        /// live) and the row cap (100000 for history, 100 live).
        /// </summary>
        private bool IsRealTime
        {
            get { return m_IsRealTime; }
            set
            {
                PositionStore.ResetRows();
                m_IsRealTime = value;
                if (!m_IsRealTime)
                    TimeSalesHeaderPanel.Height = 52;
                else
                    TimeSalesHeaderPanel.Height = 26;
                PositionStore.MaxRowCount = m_IsRealTime ? 100 : 100000;
            }
        }

        /// <summary>
        /// Turning the info off removes the quote rows already in the table; turning it on only
        /// lets SetInProcessQuote1 add new quote rows. Either way the ask/bid column visibility is
        /// recomputed.
        /// </summary>
        public bool IsAskBidInfoVisible
        {
            get { return _showAskBidInfo; }
            set
            {
                _showAskBidInfo = value;
                if (!value)
                    RemoveQuoteRows();
                ApplyColumnVisibility();
            }
        }

        /// <summary>
        /// Reads the lookup's selection, which may not be the instrument loaded by
        /// LoadInstrumentForPeriod.
        /// </summary>
        public Trading.Orders.IInstrument CurrentInstrument
        {
            get { return symbolsLookup.SelectedInstrument; }
        }

        /// <summary>
        /// The header panel follows the toolbar flag, and the search control gets the lookup panel
        /// only while the toolbar is shown, null otherwise.
        /// </summary>
        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            set
            {
                TimeSalesHeaderPanel.Visible = base.ShowToolBar = value;
                SetUpSearchControl(null, ShowToolBar ? SymbolsLookupPanel : null, false);
            }
        }

        /// <summary>
        /// Copies the theme's trade colours into the colour fields, then applies table colours and
        /// recolours rows already shown; the header back colour of the table is left alone when
        /// chart integrated.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            var colors = AppContext2.Instance.ThemeColors.Colors;
            cMIDLO = colors.TS_cMIDLO;
            cBIDLO = colors.TS_cBIDLO;
            cBID = colors.TS_cBID;
            cASKHI = colors.TS_cASKHI;
            cASK = colors.TS_cASK;
            cQUOTE = colors.TS_cQUOTE;
            cASKHIbackground = colors.TS_cASKHIbackground;
            cASKbackground = colors.TS_cASKbackground;
            cBIDbackground = colors.TS_cBIDbackground;
            cBIDLObackground = colors.TS_cBIDLObackground;
            cMIDLOBackground = colors.TS_cMIDLObackground;
            cQUOTEbackground = colors.TS_cQUOTEbackground;
            if (PositionStore != null)
            {
                if (!chartIntegrated)
                    PositionStore.HeaderBackColor = colors.TS_TableBackColor;
                PositionStore.BorderColor = colors.TS_GridColor;
                PositionStore.AlternateRowBackColor = colors.TS_RowBackColor;
                PositionStore.SelectionBackColor = colors.TS_SelectionBackColor;
                PositionStore.SelectionForeColor = colors.TS_SelectionForeColor;
                // Every column gets the theme's up/down tick colours, though setAskStateColor
                // reads them from column 0 only.
                for (int i = 0; i < PositionStore.tableColumns.Count; i++)
                {
                    PositionStore.tableColumns[i].ValueUpBackColor = colors.TS_ValueUpBackColor;
                    PositionStore.tableColumns[i].ValueUpForeColor = colors.TS_ValueUpForeColor;
                    PositionStore.tableColumns[i].ValueDownBackColor = colors.TS_ValueDownBackColor;
                    PositionStore.tableColumns[i].ValueDownForeColor = colors.TS_ValueDownForeColor;
                }
                // Existing rows keep stale colours unless recoloured here from their stored kind.
                RefreshRowColors();
            }
            if (PositionStore != null)
                PositionStore.RequestRepaint();
            if (symbolsLookup != null)
                symbolsLookup.LoadThemeResources();
            if (TimeSalesHeaderPanel != null)
                TimeSalesHeaderPanel.BackColor = colors.Window_BackgroundColor;
        }

        public LotsMode LotsMode { get => m_LotsMode; set => m_LotsMode = value; }

        /// <summary>
        /// Digits used in the "F" format of lot sizes; for example 2 turns 3.456 into "3.46".
        /// </summary>
        public int RoundedLotsPrecision { get => RoundedLotsRoundToDigits; set => RoundedLotsRoundToDigits = value; }

        /// <summary>
        /// Setting this also recomputes the exchange and buyer/seller source columns and rebuilds
        /// the column menu, so assign it before rows that rely on those columns.
        /// </summary>
        public bool IsSeparatedSource
        {
            get { return isSeparatedSource; }
            set
            {
                isSeparatedSource = value;
                UpdateTableColumnVisiblity(value);
                PositionStore?.RebuildColumnMenu();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Keeps the lookup positioned relative to the panel's right edge after every resize.
            AccountSelection.SelectorLayout.SetMultiModeComboBoxPosition(this.Width - 25, symbolsLookup, null, 200, 98);
        }

        /// <summary>
        /// Регистрация событий таблицы
        /// </summary>
        public TimeSalesPanel(Charting.AppContext app, bool addDetailsPanel, bool isQuoteLevel1, bool satelite, bool chartIntegrated = false, bool sendKeyDownToHotkey = false) : base(app, satelite)
        {
            // Ask/bid support follows whether the Quote2Subscribe key is hidden; it decides the
            // extra Tick2 subscription, the menu item and whether callBack reads the ask/bid
            // setting.
            drawAskBidForTrades = !Localizer.IsHidden("TimeAndSales.Quote2Subscribe");
            this.chartIntegrated = chartIntegrated;
            zdq = true;
            zch = true;
            zcg = true;
            // zjc takes the sendKeyDownToHotkey argument; the other flags above are set as they
            // stand.
            zjc = sendKeyDownToHotkey;

            // jbInit creates PositionStore and the menus, so it has to run before any code below
            // touches the table.
            jbInit();

            // Панель котировок
            TimeSalesHeaderPanel = new AdvancedControls.AdvancedPanel();
            TimeSalesHeaderPanel.Dock = DockStyle.Top;
            TimeSalesHeaderPanel.TabStop = false;
            this.Controls.Add(TimeSalesHeaderPanel);
            // Панель символьного поиска
            SymbolsLookupPanel = new Panel();
            SymbolsLookupPanel.Size = new Size(22, 25);
            SymbolsLookupPanel.AutoSize = true;
            // The lookup panel sits at the header's right edge and stays there because it is
            // anchored top-right.
            SymbolsLookupPanel.Location = new Point(TimeSalesHeaderPanel.Width - SymbolsLookupPanel.Width, 0);
            SymbolsLookupPanel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            TimeSalesHeaderPanel.Controls.Add(SymbolsLookupPanel);

            // Перетаскивание инструментов в таблицу
            PositionStore.AllowDrop = true;
            // Drops go through AccessControl in TradesPanel_DragDrop; TradesPanel_DragEnter
            // decides whether the cursor shows a copy.
            PositionStore.DragEnter += TradesPanel_DragEnter;
            PositionStore.DragDrop += TradesPanel_DragDrop;

            // Chart-integrated panels get a search control without the lookup panel; others get it
            // and zero padding on CommandHandler.
            if (chartIntegrated)
            {
                this.InitializeSearchControl(null, null);
            }
            else
            {
                this.InitializeSearchControl(null, SymbolsLookupPanel);
                CommandHandler.Padding = new Padding(0, 0, 0, 0);
            }

            // The lookup's SymbolChanged event is the path by which a user's choice reaches
            // symbolsLookup_SelectedItemsChange and the subscriptions.
            this.symbolsLookup = new AdvancedSymbolLookup(UserSession.Current, TradeHistory.SubscriptionFlags.Tick2, (ChartSymbol)null);
            this.symbolsLookup.SymbolChanged += symbolsLookup_SelectedItemsChange;
            symbolsLookup.LostFocus += SymbolsLookup_LostFocus;
            symbolsLookup.SetBounds(0, 0, 200, 21);
            this.TimeSalesHeaderPanel.Controls.Add(symbolsLookup);
            zbn = symbolsLookup;
            // The header is sized to the lookup plus 3 pixels, replacing the heights set by
            // IsRealTime.
            TimeSalesHeaderPanel.Height = symbolsLookup.Height + 3;

            // Set only after the lookup exists, because the ShowToolBar setter hands
            // SymbolsLookupPanel to SetUpSearchControl.
            this.ShowToolBar = true;

            ProcessHotkeysMenu();
            // Loads theme colours before any row can be created, so GetItemColors never reads
            // unset fields.
            ThemeChanged();
            zdk = true;
            UpdatePanelName();

            HelpTopic = "timesales.helpindex";
            ApplyColumnVisibility();
            Localize();

            ProcessHotkeysMenu();

            // Chart-integrated mode hides the header and toolbar, hides columns 0 and 4, sets sort
            // mode None and replaces the row cap of 100 from jbInit with -1.
            if (chartIntegrated)
            {
                TimeSalesHeaderPanel.Visible = false;
                ziu = false;
                zdo = false;
                PositionStore.tableColumns[0].Hidden = true;
                PositionStore.tableColumns[1].avxn = false;
                PositionStore.tableColumns[4].Visible = false;
                PositionStore.qeh = QuickTableMode.None;
                PositionStore.MaxRowCount = -1;
                ShowToolBar = false;
            }

            ExcludedTypes = singleTypes;
            // Created last, after the table and lookup exist; newQuote pushes every message here
            // and TradesPanelProcessor_Process handles each one.
            tradesPanelProcessor = new Utilities.EventQueue<QuoteMessage>("TimeSalesProcessor", true);
            tradesPanelProcessor.Process += TradesPanelProcessor_Process;
        }

        /// <summary>
        /// Defers the row refresh: RecalculateTotal sees m_NeedRepopulate and marks all rows dirty
        /// once.
        /// </summary>
        public override void AccountLinking_In(List<com.TalnoNor.Trading.cache.Account> accounts, ApplicationPanelBase app = null)
        {
            base.AccountLinking_In(accounts, app);
            m_NeedRepopulate = true;
        }

        #region Инструменты

        /// <summary>
        /// Инструменты которые допускается перетаскивать в панель
        /// </summary>
        public Type[] ExcludedTypes
        {
            get { return excludedTypes; }
            set { excludedTypes = value; }
        }

        /// <summary>
        /// Обработка перетаскивания в панель
        /// </summary>
        private void TradesPanel_DragDrop(object sender, DragEventArgs e)
        {
            // A string payload is wrapped into a one-element array and an object[] payload is
            // passed as is; nothing happens when AccessControl.Instance is null.
            if (e.Data.GetDataPresent(typeof(string)))
            {
                object data = e.Data.GetData(typeof(string));
                if (data != null && AccessControl.Instance != null)
                    AccessControl.Instance.attach(this, new object[] { data });
            }
            else if (e.Data.GetDataPresent(typeof(object[])))
            {
                object[] data = (object[])e.Data.GetData(typeof(object[]));
                if (data != null && AccessControl.Instance != null)
                    AccessControl.Instance.attach(this, data);
            }
        }

        /// <summary>
        /// Проверка на возможность перетаскивания инструмента в панель
        /// </summary>
        private void TradesPanel_DragEnter(object sender, DragEventArgs e)
        {
            // An object[] payload is checked before a string, so data offering both is treated as
            // an instrument array.
            object[] data = null;
            if (e.Data.GetDataPresent(typeof(object[]))) //Drag instrument
                data = (object[])e.Data.GetData(typeof(object[]));
            else if (e.Data.GetDataPresent(typeof(string))) //Drag news tag
                data = new object[] { e.Data.GetData(typeof(string)) };
            
            // Only the first element decides: the loop returns on it, so [listed type, other]
            // gives Copy and [other, listed type] gives None; an empty or missing payload ends in
            // None.
            if (data != null)
                foreach (object obj in data)
                {
                    bool lockControl = true;
                    foreach (Type type in ExcludedTypes)
                        if (obj.GetType() == type)
                            lockControl = false;
                    if (lockControl)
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
            e.Effect = DragDropEffects.None;
        }


        /// <summary>
        /// Получение потиковых данных инструмента за период, заданный настройками графика
        /// </summary>
        /// <param name="instrument">Инструмент</param>
        /// <param name="settings">Настройки графика</param>
        /// <param name="brokerFilter">Фильтр брокеров</param>
        /// <param name="onlyMainSession">Флаг, определяющий, использовать ли только сделки основной торговой сессии или все сделки</param>
        public void LoadInstrumentForSettings(Trading.Orders.IInstrument instrument, __na862ef9919f5b4e090fc93be settings, VolumeProfileData brokerFilter, bool onlyMainSession)
        {
            // Acts only when the mode is PriceRange and the date range resolves; the two doubles
            // are read as DateTime ticks, and a null settings object does nothing.
            if (settings != null)
            {
                if (settings.mode == __n1aee3bbaf8a7a907dee17e66.PriceRange)
                {
                    double from, to;
                    if (settings.dateRange.TryGetRange(out from, out to))
                        this.LoadInstrumentForPeriod(instrument, new DateTime((long)from), new DateTime((long)to), brokerFilter, onlyMainSession);
                }
            }
        }

        /// <summary>
        /// Чтение потиковых данных инструмента за период
        /// </summary>
        /// <param name="newInstrument">Инструмент</param>
        /// <param name="dt1">Время начала периода истории</param>
        /// <param name="dt2">Время конца периода истории</param>
        /// <param name="brokerFilter">Фильтр брокеров</param>
        /// <param name="onlyMainSession">Флаг, определяющий, использовать ли только сделки основной торговой сессии или все сделки</param>
        public void LoadInstrumentForPeriod(Trading.Orders.IInstrument newInstrument, DateTime dt1, DateTime dt2, VolumeProfileData brokerFilter, bool onlyMainSession)
        {
            // A null instrument leaves the table, subscriptions and mode unchanged.
            if (newInstrument == null)
                return;
            // Column visibility is fixed for the new instrument before any row of the period is
            // added.
            UpdateTableColumnVisiblity(newInstrument);
            // The field is set directly, so the setter's row reset, header height and row cap are
            // not applied here; GetTicksDataInternal clears the rows itself.
            m_IsRealTime = false;

            // Subscriptions change only when the instrument does: Tick3 for RealVolumeWSingleTick,
            // Tick2 otherwise.
            if (subscribedInstrument != newInstrument)
            {
                // The tick channel depends on the volume mode. Both channels are unsubscribed from
                // the old instrument, as the symbol lookup may have subscribed it to both.
                subscribedInstrument?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Tick2, 0);
                subscribedInstrument?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Tick3, 0);
                subscribedInstrument = newInstrument;
                subscribedInstrument?.SubscribeListener(this, subscribedInstrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.RealVolumeWSingleTick ? TradeHistory.SubscriptionFlags.Tick3 : TradeHistory.SubscriptionFlags.Tick2, 0, true);
            }

            var session = Charting.AppContext.Instance;
            // The period is passed on in local time; GetTicksDataThread converts it back to
            // server-time ticks for the query.
            DateTime from = session.GetSettings().ToLocalTime(dt1, UserSession.Current.DCache);
            DateTime to = session.GetSettings().ToLocalTime(dt2, UserSession.Current.DCache);

            // The live filter below is assigned after the loader starts and is built from the
            // original dt1 and dt2, not the converted local times.
            GetTicksDataInternal(from, to, brokerFilter, onlyMainSession);
            // While not real time, TradesPanelProcessor_Process passes only messages whose cTime
            // lies within dt1..dt2 inclusive and that the broker filter allows.
            _instrumentStreaming = (QuoteMessage message) => message.cTime >= dt1 && message.cTime <= dt2 && brokerFilter.IsAllowed(message);
        }

        /// <summary>
        /// Запуск потока чтения потиковых данных
        /// </summary>
        /// <param name="dt1">Время начала периода истории</param>
        /// <param name="dt2">Время конца периода истории</param>
        /// <param name="brokerFilter">Фильтр брокеров</param>
        /// <param name="onlyMainSession">Флаг, определяющий, использовать ли только сделки основной торговой сессии или все сделки</param>
        private void GetTicksDataInternal(DateTime dt1, DateTime dt2, VolumeProfileData brokerFilter, bool onlyMainSession)
        {
            // Nothing loads until an instrument is subscribed.
            if (subscribedInstrument == null)
                return;
            // Any running load is aborted first so only one loader writes to the table, then the
            // table is emptied and shows the loading text.
            CancelLoading();
            PositionStore.ResetRows();
            PositionStore.EmptyText = loadingText;
            // Arguments go into one object[] in the order instrument, dt1, dt2, brokerFilter,
            // onlyMainSession; GetTicksDataThread unpacks them by the same indices.
            loadThread = ThreadPool2.StartThread(new WaitCallback(GetTicksDataThread), new object[] { subscribedInstrument, dt1, dt2, brokerFilter, onlyMainSession });

            if (LoadingStateChanged != null)
                LoadingStateChanged.Invoke();
        }

        /// <summary>
        /// Прервать поток загрузки потиковых данных
        /// </summary>
        public void CancelLoading()
        {
            // The abort is caught by the loader's ThreadAbortException handler, whose finally
            // block still calls FinishLoading. LoadingStateChanged is raised even when no load was
            // running.
            if (loadThread != null)
            {
                loadThread.Abort();
                loadThread = null;
            }

            if (LoadingStateChanged != null)
                LoadingStateChanged.Invoke();
        }

        /// <summary>
        /// Идет ли загрузка потиковых данных
        /// </summary>
        public bool IsLoading
        {
            // True from the start of GetTicksDataInternal until CancelLoading or a normal
            // FinishLoading clears loadThread.
            get { return loadThread != null; }
        }

        /// <summary>
        /// The panel's table of prints, as the chart reads it when it shows the panel beside its
        /// bars (the all-price panel gives its table the same name).
        /// </summary>
        public QuickTable DataStore => PositionStore;

        /// <summary>
        /// Событие изменения состояния загрузки
        /// </summary>
        public event RefreshHandler LoadingStateChanged;

        /// <summary>
        /// Поток загрузки потиковых данных
        /// </summary>
        private void GetTicksDataThread(object obj)
        {
            // Unpacks the array built in GetTicksDataInternal; the indices and casts must match
            // it.
            object[] args = (object[])obj;
            Trading.Orders.IInstrument newInstrument = (Trading.Orders.IInstrument)args[0];

            DateTime dt1_ = (DateTime)args[1];
            DateTime dt2_ = (DateTime)args[2];
            VolumeProfileData brokerFilter = (VolumeProfileData)args[3];

            bool onlyMainSession = (bool)args[4];

            // Stays true on abort or error, and becomes false only when the table holds rows at
            // the end of the load.
            bool isInfoLabelVisible = true; //Требуется ли отображать надпись "Нет данных для отображения"
            bool isAborting = false;
            ChartDataCollection tradeData = null;
            try
            {
                var session = Charting.AppContext.Instance;
                com.TalnoNor.Trading.cache.Account account = UserSession.Current?.GetCurrentUser()?.Account;
                // Local times go back to server-time ticks; dt12 and dt22 also bound the prints
                // accepted below.
                long dt12 = session.GetSettings().ToServerTime(dt1_, UserSession.Current.DCache, false).Ticks;
                long dt22 = session.GetSettings().ToServerTime(dt2_, UserSession.Current.DCache, false).Ticks;

                var data = new HistoryQuery();
                // With no current user account the query goes out with an empty account id and no
                // spread plan.
                data.InstrumentsAccount = account != null ? account.AccountId : "";
                data.StartTicks = dt12;
                data.EndTicks = dt22;

                data.SetInstrument(newInstrument);
                data.SetIncremental(false);
                data.ChartIntegrated = chartIntegrated;
                // The first TimeFrame argument is chosen by volume mode, 4 for
                // RealVolumeWSingleTick and 1 otherwise.
                data.Options = new TimeFrame(
                    newInstrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.RealVolumeWSingleTick ? 4 : 1,
                    account != null ? account.SpreadPlan : null);
                data.Options.OnlyMainSession = onlyMainSession;

                // Конец периода не позже текущего времени
                long epochNowDST = Utils.ServerUtcTime.Ticks;
                // The end is clamped to server now: a period ending an hour ahead ends at the
                // current server time instead.
                if (dt22 > Utils.ServerUtcTime.Ticks)
                    dt22 = epochNowDST;
                data.EndTicks = dt22;

                try
                {
                    // Switch86282 is turned off whenever other history requests are still pending.
                    if (session.GetConnections().PendingHistoryRequests.Count > 0)
                        data.Switch86282 = false;

                    // Blocks this worker by polling every 100 ms until the collection stops
                    // loading; an abort interrupts the sleep.
                    tradeData = ChartDataCollection.LoadTradeHistory(newInstrument != null ? newInstrument.InstrumentDescription : null, data, UserSession.Current, true);

                    while (tradeData.Loading)
                        Thread.Sleep(100);
                }
                catch (ThreadAbortException)
                {
                    // Rethrown so the outer handler marks the load as aborted; any other error is
                    // logged and treated as no data.
                    throw;
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                    tradeData = null;
                }

                if (tradeData != null && tradeData.Count > 0)
                {
                    int arrCount = tradeData.Count;
                    SeriesCacheEntry histBuffer = UserSession.Current.DCache.GetSeriesEntry(newInstrument);
                    // Prints are kept only when LeftTicks lies in the half-open range [dt12,
                    // dt22): a print exactly at the end is dropped, one exactly at the start kept.
                    for (int i = 0; i < arrCount; i++)
                    {
                        if (tradeData.GetTradePrints()[i].LeftTicks >= dt12 && tradeData.GetTradePrints()[i].LeftTicks < dt22)
                        {
                            var tick = tradeData.GetTradePrints()[i];
                            // RealVolumeWSingleTick prints use GetData(1) and their real volume;
                            // other modes use GetData(0) and count each print as size 1.
                            double Price = newInstrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.RealVolumeWSingleTick ? tick.GetData(1) : tick.GetData(0);
                            double Size = newInstrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.RealVolumeWSingleTick ? tick.Volume : 1d;
                            Quote3Message.AgressorFlagType LType = tick.AgressorFlag;

                            // Prints rejected by the broker filter are skipped entirely and get no
                            // row.
                            if (brokerFilter.IsAllowed(tick.Kind))
                            {
                                // In RealVolumeMultiplyByPrice mode the side comes from the price
                                // change against the previous print: 10.50 then 10.60 gives Ask,
                                // 10.60 then 10.55 gives Bid, an equal price keeps the print's own
                                // flag. The previous print is taken even if it fell outside the
                                // range or filter.
                                if (newInstrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.RealVolumeMultiplyByPrice && i > 0)
                                {
                                    double prevPrice = tradeData.GetTradePrints()[i - 1].GetData(0);
                                    if (Price > prevPrice)
                                        LType = Quote3Message.AgressorFlagType.Ask;
                                    else if (Price < prevPrice)
                                        LType = Quote3Message.AgressorFlagType.Bid;
                                }

                                var data_ = new Quote3Message();
                                data_.TradableId = newInstrument.TradableId;
                                data_.QuoteRouteId = newInstrument.QuoteRouteId;
                                data_.Price = Price;
                                data_.Size = Size;
                                data_.LType = LType;
                                data_.cTime = tick.LeftTime;
                                // Broker names come from the series cache: the high 16 bits of
                                // Kind give the buyer, the low 16 bits the seller.
                                if (histBuffer != null && tick.Kind.HasValue)
                                {
                                    data_.BuyerSource = histBuffer.GetBrokerText(tick.Kind.Value.High16);
                                    data_.SellerSource = histBuffer.GetBrokerText(tick.Kind.Value.Low16);
                                }
                                // Rows are added from this worker thread through the same
                                // AddTradeItem used for live trades.
                                AddTradeItem(data_, newInstrument);
                            }
                        }
                    }
                }

                // The no-data label is decided by the table's row count, so rows already present
                // also suppress it.
                if (PositionStore.Rows.Count > 0)
                    isInfoLabelVisible = false;
            }
            catch (ThreadAbortException)
            {
                isAborting = true;
            }
            catch
            {
                // Any other failure leaves the table empty rather than half filled.
                PositionStore.ResetRows();
            }
            finally
            {
                // The loaded collection is released on every exit path, including abort.
                if (tradeData != null)
                    tradeData.Remove();

                // Runs on every exit path, so loading state, cached trades and the no-data label
                // are always settled.
                FinishLoading(isInfoLabelVisible, isAborting);
            }
        }


        /// <summary>
        /// Метод, вызываемый при завершении потока загрузки потиковых данных
        /// </summary>
        /// <param name="isInfoPanelVisible">Если true - отображается строка "Нет данных для отображения"</param>
        /// <param name="isAborting">Загрузка была прервана</param>
        public void FinishLoading(bool isInfoPanelVisible, bool isAborting)
        {
            // Reset first so that, unless the branch below changes it, an empty table shows the
            // no-data text.
            PositionStore.EmptyText = noDataText;

            // After an abort the rows and cached trades are dropped. If the abort came from
            // GetTicksDataInternal starting a new load, loadThread already points at the new
            // thread, so IsLoading is true and the loading text stays.
            if (isAborting)
            {
                PositionStore.ResetRows();
                lock (cachedTrades) cachedTrades.Clear();

                if (IsLoading)
                    PositionStore.EmptyText = loadingText;
                else
                    ShowNoDataInfo(isInfoPanelVisible);
            }
            else
            {
                // loadThread is cleared before draining, so trades arriving now wait on the
                // cachedTrades lock and are then added directly after the replayed ones, keeping
                // arrival order.
                loadThread = null;
                ProcessCachedTrades();
                ShowNoDataInfo(isInfoPanelVisible);
            }

            // The table is repainted only when the no-data label is shown.
            if (isInfoPanelVisible)
                PositionStore.RequestRepaint();

            OnDataLoadFinished();

            LoadingStateChanged?.Invoke();
        }

        /// <summary>
        /// Drains the queue in arrival order under the same lock TradesPanelProcessor_Process uses,
        /// adding each trade against the current subscribed instrument.
        /// </summary>
        protected virtual void ProcessCachedTrades()
        {
            lock (cachedTrades)
            {
                while (cachedTrades.Count > 0)
                    AddTradeItem(cachedTrades.Dequeue(), subscribedInstrument);
            }
        }

        /// <summary>
        /// Установка видимости информационной панели "Нет данных"
        /// </summary>
        protected void ShowNoDataInfo(bool isInfoPanelVisible)
        {
            // Called from the loader thread, so the change is marshalled through noData.Invoke
            // onto the panel's UI thread.
            if (isInfoPanelVisible)
            {
                string text = Localization2.Translate("panel.timeSales.No data available");
                noData.Invoke(new InfoPanelVisibilityAndSetTextDelegate(InfoPanelVisibilityAndSetText), new object[] { true, text });
            }
            else
                noData.Invoke(new InfoPanelVisibilityAndSetTextDelegate(InfoPanelVisibilityAndSetText), new object[] { false, null });
        }

        protected virtual void InfoPanelVisibilityAndSetText(bool vis, string text = null)
        {
            // Chart-integrated panels never show the overlay panel; they rely on the table's empty
            // text instead.
            if (vis && !chartIntegrated)
            {
                noData.Visible = true;
                noData.BringToFront();
                infoLabel.Text = text;
            }
            else
                noData.Visible = false;
        }

        #endregion

        #region Публичные функции

        private void SymbolsLookup_LostFocus(object sender, EventArgs e)
        {
            // Hides the toolbar only if OnLookupGetFocus revealed it, leaving a user-shown toolbar
            // in place.
            if (lookupShownBySysytem)
            {
                ShowToolBar = false;
                lookupShownBySysytem = false;
            }
        }

        /// <summary>
        /// возвращает инструмент, на который подписана панель
        /// </summary>
        public override Trading.Orders.IInstrument getInstrument()
        {
            // Returns the subscribed instrument, not the lookup selection.
            return subscribedInstrument;
        }

        /// <summary>
        /// функция перевода 
        /// </summary>
        public override void Localize()
        {
            // The table's no-data and loading texts are set only for chart-integrated panels;
            // otherwise noDataText and loadingText keep their previous values.
            base.Localize();

            if (symbolsLookup != null)
            {
                symbolsLookup.Localize();
                Forms2.ToolTipService.Instance().SetToolTip(symbolsLookup, Localization2.Translate("symbolsLookup.Tooltip.Text"), false, false);
            }
            
            if (chartIntegrated)
            {
                noDataText = Localization2.Translate("panel.timeSales.NoDataToDisplay");
                loadingText = Localization2.Translate("panel.timeSales.LoadingData"); 

                if (PositionStore != null)
                    PositionStore.EmptyText = noDataText;
            }
        }


        /// <summary>
        /// Обработчик выбора инструмента в строчке выбора инструмента
        /// </summary>
        protected virtual void symbolsLookup_SelectedItemsChange(object sender)
        {
            // Clearing bid and ask makes ClassifyQuote fall back to the message flag until
            // SetInProcessQuote1 receives the new instrument's first quote.
            this.curAsk = 0;
            this.curBid = 0;
            this.InfoPanelVisibilityAndSetText(false, null);
            // A toolbar revealed by OnLookupGetFocus is hidden again once a symbol has been
            // chosen.
            if (lookupShownBySysytem)
            {
                ShowToolBar = false;
                lookupShownBySysytem = false;
            }

            Trading.Orders.IInstrument instrument = this.CurrentInstrument;
            UpdateTableColumnVisiblity(instrument);

            // An empty selection empties the table and stops here.
            if (instrument == null)
            {
                PositionStore.ResetRows();
                return;
            }

            try
            {
                if (this.symbolsLookup.SelectedInstrument != instrument)
                {
                    this.symbolsLookup.SelectInstrumentInternalAsync(instrument, false);
                    return;
                }

                // The old subscription is dropped before the reference is replaced, because
                // UnSubscribeInstrumentTrade works on subscribedInstrument.
                if (this.subscribedInstrument != null && this.subscribedInstrument.DataCache != null)
                    UnSubscribeInstrumentTrade();
                PositionStore.ResetRows();

                this.subscribedInstrument = instrument;

                // Without a DataCache the instrument is stored but gets no subscription, name
                // update or outgoing link.
                if (this.subscribedInstrument.DataCache != null)
                {
                    // Set before subscribing so the source columns match the instrument before its
                    // first trade arrives.
                    IsSeparatedSource = Route.IsSeparatedSourceMode(subscribedInstrument);
                    OnInstrumentChanged();
                    SubscribeInstrumentTrade();
                    UpdatePanelName();
                    // Broadcasts the new instrument to linked panels.
                    SymbolLinking_Out(subscribedInstrument?.InstrumentDescription);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// подписка на трейды
        /// </summary>
        private void SubscribeInstrumentTrade()
        {
            // Chart-integrated RealVolumeMultiplyByPrice instruments get Tick2 only; all others
            // get Tick3, plus Tick2 when ask/bid info is enabled. UnSubscribeInstrumentTrade
            // mirrors these rules, so the mode and drawAskBidForTrades must be the same at both
            // calls.
            if (chartIntegrated && subscribedInstrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.RealVolumeMultiplyByPrice)
                subscribedInstrument?.SubscribeListener(this, TradeHistory.SubscriptionFlags.Tick2, 0, true);
            else
            {
                subscribedInstrument?.SubscribeListener(this, TradeHistory.SubscriptionFlags.Tick3, 0, true);
                if (drawAskBidForTrades)
                    subscribedInstrument?.SubscribeListener(this, TradeHistory.SubscriptionFlags.Tick2, 0, true);
            }
        }

        /// <summary>
        /// отписка от трейдов
        /// </summary>
        private void UnSubscribeInstrumentTrade()
        {
            // Mirror of SubscribeInstrumentTrade; it drops the same flags only while the mode and
            // drawAskBidForTrades are unchanged.
            if (chartIntegrated && subscribedInstrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.RealVolumeMultiplyByPrice)
                subscribedInstrument?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Tick2, 0);
            else
            {
                subscribedInstrument?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Tick3, 0);
                if (drawAskBidForTrades)
                    subscribedInstrument?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Tick2, 0);
            }
        }

        private void UpdateTableColumnVisiblity(Trading.Orders.IInstrument newInstrument)
        {
            // A null instrument counts as not separated source.
            bool IsSepatatedSourceMode = newInstrument != null && Route.IsSeparatedSourceMode(newInstrument);
            UpdateTableColumnVisiblity(IsSepatatedSourceMode);
        }
        protected virtual void UpdateTableColumnVisiblity(bool isSepatatedSourceMode)
        {
            // Column 4 shows only outside separated-source mode, columns 12 and 13 only inside it;
            // a hidden localizer key hides a column in either mode.
            PositionStore.tableColumns[4].Hidden = Localizer.IsHidden("panel.timeSales.Exchange") || isSepatatedSourceMode;
            PositionStore.tableColumns[12].Hidden = Localizer.IsHidden("panel.timeSales.BuyerSource") || !isSepatatedSourceMode;
            PositionStore.tableColumns[13].Hidden = Localizer.IsHidden("panel.timeSales.SellerSource") || !isSepatatedSourceMode;
        }

        #endregion
        #region Связывание и заполнение

        public override Trading.Orders.IInstrument GetLinkingSymbol()
        {
            // Null when there is no lookup or nothing is selected in it.
            if (symbolsLookup != null && symbolsLookup.SelectedInstrument != null)
                return symbolsLookup.SelectedInstrument;
            return null;
        }
        public override void SymbolLinking_In(InstrumentDescription symbol, ApplicationPanelBase app = null)
        {
            base.SymbolLinking_In(symbol, app);
            if (symbol != null && symbolsLookup != null)
            {
                // Symbols the instrument cache cannot find are ignored.
                var instrument = UserSession.Current.GetInstrumentCache().FindInstrument(symbol);
                if (instrument == null)
                    return;

                // An empty lookup is reset before selecting.
                if (symbolsLookup.IsEmpty && FeatureToggles != null && UserSession.Current != null)
                    symbolsLookup.ResetLookup(null, false);

                // Selects only when it differs, so an instrument already shown is not selected
                // again through SymbolChanged.
                if (symbolsLookup.SelectedInstrument != instrument)
                    symbolsLookup.SelectInstrumentInternalAsync(instrument, false);
            }
        }

        public override string PanelHeader => Localization2.Translate("panel.timeSales");


        /// <summary>
        /// Метод, вызывающийся при обновлении данных
        /// </summary>
        public override void populate()
        {
            // Does nothing until the panel state is dataArrived.
            if (m_panelMode != PanelState.dataArrived) return;

            if (PositionStore != null)
                PositionStore.ResetRows();

            // PopulateSymbols is async void, so base.populate can run before the awaited
            // instrument is selected in the lookup.
            PopulateSymbols();

            base.populate();
        }

        /// <summary>
        /// функция перерасчета таблицы
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            // Runs the deferred refresh set by AccountLinking_In once, then clears the flag.
            if (m_NeedRepopulate)
            {
                m_NeedRepopulate = false;
                PositionStore.MarkAllRowsDirty();
            }
        }
        /// <summary>
        /// Обновление инструмента после переинициализации
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();

            if (this.subscribedInstrument != null)
            {
                // Replaces the held reference with the cache's current object for the same
                // description.
                subscribedInstrument = UserSession.Current.GetInstrumentCache().FindInstrument(subscribedInstrument?.InstrumentDescription);
            }

            ApplyColumnVisibility();
            UpdateTableColumnVisiblity(subscribedInstrument);
        }

        /// <summary>
        /// закрытие панели
        /// </summary>
        public override void destroy()
        {
            // The loader is stopped first so it cannot add rows while the panel is torn down.
            this.CancelLoading();
            if (this.symbolsLookup != null)
            {
                this.symbolsLookup.SymbolChanged -= this.symbolsLookup_SelectedItemsChange;
                symbolsLookup.LostFocus -= SymbolsLookup_LostFocus;
            }

            // Mirrors the condition under which symbolsLookup_SelectedItemsChange subscribed.
            if (this.subscribedInstrument != null && this.subscribedInstrument.DataCache != null)
                UnSubscribeInstrumentTrade();

            panelContext = null;

            base.destroy();
        }


        /// <summary>
        /// Применение настроек колонок при импорте нового шаблона
        /// </summary>
        /// <param name="columns"></param>
        public override void ApplyColumns(List<ColumnDefinition> columns)
        {
            base.ApplyColumns(columns);

            //Отображение колонок Bid и Ask
            ApplyColumnVisibility();
        }

        public void OnInstrumentChanged()
        {
        }

        /// <summary>
        /// Выбор в лукапе инструмента, сохраненного в настройках
        /// </summary>
        protected virtual async void PopulateSymbols()
        {
            try
            {
                // Resolves the description stored by callBack; the lookup then gets the All filter
                // and is reset to that instrument.
                var instrument = await UserSession.Current.GetInstrumentCache()
                    .GetInstrumentAsync(instrumentDescriptionToSelect);

                symbolsLookup.SetInstrumentTypeFilter(InstrumentSortType.All);
                symbolsLookup.ResetLookup(instrument, false);
                instrumentDescriptionToSelect = null;
            }
            catch (Exception ex)
            {
                // Errors are logged here because an async void method has no caller to catch them.
                Utils.LogException(ex);
            }
        }
        #endregion
        #region Control Code

        #region Вспомогательные методы


        /// <summary>
        /// Обработка сделки
        /// </summary>
        /// <param name="mess">Сделка</param>
        /// <param name="instrument">Инструмент</param>
        protected void AddTradeItem(Quote3Message mess, Trading.Orders.IInstrument instrument)
        {
            try
            {
                // Set even for trades that are filtered out below, so the next quote update adds a
                // quote row.
                this.needRepopulate = true;
                string ask = "";
                
                string bid = "";
                double Qty = mess.Size;
                // Trades are dropped until FeatureToggles is available.
                if (FeatureToggles == null)
                    return;

                // A trade is skipped only when both its TradableId and QuoteRouteId differ from
                // the instrument's.
                if (instrument != null && instrument.TradableId != mess.TradableId && instrument.QuoteRouteId != mess.QuoteRouteId)
                    return;

                if (instrument != null && FeatureToggles != null)
                {
                    // The global lots setting applies in LotsMode.General; Lots forces lots and
                    // RealSize forces real size. Sizes are divided only for RealVolumeWSingleTick:
                    // size 500 with LotSize 100 gives 5.
                    bool useLots = Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
                    if (this.LotsMode == LotsMode.Lots) useLots = true;
                    else if (this.LotsMode == LotsMode.RealSize) useLots = false;
                    if (useLots && instrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.RealVolumeWSingleTick)
                    {
                        Qty = Qty / instrument.LotSize;
                    }
                }
                try
                {
                    try
                    {
                        // Table edits are bracketed by IsLiveUpdating, and the finally block below
                        // always resets it.
                        PositionStore.IsLiveUpdating = true;

                        int correctAgressorFlag = -1; // - флаг, показывающий реальное состояние агрессора

                        TimeSalesItemType curType = GetAgressorItemType(mess, instrument, out correctAgressorFlag);
                        // Aggregation compares only against the table's first row.
                        TimeSalesItem tsqi = PositionStore.Rows.Count > 0 ? PositionStore.Rows[0].Item as TimeSalesItem : null;
                        // With aggregation on, a matching trade adds its size to that row instead
                        // of creating one; in separated-source mode an Ask trade blanks aoyh and
                        // any other blanks aoyg.
                        if (tsqi != null && isQuoteLevel2 && CanAggregate(mess, curType, tsqi))
                        {
                            if (IsSeparatedSource)
                            {
                                if (mess.LType == Quote3Message.AgressorFlagType.Ask)
                                    tsqi.aoyh = "-";
                                else
                                    tsqi.aoyg = "-";
                            }
                            tsqi.Size = Utils.AddToSize(tsqi.Size, Qty);
                            PositionStore.UpdateRowAllColumns(tsqi.ItemId);
                        }
                        else
                        {
                            // Colours are picked from the classified kind when the row is built.
                            ColorPair itemColors = GetItemColors(curType);

                            TimeSalesItem tsQuote = null;
                            // Trades carrying an exchange use the exchange form of the row; others
                            // use buyer and seller sources.
                            if (mess.Exchange != null)
                            {
                                tsQuote = new TimeSalesItem(itemCounter.ToString(), instrument, mess.cTime, bid, mess.Price, Qty,
                                    mess.Exchange, ask, 0, 0, "", global::Charting.AppContext.Instance.GetSettings(), correctAgressorFlag,
                                    itemColors.FirstColor, itemColors.SecondColor);
                            }
                            else if (!_showOnlyDifferentCounterparties || mess.BuyerSource != mess.SellerSource)
                            {
                                // With aggregation on, the buyer source shows "-" for Bid trades
                                // and the seller source "-" for Ask trades. With the counterparty
                                // option on, a trade whose buyer equals its seller gets no row.
                                tsQuote = new TimeSalesItem(itemCounter.ToString(), instrument, mess.cTime,
                                    bid, mess.Price, Qty, isQuoteLevel2 && mess.LType == Quote3Message.AgressorFlagType.Bid ? "-" : mess.BuyerSource, 
                                    isQuoteLevel2 && mess.LType == Quote3Message.AgressorFlagType.Ask ? "-" : mess.SellerSource, ask, 0, 0, "", 
                                    global::Charting.AppContext.Instance.GetSettings(), correctAgressorFlag,
                                    itemColors.FirstColor, itemColors.SecondColor);
                            }

                            // The filtered trade returns here without raising itemCounter or
                            // repainting.
                            if (tsQuote == null)
                                return;

                            // Each row keeps its own copy of the rounding, lots and time-format
                            // settings current when it was created.
                            tsQuote.aoxr = RoundedLotsRoundToDigits;
                            tsQuote.aoxs = showAsLots;
                            tsQuote.aoxq = LotsMode;
                            tsQuote.aoxo = timeFormat;
                            tsQuote.Kind = curType;
                            // Adds the row, keyed by the itemCounter id given above.
                            PositionStore.GetOrCreateRow(tsQuote);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        // Aborts pass through so the history loader can notice them; any other row
                        // error is swallowed.
                        throw;
                    }
                    catch { }
                }
                finally
                {
                    PositionStore.IsLiveUpdating = false;
                }

                // Repaints and advances the id after both the new-row and aggregated paths.
                PositionStore.RequestRepaint();
                Interlocked.Increment(ref itemCounter);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch { }
        }

        /// <summary>
        /// Aggregation needs the same kind, price (aoxp) and exchange (aoxx) as the previous row.
        /// In separated-source mode LType 2 or 3 never aggregates, and other trades aggregate only
        /// when the buyer or seller source matches.
        /// </summary>
        protected virtual bool CanAggregate(Quote3Message mess, TimeSalesItemType messItemType, TimeSalesItem prevItem)
        {
            if (prevItem == null || mess == null)
                return false;

            if (prevItem.Kind == messItemType && prevItem.aoxp == mess.Price && prevItem.aoxx == mess.Exchange)
            {
                if (IsSeparatedSource)
                {
                    if ((int)mess.LType != 2 && (int)mess.LType != 3)
                    {
                        if (prevItem.aoyg == mess.BuyerSource || prevItem.aoyh == mess.SellerSource)
                            return true;
                    }
                    return false;
                }
                else
                    return true;
            }
            return false;
        }
        public TimeSalesItemType GetAgressorItemType(Quote3Message mess, Trading.Orders.IInstrument globalInstrument, out int correctAgressorFlag)
        {
            // Works from snapshots of the current bid and ask, and passes the live/history mode.
            tCurBid = curBid;
            tCurAsk = curAsk;
            return ClassifyQuote(mess, tCurBid, tCurAsk, IsRealTime, out correctAgressorFlag);
        }
        public static TimeSalesItemType ClassifyQuote(Quote3Message mess, double curBid, double curAsk, bool RealTime, out int correctAgressorFlag)
        {
            // The out flag starts as the message's own LType value and is rewritten to 1 or 0 only
            // in the price-comparison branches below; LType 2 or 3 is Midpoint straight away.
            correctAgressorFlag = (int)mess.LType;
            if (correctAgressorFlag == 2 || correctAgressorFlag == 3)
                return TimeSalesItemType.Midpoint;
            // Если цены не определены или данные не в реальном времени
            if ((curBid == 0.0) || (curBid >= curAsk) || (!RealTime))
            {
                // Fallback when bid is 0, bid is not below ask, or the data is historical: the
                // side comes from the flag alone.
                if (mess.LType == Quote3Message.AgressorFlagType.Ask)
                    return TimeSalesItemType.AtAsk;
                else if (mess.LType == Quote3Message.AgressorFlagType.Bid)
                    return TimeSalesItemType.AtBid;
                else
                    return TimeSalesItemType.Midpoint;
            }
            else
            // Если котировка ниже, чем бид
            if (mess.Price < curBid)
            {
                // Example with bid 10.00 and ask 10.02: a print at 9.99 flagged Bid, -1 or 255 is
                // BelowBid with flag 1; flagged Ask it becomes AtAsk with flag 0.
                if (mess.LType == Quote3Message.AgressorFlagType.Bid || (int)mess.LType == -1 || (int)mess.LType == 255)
                {
                    correctAgressorFlag = 1;
                    return TimeSalesItemType.BelowBid;
                }
                else
                {
                    correctAgressorFlag = 0;
                    return TimeSalesItemType.AtAsk;
                }
            }

            else
            // Если котировка = бид - она продана по бид
            if (mess.Price == curBid)
            {
                // A print at exactly 10.00 is AtBid for Bid, -1 or 255 flags, otherwise AtAsk.
                if (mess.LType == Quote3Message.AgressorFlagType.Bid || (int)mess.LType == -1 || (int)mess.LType == 255)
                {
                    correctAgressorFlag = 1;
                    return TimeSalesItemType.AtBid;
                }
                else
                {
                    correctAgressorFlag = 0;
                    return TimeSalesItemType.AtAsk;
                }
            }

            else
            // Если котировка больше, чем аск
            if (mess.Price > curAsk)
            {
                // A print at 10.03 is AboveAsk for Ask, -1 or 255 flags, otherwise AtBid with flag
                // 1.
                if (mess.LType == Quote3Message.AgressorFlagType.Ask || (int)mess.LType == -1 || (int)mess.LType == 255)
                {
                    correctAgressorFlag = 0;
                    return TimeSalesItemType.AboveAsk;
                }
                else
                {
                    correctAgressorFlag = 1;
                    return TimeSalesItemType.AtBid;
                }

            }
            else
            // Если котировка = аск - она куплена по аск
            if (mess.Price == curAsk)
            {
                // A print at exactly 10.02 is AtAsk for Ask, -1 or 255 flags, otherwise AtBid.
                if (mess.LType == Quote3Message.AgressorFlagType.Ask || (int)mess.LType == -1 || (int)mess.LType == 255)
                {
                    correctAgressorFlag = 0;
                    return TimeSalesItemType.AtAsk;
                }
                else
                {
                    correctAgressorFlag = 1;
                    return TimeSalesItemType.AtBid;
                }
            }

            // В остальных случаях - сделка выполнена в спрэде
            else
            {
                // A print inside the spread, such as 10.01, follows its flag, falls back to
                // Midpoint, and keeps the flag unchanged.
                if (mess.LType == Quote3Message.AgressorFlagType.Ask)
                    return TimeSalesItemType.AtAsk;
                else if (mess.LType == Quote3Message.AgressorFlagType.Bid)
                    return TimeSalesItemType.AtBid;
                else
                    return TimeSalesItemType.Midpoint;
            }
        }

        #endregion

        #region Дизайн, стили, свойства

        /// <summary>
        /// инициализировать компонент
        /// </summary>
        public override void jbInit()
        {
            // The aggregation and ask/bid items share Quote2SubscribeMenu_Click, which tells them
            // apart by sender.
            clearAllMenuItem = new ToolStripMenuItem(Localization2.Translate("panel.timeSales.menu.ClearAll"));
            clearAllMenuItem.Tag = "panel.timeSales.menu.ClearAll";
            clearAllMenuItem.Click += clickClearall;
            PopupMenu.Items.Add(clearAllMenuItem);
            Quote2SubscribeMenu = new ToolStripMenuItem(Localization2.Translate("panel.timeSales.menu.ShowAskBidInfo"));
            Quote2SubscribeMenu.Tag = "panel.timeSales.menu.ShowAskBidInfo";
            Quote2SubscribeMenu.Visible = true;
            Quote2SubscribeMenu.Click += Quote2SubscribeMenu_Click;
            PopupMenu.Items.Add(Quote2SubscribeMenu);

            AggregationMenu = new ToolStripMenuItem(Localization2.Translate("panel.timeSales.menu.Aggregation"));
            AggregationMenu.Tag = "panel.timeSales.menu.Aggregation";
            AggregationMenu.Click += Quote2SubscribeMenu_Click;
            PopupMenu.Items.Add(AggregationMenu);

            scrollHideUnhideMenu = new ToolStripMenuItem(Localization2.Translate("panel.timeSales.menu.ShowAskBidInfo.ShowScrollbar"));
            scrollHideUnhideMenu.Tag = "panel.timeSales.menu.ShowAskBidInfo.ShowScrollbar";
            scrollHideUnhideMenu.Click += new EventHandler(ScrollHideUnhideMenu_Click);
            // Checked means the scrollbar is shown, the inverse of PositionStore.qiw.
            scrollHideUnhideMenu.Checked = true;
            PopupMenu.Items.Add(scrollHideUnhideMenu);

            BuildPopupMenu(true);
            SetSizeLimited(410, 450);
            PositionOnOwner();

            // The table is created and bound here, using a TimeSalesItem template that carries the
            // current time format.
            PositionStore = new QuickTable();
            PositionStore.BindTable(new TimeSalesItem(timeFormat), this);
            PositionStore.Dock = DockStyle.Fill;

            PositionStore.qdv = chartIntegrated;
            PositionStore.DisplayMode = TableSelectionMode.FullRow;
            // The initial cap of 100 rows matches the live-mode cap applied by IsRealTime.
            PositionStore.MaxRowCount = 100;
            PositionStore.qeh = QuickTableMode.Descending;
            PositionStore.qkx = true;

            PositionStore.disableColoringMode_columnProperty = true;

            this.Controls.Add(PositionStore);
            PositionStore.PopupMenu = PopupMenu;
            PositionStore.DraggableTypes.Add(typeof(WatchlistItem));
            PositionStore.ItemDropped += Table_ItemDropped;
            // The ask, bid and size columns are centred.
            PositionStore.tableColumns[6].CellAlignment = DataGridViewContentAlignment.MiddleCenter;
            PositionStore.tableColumns[7].CellAlignment = DataGridViewContentAlignment.MiddleCenter;
            PositionStore.tableColumns[8].CellAlignment = DataGridViewContentAlignment.MiddleCenter;

            PositionStore.AllowTotal = false;

            PositionStore.TabStop = false;

            infoLabel = new AdvancedStyle.AdvancedLabel();
            infoLabel.Location = new Point(5, 5);
            infoLabel.Size = new Size(100, 55);
            infoLabel.TextAlign = ContentAlignment.MiddleCenter;
            infoLabel.WordWrap = true;
            infoLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

            // The no-data overlay fills the table, shares its popup menu and stays hidden until
            // InfoPanelVisibilityAndSetText shows it.
            noData = new Panel();
            noData.Location = new Point(10, 10);
            noData.Size = new Size(100, 100);
            noData.AutoSize = true;
            noData.Dock = DockStyle.Fill;
            noData.Visible = false;
            noData.ContextMenuStrip = PopupMenu;
            noData.Controls.Add(infoLabel);
            noData.BringToFront();

            PositionStore.Controls.Add(noData);
            HeaderButtons = HeaderButtonFlags.RealTime;
        }

        /// <summary>
        /// Обработка перетаскивания элемента списка в таблицу
        /// </summary>
        private void Table_ItemDropped(object sender, EventArgs e)
        {
            // Watchlist items select through the lookup when it exists; SymbolRequested is raised
            // only for panels without one.
            WatchlistItem item = sender as WatchlistItem;
            if (item != null)
            {
                if (symbolsLookup != null)
                {
                    symbolsLookup.SelectInstrumentInternalAsync(UserSession.Current.GetInstrumentCache().FindInstrument(item.Description), false);
                    return;
                }
                if (SymbolRequested != null)
                    SymbolRequested.Invoke(item.Description);
            }
        }

        /// <summary>
        /// Запрос на выбор инструмента, если лукап отсутствует
        /// </summary>
        public event Action<InstrumentDescription> SymbolRequested;

        protected override void OnLookupGetFocus(KeyPressEventArgs e)
        {
            // Remembers that the toolbar was shown on the user's behalf so it can be hidden again
            // on lost focus or selection.
            if (!ShowToolBar)
            {
                lookupShownBySysytem = true;
                ShowToolBar = true;
            }

            base.OnLookupGetFocus(e);
        }

        /// <summary>
        /// Подготовка контекстного меню
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();

            // Check marks are taken from current state each time the menu opens, so they follow
            // changes made in the settings window.
            AggregationMenu.Visible = !Localizer.IsHidden("panel.timeSales.menu.Aggregation");
            AggregationMenu.Checked = isQuoteLevel2;
            Quote2SubscribeMenu.Visible = drawAskBidForTrades;
            Quote2SubscribeMenu.Checked = IsAskBidInfoVisible;
            scrollHideUnhideMenu.Checked = !PositionStore.qiw;

            // Chart-integrated panels hide all four panel-specific items.
            if (chartIntegrated)
            {
                clearAllMenuItem.Visible = false;
                Quote2SubscribeMenu.Visible = false;
                AggregationMenu.Visible = false;
                scrollHideUnhideMenu.Visible = false;
            }
        }


        private void Quote2SubscribeMenu_Click(object sender, EventArgs e)
        {
            try
            {
                // The aggregation item toggles isQuoteLevel2; the ask/bid item goes through
                // IsAskBidInfoVisible so quote rows and columns follow.
                if (sender == AggregationMenu)
                {
                    isQuoteLevel2 = !isQuoteLevel2;
                }
                else
                    if (sender == Quote2SubscribeMenu)
                {
                    IsAskBidInfoVisible = !IsAskBidInfoVisible;
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }


        /// <summary>
        /// Обновление видимости колонок аск/бид
        /// </summary>
        public void ApplyColumnVisibility()
        {
            try
            {
                if (PositionStore != null)
                {
                    // Columns 6 to 10 show only when ask/bid info is on and their localizer key is
                    // not hidden; with the info off all five are hidden.
                    PositionStore.tableColumns[6].Hidden = !Localizer.IsHidden("panel.timeSales.bid") ? !_showAskBidInfo : true;
                    PositionStore.tableColumns[7].Hidden = !Localizer.IsHidden("panel.timeSales.ask") ? !_showAskBidInfo : true;
                    PositionStore.tableColumns[8].Hidden = !Localizer.IsHidden("panel.timeSales.AskBidSize") ? !_showAskBidInfo : true;
                    PositionStore.tableColumns[9].Hidden = !Localizer.IsHidden("panel.timeSales.BidSource") ? !_showAskBidInfo : true;
                    PositionStore.tableColumns[10].Hidden = !Localizer.IsHidden("panel.timeSales.AskSource") ? !_showAskBidInfo : true;

                    // The column menu and paint are refreshed so the new visibility appears at
                    // once.
                    PositionStore.RebuildColumnMenu();
                    PositionStore.RequestRepaint();
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Удаление из таблицы строк котировок аск/бид
        /// </summary>
        private void RemoveQuoteRows()
        {
            // Nothing to do before jbInit has created the table.
            if (PositionStore == null)
                return;

            try
            {
                PositionStore.IsLiveUpdating = true;
                List<string> ids = new List<string>();
                // Quote rows are the highlighted ones; ids are collected first and removed
                // afterwards so removals cannot shift the rows still being scanned.
                for (int i = 0; i < PositionStore.Rows.Count; i++)
                {
                    if (((TimeSalesItem)PositionStore.Rows[i].Item).Highlighted)
                        ids.Add(((TimeSalesItem)PositionStore.Rows[i].Item).ItemId);
                }
                for (int i = 0; i < ids.Count; i++)
                    PositionStore.RemoveRow(ids[i]);
            }
            catch { }
            finally
            {
                // Live updating is reset even if a cast or removal fails.
                PositionStore.IsLiveUpdating = false;
            }
            PositionStore.RequestRepaint();
        }

        private void ScrollHideUnhideMenu_Click(object sender, EventArgs e)
        {
            if (PositionStore != null)
            {
                // Toggles the hidden flag and keeps the check mark as its inverse.
                PositionStore.qiw = !PositionStore.qiw;
                scrollHideUnhideMenu.Checked = !PositionStore.qiw;
            }
        }

        private static Color PickColor(Color current, Color newColor)
        {
            // An empty colour keeps the current one, so a pair that sets only a background leaves
            // the foreground as it was.
            return newColor.IsEmpty ? current : newColor;
        }

        /// <summary>
        /// Обновление всех цветовых свойств (выполняется после добавления всех стандартных свойств)
        /// </summary>
        /// <param name="properties">Набор свойств</param>
        public override void CallbackColorProperties(ArrayList properties)
        {
            try
            {
                base.CallbackColorProperties(properties);
                //Обновление подсветки Uptick/Downtick
                PropertyItem property = PropertyItem.Find(properties, "property.UpTick");
                if (property != null && property.Value is ColorPair)
                {
                    var colorProperty = (ColorPair)property.Value;
                    for (int i = 0; i < PositionStore.tableColumns.Count; i++)
                    {
                        PositionStore.tableColumns[i].ValueUpForeColor = PickColor(PositionStore.tableColumns[i].ValueUpForeColor, colorProperty.FirstColor);
                        PositionStore.tableColumns[i].ValueUpBackColor = PickColor(PositionStore.tableColumns[i].ValueUpBackColor, colorProperty.SecondColor);
                    }
                }
                property = PropertyItem.Find(properties, "property.DownTick");
                if (property != null && property.Value is ColorPair)
                {
                    var colorProperty = (ColorPair)property.Value;
                    for (int i = 0; i < PositionStore.tableColumns.Count; i++)
                    {
                        PositionStore.tableColumns[i].ValueDownForeColor = PickColor(PositionStore.tableColumns[i].ValueDownForeColor, colorProperty.FirstColor);
                        PositionStore.tableColumns[i].ValueDownBackColor = PickColor(PositionStore.tableColumns[i].ValueDownBackColor, colorProperty.SecondColor);
                    }
                }

                //Цвета сделок, пустые цвета не применяются
                property = PropertyItem.Find(properties, "property.cMIDLO");
                if (property != null && property.Value is ColorPair)
                {
                    ColorPair colorProperty = (ColorPair)property.Value;
                    cMIDLO = PickColor(cMIDLO, colorProperty.FirstColor);
                    cMIDLOBackground = PickColor(cMIDLOBackground, colorProperty.SecondColor);
                }
                property = PropertyItem.Find(properties, "property.cBIDLO");
                if (property != null && property.Value is ColorPair)
                {
                    ColorPair colorProperty = (ColorPair)property.Value;
                    cBIDLO = PickColor(cBIDLO, colorProperty.FirstColor);
                    cBIDLObackground = PickColor(cBIDLObackground, colorProperty.SecondColor);
                }
                property = PropertyItem.Find(properties, "property.cBID");
                if (property != null && property.Value is ColorPair)
                {
                    ColorPair colorProperty = (ColorPair)property.Value;
                    cBID = PickColor(cBID, colorProperty.FirstColor);
                    cBIDbackground = PickColor(cBIDbackground, colorProperty.SecondColor);
                }
                property = PropertyItem.Find(properties, "property.cASKHI");
                if (property != null && property.Value is ColorPair)
                {
                    ColorPair colorProperty = (ColorPair)property.Value;
                    cASKHI = PickColor(cASKHI, colorProperty.FirstColor);
                    cASKHIbackground = PickColor(cASKHIbackground, colorProperty.SecondColor);
                }
                property = PropertyItem.Find(properties, "property.cASK");
                if (property != null && property.Value is ColorPair)
                {
                    ColorPair colorProperty = (ColorPair)property.Value;
                    cASK = PickColor(cASK, colorProperty.FirstColor);
                    cASKbackground = PickColor(cASKbackground, colorProperty.SecondColor);
                }
                property = PropertyItem.Find(properties, "property.cQUOTE");
                if (property != null && property.Value is ColorPair)
                {
                    ColorPair colorProperty = (ColorPair)property.Value;
                    cQUOTE = PickColor(cQUOTE, colorProperty.FirstColor);
                    cQUOTEbackground = PickColor(cQUOTEbackground, colorProperty.SecondColor);
                }

                if (PositionStore == null) return;
                // Existing rows are recoloured so new colours show without waiting for new trades.
                RefreshRowColors();
            }
            catch { }
        }

        /// <summary>
        /// Обновление цветов всех строк таблицы
        /// </summary>
        private void RefreshRowColors()
        {
            if (PositionStore == null || PositionStore.Rows == null || PositionStore.Rows.Count == 0)
                return;

            // Rows are recoloured from their stored kind, then the ask/bid cell arrows are
            // reapplied.
            for (int i = 0; i < PositionStore.Rows.Count; i++)
            {
                TableRow row = PositionStore.Rows[i];
                TimeSalesItem item = row.Item as TimeSalesItem;
                if (item != null)
                {
                    ColorPair itemColors = GetItemColors(item.Kind);
                    item.SetColors(itemColors.FirstColor, itemColors.SecondColor);
                    setAskStateColor(item, row);
                }
            }
        }

        /// <summary>
        /// Цвета строки по типу сделки
        /// </summary>
        private ColorPair GetItemColors(TimeSalesItemType tsItemType)
        {
            // Each trade kind maps to its foreground/background pair; kinds not listed give null.
            switch (tsItemType)
            {
                case TimeSalesItemType.AboveAsk:
                    return new ColorPair(cASKHI, cASKHIbackground);
                case TimeSalesItemType.AtAsk:
                    return new ColorPair(cASK, cASKbackground);
                case TimeSalesItemType.AtBid:
                    return new ColorPair(cBID, cBIDbackground);
                case TimeSalesItemType.BelowBid:
                    return new ColorPair(cBIDLO, cBIDLObackground);
                case TimeSalesItemType.Midpoint:
                    return new ColorPair(cMIDLO, cMIDLOBackground);
                case TimeSalesItemType.Quote:
                    return new ColorPair(cQUOTE, cQUOTEbackground);
                default:
                    return null;
            }
        }

        #endregion

        /// <summary>
        /// Закрытие панели
        /// </summary>
        /// <param name="reason">Причина закрытия - крестик на панели или горячая клавиша</param>
        public override void ClosePanel(App.Panels.CloseReason reason = App.Panels.CloseReason.Close)
        {
            // Chart-integrated panels ignore the close hotkey; all other close requests reach the
            // base.
            if (!(chartIntegrated && reason == App.Panels.CloseReason.CloseHotKey))
                base.ClosePanel(reason);
        }


        public List<SettingItem> GetSettingItems()
        {
            // Both settings are saved as XML text in hidden items named "settings" and "props",
            // which SetSettingItems reads back.
            return new List<SettingItem>()
            {
                new HiddenSettings.HiddenSettingItem("settings", XmlSettings.OuterXml, "property.appearance", 0),
                new HiddenSettings.HiddenSettingItem("props", xmlProperties.OuterXml, "property.appearance", 0)
            };
        }

        public void SetSettingItems(List<SettingItem> settings)
        {
            if (settings != null)
            {
                // Items are matched by name; unknown names are ignored, and a document without a
                // root element leaves the current XML in place.
                for (var i = 0; i < settings.Count; i++)
                {
                    if (settings[i].Name == "settings")
                    {
                        var sX = new XmlDocument();
                        sX.LoadXml(settings[i].Value as string);
                        var sE = sX?.DocumentElement;
                        if (sE != null)
                            this.XmlSettings = sE;
                    }
                    else if (settings[i].Name == "props")
                    {
                        var sX = new XmlDocument();
                        sX.LoadXml(settings[i].Value as string);
                        var sE = sX?.DocumentElement;
                        if (sE != null)
                            this.xmlProperties = sE;
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// Процессор
        /// </summary>
        /// <param name="message"></param>
        public override void newQuote(QuoteMessage message)
        {
            // Every incoming message is queued rather than handled on the caller's thread of
            // control.
            tradesPanelProcessor.Push(message);
        }

        private void TradesPanelProcessor_Process(QuoteMessage message)
        {
            // In history mode only messages that pass the period and broker filter are handled.
            if (!IsRealTime)
            {
                if (_instrumentStreaming == null || !_instrumentStreaming(message))
                    return;
            }

            // Type 4 messages are trades; during a chart-integrated load they wait in
            // cachedTrades, otherwise they become rows at once.
            if (message.Type == 4)
            {
                lock (cachedTrades)
                {
                    if (chartIntegrated && IsLoading)
                        cachedTrades.Enqueue((Quote3Message)message);
                    else
                        AddTradeItem((Quote3Message)message, subscribedInstrument);
                }
            }

            // Type 1 messages are quotes; this is a separate if, not an else, so each message is
            // tested against both types.
            if (message.Type == 1)
            {
                Quote1Message info = message as Quote1Message;
                if (info == null)
                    return;
                if (chartIntegrated)
                {
                    // For chart-integrated RealVolumeMultiplyByPrice instruments a quote is turned
                    // into a trade using the previous quote's bid, or -1 when there is none, then
                    // stored as the new previous quote.
                    if (subscribedInstrument?.VolumeHistoryMode == Charting3.VolumeHistoryMode.RealVolumeMultiplyByPrice)
                    {
                        Quote3Message mes = info.GetQuote3Message(previousQuote != null ? previousQuote.Bid : -1);

                        lock (cachedTrades)
                        {
                            if (IsLoading)
                                cachedTrades.Enqueue(mes);
                            else
                                AddTradeItem(mes, subscribedInstrument);
                        }

                        previousQuote = info;
                    }
                }
                else
                    SetInProcessQuote1(info);
            }
        }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // After the base defaults, column rules are reapplied for the current instrument.
            ApplyColumnVisibility();
            UpdateTableColumnVisiblity(subscribedInstrument);
            // Chart-integrated panels re-hide columns 0 and 4 after the reset.
            if (chartIntegrated)
            {
                UpdateTableColumnVisiblity(IsSeparatedSource);
                PositionStore.tableColumns[0].Hidden = true;
                PositionStore.tableColumns[0].Visible = false;
                PositionStore.tableColumns[4].Visible = false;
            }
            // Refreshes the update columns, order and column menu after the visibility changes
            // above.
            PositionStore.CollectUpdateColumns();
            PositionStore.SortColumns();
            PositionStore.RebuildColumnMenu();
        }

        private void SetInProcessQuote1(Quote1Message mess)
        {
            // Quotes are ignored until a subscribed instrument with a DataCache exists.
            if (subscribedInstrument == null || subscribedInstrument.DataCache == null)
                return;

            try
            {
                double newAsk = mess.Ask;

                double newBid = mess.Bid;

                // Missing sizes count as 0.
                double askQty = Utils.ValueOrDefault(mess.AskSize, 0.0);
                double bidQty = Utils.ValueOrDefault(mess.BidSize, 0.0);

                // Despite its name this flag means "show in lots": the global setting, overridden
                // by LotsMode.
                bool account = Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
                if (LotsMode == LotsMode.Lots)
                {
                    account = true; // перевести в лоты
                }
                else if (LotsMode == LotsMode.RealSize)
                {
                    account = false; // перевести в реальный размер сделки
                }

                // Identical quotes are skipped unless a trade arrived since the last quote row:
                // bid 10.00/ask 10.02 with sizes 5x7 repeated twice adds one row.
                if (newBid == this.curBid && newAsk == this.curAsk && askQty == this.curAskVol && bidQty == this.curBidVol && !this.needRepopulate)
                    return;

                this.needRepopulate = false;

                // Deltas are taken before the fields are overwritten; they set the up/down markers
                // below.
                double deltaAsk = newAsk - curAsk;
                double deltaBid = newBid - this.curBid;

                curAsk = newAsk;
                curBid = newBid;
                this.curAskVol = askQty;
                this.curBidVol = bidQty;

                if (this._showAskBidInfo)
                {
                    TimeSalesItem item = null;
                    string buyExch = mess.AskVenue;
                    string sellExch = mess.BidVenue;
                    string venue = "";
                    TableRow timeSalesQuote;

                    // In lots mode sizes are divided by the lot size. With showAsLots they are
                    // rounded to whole lots by decimal rounding, which goes to even: 250 and 350
                    // with lot size 100 give 2 and 4.
                    if (account)
                    {
                        if (showAsLots)
                        {
                            bidQty = (double)Math.Round((decimal)(bidQty / subscribedInstrument.LotSize));
                            askQty = (double)Math.Round((decimal)(askQty / subscribedInstrument.LotSize));
                            venue = bidQty.ToString("F" + RoundedLotsPrecision) + " x " + askQty.ToString("F" + RoundedLotsPrecision);
                        }
                        else
                        {
                            //трактуем объемы как штуки и переводим их в реальный объем
                            string bidQty_ = Trading.Orders.LotLimits.FormatVolume(subscribedInstrument, bidQty / subscribedInstrument.LotSize, account, ProductType.General);
                            string askQty_ = Trading.Orders.LotLimits.FormatVolume(subscribedInstrument, askQty / subscribedInstrument.LotSize, account, ProductType.General);
                            venue = bidQty_ + " x " + askQty_;
                        }
                    }
                    else
                    {
                        if (showAsLots)
                        {
                            // The real-size branches join bid and ask with "x" and no spaces, the
                            // lots branches with " x ".
                            venue = bidQty.ToString("F" + RoundedLotsRoundToDigits) + "x" + askQty.ToString("F" + RoundedLotsRoundToDigits);
                        }
                        else
                        {
                            venue = Trading.Orders.LotLimits.FormatVolume(subscribedInstrument, bidQty, account, ProductType.General) + "x" + Trading.Orders.LotLimits.FormatVolume(subscribedInstrument, askQty, account, ProductType.General);
                        }
                    }

                    // Quote rows carry new ask and bid, the sizes text and both venues, and use -2
                    // as their flag.
                    item = new TimeSalesItem(itemCounter.ToString(), subscribedInstrument, mess.cTime, "action", 0, 0, "", "", newAsk, newBid, venue, buyExch, sellExch, global::Charting.AppContext.Instance.GetSettings(), -2);
                    Interlocked.Increment(ref itemCounter);
                    // Highlighted marks the row as a quote row, which RemoveQuoteRows relies on.
                    item.Highlighted = true;
                    item.aoxr = RoundedLotsRoundToDigits;
                    item.aoxs = showAsLots;
                    item.aoxq = LotsMode;
                    item.Kind = TimeSalesItemType.Quote;
                    item.aoxo = timeFormat;
                    timeSalesQuote = PositionStore.GetOrCreateRow(item);
                    if (timeSalesQuote != null)
                    {
                        timeSalesQuote.BackColor = cQUOTEbackground;
                        timeSalesQuote.ForeColor = cQUOTE;

                        // A zero delta leaves the direction unset, so the cell keeps normal
                        // colours.
                        if (deltaBid > 0)
                            item.aoxv = PriceDirection.Up;
                        else if (deltaBid < 0)
                            item.aoxv = PriceDirection.Down;

                        if (deltaAsk > 0)
                            item.aoxu = PriceDirection.Up;
                        else if (deltaAsk < 0)
                            item.aoxu = PriceDirection.Down;

                        setAskStateColor(item, timeSalesQuote);
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Ask cell 7 follows the ask direction and bid cell 6 the bid direction; both use column
        /// 0's up/down colours.
        /// </summary>
        private void setAskStateColor(TimeSalesItem item, TableRow tsq)
        {
            switch (item.aoxu)
            {
                case PriceDirection.Up:
                    tsq.Cells[7, true].HighlightColor = PositionStore.tableColumns[0].ValueUpForeColor;
                    tsq.Cells[7, true].FillColor = PositionStore.tableColumns[0].ValueUpBackColor;
                    break;
                case PriceDirection.Down:
                    tsq.Cells[7, true].HighlightColor = PositionStore.tableColumns[0].ValueDownForeColor;
                    tsq.Cells[7, true].FillColor = PositionStore.tableColumns[0].ValueDownBackColor;
                    break;
                default:
                    break;
            }

            switch (item.aoxv)
            {
                case PriceDirection.Up:
                    tsq.Cells[6, true].HighlightColor = PositionStore.tableColumns[0].ValueUpForeColor;
                    tsq.Cells[6, true].FillColor = PositionStore.tableColumns[0].ValueUpBackColor;
                    break;
                case PriceDirection.Down:
                    tsq.Cells[6, true].HighlightColor = PositionStore.tableColumns[0].ValueDownForeColor;
                    tsq.Cells[6, true].FillColor = PositionStore.tableColumns[0].ValueDownBackColor;
                    break;
                default:
                    break;
            }
        }

        public override string ToString()
        {
            return "TRADESPANEL";
        }

        /// <summary>
        /// Общие свойства объявленные в свойствах панели
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                // Sorting options from the base are removed, as the panel does not offer them.
                var properties = base.Properties;

                PropertyItem.RemoveProperty(properties, "property.AutoSort");
                PropertyItem.RemoveProperty(properties, "sortLocked");

                PropertyItem property;

                if (!chartIntegrated)
                {
                    property = new PropertyItem("property.MaxRowsTable", PositionStore.MaxRowCount, 0, "property.appearance");
                    property.SortIndex = -2;
                    properties.Add(property);
                }

                // The combo values 0, 2 and 1 are cast straight to LotsMode in callBack, so they
                // must stay in step with that enum.
                property = new PropertyItem("LotsMode", (int)LotsMode, 185, "property.appearance");
                property.SortIndex = -1;
                property.ArgAsObject = new object[] { new Utils.ComboItem(Localizer.GetString("MDLotsMode.General", new string[] { Core.GetSettings().IsQuantityInLots ? Localization2.Translate("MDLotsMode.General.lots") : Localization2.Translate("MDLotsMode.General.real size") }, null), 0),
                    new Utils.ComboItem(Localization2.Translate("MDLotsMode.Lots"), 2),
                    new Utils.ComboItem(Localization2.Translate("MDLotsMode.RealSize"), 1) };
                properties.Add(property);

                // The checkbox maps to showAsLots and the number, limited to 0..10, to
                // RoundedLotsPrecision.
                property = new PropertyItem("property.TimeSales.RoundedLotsPrecision", new RoundingSetting(showAsLots, RoundedLotsPrecision), 186, "property.appearance");
                property.SortIndex = 0;
                property.Increment = 1d;
                property.MinValue = 0d;
                property.MaxValue = 10d;
                property.DecimalPlaces = 0;
                properties.Add(property);

                property = new PropertyItem("HideScrollBar", PositionStore.qiw, 4, "property.hidden");
                property.SortIndex = 10;
                properties.Add(property);

                if (!chartIntegrated)
                {
                    property = new PropertyItem("property.IsShowAskBidInfo", IsAskBidInfoVisible, 4, drawAskBidForTrades ? "property.appearance" : "property.hidden");
                    property.IsVisible = true;
                    property.SortIndex = 12;
                    properties.Add(property);
                }

                property = new PropertyItem("property.IsAggregated", isQuoteLevel2, 4, "property.appearance");
                property.SortIndex = 13;
                property.IsVisible = true;
                properties.Add(property);

                property = new PropertyItem("property.Time format", timeFormat, 185, "property.appearance");
                property.SortIndex = -1;
                property.ArgAsObject = new object[] { new Utils.ComboItem(Localization2.Translate("panel.timeSales.TimeFormat.Miliseconsd"), m_ShortTimeFormat), new Utils.ComboItem(Localization2.Translate("panel.timeSales.TimeFormat.Seconds"), m_LongTimeFormat) };
                properties.Add(property);

                // The counterparty option appears only for separated-source instruments and when
                // its key is not hidden.
                if (!Localizer.IsHidden("property.ShowOnlyDifferentCounterparties") && Route.IsSeparatedSourceMode(subscribedInstrument))
                {
                    property = new PropertyItem("property.ShowOnlyDifferentCounterparties", _showOnlyDifferentCounterparties, 4, "property.appearance");
                    property.SortIndex = 14;
                    properties.Add(property);
                }

                if (symbolsLookup.SelectedInstrument != null)
                {
                    // The selected instrument is saved as a hidden serialized property; callBack
                    // reads it back into instrumentDescriptionToSelect.
                    property = new PropertyItem("symbol", CachedInstrument.SerializeInstrument(symbolsLookup.SelectedInstrument), 3, "property.hidden");
                    properties.Add(property);
                }
                return properties;
            }
        }
        /// <summary>
        /// Обработчик кнопки "Применить" окна настроек
        /// </summary>
        /// <param name="properties"></param>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            try
            {
                // The row cap is applied before other settings; chart-integrated panels never
                // offer it.
                PropertyItem prop = PropertyItem.Find(properties, "property.MaxRowsTable");
                if (prop != null)
                    PositionStore.MaxRowCount = (int)prop.Value;

                if (drawAskBidForTrades)
                {
                    prop = PropertyItem.Find(properties, "property.IsShowAskBidInfo");
                    if (prop != null && prop.Value is bool)
                        this.IsAskBidInfoVisible = (bool)prop.Value;
                }

                prop = PropertyItem.Find(properties, "property.IsAggregated");

                if (prop != null && prop.Value is bool)
                    this.isQuoteLevel2 = (bool)prop.Value;


                prop = PropertyItem.Find(properties, "HideScrollBar");

                if (PositionStore != null && prop != null && prop.Value is bool)
                    PositionStore.qiw = (bool)prop.Value;

                // LotsMode is accepted as an int or a numeric string; any other value keeps the
                // current mode.
                object val = PropertyItem.GetValue(properties, "LotsMode");
                int lotsMode = (int)LotsMode;
                if (val is int)
                {
                    lotsMode = (int)val;
                }
                else if (val is string)
                {
                    lotsMode = int.Parse(val as string);
                }

                LotsMode = (LotsMode)lotsMode;

                prop = PropertyItem.Find(properties, "property.TimeSales.RoundedLotsPrecision");

                if (prop != null)
                {
                    // The rounding setting's check state becomes showAsLots and its amount,
                    // truncated to int, the precision.
                    showAsLots = ((RoundingSetting)prop.Value).IsChecked;
                    RoundedLotsPrecision = (int)((RoundingSetting)prop.Value).Amount;
                }

                prop = PropertyItem.Find(properties, "property.Time format");

                if (PositionStore != null && prop != null && prop.Value is string)
                {
                    // The new time format is pushed into rows already shown, not only into new
                    // ones.
                    timeFormat = prop.Value.ToString();
                    for (var i = 0; i < PositionStore.Rows.Count; i++)
                        ((TimeSalesItem)PositionStore.Rows[i].Item).aoxo = timeFormat;
                }

                prop = PropertyItem.Find(properties, "symbol");
                if (prop != null)
                {
                    string descrToSelect = prop.Value as string;
                    // The instrument is only stored here; PopulateSymbols selects it later.
                    if (descrToSelect != null && descrToSelect.Length > 0)
                    {
                        instrumentDescriptionToSelect = CachedInstrument.DeserializeInstrument(descrToSelect);
                    }
                }
                prop = PropertyItem.Find(properties, "property.ShowOnlyDifferentCounterparties");

                // The value is cast to bool without a type check; a failure is logged below with
                // the rest.
                if (prop != null)
                    _showOnlyDifferentCounterparties = (bool)prop.Value;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "TradesPanel::callBack");
            }
        }

        /// <summary>
        ///  Обновление цветов Uptick/Downtick при применении свойств колонок
        /// </summary>
        /// <param name="properties"></param>
        public override void AfterAppluColumnPropertiesCallback(ArrayList properties)
        {
            // Only the up/down tick properties are passed on, so print colours are not touched by
            // column property changes.
            ArrayList array = new ArrayList();
            PropertyItem prop_up_tick = PropertyItem.Find(properties, "property.UpTick");
            if (prop_up_tick != null)
                array.Add(prop_up_tick);

            PropertyItem prop_down_tick = PropertyItem.Find(properties, "property.DownTick");
            if (prop_down_tick != null)
                array.Add(prop_down_tick);

            CallbackColorProperties(array);
        }

        /// <summary>
        ///  Цветовые свойства
        /// </summary>
        public override ArrayList ColorProperties
        {
            get
            {
                ArrayList properties = new ArrayList();
                // Base properties are moved into the table group and tick colours are read from
                // column 0; print colours get sort indexes ordering them above-ask, at-ask,
                // at-bid, below-bid, midpoint, quote.
                string tableGroupKey = "#0#" + Localization2.Translate("tablesettings.tableGroup");
                string printGroupKey = "#1#" + Localization2.Translate("tablesettings.printsGroup");
                ArrayList baseProperties = base.ColorProperties;
                foreach (PropertyItem p in baseProperties)
                    p.ParentGroup = tableGroupKey;
                properties.AddRange(baseProperties.ToArray());
                PropertyItem property = new PropertyItem("property.UpTick", new ColorPair(
                    PositionStore.tableColumns[0].ValueUpForeColor, PositionStore.tableColumns[0].ValueUpBackColor),
                    183, "property.colors_param");
                property.ParentGroup = tableGroupKey;
                property.SortIndex = -2;
                properties.Add(property);
                property = new PropertyItem("property.DownTick", new ColorPair(
                    PositionStore.tableColumns[0].ValueDownForeColor, PositionStore.tableColumns[0].ValueDownBackColor),
                    183, "property.colors_param");
                property.ParentGroup = tableGroupKey;
                property.SortIndex = -1;
                properties.Add(property);

                var group = "property.colors_param";
                property = new PropertyItem("property.cMIDLO", new ColorPair(cMIDLO, cMIDLOBackground), 183, group);
                property.ParentGroup = printGroupKey;
                property.SortIndex = 5;
                properties.Add(property);
                property = new PropertyItem("property.cBIDLO", new ColorPair(cBIDLO, cBIDLObackground), 183, group);
                property.ParentGroup = printGroupKey;
                property.SortIndex = 4;
                properties.Add(property);
                property = new PropertyItem("property.cBID", new ColorPair(cBID, cBIDbackground), 183, group);
                property.ParentGroup = printGroupKey;
                property.SortIndex = 3;
                properties.Add(property);
                property = new PropertyItem("property.cASKHI", new ColorPair(cASKHI, cASKHIbackground), 183, group);
                property.ParentGroup = printGroupKey;
                property.SortIndex = 1;
                properties.Add(property);
                property = new PropertyItem("property.cASK", new ColorPair(cASK, cASKbackground), 183, group);
                property.ParentGroup = printGroupKey;
                property.SortIndex = 2;
                properties.Add(property);
                property = new PropertyItem("property.cQUOTE", new ColorPair(cQUOTE, cQUOTEbackground), 183, group);
                property.ParentGroup = printGroupKey;
                property.SortIndex = 6;
                properties.Add(property);
                return properties;
            }
        }
    }
}
