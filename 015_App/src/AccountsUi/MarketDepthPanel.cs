using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AccountLookup;
using AccountsPanel;
using App.Gui.Login;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.gui.panel;
using com.TalnoNor.Trading.util;
using CoreTypes;
using Dispatch;
using FocusNavigation;
using Grid;
using HotKeys;
using Localization;
using OrderEntry;
using OrderEntry2;
using OrderRequests;
using Orders2;
using PanelEnums;
using Panels;
using PriceTargets;
using QuickTableColumns;
using QuickTables;
using TabNavigation;
using LorbeVik.Cache.Instruments;

namespace AccountsUi
{
    /// <summary>
    /// The control name passed to the attribute matches the class name; ToString returns a
    /// different key, "LEVEL2PANEL", which is what the template and XML lookups in this class use.
    /// </summary>
    [ControlName("MarketDepthPanel")]
    public class MarketDepthPanel : ApplicationPanel, IVwapSubscriber, IDisposable
    {
        /// <summary>
        /// Type codes handed to the DynProperty constructor in the Properties and ColorProperties
        /// getters; each constant is used only as that argument, so the same code must be used
        /// wherever the same kind of editor is wanted.
        /// </summary>
        private const int PropTypeDouble = 1;
        private const int PropTypeString = 3;
        private const int PropTypeBool = 4;
        private const int PropTypeFont = 26;
        private const int PropTypeColors = 183;
        private const int PropTypeComboBox = 185;
        private const int PropTypeBoolNumeric = 186;
        private const int PropTypeConditions = 211;
        private const int PropTypeTimeRange = 212;
        private const int PropTypeTabOrder = 214;

        /// <summary>
        /// The single grid that owns the depth table, quotes strip, order-entry grid and info
        /// panel; almost every member reaches the UI through it, and destroy sets it to null after
        /// disposing it.
        /// </summary>
        private Level2Panel level2Grid;
        /// <summary>
        /// Set only when OnLookupGetFocus had to reveal a hidden toolbar for a symbol lookup, so
        /// the focus handlers know to hide it again afterwards; it stays false when the toolbar was
        /// already visible.
        /// </summary>
        private bool isToolBarLookup;
        private bool showToolBar;
        private ToolStripMenuItem menuAddMMID;
        private ToolStripMenuItem menuAddPrice;
        private ToolStripMenuItem menuRemoveMMID;
        private ToolStripMenuItem menuRemovePrice;
        private ToolStripMenuItem miShowMonitor;
        private ToolStripMenuItem showQuotes;
        private ToolStripMenuItem showInstrInfo;
        private ToolStripMenuItem menuItemShowScroll;
        private bool isVisibleQuotes;
        private bool isVisibleInstrInfo;
        private bool showColumnHeaders;
        private bool roundLots;
        /// <summary>
        /// Digits shown for aggregated lots; the property editor limits it to the range 0 to 10.
        /// </summary>
        private int roundedLotsPrecision;
        /// <summary>
        /// Current instrument, assigned in OnInstrumentChanged from the quotes strip; it is still
        /// null while the constructor builds the grid.
        /// </summary>
        private Instrument2 level2Symbol;
        /// <summary>
        /// Kept in the order produced by the VolumeConditions setter, so always assign through that
        /// property rather than this field when the order matters.
        /// </summary>
        private List<Condition<double>> volumeConditions;
        private List<Condition<string>> sourceConditions;
        /// <summary>
        /// Quick-order quantities used by PlaceOrderByQuantity and exposed as the WorkingQty
        /// properties; the constructor fills it with 1, 3 and 5, and callBack overwrites entries in
        /// place without changing the count.
        /// </summary>
        private List<double> orderQtyTitles;
        private bool volumeConditionColorWholeRow;
        private bool sourceConditionColorWholeRow;
        /// <summary>
        /// Which side's tier colors the editor shows in ColorProperties; 0 selects the bid entries
        /// and 1 the offer entries, matching the combo values built there.
        /// </summary>
        private OrderSide orderSide;
        private VWAPCalculationPrice vwapCalculationPrice;
        private bool useTickData;
        private Range<TimeSpan> vWAPTimeInterval;
        private VWAPTimeLine vwapTimeLine;
        /// <summary>
        /// Cached VWAP cell from the quotes strip's indicator data; UpdateVWAP writes text into it
        /// and UpdateVwapLabel does nothing while it is null.
        /// </summary>
        private AddNewCell vWAPObjectCash;
        /// <summary>
        /// Last seen Enabled state of the cached VWAP cell, compared in IndicatorData_ValueUpdated
        /// to detect when the calculator subscription must be rebuilt.
        /// </summary>
        private bool isVWAPEnabled;
        private string vwapCalculatingText;
        private string vwapWaitingForCalculatingText;
        private TabOrderManager<MarketDepthPanel> tabOrder;
        /// <summary>
        /// Width factor saved and restored as a hidden property; the constructor first assigns 1.0
        /// and then 2.5, so 2.5 is the starting value.
        /// </summary>
        private double koefRightPanelWidth;
        private object curTotal;
        /// <summary>
        /// Separator labels for the color editor, each in the "#index#label" form that the
        /// Properties getter also builds with string.Format for its own groups.
        /// </summary>
        private string group1;
        private string group2;
        private string group3;
        private string group4;
        /// <summary>
        /// Account resolved from the login chosen in the quotes strip; null when no lookup service
        /// is available or the login is not resolved, and it is the only account UpdateTotal passes
        /// on.
        /// </summary>
        private Account selectedAccount;
        private bool isVisibleScroll;
        private List<PanelAction> cmlist;

        /// <summary>
        /// Exposes the grid to collaborators such as the tab-order and focus helpers, which receive
        /// this panel as their owner.
        /// </summary>
        public Level2Panel Grid
        {
            get
            {
                return this.level2Grid;
            }
        }

        /// <summary>
        /// The setter stores the flag first and pushes it only when the quotes strip exists, so the
        /// value set before the strip is created is kept and read later through the getter.
        /// </summary>
        public override bool ShowToolBar
        {
            set
            {
                this.showToolBar = value;
                if (this.level2Grid.quotesPanel != null)
                {
                    // The grid itself is dereferenced here without a null check, so this setter
                    // must not run after destroy has cleared level2Grid.
                    this.level2Grid.quotesPanel.ToolBarVisible = this.showToolBar;
                    this.level2Grid.quotesPanel.UpdateToolBar();
                }
            }
            get
            {
                return this.showToolBar;
            }
        }

        /// <summary>
        /// Keeps three places in step: the stored flag, the View menu check mark and the quotes
        /// strip's status display; each target is skipped while it does not exist yet.
        /// </summary>
        public bool QuotesVisible
        {
            get
            {
                return this.isVisibleQuotes;
            }
            set
            {
                this.isVisibleQuotes = value;
                if (this.showQuotes != null)
                {
                    this.showQuotes.Checked = this.isVisibleQuotes;
                }

                if (this.level2Grid != null && this.level2Grid.quotesPanel != null)
                {
                    this.level2Grid.quotesPanel.ShowQuotesStatus = this.isVisibleQuotes;
                }
            }
        }

        /// <summary>
        /// The localizer's boolean for the InstrInfo key acts as a switch: when it is true the menu
        /// item stays unchecked and the bottom bar stays hidden whatever value is assigned,
        /// although the value itself is still stored and saved.
        /// </summary>
        public bool InstrInfoVisible
        {
            get
            {
                return this.isVisibleInstrInfo;
            }
            set
            {
                this.isVisibleInstrInfo = value;
                if (this.showInstrInfo != null)
                {
                    this.showInstrInfo.Checked = !Localizer.GetBoolean("panel.Level2.menu.View.InstrInfo") ? isVisibleInstrInfo : false;
                }

                if (this.level2Grid != null)
                {
                    this.level2Grid.BottomBarVisible = !Localizer.GetBoolean("panel.Level2.menu.View.InstrInfo") ? isVisibleInstrInfo : false;
                }
            }
        }

        /// <summary>
        /// Reads and writes straight through to the grid's account panel with no local copy, so it
        /// requires the grid to exist.
        /// </summary>
        public bool OrderEntryVisible
        {
            get
            {
                return this.Grid.AccountPanelVisible;
            }
            set
            {
                this.Grid.AccountPanelVisible = value;
            }
        }

        /// <summary>
        /// After changing the header flag the order grid is told to rebuild all its controls so the
        /// change becomes visible immediately.
        /// </summary>
        public bool ShowColumnHeaders
        {
            get
            {
                return this.showColumnHeaders;
            }
            set
            {
                this.showColumnHeaders = value;
                if (this.level2Grid != null && level2Grid.orderInputGrid != null)
                {
                    this.level2Grid.orderInputGrid.ShowColumnHeaders = value;
                    this.level2Grid.orderInputGrid.UpdateAllControls();
                }
            }
        }

        /// <summary>
        /// Rounding lots maps onto the grid's aggregation switch; RoundedLotsPrecision below feeds
        /// the grid's display precision, and callBack sets both together from one BoolNumeric
        /// value.
        /// </summary>
        public bool RoundLots
        {
            get
            {
                return this.roundLots;
            }
            set
            {
                this.roundLots = value;
                if (this.level2Grid != null)
                {
                    this.level2Grid.IsAggregated = this.roundLots;
                }
            }
        }

        public int RoundedLotsPrecision
        {
            get
            {
                return this.roundedLotsPrecision;
            }
            set
            {
                this.roundedLotsPrecision = value;
                if (this.level2Grid != null)
                {
                    this.level2Grid.DisplayPrecision = this.roundedLotsPrecision;
                }
            }
        }

        /// <summary>
        /// The getter returns the live list, so callers that edit it change what the grid colors
        /// by; the Properties getter therefore clones each condition before handing them to the
        /// editor.
        /// </summary>
        public List<Condition<double>> VolumeConditions
        {
            get
            {
                return this.volumeConditions;
            }
            set
            {
                // Rebuilds the list in a fixed evaluation order: smallerOrEquals conditions in
                // their given order, then less and latherOrEquals by ascending Value, then more
                // and largerOrEquals by descending Value, then equals. For example, {more 10, less
                // 20, more 50, less 5, equals 7} becomes less 5, less 20, more 50, more 10, equals
                // 7. Conditions with any other symbol are dropped, and a null value yields an
                // empty list.
                List<Condition<double>> newConditions = new List<Condition<double>>();
                if (value != null)
                {
                    newConditions.AddRange(from c in value where c.ComparingSymbol == ComparingSymbols.smallerOrEquals select c);
                    newConditions.AddRange((from c in value where c.ComparingSymbol == ComparingSymbols.less || c.ComparingSymbol == ComparingSymbols.latherOrEquals select c).OrderBy(c => c.Value));
                    newConditions.AddRange((from c in value where c.ComparingSymbol == ComparingSymbols.more || c.ComparingSymbol == ComparingSymbols.largerOrEquals select c).OrderByDescending(c => c.Value));
                    newConditions.AddRange(from c in value where c.ComparingSymbol == ComparingSymbols.@equals select c);
                }

                this.volumeConditions = newConditions;
            }
        }

        #region constructor
        /// <summary>
        /// Order matters here: jbInit builds the menus first, then the grid is created and wired,
        /// and only after it exists are the visibility setters, theme, text and totals applied so
        /// that they reach it.
        /// </summary>
        public MarketDepthPanel(AppContext2.AppContext app) : base(app)
        {
            showToolBar = true;
            isVisibleQuotes = true;
            isVisibleInstrInfo = true;
            showColumnHeaders = true;
            koefRightPanelWidth = 1.0;
            // Each label is read once, at construction, from the current localization; Localize
            // does not rebuild these four strings.
            group1 = "#0#" + Localizer.GetString("tablesettings.tableGroup");
            group2 = "#1#" + Localizer.GetString("tablesettings.tiersGroup");
            group3 = "#2#" + Localizer.GetString("tablesettings.monitorsGroup");
            group4 = "#3#" + Localizer.GetString("tablesettings.tradingGroup");
            isVisibleScroll = true;
            this.ContextMenuStrip = null;
            IsNowCreatingFloatablePanel = true;
            // This second assignment replaces the 1.0 set a few lines earlier, so the panel starts
            // with a factor of 2.5.
            koefRightPanelWidth = 2.5;
            this.jbInit();
            isNameContainsInstrumentType = true;
            UpdatePanelName();
            ResizePanel(410, 450);
            CenterOnOwner();
            Panel panel1 = new Panel();
            panel1.Padding = new Padding(0, 0, 0, 0);
            panel1.Dock = DockStyle.Fill;

            // level2Symbol has not been assigned at this point, so the grid is created without an
            // instrument and receives one later through OnInstrumentChanged.
            this.level2Grid = new Level2Panel(level2Symbol, this);
            level2Grid.Dock = DockStyle.Fill;
            level2Grid.AcceptedDropTypes = this.singleTypes;
            level2Grid.DropRequested += new DragDropSupport.DropOperationHandler(this.list1_DropOperation);
            level2Grid.SymbolPriceClick += new EventHandler(this.level2Grid_SymbolPriceClick);
            level2Grid.ActiveAreaChanged += new EventHandler(this.level2Grid_ActiveAreaChanged);
            level2Grid.ActiveRowUpdated += new EventHandler(this.level2Grid_ActiveRowUpdated);

            level2Grid.TabStop = false;
            // The panel's own menu strip doubles as the order grid's context menu, so menu items
            // added in jbInit also appear there.
            level2Grid.orderInputGrid.ContextMenuStrip = (ContextMenuStrip)toolStrip;
            panel1.TabStop = false;

            // Order-type changes are only watched when the order grid has an order processor; the
            // account selector is added to the shared subscriber list so it takes part in account
            // notifications.
            if (level2Grid.orderInputGrid != null && level2Grid.orderInputGrid.OrderProcessor != null)
            {
                level2Grid.orderInputGrid.OrderTypeChanged += new EventHandler(orderInputGrid_OrderTypeChanged);
                if (level2Grid.orderInputGrid.AccountSelector != null)
                {
                    _allSubscribers.Add((AdvancedLookup)level2Grid.orderInputGrid.AccountSelector);
                }
            }

            if (level2Grid.quotesPanel.AccountLookup != null)
            {
                _allSubscribers.Add(level2Grid.quotesPanel.AccountLookup);
            }

            // These two events are the main inbound path: instrument and account choices made in
            // the quotes strip flow into OnInstrumentChanged and OnAccountChanged, which update
            // the grid and notify linked panels.
            level2Grid.quotesPanel.InstrumentChanged += new Action<Instrument2>(OnInstrumentChanged);
            level2Grid.quotesPanel.AccountChanged += new Action<string>(OnAccountChanged);

            level2Grid.quotesPanel.AllowDrop = true;
            level2Grid.quotesPanel.DragEnter += new DragEventHandler(Level2Panel_DragEnter);
            level2Grid.quotesPanel.DragDrop += new DragEventHandler(Level2Panel_DragDrop);

            // The VWAP cell is cached right away and re-read whenever the indicator data reports
            // an update, so the enabled state seen by UpdateVwapLabel stays current.
            level2Grid.quotesPanel.orderDataSource.ValueUpdated += new Action(IndicatorData_ValueUpdated);
            level2Grid.HeaderStyle = toolStrip;
            SetItem(level2Grid.quotesPanel.orderDataSource.GetIndicatorData("VWAP"));

            ToolStripMenuItem expandedMenu = this.GetMenuCommandById("panel.menu.view.layout.Grid");
            if (expandedMenu != null)
            {
                // The grid-layout menu item is checked for every layout mode except None.
                expandedMenu.Checked = !(level2Grid.GridLayoutMode == GridSizeMode.None);
            }

            panel1.Controls.Add(level2Grid);
            this.Controls.Add(panel1);
            panel1.BringToFront();
            // Sending the quotes strip and the order grid to the back changes their docking order
            // relative to the grid's other children.
            level2Grid.quotesPanel.SendToBack();
            level2Grid.orderInputGrid.SendToBack();
            this.isUsedSymbol = true;
            this.isUsedAccount = true;
            // Assigned through the setters rather than the fields so the grid's bottom bar and
            // header state are actually updated; InstrInfoVisible is re-applied later in populate.
            this.InstrInfoVisible = false;
            this.ShowColumnHeaders = false;
            this.monitorMouseOverImage = level2Grid.quotesPanel.symbolRenderer_;
            level2Grid.quotesPanel.symbolRenderer_.LostFocus += new EventHandler(symbolRenderer__LostFocus);
            level2Grid.quotesPanel.symbolRenderer_.FocusChanged += new SymbolEventHandler(symbolRenderer__FocusChanged);
            // Assigned through the property so even the initial empty list goes through the
            // ordering setter.
            VolumeConditions = new List<Condition<double>>();
            sourceConditions = new List<Condition<string>>();
            orderQtyTitles = new List<double>() { 1, 3, 5 };
            ThemeChanged();
            Localize();
            TabStop = false;

            // UpdateTotal dereferences the order processor without a check, so construction relies
            // on the order grid having one at this point.
            UpdateTotal();
            OnShowReferencePriceChanged();

            vwapCalculationPrice = VWAPCalculationPrice.Quote;
            // The default VWAP window runs from midnight, a zero TimeSpan, to one full day.
            vWAPTimeInterval = new Range<TimeSpan>(new TimeSpan(0), new TimeSpan(1, 0, 0, 0));
            tabOrder = new TabOrderManager<MarketDepthPanel>(this);
            // Built last so it sees the complete set of child controls;
            // orderInputGrid_OrderTypeChanged calls InitializeTabOrder again whenever the order
            // type changes.
            tabOrder.InitializeTabOrder();
        }
        #endregion

        /// <summary>
        /// Ends a temporary toolbar reveal once focus moves in the symbol renderer: the toolbar is
        /// hidden again, the flag is cleared and focus returns to the grid.
        /// </summary>
        private void symbolRenderer__FocusChanged(object sender)
        {
            if (isToolBarLookup)
            {
                this.ShowToolBar = false;
                isToolBarLookup = false;
                if (level2Grid != null)
                {
                    level2Grid.Focus();
                }
            }
        }

        /// <summary>
        /// When a lookup starts while the toolbar is hidden, the toolbar is shown for the duration
        /// of the lookup and the flag records that this method, not the user, revealed it.
        /// </summary>
        protected override void OnLookupGetFocus(KeyPressEventArgs e)
        {
            if (!this.ShowToolBar)
            {
                this.ShowToolBar = true;
                isToolBarLookup = true;
            }

            base.OnLookupGetFocus(e);
        }

        /// <summary>
        /// Same clean-up as the focus-change handler, but focus is not moved to the grid here, so
        /// it goes wherever the system sends it.
        /// </summary>
        private void symbolRenderer__LostFocus(object sender, EventArgs e)
        {
            if (isToolBarLookup)
            {
                this.ShowToolBar = false;
                isToolBarLookup = false;
            }
        }

        /// <summary>
        /// Accepts only payloads stored as an object array and hands the whole array to the window
        /// manager, which decides what each element means for this panel; other formats, or a
        /// missing window manager, make the drop a no-op.
        /// </summary>
        private void Level2Panel_DragDrop(object sender, DragEventArgs e)
        {
            object[] data = null;
            if (e.Data.GetDataPresent(typeof(object[])))
            {
                data = (object[])e.Data.GetData(typeof(object[]));
            }

            if (data == null) return;
            if (PanelFactory.WindowManager != null)
            {
                PanelFactory.WindowManager.HandleDrop(this, data);
            }
        }

        /// <summary>
        /// Allows a copy-drop as soon as the array contains one instrument, watchlist row, user or
        /// account row; if no element matches, the effect is left as the framework set it.
        /// </summary>
        private void Level2Panel_DragEnter(object sender, DragEventArgs e)
        {
            object[] data = null;
            if (e.Data.GetDataPresent(typeof(object[])))
            {
                data = (object[])e.Data.GetData(typeof(object[]));
            }

            if (data == null) return;
            foreach (object o in data)
            {
                if (o is Instrument2)
                {
                    e.Effect = DragDropEffects.Copy;
                    return;
                }

                if (o is WatchlistRow)
                {
                    e.Effect = DragDropEffects.Copy;
                    return;
                }

                if (o is User)
                {
                    e.Effect = DragDropEffects.Copy;
                    return;
                }

                if (o is AccountTableRow)
                {
                    e.Effect = DragDropEffects.Copy;
                    return;
                }
            }
        }

        /// <summary>
        /// A new order type refreshes the last bid price in the grid and rebuilds the tab order for
        /// the order grid's controls.
        /// </summary>
        private void orderInputGrid_OrderTypeChanged(object sender, EventArgs e)
        {
            level2Grid.RaiseLastBidPrice();
            tabOrder.InitializeTabOrder();
        }

        /// <summary>
        /// Resolves the login through the account cache only when FeatureFlags is available;
        /// otherwise the selected account becomes null, yet the grid and linked panels still
        /// receive the raw login string.
        /// </summary>
        private void OnAccountChanged(string newName)
        {
            Account account = null;
            if (FeatureFlags != null)
            {
                account = FeatureFlags.FunctionAccess.GetAccountCache().GetAccountByLogin(newName);
            }

            selectedAccount = account;
            if (level2Grid != null && level2Grid.infoPanel != null)
            {
                level2Grid.infoPanel.Account = account;
            }

            if (level2Grid != null)
            {
                level2Grid.SetAccount(newName);
            }

            // Propagates the new login to panels linked with this one.
            AccountLinking_Out(newName);
        }

        #region orders
        /// <summary>
        /// Calls OrdersPanel.CancelLatestOrder for the current instrument and the grid's current
        /// account, marked as coming from the market depth panel.
        /// </summary>
        public void OpenBuyTicket()
        {
            OrdersPanel.CancelLatestOrder(level2Symbol, level2Grid.CurrentAccount, PlacedFrom.MarketDepth);
        }

        /// <summary>
        /// Calls OrdersPanel.CancelOrdersForInstrument for the current instrument and the grid's
        /// current account, marked as coming from the market depth panel.
        /// </summary>
        public void OpenSellTicket()
        {
            OrdersPanel.CancelOrdersForInstrument(level2Symbol, level2Grid.CurrentAccount, PlacedFrom.MarketDepth);
        }

        /// <summary>
        /// Turns the order grid's parameter hashtable into a request through the instrument's data
        /// cache. The hashtable must hold dPrice and dStopPrice as double, lTif, lOrdType and
        /// lCondType as int, timeActivate as long and bstrBoundTo as string, because each is
        /// unboxed with an exact cast; a missing key or another boxed type throws. Expiry month,
        /// year and day, strike and route all come from level2Symbol, so it must be set.
        /// </summary>
        public IOrderRequest BuildOrderParams(Hashtable hash, bool isBuy, double amount, Account account)
        {
            // The request encodes the side as a number: 10000 when buying, 10001 when selling; the
            // same value is written into the OCO parameters so both agree.
            int side = isBuy ? 10000 : 10001;
            // The OCO parameters are taken from the value returned by Clone, not from the
            // processor's own object, before Side is overwritten; when the processor or its OCO
            // parameters are absent, null is passed on.
            OcoParams ocoParams = level2Grid.orderInputGrid.OrderProcessor?.OcoParams?.Clone() as OcoParams;
            if (ocoParams != null)
            {
                ocoParams.Side = side;
            }

            AccountQueries queries = ((IDataCacheOwner)level2Symbol).DataCache.GetAccountQueries();
            return queries.CreateOrderRequest(
                level2Symbol?.InstrumentDescription,
                side,
                amount,
                (double)hash["dPrice"],
                (double)hash["dStopPrice"],
                (int)hash["lTif"],
                (int)hash["lOrdType"],
                account,
                level2Symbol.RouteId,
                (long)hash["timeActivate"],
                level2Symbol.ExpDate.Month,
                level2Symbol.ExpDate.Year,
                level2Symbol.ExpDate.Day,
                level2Symbol.StrikePrice,
                (int)hash["lCondType"],
                string.Empty,
                string.Empty,
                (string)hash["bstrBoundTo"],
                (string)null,
                0d,
                0d,
                0d,
                -1,
                level2Symbol.LastQuote,
                (CacheFilter)null,
                string.Empty,
                level2Symbol.ExpDate,
                false,
                false,
                level2Symbol,
                PlacedFrom.MarketDepth,
                ocoParams,
                default(bool?),
                -1d,
                (SpreadDefinition)null,
                level2Grid.orderInputGrid.GetAdditionalParams(),
                (PriceTargetValues)null,
                default(ProductType),
                "-1",
                default(int?),
                (string)null);
        }

        /// <summary>
        /// Places an order using the amount and parameters currently entered in the order grid.
        /// When quantities are not shown in lots, the amount is divided by the lot size, so 500
        /// with a lot size of 100 becomes 5. Nothing is sent when the amount is not positive or the
        /// grid returns no parameters. A supplied order type overrides the one in the parameters
        /// both on the request and in the arguments given to PlaceOrder.
        /// </summary>
        public void SubmitOrder(bool isBuy, int? selectedOrderType)
        {
            try
            {
                Account account = level2Grid.orderInputGrid.GetAccount();
                double amount = level2Grid.orderInputGrid.GetPositionAmount();
                if (!AppContext2.AppContext.CurrentUser().GetSettings().IsQuantityInLots())
                {
                    amount /= level2Symbol.LotSize;
                }

                Hashtable orderParams = level2Grid.orderInputGrid.GetOrderParams();
                if (amount > 0 && orderParams != null)
                {
                    IOrderRequest request = BuildOrderParams(orderParams, isBuy, amount, account);
                    int orderType;
                    if (!selectedOrderType.HasValue)
                    {
                        orderType = (int)orderParams["lOrdType"];
                    }
                    else
                    {
                        orderType = selectedOrderType.Value;
                        ((IClosePositionsRequest)request).SetOrderType(orderType);
                    }

                    // PlaceOrder runs on a thread-pool thread and receives the request, the order
                    // type and a null result callback, so no result message is shown for orders
                    // placed this way.
                    ThreadPoolHelper.QueueWork(new WaitCallback(((DataCacheBusinessObject)account).DataCache.GetAccountQueries().PlaceOrder), new object[] { request, orderType, null });
                }
            }
            catch (Exception ex)
            {
                Utils.OutputException(ex);
                AdvancedMessageBox.ShowError(ex.Message, Localizer.GetString("general.trading.refused"));
            }
        }

        /// <summary>
        /// Places a quick order. A qtyIndex of -1 uses the validated quantity typed into the order
        /// grid, divided by the lot size when quantities are not shown in lots; any other index
        /// must lie within orderQtyTitles, whose values are used as given, so index 1 with the
        /// default list sends 3. The call is refused with a message when the instrument currently
        /// allows no order types.
        /// </summary>
        public void PlaceOrderByQuantity(bool isBuy, int qtyIndex)
        {
            if (NumberFormat.GetAllowedOrderTypes(level2Symbol).Count == 0)
            {
                AdvancedMessageBox.ShowError(Localizer.GetString("general.trading.cantPlaceOrderWhileSessionStatus"), Localizer.GetString("general.trading.refused"));
                return;
            }

            Account account = level2Grid.orderInputGrid.GetAccount();
            double amount;
            if (qtyIndex == -1)
            {
                if (!level2Grid.orderInputGrid.ValidateOrderInput(true, false, false, false))
                {
                    return;
                }

                amount = (double)level2Grid.orderInputGrid.Quantity;
                if (!AppContext2.AppContext.CurrentUser().GetSettings().IsQuantityInLots())
                {
                    amount /= level2Symbol.LotSize;
                }
            }
            else
            {
                amount = orderQtyTitles[qtyIndex];
            }

            Hashtable orderParams = level2Grid.orderInputGrid.GetOrderParams();
            if (amount > 0 && orderParams != null)
            {
                try
                {
                    IOrderRequest request = BuildOrderParams(orderParams, isBuy, amount, account);
                    // The order type is read back from the built request rather than from the
                    // hashtable, and OnOrderResult is attached so the outcome is shown when
                    // placement completes.
                    int orderType = ((IClosePositionsRequest)request).GetOrderType().Value;
                    ThreadPoolHelper.QueueWork(new WaitCallback(((DataCacheBusinessObject)account).DataCache.GetAccountQueries().PlaceOrder), new object[] { request, orderType, new ResultCallback(OnOrderResult) });
                }
                catch (Exception ex)
                {
                    Utils.OutputException(ex);
                    AdvancedMessageBox.ShowError(ex.Message, Localizer.GetString("general.trading.refused"));
                }
            }
        }

        /// <summary>
        /// Switches the order grid to order type 10030 and moves focus to the control named
        /// "Price"; it returns quietly when the current user has no handler for that type, and
        /// failures are only logged.
        /// </summary>
        public void PrepareLimitOrder()
        {
            try
            {
                if (AppContext2.AppContext.CurrentUser().FunctionAccess.OrderTypes.GetOrderType(10030).GetHandler() == null)
                {
                    return;
                }

                level2Grid.orderInputGrid.SelectOrderTypeItem(10030);
                FocusTarget target = new FocusTarget();
                target.AddControlName("Price");
                FocusHelper<MarketDepthPanel>.MoveFocus(this, target);
            }
            catch (Exception ex)
            {
                Utils.OutputException("MarketDepthPanel", "MarketDepthPanel::PrepareLimitOrder::" + ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Result callback for quick orders; a null argument produces no message.
        /// </summary>
        private void OnOrderResult(CallbackArgs parameters)
        {
            if (parameters != null)
            {
                Utils.ShowOrderResult(parameters.Message, "");
            }
        }

        /// <summary>
        /// Forwards to NewStyleOrderEntryPanel2.CancelNearestOrders with this panel's instrument
        /// and account, the buySell value and the calling panel.
        /// </summary>
        public void PlaceOrderFromPanel(int buySell, PlacedFrom panel)
        {
            NewStyleOrderEntryPanel2.CancelNearestOrders(getInstrument(), getAccount(), buySell, panel);
        }
        #endregion

        #region linking
        /// <summary>
        /// Incoming account links are passed to the quotes strip, whose AccountChanged event then
        /// runs OnAccountChanged, so the grid and selectedAccount follow without being set here.
        /// </summary>
        public override void AccountLinking_In(string account, ApplicationPanel app = null)
        {
            if (level2Grid != null && level2Grid.quotesPanel != null)
            {
                level2Grid.quotesPanel.SetAccount(account);
            }
        }

        /// <summary>
        /// Returns the account's string form from the order grid, or null when that grid is missing
        /// or returns no account.
        /// </summary>
        public override string GetLinkingAccount()
        {
            if (level2Grid.orderInputGrid != null)
            {
                return level2Grid.orderInputGrid.GetAccount()?.ToString();
            }

            return null;
        }

        public override Instrument2 GetLinkingSymbol()
        {
            if (level2Grid.quotesPanel != null)
            {
                return level2Grid.quotesPanel.Instrument;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the Level2 settings from templates looked up by this panel's ToString key. The
        /// default template's Level2 node is loaded first and the user template's second, so user
        /// values override defaults; either may be null and both are still passed. Only when
        /// neither template has a Level2 node is the table layout reset and its titles refreshed
        /// instead. Column visibility is re-applied on both paths.
        /// </summary>
        public override void ResetToDefaults()
        {
            XmlElement defaultTemplate = PanelTemplates.Instance.GetDefaultTemplate(ToString());
            XmlElement defaultLevel2 = defaultTemplate == null
                ? null
                : defaultTemplate.ChildNodes.OfType<XmlElement>().FirstOrDefault(node => node.Name == "Level2");
            XmlElement userTemplate = PanelTemplates.Instance.GetUserTemplate(ToString());
            XmlElement userLevel2 = userTemplate == null
                ? null
                : userTemplate.ChildNodes.OfType<XmlElement>().FirstOrDefault(node => node.Name == "Level2");
            if (defaultLevel2 == null && userLevel2 == null)
            {
                Grid.ResetTableLayout();
                Grid.UpdateTableTitles();
                OnShowReferencePriceChanged();
                return;
            }

            Grid.LoadSettings(defaultLevel2, true);
            Grid.LoadSettings(userLevel2, true);
            OnShowReferencePriceChanged();
        }

        /// <summary>
        /// The instrument is stored even when null; for a non-null instrument the grid, the panel
        /// title and the VWAP subscription are updated, and linked panels receive its description,
        /// or null when the instrument was cleared.
        /// </summary>
        private void OnInstrumentChanged(Instrument2 instr)
        {
            level2Symbol = instr;
            if (instr != null && level2Grid != null)
            {
                level2Grid.SetInstrument(instr);
                UpdatePanelName();
                UpdateVwapLabel();
            }

            if (instr == null)
            {
                SymbolLinking_Out(null);
                return;
            }

            SymbolLinking_Out(instr.InstrumentDescription);
        }
        #endregion

        public override string PanelHeader
        {
            get
            {
                return Localizer.GetString("panel.level2");
            }
        }

        public void OnAccountSelected(string acc)
        {
        }

        /// <summary>
        /// Sets the designer-style base size, the control name and manual start positioning; jbInit
        /// calls it before building any menus.
        /// </summary>
        private void initializeComponent()
        {
            AutoScaleBaseSize = new Size(5, 13);
            this.Name = "Market Depth";
            this.StartPosition = FormStartPosition.Manual;
        }

        #region theme and binding

        /// <summary>
        /// Builds the panel's menus on the shared tool strip: the Monitor submenu, whose contents
        /// popupMenu1_TrackingPopup rebuilds on each opening, and a View submenu with three
        /// toggles. The View submenu is inserted before the export item, or before the columns
        /// manager when export is absent; if neither item is on the strip it is not added. Several
        /// inherited menu items are then hidden.
        /// </summary>
        public override void jbInit()
        {
            initializeComponent();
            miShowMonitor = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.Monitor"));
            // The Monitor menu is hidden outright when the localizer's boolean for its key is
            // true; popupMenu1_TrackingPopup applies the same test again on every opening.
            miShowMonitor.Visible = !Localizer.GetBoolean("panel.Level2.menu.Monitor");
            ((ToolStrip)toolStrip).Items.Add(miShowMonitor);
            menuAddMMID = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.AddMonitor"));
            menuAddMMID.Click += new EventHandler(addMMID);
            miShowMonitor.DropDownItems.Add(menuAddMMID);
            // The price item starts with the same AddMonitor text as the market maker item; the
            // popup handler later appends the selected price to it.
            menuAddPrice = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.AddMonitor"));
            menuAddPrice.Click += new EventHandler(addPrice);
            miShowMonitor.DropDownItems.Add(menuAddPrice);

            menuRemoveMMID = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.RemoveMonitor"));
            menuRemovePrice = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.RemoveMonitor"));

            // Builds the inherited menu items before the lookups below, so that GetMenuCommandById
            // can find the export, columns manager and filter items.
            BuildPopupMenu(true);

            ((ToolStripDropDown)toolStrip).Opening += new CancelEventHandler(popupMenu1_Opening);

            ToolStripMenuItem level2Menu = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.View"));
            level2Menu.Tag = "panel.Level2.menu.View";

            // The View submenu begins with a separator; the Opening handler later removes
            // separators that AccountToolStrip.RemoveUnwantedSeparators considers unneeded.
            level2Menu.DropDownItems.Add(new ToolStripSeparator());
            showQuotes = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.View.Level1"));
            showQuotes.Tag = "panel.Level2.menu.View.Level1";
            // All three View toggles share ChangeProperitesClick, which tells them apart by
            // reference.
            showQuotes.Click += new EventHandler(ChangeProperitesClick);
            showQuotes.Checked = true;
            level2Menu.DropDownItems.Add(showQuotes);

            showInstrInfo = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.View.InstrInfo"));
            showInstrInfo.Tag = "panel.Level2.menu.View.InstrInfo";
            showInstrInfo.Click += new EventHandler(ChangeProperitesClick);
            showInstrInfo.Checked = true;
            showInstrInfo.Visible = !Localizer.GetBoolean("panel.Level2.menu.View.InstrInfo");
            level2Menu.DropDownItems.Add(showInstrInfo);

            menuItemShowScroll = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.View.showScroll"));
            menuItemShowScroll.Tag = "panel.Level2.menu.View.showScroll";
            menuItemShowScroll.Click += new EventHandler(ChangeProperitesClick);
            menuItemShowScroll.Checked = true;
            // Checking is done by hand in ChangeProperitesClick and through the VertScrollVisible
            // setter, so automatic toggling stays off.
            menuItemShowScroll.CheckOnClick = false;
            level2Menu.DropDownItems.Add(menuItemShowScroll);

            ToolStripMenuItem menuExportTable = this.GetMenuCommandById("panel.menu.export");
            if (menuExportTable != null && ((ToolStrip)toolStrip).Items.IndexOf(menuExportTable) >= 0)
            {
                int menuItemIndex;
                menuItemIndex = ((ToolStrip)toolStrip).Items.IndexOf(menuExportTable);
                ((ToolStrip)toolStrip).Items.Insert(menuItemIndex, level2Menu);
            }
            else
            {
                ToolStripMenuItem menuColumnsManager = this.GetMenuCommandById("panel.menu.ColumnsManager");
                if (menuColumnsManager != null && ((ToolStrip)toolStrip).Items.IndexOf(menuColumnsManager) >= 0)
                {
                    int menuItemIndex;
                    menuItemIndex = ((ToolStrip)toolStrip).Items.IndexOf(menuColumnsManager);
                    ((ToolStrip)toolStrip).Items.Insert(menuItemIndex, level2Menu);
                }
            }

            ToolStripMenuItem tmpMenu = GetMenuCommandById("panel.menu.filter");

            if (tmpMenu != null)
            {
                tmpMenu.Visible = false;
            }
            tmpMenu = GetMenuCommandById("panel.menu.filter.Find");
            if (tmpMenu != null)
            {
                tmpMenu.Visible = false;
            }

            tmpMenu = GetMenuCommandById("panel.menu.view.layout.LockSort");
            if (tmpMenu != null)
            {
                tmpMenu.Visible = false;
            }
            tmpMenu = GetMenuCommandById("panel.menu.view.layout.Scrolls");
            if (tmpMenu != null)
            {
                tmpMenu.Visible = false;
            }
            tmpMenu = GetMenuCommandById("panel.menu.view.layout.Font");
            if (tmpMenu != null)
            {
                tmpMenu.Visible = false;
            }
            tmpMenu = GetMenuCommandById("panel.menu.TableAlerts");
            if (tmpMenu != null)
            {
                tmpMenu.Visible = false;
            }
            tmpMenu = GetMenuCommandById("panel.menu.GroupBy");
            if (tmpMenu != null)
            {
                tmpMenu.Visible = false;
            }

            ProcessHotkeysMenu();
            this.HelpTopic = "marketDepthPanel.helpIndex";
            // Marks the panel as a trading panel for the framework's panel flags.
            this.panelFlags = PanelFlags.Trading;
        }

        /// <summary>
        /// Re-applies the theme to the grid after the base panel; the grid is skipped while it does
        /// not exist, as during jbInit.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (this.Grid != null)
            {
                this.Grid.ThemeChanged();
            }
        }

        /// <summary>
        /// Refreshes the four monitor item captions with the base text only;
        /// popupMenu1_TrackingPopup appends the market maker or price again the next time the menu
        /// opens.
        /// </summary>
        private void SetMonitorMenuesText()
        {
            if (menuAddMMID != null)
            {
                menuAddMMID.Text = Localizer.GetString("panel.Level2.menu.AddMonitor");
            }

            if (menuAddPrice != null)
            {
                menuAddPrice.Text = Localizer.GetString("panel.Level2.menu.AddMonitor");
            }

            if (menuRemoveMMID != null)
            {
                menuRemoveMMID.Text = Localizer.GetString("panel.Level2.menu.RemoveMonitor");
            }

            if (menuRemovePrice != null)
            {
                menuRemovePrice.Text = Localizer.GetString("panel.Level2.menu.RemoveMonitor");
            }
        }

        /// <summary>
        /// Refreshes base and grid text, then reloads the two VWAP status strings that UpdateVWAP
        /// writes into the VWAP cell.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (level2Grid != null)
            {
                level2Grid.Localize();
            }

            vwapCalculatingText = Localizer.GetString("property.MD.VWAP.Calculating");
            vwapWaitingForCalculatingText = Localizer.GetString("property.MD.VWAP.WaitingForCalculating");

            SetMonitorMenuesText();
        }
        #endregion

        /// <summary>
        /// Flips the clicked item's check mark and then applies it through the matching property,
        /// whose setter writes the check mark again. The scroll item instead inverts the stored
        /// scroll flag, so its result never depends on the flipped check mark.
        /// </summary>
        private void ChangeProperitesClick(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                ((ToolStripMenuItem)sender).Checked = !((ToolStripMenuItem)sender).Checked;
                if (sender == showQuotes)
                {
                    this.QuotesVisible = ((ToolStripMenuItem)sender).Checked;
                }
                else if (sender == showInstrInfo)
                {
                    this.InstrInfoVisible = ((ToolStripMenuItem)sender).Checked;
                }
                else if (sender == menuItemShowScroll)
                {
                    this.VertScrollVisible = !isVisibleScroll;
                }
            }
        }

        /// <summary>
        /// Requests an order total for the selected account only, or for an empty account list when
        /// none is selected, using the instrument and the order processor's current type and time
        /// in force, then asks the grid to refresh.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();
            var accountList = new List<Account>();
            if (this.selectedAccount != null)
            {
                accountList.Add(this.selectedAccount);
            }

            curTotal = OrderService.RequestTotal(accountList, this.level2Symbol, this.level2Grid.orderInputGrid.OrderProcessor.GetOrderType(), this.level2Grid.orderInputGrid.OrderProcessor.Tif,
                -1, -1, -1, false, false, false, true, (DataCache2)null,
                true, false);
            if (level2Grid != null)
            {
                level2Grid.TickUpdate();
            }
        }

        /// <summary>
        /// Flags the grid for redraw when it reports a refresh is due; nothing is checked while a
        /// redraw is already pending, and the out delta is not used here.
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            long deltaSeries;
            if (level2Grid != null && !level2Grid.NeedsRedraw)
            {
                if (level2Grid.IsRefreshDue(true, out deltaSeries))
                {
                    level2Grid.NeedsRedraw = true;
                }
            }
        }

        /// <summary>
        /// Finishes population only once the base has reached the Populated state; the account
        /// panel is refreshed and the info-bar visibility re-applied so the setter reaches the grid
        /// now that it is ready.
        /// </summary>
        public override void populate()
        {
            base.populate();
            if (populationState != PanelState.Populated)
            {
                return;
            }

            if (level2Grid != null)
            {
                level2Grid.RefreshAccountPanel();
            }

            InstrInfoVisible = isVisibleInstrInfo;
        }

        /// <summary>
        /// Extends the base template with the grid's Level2 node and three visibility attributes.
        /// The two steps sit in separate try blocks with empty catches, so a failure while saving
        /// the grid still leaves the attributes written, and any failure is silent.
        /// </summary>
        public override XmlElement GetXmlSettingsTemplate(bool isCommon, bool allowHidden)
        {
            XmlElement xmlElement = base.GetXmlSettingsTemplate(isCommon, allowHidden);
            try
            {
                if (level2Grid != null)
                {
                    xmlElement.AppendChild(level2Grid.SaveSettings());
                }
            }
            catch
            {
            }

            try
            {
                xmlElement.Attributes.Append(XmlDocumentFactory.Document.CreateAttribute("IsVisibleQuotes"));
                xmlElement.Attributes["IsVisibleQuotes"].Value = QuotesVisible.ToString();

                xmlElement.Attributes.Append(XmlDocumentFactory.Document.CreateAttribute("IsVisibleInstrInfo"));
                xmlElement.Attributes["IsVisibleInstrInfo"].Value = InstrInfoVisible.ToString();

                xmlElement.Attributes.Append(XmlDocumentFactory.Document.CreateAttribute("IsVisibleOE"));
                xmlElement.Attributes["IsVisibleOE"].Value = OrderEntryVisible.ToString();
            }
            catch
            {
            }

            return xmlElement;
        }

        /// <summary>
        /// Restores a template written by GetXmlSettingsTemplate: every child named Level2 is
        /// loaded into the grid, then the visibility attributes present are applied. Order entry
        /// becomes visible only when the saved flag is true and the user has the trading function;
        /// an unparsable flag is logged and stops the remaining attributes from being read.
        /// </summary>
        public override void SetXmlSettingsTemplate(XmlElement element)
        {
            try
            {
                base.SetXmlSettingsTemplate(element);

                for (int i = 0; i < element.ChildNodes.Count; i++)
                {
                    if (element.ChildNodes[i].Name == "Level2" && level2Grid != null)
                    {
                        level2Grid.LoadSettings((XmlElement)element.ChildNodes[i], false);
                    }
                }

                try
                {
                    if (element.HasAttribute("IsVisibleOE"))
                    {
                        OrderEntryVisible = bool.Parse(element.Attributes["IsVisibleOE"].Value) &&
                                       AppContext2.AppContext.CurrentUser().FunctionAccess.IsFunctionAvailable("FUNCTION_TRADING");
                    }

                    if (element.HasAttribute("IsVisibleQuotes"))
                    {
                        QuotesVisible = bool.Parse(element.Attributes["IsVisibleQuotes"].Value);
                    }

                    if (element.HasAttribute("IsVisibleInstrInfo"))
                    {
                        InstrInfoVisible = bool.Parse(element.Attributes["IsVisibleInstrInfo"].Value);
                    }
                }
                catch (Exception ex)
                {
                    Utils.OutputException(ex);
                }
            }
            catch (Exception e)
            {
                Utils.OutputException(e);
            }
        }

        public override void ReInitialize()
        {
            base.ReInitialize();

            if (level2Grid != null && level2Grid.orderInputGrid != null && level2Grid.Instrument2 != null)
            {
                this.level2Grid.SetInstrument(level2Grid.Instrument2);
            }

            UpdateVwapLabel();
        }

        #region blocks
        /// <summary>
        /// The clicked item's Tag carries the market maker key to stop monitoring; a non-string Tag
        /// removes nothing, but a redraw is requested in every case.
        /// </summary>
        internal virtual void removeMMID(object event_sender, EventArgs e)
        {
            ToolStripMenuItem temp = (ToolStripMenuItem)event_sender;
            if (temp.Tag is string)
            {
                level2Grid.MarketMakerKeys.Remove((string)temp.Tag);
            }

            level2Grid.NeedsRedraw = true;
        }

        internal virtual void removeMMIDAll(object event_sender, EventArgs e)
        {
            level2Grid.MarketMakerKeys.Clear();
            level2Grid.NeedsRedraw = true;
        }

        /// <summary>
        /// Tag must hold the boxed double price set by popupMenu1_TrackingPopup; the unboxing cast
        /// throws for anything else.
        /// </summary>
        internal virtual void removePrice(object event_sender, EventArgs e)
        {
            ToolStripMenuItem temp = (ToolStripMenuItem)event_sender;
            level2Grid.RemovePriceLevel((double)temp.Tag);
            level2Grid.NeedsRedraw = true;
        }

        internal virtual void removePriceAll(object event_sender, EventArgs e)
        {
            level2Grid.PriceLevels.Clear();
            level2Grid.NeedsRedraw = true;
        }

        /// <summary>
        /// Clears both monitor kinds by running the two clear handlers in turn, each of which
        /// requests a redraw.
        /// </summary>
        internal virtual void removeAllMonitors(object event_sender, EventArgs e)
        {
            removeMMIDAll(event_sender, e);
            removePriceAll(event_sender, e);
        }

        /// <summary>
        /// A single menu item serves both actions: its Tag carries "$$add$$" or "$$remove$$"
        /// followed by the market maker key, and the prefix is stripped before use. Any other tag
        /// changes nothing but still triggers a redraw.
        /// </summary>
        internal virtual void addMMID(object event_sender, EventArgs e)
        {
            string tag = (string)((ToolStripMenuItem)event_sender).Tag;
            if (tag.StartsWith("$$add$$"))
            {
                level2Grid.AddMarketMakerKey(tag.Replace("$$add$$", ""));
            }
            else if (tag.StartsWith("$$remove$$"))
            {
                level2Grid.MarketMakerKeys.Remove(tag.Replace("$$remove$$", ""));
            }

            level2Grid.NeedsRedraw = true;
        }

        /// <summary>
        /// The sign of the boxed double Tag selects the action: a positive price adds a monitor and
        /// a negative one removes the monitor at its absolute value, so -101.5 removes 101.5; zero
        /// does nothing.
        /// </summary>
        internal virtual void addPrice(object event_sender, EventArgs e)
        {
            double tag = (double)((ToolStripMenuItem)event_sender).Tag;
            if (tag > 0)
            {
                level2Grid.AddPriceLevel(tag);
            }
            else if (tag < 0)
            {
                level2Grid.RemovePriceLevel(-tag);
            }

            level2Grid.NeedsRedraw = true;
        }
        #endregion

        /// <summary>
        /// Hides the Source column when its localizer flag is set or the grid aggregates by price
        /// level, and hides Value and Total value by their own flags; it is re-run after any change
        /// to the aggregation method.
        /// </summary>
        private void OnShowReferencePriceChanged()
        {
            if (level2Grid == null) return;
            bool byPriceLevel = level2Grid.DisplayMode == AggregateMethod.ByPriceLevel;
            // The non-short-circuit | evaluates both operands, but the result equals a logical or.
            level2Grid.SetColumnHidden(ColumnId.Source, Localizer.GetBoolean("panel.Level2.Source") | byPriceLevel);
            level2Grid.SetColumnHidden(ColumnId.Value, Localizer.GetBoolean("panel.level2.value"));
            level2Grid.SetColumnHidden(ColumnId.TotalValue, Localizer.GetBoolean("panel.level2.Total value"));
        }

        public override void clickColumnManager(object sender, EventArgs e)
        {
            if (level2Grid == null) return;
            base.clickColumnManager(sender, e);
        }

        public override Account getAccount()
        {
            return this.selectedAccount;
        }

        public override Instrument2 getInstrument()
        {
            return this.level2Symbol;
        }

        /// <summary>
        /// Rebuilds the monitor submenu for the current selection before the menu appears, then
        /// trims separators the rebuild may leave at the edges or doubled.
        /// </summary>
        private void popupMenu1_Opening(object sender, CancelEventArgs e)
        {
            popupMenu1_TrackingPopup(sender, e);
            AccountToolStrip.RemoveUnwantedSeparators(((ToolStrip)toolStrip).Items);
        }

        /// <summary>
        /// Rebuilds the Monitor submenu on every opening: the add items first, then when market
        /// makers are monitored a separator, a remove-all item and one remove item per key, then
        /// the same for monitored prices, and a remove-everything item when both kinds exist. The
        /// add items are shown only for a selected market maker or positive price not already
        /// monitored. The whole submenu is hidden when nothing in it applies or the localizer flag
        /// is set.
        /// </summary>
        private void popupMenu1_TrackingPopup(object sender, EventArgs e)
        {
            try
            {
                List<string> temp_removeMMIDs = level2Grid.MarketMakerKeys;
                miShowMonitor.DropDownItems.Clear();
                miShowMonitor.DropDownItems.Add(menuAddMMID);
                miShowMonitor.DropDownItems.Add(menuAddPrice);
                bool isAnyMonitor = false;
                if (temp_removeMMIDs.Count > 0)
                {
                    miShowMonitor.DropDownItems.Add(new ToolStripSeparator());
                    ToolStripMenuItem tmpMenuRemoveMMID = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.RemoveMonitorAllByMPID"));
                    tmpMenuRemoveMMID.Click += removeMMIDAll;
                    miShowMonitor.DropDownItems.Add(tmpMenuRemoveMMID);
                    for (int i = 0; i < temp_removeMMIDs.Count; i++)
                    {
                        // Each remove item carries its key in Tag, which removeMMID uses to know
                        // what to remove.
                        tmpMenuRemoveMMID = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.RemoveMonitor") + " " + temp_removeMMIDs[i]);
                        tmpMenuRemoveMMID.Tag = temp_removeMMIDs[i];
                        tmpMenuRemoveMMID.Click += removeMMID;
                        miShowMonitor.DropDownItems.Add(tmpMenuRemoveMMID);
                    }
                }

                menuRemoveMMID.Visible = temp_removeMMIDs.Count > 0;
                if (temp_removeMMIDs.Count > 0)
                {
                    isAnyMonitor = true;
                }

                string curMMIDNameOnBook = level2Grid.SelectedSymbolName;
                bool alreadyExistOnMMID = false;
                if ((curMMIDNameOnBook != null) && (curMMIDNameOnBook != ""))
                {
                    if (!level2Grid.MarketMakerKeys.Contains(curMMIDNameOnBook))
                    {
                        menuAddMMID.Text = Localizer.GetString("panel.Level2.menu.AddMonitor") + " " + curMMIDNameOnBook;
                        menuAddMMID.Tag = "$$add$$" + curMMIDNameOnBook;
                        menuAddMMID.Visible = true;
                        isAnyMonitor = true;
                        // Despite the name, this flag is set when an add item for the selected
                        // market maker is offered; together with the price flag it decides the
                        // separator clean-up below.
                        alreadyExistOnMMID = true;
                    }
                    else
                    {
                        menuAddMMID.Visible = false;
                    }
                }
                else
                {
                    menuAddMMID.Visible = false;
                }

                List<double> temp_removePrices = level2Grid.PriceLevels;
                menuRemovePrice.DropDownItems.Clear();
                if (temp_removePrices.Count > 0)
                {
                    miShowMonitor.DropDownItems.Add(new ToolStripSeparator());
                    ToolStripMenuItem tmpMenuRemovePrice = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.RemoveMonitorAllByPrice"));
                    tmpMenuRemovePrice.Click += removePriceAll;
                    miShowMonitor.DropDownItems.Add(tmpMenuRemovePrice);
                    for (int i = 0; i < temp_removePrices.Count; i++)
                    {
                        double price = temp_removePrices[i];
                        // Prices are formatted by the instrument when one is set, otherwise with
                        // four decimals, so 101.5 appears as 101.5000.
                        string temp = level2Grid.Instrument2 != null ? level2Grid.Instrument2.formatPrice(price, true) : price.ToString("f4");
                        tmpMenuRemovePrice = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.RemoveMonitor") + " " + temp);
                        tmpMenuRemovePrice.Click += removePrice;
                        // The raw double goes into Tag so removePrice can unbox it exactly,
                        // independently of the display formatting.
                        tmpMenuRemovePrice.Tag = price;
                        miShowMonitor.DropDownItems.Add(tmpMenuRemovePrice);
                    }
                }

                if (temp_removeMMIDs.Count > 0 && temp_removePrices.Count > 0)
                {
                    miShowMonitor.DropDownItems.Add(new ToolStripSeparator());
                    ToolStripMenuItem miRemoveAllMonitors = new ToolStripMenuItem(Localizer.GetString("panel.Level2.menu.RemoveMonitorAll"));
                    miRemoveAllMonitors.Click += removeAllMonitors;
                    miShowMonitor.DropDownItems.Add(miRemoveAllMonitors);
                }

                menuRemovePrice.Visible = temp_removePrices.Count > 0;
                if (temp_removePrices.Count > 0)
                {
                    isAnyMonitor = true;
                }

                double curPrice = level2Grid.SelectedPrice;
                bool alreadyExistOnPrice = false;
                if (curPrice > 0)
                {
                    if (level2Grid.FindPriceLevel(curPrice) < 0)
                    {
                        menuAddPrice.Text =
                            Localizer.GetString("panel.Level2.menu.AddMonitor") +
                            " " +
                            (level2Grid.Instrument2 != null ? level2Grid.Instrument2.formatPrice(curPrice, true) : curPrice.ToString("f4"));
                        menuAddPrice.Tag = curPrice;
                        menuAddPrice.Visible = true;
                        isAnyMonitor = true;
                        alreadyExistOnPrice = true;
                    }
                    else
                    {
                        this.menuAddPrice.Visible = false;
                    }
                }
                else
                {
                    this.menuAddPrice.Visible = false;
                }

                // When neither add item is offered, the separator directly after menuAddPrice
                // would start the visible list, so it is removed.
                if ((!alreadyExistOnMMID) && (!alreadyExistOnPrice) && (miShowMonitor.DropDownItems.IndexOf(menuAddPrice) >= 0))
                {
                    int index = miShowMonitor.DropDownItems.IndexOf(menuAddPrice);
                    if (miShowMonitor.DropDownItems.Count > (index + 1) && miShowMonitor.DropDownItems[index + 1] is ToolStripSeparator)
                    {
                        ToolStripSeparator tp = (ToolStripSeparator)miShowMonitor.DropDownItems[index + 1];
                        miShowMonitor.DropDownItems.Remove(tp);
                    }
                }

                this.miShowMonitor.Visible = !Localizer.GetBoolean("panel.Level2.menu.Monitor") & isAnyMonitor;
            }
            catch (Exception ex)
            {
                Utils.OutputException(ex, "MarketDepthPanel::popupMenu1_TrackingPopup");
            }
        }

        /// <summary>
        /// The base preparation may hide the filter manager item; it is made visible again here for
        /// this panel.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();
            ToolStripMenuItem tsi = GetMenuCommandById("panel.menu.filter.Manager");
            if (tsi != null)
            {
                tsi.Visible = true;
            }
        }

        private void ChangeExportSelectionVisibility(ExportType ExportType)
        {
        }

        /// <summary>
        /// Applies edited colors to the grid. Single-color entries use only the second color of the
        /// pair, matching the pairs ColorProperties builds with the first color disabled. Tier keys
        /// numbered 1 to 5 map to layers 0 to 4. When the shared tair_color1 key is present, bids
        /// and offers receive identical tier colors; otherwise separate _bids and _offers keys are
        /// read. Any exception is swallowed, so later entries are skipped silently.
        /// </summary>
        public override void CallbackColorProperties(ArrayList properties)
        {
            try
            {
                DynProperty dp = DynProperty.FindProperty(properties, "property.backgroundColors");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    this.level2Grid.TableBackColor = pc.Color2;
                }

                dp = DynProperty.FindProperty(properties, "property.gridColors");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    this.level2Grid.HighlightColor = pc.Color2;
                }

                // ColorProperties in this class adds no "property.quotes.tair_colorN" entries, so
                // lists it produced take the else branch with separate bid and offer keys.
                dp = DynProperty.FindProperty(properties, "property.quotes.tair_color1");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    level2Grid.BidLayer0ForeBrush.SetColor(pc.Color1);
                    level2Grid.BidLayer0BackBrush.SetColor(pc.Color2);
                    level2Grid.OfferLayer0ForeBrush.SetColor(pc.Color1);
                    level2Grid.OfferLayer0BackBrush.SetColor(pc.Color2);
                    // Inside this branch tiers 2 to 5 are only read when the first shared tier key
                    // was found; each is applied independently if present.
                    dp = DynProperty.FindProperty(properties, "property.quotes.tair_color2");
                    if (dp != null && dp.Value is PairColor)
                    {
                        pc = (PairColor)dp.Value;
                        level2Grid.BidLayer1ForeBrush.SetColor(pc.Color1);
                        level2Grid.BidLayer1BackBrush.SetColor(pc.Color2);
                        level2Grid.OfferLayer1ForeBrush.SetColor(pc.Color1);
                        level2Grid.OfferLayer1BackBrush.SetColor(pc.Color2);
                    }

                    dp = DynProperty.FindProperty(properties, "property.quotes.tair_color3");
                    if (dp != null && dp.Value is PairColor)
                    {
                        pc = (PairColor)dp.Value;
                        level2Grid.BidLayer2ForeBrush.SetColor(pc.Color1);
                        level2Grid.BidLayer2BackBrush.SetColor(pc.Color2);
                        level2Grid.OfferLayer2ForeBrush.SetColor(pc.Color1);
                        level2Grid.OfferLayer2BackBrush.SetColor(pc.Color2);
                    }

                    dp = DynProperty.FindProperty(properties, "property.quotes.tair_color4");
                    if (dp != null && dp.Value is PairColor)
                    {
                        pc = (PairColor)dp.Value;
                        level2Grid.BidLayer3ForeBrush.SetColor(pc.Color1);
                        level2Grid.BidLayer3BackBrush.SetColor(pc.Color2);
                        level2Grid.OfferLayer3ForeBrush.SetColor(pc.Color1);
                        level2Grid.OfferLayer3BackBrush.SetColor(pc.Color2);
                    }

                    dp = DynProperty.FindProperty(properties, "property.quotes.tair_color5");
                    if (dp != null && dp.Value is PairColor)
                    {
                        pc = (PairColor)dp.Value;
                        level2Grid.BidLayer4ForeBrush.SetColor(pc.Color1);
                        level2Grid.BidLayer4BackBrush.SetColor(pc.Color2);
                        level2Grid.OfferLayer4ForeBrush.SetColor(pc.Color1);
                        level2Grid.OfferLayer4BackBrush.SetColor(pc.Color2);
                    }
                }
                else
                {
                    // In this branch each bid and offer tier is optional; a missing key leaves
                    // that layer's brushes unchanged.
                    dp = DynProperty.FindProperty(properties, "quotes.tair_color1_bids");
                    if (dp != null && dp.Value is PairColor)
                    {
                        PairColor pc = (PairColor)dp.Value;
                        level2Grid.BidLayer0ForeBrush.SetColor(pc.Color1);
                        level2Grid.BidLayer0BackBrush.SetColor(pc.Color2);
                    }
                    else
                    {
                        dp = DynProperty.FindProperty(properties, "property.quotes.tair_color1");
                        if (dp != null && dp.Value is PairColor)
                        {
                            PairColor pc = (PairColor)dp.Value;
                            level2Grid.BidLayer0ForeBrush.SetColor(pc.Color1);
                            level2Grid.BidLayer0BackBrush.SetColor(pc.Color2);
                            level2Grid.OfferLayer0ForeBrush.SetColor(pc.Color1);
                            level2Grid.OfferLayer0BackBrush.SetColor(pc.Color2);
                        }
                    }

                    dp = DynProperty.FindProperty(properties, "quotes.tair_color2_bids");
                    if (dp != null && dp.Value is PairColor)
                    {
                        PairColor pc = (PairColor)dp.Value;
                        level2Grid.BidLayer1ForeBrush.SetColor(pc.Color1);
                        level2Grid.BidLayer1BackBrush.SetColor(pc.Color2);
                    }

                    dp = DynProperty.FindProperty(properties, "quotes.tair_color3_bids");
                    if (dp != null && dp.Value is PairColor)
                    {
                        PairColor pc = (PairColor)dp.Value;
                        level2Grid.BidLayer2ForeBrush.SetColor(pc.Color1);
                        level2Grid.BidLayer2BackBrush.SetColor(pc.Color2);
                    }

                    dp = DynProperty.FindProperty(properties, "quotes.tair_color4_bids");
                    if (dp != null && dp.Value is PairColor)
                    {
                        PairColor pc = (PairColor)dp.Value;
                        level2Grid.BidLayer3ForeBrush.SetColor(pc.Color1);
                        level2Grid.BidLayer3BackBrush.SetColor(pc.Color2);
                    }

                    dp = DynProperty.FindProperty(properties, "quotes.tair_color5_bids");
                    if (dp != null && dp.Value is PairColor)
                    {
                        PairColor pc = (PairColor)dp.Value;
                        level2Grid.BidLayer4ForeBrush.SetColor(pc.Color1);
                        level2Grid.BidLayer4BackBrush.SetColor(pc.Color2);
                    }

                    dp = DynProperty.FindProperty(properties, "quotes.tair_color1_offers");
                    if (dp != null && dp.Value is PairColor)
                    {
                        PairColor pc = (PairColor)dp.Value;
                        level2Grid.OfferLayer0ForeBrush.SetColor(pc.Color1);
                        level2Grid.OfferLayer0BackBrush.SetColor(pc.Color2);
                    }

                    dp = DynProperty.FindProperty(properties, "quotes.tair_color2_offers");
                    if (dp != null && dp.Value is PairColor)
                    {
                        PairColor pc = (PairColor)dp.Value;
                        level2Grid.OfferLayer1ForeBrush.SetColor(pc.Color1);
                        level2Grid.OfferLayer1BackBrush.SetColor(pc.Color2);
                    }

                    dp = DynProperty.FindProperty(properties, "quotes.tair_color3_offers");
                    if (dp != null && dp.Value is PairColor)
                    {
                        PairColor pc = (PairColor)dp.Value;
                        level2Grid.OfferLayer2ForeBrush.SetColor(pc.Color1);
                        level2Grid.OfferLayer2BackBrush.SetColor(pc.Color2);
                    }

                    dp = DynProperty.FindProperty(properties, "quotes.tair_color4_offers");
                    if (dp != null && dp.Value is PairColor)
                    {
                        PairColor pc = (PairColor)dp.Value;
                        level2Grid.OfferLayer3ForeBrush.SetColor(pc.Color1);
                        level2Grid.OfferLayer3BackBrush.SetColor(pc.Color2);
                    }

                    dp = DynProperty.FindProperty(properties, "quotes.tair_color5_offers");
                    if (dp != null && dp.Value is PairColor)
                    {
                        PairColor pc = (PairColor)dp.Value;
                        level2Grid.OfferLayer4ForeBrush.SetColor(pc.Color1);
                        level2Grid.OfferLayer4BackBrush.SetColor(pc.Color2);
                    }
                }

                // Monitor colors fill two brush pairs: monitor_color1 feeds BlackBrush and
                // YellowBrush, monitor_color2 feeds DarkBrush and RedBrush.
                dp = DynProperty.FindProperty(properties, "property.quotes.monitor_color1");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    level2Grid.BlackBrush.SetColor(pc.Color1);
                    level2Grid.YellowBrush.SetColor(pc.Color2);
                }

                dp = DynProperty.FindProperty(properties, "property.quotes.monitor_color2");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    level2Grid.DarkBrush.SetColor(pc.Color1);
                    level2Grid.RedBrush.SetColor(pc.Color2);
                }

                dp = DynProperty.FindProperty(properties, "quotes.LimitOrderColor");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    level2Grid.LimitOrderForeBrush.SetColor(pc.Color1);
                    level2Grid.LimitOrderBackBrush.SetColor(pc.Color2);
                }

                dp = DynProperty.FindProperty(properties, "quotes.StopOrderColor");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    level2Grid.StopOrderForeBrush.SetColor(pc.Color1);
                    level2Grid.StopOrderBackBrush.SetColor(pc.Color2);
                }

                dp = DynProperty.FindProperty(properties, "property.Selection");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    this.level2Grid.FocusedItemColor = pc.Color2;
                }

                dp = DynProperty.FindProperty(properties, "property.quotes.MostSaturatedAskColor");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    this.level2Grid.MostSaturatedAskForeBrush.SetColor(pc.Color1);
                    this.level2Grid.MostSaturatedAskBackBrush.SetColor(pc.Color2);
                }

                dp = DynProperty.FindProperty(properties, "property.quotes.MostSaturatedBidColor");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    this.level2Grid.MostSaturatedBidForeBrush.SetColor(pc.Color1);
                    this.level2Grid.MostSaturatedBidBackBrush.SetColor(pc.Color2);
                }

                dp = DynProperty.FindProperty(properties, "property.quotes.highlightColor");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    this.level2Grid.HighlightNewOrderForeBrush.SetColor(pc.Color1);
                    this.level2Grid.HighlightNewOrderBackBrush.SetColor(pc.Color2);
                }

                dp = DynProperty.FindProperty(properties, "quotes.SizeHistogramAskColor");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    this.level2Grid.AskBarForeBrush.SetColor(pc.Color1);
                    this.level2Grid.AskBarBackBrush.SetColor(pc.Color2);
                }

                dp = DynProperty.FindProperty(properties, "quotes.SizeHistogramBidColor");
                if (dp != null && dp.Value is PairColor)
                {
                    PairColor pc = (PairColor)dp.Value;
                    this.level2Grid.BidBarForeBrush.SetColor(pc.Color1);
                    this.level2Grid.BidBarBackBrush.SetColor(pc.Color2);
                }

                // The info panel receives the whole list so it can pick out its own properties,
                // which ColorProperties also adds.
                if (level2Grid.infoPanel != null)
                {
                    level2Grid.infoPanel.callBack(properties);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Describes every color setting for the editor, grouped under the four labels from the
        /// constructor. Visibility follows the grid's coloring mode: tier colors only for
        /// ByPriceLevel, saturation colors for RelativeToVolume, ByUpdateTime or StepToMaxVolume,
        /// histogram colors for SizeHistogram. EnabilityValue numbers match the combo values
        /// offered for the coloring method and side, so the editor can relate entries to the
        /// controlling choice.
        /// </summary>
        public override ArrayList ColorProperties
        {
            get
            {
                ArrayList list = base.ColorProperties;
                DynProperty dp;
                // Single-color entries set Color1 to Empty and disable it, because
                // CallbackColorProperties reads only Color2 for these keys.
                PairColor pc = new PairColor(Color.Empty, level2Grid.TableBackColor);
                pc.DisableColor1 = true;
                dp = new DynProperty("property.backgroundColors", pc, PropTypeColors, "property.colors_param");
                dp.SeparatorGroup = group1;
                dp.SortIndex = 0;
                list.Add(dp);
                pc = new PairColor(Color.Empty, level2Grid.HighlightColor);
                pc.DisableColor1 = true;
                dp = new DynProperty("property.gridColors", pc, PropTypeColors, "property.colors_param");
                dp.SeparatorGroup = group1;
                dp.SortIndex = 1;
                list.Add(dp);
                pc = new PairColor(Color.Empty, level2Grid.FocusedItemColor);
                pc.DisableColor1 = true;
                dp = new DynProperty("property.Selection", pc, PropTypeColors, "property.colors_param");
                dp.SeparatorGroup = group1;
                dp.SortIndex = 2;
                list.Add(dp);
                // The side chooser controls which tier list is enabled: its AssignedProperty names
                // all ten tier keys, and bid entries carry EnabilityValue 0 while offer entries
                // carry 1, matching the combo values for Bids and Offers.
                dp = new DynProperty("property.quotes.MDOrderSide", (int)orderSide, PropTypeComboBox, "property.colors_param");
                dp.SortIndex = 1;
                dp.SeparatorGroup = group2;
                dp.COMBOBOX_TYPE = DynProperty.ComboBoxType.Table;
                dp.VisualMode = VisualMode.Inline;
                dp.ObjectVariants = new object[]
                    {
                        new Utils.ComboItem(Localizer.GetString("property.quotes.MDOrderSide.Bids"), 0),
                        new Utils.ComboItem(Localizer.GetString("property.quotes.MDOrderSide.Offers"), 1)
                    };
                dp.Visible = level2Grid.DepthMode == ColoringMethod.ByPriceLevel;
                dp.EnabilityValue = 0;
                dp.DynPropertyRelationType = DynPropertyRelationType.EnabledOrDisabled;
                dp.AssignedProperty = new List<string>()
                    {
                        "quotes.tair_color1_bids", "quotes.tair_color2_bids", "quotes.tair_color3_bids", "quotes.tair_color4_bids", "quotes.tair_color5_bids",
                        "quotes.tair_color1_offers", "quotes.tair_color2_offers", "quotes.tair_color3_offers", "quotes.tair_color4_offers", "quotes.tair_color5_offers"
                    };
                list.Add(dp);

                PairColor cp;
                cp = new PairColor(this.level2Grid.BidLayer0ForeBrush.GetColor(), this.level2Grid.BidLayer0BackBrush.GetColor());
                dp = new DynProperty("quotes.tair_color1_bids", cp, PropTypeColors, "property.colors_param");
                dp.PropertyComment = Localizer.GetString("property.quotes.tair_color1");
                dp.EnabilityValue = 0;
                // Visible only while coloring by price level and the chooser is on Bids; the offer
                // entries below use the Offers side, and both sets share sort indexes 2 to 6
                // because only one set shows at a time.
                dp.Visible = level2Grid.DepthMode == ColoringMethod.ByPriceLevel && orderSide == OrderSide.Bids;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 2;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.BidLayer1ForeBrush.GetColor(), this.level2Grid.BidLayer1BackBrush.GetColor());
                dp = new DynProperty("quotes.tair_color2_bids", cp, PropTypeColors, "property.colors_param");
                dp.PropertyComment = Localizer.GetString("property.quotes.tair_color2");
                dp.EnabilityValue = 0;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.ByPriceLevel && orderSide == OrderSide.Bids;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 3;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.BidLayer2ForeBrush.GetColor(), this.level2Grid.BidLayer2BackBrush.GetColor());
                dp = new DynProperty("quotes.tair_color3_bids", cp, PropTypeColors, "property.colors_param");
                dp.PropertyComment = Localizer.GetString("property.quotes.tair_color3");
                dp.EnabilityValue = 0;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.ByPriceLevel && orderSide == OrderSide.Bids;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 4;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.BidLayer3ForeBrush.GetColor(), this.level2Grid.BidLayer3BackBrush.GetColor());
                dp = new DynProperty("quotes.tair_color4_bids", cp, PropTypeColors, "property.colors_param");
                dp.PropertyComment = Localizer.GetString("property.quotes.tair_color4");
                dp.EnabilityValue = 0;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.ByPriceLevel && orderSide == OrderSide.Bids;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 5;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.BidLayer4ForeBrush.GetColor(), this.level2Grid.BidLayer4BackBrush.GetColor());
                dp = new DynProperty("quotes.tair_color5_bids", cp, PropTypeColors, "property.colors_param");
                dp.PropertyComment = Localizer.GetString("property.quotes.tair_color5");
                dp.EnabilityValue = 0;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.ByPriceLevel && orderSide == OrderSide.Bids;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 6;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.OfferLayer0ForeBrush.GetColor(), this.level2Grid.OfferLayer0BackBrush.GetColor());
                dp = new DynProperty("quotes.tair_color1_offers", cp, PropTypeColors, "property.colors_param");
                dp.PropertyComment = Localizer.GetString("property.quotes.tair_color1");
                dp.EnabilityValue = 1;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.ByPriceLevel && orderSide == OrderSide.Offers;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 2;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.OfferLayer1ForeBrush.GetColor(), this.level2Grid.OfferLayer1BackBrush.GetColor());
                dp = new DynProperty("quotes.tair_color2_offers", cp, PropTypeColors, "property.colors_param");
                dp.PropertyComment = Localizer.GetString("property.quotes.tair_color2");
                dp.EnabilityValue = 1;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.ByPriceLevel && orderSide == OrderSide.Offers;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 3;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.OfferLayer2ForeBrush.GetColor(), this.level2Grid.OfferLayer2BackBrush.GetColor());
                dp = new DynProperty("quotes.tair_color3_offers", cp, PropTypeColors, "property.colors_param");
                dp.PropertyComment = Localizer.GetString("property.quotes.tair_color3");
                dp.EnabilityValue = 1;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.ByPriceLevel && orderSide == OrderSide.Offers;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 4;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.OfferLayer3ForeBrush.GetColor(), this.level2Grid.OfferLayer3BackBrush.GetColor());
                dp = new DynProperty("quotes.tair_color4_offers", cp, PropTypeColors, "property.colors_param");
                dp.PropertyComment = Localizer.GetString("property.quotes.tair_color4");
                dp.EnabilityValue = 1;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.ByPriceLevel && orderSide == OrderSide.Offers;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 5;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.OfferLayer4ForeBrush.GetColor(), this.level2Grid.OfferLayer4BackBrush.GetColor());
                dp = new DynProperty("quotes.tair_color5_offers", cp, PropTypeColors, "property.colors_param");
                dp.PropertyComment = Localizer.GetString("property.quotes.tair_color5");
                dp.EnabilityValue = 1;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.ByPriceLevel && orderSide == OrderSide.Offers;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 6;
                list.Add(dp);

                cp = new PairColor(this.level2Grid.MostSaturatedAskForeBrush.GetColor(),
                                   this.level2Grid.MostSaturatedAskBackBrush.GetColor());
                dp = new DynProperty("property.quotes.MostSaturatedAskColor", cp, PropTypeColors,
                                     "property.colors_param");
                // The values 1, 3 and 2 match the ColoringMethod combo values for
                // RelativeToVolume, ByUpdateTime and StepToMaxVolume offered in the Properties
                // getter.
                dp.EnabilityValue = new int[] { 1, 3, 2 };
                dp.Visible = level2Grid.DepthMode == ColoringMethod.RelativeToVolume ||
                    level2Grid.DepthMode == ColoringMethod.ByUpdateTime || level2Grid.DepthMode == ColoringMethod.StepToMaxVolume;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 7;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.MostSaturatedBidForeBrush.GetColor(),
                                   this.level2Grid.MostSaturatedBidBackBrush.GetColor());
                dp = new DynProperty("property.quotes.MostSaturatedBidColor", cp, PropTypeColors,
                                     "property.colors_param");
                dp.EnabilityValue = new int[] { 1, 3, 2 };
                dp.Visible = level2Grid.DepthMode == ColoringMethod.RelativeToVolume ||
                    level2Grid.DepthMode == ColoringMethod.ByUpdateTime || level2Grid.DepthMode == ColoringMethod.StepToMaxVolume;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 8;
                list.Add(dp);

                cp = new PairColor(level2Grid.AskBarForeBrush.GetColor(), level2Grid.AskBarBackBrush.GetColor());
                dp = new DynProperty("quotes.SizeHistogramAskColor", cp, PropTypeColors, "property.colors_param");
                // Value 7 matches the SizeHistogram item in the coloring combo.
                dp.EnabilityValue = new[] { 7 };
                dp.Visible = level2Grid.DepthMode == ColoringMethod.SizeHistogram;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 9;
                list.Add(dp);

                cp = new PairColor(level2Grid.BidBarForeBrush.GetColor(), level2Grid.BidBarBackBrush.GetColor());
                dp = new DynProperty("quotes.SizeHistogramBidColor", cp, PropTypeColors, "property.colors_param");
                dp.EnabilityValue = new[] { 7 };
                dp.Visible = level2Grid.DepthMode == ColoringMethod.SizeHistogram;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 10;
                list.Add(dp);

                cp = new PairColor(this.level2Grid.HighlightNewOrderForeBrush.GetColor(),
                                   this.level2Grid.HighlightNewOrderBackBrush.GetColor());
                dp = new DynProperty("property.quotes.highlightColor", cp, PropTypeColors,
                                     "property.colors_param");
                dp.SeparatorGroup = group2;
                dp.SortIndex = 12;
                list.Add(dp);

                cp = new PairColor(this.level2Grid.BlackBrush.GetColor(),
                                   this.level2Grid.YellowBrush.GetColor());
                dp = new DynProperty("property.quotes.monitor_color1", cp, PropTypeColors,
                                     "property.colors_param");
                dp.SeparatorGroup = group3;
                dp.SortIndex = 0;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.DarkBrush.GetColor(),
                                   this.level2Grid.RedBrush.GetColor());
                dp = new DynProperty("property.quotes.monitor_color2", cp, PropTypeColors,
                                     "property.colors_param");
                dp.SortIndex = 1;
                dp.SeparatorGroup = group3;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.LimitOrderForeBrush.GetColor(),
                                   this.level2Grid.LimitOrderBackBrush.GetColor());
                dp = new DynProperty("quotes.LimitOrderColor", cp, PropTypeColors,
                                     "property.colors_param");
                dp.SeparatorGroup = group4;
                dp.SortIndex = 4;
                list.Add(dp);
                cp = new PairColor(this.level2Grid.StopOrderForeBrush.GetColor(),
                                   this.level2Grid.StopOrderBackBrush.GetColor());
                dp = new DynProperty("quotes.StopOrderColor", cp, PropTypeColors,
                                     "property.colors_param");
                dp.SeparatorGroup = group4;
                dp.SortIndex = 5;
                list.Add(dp);

                // The info panel's own color properties are appended under the trading group,
                // after their separator group is overwritten.
                if (Grid.infoPanel != null)
                {
                    ArrayList plist = Grid.infoPanel.Properties;
                    foreach (DynProperty dynProperty in plist)
                    {
                        dynProperty.SeparatorGroup = group4;
                    }

                    list.AddRange(plist);
                }

                return list;
            }
        }

        /// <summary>
        /// Key used for template lookups in ResetToDefaults and as the name attribute of the XML
        /// settings element.
        /// </summary>
        public override string ToString()
        {
            return "LEVEL2PANEL";
        }

        /// <summary>
        /// The base runs first, then the quotes strip receives the symbol; its InstrumentChanged
        /// event then drives OnInstrumentChanged, which also links the symbol back out.
        /// </summary>
        public override void SymbolLinking_In(InstrumentDescription newName, ApplicationPanel app = null)
        {
            base.SymbolLinking_In(newName, null);
            if (level2Grid != null && level2Grid.quotesPanel != null)
            {
                level2Grid.quotesPanel.SetSymbol(newName);
            }
        }

        /// <summary>
        /// Undoes the constructor's subscriptions. Unsubscribing with freshly created delegates
        /// works because delegates with the same target and method compare equal. The grid is
        /// disposed and set to null, so members that dereference it without a check must not run
        /// afterwards. The VWAP subscription is released before the base is destroyed, and any
        /// exception is swallowed.
        /// </summary>
        public override void destroy()
        {
            try
            {
                if (toolStrip != null)
                {
                    ((ToolStripDropDown)toolStrip).Opening -= new CancelEventHandler(popupMenu1_Opening);
                }

                if (level2Grid != null)
                {
                    level2Grid.DropRequested -= new DragDropSupport.DropOperationHandler(this.list1_DropOperation);
                    level2Grid.SymbolPriceClick -= new EventHandler(this.level2Grid_SymbolPriceClick);
                    level2Grid.ActiveAreaChanged -= new EventHandler(this.level2Grid_ActiveAreaChanged);
                    level2Grid.ActiveRowUpdated -= new EventHandler(this.level2Grid_ActiveRowUpdated);
                    if (level2Grid.quotesPanel != null)
                    {
                        level2Grid.quotesPanel.InstrumentChanged -= new Action<Instrument2>(OnInstrumentChanged);
                        level2Grid.quotesPanel.AccountChanged -= new Action<string>(OnAccountChanged);
                        level2Grid.quotesPanel.DragEnter -= new DragEventHandler(Level2Panel_DragEnter);
                        level2Grid.quotesPanel.DragDrop -= new DragEventHandler(Level2Panel_DragDrop);
                    }

                    if (level2Grid.orderInputGrid != null)
                    {
                        level2Grid.orderInputGrid.OrderTypeChanged -= new EventHandler(orderInputGrid_OrderTypeChanged);
                    }

                    level2Grid.Dispose();
                    level2Grid = null;
                }

                if (menuAddMMID != null)
                {
                    menuAddMMID.Click -= new EventHandler(addMMID);
                    menuAddMMID = null;
                }

                if (menuAddPrice != null)
                {
                    menuAddPrice.Click -= new EventHandler(addPrice);
                    menuAddPrice = null;
                }

                menuRemoveMMID = null;
                menuRemovePrice = null;
                DetachVWAPCalculator();
                base.destroy();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Describes the non-color settings for the property editor. Entries grouped as hidden are
        /// not meant for display but carry state that callBack restores: scroll and quotes
        /// visibility, serialized condition lists, symbol, account and the width factor. Enabled
        /// and visible flags reflect the grid's current aggregation and coloring modes, and the
        /// VWAP group appears only when the user has the VWAP chart function.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList list = base.Properties;
                DynProperty dp = null;
                // The font, autosize and grid-layout entries are offered only while the grid has a
                // font.
                if (level2Grid.Font != null)
                {
                    dp = new DynProperty("Font", level2Grid.Font, PropTypeFont, "property.appearance");
                    dp.SortIndex = -5;
                    list.Add(dp);
                    list.Add(new DynProperty("property.autosize", Grid.AutoSize, PropTypeBool, "property.hidden"));
                    dp = new DynProperty("property.gridShow", (int)Grid.GridLayoutMode, PropTypeComboBox, "property.appearance");
                    dp.SortIndex = -4;
                    dp.ObjectVariants = new object[]
                        {
                            new Utils.ComboItem(Localizer.GetString("property.gridType.none"), 3),
                            new Utils.ComboItem(Localizer.GetString("property.gridType.all"), 2),
                            new Utils.ComboItem(Localizer.GetString("property.gridType.vertical"), 0),
                            new Utils.ComboItem(Localizer.GetString("property.gridType.horisontal"), 1)
                        };
                    list.Add(dp);
                }

                // One editor value carries both lot settings: the flag is RoundLots and the number
                // is the precision, restricted to whole numbers from 0 to 10; callBack splits them
                // back apart.
                dp = new DynProperty("property.RoundedLotsPrecision", new BoolNumeric(RoundLots, RoundedLotsPrecision), PropTypeBoolNumeric, "property.appearance");
                dp.SortIndex = -2;
                dp.Increment = 1d;
                dp.Minimal = 0d;
                dp.Maximal = 10d;
                dp.DecimalPlaces = 0;
                list.Add(dp);
                list.Add(new DynProperty("koefRightPanelWidth", koefRightPanelWidth, PropTypeDouble, "property.hidden"));
                if (level2Grid != null)
                {
                    dp = new DynProperty("property.MirrorShow", level2Grid.RightToLeftBars, PropTypeBool, "property.appearance");
                    dp.SortIndex = 20;
                    list.Add(dp);
                }

                // The aggregation choice is omitted when the localizer's boolean for its key is
                // true; selecting it affects the highlightNewOrder entry, which is enabled only
                // when the aggregation is None.
                if (level2Grid != null && !Localizer.GetBoolean("MarketDepth.AggregateMethod"))
                {
                    dp = new DynProperty("MarketDepth.AggregateMethod", (int)level2Grid.DisplayMode, PropTypeComboBox, "property.appearance") { COMBOBOX_TYPE = DynProperty.ComboBoxType.Table };
                    dp.SortIndex = 15;
                    dp.ObjectVariants = new object[]
                        {
                            new Utils.ComboItem(Localizer.GetString("MarketDepth.AggregateMethod.ByPriceLVL"), 0),
                            new Utils.ComboItem(Localizer.GetString("MarketDepth.AggregateMethod.None"), 1)
                        };
                    dp.AssignedProperty.AddRange(new string[] { "property.marketDepth.highlightNewOrder" });
                    list.Add(dp);
                }

                list.Add(new DynProperty("VertScrollShow", isVisibleScroll, PropTypeBool, "property.hidden"));
                list.Add(new DynProperty("IsVisibleQuotes", QuotesVisible, PropTypeBool, "property.hidden"));
                list.Add(new DynProperty("MarketDepth.VolumeCondition.Serialize", Serializer.Serialize(VolumeConditions), PropTypeString, "property.hidden"));
                list.Add(new DynProperty("MarketDepth.SourceCondition.Serialize", Serializer.Serialize(sourceConditions), PropTypeString, "property.hidden"));
                list.Add(new DynProperty("symbol", level2Grid.quotesPanel.symbolRenderer_ != null ? NumberFormat.ToSymbolString(level2Grid.quotesPanel.symbolRenderer_.InstrumentDescription) : "", PropTypeString, "property.hidden"));
                // Saves the selected account's login, or whatever the quotes strip's lookup
                // reports as selected when no account was resolved.
                list.Add(new DynProperty("account", selectedAccount != null ? selectedAccount.AccountLogin : level2Grid.quotesPanel.AccountLookup.SelectedItems, PropTypeString, "property.hidden"));

                // The combo values here, 0, 1, 2, 3, 7 and optionally 6, are the numbers that the
                // EnabilityValue settings in this getter and in ColorProperties refer to.
                dp = new DynProperty("property.MarketDepth.ColoringMethod", (int)level2Grid.DepthMode, PropTypeComboBox, "property.colors_param");
                List<Utils.ComboItem> coloringVariants = new List<Utils.ComboItem>();
                coloringVariants.Add(new Utils.ComboItem(Localizer.GetString("MarketDepthPanel.ColoringMethod.ByPriceLVL"), 0));
                coloringVariants.Add(new Utils.ComboItem(Localizer.GetString("MarketDepthPanel.ColoringMethod.RelativeToVolume"), 1));
                coloringVariants.Add(new Utils.ComboItem(Localizer.GetString("MarketDepthPanel.ColoringMethod.StepToMaxVolume"), 2));
                coloringVariants.Add(new Utils.ComboItem(Localizer.GetString("MarketDepthPanel.ColoringMethod.ByUpdateTime"), 3));
                coloringVariants.Add(new Utils.ComboItem(Localizer.GetString("MarketDepthPanel.ColoringMethod.SizeHistogram"), 7));
                // The combined source and volume condition coloring is offered only when
                // IsSourceConditionColoringAvailable allows it for the current instrument;
                // callBack applies the same test when reading a saved choice.
                if (IsSourceConditionColoringAvailable(level2Symbol))
                {
                    coloringVariants.Add(new Utils.ComboItem(Localizer.GetString("MarketDepthPanel.ColoringMethod.BySorceAndVolumeConditions"), 6));
                }

                dp.ObjectVariants = coloringVariants.Cast<object>().ToArray();
                dp.DynPropertyRelationType = DynPropertyRelationType.EnabledOrDisabled;
                dp.AssignedProperty.AddRange(new string[]
                    {
                        "property.quotes.MDOrderSide", "property.quotes.MostSaturatedAskColor", "property.quotes.MostSaturatedBidColor",
                        "property.quotes.StepToMaxVolume", "property.MarketDepth.VolumeCondition", "property.MarketDepth.VolumeCondition.ColorWholeRow",
                        "property.MarketDepth.SourceCondition", "property.MarketDepth.SourceCondition.ColorWholeRow",
                        "quotes.SizeHistogramAskColor", "quotes.SizeHistogramBidColor"
                    });
                dp.SeparatorGroup = group2;
                dp.SortIndex = 0;
                list.Add(dp);

                // The scale is passed through decimal before being turned into text; the editor
                // validates it against a minimum of 1e-08 through ValidateMinimalValue, so 0 is
                // rejected.
                dp = new DynProperty("property.quotes.StepToMaxVolume", Convert.ToDecimal(level2Grid.FixedVolumeScale).ToString(), PropTypeString, "property.colors_param");
                dp.EnabilityValue = 2;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.StepToMaxVolume;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 13;
                dp.Minimal = 1e-08;
                dp.ValidatorHandlerAction = new DynProperty.ValidatorHandler(ValidateMinimalValue);
                list.Add(dp);

                // The editor receives clones of the conditions, so changes made there stay out of
                // the live lists until callBack copies them back.
                List<Condition<string>> sourceConditionsCopy = new List<Condition<string>>();
                sourceConditions.ForEach(sc => sourceConditionsCopy.Add(sc.GetClone()));
                dp = new DynProperty("property.MarketDepth.SourceCondition", new SourceConditionList(sourceConditionsCopy) { Sources = level2Grid?.GetDistinctSources() }, PropTypeConditions, "property.colors_param");
                dp.EnabilityValue = 6;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.BySourceAndVolumeConditions;
                dp.SeparatorGroup = group2;
                dp.VisualMode = VisualMode.Popup;
                dp.SortIndex = 7;
                list.Add(dp);

                // The two ColorWholeRow flags exclude each other: each is disabled while the other
                // is set, and each names the other as an inversely assigned property.
                dp = new DynProperty("property.MarketDepth.SourceCondition.ColorWholeRow", sourceConditionColorWholeRow, PropTypeBool, "property.colors_param");
                dp.EnabilityValue = 6;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.BySourceAndVolumeConditions;
                dp.Enabled = !volumeConditionColorWholeRow;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 8;
                dp.AssignedProperty = new List<string>() { "property.MarketDepth.VolumeCondition.ColorWholeRow" };
                dp.Inverse = true;
                list.Add(dp);

                List<Condition<double>> volumeConditionsCopy = new List<Condition<double>>();
                VolumeConditions.ForEach(vc => volumeConditionsCopy.Add(vc.GetClone()));
                dp = new DynProperty("property.MarketDepth.VolumeCondition", new VolumeConditionList(volumeConditionsCopy), PropTypeConditions, "property.colors_param");
                dp.EnabilityValue = 6;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.BySourceAndVolumeConditions;
                dp.SeparatorGroup = group2;
                dp.VisualMode = VisualMode.Popup;
                dp.SortIndex = 9;
                list.Add(dp);

                dp = new DynProperty("property.MarketDepth.VolumeCondition.ColorWholeRow", volumeConditionColorWholeRow, PropTypeBool, "property.colors_param");
                dp.EnabilityValue = 6;
                dp.Visible = level2Grid.DepthMode == ColoringMethod.BySourceAndVolumeConditions;
                dp.Enabled = !sourceConditionColorWholeRow;
                dp.SeparatorGroup = group2;
                dp.SortIndex = 10;
                dp.AssignedProperty = new List<string>() { "property.MarketDepth.SourceCondition.ColorWholeRow" };
                dp.Inverse = true;
                list.Add(dp);

                dp = new DynProperty("property.marketDepth.highlightNewOrder", level2Grid.UseTimeOrdering, PropTypeBool, "property.appearance");
                dp.EnabilityValue = 1;
                dp.Enabled = level2Grid.DisplayMode == AggregateMethod.None;
                dp.SortIndex = 18;
                list.Add(dp);

                dp = new DynProperty("property.MD.ShowOwnOrders", level2Grid.ShowOwnOrders, PropTypeBool, "property.appearance");
                dp.SortIndex = 23;
                list.Add(dp);

                string separatorGroup = string.Format("#{0}#{1}", 0, Localizer.GetString("property.OrderQtyHotkeyGroup"));
                // One editable quantity per orderQtyTitles entry, named property.WorkingQty0
                // onward, while the visible comments number them from 1; each must be at least 1.
                for (int i = 0; i < orderQtyTitles.Count; i++)
                {
                    dp = new DynProperty("property.WorkingQty" + i.ToString(), orderQtyTitles[i].ToString(), PropTypeString, "Market depth Additional");
                    dp.SeparatorGroup = separatorGroup;
                    dp.SortIndex = i + 1;
                    dp.Minimal = 1d;
                    dp.PropertyComment = string.Format("{0}{1}", Localizer.GetString("property.WorkingQty"), i + 1);
                    dp.ValidatorHandlerAction = new DynProperty.ValidatorHandler(ValidateMinimalValue);
                    list.Add(dp);
                }

                separatorGroup = string.Format("#{0}#{1}", 1, Localizer.GetString("property.autoSubstitutionParamsGroup"));
                dp = new DynProperty("property.MD.AutoSubOrderPrice", level2Grid.RaiseClickEvents, PropTypeBool, "Market depth Additional");
                dp.SeparatorGroup = separatorGroup;
                list.Add(dp);

                if (AppContext2.AppContext.CurrentUser().FunctionAccess.IsFunctionAvailable("FUNCTION_CHART_VWAP"))
                {
                    separatorGroup = string.Format("#{0}#{1}", 2, "VWAP");
                    dp = new DynProperty("property.MD.VWAP.TimeInterval", vWAPTimeInterval, PropTypeTimeRange, "Market depth Additional");
                    dp.SortIndex = 0;
                    dp.SeparatorGroup = separatorGroup;
                    list.Add(dp);

                    dp = new DynProperty("property.MD.VWAP.UseTickData", useTickData, PropTypeBool, "Market depth Additional");
                    dp.SortIndex = 10;
                    dp.SeparatorGroup = separatorGroup;
                    dp.Tooltip = Localizer.GetString("VWAPRenderer.UseTickData.Tooltip");
                    // Using tick data disables the calculation price choice, as the Inverse
                    // assignment and the Enabled flag below both express.
                    dp.AssignedProperty = new List<string>() { "property.MD.VWAP.CalculationPrice" };
                    dp.Inverse = true;
                    list.Add(dp);

                    dp = new DynProperty("property.MD.VWAP.CalculationPrice", (int)vwapCalculationPrice, PropTypeComboBox, "Market depth Additional");
                    dp.SortIndex = 20;
                    dp.SeparatorGroup = separatorGroup;
                    dp.COMBOBOX_TYPE = DynProperty.ComboBoxType.Table;
                    dp.Enabled = !useTickData;
                    List<object> priceVariants = new List<object>();
                    // Every value of the calculation price enum becomes a choice, captioned
                    // through the localizer by its name.
                    foreach (VWAPCalculationPrice price in Enum.GetValues(typeof(VWAPCalculationPrice)))
                    {
                        priceVariants.Add(new Utils.ComboItem(Localizer.GetString("VWAPRenderer.CalculationPrice." + price.ToString()), (int)price));
                    }

                    dp.ObjectVariants = priceVariants.ToArray();
                    list.Add(dp);
                }

                // The tab-order editor receives the manager's current items as its variant;
                // callBack hands the edited list back through tabOrder.ApplyProperties.
                dp = new DynProperty("Tab Order", null, PropTypeTabOrder, "Tab Order");
                dp.Value = "";
                dp.ObjectVariants = new object[] { tabOrder.TabOrderItems };
                list.Add(dp);
                return list;
            }
        }

        /// <summary>
        /// Validator for numeric text fields: the value must parse to a non-NaN double and be at
        /// least dp.Minimal, otherwise a localized error naming the property is returned. For
        /// example, with a minimum of 1, "0.5" fails as too small and "2" passes with an empty
        /// error.
        /// </summary>
        public static bool ValidateMinimalValue(DynProperty dp, object o, out string err)
        {
            double value = 0d;
            try
            {
                value = Utils.ParseDouble(o.ToString());
                if (double.IsNaN(value))
                {
                    err = Localizer.GetString("marketDepth.properties.Could not parse value of '{1}'", new string[] { dp.GetLocalizedName() }, null);
                    return false;
                }
            }
            catch (Exception)
            {
                err = Localizer.GetString("marketDepth.properties.Could not parse value of '{1}'", new string[] { dp.GetLocalizedName() }, null);
                return false;
            }

            if (value < dp.Minimal)
            {
                err = Localizer.GetString("marketDepth.properties.value of '{1}' is too small", new string[] { dp.GetLocalizedName() }, null);
                return false;
            }

            err = "";
            return true;
        }

        /// <summary>
        /// Adds a decimal parse on top of ValidateMinimalValue, so text that passes as a double but
        /// not as a decimal is still rejected with the parse error.
        /// </summary>
        public static bool ValidateDecimalValue(DynProperty dp, object o, out string err)
        {
            if (!ValidateMinimalValue(dp, o, out err))
            {
                return false;
            }

            try
            {
                decimal value;
                if (!decimal.TryParse(o.ToString(), out value))
                {
                    err = Localizer.GetString("marketDepth.properties.Could not parse value of '{1}'", new string[] { dp.GetLocalizedName() }, null);
                    return false;
                }
            }
            catch
            {
                err = Localizer.GetString("marketDepth.properties.Could not parse value of '{1}'", new string[] { dp.GetLocalizedName() }, null);
                return false;
            }

            err = "";
            return true;
        }

        /// <summary>
        /// Applies an edited property list. Grid updates are paused for the whole run and resumed
        /// in the finally block, and only then is a redraw requested. Symbol and account are
        /// applied before the base callback so later steps see the new instrument. Most groups sit
        /// in their own try block with an empty catch, so a bad value skips only the rest of that
        /// group.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            level2Grid.IsUpdatesPaused = true;
            InstrumentDescription description = null;
            try
            {
                DynProperty dp;
                if (level2Grid.quotesPanel != null)
                {
                    DynProperty linkProperty = DynProperty.FindProperty(properties, "symbol");
                    if (linkProperty != null)
                    {
                        string symbol = linkProperty.Value as string;
                        if (symbol != null)
                        {
                            // A symbol string that ParseSymbol cannot read leaves the current
                            // instrument unchanged; the parsed description is also used below to
                            // find an instrument when none is set yet.
                            description = NumberFormat.ParseSymbol(symbol);
                            if (description != null)
                            {
                                level2Grid.quotesPanel.InstrumentDescription = description;
                            }
                        }
                    }

                    linkProperty = DynProperty.FindProperty(properties, "account");
                    if (linkProperty != null)
                    {
                        string accountName = linkProperty.Value as string;
                        // An empty account name leaves the current account in place.
                        if (accountName != null && accountName.Length > 0)
                        {
                            level2Grid.quotesPanel.AccountName = accountName;
                        }
                    }
                }

                base.callBack(properties);
                try
                {
                    DynProperty precisionProperty = DynProperty.FindProperty(properties, "property.RoundedLotsPrecision");
                    if (precisionProperty != null)
                    {
                        RoundLots = ((BoolNumeric)precisionProperty.Value).Flag;
                        RoundedLotsPrecision = (int)((BoolNumeric)precisionProperty.Value).Value;
                    }

                    DynProperty layoutProperty = null;
                    if (level2Grid != null)
                    {
                        layoutProperty = DynProperty.FindProperty(properties, "Font");
                        if (layoutProperty != null)
                        {
                            level2Grid.Font = (Font)layoutProperty.Value;
                        }

                        layoutProperty = DynProperty.FindProperty(properties, "property.gridShow");
                        if (layoutProperty != null)
                        {
                            // The layout may arrive as a boxed int or as numeric text; text that
                            // is not a number makes int.Parse throw, the catch absorbs it, and the
                            // autosize setting after it is then not applied.
                            int gridType = (int)Grid.GridLayoutMode;
                            if (layoutProperty.Value is int)
                            {
                                gridType = (int)layoutProperty.Value;
                            }
                            else if (layoutProperty.Value is string)
                            {
                                gridType = int.Parse((string)layoutProperty.Value);
                            }

                            Grid.GridLayoutMode = (GridSizeMode)gridType;
                        }

                        layoutProperty = DynProperty.FindProperty(properties, "property.autosize");
                        if (layoutProperty != null)
                        {
                            level2Grid.AutoSize = (bool)layoutProperty.Value;
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    DynProperty koefProperty = DynProperty.FindProperty(properties, "koefRightPanelWidth");
                    if (koefProperty != null)
                    {
                        // The unboxing cast requires a boxed double; any other type throws and the
                        // old factor is kept.
                        koefRightPanelWidth = (double)koefProperty.Value;
                    }
                }
                catch
                {
                }

                try
                {
                    DynProperty m = DynProperty.FindProperty(properties, "MarketDepth.AggregateMethod");
                    bool isLegacyColoring;
                    // The aggregation method may be a boxed int or numeric text; unparsable text
                    // leaves -1, and any value that Enum.IsDefined rejects falls back to
                    // AggregateMethod.None. Column visibility is refreshed right after.
                    if (m != null)
                    {
                        int method = -1;
                        object rawValue = m.Value;
                        if (rawValue is int)
                        {
                            method = (int)rawValue;
                        }
                        else
                        {
                            string text = m.Value as string;
                            int parsed;
                            if (text != null && int.TryParse(text, out parsed))
                            {
                                method = parsed;
                            }
                        }

                        level2Grid.DisplayMode = Enum.IsDefined(typeof(AggregateMethod), method) ? (AggregateMethod)method : AggregateMethod.None;
                        OnShowReferencePriceChanged();
                    }

                    isLegacyColoring = false;
                    m = DynProperty.FindProperty(properties, "property.MarketDepth.ColoringMethod");
                    if (m != null)
                    {
                        ColoringMethod coloring = (ColoringMethod)Convert.ToInt32(m.Value);
                        // The condition-based coloring methods are only allowed when
                        // IsSourceConditionColoringAvailable approves the current instrument, or,
                        // when none is set yet, the instrument resolved from the symbol just
                        // parsed; otherwise the grid falls back to coloring by price level.
                        if ((coloring == ColoringMethod.BySourceCondition || coloring == ColoringMethod.ByVolumeCondition || coloring == ColoringMethod.BySourceAndVolumeConditions)
                            && !IsSourceConditionColoringAvailable(level2Symbol ?? ((IInstrumentResolver)AppContext2.AppContext.CurrentUser().FunctionAccess.GetInstrumentCache()).FindInstrument(description)))
                        {
                            level2Grid.DepthMode = ColoringMethod.ByPriceLevel;
                        }
                        else if (coloring == ColoringMethod.BySourceCondition || coloring == ColoringMethod.ByVolumeCondition)
                        {
                            isLegacyColoring = true;
                            level2Grid.DepthMode = ColoringMethod.BySourceAndVolumeConditions;
                            sourceConditionColorWholeRow = coloring == ColoringMethod.BySourceCondition;
                            volumeConditionColorWholeRow = coloring == ColoringMethod.ByVolumeCondition;
                        }
                        else
                        {
                            level2Grid.DepthMode = coloring;
                        }
                    }

                    m = DynProperty.FindProperty(properties, "property.quotes.StepToMaxVolume");
                    if (m != null)
                    {
                        level2Grid.FixedVolumeScale = Utils.ParseDouble(m.Value.ToString());
                    }

                    if (!isLegacyColoring)
                    {
                        // Serialized conditions are restored and cloned only when deserialization
                        // yields the expected list type; anything else, or a failure, keeps the
                        // current list.
                        m = DynProperty.FindProperty(properties, "MarketDepth.VolumeCondition.Serialize");
                        if (m != null)
                        {
                            try
                            {
                                List<Condition<double>> restored = Serializer.Deserialize(m.Value.ToString()) as List<Condition<double>>;
                                if (restored != null)
                                {
                                    List<Condition<double>> newConditions = new List<Condition<double>>();
                                    restored.ForEach(c => newConditions.Add(c.GetClone()));
                                    VolumeConditions = newConditions;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        m = DynProperty.FindProperty(properties, "MarketDepth.SourceCondition.Serialize");
                        if (m != null)
                        {
                            try
                            {
                                List<Condition<string>> restored = Serializer.Deserialize(m.Value.ToString()) as List<Condition<string>>;
                                if (restored != null)
                                {
                                    sourceConditions = new List<Condition<string>>();
                                    restored.ForEach(c => sourceConditions.Add(c.GetClone()));
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // Lists edited in the property editor are applied after the serialized ones,
                    // so when both are present the editor's version wins.
                    m = DynProperty.FindProperty(properties, "property.MarketDepth.VolumeCondition");
                    if (m != null)
                    {
                        VolumeConditionList volumeList = m.Value as VolumeConditionList;
                        if (volumeList != null)
                        {
                            List<Condition<double>> newConditions = new List<Condition<double>>();
                            volumeList.Conditions.ForEach(c => newConditions.Add(c.GetClone()));
                            VolumeConditions = newConditions;
                        }
                    }

                    m = DynProperty.FindProperty(properties, "property.MarketDepth.SourceCondition");
                    if (m != null)
                    {
                        SourceConditionList sourceList = m.Value as SourceConditionList;
                        if (sourceList != null)
                        {
                            sourceConditions = new List<Condition<string>>();
                            sourceList.Conditions.ForEach(c => sourceConditions.Add(c.GetClone()));
                        }
                    }

                    if (!isLegacyColoring)
                    {
                        m = DynProperty.FindProperty(properties, "property.MarketDepth.VolumeCondition.ColorWholeRow");
                        if (m != null)
                        {
                            volumeConditionColorWholeRow = (bool)m.Value;
                        }

                        m = DynProperty.FindProperty(properties, "property.MarketDepth.SourceCondition.ColorWholeRow");
                        if (m != null)
                        {
                            sourceConditionColorWholeRow = (bool)m.Value;
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    DynProperty scrollProperty = DynProperty.FindProperty(properties, "VertScrollShow");
                    if (scrollProperty != null)
                    {
                        VertScrollVisible = (bool)scrollProperty.Value;
                    }
                }
                catch
                {
                }

                try
                {
                    DynProperty quotesProperty = DynProperty.FindProperty(properties, "IsVisibleQuotes");
                    if (quotesProperty != null)
                    {
                        QuotesVisible = (bool)quotesProperty.Value;
                    }
                }
                catch
                {
                }

                try
                {
                    DynProperty highlightProperty = DynProperty.FindProperty(properties, "property.marketDepth.highlightNewOrder");
                    if (highlightProperty != null)
                    {
                        level2Grid.UseTimeOrdering = (bool)highlightProperty.Value;
                    }
                }
                catch
                {
                }

                try
                {
                    DynProperty ownOrdersProperty = DynProperty.FindProperty(properties, "property.MD.ShowOwnOrders");
                    if (ownOrdersProperty != null && ownOrdersProperty.Value is bool)
                    {
                        level2Grid.ShowOwnOrders = (bool)ownOrdersProperty.Value;
                    }
                }
                catch
                {
                }

                dp = DynProperty.FindProperty(properties, "property.MirrorShow");
                if (dp != null && level2Grid != null)
                {
                    level2Grid.RightToLeftBars = (bool)dp.Value;
                }

                for (int i = 0; i < orderQtyTitles.Count; i++)
                {
                    // Each quantity must arrive as a string, because of the cast, and is parsed in
                    // place; a missing entry keeps the previous value.
                    dp = DynProperty.FindProperty(properties, "property.WorkingQty" + i.ToString());
                    if (dp != null && dp.Value != null)
                    {
                        orderQtyTitles[i] = Utils.ParseDouble((string)dp.Value);
                    }
                }

                // VWAP settings are compared before and after this block so the calculator is
                // re-subscribed only when something that affects it changed; GetVWAPSettings
                // returns a new object each time.
                VWAPSettings oldSettings = GetVWAPSettings();
                dp = DynProperty.FindProperty(properties, "property.MD.VWAP.TimeInterval");
                if (dp != null)
                {
                    vWAPTimeInterval = (Range<TimeSpan>)dp.Value;
                }

                dp = DynProperty.FindProperty(properties, "property.MD.VWAP.UseTickData");
                if (dp != null)
                {
                    useTickData = (bool)dp.Value;
                }

                dp = DynProperty.FindProperty(properties, "property.MD.VWAP.CalculationPrice");
                if (dp != null)
                {
                    vwapCalculationPrice = (VWAPCalculationPrice)dp.Value;
                }

                VWAPSettings newSettings = GetVWAPSettings();
                if (!oldSettings.Equals(newSettings))
                {
                    UpdateVwapLabel();
                }

                dp = DynProperty.FindProperty(properties, "property.MD.AutoSubOrderPrice");
                if (dp != null)
                {
                    level2Grid.RaiseClickEvents = (bool)dp.Value;
                }

                tabOrder.ApplyProperties(properties);
            }
            catch
            {
            }
            finally
            {
                level2Grid.IsUpdatesPaused = false;
            }

            level2Grid.NeedsRedraw = true;
        }

        public override void AfterAppluColumnPropertiesCallback(ArrayList properties)
        {
            try
            {
                DynProperty dp = DynProperty.FindProperty(properties, "property.MirrorShow");
                if (dp != null && level2Grid != null)
                {
                    level2Grid.RightToLeftBars = (bool)dp.Value;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The getter writes a panel element named by ToString with the grid's Level2 node, the
        /// stored properties element and two visibility attributes. The setter keeps the first
        /// element child named properties, loads every Level2 child into the grid and then applies
        /// the attributes, allowing order entry only with the trading function; attribute errors
        /// are swallowed.
        /// </summary>
        public override XmlElement XmlSettings
        {
            get
            {
                XmlElement element = XmlDocumentFactory.Document.CreateElement("panel");
                element.Attributes.Append(XmlDocumentFactory.Document.CreateAttribute("name"));
                element.AppendChild(level2Grid.SaveSettings());
                element.AppendChild(xmlProperties);
                element.Attributes["name"].Value = ToString();
                try
                {
                    element.Attributes.Append(XmlDocumentFactory.Document.CreateAttribute("IsVisibleInstrInfo"));
                    element.Attributes["IsVisibleInstrInfo"].Value = InstrInfoVisible.ToString();
                    element.Attributes.Append(XmlDocumentFactory.Document.CreateAttribute("IsVisibleOE"));
                    element.Attributes["IsVisibleOE"].Value = OrderEntryVisible.ToString();
                }
                catch
                {
                }

                return element;
            }
            set
            {
                for (int i = 0; i < value.ChildNodes.Count; i++)
                {
                    if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name.Trim() == "properties")
                    {
                        xmlProperties = (XmlElement)value.ChildNodes[i];
                        break;
                    }
                }

                for (int i = 0; i < value.ChildNodes.Count; i++)
                {
                    if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name.Trim() == "Level2" && level2Grid != null)
                    {
                        level2Grid.LoadSettings((XmlElement)value.ChildNodes[i], false);
                    }
                }

                try
                {
                    if (value.HasAttribute("IsVisibleOE"))
                    {
                        OrderEntryVisible = bool.Parse(value.Attributes["IsVisibleOE"].Value) &&
                                       AppContext2.AppContext.CurrentUser().FunctionAccess.IsFunctionAvailable("FUNCTION_TRADING");
                    }

                    if (value.HasAttribute("IsVisibleInstrInfo"))
                    {
                        InstrInfoVisible = bool.Parse(value.Attributes["IsVisibleInstrInfo"].Value);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The setter is private; it is reached from the scroll menu toggle and from the
        /// VertScrollShow property in callBack, and refreshes the menu check mark and the grid's
        /// scroll bar.
        /// </summary>
        public bool VertScrollVisible
        {
            get
            {
                return isVisibleScroll;
            }
            private set
            {
                isVisibleScroll = value;
                if (menuItemShowScroll != null)
                {
                    menuItemShowScroll.Checked = value;
                }

                if (level2Grid != null)
                {
                    level2Grid.UpdateScrollBar(false);
                }
            }
        }

        /// <summary>
        /// Fills the order grid from a price clicked in the depth table. Unspreaded prices replace
        /// the clicked ones when the instrument asks for them and they are present. Order type
        /// 10034 takes the distance from the base price, so 101.25 against 100.00 gives 1.25,
        /// rounded for the account before use. Order type 10033 derives the price with direction +1
        /// for buy and -1 for sell. Any other type uses the clicked price; the stop price always
        /// does.
        /// </summary>
        private void level2Grid_SymbolPriceClick(object sender, EventArgs e)
        {
            ClickPriceEventArgs args = e as ClickPriceEventArgs;
            if (args != null && Grid != null && Grid.orderInputGrid != null)
            {
                Hashtable parameters = new Hashtable();
                bool useUnspreaded = level2Symbol.UseUnsprededPriceInMarketDepthOE;
                double price;
                if (!useUnspreaded || !args.UnspreadedPrice.HasValue)
                {
                    price = args.Price;
                }
                else
                {
                    price = (double)args.UnspreadedPrice.Value;
                }

                double basePrice;
                if (!useUnspreaded || !args.UnspreadedBasePrice.HasValue)
                {
                    basePrice = args.BasePrice;
                }
                else
                {
                    basePrice = (double)args.UnspreadedBasePrice.Value;
                }

                if (Grid.orderInputGrid.OrderProcessor.GetOrderType() == 10034)
                {
                    parameters.Add("dPrice", Math.Abs(price - basePrice));
                }
                else if (Grid.orderInputGrid.OrderProcessor.GetOrderType() == 10033)
                {
                    if (level2Symbol != null)
                    {
                        decimal direction;
                        if (args.Side == OrderEventSide.Buy)
                        {
                            direction = decimal.One;
                        }
                        else
                        {
                            direction = decimal.MinusOne;
                        }

                        // For type 10033 the price is added only while an instrument is set, so in
                        // that case the later price update is skipped.
                        parameters.Add("dPrice", (double)level2Symbol.CalculatePrice(price, direction, false));
                    }
                }
                else
                {
                    parameters.Add("dPrice", price);
                }

                parameters.Add("dStopPrice", price);
                Grid.orderInputGrid.SetParams(parameters);
                if (parameters.ContainsKey("dStopPrice"))
                {
                    Grid.orderInputGrid.SetStopPriceProperty((decimal)(double)parameters["dStopPrice"]);
                }

                if (parameters.ContainsKey("dPrice"))
                {
                    if (Grid.orderInputGrid.OrderProcessor.GetOrderType() == 10034)
                    {
                        Grid.orderInputGrid.SetPriceProperty(Utils.RoundPrice(level2Symbol, Grid.orderInputGrid.GetAccount(), Grid.orderInputGrid.OrderProcessor.GetRoundingMode(), (decimal)(double)parameters["dPrice"], false));
                        return;
                    }

                    Grid.orderInputGrid.SetPriceProperty((decimal)(double)parameters["dPrice"]);
                }
            }
        }

        /// <summary>
        /// Any change of the grid's active area re-applies template defaults through
        /// ResetToDefaults.
        /// </summary>
        private void level2Grid_ActiveAreaChanged(object sender, EventArgs e)
        {
            ResetToDefaults();
        }

        /// <summary>
        /// A row update in the grid opens the panel's property editor through clickProperties.
        /// </summary>
        private void level2Grid_ActiveRowUpdated(object sender, EventArgs e)
        {
            clickProperties(null, EventArgs.Empty);
        }

        /// <summary>
        /// After the base update, the grid reloads its quote data for the lots setting; nothing
        /// more happens once the grid has been destroyed.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (level2Grid == null)
            {
                return;
            }

            level2Grid.ReloadQuoteData(showLots);
        }

        /// <summary>
        /// The title is the override when one is set, otherwise the localized header, followed by a
        /// space and the instrument's display name when the instrument is included and set.
        /// </summary>
        public override void UpdatePanelName()
        {
            string name = "";
            if (!string.IsNullOrEmpty(PanelNameOverride))
            {
                name = PanelNameOverride;
            }
            else
            {
                name = PanelHeader;
            }

            if (isNameContainsInstrumentType && this.level2Symbol != null && level2Grid != null)
            {
                name += " " + this.level2Symbol.DisplayName;
            }

            VisName = name;
        }

        #region Key Events

        /// <summary>
        /// Modifier key changes are passed on to the grid after the base panel has handled them.
        /// </summary>
        public override void OnModifierKeyPressed(Keys KeysPressed, bool keyDown)
        {
            base.OnModifierKeyPressed(KeysPressed, keyDown);
            if (level2Grid != null)
            {
                level2Grid.ForwardKeys(KeysPressed, keyDown);
            }
        }
        #endregion

        /// <summary>
        /// Only the bid grid's columns are exposed for column management, while ApplyColumns hands
        /// the edited list to the grid's ApplyGridColumns.
        /// </summary>
        public override ColumnSet GetColumns()
        {
            return level2Grid.GetBidsGrid();
        }

        public override void ApplyColumns(List<TableColumnInfo> columns)
        {
            level2Grid.ApplyGridColumns(columns);
        }

        /// <summary>
        /// Exchange terminals get no actions. With trading enabled the full action list is
        /// returned; otherwise only actions whose IDs appear in the case list survive, and an empty
        /// result is returned as null.
        /// </summary>
        public override List<PanelAction> GetActions
        {
            get
            {
                if (Utils.IsExchangeTerminal()) return null;
                if (this.level2Grid != null && this.level2Grid.TradingEnabled)
                {
                    return cmlist;
                }

                var result = new List<PanelAction>();
                for (int i = 0; i < cmlist.Count; i++)
                {
                    int id = cmlist[i].GetID();
                    switch (id)
                    {
                        case 155:
                        case 156:
                        case 188:
                        case 190:
                        case 193:
                        case 196:
                        case 197:
                        case 200:
                        case 201:
                        case 208:
                        case 209:
                        case 210:
                        case 211:
                        case 212:
                        case 213:
                        case 214:
                        case 215:
                        case 217:
                        case 218:
                        case 219:
                            result.Add(cmlist[i]);
                            break;
                    }
                }

                return result.Count > 0 ? result : null;
            }
        }

        /// <summary>
        /// Matches the pressed key against each action's hotkey code ignoring case and returns the
        /// first match; null when the key has no code or no list exists.
        /// </summary>
        private PanelAction GetPanelActionForKey(KeyEventArgs e)
        {
            string keyCode = HotKeyResolver.GetInstance().GetKeyCode(e);
            if (string.IsNullOrEmpty(keyCode) || cmlist == null) return null;
            PanelAction result = null;
            for (var i = 0; i < cmlist.Count; i++)
            {
                if (cmlist[i].HotKeyCode != null &&
                    cmlist[i].HotKeyCode.ToLower() == keyCode.ToLower())
                {
                    result = cmlist[i];
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Releasing the hotkey of action 153 turns off the grid's stop order type.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            PanelAction panelAction = GetPanelActionForKey(e);
            if (panelAction == null) return;
            if (panelAction.GetID() == 153)
            {
                this.level2Grid.UseStopOrderType = false;
            }
        }

        /// <summary>
        /// The base key-press handling runs only while trading is disabled in the grid; with
        /// trading enabled, typed characters are not passed to it.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!level2Grid.TradingEnabled)
            {
                base.OnKeyPress(e);
            }
        }

        /// <summary>
        /// The hotkey of action 188 fills the amount in the order grid and focuses it.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            PanelAction panelAction = GetPanelActionForKey(e);
            if (panelAction == null) return;
            if (panelAction.GetID() == 188)
            {
                this.level2Grid.orderInputGrid.FillAmountAndFocus();
            }
        }

        #region VWAP

        /// <summary>
        /// Runs when the quotes strip's indicator data changes. When the VWAP cell's enabled state
        /// differs from the cached flag, the calculator subscription is rebuilt through
        /// UpdateVwapLabel; the fresh cell and its flag are cached afterwards. A missing VWAP cell
        /// is ignored and the old cache kept.
        /// </summary>
        private void IndicatorData_ValueUpdated()
        {
            AddNewCell item = level2Grid.quotesPanel.orderDataSource.GetIndicatorData("VWAP");
            if (item == null)
            {
                return;
            }

            if (isVWAPEnabled != item.item.Enabled)
            {
                UpdateVwapLabel();
            }

            SetItem(item);
        }

        /// <summary>
        /// Snapshot of everything that determines the VWAP subscription; callBack compares two
        /// snapshots with Equals to decide whether to re-subscribe.
        /// </summary>
        public VWAPSettings GetVWAPSettings()
        {
            var result = new VWAPSettings
            {
                calculationCycle = default(VWAPCalculationCycle),
                useCustomSettings = false,
                calculationType = vwapCalculationPrice,
                customTimerInterval = vWAPTimeInterval,
                useTickData = useTickData,
                instrument = level2Symbol
            };
            return result;
        }

        /// <summary>
        /// Writes the calculator's status into the VWAP cell: waiting and calculating statuses show
        /// the localized texts from Localize, a finished calculation shows the timeline's value at
        /// the current server time, and an update shows the new price, each formatted by the
        /// instrument or "N/A" when no value or instrument exists. The quotes strip is notified
        /// only for these statuses; others change nothing.
        /// </summary>
        public void UpdateVWAP(VWAPResult info)
        {
            if (info == null || vWAPObjectCash == null)
                return;
            bool changed = false;
            switch (info.Status)
            {
                case VWAPResultStatus.Waiting:
                    vWAPObjectCash.item.AdditionalData = vwapWaitingForCalculatingText;
                    changed = true;
                    break;
                case VWAPResultStatus.Calculating:
                    vWAPObjectCash.item.AdditionalData = vwapCalculatingText;
                    changed = true;
                    break;
                case VWAPResultStatus.Calculated:
                    VWAPData viapData = vwapTimeLine.GetVwapAtTime(Utils.GetServerTime().Ticks);
                    if (viapData != null && level2Symbol != null)
                    {
                        string result = level2Symbol.formatPrice(viapData.Price, true);
                        vWAPObjectCash.item.AdditionalData = result;
                    }
                    else
                    {
                        vWAPObjectCash.item.AdditionalData = "N/A";
                    }
                    changed = true;
                    break;
                case VWAPResultStatus.Updated:
                    if (info.UpdatedData != null && level2Symbol != null)
                    {
                        string result = level2Symbol.formatPrice(info.UpdatedData.Price, true);
                        vWAPObjectCash.item.AdditionalData = result;
                    }
                    else
                    {
                        vWAPObjectCash.item.AdditionalData = "N/A";
                    }
                    changed = true;
                    break;
            }
            if (changed)
            {
                level2Grid.quotesPanel.orderDataSource.EmmitDataUpdate();
            }
        }

        /// <summary>
        /// Always drops the current subscription first, then subscribes again only while the cached
        /// VWAP cell is enabled, so disabling the cell ends updates.
        /// </summary>
        private void UpdateVwapLabel()
        {
            if (vWAPObjectCash == null) return;
            DetachVWAPCalculator();
            if (!vWAPObjectCash.item.Enabled)
                return;
            AttachVWAPCalculator();
        }

        private void AttachVWAPCalculator()
        {
            // The calculator returns the timeline for this subscriber; UpdateVWAP reads values
            // from it and DetachVWAPCalculator uses its SubscribeId.
            vwapTimeLine = VWAPCalculator.Instance().AttachSubscriber(this);
        }

        private void DetachVWAPCalculator()
        {
            if (vwapTimeLine == null) return;
            VWAPCalculator.Instance().DetachSubscriber(vwapTimeLine.SubscribeId);
            // Clearing the timeline makes a second detach a no-op, which matters because
            // UpdateVwapLabel and destroy both call this method.
            this.vwapTimeLine = null;
        }

        private void SetItem(AddNewCell newItem)
        {
            vWAPObjectCash = newItem;
            // A missing cell or item counts as disabled.
            isVWAPEnabled = (vWAPObjectCash?.item?.Enabled).GetValueOrDefault();
        }

        #endregion

        /// <summary>
        /// Tab and Shift+Tab are handled by the panel's tab-order manager instead of the default
        /// focus cycle; every other command key goes to the base.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Tab || keyData == (Keys.Shift | Keys.Tab))
            {
                return tabOrder.ProcessTabKey(ref msg, keyData);
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void ShowExportScreen(object sender, EventArgs e)
        {
            ChangeExportSelectionVisibility(ExportType.Table);
        }

        /// <summary>
        /// The localizer's boolean for the ForciblyVisible key turns the forcing off when true;
        /// otherwise the option is always available. Without forcing, it needs an instrument whose
        /// source route is found and set to Visible, so a missing instrument or route yields false.
        /// </summary>
        private static bool IsSourceConditionColoringAvailable(Instrument2 instrument)
        {
            bool forciblyVisible = !Localizer.GetBoolean("MarketDepthPanel.ColoringMethod.BySorceAndVolumeConditionsForciblyVisible");

            if (instrument != null)
            {
                Route route = Route.FindRouteForSources(instrument);
                if (route != null)
                {
                    return route.ShowMode == RouteShowMode.Visible | forciblyVisible;
                }
                return forciblyVisible;
            }
            return forciblyVisible;
        }
    }
}
