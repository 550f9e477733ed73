/*
 * Shows one side of an option chain for a single expiry in a grid, with one row per strike, and
 * turns edits and clicks on that grid into paper orders and trading panels. The constructor builds
 * the rows from the strike settings and seeds each enabled row with its last daily quote from the
 * underlier's cache. After that, the host pushes changes in through UpdateQuote, ApplyHighlights,
 * UpdateRowState and UpdatePaper. Editing the quantity column creates, changes or drops a paper
 * order and raises PaperPositionChanged. Selecting a row forwards that strike to the option
 * trader. Double-clicks and the context menu open panels linked to the selected instrument.
 * UpdateQuote and the highlight methods both write the row back colors, so whichever runs last
 * decides what is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.gui.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using Core2;
using Instruments2;
using PricingLibrary;
using QuickTableControls;
using OptionTrading;
using App.Panels;
using OrderEntry;
using AccountSelection;
using Resources;
using ChartControls;
using TableRow = QuickTableControls.TableRow;
// The strike range a highlight covers: 018's App.Pricing.DoubleRange (Lower/Upper, Contains(double)), the one range type
// with the Contains test HighlightRange asks.
using PriceRange = App.Pricing.DoubleRange;

namespace OrderEntry2
{
    // The option trader's model; the bare name is also the namespace OptionTrader (OptionTrader/Ui).
    using OptionTrader = PricingLibrary.OptionTrader;
    using Paper = Trading.Orders.PaperOrder;
    using RowState = OptionTrading.RowState;

    public partial class OptionChainControl : Control, IThemeable, ILocalizable
    {
        /// <summary>
        /// Expiry of the series shown here; UpdateRowState uses it, rather than its own date
        /// argument, to decide whether the quantity cell is styled.
        /// </summary>
        private OrderTypes.ExpiryDate _expDateSerieInfo;
        private QuickTable gridChain;
        /// <summary>
        /// Side of the chain: 1 selects the put side of every strike, and any other value selects
        /// the call side.
        /// </summary>
        private int _putCall;
        /// <summary>
        /// Column indexes hidden by ApplyColumnOrder; null hides nothing.
        /// </summary>
        private List<int> _notVisibleColumns;
        private OptionTrader _optionTrader;
        /// <summary>
        /// While this flag is set, Grid_SelectionChanged does nothing and selection is not
        /// forwarded to the option trader.
        /// </summary>
        private bool otPosSelChanged;

        /// <summary>
        /// Raised from Grid_AfterEditItem after a quantity edit, with the affected paper order and
        /// whether it was added, modified or removed.
        /// </summary>
        public event PaperPosChangedHandler PaperPositionChanged;

        public new ChartActionToolStrip ContextMenu
        {
            set
            {
                // A null menu or a missing grid leaves the current menu and its handlers
                // unchanged.
                if (value == null || gridChain == null)
                    return;
                // Handlers are taken off the previous menu first, so it stops driving this grid
                // and reassigning the same menu does not attach them twice.
                if (gridChain.PopupMenu != null)
                {
                    gridChain.PopupMenu.ItemClicked -= Grid_ItemClicked;
                    gridChain.PopupMenu.Opening -= Grid_Opening;
                }
                gridChain.PopupMenu = value;
                gridChain.PopupMenu.ItemClicked += Grid_ItemClicked;
                gridChain.PopupMenu.Opening += Grid_Opening;
            }
        }

        public OptionChainControl(OptionTrader optionTrader, OrderTypes.ExpiryDate expDateSerieInfo, int putCall, List<StrikePriceSettings> strikesCurrent, List<int> notVisibleColumns = null)
        {
            // The option trader's ShowLotsChanged event and its price source subscription are
            // hooked here and released in Dispose.
            _notVisibleColumns = notVisibleColumns;
            _optionTrader = optionTrader;

            _optionTrader.ShowLotsChanged += OnShowLotsChanged;
            optionTrader.SubscribePriceSourceChanged(new Action<PriceSource>(OnPriceSourceChanged));
            _expDateSerieInfo = expDateSerieInfo;
            _putCall = putCall;

            Size = new Size(300, 100);

            gridChain = new QuickTable();
            // The grid is bound to a placeholder item dated today with a zero strike and empty
            // ids. Every column setting below indexes tableColumns, so it relies on this binding
            // having created the columns.
            gridChain.BindTable(new OptionExpDateItem(optionTrader, AppContext.Instance.GetSettings(), new OrderTypes.ExpiryDate(Utils.Today()), string.Empty, 0m, 0, string.Empty), null);
            gridChain.AfterEditItem += Grid_AfterEditItem;
            gridChain.Dock = DockStyle.Fill;
            gridChain.FullRowSelect = true;
            gridChain.AllowGrouping = false;
            gridChain.ShowRowHeaderColumn = false;
            gridChain.ShowColumnMenu = false;
            gridChain.Tag = putCall;
            gridChain.EnableStatistics = true;
            gridChain.AutoSizeRows = false;
            gridChain.tableColumns[0].Hidden = true;
            gridChain.MouseDoubleClick += Grid_MouseDoubleClick;
            gridChain.SelectionChanged += Grid_SelectionChanged;
            Controls.Add(gridChain);

            // Every column colors its value changes against the previous value, except column 3,
            // the quantity column. Column 3 is colored by sign: bid colors for positive amounts
            // and ask colors where the value goes down.
            for (int i = 0; i < gridChain.tableColumns.Count; i++)
                gridChain.tableColumns[i].ColouringMode = ColouringModes.Previous;
            gridChain.tableColumns[3].ColouringMode = ColouringModes.Signed;
            gridChain.tableColumns[3].BackColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_BidBackgroundColor;
            gridChain.tableColumns[3].ForeColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_BidTextColor;
            gridChain.tableColumns[3].ValueDownBackColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_AskBackgroundColor;
            gridChain.tableColumns[3].ValueDownForeColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_AskTextColor;

            // Display order and hidden columns are set before sorting, collecting update columns
            // and rebuilding the column menu, so those three steps see the final layout.
            ApplyColumnOrder();

            gridChain.SortColumns();
            gridChain.CollectUpdateColumns();
            gridChain.RebuildColumnMenu();

            // A missing underlier or cache is tolerated through the null-conditional calls; rows
            // are then built without initial quotes.
            TradeHistory.DataCache2 cache = ((CachedInstrument)optionTrader.GetUnderlier())?.DataCache;
            cache?.ClearReferences();

            for (int i = 0; i < strikesCurrent.Count; i++)
            {
                // A side that is disabled for this strike keeps a null ticker and id, so its row
                // ends up with no tradable id.
                string putTicker = null, callTicker = null, putId = null, callId = null;
                var strike = strikesCurrent[i];
                if (strike.PutEnabled)
                {
                    putTicker = strike.PutTicker;
                    putId = strike.TradableIdPut;
                }
                if (strike.CallEnabled)
                {
                    callTicker = strike.CallTicker;
                    callId = strike.TradableIdCall;
                }
                // Example: with putCall 1 and a strike whose put is enabled, the row takes the put
                // id and ticker and is enabled; if only the call is enabled, the put row is
                // created disabled with null ticker and id.
                string id = putCall == 1 ? putId : callId;
                OptionExpDateItem model = new OptionExpDateItem(optionTrader, AppContext.Instance.GetSettings(), expDateSerieInfo, strike.StrikeVersion, (decimal)strike.StrikePrice, putCall, id);
                gridChain.GetOrCreateRow(model);
                bool enabled = putCall == 1 ? strike.PutEnabled : strike.CallEnabled;
                model.Enabled = enabled;
                model.OptionTicker = putCall == 1 ? putTicker : callTicker;

                // Only enabled rows look up the instrument by tradable id on the underlier's route
                // and take the day's last quote. Disabled rows keep empty prices.
                if (enabled)
                {
                    var inst = cache?.Instruments.GetInstrumentByTradableRoute(model.TradableId, optionTrader.GetUnderlier().RouteId);
                    model.ApplyQuote(inst?.GetLastQuote(QuoteValid.Day));
                }
            }
            gridChain.UpdateAllItems(false);
        }

        private void Grid_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Needs a selected row and the trading right for the current user; otherwise the
            // double-click is ignored.
            if (gridChain.SelectedTableRows.Count > 0 && global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_TRADING"))
            {
                OptionExpDateItem item = gridChain.SelectedTableRows[0].Item as OptionExpDateItem;
                HitTestInfo2 hitInfo = gridChain.HitTest(e.Location);
                double price;
                // The price comes from the column under the mouse, so double-clicking a column
                // that TryGetPrice does not map to a price opens nothing.
                bool result = item.TryGetPrice(hitInfo.ColumnIndex, out price);
                if (result)
                {
                    string key = item.Instrument.TradableId;
                    Trading.Orders.IInstrument instrument = _optionTrader.FindInstrument(key);
                    // The order entry opens on the screen showing this control. Symbol linking
                    // needs the instrument found by tradable id, and account linking needs the
                    // trader's accounts; either can be skipped on its own.
                    ApplicationPanelBase panel = AccessControl.Instance.OpenOrderEntry(true, true, true, Screen.FromControl(this), null, false);
                    if (panel != null && instrument != null)
                    {
                        panel.SymbolLinking_In(instrument?.InstrumentDescription, null);
                    }
                    if (panel != null && _optionTrader.GetAccounts() != null)
                    {
                        panel.AccountLinking_In(_optionTrader.GetAccounts().ToList(), null);
                    }
                    // The clicked price is only written when the opened panel is an
                    // AdvancedOrderEntryPanel with an order entry control.
                    AdvancedOrderEntry orderEntry = (panel as AdvancedOrderEntryPanel)?.OrderEntryControl;
                    if (orderEntry != null)
                    {
                        orderEntry.SetPrice((decimal)price);
                    }
                }
            }
        }

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
            if (gridChain == null || gridChain.SelectedTableRows.Count == 0 || otPosSelChanged)
                return;

            // Builds a settings entry holding one strike with only this row's side enabled.
            // Example: a put row gives put = true, call = false, and the ticker placed in the put
            // slot.
            var model = gridChain.SelectedTableRows[0].Item as OptionExpDateItem;
            InstrDateSettings item = new InstrDateSettings();
            item.ExpirationDate = model.ExpDate.Date;
            item.StrikePricesList = new List<StrikePriceSettings>();

            bool put = model.PutCall == 1;
            StrikePriceSettings strike = new StrikePriceSettings(model.StrikeVersion, model.StrikePrice, put, !put, put ? model.OptionTicker : null, !put ? model.OptionTicker : null);
            item.StrikePricesList.Add(strike);

            _optionTrader.InstrumentForOrder(item);
        }

        public void UpdateRowState(OrderTypes.ExpiryDate expDate, string version, decimal strike, RowState state = RowState.None)
        {
            // Rows are found by the key built from expiry date, strike version and strike. If no
            // row has that key, the call does nothing.
            string key = OptionTrader.MakeStrikeKey(expDate.Date, version, strike);
            TableRow row = gridChain.FindRow(key);
            if (row == null)
            {
                return;
            }

            OptionExpDateItem m = row.Item as OptionExpDateItem;
            m.State = state;
            // Returning to None restyles the quantity cell only when the row is enabled and the
            // series is not expired. The day count is truncated and 1 is added: an expiry 1.5 days
            // past gives -1 + 1 = 0, which still counts, while 2 days past gives -1 and skips
            // styling.
            if (state == RowState.None)
            {
                ApplyQuantityStyle(row, m.Enabled && !((int)(_expDateSerieInfo.Date - Utils.Today()).TotalDays + 1 < 0));
            }

            row.updateItem(row.Item);
        }

        public void ResetRowStates()
        {
            foreach (TableRow row in gridChain.Rows)
            {
                OptionExpDateItem m = row.Item as OptionExpDateItem;
                if (m.State != RowState.None)
                {
                    m.State = RowState.None;
                    row.updateItem(row.Item);
                }
            }
        }

        /// <summary>
        /// Does nothing when strikeExist is false. Otherwise it gives column 3 a numeric style
        /// limited to ±1,000,000 and disables that cell, which is what OnShowLotsChanged later
        /// reads to find styled rows.
        /// </summary>
        private void ApplyQuantityStyle(TableRow row, bool strikeExist)
        {
            if (strikeExist)
            {
                CellStyle style = new CellStyle();
                style.Kind = 1;
                style.Maximum = 1000000m;
                style.Minimum = -1000000m;
                OptionExpDateItem model = row.Item as OptionExpDateItem;
                if (model != null && model.Instrument != null)
                {
                    Trading.Orders.IInstrument inst = model.Instrument;
                    // Decimal places and step follow the instrument's lot limits. When quantities
                    // are not shown in lots, the step is scaled by lot size: a lot step of 1 and a
                    // lot size of 100 give an increment of 100.
                    style.DecimalPlaces = Trading.Orders.LotLimits.GetRoundedLotAmount(inst, AppContext.Instance.GetSettings().IsQuantityInLots, Utils.DefaultProductType, null);
                    style.Increment = (decimal)Trading.Orders.LotLimits.GetLotStepDouble(inst, Utils.DefaultProductType, null) * (decimal)(!AppContext.Instance.GetSettings().IsQuantityInLots ? inst.LotSize : 1);
                }
                else
                {
                    style.Increment = 1;
                    style.DecimalPlaces = 0;
                }
                row.Cells[3, true].Style = style;
                row.Cells[3, true].IsEnabled = !strikeExist;
            }
        }

        public void UpdatePaper(Paper paper, bool remove = false)
        {
            // The row is found by the same strike key as in UpdateRowState, built from the paper's
            // expiry, strike suffix and price. Papers for strikes that have no row are ignored.
            TableRow row = gridChain.FindRow(OptionTrader.MakeStrikeKey(paper.ExpireDate, paper.StrikeSuffix, (decimal)paper.StrikePrice));
            if (row == null || row.Item == null)
                return;

            OptionExpDateItem instItem = row.Item as OptionExpDateItem;
            // With remove set, the row's paper is cleared rather than replaced; either way the
            // row's columns are refreshed before the whole grid updates.
            instItem.Paper = remove ? null : paper;
            row.RefreshColumns(instItem);
            gridChain.UpdateAllItems(false);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // A new delegate over the same method and target compares equal to the one
                // subscribed in the constructor, so this removes that subscription.
                _optionTrader.UnsubscribePriceSourceChanged(new Action<PriceSource>(OnPriceSourceChanged));
                _optionTrader.ShowLotsChanged -= OnShowLotsChanged;
                // base.Dispose sits inside the try, so it is reached only when unsubscribing
                // succeeds. A second Dispose hits the nulled trader and only logs the error.
                _optionTrader = null;
                base.Dispose(disposing);
            }
            catch (Exception exception)
            {
                Utils.LogError(string.Concat("OptionChainControl::Dispose::", exception.Message));
            }
        }

        private void OnPriceSourceChanged(PriceSource style)
        {
            // Every item is refreshed so that price columns reflect the new price source.
            gridChain?.UpdateAllItems(true);
        }

        private void Grid_AfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            try
            {
                OptionExpDateItem gridItem = item as OptionExpDateItem;
                // Only column 3, the quantity, affects paper orders; edits to other columns just
                // refresh the row.
                if (index == 3)
                {
                    double doubleAmount = Convert.ToDouble(value);
                    PaperChangeType status = PaperChangeType.None;

                    if (gridItem.Instrument != null)
                    {
                        // An entry typed in units is converted to lots: 250 with a lot size of 100
                        // becomes 2.5. Without an instrument, the value is kept as typed.
                        doubleAmount = !AppContext.Instance.GetSettings().IsQuantityInLots ? (doubleAmount / gridItem.Instrument.LotSize) : doubleAmount;
                    }

                    if (doubleAmount != 0)
                    {
                        if (gridItem.Paper == null)
                        {
                            double val = gridItem.Bid;

                            // The sign of the amount chooses between the two side codes, the paper
                            // stores the absolute size, and the row's bid is used for both price
                            // arguments.
                            gridItem.Paper = new Paper(gridItem.Instrument, _optionTrader, gridItem.PutCall, 10030, gridItem.StrikeVersion, (double)gridItem.StrikePrice, val, val, 0, doubleAmount > 0 ? 10000 : 10001, Math.Abs(doubleAmount), gridItem.ExpDate.Date, new DateTime());
                            status = PaperChangeType.Added;
                        }
                        else
                        {
                            gridItem.Paper.Amount = Math.Abs(doubleAmount);
                            gridItem.Paper.BuySell = doubleAmount > 0 ? 10000 : 10001;
                            gridItem.Paper.Price = gridItem.Bid;
                            status = PaperChangeType.Modified;
                        }
                    }
                    else if (gridItem.Paper != null)
                    {
                        status = PaperChangeType.Removed;
                    }

                    // The event is raised before the paper is cleared, so a Removed notice still
                    // carries the removed paper. A zero entry on a row without a paper raises None
                    // with a null paper.
                    PaperPositionChanged?.Invoke(gridItem.Paper, status);
                    if (doubleAmount == 0)
                        gridItem.Paper = null;
                }

                // A null or non-matching item throws here; the exception is caught and logged.
                gridItem.Row.RefreshColumns(gridItem);
                gridChain.RequestRepaint();
            }
            catch (Exception e)
            {
                Utils.LogError("OptionChainControl::Grid_AfterEditItem::" + e.Message);
            }
        }

        private void Grid_Opening(object sender, CancelEventArgs e)
        {
            // Each menu item gets Enabled = hasSelection, whether or not its tag is recognised;
            // only tagged items have their visibility set from the user's rights.
            bool hasSelection = gridChain.SelectedTableRows.Count != 0;
            foreach (object entry in gridChain.PopupMenu.Items)
            {
                ToolStripMenuItem menuItem = entry as ToolStripMenuItem;
                if (menuItem == null)
                    continue;

                if (menuItem.Tag != null)
                {
                    switch (menuItem.Tag.ToString())
                    {
                        // A new order is offered to users with either the trading or the
                        // positions-admin right.
                        case "panel.neworder":
                            menuItem.Visible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING", null)
                                || global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null);
                            break;
                        case "panel.chart":
                            menuItem.Visible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART", null);
                            break;
                        case "panel.LadderViewPanel":
                            menuItem.Visible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SUPER_DOM", null);
                            break;
                        case "panel.level2":
                            menuItem.Visible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_LEVEL2", null);
                            break;
                        case "OptionTraderPanel.ContextMenu.AddToWatchlist":
                            menuItem.Visible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_WATCHLIST", null);
                            // The watchlist entry is filled with the favorites lists, and each
                            // list's click goes to AddToWatchlist_Click.
                            SymbolBasketOrderList.PopulateFavoritesMenu(menuItem, new EventHandler(AddToWatchlist_Click));
                            break;
                    }
                }
                menuItem.Enabled = hasSelection;
            }
        }

        private void Grid_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (gridChain.SelectedTableRows.Count <= 0)
                return;

            // The instrument description is read before a panel opens; it may be null, in which
            // case the panel opens without symbol linking.
            InstrumentDescription description = (gridChain.SelectedTableRows[0].Item as OptionExpDateItem)?.Instrument?.InstrumentDescription;
            ApplicationPanelBase panel = null;
            // Tags other than the four panel tags leave panel null, so the click does nothing.
            switch (e.ClickedItem.Tag.ToString())
            {
                case "panel.neworder":
                    panel = AccessControl.Instance.OpenOrderEntry(false, true, false, Screen.FromControl(this), null, false);
                    break;
                case "panel.chart":
                    panel = PanelManager.Instance.CreatePanel("CHARTPANEL", false, true, true);
                    break;
                case "panel.LadderViewPanel":
                    panel = PanelManager.Instance.CreatePanel("LADDER_VIEW", false, true, true);
                    break;
                case "panel.level2":
                    panel = PanelManager.Instance.CreatePanel("LEVEL2PANEL", false, true, true);
                    break;
            }
            if (panel == null)
                return;

            // The panel is populated before it receives the symbol and the accounts, and it is
            // focused last.
            panel.populate();
            if (description != null)
                panel.SymbolLinking_In(description, null);
            if (_optionTrader.GetAccounts() != null)
                panel.AccountLinking_In(_optionTrader.GetAccounts().ToList(), null);
            panel.Focus();
        }

        private void AddToWatchlist_Click(object sender, EventArgs e)
        {
            if (gridChain.SelectedTableRows.Count <= 0)
                return;

            InstrumentDescription description = (gridChain.SelectedTableRows[0].Item as OptionExpDateItem)?.Instrument?.InstrumentDescription;
            if (description == null)
                return;

            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
                return;

            // The clicked submenu item's Tag holds the favorites list name that is looked up
            // below.
            string favoriteName = menuItem.Tag as string;
            if (favoriteName == null)
                return;

            Favorite favorite = AppContext.Instance.GetSettings().GetFavorites()[favoriteName];
            if (favorite == null)
                return;

            // If the description is already in the list (compared with ==), nothing is added or
            // saved.
            foreach (InstrumentItem instrument in favorite.Instruments)
            {
                if (instrument.InstrumentDescription == description)
                    return;
            }

            // The new instrument is added to the favorite's own list, which is then saved back
            // under the same name.
            List<InstrumentItem> instruments = favorite.Instruments;
            instruments.Add(new InstrumentItem(description, null));
            AppContext.Instance.GetSettings().SaveFavorite(favoriteName, instruments);
        }

        public void UpdateQuote(Quote1Message quote, double undLastPrice)
        {
            try
            {
                for (int i = 0; i < gridChain.Rows.Count; i++)
                {
                    TableRow row = gridChain.Rows[i];
                    OptionExpDateItem m = (OptionExpDateItem)row.Item;
                    if (quote == null)
                    {
                        // A null quote clears every row color instead of applying the moneyness
                        // colors.
                        row.BackColor = Color.Empty;
                        continue;
                    }

                    // The underlier's last price is used unless it is NaN; otherwise the quote's
                    // midpoint is used, so a bid of 99 and an ask of 101 give 100.
                    double lastprice = !double.IsNaN(undLastPrice) ? undLastPrice : (quote.Bid + quote.Ask) / 2.0d;
                    // For puts, strikes above the price are colored in the money; for calls,
                    // strikes below it are. With a price of 100, the put at 110 and the call at 90
                    // are in the money, and a strike of exactly 100 is out of the money on both
                    // sides.
                    if (_putCall == 1)
                    {
                        if ((double)m.StrikePrice > lastprice)
                        {
                            row.BackColor = _optionTrader.InTheMoneyColor;
                        }
                        else
                        {
                            row.BackColor = _optionTrader.OutOfTheMoneyColor;
                        }
                    }
                    else
                    {
                        if ((double)m.StrikePrice < lastprice)
                        {
                            row.BackColor = _optionTrader.InTheMoneyColor;
                        }
                        else
                        {
                            row.BackColor = _optionTrader.OutOfTheMoneyColor;
                        }
                    }
                }
                gridChain.RequestRepaint();
            }
            catch
            { }
        }

        public void ApplyHighlights(HighlightData data)
        {
            // All colors are cleared first. Then the call range, the put range and the underlier
            // are painted in that order, so later ones win where they overlap, and any part with
            // an empty or transparent color leaves its rows cleared.
            foreach (TableRow row in gridChain.Rows)
            {
                row.BackColor = Color.Empty;
            }

            HighlightRange(data.CallRange, data.CallColor);
            HighlightRange(data.PutRange, data.PutColor);
            HighlightUnderlier(data.UnderlierPrice, data.UnderlierColor);
        }

        /// <summary>
        /// Set color for strike price range
        /// </summary>
        /// <param name="range"> strike price range</param>
        /// <param name="color"> highlight color </param>
        private void HighlightRange(PriceRange range, Color color)
        {
            if (gridChain.Rows == null || color == Color.Empty || color.A == 0)
                return;

            foreach (TableRow row in gridChain.Rows)
            {
                // Each row's strike is tested against the range, and every matching row is
                // recolored.
                double curr = (double)(row.Item as OptionExpDateItem).StrikePrice;
                if (range.Contains(curr))
                    row.BackColor = color;
            }
        }

        /// <summary>
        /// Set color for underlying price
        /// </summary>
        /// <param name="underlier">current price</param>
        /// <param name="color">highlight color</param>
        private void HighlightUnderlier(double underlier, Color color)
        {
            if (gridChain.Rows == null || color == Color.Empty || color.A == 0)
                return;

            // Walking rows in order, high keeps the last strike below the underlier and low takes
            // the first strike above it, ending the walk. They bracket the price only when rows
            // are in ascending strike order. Example: strikes 90, 100, 110 and an underlier of 105
            // color 100 and 110.
            TableRow high = null;
            TableRow low = null;
            foreach (TableRow row in gridChain.Rows)
            {
                double curr = (double)(row.Item as OptionExpDateItem).StrikePrice;
                // An exact match colors only that row and returns.
                if (curr == underlier)
                {
                    row.BackColor = color;
                    return;
                }
                else if (underlier - curr > 0)
                    high = row;
                else
                {
                    low = row;
                    break;
                }
            }

            if (high != null)
                high.BackColor = color;
            if (low != null)
                low.BackColor = color;
        }

        public void ThemeChanged()
        {
            try
            {
                gridChain.ThemeChanged();
                // The grid's theme change resets column colors, so column 3's bid and ask colors
                // are applied again, guarded by the column count, before the columns are
                // recolored.
                if (gridChain.tableColumns.Count > 3)
                {
                    gridChain.tableColumns[3].BackColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_BidBackgroundColor;
                    gridChain.tableColumns[3].ForeColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_BidTextColor;
                    gridChain.tableColumns[3].ValueDownBackColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_AskBackgroundColor;
                    gridChain.tableColumns[3].ValueDownForeColor = AppContext2.Instance.ThemeColors.Colors.Scalper_MarketDepth_AskTextColor;
                }
                gridChain.ColorColumns();
            }
            catch (Exception e)
            {
                Utils.LogError("OptionChainControl::ThemeChanged::" + e.Message);
            }
        }

        public void Localize()
        {
            if (gridChain?.PopupMenu != null)
            {
                // Each item's Tag is the translation key for its text; items without a tag keep
                // their text.
                foreach (ToolStripMenuItem item in gridChain.PopupMenu.Items)
                {
                    if (item.Tag != null)
                        item.Text = Charting.Localization2.Translate(item.Tag.ToString());
                }
            }
        }

        private void OnShowLotsChanged(bool showLots)
        {
            if (gridChain == null)
                return;

            // Only rows whose quantity cell is disabled, meaning already styled by
            // ApplyQuantityStyle, get new decimals and step for the lot setting. The others pass
            // false, and their style is left unchanged.
            foreach (TableRow row in gridChain.Rows)
            {
                ApplyQuantityStyle(row, !row.Cells[3, true].IsEnabled);
            }

            // Updates are processed right away so the new quantity format shows without waiting
            // for the next update cycle.
            gridChain.UpdateAllItems(false);
            gridChain.ProcessUpdates();
        }

        public void ApplyColumnOrder()
        {
            // Fifteen columns, picked by their bound index, are placed at display positions 0 to
            // 14; column 4 goes eighth. At least 25 columns are needed for these indexes, and the
            // entries in _notVisibleColumns are indexes of the same kind.
            gridChain.tableColumns[1].DisplayIndex = 0;
            gridChain.tableColumns[2].DisplayIndex = 1;
            gridChain.tableColumns[3].DisplayIndex = 2;
            gridChain.tableColumns[5].DisplayIndex = 3;
            gridChain.tableColumns[6].DisplayIndex = 4;
            gridChain.tableColumns[7].DisplayIndex = 5;
            gridChain.tableColumns[8].DisplayIndex = 6;
            gridChain.tableColumns[9].DisplayIndex = 7;
            gridChain.tableColumns[4].DisplayIndex = 8;
            gridChain.tableColumns[11].DisplayIndex = 9;
            gridChain.tableColumns[10].DisplayIndex = 10;
            gridChain.tableColumns[16].DisplayIndex = 11;
            gridChain.tableColumns[13].DisplayIndex = 12;
            gridChain.tableColumns[22].DisplayIndex = 13;
            gridChain.tableColumns[24].DisplayIndex = 14;
            if (_notVisibleColumns != null)
            {
                foreach (var id in _notVisibleColumns)
                    gridChain.tableColumns[id].Visible = false;
            }
        }
    }
}
