/*
 * Shows one side of an option chain for a single expiry as a grid with one row per strike. A
 * putCall value of 1 selects puts and any other value gives calls. The constructor builds and
 * seeds the rows; later callers push row states, paper orders and highlight colors into them,
 * either by strike key or by walking the rows. Edits to the amount column create, change or drop a
 * paper order on the row and report it through PaperPositionChanged. The trader's lot-display and
 * style handlers are attached in the constructor and detached in Dispose, and the row context menu
 * opens linked panels for the selected instrument.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Grid;
using OptionRows;
using OptionTrading;

using LorbeVik.Cache.Instruments;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.gui.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using System.Linq;

namespace AccountDetails2
{
    /// <summary>
    /// Implements theme and localization callbacks so the column 3 colors and the menu texts can be
    /// refreshed after construction.
    /// </summary>
    public class OptionChainControl : Control, Globals.IThemeLocalizable, Globals.ILocalizableScreen
    {
        /// <summary>
        /// The expiry this control was built for; SetRowState measures expiry against it rather
        /// than against the expiry passed in.
        /// </summary>
        private Orders2.ExpirySeries expiration;
        private GridControl grid;
        /// <summary>
        /// A value of 1 selects the put side; it also decides which tickers and tradable ids are
        /// read from the strike settings and which way the in-the-money test runs.
        /// </summary>
        private int putCall;
        /// <summary>
        /// Column indexes hidden at the end of ConfigureColumnOrder; null hides nothing.
        /// </summary>
        private List<int> notVisibleColumns;
        private ITradeOptionTrader optionTrader;
        /// <summary>
        /// Checked by AddOptionsButton_Click; while true, the add button does nothing.
        /// </summary>
        private bool suppressAddOptions;

        /// <summary>
        /// Raised from the amount column handler with the row's paper order and whether it was
        /// added, modified or removed.
        /// </summary>
        public event PaperPositionHandler PaperPositionChanged;

        public Menus.GridContextMenu ContextMenuHost
        {
            set
            {
                // A null menu is ignored, and so is any menu set before the grid exists.
                if (value == null || grid == null)
                    return;

                // Handlers are taken off the previous menu first, so replacing the menu, or
                // setting the same one again, does not leave duplicate subscriptions.
                if (grid.RowMenu != null)
                {
                    ((ToolStrip)grid.RowMenu).ItemClicked -= OptionChainMenu_ItemClicked;
                    ((ToolStripDropDown)grid.RowMenu).Opening -= OptionChainMenu_Opening;
                }
                grid.RowMenu = value;
                ((ToolStrip)grid.RowMenu).ItemClicked += OptionChainMenu_ItemClicked;
                ((ToolStripDropDown)grid.RowMenu).Opening += OptionChainMenu_Opening;
            }
        }
        #region Constructors

        public OptionChainControl(ITradeOptionTrader optionTrader, Orders2.ExpirySeries expDateSerieInfo, List<Decimal> strikes, int putCall, List<StrikePriceSettings> strikesCurrent, List<int> notVisibleColumns = null)
        {
            this.notVisibleColumns = notVisibleColumns;
            this.optionTrader = optionTrader;
            // Both subscriptions are undone in Dispose; otherwise the trader would keep a
            // reference to this control after it is gone.
            this.optionTrader.ShowLotsChanged += OnShowLotsChanged;
            optionTrader.AddStyleChangedHandler(OnStyleChanged);
            expiration = expDateSerieInfo;
            this.putCall = putCall;
            this.Size = new Size(300, 100);

            grid = new GridControl();
            // SetTemplateItem receives a row built with the current trade time as its expiry,
            // strike 0, side 0 and an empty tradable id, not one of the chain's strikes.
            grid.SetTemplateItem(new OptionRow(optionTrader, Session.AppContext.GetInstance().GetUserSettings(), new Orders2.ExpirySeries(Utils.TradeBox_Time()), 0, 0, ""), null);
            grid.ItemValueChanged += watchLevelControl_ItemValueChanged;

            grid.Dock = System.Windows.Forms.DockStyle.Fill;
            grid.AutoExtendCombos = true;
            grid.ResizableRows = false;
            grid.HighlightCheckedRows = false;
            grid.AutoSumColumn = false;
            grid.Tag = putCall;
            grid.AllowRowSelection = true;
            grid.MultiSelect = false;

            // Column 0 stays in the table but is never shown.
            grid.tableColumns[0].Hidden = true;

            //Double click initiates new order creation with prefilled fields
            grid.MouseDoubleClick += WatchLevelControlOnMouseDoubleClick;
            grid.AddClick += AddOptionsButton_Click;
            this.Controls.Add(grid);

            // Every column first colors against its previous value; column 3 is then switched to
            // signed coloring below.
            for (int i = 0; i < grid.tableColumns.Count; i++)
            {
                grid.tableColumns[i].ColouringMode = ColouringModes.Previous;
            }
            // Positive amounts take the theme's bid colors and negative amounts its ask colors;
            // ThemeChanged copies them again because they are read only once here.
            grid.tableColumns[3].ColouringMode = ColouringModes.Signed;
            grid.tableColumns[3].onclBackgroundColorPositive = Session.AppStyle.GetInstance().Current.Colors.Scalper_MarketDepth_BidBackgroundColor;
            grid.tableColumns[3].onclTextColorPositive = Session.AppStyle.GetInstance().Current.Colors.Scalper_MarketDepth_BidTextColor;
            grid.tableColumns[3].onclBackgroundColorNegative = Session.AppStyle.GetInstance().Current.Colors.Scalper_MarketDepth_AskBackgroundColor;
            grid.tableColumns[3].onclTextColorNegative = Session.AppStyle.GetInstance().Current.Colors.Scalper_MarketDepth_AskTextColor;

            // Columns are ordered and hidden before headers, settings and rows are built, so those
            // steps work on the final layout.
            this.ConfigureColumnOrder();
            grid.RefreshHeaders();
            grid.ApplyColumnSettings();
            grid.CreateRows();

            // The underlying's data cache is loaded up front so quotes can be seeded for existing
            // strikes below; when the underlying has no cache, the rows start without quotes.
            Session.IDataCache datacache = ((Orders2.IInstrumentData)(optionTrader.GetUnderlying()))?.DataCache;
            if (datacache != null)
                datacache.EnsureLoaded();
            // Rows follow the order of strikes; strikesCurrent must be non-null whenever strikes
            // is, since it is scanned for every strike.
            if (strikes != null)
            {
                for (var i = 0; i < strikes.Count; i++)
                {
                    var existStrikePriceSettings = false;
                    string putTicker = null, callTicker = null, tradablePutId = null, tradableCallId = null;
                    // Several settings entries may share a strike; each matching entry with a side
                    // enabled overwrites that side's ticker and id, so the last such entry wins.
                    for (int j = 0; j < strikesCurrent.Count; j++)
                    {
                        if (strikesCurrent[j].StrikePrice == strikes[i])
                        {
                            // The strike counts as existing only if some entry with this strike
                            // has this control's side enabled; on the put side, a call-only entry
                            // leaves it false.
                            existStrikePriceSettings = strikesCurrent.Find(x => x.StrikePrice == strikes[i] && (putCall == 1 ? x.PutEnabled : x.CallEnabled)) != null;
                            if (strikesCurrent[j].PutEnabled)
                            {
                                putTicker = strikesCurrent[j].PutTicker;
                                tradablePutId = strikesCurrent[j].TradableIdPut;
                            }
                            if (strikesCurrent[j].CallEnabled)
                            {
                                callTicker = strikesCurrent[j].CallTicker;
                                tradableCallId = strikesCurrent[j].TradableIdCall;
                            }
                        }
                    }
                    // On the put side the row takes the put ticker and put tradable id; a strike
                    // with no enabled entry for this side gets null for both.
                    var tradableId = (putCall == 1 ? tradablePutId : tradableCallId);
                    var watchLevelRow = new OptionRow(optionTrader, Session.AppContext.GetInstance().GetUserSettings(), expDateSerieInfo, strikes[i], putCall, tradableId);
                    grid.AddItem(watchLevelRow);
                    // StrikeExists later decides whether SetRowState enables the quantity editor
                    // for this row.
                    watchLevelRow.StrikeExists = existStrikePriceSettings;
                    watchLevelRow.Ticker = (putCall == 1 ? putTicker : callTicker);
                    if (existStrikePriceSettings)
                    {
                        // A quote is seeded only for existing strikes, looked up by the row's
                        // tradable id and the underlying's route; a missing instrument passes a
                        // null quote.
                        var optionsMarketItem = datacache != null ? datacache.Instruments.GetInstrumentByTradableIdRouteId(watchLevelRow.TradableId, optionTrader.GetUnderlying().RouteId) : null;
                        watchLevelRow.SetQuote(optionsMarketItem != null ? optionsMarketItem.GetLastQuote(default(QuoteValid)) : null);
                    }
                }
            }
            // Rows are refreshed once, after all strikes have been added.
            this.grid.UpdateRows(false);
        }

        /// <summary>
        /// Opens a prefilled order entry window on double click, but only when a row is selected
        /// and the user has the trading permission.
        /// </summary>
        void WatchLevelControlOnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (grid.SelectedRows.Count > 0
                && Session.AppContext.GetInstance().UserSession.DCache.GetPermissions().isAllowedForMyUser("FUNCTION_TRADING"))
            {
                OptionRow rowItem = grid.SelectedRows[0].Item as OptionRow;

                // The price is taken from the column under the cursor; if that column holds no
                // price, no window opens.
                GridHitInfo rowObject = grid.HitTest(e.Location);
                double sellPriceValue;
                if (rowItem.TryGetPrice(rowObject.ColumnIndex, out sellPriceValue))
                {
                    string tradableId = rowItem.Instrument.TradableId;
                    Orders2.Instrument2 optionsMarketItem = optionTrader.FindInstrument(tradableId);
                    // Symbol and account linking each run only when the window opened and the
                    // matching data exists; the price is set last, on the window's order entry
                    // panel.
                    AccountDetails.ChartPanelBase layout = AccountDetails.WindowFactory.Instance.OpenOrderEntryWindow(true, true, true, Screen.FromControl(this), null);
                    if (layout != null && optionsMarketItem != null)
                        layout.SymbolLinking_In(optionsMarketItem?.InstrumentDescription, null);
                    if (layout != null && optionTrader.GetAccounts() != null)
                        layout.AccountLinking_In(optionTrader.GetAccounts().ToList(), null);
                    OrderEntry.AdvancedOrderEntry popup = ((AccountDetails.TradeWindowHost)layout)?.OrderEntryPanel;
                    if (popup != null)
                        popup.SetPrice((decimal)sellPriceValue);
                }

            }
        }

        /// <summary>
        /// Sends the selected strike to the trader as a one-strike settings entry for the row's
        /// expiry.
        /// </summary>
        void AddOptionsButton_Click(object sender, EventArgs e)
        {
            StrikePriceSettings strikePrice = null;
            InstrDateSettings item = new InstrDateSettings();

            // Does nothing when there is no grid, no selected row, or while suppressAddOptions is
            // set.
            if (grid == null || grid.SelectedRows.Count == 0 || suppressAddOptions)
                return;

            OptionRow rowItem = (grid.SelectedRows[0].Item as OptionRow);
            item.ExpirationDate = rowItem.Expiry.LastTradeDate;
            item.StrikePricesList = new List<StrikePriceSettings>();

            bool isPut = rowItem.PutCall == 1;
            // Only the flag and ticker of the row's own side are set: a call row gives PutEnabled
            // false, CallEnabled true, a null put ticker and the row's ticker as the call ticker.
            strikePrice = new StrikePriceSettings(rowItem.Strike, isPut, !isPut, isPut ? rowItem.Ticker : null, !isPut ? rowItem.Ticker : null);
            item.StrikePricesList.Add(strikePrice);

            optionTrader.AddOptions(item);
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Rows are found by the trader's strike key, built from the expiry's last trade date and
        /// the strike; a strike with no row is ignored.
        /// </summary>
        public void SetRowState(Orders2.ExpirySeries expDate, decimal strike, ItemState state = ItemState.None)
        {
            string tickerID = ITradeOptionTrader.GetStrikeKey(expDate.LastTradeDate, strike);

            // look for a row with this ticker and set its current state
            GridRow rowObject = grid.FindRow(tickerID);
            if (rowObject == null)
                return;

            OptionRow rowItem = rowObject.Item as OptionRow;

            rowItem.State = state;
            // Returning to None re-applies the quantity template; the editor is enabled only for
            // existing strikes whose expiry has not passed.
            if (state == ItemState.None)
            {
                // The expiry test truncates days toward zero. A last trade date 1.5 days ago gives
                // (int)-1.5 + 1 = 0, so the editor stays enabled; 2.5 days ago gives -2 + 1 = -1,
                // so it is disabled. The test uses the control's expiration field, not expDate.
                SetupQuantityColumnTemplate(rowObject, rowItem.StrikeExists && !((int)(expiration.LastTradeDate - Utils.TradeBox_Time()).TotalDays + 1 < 0));
            }
            rowObject.updateItem(rowObject.Item);
        }

        /// <summary>
        /// Clears every row state that is not None and redraws only those rows; unlike SetRowState,
        /// it leaves the quantity editor settings alone.
        /// </summary>
        public void ResetRowStates()
        {
            var rows = grid.Rows;
            foreach (GridRow row in rows)
            {
                OptionRow rowItem = row.Item as OptionRow;
                if (rowItem.State != ItemState.None)
                {
                    rowItem.State = ItemState.None;
                    row.updateItem(row.Item);
                }
            }
        }
        #endregion

        #region Misc.
        /// <summary>
        /// Column 3 holds the quantity editor; strikeExist both decides whether a new template is
        /// built and sets the cell's Disabled flag.
        /// </summary>
        void SetupQuantityColumnTemplate(GridRow row, bool strikeExist)
        {
            if (strikeExist)
            {
                RowCellSettings qSpinBoxTemplate = new RowCellSettings();
                qSpinBoxTemplate.EditorType = 1;
                qSpinBoxTemplate.Maximum = 1000000;
                qSpinBoxTemplate.Minimum = -1000000;
                var item = row.Item as OptionRow;
                if (item != null && item.Instrument != null)
                {
                    var instrument = item.Instrument;
                    // Decimal places and step come from the instrument and the selected account,
                    // and follow the user's lots setting.
                    qSpinBoxTemplate.DecimalPlaces = Orders2.PriceFormatter.GetQuantityDecimals(instrument, Session.AppContext.GetInstance().GetUserSettings().IsQuantityInLots, Utils.cSelectedAccount, null);
                    // With lots off, the step is scaled to units: a quantity step of 1 and a lot
                    // size of 100 give an increment of 100. With lots on, the multiplier is 1.
                    qSpinBoxTemplate.Increment = (decimal)Orders2.PriceFormatter.GetQuantityStep(instrument, Utils.cSelectedAccount, null) * (decimal)(!Session.AppContext.GetInstance().GetUserSettings().IsQuantityInLots ? instrument.LotSize : 1);
                }
                else
                {
                    // Without an instrument, the editor steps in whole units.
                    qSpinBoxTemplate.Increment = 1;
                    qSpinBoxTemplate.DecimalPlaces = 0;
                }

                // Column 3 is the quantity column. This template is applied only when the strike
                // exists; rows without a strike keep whatever settings they already had but are
                // marked disabled.
                row.Cells[3, true].Settings = qSpinBoxTemplate;
            }
            row.Cells[3, true].Disabled = !strikeExist;
        }

        /// <summary>
        /// Sets or clears the paper order shown on the row whose strike key matches the order's
        /// expiry and strike; with remove true, the row's paper is cleared whatever order is
        /// passed.
        /// </summary>
        public void ApplyPaperOrder(Orders2.Order paper, bool remove = false)
        {
            GridRow displayRow = grid.FindRow(ITradeOptionTrader.GetStrikeKey(paper.GetExpirationDate(), (decimal)paper.GetStrike()));
            if (displayRow == null || displayRow.Item == null) return;
            OptionRow watchItem = displayRow.Item as OptionRow;
            watchItem.Paper = remove ? null : paper;
            displayRow.RefreshItem(watchItem);
            // The row is refreshed and then the whole grid updated, so the paper change shows at
            // once.
            grid.UpdateRows(false);
        }

        /// <summary>
        /// Detaches the trader handlers before the base disposal; any exception is logged and not
        /// rethrown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                optionTrader.RemoveStyleChangedHandler(OnStyleChanged);
                optionTrader.ShowLotsChanged -= OnShowLotsChanged;
                optionTrader = null;
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                Utils.LogError("OptionChainControl::Dispose::" + ex.Message);
            }
        }

        /// <summary>
        /// Style changes update all rows with the true flag, unlike the other refreshes in this
        /// class, which pass false.
        /// </summary>
        private void OnStyleChanged(Orders2.DisplayStyle style)
        {
            grid?.UpdateRows(true);
        }

        /// <summary>
        /// Turns edits of the amount column into paper order changes; every edit, in any column,
        /// ends with the row refreshed and the grid redrawn.
        /// </summary>
        void watchLevelControl_ItemValueChanged(object sender, TradeSelectors.IQuoteSink item, int index, object value, int comboIndex)
        {
            try
            {
                OptionRow watchItem = item as OptionRow;

                if (index == 3) //Amount column
                {
                    double amount = Convert.ToDouble(value);
                    PaperChange callEvent = PaperChange.None;
                    // The entered amount is converted to lots when quantities are shown in units:
                    // 250 with a lot size of 100 becomes 2.5. Without an instrument, the value is
                    // kept as entered.
                    if (watchItem.Instrument != null)
                        amount = Session.AppContext.GetInstance().GetUserSettings().IsQuantityInLots ? amount : amount / watchItem.Instrument.LotSize;
                    if (amount != 0)
                    {
                        if (watchItem.Paper == null)
                        {
                            double buyPrice = watchItem.Price;
                            // A new paper order is priced at the row's current price; the sign of
                            // the amount picks one of the two BuySell codes, and the order holds
                            // the absolute amount.
                            watchItem.Paper = new Orders2.Order(watchItem.Instrument, optionTrader, watchItem.PutCall, 10030, (double)watchItem.Strike, buyPrice, buyPrice, 0, amount > 0 ? 10000 : 10001, Math.Abs(amount), watchItem.Expiry.LastTradeDate, default(DateTime));
                            callEvent = PaperChange.Added;
                        }
                        else
                        {
                            // An existing paper order is updated in place and repriced at the
                            // row's current price, with the same sign rule as above.
                            watchItem.Paper.Amount = Math.Abs(amount);
                            watchItem.Paper.BuySell = (amount > 0) ? 10000 : 10001;
                            watchItem.Paper.Price = watchItem.Price;
                            callEvent = PaperChange.Modified;
                        }
                    }
                    else if (watchItem.Paper != null)
                    {
                        // Zero on a row with a paper order reports removal; zero on a row without
                        // one reports None with a null order.
                        callEvent = PaperChange.Removed;
                    }
                    // The event is raised before the paper is cleared, so listeners still receive
                    // the removed order.
                    PaperPositionChanged?.Invoke(watchItem.Paper, callEvent);
                    if (amount == 0)
                        watchItem.Paper = null;
                }

                watchItem.OwnerRow.RefreshItem(watchItem);
                grid.Redraw();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Before the menu opens, each item's visibility follows the user's permission for its tag,
        /// and every menu item is enabled only while a row is selected.
        /// </summary>
        void OptionChainMenu_Opening(object sender, CancelEventArgs e)
        {
            bool isSelectedAnyRow = grid.SelectedRows.Count != 0;

            foreach (object item in ((ToolStrip)grid.RowMenu).Items)
            {
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                if (menuItem != null)
                {
                    if (menuItem.Tag != null)
                    {
                        switch (menuItem.Tag.ToString())
                        {
                            case "panel.neworder":
                                menuItem.Visible =
                                    Session.AppContext.GetInstance().UserSession.IsAllowed("FUNCTION_TRADING", null)
                                    || Session.AppContext.GetInstance().UserSession.IsAllowed("FUNCTION_POSITIONSADMIN", null);
                                break;
                            case "panel.chart":
                                menuItem.Visible = Session.AppContext.GetInstance().UserSession.IsAllowed("FUNCTION_CHART", null);
                                break;
                            case "panel.LadderViewPanel":
                                menuItem.Visible = Session.AppContext.GetInstance().UserSession.IsAllowed("FUNCTION_SUPER_DOM", null);
                                break;
                            case "panel.level2":
                                menuItem.Visible = Session.AppContext.GetInstance().UserSession.IsAllowed("FUNCTION_LEVEL2", null);
                                break;
                            case "OptionTraderPanel.ContextMenu.AddToWatchlist":
                                menuItem.Visible = Session.AppContext.GetInstance().UserSession.IsAllowed("FUNCTION_WATCHLIST", null);
                                // The watchlist entry's submenu is filled from the favorites and
                                // wired to AddFavoriteMenu_DropDownItemClicked.
                                FavoriteMenuBuilder.Populate(menuItem, AddFavoriteMenu_DropDownItemClicked);
                                break;
                        }
                    }
                    menuItem.Enabled = isSelectedAnyRow;
                }
            }
        }

        /// <summary>
        /// Opens the panel named by the clicked item's tag and links it to the selected row's
        /// instrument and the trader's accounts.
        /// </summary>
        void OptionChainMenu_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
        {
            if (grid.SelectedRows.Count <= 0)
                return;

            InstrumentDescription instrumentDescription = (grid.SelectedRows[0].Item as OptionRow)?.Instrument?.InstrumentDescription;

            AccountDetails.ChartPanelBase newPanel = null;

            // Tags not listed here, such as the watchlist entry, leave newPanel null and end the
            // handler.
            switch (e.ClickedItem.Tag.ToString())
            {
                case "panel.neworder":
                    newPanel = AccountDetails.WindowFactory.Instance.OpenOrderEntryWindow(false, true, false, System.Windows.Forms.Screen.FromControl(this), null);
                    break;
                case "panel.chart":
                    newPanel = AccountDetails.WindowFactory.Instance.OpenPanel("CHARTPANEL", false, true, true);
                    break;
                case "panel.LadderViewPanel":
                    newPanel = AccountDetails.WindowFactory.Instance.OpenPanel("LADDER_VIEW", false, true, true);
                    break;
                case "panel.level2":
                    newPanel = AccountDetails.WindowFactory.Instance.OpenPanel("LEVEL2PANEL", false, true, true);
                    break;
            }
            if (newPanel == null)
                return;
            // The panel is populated before linking, and symbol linking is skipped when the row
            // has no instrument.
            newPanel.populate();
            if (instrumentDescription != null)
                newPanel.SymbolLinking_In(instrumentDescription, null);
            if (optionTrader.GetAccounts() != null)
                newPanel.AccountLinking_In(optionTrader.GetAccounts().ToList(), null);
            newPanel.Focus();
        }

        /// <summary>
        /// Adds the selected instrument to the favorite list whose key is the clicked item's tag.
        /// </summary>
        void AddFavoriteMenu_DropDownItemClicked(object sender, EventArgs e)
        {
            if (grid.SelectedRows.Count <= 0)
                return;

            InstrumentDescription instrumentDescription = (grid.SelectedRows[0].Item as OptionRow)?.Instrument?.InstrumentDescription;
            if (instrumentDescription == null)
                return;
            var toolStripItem = sender as ToolStripMenuItem;
            if (toolStripItem == null) return;
            var clickedTag = toolStripItem.Tag as string;
            if (clickedTag == null) return;

            Favorite fav = Session.AppContext.GetInstance().GetUserSettings().GetFavorites()[clickedTag];

            if (fav == null)
                return;

            // If the instrument is already in the list, compared with ==, the list is left
            // unchanged.
            foreach (InstrumentItem fi in fav.Instruments)
            {
                if (fi.InstrumentDescription == instrumentDescription)
                    return;
            }
            // The new item is appended to the favorite's own instrument list, which is then passed
            // to UpdateFavorite under the same key.
            List<InstrumentItem> items = fav.Instruments;
            items.Add(new InstrumentItem(instrumentDescription, null));
            Session.AppContext.GetInstance().GetUserSettings().UpdateFavorite(clickedTag, items);
        }
        #endregion

        #region Option Chain

        /// <summary>
        /// Colors each row in or out of the money against the underlying; a null quote clears all
        /// highlights instead.
        /// </summary>
        public void UpdateItemColors(Quote1Message quote, double undLastPrice)
        {
            try
            {
                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    GridRow row = grid.Rows[i];
                    OptionRow watchItem = (OptionRow)row.Item;
                    if (quote == null)
                        row.HighlightColor = Color.Empty;
                    else
                    {
                        // The underlying's last price is used unless it is NaN, in which case the
                        // quote's midpoint is used: bid 99 and ask 101 give 100.
                        double d = !double.IsNaN(undLastPrice) ? undLastPrice : (quote.Bid + quote.Ask) / 2;
                        // For puts, a strike above the reference is in the money, so with a
                        // reference of 100 the 105 strike is in and the 95 strike is out; calls
                        // are the reverse. A strike equal to the reference counts as out of the
                        // money on both sides.
                        if (putCall == 1)
                        {
                            if ((double)watchItem.Strike > d)
                                row.HighlightColor = optionTrader.InTheMoneyColor;
                            else
                                row.HighlightColor = optionTrader.OutOfTheMoneyColor;
                        }
                        else
                        {
                            if ((double)watchItem.Strike < d)
                                row.HighlightColor = optionTrader.InTheMoneyColor;
                            else
                                row.HighlightColor = optionTrader.OutOfTheMoneyColor;
                        }
                    }
                }
                grid.Redraw();
            }
            catch { }
        }

        /// <summary>
        /// Clears all highlights, then applies the highlight range, the lowlight range and the
        /// underlier marker in that order, so a later step overrides an earlier one on the same
        /// row.
        /// </summary>
        public void ApplyRangeColors(StrikeHighlightData data)
        {
            foreach (GridRow row in grid.Rows)
            {
                row.HighlightColor = Color.Empty;
            }
            ColorRowsInRange(data.HighlightRange, data.HighlightColor);
            ColorRowsInRange(data.LowlightRange, data.LowlightColor);
            ColorRowsNearUnderlier(data.UnderlierPrice, data.UnderlierHighlightColor);
        }

        void ColorRowsInRange(StrikeRange range, Color color)
        {
            // An empty or fully transparent color skips the step and leaves rows as they are.
            if (grid.Rows != null && color != Color.Empty && color.A != 0)
            {
                foreach (GridRow row in grid.Rows)
                {
                    double strike = (double)((OptionRow)(row.Item)).Strike;
                    if (range.Contains(strike))
                    {
                        row.HighlightColor = color;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the row whose strike equals the underlier, or else the nearest strikes on either
        /// side of it.
        /// </summary>
        void ColorRowsNearUnderlier(double underlier, Color color)
        {
            if (grid.Rows != null && color != Color.Empty && color.A != 0)
            {
                GridRow preRow = null, postRow = null;
                // The walk stops at the first strike above the underlier, so it brackets the price
                // only when rows run in ascending strike order. With strikes 95, 100 and 105 and
                // an underlier of 102, the 100 and 105 rows are marked. At 100, only that row is
                // marked; below 95, only the 95 row; above 105, only the 105 row.
                foreach (GridRow row in grid.Rows)
                {
                    double strike = (double)((OptionRow)(row.Item)).Strike;
                    // Exact equality of doubles decides the single-row case.
                    if (strike == underlier)
                    {
                        row.HighlightColor = color;
                        return;
                    }
                    else if (underlier - strike > 0)
                    {
                        preRow = row;
                        continue;
                    }
                    else
                    {
                        postRow = row;
                        break;
                    }
                }
                if (preRow != null)
                    preRow.HighlightColor = color;
                if (postRow != null)
                    postRow.HighlightColor = color;
            }
        }

        #endregion

        /// <summary>
        /// Reapplies the theme to the grid and copies again the column 3 bid and ask colors read in
        /// the constructor; errors are logged and not rethrown.
        /// </summary>
        public void ThemeChanged()
        {
            try
            {
                grid.ThemeChanged();
                if (grid.tableColumns.Count > 3)
                {
                    grid.tableColumns[3].onclBackgroundColorPositive = Session.AppStyle.GetInstance().Current.Colors.Scalper_MarketDepth_BidBackgroundColor;
                    grid.tableColumns[3].onclTextColorPositive = Session.AppStyle.GetInstance().Current.Colors.Scalper_MarketDepth_BidTextColor;
                    grid.tableColumns[3].onclBackgroundColorNegative = Session.AppStyle.GetInstance().Current.Colors.Scalper_MarketDepth_AskBackgroundColor;
                    grid.tableColumns[3].onclTextColorNegative = Session.AppStyle.GetInstance().Current.Colors.Scalper_MarketDepth_AskTextColor;
                }
                grid.RefreshStyle();
            }
            catch (Exception ex)
            {
                Utils.LogError("OptionChainControl::ThemeChanged::" + ex.Message);
            }
        }

        /// <summary>
        /// Each menu item's tag is the key for its localized text; items without a tag keep their
        /// current text.
        /// </summary>
        public void Localize()
        {
            if (grid?.RowMenu != null)
            {
                foreach (ToolStripMenuItem item in ((ToolStrip)grid.RowMenu).Items)
                {
                    if (item.Tag != null)
                        item.Text = Globals.Localizer.GetText(item.Tag.ToString());
                }
            }
        }

        /// <summary>
        /// Rebuilds every row's quantity template when the lots setting changes, so step and
        /// decimals match the new unit.
        /// </summary>
        private void OnShowLotsChanged(bool showLots)
        {
            if (grid == null) return;
            foreach (var row in grid.Rows)
            {
                // The row's current Disabled flag is passed as strikeExist, so each row keeps its
                // enabled state while its template is recomputed.
                this.SetupQuantityColumnTemplate(row, !row.Cells[3, true].Disabled);
            }
            grid.UpdateRows(false);
            grid.RefreshLayout();
        }

        /// <summary>
        /// Maps column indexes to display slots: columns 1, 2 and 3 come first, column 4 is placed
        /// after 9, and 11 is shown before 10. Columns not listed get no slot here.
        /// </summary>
        public void ConfigureColumnOrder()
        {
            grid.tableColumns[1].DisplayIndex = 0;
            grid.tableColumns[2].DisplayIndex = 1;
            grid.tableColumns[3].DisplayIndex = 2;
            grid.tableColumns[5].DisplayIndex = 3;
            grid.tableColumns[6].DisplayIndex = 4;
            grid.tableColumns[7].DisplayIndex = 5;
            grid.tableColumns[8].DisplayIndex = 6;
            grid.tableColumns[9].DisplayIndex = 7;
            grid.tableColumns[4].DisplayIndex = 8;
            grid.tableColumns[11].DisplayIndex = 9;
            grid.tableColumns[10].DisplayIndex = 10;
            grid.tableColumns[16].DisplayIndex = 11;
            grid.tableColumns[13].DisplayIndex = 12;
            grid.tableColumns[22].DisplayIndex = 13;
            grid.tableColumns[24].DisplayIndex = 14;

            // Hiding runs after ordering, so hidden columns still hold their assigned slots.
            if (notVisibleColumns != null)
            {
                foreach (int i in notVisibleColumns)
                {
                    grid.tableColumns[i].Visible = false;
                }
            }
        }
    }

}
