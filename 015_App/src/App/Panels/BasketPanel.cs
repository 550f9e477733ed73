/*
 * Keeps a table of basket orders: one BasketOrderItem row per BasketOrder2. The user builds the
 * rows, edits them in place and places them one at a time or all at once. Rows come from the saved
 * list picked in the top list bar, from workspace XML, from the saved-order controller's order
 * dialog, from import, or from copy and paste; each passes through AddItemRow, where
 * UpdateGridViewRow builds every column's style and editability from the order's instrument,
 * account and type. Cell edits go through list2_AfterEditItem, which writes the value into the
 * order and restyles the dependent columns. Place All hands the ticked, allowed orders to the
 * controller on a worker thread. Controller events, session order and position listeners and
 * refused order-history entries write status text into each order's comment, while UpdateTotal and
 * RecalculateTotal keep the place buttons, the list bar and the error highlights in step.
 */
#region Imports

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountImport;
using AccountLookup;
using Accounts;
using AccountSelection;
using Bindings2;
using Controls2;
using Core2;
using Data2;
using DateSelector;
using FormActivation;
using Instruments2;
using OrderEntry2;
using Pricing;
using QuickTableControls;
using Resources;
using RssManagement;
using AccountFilter = TradeHistory.AccountFilter;
using Screens;

#endregion

using AccountChangedHandler = TradeHistory.PositionEventHandler;
using OrderExecutionHelper = OrderTypes.OrderStatusMapper;
using SymbolLookupSource = AccountLookup.InstrumentFilter;
namespace App.Panels
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    using OrderSide = App.Alerts.OffsetType;
    using OrderEntryPanelKind = OrderEntry.OrderEntryPanelKind;
    using IOrderPosition = OrderTypes.PositionBase;
    /// <summary>
    /// Basket-order panel: a table of BasketOrderItem rows, one per BasketOrder2, with a list bar
    /// on top (_searchBar) and a totals/placement bar at the bottom (_submitPanel). Placement
    /// itself is delegated to the saved-order controller; this class keeps the grid styles, editability and
    /// error highlights in step with each order.
    /// </summary>
    [ScreenName("SavedOrdersPanel")]
    public partial class BasketPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Top list bar that picks the named saved list. Its GetBasketOrders callback hands it the
        /// table's orders in stored form, and RefreshList is called after almost every change to
        /// the table. Its drop-down items are copied into the List Manager menu each time the popup
        /// opens.
        /// </summary>
        private OrderBasketList _searchBar;
        /// <summary>
        /// True while no row's order has IsOrderAllowed set. RecalculateTotal recomputes it, and
        /// UpdateTotal keeps both Place All buttons disabled while it is true. It starts true, so
        /// the buttons begin disabled until the first recalculation finds an allowed order.
        /// </summary>
        private bool _noPlaceableOrders;
        /// <summary>
        /// SL/TP offset mode as seen at the last check. RecalculateTotal compares it with
        /// Utils.GetSltpOffsetMode() and restyles the stop columns (30 to 33, 38, 39) only when the
        /// two differ; only then does it store the new mode.
        /// </summary>
        private bool _useOffsetStops;
        /// <summary>
        /// Runs the order dialog and the actual placement. Its events report placing state, errors,
        /// the pre-submit step and edited or created orders back to this panel. destroy sets it to
        /// null, so any later call on it must be guarded.
        /// </summary>
        private AccountPerformance.SavedOrderController _basketService;
        /// <summary>
        /// Bottom bar with the total amount, the Place All button, progress, the error summary and
        /// the View/Next button that walks through erroneous rows.
        /// </summary>
        private BasketGroupPanel _submitPanel;
        /// <summary>
        /// Instrument last received through symbol linking. It can be null when the linked name is
        /// not in the cache; GetLinkingSymbol returns it unchanged.
        /// </summary>
        private global::Trading.Orders.IInstrument _linkedInstrument;
        /// <summary>
        /// Worker thread started by SubmitBasketOrders. While it is non-null, the next Place All
        /// asks whether to abort it. SubmitOrdersInBackground clears it in its finally block, and
        /// an accepted abort clears it too.
        /// </summary>
        private Thread _submitThread;
        /// <summary>
        /// Context-menu items created in jbInit. Localize re-translates four of them, and destroy
        /// unhooks their Click handlers and sets them to null.
        /// </summary>
        private ToolStripMenuItem _addSymbol;
        private ToolStripMenuItem _editSymbol;
        private ToolStripMenuItem _importOrders;
        private ToolStripMenuItem _removeSymbol;
        private ToolStripMenuItem _removeAllSymbols;
        /// <summary>
        /// Has no Click handler of its own. preparePopup refills its drop-down from the list bar
        /// each time the menu opens, and destroy clears it.
        /// </summary>
        private ToolStripMenuItem _listManager;
        /// <summary>
        /// False while populate runs and true once it finishes, even after an error.
        /// RecalculateTotal refreshes the list bar only when it is true, so comparisons made during
        /// population do not trigger a refresh.
        /// </summary>
        private bool _populated;
        /// <summary>
        /// Clones taken on Ctrl+C. Ctrl+V clones them again, so one copy can be pasted any number
        /// of times without the pasted rows sharing an order instance.
        /// </summary>
        private List<BasketOrder2> _copiedOrders;
        /// <summary>
        /// Row placed by its own place button (column 13). Controller status events write their
        /// text into this row's comment. It is cleared by Place All, by a placing state change to
        /// false, and in destroy.
        /// </summary>
        private BasketOrderItem _placingItem;
        /// <summary>The row's order the order dialog edits while it is open (the dialog edits a saved-order copy of it).</summary>
        private BasketOrder2 _editedOrder;

        public override bool ShowToolBar
        {
            get => base.ShowToolBar;
            set
            {
                // The list bar follows the base toolbar's visibility. It is registered as the
                // search control only while shown, and null is passed while hidden.
                _searchBar.Visible = base.ShowToolBar = value;
                SetUpSearchControl(null, ShowToolBar ? _searchBar : null, false);
            }
        }

        /// <summary>
        /// Re-translates the list bar, the bottom bar, the context-menu texts, the panel name and
        /// each row's instrument tooltip. The menu block tests only two of the four items because
        /// jbInit creates all four together.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (_searchBar != null)
            {
                _searchBar.Localize();
            }

            if (_submitPanel != null)
            {
                _submitPanel.RefreshTexts();
            }

            if (_editSymbol != null && _removeSymbol != null)
            {
                _editSymbol.Text = global::Charting.Localization2.Translate("panel.BasketOrder.menu.EditOrder");
                _removeSymbol.Text = global::Charting.Localization2.Translate("panel.BasketOrder.menu.RemoveBasket");
                _removeAllSymbols.Text = global::Charting.Localization2.Translate("panel.BasketOrder.menu.RemoveAllBasket");
                _addSymbol.Text = global::Charting.Localization2.Translate("panel.BasketOrder.menu.AddBasket");
            }

            UpdatePanelName();
            if (_tradeList2 == null)
            {
                return;
            }

            // An exception ends the tooltip loop silently, so rows after the failing one keep
            // their old tooltip text.
            try
            {
                foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
                {
                    if (row.Item is BasketOrderItem item)
                    {
                        UpdateInstrumentToolTip(item);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Column 2 is the instrument cell: list2_AfterEditItem sets the instrument from it, and
        /// ClearCellErrors keeps its tooltip for this reason. A row with no order passes a null
        /// instrument to Utils.GetInstrumentToolTip.
        /// </summary>
        private static void UpdateInstrumentToolTip(BasketOrderItem savedOrderItem)
        {
            if (savedOrderItem == null)
            {
                return;
            }

            savedOrderItem.Row.Cells[2, true].TooltipText = Utils.GetInstrumentToolTip(savedOrderItem.Order?.GetInstrument());
        }

        /// <summary>
        /// Row styles carry their own bitmaps, so without this loop existing rows keep the old
        /// theme's icons. It reloads the place (column 13) and remove (column 25) icons of every
        /// row and recolours its side cell, then lets the table re-theme and repaint.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (_submitPanel != null)
            {
                _submitPanel.ThemeChanged();
            }

            if (_searchBar != null)
            {
                _searchBar.ThemeChanged();
            }

            if (_tradeList2 != null)
            {
                Theme theme = AppContext2.Instance.ThemeColors;
                foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
                {
                    row.Cells[13, true].Style.Image = theme.GetBitmap("common_icons.16x16_icon_place_default.png", App.Runtime.ScaleMode.Default);
                    row.Cells[13, true].Style.HoverImage = theme.GetBitmap("common_icons.16x16_icon_place_hover.png", App.Runtime.ScaleMode.Default);
                    row.Cells[25, true].Style.Image = theme.GetBitmap("common_icons.16x16_icon_remove_default.png", App.Runtime.ScaleMode.Default);
                    row.Cells[25, true].Style.HoverImage = theme.GetBitmap("common_icons.16x16_icon_remove_hover.png", App.Runtime.ScaleMode.Default);
                    UpdateSideColor(row);
                }

                _tradeList2.ThemeChanged();
                _tradeList2.RequestRepaint();
            }
        }

        /// <summary>
        /// Setup order matters. jbInit must create the popup menu and _tradeList2 before the list
        /// bar's callbacks and the column flags at the end, which read the table. Every listener
        /// and event hooked here is unhooked in destroy.
        /// </summary>
        public BasketPanel(global::Charting.AppContext app)
            : base(app)
        {
            _noPlaceableOrders = true;
            _useOffsetStops = Utils.GetSltpOffsetMode();
            _copiedOrders = new List<BasketOrder2>();
            _app = app;
            IsSymbolInfoEnabled = true;
            ViewMode = PanelViewMode.Table;
            // Order, position and position-closed notifications from the session manager all go to
            // UpdatePositions, which matches them to rows by the 'Basket N' request tag. Symbol
            // updates reset the table. destroy removes all four with new delegates of the same
            // handlers.
            global::Charting.UserSession.Current.Manager.AddOrderListener(new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>(OnOrderUpdated));
            global::Charting.UserSession.Current.Manager.AddPositionListener(new AccountChangedHandler(OnPositionUpdated));
            global::Charting.UserSession.Current.Manager.AddPositionClosedListener(new AccountChangedHandler(OnPositionUpdated));
            global::Charting.UserSession.Current.AddSymbolUpdateListener(new SymbolUpdatedHandler(OnUpdateSymbol));
            // Bottom bar events: Recalculated spreads the total amount over the rows,
            // PlaceAllRequested runs Place All, and ViewNextClicked moves the selection to the
            // next erroneous row.
            _submitPanel = new BasketGroupPanel
                           {
                               Dock = DockStyle.Bottom
                           };
            _submitPanel.Recalculated += OnRecalculateAmounts;
            _submitPanel.PlaceAllRequested += SubmitBasketOrders;
            _submitPanel.ViewNextClicked += OnViewNextClicked;
            PanelIcon = Localizer.GetIcon("resources.Panels.basketPanel.ico");
            InactiveImage = Localizer.GetImage("resources.Panels.basketPanel.ico");
            ActiveImage = Localizer.GetImage("resources.Panels.Inverse.basketPanel.png");
            SymbolLinkEnabled = true;
            isAccountLinkable = true;
            // jbInit creates _tradeList2. Everything below that reads the table relies on it
            // having run.
            jbInit();
            Name = global::Charting.Localization2.Translate("panel.basket");
            _searchBar = new OrderBasketList
                         {
                             PlaceAllVisible = true
                         };
            // Returns the table's orders in row order, skipping rows without an order, converted
            // to the stored form. It returns null instead of an empty list when the table does not
            // exist.
            _searchBar.GetBasketOrders = () =>
                                         {
                                             if (_tradeList2 == null)
                                             {
                                                 return null;
                                             }

                                             var orders = new List<BasketOrder2>();

                                             for (var i = 0; i < _tradeList2.Rows.Count; i++)
                                             {
                                                 var item = _tradeList2.Rows[i].Item as BasketOrderItem;
                                                 if (item != null && item.Order != null)
                                                 {
                                                     orders.Add(item.Order);
                                                 }
                                             }

                                             return orders.ConvertAll(BasketOrderStore.ToStored);
                                         };
            // Both bars trigger the same Place All routine, so the confirmation and the
            // running-thread check apply to either button.
            _searchBar.PlaceAllActiveOrders += SubmitBasketOrders;
            _searchBar.Dock = DockStyle.Top;
            Controls.Add(_searchBar);
            _searchBar.AddButtonClick += OnAddButtonClick;
            _searchBar.SelectedNameListChanged += LoadSelectedNameList;
            InitializeSearchControl(null, _searchBar);
            // The controller is created after the list bar. Its five events are hooked here and
            // unhooked in destroy before it is disposed.
            _basketService = new AccountPerformance.SavedOrderController(global::Charting.AppContext.Instance);
            _basketService.ConnectionStateChanged += OnPlacingStateChanged;
            _basketService.ErrorReported += OnStatusMessage;
            _basketService.BeforeSubmit += OnPreparingParameters;
            _basketService.OrderEdited += OnSavedOrderEdited;
            _basketService.OrderCreated += OnSavedOrderCreated;
            UpdatePanelName();
            // Columns 13 and 25 hold the per-row place and remove buttons (see OnAfterButtonItem).
            // They are excluded from hotkey handling and flagged as trader shortcuts.
            if (_tradeList2 != null)
            {
                _tradeList2.tableColumns[13].IsHotkeysAllowed = false;
                _tradeList2.tableColumns[25].IsHotkeysAllowed = false;
                _tradeList2.tableColumns[13].IsTradersShortcut = true;
                _tradeList2.tableColumns[25].IsTradersShortcut = true;
            }
        }

        protected override void OnConnectToCore()
        {
            // This order-history listener exists only while connected to the core, unlike the
            // constructor's listeners. It feeds refused-order messages into row comments.
            global::Charting.UserSession.Current.TradesInfo().AddOrderHistoryListener(new OrderHistoryHandler(OnOrderHistoryGet));
            base.OnConnectToCore();
        }

        protected override void OnDisconnectFromCore()
        {
            global::Charting.UserSession.Current.TradesInfo().RemoveOrderHistoryListener(new OrderHistoryHandler(OnOrderHistoryGet));
            base.OnDisconnectFromCore();
        }

        /// <summary>
        /// Only REFUSED events are handled. Every row whose order's OrderNumbers contains the
        /// refused number gets 'Error: &lt;message&gt;' as its comment; several rows can match, and
        /// all of them are updated. Nothing is refreshed here, so the text shows on the row's next
        /// update.
        /// </summary>
        private void OnOrderHistoryGet(TradeHistory.DataCache2 sender, OrderHistory orderHistory)
        {
            if (orderHistory.Event != LorbeVik.Cache.Orders.OrderExecutionType.REFUSED)
            {
                return;
            }

            foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
            {
                var item = row.Item as BasketOrderItem;
                if (item != null && item.Order.OrderNumbers().Contains(orderHistory.OrderNumber))
                {
                    item.Order.SetComment(global::Charting.Localization2.Translate("Error") + ": " + orderHistory.Message);
                }
            }
        }

        public override string PanelHeader => global::Charting.Localization2.Translate("panel.basket");

        private void OnPositionUpdated(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            UpdatePositions(position);
        }

        private void OnOrderUpdated(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
        {
            UpdatePositions(order);
        }

        /// <summary>
        /// The symbol string is not used. Any symbol update resets the table's rows, the same call
        /// LoadSelectedNameList makes before refilling them, and repopulates the list bar.
        /// </summary>
        private void OnUpdateSymbol(string s)
        {
            _tradeList2?.ResetRows();
            _searchBar?.Repopulate();
        }

        /// <summary>
        /// Null or empty names are ignored. populate runs first, and the list bar's selection is
        /// set only when it differs from the requested name.
        /// </summary>
        private void SetActiveNameList(string nameList)
        {
            if (!string.IsNullOrEmpty(nameList))
            {
                populate();
                if (_searchBar != null && _searchBar.SelectedListName != nameList)
                {
                    _searchBar.SelectedListName = nameList;
                }
            }
        }

        /// <summary>
        /// Handler for the list bar's SelectedNameListChanged: rebuilds the table from the stored
        /// list with the selected name. The table is reset before the name is checked, so an empty
        /// selection leaves the table empty. Any exception is logged and ends the rebuild, possibly
        /// with only part of the rows added.
        /// </summary>
        public void LoadSelectedNameList()
        {
            try
            {
                if (_tradeList2 != null && _searchBar != null)
                {
                    _tradeList2.ResetRows();
                    var value = _searchBar.SelectedListName;
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }

                    // A missing list (null) just gives an empty table.
                    var orders = BasketOrderStore.GetList(global::Charting.UserSession.Current, value);
                    var clonedOrders = new List<BasketOrder2>();
                    if (orders != null)
                    {
                        // A snapshot of the stored orders, so the loop below does not walk the
                        // store's own collection.
                        clonedOrders.AddRange(orders.ToArray());
                    }

                    for (var i = 0; i < clonedOrders.Count; i++)
                    {
                        // Each row gets a new BasketOrder2 built from the stored order's
                        // instrument and context, rather than the stored instance, so later cell
                        // edits act on the row's own object.
                        var clonedOrder = new BasketOrder2(clonedOrders[i].GetInstrument(), clonedOrders[i].GetContext());
                        if (clonedOrder.GetInstrument() != null)
                        {
                            // With a resolved instrument, the new order takes its description,
                            // drops its default instrument and restores its quantity. CopyTo runs
                            // after this setup, so any field it copies wins over the values set
                            // here.
                            clonedOrder.SetInstrumentDescription(clonedOrder.GetInstrument()?.InstrumentDescription);
                            clonedOrder.SetDefaultInstrument(null);
                            clonedOrder.RestoreQuantity();
                        }

                        clonedOrders[i].CopyTo(clonedOrder);
                        var item = new BasketOrderItem(clonedOrder, _app, _app.GetSettings());
                        AddItemRow(item);
                        // SetCellEditable returns without effect when the item has no Row, so this
                        // is harmless if AddItemRow declined the row at the workspace row limit.
                        UpdateLinkedEditable(item);
                    }

                    // Sorting runs once after all rows are added rather than per row.
                    _tradeList2.SortColumns();
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "BasketPanel::basketListCtrl_SelectedNameListChangedEvent");
            }
        }

        /// <summary>
        /// Links a session order or position back to its basket row. The comment must start with
        /// 'Basket' and, after Trim, equal a row's RequestTag, which Place All sets to 'Basket
        /// &lt;row index&gt;'. Example: the third row placed in a bulk run is tagged 'Basket 2', so
        /// a position whose comment is 'Basket 2 ' matches it. Only the first matching row is
        /// updated. Any exception, such as a null comment or an empty table, is swallowed.
        /// </summary>
        private void UpdatePositions(IOrderPosition position)
        {
            try
            {
                if (position.GetComment().StartsWith("Basket"))
                {
                    foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
                    {
                        var item = row.Item as BasketOrderItem;
                        if (item != null && item.Order.RequestTag == position.GetComment().Trim())
                        {
                            // The text reads '<position|order> <order number> <opened
                            // successfully>', with the first and last parts translated.
                            item.Order.SetComment((position is OrderTypes.Position2
                                                       ? global::Charting.Localization2.Translate("panel.BasketOrder.position")
                                                       : global::Charting.Localization2.Translate("panel.BasketOrder.order"))
                                                  + " "
                                                  + position.GetOrderNumber()
                                                  + " "
                                                  + global::Charting.Localization2.Translate("panel.BasketOrder.openedSucessfully"));
                            item.fireUpdate();
                            return;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on a worker thread with the list built in SubmitBasketOrders. The progress bar is
        /// advanced here only when SubmitOrders returns false or throws (an abort excepted); in the
        /// other case progress is driven through OnPlacingStateChanged. The thread field is cleared in all cases so the next
        /// Place All does not ask about a running request.
        /// </summary>
        private void SubmitOrdersInBackground(object obj)
        {
            try
            {
                var list = (List<BasketOrder2>) obj;
                // The stored form of the list is passed with true as the second argument and the
                // SAVED_ORDERS origin. A single-row placement from OnAfterButtonItem passes null
                // there instead.
                if (!_basketService.SubmitOrders(list.ConvertAll(BasketOrderStore.ToStored), true, global::Charting.ActiveTradeManager.PlacedFrom.SAVED_ORDERS))
                {
                    _submitPanel.UpdateProgress();
                }
            }
            catch (Exception ex)
            {
                // A ThreadAbortException comes from SubmitBasketOrders aborting this thread when
                // the user agrees to cancel. It is neither logged nor counted as progress.
                if (!(ex is ThreadAbortException))
                {
                    Utils.LogException(ex);
                    _submitPanel.UpdateProgress();
                }
            }
            finally
            {
                // The lock is taken on the list passed in. SubmitBasketOrders holds a lock on the
                // same list while it stores the started thread in _submitThread.
                lock (obj)
                {
                    _submitThread = null;
                }
            }
        }

        /// <summary>
        /// Selects the next row whose ValidationError is non-empty, wrapping around to the first
        /// one. The search starts after the selected row only if that row has an error itself;
        /// otherwise it starts at row 0. Example: rows 1 and 4 have errors; with row 1 selected it
        /// selects row 4, and with row 4 selected the forward scan finds nothing and the
        /// wrap-around picks row 1. With no errors the selection stays as it is.
        /// </summary>
        private void OnViewNextClicked(object sender, EventArgs e)
        {
            var index = 0;
            var selectedRows = _tradeList2.SelectedTableRows;
            if (selectedRows.Count > 0 && selectedRows[0].Item is BasketOrderItem selected && selected.Order != null &&
                !string.IsNullOrEmpty(selected.ValidationError))
            {
                // FindIndex returns -1 when the selected row is not found, so the +1 gives 0 and
                // the scan starts from the top.
                index = _tradeList2.Rows.FindIndex(row => row == _tradeList2.SelectedTableRows[0]) + 1;
            }

            for (; index < _tradeList2.Rows.Count; index++)
            {
                if (_tradeList2.Rows[index].Item is BasketOrderItem item && !string.IsNullOrEmpty(item.ValidationError))
                {
                    _tradeList2.ClearSelectedItems();
                    _tradeList2.SelectItem(_tradeList2.Rows[index]);
                    return;
                }
            }

            // The wrap-around pass also requires a non-null order, which the forward pass does not
            // check.
            foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
            {
                if (row.Item is BasketOrderItem item && item.Order != null && !string.IsNullOrEmpty(item.ValidationError))
                {
                    _tradeList2.ClearSelectedItems();
                    _tradeList2.SelectItem(row);
                    return;
                }
            }
        }

        /// <summary>
        /// Place All, reached from the bottom bar and the list bar. Only rows that are ticked
        /// (Order.IsSelected) and whose order has IsOrderAllowed set are sent. Any exception is
        /// logged, which can leave the column 13 flags and row comments partly updated.
        /// </summary>
        protected void SubmitBasketOrders()
        {
            try
            {
                if (_tradeList2 == null || _submitPanel == null || _tradeList2.Rows.Count == 0)
                {
                    return;
                }

                // When confirmation is required, anything other than Yes ends Place All without
                // changes.
                if (Utils.IsBasketConfirmationRequired() &&
                    AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("panel.BasketOrder.submitall"), global::Charting.ActiveTradeManager.GetProductName(),
                                                     MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, null, null, true, "",
                                                     OrderEntry2.MessageBoxOptions.None) != DialogResult.Yes)
                {
                    return;
                }

                // A previous submit is still running. Yes aborts it and carries on with a new
                // submit; No leaves it running and returns without placing anything.
                if (_submitThread != null &&
                    AdvancedMessageBox.ShowWithFocus("Previous request did not finished yet. Cancel it?", global::Charting.ActiveTradeManager.GetProductName(),
                                                     MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, null, null, true, "",
                                                     OrderEntry2.MessageBoxOptions.None) == DialogResult.Yes)
                {
                    try
                    {
                        _submitThread.Abort();
                        _submitThread = null;
                    }
                    catch
                    {
                    }
                }
                else if (_submitThread != null)
                {
                    return;
                }

                // Column 13 (the per-row place button) cells are flagged IsEnabled true while rows
                // are collected and false afterwards. In this table IsEnabled is written as the
                // inverse of editability, as in SetCellEditable.
                for (var i = 0; i < _tradeList2.Rows.Count; i++)
                {
                    _tradeList2.Rows[i].Cells[13, true].IsEnabled = true;
                }

                var submittingOrderList = new List<BasketOrder2>();
                for (var i = 0; i < _tradeList2.Rows.Count; i++)
                {
                    try
                    {
                        var item = _tradeList2.Rows[i].Item as BasketOrderItem;
                        if (item == null || item.Order == null || item.Row == null)
                        {
                            continue;
                        }

                        // IsOrderAllowed is computed while column 13 is styled in
                        // UpdateGridViewRow, so rows that were never styled keep the order's
                        // default value.
                        if (!item.Order.IsOrderAllowed)
                        {
                            continue;
                        }

                        // Every allowed row's RequestTag is reset, so an unticked row no longer
                        // matches comments from earlier runs. Ticked rows get a cleared comment
                        // and 'Basket <row index>' as the tag, with the index taken at submit
                        // time.
                        item.Order.RequestTag = null;
                        if (item.Order.IsSelected())
                        {
                            item.Order.SetComment("");
                            item.fireUpdate();
                            item.Order.RequestTag = "Basket " + i;
                            // Clears any single-row placement so that controller status events
                            // during the bulk run are not written into that row.
                            _placingItem = null;
                            submittingOrderList.Add(item.Order);
                        }
                    }
                    catch
                    {
                    }
                }

                for (var i = 0; i < _tradeList2.Rows.Count; i++)
                {
                    _tradeList2.Rows[i].Cells[13, true].IsEnabled = false;
                }

                // Pushes the fireUpdate calls above to the table before the worker starts.
                _tradeList2.ProcessUpdates();

                if (submittingOrderList.Count > 0)
                {
                    // UpdateTotal disables both Place All buttons while the bottom bar reports
                    // IsProcessing.
                    _submitPanel.BeginProcessing(1);
                    lock (submittingOrderList)
                    {
                        _submitThread = ThreadPool2.StartThread(new WaitCallback(SubmitOrdersInBackground), submittingOrderList);
                    }
                }
                else
                {
                    // Nothing was ticked and allowed: an error dialog is shown and no thread is
                    // started.
                    AdvancedMessageBox.ShowErrorDialog(global::Charting.Localization2.Translate("panel.BasketOrder.NoSelected"), global::Charting.ActiveTradeManager.GetProductName());
                }
            }
            catch (Exception exc)
            {
                Utils.LogException(exc);
            }
        }

        /// <summary>
        /// Handler for the bottom bar's Recalculated: spreads BasketTotal over the ticked rows and
        /// sets both quantity and max quantity; unticked rows are left unchanged. In UnitArg mode
        /// each order gets total × base quantity with no limit checks: a total of 3 and a base of
        /// 0.5 give 1.5. In any other mode the total is split in proportion to the base quantities,
        /// then clamped and rounded to the lot limits.
        /// </summary>
        private void OnRecalculateAmounts(object sender, EventArgs e)
        {
            // 1 is only the fallback when there is no bottom bar.
            var totalAmount = 1M;
            if (_submitPanel != null)
            {
                totalAmount = _submitPanel.BasketTotal;
            }

            var panel = _submitPanel;
            // Exceptions in the UnitArg branch are swallowed, and the remaining rows in that pass
            // are left unchanged.
            if (panel != null && panel.Mode == RecalcMode.UnitArg)
            {
                try
                {
                    foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
                    {
                        var item = row.Item as BasketOrderItem;
                        if (item != null && item.Order.IsSelected())
                        {
                            item.Order.SetQuantity((double) totalAmount * item.Order.GetBaseQuantity());
                            item.Order.SetMaxQuantity((double) totalAmount * item.Order.GetBaseQuantity());
                            item.fireUpdate();
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Sum of the ticked rows' base quantities. The factor is total / sum. Example: a
                // total of 10 with bases 2 and 3 gives sum 5 and factor 2, so the quantities
                // become 4 and 6 before the limits apply.
                decimal sumAmount = 0;
                foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
                {
                    var item = row.Item as BasketOrderItem;
                    if (item != null && item.Order.IsSelected())
                    {
                        sumAmount += (decimal) item.Order.GetBaseQuantity();
                    }
                }

                // If every ticked base is 0, or nothing is ticked, the sum becomes 1 so the
                // division cannot fail.
                if (sumAmount == 0)
                {
                    sumAmount = 1;
                }

                sumAmount = totalAmount / sumAmount;
                foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
                {
                    var item = row.Item as BasketOrderItem;
                    if (item != null && item.Order.IsSelected())
                    {
                        var account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(item.Order.GetAccountName());

                        var lot = (decimal) global::Trading.Orders.LotLimits.GetMinOrderLots(item.Order.GetInstrument(), account, item.Order.ProductType);
                        var size = (decimal) global::Trading.Orders.LotLimits.GetMaxOrderLots(item.Order.GetInstrument(), account, item.Order.ProductType);
                        var amountLot = (decimal) item.Order.GetBaseQuantity() * sumAmount;

                        // The amount is clamped to [minimum order lots, maximum order lots] for
                        // the order's account and product type, then rounded. With a non-zero
                        // minimum the rounding unit is the minimum lot; otherwise it is the lot
                        // step.
                        if (amountLot < lot)
                        {
                            amountLot = lot;
                        }

                        if (amountLot > size)
                        {
                            amountLot = size;
                        }

                        // Example: a minimum of 0.1 lots and a computed 4.37 are passed to
                        // AdvancedNumeric.RoundTo with 0.1. Rounding happens after the clamp, so
                        // the result depends on RoundTo's rounding direction.
                        if (lot != 0)
                        {
                            amountLot = AdvancedNumeric.RoundTo(amountLot, lot);
                        }
                        else
                        {
                            var step = (decimal) global::Trading.Orders.LotLimits.GetLotStepDouble(item.Order.GetInstrument(), item.Order.ProductType, account);
                            amountLot = AdvancedNumeric.RoundTo(amountLot, step);
                        }

                        item.Order.SetQuantity((double) amountLot);
                        item.Order.SetMaxQuantity((double) amountLot);
                        item.fireUpdate();
                    }
                }
            }

            // The list bar is refreshed and the table's pending updates pushed after either mode.
            _searchBar.RefreshList();
            _tradeList2.ProcessUpdates();
        }

        /// <summary>
        /// Gives the bottom bar the smallest minimum order size and the smallest lot step across
        /// rows with an order and instrument, both converted from lots to units by the instrument's
        /// lot size. Example: row A has min 0.01 lots, step 0.01 and lot size 100000, giving 1000
        /// and 1000; row B has min 1, step 1 and lot size 100, giving 100 and 100; the bar gets 100
        /// and 100. Called after row additions, removals and account or instrument edits.
        /// </summary>
        private void UpdateMaximalAmount()
        {
            try
            {
                if (_tradeList2 == null)
                {
                    return;
                }

                decimal minLot = 0, minStep = 0;
                bool first = true;
                for (var i = 0; i < _tradeList2.Rows.Count; i++)
                {
                    var item = _tradeList2.Rows[i].Item as BasketOrderItem;
                    if (item == null || item.Order == null || item.Order.GetInstrument() == null)
                    {
                        continue;
                    }

                    var instrument = item.Order.GetInstrument();
                    var account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(item.Order.GetAccountName());

                    // Minimum lots and step come from the account found by the order's account
                    // name. An unknown account passes null to LotLimits.
                    var lot = (decimal) global::Trading.Orders.LotLimits.GetMinOrderLots(instrument, account, item.Order.ProductType);
                    var step = (decimal) global::Trading.Orders.LotLimits.GetLotStepDouble(instrument, item.Order.ProductType, account);
                    lot *= (decimal) instrument.LotSize;
                    step *= (decimal) instrument.LotSize;

                    // The first row with an order and instrument initialises the minimums.
                    if (first)
                    {
                        first = false;
                        minLot = lot;
                        minStep = step;
                    }
                    else
                    {
                        if (lot < minLot)
                        {
                            minLot = lot;
                        }

                        if (step < minStep)
                        {
                            minStep = step;
                        }
                    }
                }

                // Nothing is sent when no row qualified, or when either minimum is 0. A minimum
                // below 1 unit is raised to 1, so a 0.5-unit minimum becomes 1 while the step
                // stays as it is.
                if (minLot != 0 && minStep != 0)
                {
                    if (minLot < 1)
                    {
                        minLot = 1;
                    }

                    _submitPanel.ApplyTotalAmount(minLot, minStep);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Refreshes each row whose order is the same instance as basketOrder (reference equality)
        /// and rebuilds all of that row's column styles (-1 means all columns).
        /// </summary>
        private void OnServiceOrderUpdated(BasketOrder2 basketOrder)
        {
            try
            {
                if (_tradeList2 != null)
                {
                    for (var i = 0; i < _tradeList2.Rows.Count; i++)
                    {
                        var item = _tradeList2.Rows[i].Item as BasketOrderItem;
                        if (item != null && item.Row != null && item.Order == basketOrder)
                        {
                            item.Row.updateItem(item);
                            UpdateGridViewRow(-1, _tradeList2.Rows[i]);
                        }
                    }

                    _tradeList2.ProcessUpdates();
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Handler for the controller's BeforeSubmit. Only a single-row placement shows the
        /// 'preparing parameters' text; during Place All _placingItem is null and nothing is
        /// written.
        /// </summary>
        private void OnPreparingParameters()
        {
            if (_placingItem != null && _placingItem.Order != null && _placingItem.Row != null)
            {
                _placingItem.Order.SetComment(global::Charting.Localization2.Translate("panel.BasketOrder.preparingParams"));
                _placingItem.Row.updateItem(_placingItem);
            }
        }

        /// <summary>
        /// Handler for the controller's ErrorReported. The text becomes the placing row's comment;
        /// during Place All there is no placing row, so reported errors are not written to any row
        /// here.
        /// </summary>
        private void OnStatusMessage(string s)
        {
            if (_placingItem != null)
            {
                _placingItem.Order.SetComment(s);
                _placingItem.fireUpdate();
            }
        }

        private void OnPlacingStateChanged(bool block)
        {
            // This handler can be called off the UI thread, so it re-posts itself through the
            // bottom bar's BeginInvoke and returns.
            if (_submitPanel.InvokeRequired)
            {
                _submitPanel.BeginInvoke(new Action<bool>(OnPlacingStateChanged), block);
                return;
            }

            // true marks the single placing row as 'placing order'; false ends the single
            // placement by clearing _placingItem.
            if (_placingItem != null)
            {
                if (block)
                {
                    _placingItem.Order.SetComment(global::Charting.Localization2.Translate("panel.BasketOrder.placingOrder"));
                    _placingItem.fireUpdate();
                }
                else
                {
                    _placingItem = null;
                }
            }

            // _placingItem is cleared just before this check, so every call with false advances
            // the bottom bar's progress, for single-row and bulk runs alike.
            if (!block && _placingItem == null)
            {
                _submitPanel.UpdateProgress();
            }
        }

        /// <summary>The order dialog edited the row's order (a saved-order copy of it): its values go into the row's order.</summary>
        private void OnSavedOrderEdited(OrderTypes.BasketOrder editedOrder)
        {
            // _editedOrder is set only while EditSelectedOrder's EditBasketOrder call runs, so an
            // OrderEdited arriving after that call returns is ignored. FromStored receives the
            // row's order as its third argument, and OnServiceOrderUpdated then refreshes the rows
            // holding the returned instance.
            if (_editedOrder != null)
                OnServiceOrderUpdated(BasketOrderStore.FromStored(editedOrder, _app, _editedOrder));
        }

        /// <summary>The order dialog made a new order: it becomes a row.</summary>
        private void OnSavedOrderCreated(OrderTypes.BasketOrder createdOrder)
        {
            OnCreateBasketOrder(BasketOrderStore.FromStored(createdOrder, _app));
        }

        /// <summary>
        /// Adds a row for a non-null order and refreshes the list bar. It is used for
        /// dialog-created orders and by AddBasketOrderFromItem, and null is ignored. Exceptions are
        /// logged.
        /// </summary>
        private void OnCreateBasketOrder(BasketOrder2 basketOrder)
        {
            try
            {
                if (basketOrder != null)
                {
                    AddBasketOrderToTable(basketOrder);
                    _searchBar.RefreshList();
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "BasketPanel::OnCrateBasketOrder");
            }
        }

        public override void jbInit()
        {
            // Each menu item's Tag is its translation key; preparePopup looks the items up with
            // these same keys to enable or disable them.
            _addSymbol = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.BasketOrder.menu.AddBasket"))
                         {
                             Tag = "panel.BasketOrder.menu.AddBasket"
                         };
            _addSymbol.Click += OnAddButtonClick;
            PopupMenu.Items.Add(_addSymbol);
            _editSymbol = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.BasketOrder.menu.EditOrder"))
                          {
                              Tag = "panel.BasketOrder.menu.EditOrder"
                          };
            _editSymbol.Click += EditSelectedOrder;
            PopupMenu.Items.Add(_editSymbol);
            _importOrders = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.BasketOrder.menu.ImportOrdersItem"))
                            {
                                Tag = "panel.BasketOrder.menu.ImportOrdersItem"
                            };
            _importOrders.Click += ImportOrders;
            PopupMenu.Items.Add(_importOrders);
            _removeSymbol = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.BasketOrder.menu.RemoveBasket"))
                            {
                                Tag = "panel.BasketOrder.menu.RemoveBasket"
                            };
            _removeSymbol.Click += removeSymbol;
            PopupMenu.Items.Add(_removeSymbol);
            _removeAllSymbols = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.BasketOrder.menu.RemoveAllBasket"))
                                {
                                    Tag = "panel.BasketOrder.menu.RemoveAllBasket"
                                };
            _removeAllSymbols.Click += removeAllSymbol;
            PopupMenu.Items.Add(_removeAllSymbols);
            PopupMenu.Items.Add(new ToolStripSeparator());
            // The List Manager item has no Tag and no Click handler; preparePopup fills its
            // sub-items from the list bar.
            _listManager = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.BasketOrder.menu.ListManager"));
            PopupMenu.Items.Add(_listManager);
            PopupMenu.Items.Add(new ToolStripSeparator());
            // The base popup entries are added after the basket items and separators, so the
            // basket commands come first in the menu.
            BuildPopupMenu(true);
            _tradeList2 = new QuickTable();
            // Binds the table's columns to BasketOrderItem through an item with no order, app or
            // settings.
            _tradeList2.BindTable(new BasketOrderItem(null, null, null), this);
            _tradeList2.PopupMenu = PopupMenu;
            _tradeList2.AllowMultiSelect = true;
            _tradeList2.AllowCellEdit = true;
            _tradeList2.ShowTotals = false;
            _tradeList2.KeyDown += OnTableKeyDown;
            // Column 2 (instrument) gets a filter extension, and columns 30 and 32 get list
            // extensions. Column 29 is hidden when the localizer hides its key.
            _tradeList2.tableColumns[2].Extension = new ColumnFilter(false);
            _tradeList2.tableColumns[29].Hidden = Localizer.IsHidden(_tradeList2.tableColumns[29].Key);
            _tradeList2.tableColumns[30].Extension = new ColumnList();
            _tradeList2.tableColumns[32].Extension = new ColumnList();
            _tradeList2.tableColumns[5].Extension = new QuickTableControls.CellStyle();
            Controls.Add(_tradeList2);
            SetSizeLimited(794, 350);
            PositionOnOwner();
            _tradeList2.Dock = DockStyle.Fill;
            _tradeList2.BringToFront();
            ProcessHotkeysMenu();
            // DisplayIndex values set the on-screen column order without changing column indices,
            // which the code uses throughout. The remove (25) and place (13) buttons get 100 and
            // 101, so they sit at the far right with place last; SortColumns then applies the
            // order.
            _tradeList2.tableColumns[17].DisplayIndex = 7;
            _tradeList2.tableColumns[7].DisplayIndex = 8;
            _tradeList2.tableColumns[8].DisplayIndex = 9;
            _tradeList2.tableColumns[22].DisplayIndex = 10;
            _tradeList2.tableColumns[9].DisplayIndex = 11;
            _tradeList2.tableColumns[23].DisplayIndex = 12;
            _tradeList2.tableColumns[10].DisplayIndex = 13;
            _tradeList2.tableColumns[11].DisplayIndex = 14;
            _tradeList2.tableColumns[14].DisplayIndex = 15;
            _tradeList2.tableColumns[15].DisplayIndex = 16;
            _tradeList2.tableColumns[26].DisplayIndex = 17;
            _tradeList2.tableColumns[16].DisplayIndex = 18;
            _tradeList2.tableColumns[27].DisplayIndex = 19;
            _tradeList2.tableColumns[19].DisplayIndex = 20;
            _tradeList2.tableColumns[24].DisplayIndex = 21;
            _tradeList2.tableColumns[20].DisplayIndex = 22;
            _tradeList2.tableColumns[21].DisplayIndex = 23;
            _tradeList2.tableColumns[12].DisplayIndex = 24;
            _tradeList2.tableColumns[18].DisplayIndex = 25;
            _tradeList2.tableColumns[25].DisplayIndex = 100;
            _tradeList2.tableColumns[13].DisplayIndex = 101;
            _tradeList2.SortColumns();
            // These four handlers are unhooked in destroy, and AmountText is set to null there.
            _tradeList2.AfterEditItem += new QuickTable.AfterEditHandler(list2_AfterEditItem);
            _tradeList2.AfterButtonItem += new QuickTable.AfterButtonHandler(OnAfterButtonItem);
            _tradeList2.AmountText = new QuickTable.AmountTextHandler(SetAmountText);
            _tradeList2.PreviewKeyDown += HandleCopyPaste;
            HelpTopic = "basketPanel.helpIndex";
        }

        /// <summary>
        /// Appends a 'basketListElement' named 'BasketOrders' to the base settings, with each row's
        /// order XML as children. Orders whose ToXml returns null are left out. On any exception it
        /// logs the error and returns fresh base settings without the basket list, so the whole
        /// list is missing from that save.
        /// </summary>
        public override XmlElement XmlSettings
        {
            get
            {
                try
                {
                    var basketList = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("basketListElement");
                    basketList.SetAttribute("Name", "BasketOrders");
                    for (var i = 0; i < _tradeList2.Rows.Count; i++)
                    {
                        var item = _tradeList2.Rows[i].Item as BasketOrderItem;
                        if (item != null)
                        {
                            var orderElement = item.Order.ToXml();
                            if (orderElement != null)
                            {
                                basketList.AppendChild(orderElement);
                            }
                        }
                    }

                    var settings = base.XmlSettings;
                    settings.AppendChild(basketList);
                    return settings;
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "BasketPanel::XmlSettings(get)");
                }

                return base.XmlSettings;
            }
            // A null value is ignored. Otherwise the base settings are applied and all rows are
            // removed before loading, so rows are never duplicated. Only children named
            // 'basketListElement' are read.
            set
            {
                try
                {
                    if (value == null)
                    {
                        return;
                    }

                    base.XmlSettings = value;
                    RemoveAllRows();
                    foreach (XmlNode node in value.ChildNodes)
                    {
                        if (node.Name != "basketListElement")
                        {
                            continue;
                        }

                        var children = node.ChildNodes;
                        // -1 means no row limit. If the saved orders exceed the limit, none of
                        // them are loaded and an info message is shown: with a limit of 50 and 60
                        // saved orders the table stays empty.
                        var rowLimit = TalnoNor.Workspaces.WorkspaceManager.GetThrottleLimit(ToString(), Utils.ThrottlingControlType.ROWS);
                        if (rowLimit == -1 || children.Count <= rowLimit)
                        {
                            foreach (object child in children)
                            {
                                // Each child is cast to XmlElement, so a non-element child throws
                                // and ends the load through the catch below. Orders FromXml cannot
                                // build (null) are skipped.
                                var order = BasketOrder2.FromXml((XmlElement) child);
                                if (order != null)
                                {
                                    AddBasketOrderToTable(order);
                                }
                            }

                            continue;
                        }

                        AdvancedMessageBox.ShowErrorOnUiThread(
                                                               Localizer.GetString("error.Throtling.Rows", new[] {Utils.GetPanelTitle("BASKETPANEL")}, null),
                                                               "Info");
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "BasketPanel::XmlSettings(set)");
                }
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in the constructor and jbInit, disposes and sets to null
        /// the two bars and the controller, then disposes the row items. Afterwards any member that
        /// uses _searchBar, _submitPanel or _basketService without a null check would fail. The
        /// order-history listener is removed in OnDisconnectFromCore instead.
        /// </summary>
        public override void destroy()
        {
            if (_app != null)
            {
                global::Charting.UserSession.Current.Manager.RemoveOrderListener(new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>(OnOrderUpdated));
                global::Charting.UserSession.Current.Manager.RemovePositionListener(new AccountChangedHandler(OnPositionUpdated));
                global::Charting.UserSession.Current.Manager.RemovePositionClosedListener(new AccountChangedHandler(OnPositionUpdated));
                global::Charting.UserSession.Current.RemoveSymbolUpdateListener(new SymbolUpdatedHandler(OnUpdateSymbol));
            }

            if (_tradeList2 != null)
            {
                _tradeList2.KeyDown -= OnTableKeyDown;
                _tradeList2.AfterEditItem -= new QuickTable.AfterEditHandler(list2_AfterEditItem);
                _tradeList2.AfterButtonItem -= new QuickTable.AfterButtonHandler(OnAfterButtonItem);
                _tradeList2.PreviewKeyDown -= HandleCopyPaste;
                _tradeList2.AmountText = null;
            }

            if (_searchBar != null)
            {
                _searchBar.SelectedNameListChanged -= LoadSelectedNameList;
                _searchBar.AddButtonClick -= OnAddButtonClick;
                _searchBar.Dispose();
                _searchBar = null;
            }

            if (_submitPanel != null)
            {
                _submitPanel.Recalculated -= OnRecalculateAmounts;
                _submitPanel.PlaceAllRequested -= SubmitBasketOrders;
                _submitPanel.ViewNextClicked -= OnViewNextClicked;
                _submitPanel.Dispose();
                _submitPanel = null;
            }

            if (_basketService != null)
            {
                _basketService.ConnectionStateChanged -= OnPlacingStateChanged;
                _basketService.ErrorReported -= OnStatusMessage;
                _basketService.BeforeSubmit -= OnPreparingParameters;
                _basketService.OrderEdited -= OnSavedOrderEdited;
                _basketService.OrderCreated -= OnSavedOrderCreated;
                _basketService.Dispose();
                _basketService = null;
            }

            _listManager?.DropDownItems?.Clear();
            if (_addSymbol != null)
            {
                _addSymbol.Click -= OnAddButtonClick;
                _addSymbol = null;
            }

            if (_editSymbol != null)
            {
                _editSymbol.Click -= EditSelectedOrder;
                _editSymbol = null;
            }

            if (_removeSymbol != null)
            {
                _removeSymbol.Click -= removeSymbol;
                _removeSymbol = null;
            }

            if (_removeAllSymbols != null)
            {
                _removeAllSymbols.Click -= removeAllSymbol;
                _removeAllSymbols = null;
            }

            // Clearing _placingItem keeps a late controller event from writing into a disposed
            // row.
            _placingItem = null;
            // Disposes each row item but leaves the rows in the table.
            removeAllSymbols();
            base.destroy();
        }

        /// <summary>
        /// _populated is false while this runs. The list bar and the controller's dialog are
        /// repopulated only when the panel mode is Loaded. The early return comes before the try,
        /// so its finally does not run and _populated stays false, which keeps RecalculateTotal
        /// from refreshing the list bar.
        /// </summary>
        public override void populate()
        {
            base.populate();
            _populated = false;
            if (m_panelMode != PanelState.Loaded)
            {
                return;
            }

            try
            {
                _searchBar.Repopulate();
                _basketService?.PopulateDialog();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "BasketPanel::populate");
            }
            finally
            {
                _populated = true;
            }
        }

        /// <summary>
        /// Sets whether the price (6), stop price (17), price mode (22) and price offset (23) cells
        /// can be edited, by order type. Types not listed here leave these cells as they are.
        /// UpdateGridViewRow calls this after its column loop, so these rules replace the loop's
        /// flags for the four columns. Exceptions are logged.
        /// </summary>
        protected virtual void UpdateLinkedEditable(BasketOrderItem item)
        {
            try
            {
                if (item == null || item.Order == null)
                {
                    return;
                }

                var order = item.Order;
                var orderType = order.GetOrderType();
                if (orderType == 10031)
                {
                    // Type 10031: all four cells are locked.
                    SetCellEditable(item, 6, false);
                    SetCellEditable(item, 17, false);
                    SetCellEditable(item, 22, false);
                    SetCellEditable(item, 23, false);
                }
                else if (OrderExecutionHelper.IsLimitOrderType(orderType))
                {
                    // Limit types: the price is editable only in the first price mode, the stop
                    // price never, the price mode always, and the offset only in the other modes.
                    // Switching the mode swaps which of price and offset can be edited.
                    SetCellEditable(item, 6, order.GetPriceMode() == order.PriceModes[0]);
                    SetCellEditable(item, 17, false);
                    SetCellEditable(item, 22, true);
                    SetCellEditable(item, 23, order.GetPriceMode() != order.PriceModes[0]);
                }
                else if (orderType == 10073)
                {
                    // Type 10073: the same rule as limit types, except that the stop price takes
                    // the price's place.
                    SetCellEditable(item, 6, false);
                    SetCellEditable(item, 17, order.GetPriceMode() == order.PriceModes[0]);
                    SetCellEditable(item, 22, true);
                    SetCellEditable(item, 23, order.GetPriceMode() != order.PriceModes[0]);
                }
                else if (orderType == 10033 || orderType == 10076 || orderType == 10060)
                {
                    // Types 10033, 10076 and 10060: price and stop price are editable; price mode
                    // and offset are locked.
                    SetCellEditable(item, 6, true);
                    SetCellEditable(item, 17, true);
                    SetCellEditable(item, 22, false);
                    SetCellEditable(item, 23, false);
                }
                else if (orderType == 10034)
                {
                    // Type 10034: only the stop price is editable.
                    SetCellEditable(item, 6, false);
                    SetCellEditable(item, 17, true);
                    SetCellEditable(item, 22, false);
                    SetCellEditable(item, 23, false);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Both Place All buttons are enabled only when some order is placeable and no submit is in
        /// progress. The error highlights are then rebuilt, so this must run after the rows'
        /// ValidationError values change.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();
            _basketService?.UpdateDialogTotal();
            if (_submitPanel != null)
            {
                _submitPanel.PlaceAllButton.Enabled = !_noPlaceableOrders && !_submitPanel.IsProcessing;
            }

            if (_searchBar != null && _submitPanel != null)
            {
                _searchBar.PlaceAllEnabled = !_noPlaceableOrders && !_submitPanel.IsProcessing;
            }

            UpdateErrorHighlights();
        }

        public override void UpdateGraphics()
        {
            base.UpdateGraphics();
            _basketService.UpdateDialogGraphics();
        }

        /// <summary>
        /// Paints the cells that a row's validation error points at, by searching the error text
        /// for translated messages, and sets the bottom bar's error text. Here 'selected' means
        /// ticked (Order.IsSelected), except for selectedError, which comes from the table's
        /// highlighted rows. Rows without an error, or not ticked, have all error-prone columns
        /// cleared.
        /// </summary>
        private void UpdateErrorHighlights()
        {
            // An empty table clears the text early, but execution continues, and the end of the
            // method sets the text again (null when there are no errors).
            if (_tradeList2.Rows.Count == 0)
            {
                _submitPanel.ErrorText = null;
            }

            // Error text of the first highlighted row that has an order. It may be empty, in which
            // case the summary below is used.
            string selectedError = null;
            foreach (QuickTableControls.TableRow row in _tradeList2.SelectedTableRows)
            {
                if (row.Item is BasketOrderItem selected && selected.Order != null)
                {
                    selectedError = selected.ValidationError;
                    break;
                }
            }

            // Counts only ticked rows whose error reaches the final cell choice. Rows that stop at
            // the cash or quantity checks below are painted but not counted.
            var errorCount = 0;
            foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
            {
                if (!(row.Item is BasketOrderItem item) || item.Order == null)
                {
                    continue;
                }

                var error = item.ValidationError;
                if (string.IsNullOrEmpty(error) || !item.Order.IsSelected())
                {
                    // Clears account (1), instrument (2), price (6), stop price (17), quantity
                    // (10), the SL/TP columns (30 to 33) and column 41.
                    ClearCellErrors(row, 1, 2, 6, 17, 10, 30, 31, 32, 33, 41);
                    continue;
                }

                // Account, instrument and price are cleared first, so only the cell chosen for the
                // current message stays painted.
                ClearCellErrors(row, 1, 2, 6);
                bool quantityValid;
                // Cash orders: the quantity is treated as valid. A cash-forbidden message (any of
                // three texts) paints column 41 and ends this row's checks without counting it.
                if (item.Order.GetCash().HasValue)
                {
                    quantityValid = true;
                    if (error.Contains(global::Trading.Orders.LotLimits.GetCashForbiddenText()) ||
                        error.Contains(global::Charting.Localization2.Translate("general.trading.cashIsForbidden")) ||
                        error.Contains(global::Charting.Localization2.Translate("general.trading.cashIsForbiddenForOrderType")))
                    {
                        SetCellError(row, 41, error);
                        continue;
                    }

                    ClearCellErrors(row, 41);
                }
                else
                {
                    // Non-cash orders: the quantity is invalid when the message mentions above
                    // maximum, below minimum or a wrong lot multiple. Column 10 is then painted
                    // and the row is not counted.
                    var notMoreMax = !error.Contains(global::Charting.Localization2.Translate("general.trading.qtyMoreMaxQty"));
                    var notLessMin = !error.Contains(global::Charting.Localization2.Translate("general.trading.qtyLessMinQty"));
                    var stepValid = !error.Contains(global::Trading.Orders.LotLimits.WrongAmountMultiplicity);
                    quantityValid = notMoreMax && notLessMin && stepValid;
                }

                if (!quantityValid)
                {
                    SetCellError(row, 10, error);
                    continue;
                }

                ClearCellErrors(row, 10);
                // Stop-loss messages: a price relative to the open price paints column 30; a
                // session ban paints both 30 and 32; any other message clears both.
                if (error.Contains(global::Charting.Localization2.Translate("general.trading.slMoreOpenPrice")) ||
                    error.Contains(global::Charting.Localization2.Translate("general.trading.slLessOpenPrice")))
                {
                    SetCellError(row, 30, error);
                }
                else if (error.Contains(global::Charting.Localization2.Translate("general.trading.Stop.NotAllowed.ByTradingSession")))
                {
                    SetCellError(row, 30, error);
                    SetCellError(row, 32, error);
                }
                else
                {
                    ClearCellErrors(row, 30);
                    ClearCellErrors(row, 32);
                }

                // Take-profit messages use the same rules on columns 31 and 33.
                if (error.Contains(global::Charting.Localization2.Translate("general.trading.tpLessOpenPrice")) ||
                    error.Contains(global::Charting.Localization2.Translate("general.trading.tpMoreOpenPrice")))
                {
                    SetCellError(row, 31, error);
                }
                else if (error.Contains(global::Charting.Localization2.Translate("general.trading.Limit.NotAllowed.ByTradingSession")))
                {
                    SetCellError(row, 31, error);
                    SetCellError(row, 33, error);
                }
                else
                {
                    ClearCellErrors(row, 31);
                    ClearCellErrors(row, 33);
                }

                var orderType = item.Order.GetOrderType();
                // Unknown symbol and unknown account are matched by exact equality, unlike the
                // Contains checks above. Otherwise the order type picks the cell.
                if (error == global::Charting.Localization2.Translate("general.trading.Symbol is unknown."))
                {
                    SetCellError(row, 2, error);
                }
                else if (error == global::Charting.Localization2.Translate("general.trading.Account is unknown."))
                {
                    SetCellError(row, 1, error);
                }
                else if (orderType == 10033)
                {
                    // For types 10033, 10073 and 10034 the whole message is shown on the stop
                    // price cell (17).
                    SetCellError(row, 17, error);
                }
                else if (orderType == 10073 || orderType == 10034)
                {
                    SetCellError(row, 17, error);
                }
                else if (orderType == 10076)
                {
                    // Type 10076 can mark the price cell, the stop price cell or both, depending
                    // on which bid/ask message appears. The cleared cell keeps any earlier error
                    // off.
                    if (error.Contains(global::Charting.Localization2.Translate("general.trading.limitSellMoreBid")) ||
                        error.Contains(global::Charting.Localization2.Translate("general.trading.limitBuyLessAsk")))
                    {
                        SetCellError(row, 6, error);
                    }
                    else
                    {
                        ClearCellErrors(row, 6);
                    }

                    if (error.Contains(global::Charting.Localization2.Translate("general.trading.stopBuyMoreAsk")) ||
                        error.Contains(global::Charting.Localization2.Translate("general.trading.stopSellLessBid")))
                    {
                        SetCellError(row, 17, error);
                    }
                    else
                    {
                        ClearCellErrors(row, 17);
                    }
                }
                else
                {
                    // Any other order type puts the message on the price cell (6).
                    SetCellError(row, 6, error);
                }

                errorCount++;
            }

            // With a selected erroneous row, its text is shown, and the button reads "Next" only
            // when there is another error to move to.
            if (!string.IsNullOrEmpty(selectedError))
            {
                _submitPanel.ErrorText = selectedError;
                _submitPanel.ViewNextText = errorCount > 1
                                                ? global::Charting.Localization2.Translate("panel.basketPanel.Next")
                                                : global::Charting.Localization2.Translate("panel.basketPanel.View");
                _tradeList2.RequestRepaint();
                return;
            }

            // Without a highlighted erroneous row, the bar shows a count summary, or nothing when
            // the count is 0, and the button reads 'View'.
            if (errorCount > 0)
            {
                _submitPanel.ErrorText = string.Format(Localizer.GetString("SavedOrders.Errors", new[] {errorCount.ToString()}, null));
            }
            else
            {
                _submitPanel.ErrorText = null;
            }

            _submitPanel.ViewNextText = global::Charting.Localization2.Translate("panel.basketPanel.View");
            _tradeList2.RequestRepaint();
        }

        /// <summary>
        /// The tooltip is more than display: UpdateStopsEditable reads a non-null tooltip on
        /// columns 30 to 33 as an error flag and keeps those cells editable.
        /// </summary>
        private void SetCellError(QuickTableControls.TableRow row, int columnIndex, string errorText)
        {
            row.Cells[columnIndex, true].backBrush = (SolidBrush)AppContext2.Instance.ThemeColors.Brushes.ErrorBackBrush();
            row.Cells[columnIndex, true].TooltipText = errorText;
        }

        /// <summary>
        /// Removes the error brush and tooltip from each given column.
        /// </summary>
        private void ClearCellErrors(QuickTableControls.TableRow row, params int[] columnIndexes)
        {
            foreach (var columnIndex in columnIndexes)
            {
                row.Cells[columnIndex, true].backBrush = null;
                // Column 2 keeps its tooltip, because it holds the instrument description set by
                // UpdateInstrumentToolTip.
                if (columnIndex != 2)
                {
                    row.Cells[columnIndex, true].TooltipText = null;
                }
            }
        }

        /// <summary>
        /// Within the workspace row limit (-1 = none), each order's state is refreshed and its
        /// instrument looked up again by description in the current instrument cache. An instrument
        /// no longer in the cache leaves the order with whatever FindInstrument returns. Over the
        /// limit, the table is reset and an info message shown. Then the controller's dialog is
        /// reinitialised, totals are recalculated, and column 34 (product type) is shown only when
        /// Utils.ShowProductTypes is set.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            var rowLimit = TalnoNor.Workspaces.WorkspaceManager.GetThrottleLimit(ToString(), Utils.ThrottlingControlType.ROWS);
            if (rowLimit == -1 || _tradeList2.RowCount <= rowLimit)
            {
                foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
                {
                    var item = row.Item as BasketOrderItem;
                    if (item != null && item.Order != null)
                    {
                        item.Order.RefreshState();
                        if (item.Order.GetInstrument() != null)
                        {
                            var instruments = global::Charting.UserSession.Current.GetInstrumentCache();
                            item.Order.SetInstrument(instruments.FindInstrument(item.Order.GetInstrument()?.InstrumentDescription));
                        }
                    }
                }
            }
            else
            {
                _tradeList2.ResetRows();
                AdvancedMessageBox.ShowErrorOnUiThread(
                                                       Localizer.GetString("error.Throtling.Rows", new[] {Utils.GetPanelTitle("BASKETPANEL")}, null),
                                                       "Info");
            }

            _basketService?.ReinitializeDialog();
            RecalculateTotal();
            if (_tradeList2 != null)
            {
                _tradeList2.tableColumns[34].Hidden = !Utils.ShowProductTypes;
                _tradeList2.RebuildColumnMenu();
                _tradeList2.RequestRepaint();
            }
        }

        /// <summary>
        /// Besides totals, this decides whether the table differs from the list bar's selected
        /// saved list, recomputes _noPlaceableOrders and restyles the stop columns when the offset
        /// mode has changed. It does nothing else while the panel is initialising or closing.
        /// Exceptions are logged.
        /// </summary>
        public override void RecalculateTotal()
        {
            try
            {
                _basketService?.RecalculateDialogTotal();
                if (_tradeList2 == null || _tradeList2.Rows == null || IsInitializing || IsClosing)
                {
                    return;
                }

                _tradeList2.UpdateAggregates();
                // Changed means different counts, or some stored order with no IsSameAs match
                // among the rows. Duplicates are not counted: stored [A, B] against rows [A, A] is
                // a change, but stored [A, A] against rows [A, B] is not, since every stored order
                // finds a match.
                var listChanged = false;
                var listName = _searchBar.SelectedListName;
                if (!string.IsNullOrEmpty(listName))
                {
                    var savedOrders = BasketOrderStore.GetList(global::Charting.UserSession.Current, listName);
                    if (savedOrders != null)
                    {
                        var currentOrders = new List<BasketOrder2>();
                        for (var i = 0; i < _tradeList2.Rows.Count; i++)
                        {
                            var item = _tradeList2.Rows[i].Item as BasketOrderItem;
                            if (item != null && item.Order != null)
                            {
                                currentOrders.Add(item.Order);
                            }
                        }

                        if (savedOrders.Count == currentOrders.Count)
                        {
                            for (var i = 0; i < savedOrders.Count; i++)
                            {
                                var found = false;
                                for (var k = 0; k < currentOrders.Count; k++)
                                {
                                    if (savedOrders[i].IsSameAs(currentOrders[k]))
                                    {
                                        found = true;
                                    }
                                }

                                if (!found)
                                {
                                    listChanged = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            listChanged = true;
                        }
                    }
                }
                else
                {
                    // With no list selected, any row at all counts as a change.
                    listChanged = _tradeList2.Rows.Count > 0;
                }

                // The list bar is refreshed only on a change and only once populate has finished.
                if (listChanged && _populated)
                {
                    _searchBar?.RefreshList();
                }

                _noPlaceableOrders = true;
                var stopsModeChanged = _useOffsetStops != Utils.GetSltpOffsetMode();
                for (var i = 0; i < _tradeList2.Rows.Count; i++)
                {
                    var item = _tradeList2.Rows[i].Item as BasketOrderItem;
                    if (item != null && item.Order != null)
                    {
                        // Restyling column 13 recomputes IsOrderAllowed, which is read just below,
                        // so these calls must come before the check. Column 5 (order type) is
                        // restyled as well.
                        UpdateGridViewRow(13, item.Row);
                        UpdateGridViewRow(5, item.Row);
                        // After an offset mode change, the absolute SL/TP columns (30, 31, 38) and
                        // the offset columns (32, 33, 39) swap editability, so all six are
                        // restyled.
                        if (stopsModeChanged)
                        {
                            UpdateGridViewRow(30, item.Row);
                            UpdateGridViewRow(38, item.Row);
                            UpdateGridViewRow(31, item.Row);
                            UpdateGridViewRow(32, item.Row);
                            UpdateGridViewRow(39, item.Row);
                            UpdateGridViewRow(33, item.Row);
                        }

                        if (item.Order.IsOrderAllowed)
                        {
                            _noPlaceableOrders = false;
                        }
                    }
                }

                // The new mode is stored after the loop, so every row is restyled in the same
                // pass.
                if (stopsModeChanged)
                {
                    _useOffsetStops = Utils.GetSltpOffsetMode();
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "BasketPanel::UpdateGraphics");
            }
        }

        /// <summary>
        /// Stores the linked instrument and, when it is found, puts it on every row with an order,
        /// ticked or not. When the name is not found, orders keep their instrument but are still
        /// refreshed and recalculated. The lot minimums are then recomputed, and the list bar
        /// refreshed if any row was touched.
        /// </summary>
        public override void SymbolLinking_In(InstrumentDescription newName, ApplicationPanelBase app = null)
        {
            base.SymbolLinking_In(newName, app);
            _linkedInstrument = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(newName);
            if (_tradeList2 != null)
            {
                var data = new object[_tradeList2.Rows.Count];
                for (var i = 0; i < _tradeList2.Rows.Count; i++)
                {
                    data[i] = _tradeList2.Rows[i].Item;
                }

                var items = new List<BasketOrderItem>();
                for (var i = 0; i < data.Length; i++)
                {
                    // Each row item is cast directly to BasketOrderItem.
                    var item = (BasketOrderItem) data[i];
                    if (item.Order != null)
                    {
                        items.Add(item);
                    }
                }

                for (var i = 0; i < items.Count; i++)
                {
                    var instrument = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(newName);
                    if (instrument != null)
                    {
                        items[i].Order.SetInstrumentDescription(instrument.InstrumentDescription);
                    }

                    items[i].fireUpdate();
                    items[i].Order.Recalculate();
                }

                UpdateMaximalAmount();
                if (items.Count > 0)
                {
                    _searchBar.RefreshList();
                }
            }
        }

        public override global::Trading.Orders.IInstrument GetLinkingSymbol()
        {
            return _linkedInstrument;
        }

        /// <summary>
        /// Filters the table to the linked accounts (filter built for column 1, the account
        /// column). A null condition list is applied too, while an empty one leaves the current
        /// filter in place. Exceptions are logged.
        /// </summary>
        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            base.AccountLinking_In(accounts, app);
            try
            {
                var conditions = BuildAccountFilters(accounts, 1);
                if (conditions == null || conditions.Count > 0)
                {
                    _tradeList2.ApplyFilter(conditions, false, true);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Delete removes the highlighted rows, as the Remove menu item does.
        /// </summary>
        private void OnTableKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                removeSymbol(null, null);
            }
        }

        public override string ToString()
        {
            return "BASKETPANEL";
        }

        /// <summary>
        /// Disposes each highlighted item and removes its row by ItemId, then recomputes the lot
        /// minimums. The list bar is refreshed before the rows go, not after.
        /// </summary>
        public virtual void removeSymbol(object sender, EventArgs e)
        {
            if (_tradeList2 != null)
            {
                _searchBar.RefreshList();
                ArrayList selected = _tradeList2.SelectedRows;
                for (var i = 0; i < selected.Count; i++)
                {
                    var item = (BasketOrderItem) selected[i];
                    item.Dispose();
                    _tradeList2.RemoveRow(item.ItemId);
                }

                UpdateMaximalAmount();
            }
        }

        /// <summary>
        /// Remove needs a highlighted row, Remove All needs any rows, and Edit needs exactly one
        /// highlighted row. The List Manager's drop-down is rebuilt from the list bar's current
        /// items each time the menu opens.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();
            var menuItem = GetMenuCommandById("panel.BasketOrder.menu.RemoveBasket");
            if (menuItem != null)
            {
                menuItem.Enabled = _tradeList2.SelectedRows.Count > 0;
            }

            menuItem = GetMenuCommandById("panel.BasketOrder.menu.RemoveAllBasket");
            if (menuItem != null)
            {
                menuItem.Enabled = _tradeList2.Rows.Count > 0;
            }

            menuItem = GetMenuCommandById("panel.BasketOrder.menu.EditOrder");
            if (menuItem != null)
            {
                menuItem.Enabled = _tradeList2.SelectedRows.Count == 1;
            }

            if (_listManager != null && _searchBar != null)
            {
                _listManager.DropDownItems.Clear();
                _listManager.DropDownItems.AddRange(_searchBar.DropDownItems.ToArray());
            }
        }

        /// <summary>
        /// Refreshes the list bar, removes every row and recomputes the lot minimums. Exceptions
        /// are swallowed.
        /// </summary>
        public virtual void removeAllSymbol(object sender, EventArgs e)
        {
            try
            {
                if (_tradeList2 != null)
                {
                    _searchBar.RefreshList();
                    RemoveAllRows();
                    UpdateMaximalAmount();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Item references are copied out first, because removing rows changes Rows during the
        /// loop. Each item is disposed before its row is removed.
        /// </summary>
        private void RemoveAllRows()
        {
            var data = new object[_tradeList2.Rows.Count];
            for (var i = 0; i < _tradeList2.Rows.Count; i++)
            {
                data[i] = _tradeList2.Rows[i].Item;
            }

            for (var i = 0; i < data.Length; i++)
            {
                var item = (BasketOrderItem) data[i];
                if (item != null)
                {
                    item.Dispose();
                    _tradeList2.RemoveRow(item.ItemId);
                }
                else
                {
                    _tradeList2.RemoveRow(((ITableItem) data[i]).ItemId);
                }
            }
        }

        /// <summary>
        /// Lets the user pick instruments and adds one row per pick through addSymbol. An empty
        /// pick does nothing.
        /// </summary>
        public virtual void AddSymbol(object sender, EventArgs e)
        {
            var symbols = AdvancedSymbolLookupDropDownForm.SelectInstruments(SymbolLookupSource.Create(InstrumentSortType.ByName, null), this, true,
                                                                             null, false, true, SymbolLookupMode.Default);
            if (symbols.Count == 0)
            {
                return;
            }

            foreach (var symbol in symbols)
            {
                addSymbol(symbol);
            }
        }

        /// <summary>
        /// A symbol the cache cannot resolve is skipped. The new order gets the panel's current
        /// account.
        /// </summary>
        public virtual void addSymbol(InstrumentDescription symbol)
        {
            var instrument = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(symbol);
            if (instrument != null)
            {
                var order = new BasketOrder2(instrument, Core);
                order.SetAccountName(GetAccount().ToString());
                var item = new BasketOrderItem(order, _app, _app.GetSettings());
                AddItemRow(item);
                UpdateMaximalAmount();
            }
        }

        /// <summary>
        /// Wraps a non-null order in a new item, adds its row and recomputes the lot minimums; null
        /// is ignored and exceptions are logged. The row itself may be dropped by AddItemRow at the
        /// workspace row limit.
        /// </summary>
        protected virtual void AddBasketOrderToTable(BasketOrder2 basketOrder)
        {
            try
            {
                if (basketOrder == null)
                {
                    return;
                }

                var item = new BasketOrderItem(basketOrder, _app, _app.GetSettings());
                AddItemRow(item);
                UpdateMaximalAmount();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// The list bar's parameterless event and the menu's Click both open the controller's
        /// create dialog. The new order comes back through OrderCreated.
        /// </summary>
        private void OnAddButtonClick()
        {
            OnAddButtonClick(this, EventArgs.Empty);
        }

        private void OnAddButtonClick(object sender, EventArgs e)
        {
            _basketService.CreateBasketOrder();
        }

        /// <summary>
        /// Opens the controller's edit dialog for the first highlighted row's order only.
        /// _editedOrder is set for exactly the duration of EditBasketOrder, which lets
        /// OnSavedOrderEdited find the target row. The lot minimums and the list bar are refreshed
        /// afterwards.
        /// </summary>
        public void EditSelectedOrder(object sender, EventArgs e)
        {
            if (_tradeList2 != null)
            {
                ArrayList rows = _tradeList2.SelectedRows;
                var orders = new List<BasketOrder2>();

                for (var i = 0; i < rows.Count; i++)
                {
                    var item = (BasketOrderItem) rows[i];
                    if (item.Order != null)
                    {
                        orders.Add(item.Order);
                    }
                }

                if (orders.Count > 0)
                {
                    var order = orders[0];
                    _editedOrder = order;
                    _basketService.EditBasketOrder(BasketOrderStore.ToStored(order));
                    _editedOrder = null;
                    UpdateMaximalAmount();
                    _searchBar.RefreshList();
                }
            }
        }

        /// <summary>
        /// The import dialog's items are not used as rows: only their orders are taken, each
        /// wrapped in a new row item. Exceptions are logged, and orders already added stay.
        /// </summary>
        public void ImportOrders(object sender, EventArgs e)
        {
            try
            {
                foreach (var item in TableImportForm<BasketOrderItem>.ShowImportDialog(new BasketOrderImporter()))
                {
                    AddBasketOrderToTable(item.Order);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        private void UpdateGridViewRow(QuickTableControls.TableRow row)
        {
            UpdateGridViewRow(-1, row);
        }

        /// <summary>
        /// Rebuilds the style and locked flag of one column, or of every column when indexColumn is
        /// negative or out of range. It then re-applies the price, stop, SL/TP and trailing rules
        /// and the side colour; these later calls replace the loop's flags for their columns. Rows
        /// without a BasketOrderItem or order are ignored.
        /// </summary>
        private void UpdateGridViewRow(int indexColumn, QuickTableControls.TableRow row)
        {
            try
            {
                if (_tradeList2 == null || row == null || !(row.Item is BasketOrderItem))
                {
                    return;
                }

                var order = ((BasketOrderItem) row.Item).Order;
                if (order == null)
                {
                    return;
                }

                // account is null until column 13 is handled, which looks it up. In a full pass
                // column 29, handled later, gets the order's account for its lot step and
                // decimals, while column 10, handled earlier, gets null. Single-column refreshes
                // of 10 or 29 pass null.
                Account account = null;
                int cellFrom = 0, cellTo = _tradeList2.tableColumns.Count - 1;
                if (indexColumn >= 0 && indexColumn < _tradeList2.tableColumns.Count)
                {
                    cellFrom = cellTo = indexColumn;
                }

                // strItems is shared between cases and is overwritten by each case that uses it.
                string[] strItems = null;
                for (var i = cellFrom; i <= cellTo; i++)
                {
                    CellStyle style = null;
                    var enabled = true;
                    switch (i)
                    {
                        // Column 0 is the tick box that list2_AfterEditItem writes into
                        // Order.SetSelected.
                        case 0:
                            style = new CellStyle {Kind = 4};
                            break;
                        // Account combo filled from the filtered accounts. Typing is not allowed,
                        // and the cell is locked in read-only mode.
                        case 1:
                            var accounts = global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(true, true, false);
                            strItems = new string[accounts.Count];
                            for (var l = 0; l < accounts.Count; l++)
                            {
                                strItems[l] = accounts[l].ToString();
                            }

                            style = new CellStyle
                                    {
                                        Format = 57,
                                        AllowTyping = false,
                                        Invariant = false,
                                        AutoSize = false,
                                        Items = new List<string>(strItems)
                                    };
                            enabled = !Utils.IsReadOnlyMode;
                            break;
                        case 2:
                            style = new CellStyle {Format = 55};
                            UpdateInstrumentToolTip(row.Item as BasketOrderItem);
                            break;
                        // Side combo with the names of operations 10000 and 10001.
                        // list2_AfterEditItem also maps a third name (10002), which
                        // UpdateSideColor colours like 10001.
                        case 3:
                            style = new CellStyle {Format = 27};
                            strItems = new[]
                                       {
                                           global::Charting.Localization2.Translate("general.trading." + global::Charting.ActiveTradeManager.GetOperationName(10000)),
                                           global::Charting.Localization2.Translate("general.trading." + global::Charting.ActiveTradeManager.GetOperationName(10001))
                                       };
                            style.Items = new List<string>(strItems);
                            break;
                        // Base quantity, used by OnRecalculateAmounts: 0 to 1e9 with two decimals.
                        case 4:
                            style = new CellStyle
                                    {
                                        Format = 1,
                                        Maximum = 1000000000.0M,
                                        Minimum = 0.0M,
                                        DecimalPlaces = 2,
                                        Increment = 0.01M
                                    };
                            break;
                        // Order type combo. A PreIpoInstrument offers only type 10031; any other
                        // instrument offers the types allowed for the order's account and
                        // instrument. An exception is logged and leaves the style as created,
                        // possibly without items.
                        case 5:
                            try
                            {
                                style = new CellStyle {Format = 27};
                                if (order.GetInstrument() is PreIpoInstrument)
                                {
                                    strItems = OrderTypeText.GetNames(new[] {10031});
                                    style.Items = new List<string>(strItems);
                                }
                                else
                                {
                                    if (order.GetInstrument() != null && ((CachedInstrument) order.GetInstrument()).DataCache != null)
                                    {
                                        ((CachedInstrument) order.GetInstrument()).DataCache.RouteCache.FindRouteByName(order.GetInstrument().RouteName);
                                    }

                                    var types = TradeHistory.TradeAllowance.GetAllowedOrderTypes(order.GetAccount(), order.GetInstrument(), false, true,
                                                                                            OrderEntryPanelKind.Default);
                                    var names = new List<string>();
                                    for (var k = 0; k < types.Count; k++)
                                    {
                                        names.Add(OrderTypes.OrderTypeMapper.GetOrderTypeName(types[k], null));
                                    }

                                    strItems = names.ToArray();
                                    if (strItems != null)
                                    {
                                        style.Items = new List<string>(strItems);
                                    }
                                    else
                                    {
                                        style.Items = new List<string>();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Utils.LogException(ex);
                            }

                            break;
                        case 6:
                            style = new CellStyle
                                    {
                                        Format = 1,
                                        Maximum = 1000000000.0M,
                                        Minimum = 0.0M
                                    };
                            // The instrument's price format gives decimals and step unless the
                            // type is 10070 or there is no instrument, in which case the panel
                            // defaults apply. Type 10034 gets no value formatter.
                            if (order.GetInstrument() != null && order.GetOrderType() != 10070)
                            {
                                var instrument = order.GetInstrument();
                                Utils.GetPriceFormat(instrument, out var decimals, out var step, order.GetOrderType() == 10034,
                                                     order.GetStrikePrice(), instrument.ExpDate.Month, instrument.ExpDate.Year,
                                                     instrument.ExpDate.Day, (double) order.GetUnderlyingPrice(), order.GetOptionType(), null);
                                style.DecimalPlaces = decimals;
                                style.Increment = step;
                                style.ValueFormatter = order.GetOrderType() != 10034
                                                           ? ComboBoxHelper.CreatePriceFormatter(instrument, style.Maximum)
                                                           : null;
                            }
                            else
                            {
                                style.DecimalPlaces = BasketPanelDefaults.Decimals;
                                style.Increment = 0.0000001M;
                                style.ValueFormatter = null;
                            }

                            // Same editability rule as UpdateLinkedEditable: locked for 10031,
                            // editable in the first price mode for limit types and 10073, editable
                            // for 10033, 10076 and 10060.
                            enabled = true;
                            if (order.GetOrderType() == 10031)
                            {
                                enabled = false;
                            }
                            else if (OrderExecutionHelper.IsLimitOrderType(order.GetOrderType()) || order.GetOrderType() == 10073)
                            {
                                enabled = order.GetPriceMode() == order.PriceModes[0];
                            }
                            else if (order.GetOrderType() == 10033 || order.GetOrderType() == 10076 || order.GetOrderType() == 10060)
                            {
                                enabled = true;
                            }

                            break;
                        // Quantity column. Cash orders get no style, and the cell ends up locked.
                        // Otherwise its range runs from the minimum to the maximum order lots.
                        // When quantities are shown in units, all of min, max and step are
                        // multiplied by the lot size: min 0.01, max 50 and step 0.01 with lot size
                        // 100000 become 1000, 5000000 and 1000.
                        case 10:
                            if (!order.GetCash().HasValue)
                            {
                                style = new CellStyle
                                        {
                                            Format = 1,
                                            Maximum = 1000000000.0M,
                                            Minimum = 0M
                                        };
                                if (order.GetInstrument() != null)
                                {
                                    var calculateInSum = global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
                                    style.DecimalPlaces = global::Trading.Orders.LotLimits.GetRoundedLotAmount(order.GetInstrument(), calculateInSum, order.ProductType, account);
                                    style.Increment = (decimal) global::Trading.Orders.LotLimits.GetLotStepDouble(order.GetInstrument(), order.ProductType, account);
                                    var orderAccount = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(order.GetAccountName());
                                    var instrumentLot = (decimal) global::Trading.Orders.LotLimits.GetMinOrderLots(order.GetInstrument(), orderAccount, order.ProductType);
                                    var instrumentSize = (decimal) global::Trading.Orders.LotLimits.GetMaxOrderLots(order.GetInstrument(), orderAccount, order.ProductType);
                                    if (!global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
                                    {
                                        instrumentLot *= (decimal) order.GetInstrument().LotSize;
                                        instrumentSize *= (decimal) order.GetInstrument().LotSize;
                                        style.Increment *= (decimal) order.GetInstrument().LotSize;
                                    }

                                    style.Minimum = instrumentLot;
                                    style.Maximum = instrumentSize;
                                }
                            }

                            break;
                        // Time-in-force combo built from the TIFs that apply to this order. If the
                        // order's current TIF is not among them and the list is not empty, the
                        // order is switched to the first one, so styling this column can change
                        // the order.
                        case 11:
                            style = new CellStyle {Format = 27};
                            if (order != null)
                            {
                                var tifs = BasketOrderItem.GetApplicableTifs(order);
                                var tifFound = false;
                                var currentTif = order.GetTif();
                                var names = new string[tifs.Count];
                                for (var k = 0; k < tifs.Count; k++)
                                {
                                    names[k] = global::Charting.Localization2.Translate("property." + global::Charting.ActiveTradeManager.GetTifName(tifs[k]));
                                    if (currentTif == tifs[k])
                                    {
                                        tifFound = true;
                                    }
                                }

                                strItems = names;
                                style.Items = new List<string>(strItems);
                                if (!tifFound && tifs.Count > 0)
                                {
                                    order.SetTif(tifs[0]);
                                }
                            }
                            else
                            {
                                style.Items = new List<string>();
                            }

                            break;
                        // Place button. This is where IsOrderAllowed is set: true only when the
                        // order's account is known and TradeAllowance allows this instrument,
                        // type, product type and TIF. Place All and RecalculateTotal read the
                        // flag.
                        case 13:
                            style = new CellStyle
                                    {
                                        Format = 174,
                                        Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_place_default.png", App.Runtime.ScaleMode.Default),
                                        HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_place_hover.png", App.Runtime.ScaleMode.Default)
                                    };
                            var orderAllowed = false;
                            account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(order.GetAccountName());
                            if (account != null)
                            {
                                var filter = new AccountFilter(new List<Account> {account}, order.GetInstrument(), order.GetOrderType(),
                                                               order.ProductType);
                                filter.SetTif(order.GetTif());
                                orderAllowed = TradeHistory.TradeAllowance.Evaluate(filter).IsAllowed;
                            }

                            order.IsOrderAllowed = orderAllowed;
                            enabled = orderAllowed;
                            break;
                        // Trailing tick box, editable only while the order is trailing.
                        // UpdateTrailingStopEnabled later sets this cell again from permissions
                        // and the stop settings.
                        case 16:
                            style = new CellStyle {Kind = 4};
                            enabled = order.IsTrailingStop();
                            break;
                        // Stop price: decimals, step and formatter come from the instrument, as
                        // for the price column, with 5 decimals and a 0.0001 step when there is no
                        // instrument.
                        case 17:
                            style = new CellStyle
                                    {
                                        Format = 1,
                                        Minimum = 0.0M,
                                        Maximum = 1000000000.0M
                                    };
                            if (order.GetInstrument() != null)
                            {
                                var instrument = order.GetInstrument();
                                Utils.GetPriceFormat(instrument, out var decimals, out var step, order.GetOrderType() == 10034,
                                                     order.GetStrikePrice(), instrument.ExpDate.Month, instrument.ExpDate.Year,
                                                     instrument.ExpDate.Day, (double) order.GetUnderlyingPrice(), order.GetOptionType(), null);
                                style.DecimalPlaces = decimals;
                                style.Increment = step;
                                style.ValueFormatter = order.GetOrderType() != 10034
                                                           ? ComboBoxHelper.CreatePriceFormatter(instrument, style.Maximum)
                                                           : null;
                            }
                            else
                            {
                                style.DecimalPlaces = 5;
                                style.Increment = 0.0001M;
                                style.ValueFormatter = null;
                            }

                            break;
                        // In tick offset mode the instrument's price step is both increment and
                        // minimum; otherwise the cell takes integers from 0 to 9999999. The first
                        // Format assignment is replaced in either branch.
                        case 18:
                            style = new CellStyle();
                            style.Format = Utils.OffsetMode != OffsetModeView.Ticks ? 1 : 0;
                            if (Utils.OffsetMode == OffsetModeView.Ticks)
                            {
                                style.Format = 1;
                                Utils.GetPriceFormat(order.GetInstrument(), out var decimals, out var step, true, -1d, -1, -1, -1, -1d, -1, null);
                                style.Increment = step;
                                style.Minimum = step;
                                style.Maximum = 9999999M;
                                style.DecimalPlaces = decimals;
                            }
                            else
                            {
                                style.Format = 0;
                                style.Increment = 1M;
                                style.Minimum = 0M;
                                style.Maximum = 9999999M;
                            }

                            break;
                        // Columns 19 to 21 are locked combos holding one empty entry.
                        case 19:
                        case 20:
                        case 21:
                            style = new CellStyle {Format = 27};
                            strItems = new[]
                                       {
                                           ""
                                       };
                            enabled = false;
                            style.Items = new List<string>(strItems);
                            break;
                        // Price mode combo listing the modes whose property keys are not hidden.
                        // It is locked without an instrument and for types 10031, 10033, 10076,
                        // 10060 and 10034.
                        case 22:
                            style = new CellStyle {Format = 27};
                            if (order.GetInstrument() != null)
                            {
                                var values = new List<string>();
                                for (var k = 0; k < order.PriceModes.Length; k++)
                                {
                                    var key = "property." + order.PriceModes[k];
                                    if (!Localizer.IsHidden(key))
                                    {
                                        values.Add(global::Charting.Localization2.Translate(key));
                                    }
                                }

                                strItems = values.ToArray();
                                var orderType = order.GetOrderType();
                                if (orderType == 10031 || orderType == 10033 || orderType == 10076 || orderType == 10060 || orderType == 10034)
                                {
                                    enabled = false;
                                }
                            }
                            else
                            {
                                strItems = new[]
                                           {
                                               string.Empty
                                           };
                                enabled = false;
                            }

                            style.Items = new List<string>(strItems);
                            break;
                        // For the types that lock the price mode, no style is made and the cell
                        // ends up locked. Otherwise the offset may be negative and uses the
                        // instrument's price step.
                        case 23:
                            var type23 = order.GetOrderType();
                            if (type23 == 10031 || type23 == 10033 || type23 == 10076 || type23 == 10060 || type23 == 10034)
                            {
                                enabled = false;
                            }
                            else
                            {
                                Utils.GetPriceFormat(order.GetInstrument(), out var decimals, out var step, true, -1d, -1, -1, -1, -1d, -1, null);
                                style = new CellStyle
                                        {
                                            Format = 1,
                                            Minimum = -1000000000.0M,
                                            Maximum = 1000000000.0M,
                                            Increment = step,
                                            DecimalPlaces = decimals
                                        };
                            }

                            break;
                        case 24:
                            style = new CellStyle {Format = 27};
                            enabled = false;
                            break;
                        // Remove button, always editable. Its icons are loaded as in ThemeChanged.
                        case 25:
                            style = new CellStyle
                                    {
                                        Format = 174,
                                        Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false),
                                        HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false)
                                    };
                            enabled = true;
                            break;
                        // Max quantity column: from 10% of the current quantity, rounded up to the
                        // lot step, to the full quantity. Example: a quantity of 2.5 and a step of
                        // 0.1 give min ceil(0.25 / 0.1) × 0.1 = 0.3 and max 2.5, both multiplied
                        // by the lot size in unit mode.
                        case 29:
                            style = new CellStyle
                                    {
                                        Format = 1,
                                        Maximum = 1000000000.0M,
                                        Minimum = 0M
                                    };
                            if (order.GetInstrument() != null)
                            {
                                var calculateInSum = global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
                                style.DecimalPlaces = global::Trading.Orders.LotLimits.GetRoundedLotAmount(order.GetInstrument(), calculateInSum, order.ProductType, account);
                                style.Increment = (decimal) global::Trading.Orders.LotLimits.GetLotStepDouble(order.GetInstrument(), order.ProductType, account);
                                var minQuantity = Math.Ceiling((decimal) order.GetQuantity() * 0.1M / style.Increment) * style.Increment;
                                var maxQuantity = (decimal) order.GetQuantity();
                                if (!global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
                                {
                                    minQuantity *= (decimal) order.GetInstrument().LotSize;
                                    maxQuantity *= (decimal) order.GetInstrument().LotSize;
                                    style.Increment *= (decimal) order.GetInstrument().LotSize;
                                }

                                style.Minimum = minQuantity;
                                style.Maximum = maxQuantity;
                            }

                            break;
                        // Absolute SL price (30), TP price (31) and SL limit price (38). The range
                        // comes from the instrument, and the cells are editable only when SL/TP
                        // offset mode is off.
                        case 30:
                        case 31:
                        case 38:
                            style = new CellStyle
                                    {
                                        Format = 1,
                                        Minimum = 0.0M
                                    };
                            if (order.GetInstrument() != null)
                            {
                                var range = PriceCalculator.GetPriceRange(order.GetInstrument());
                                style.DecimalPlaces = range.DecimalPlaces;
                                style.Increment = range.RoundValue;
                                style.Maximum = range.Maximum;
                            }
                            else
                            {
                                style.DecimalPlaces = 5;
                                style.Increment = 0.0001M;
                                style.Maximum = 1000000000.0M;
                            }

                            enabled = !Utils.GetSltpOffsetMode();
                            break;
                        // SL offset (32), TP offset (33) and SL limit offset (39); only column 39
                        // may go negative. The range follows the SL mode (32, 39) or the TP mode
                        // (33), falling back to the instrument's default mode. These cells are
                        // editable only in offset mode, so exactly one of the absolute and offset
                        // sets is open.
                        case 32:
                        case 33:
                        case 39:
                            style = new CellStyle
                                    {
                                        Format = 1,
                                        Minimum = i == 39 ? decimal.MinValue : 0.0M
                                    };
                            if (order.GetInstrument() != null)
                            {
                                var defaultMode = PriceCalculator.GetDefaultMode(order.GetInstrument());
                                OffsetModeView offsetMode;
                                if (i != 33)
                                {
                                    offsetMode = PriceCalculator.GetSlMode(order.GetInstrument(), order.StopsSettings).GetValueOrDefault(defaultMode);
                                }
                                else
                                {
                                    offsetMode = PriceCalculator.GetTpMode(order.GetInstrument(), order.StopsSettings).GetValueOrDefault(defaultMode);
                                }

                                var range = PriceCalculator.CalculateRange(new PriceRangeRequest(order.GetInstrument(), offsetMode, null, null, null));
                                style.DecimalPlaces = range.DecimalPlaces;
                                style.Increment = range.RoundValue;
                                style.Maximum = range.Maximum;
                            }
                            else
                            {
                                style.DecimalPlaces = 0;
                                style.Increment = 0M;
                                style.Maximum = 9999999M;
                            }

                            enabled = Utils.GetSltpOffsetMode();
                            break;
                        // Product type combo of the order's product types. The style and the
                        // locked flag are written here and again after the switch, with the same
                        // values.
                        case 34:
                            style = new CellStyle
                                    {
                                        Format = 27,
                                        ItemObjects = new List<object>()
                                    };
                            foreach (ProductType productType in order.GetProductTypes())
                            {
                                style.ItemObjects.Add(new Utils.ComboItem(CachedInstrument.GetProductTypeName(order.GetInstrument(), productType),
                                                                          productType));
                            }

                            row.Cells[34, true].Style = style;
                            row.Cells[34, true].IsEnabled = false;
                            break;
                        // Leverage combo, built only when leverages exist. Without them the style
                        // stays null and the cell is locked.
                        case 40:
                            var leverages = RiskPlan.GetLeverages(order.GetAccount(), order.GetInstrument(), order.ProductType, true);
                            if (leverages.Any())
                            {
                                style = new CellStyle
                                        {
                                            Format = 27,
                                            ItemObjects = new List<object>()
                                        };
                                foreach (var leverage in leverages)
                                {
                                    style.ItemObjects.Add(new Utils.ComboItem(
                                                                              string.Format(global::Charting.Localization2.Translate("controls.LeverageListControl.LeverageFormat"),
                                                                                            leverage), leverage));
                                }

                                row.Cells[40, true].Style = style;
                                row.Cells[40, true].IsEnabled = false;
                            }

                            break;
                        // Cash column, styled only for cash orders. Decimals, increment and
                        // minimum come from the account's default asset when there is one.
                        case 41:
                            if (order.GetCash().HasValue)
                            {
                                style = new CellStyle {Format = 1};
                                var asset = order.GetAccount()?.assetBalanceDefault?.Asset;
                                if (asset != null)
                                {
                                    var step = (decimal) asset.MinChange;
                                    style.DecimalPlaces = asset.Point;
                                    style.Increment = step;
                                    style.Minimum = step;
                                }
                            }

                            break;
                    }

                    // IsEnabled receives the negation of editability: a cell is flagged when it
                    // must not be edited or has no style. Example: an allowed order's place button
                    // has enabled true, so IsEnabled is false.
                    row.Cells[i, true].IsEnabled = !enabled || style == null;
                    row.Cells[i, true].Style = style;
                }

                // These run after the loop so their rules win for the cells they touch.
                UpdateLinkedEditable((BasketOrderItem) row.Item);
                UpdateStopsEditable((BasketOrderItem) row.Item);
                UpdateTrailingStopEnabled((BasketOrderItem) row.Item, false);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

            // This runs outside the try, so the side colour is set even when the styling above
            // threw.
            UpdateSideColor(row);
        }

        /// <summary>
        /// Colours column 3 by the order's side: side 10000 gets the theme's up colour, 10001 and
        /// 10002 the down colour, and any other value no colour.
        /// </summary>
        private void UpdateSideColor(QuickTableControls.TableRow row)
        {
            if (row == null || !(row.Item is BasketOrderItem))
            {
                return;
            }

            var side = ((BasketOrderItem) row.Item).Order.GetSide();
            switch (side)
            {
                case 10000:
                    row.Cells[3, true].HighlightColor = AppContext2.Instance.ThemeColors.Colors.TableValueUpForeColor;
                    break;

                case 10001:
                case 10002:
                    row.Cells[3, true].HighlightColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
                    break;

                default:
                    row.Cells[3, true].HighlightColor = Color.Empty;
                    break;
            }
        }

        /// <summary>
        /// Despite the name, the cell's IsEnabled flag is set to the negation of isEditable,
        /// matching UpdateGridViewRow. Indexes beyond the row's cell count are ignored. Every call
        /// also recolours the side cell. Exceptions are logged.
        /// </summary>
        protected void SetCellEditable(ITableItem item, int index, bool isEditable)
        {
            try
            {
                var basketOrderItem = item as BasketOrderItem;
                if (_tradeList2 == null || basketOrderItem == null || basketOrderItem.Row == null)
                {
                    return;
                }

                var row = basketOrderItem.Row;
                if (row != null && row.Cells.Count > index)
                {
                    row.Cells[index, true].IsEnabled = !isEditable;
                }

                UpdateSideColor(row);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Disposes every BasketOrderItem but removes no rows. destroy uses it after the bars and
        /// controller are gone.
        /// </summary>
        public virtual void removeAllSymbols()
        {
            var items = new ArrayList();
            if (_tradeList2 != null)
            {
                foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
                {
                    if (row.Item is BasketOrderItem)
                    {
                        items.Add(row.Item);
                    }
                }

                foreach (object item in items)
                {
                    ((BasketOrderItem) item).Dispose();
                }
            }
        }

        /// <summary>
        /// Instrument of the first highlighted row. It is null when nothing is highlighted or when
        /// anything throws.
        /// </summary>
        public override global::Trading.Orders.IInstrument getInstrument()
        {
            try
            {
                if (_tradeList2.SelectedRows.Count > 0)
                {
                    return ((BasketOrderItem) _tradeList2.SelectedRows[0]).Order.GetInstrument();
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// SL/TP cells can be edited when the account's rules allow FUNCTION_SLTP and the
        /// instrument allows SL or TP respectively. A cell already holding an error tooltip stays
        /// editable, so the user can correct it. The stop-limit cells (38, 39) also need
        /// Utils.UseStopLimitOrders and are not kept open by errors. An unknown account or missing
        /// rules locks everything except the erroneous cells.
        /// </summary>
        private void UpdateStopsEditable(BasketOrderItem item)
        {
            try
            {
                if (_tradeList2 == null || item == null || item.Order == null)
                {
                    return;
                }

                var stopLossAllowed = false;
                var takeProfitAllowed = false;
                // A non-null tooltip counts as an error because SetCellError writes one and
                // ClearCellErrors removes it on these columns.
                var stopLossError = item.Row.Cells[30, true].TooltipText != null;
                var takeProfitError = item.Row.Cells[31, true].TooltipText != null;
                var stopLossOffsetError = item.Row.Cells[32, true].TooltipText != null;
                var takeProfitOffsetError = item.Row.Cells[33, true].TooltipText != null;

                var account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(item.Order.GetAccountName());
                if (account != null && account.DataCache != null &&
                    account.DataCache.Rules != null)
                {
                    var isAllowedStops = account.DataCache.Rules.IsAllowed("FUNCTION_SLTP", account);
                    stopLossAllowed = Utils.IsStopLossAllowed(item.GetCurrentInstrument(), account) && isAllowedStops;
                    takeProfitAllowed = Utils.IsTakeProfitAllowed(item.GetCurrentInstrument(), account) && isAllowedStops;
                }

                SetCellEditable(item, 30, stopLossAllowed || stopLossError);
                SetCellEditable(item, 38, stopLossAllowed && Utils.UseStopLimitOrders);
                SetCellEditable(item, 31, takeProfitAllowed || takeProfitError);
                SetCellEditable(item, 32, stopLossAllowed || stopLossOffsetError);
                SetCellEditable(item, 39, stopLossAllowed && Utils.UseStopLimitOrders);
                SetCellEditable(item, 33, takeProfitAllowed || takeProfitOffsetError);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Decides whether the trailing tick box (16) can be edited. With isForOrderType the route
        /// must allow both 10034 and 10073; without it, FUNCTION_TRAILING_STOP must be allowed, by
        /// the account's rules or session-wide when rules are missing. The cell also needs a stop
        /// price other than -1; a NaN stop, which the edit handlers use to clear a stop, counts as
        /// set. Returns the permission result alone, not the cell's final state, and false when the
        /// session's data cache is not ready.
        /// </summary>
        private bool UpdateTrailingStopEnabled(BasketOrderItem item, bool isForOrderType)
        {
            try
            {
                if (global::Charting.UserSession.Current == null || global::Charting.UserSession.Current.DCache == null || !global::Charting.UserSession.Current.DCache.IsReady)
                {
                    return false;
                }

                if (item == null || item.Order == null)
                {
                    return false;
                }

                var solvedOrderType = false;
                var instrument = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(item.Order.GetInstrumentDescription());
                if (instrument != null && ((CachedInstrument) instrument).DataCache != null)
                {
                    // The route name is normalised before lookup. An instrument or route that
                    // cannot be found leaves the order-type check false.
                    var routeName = CachedInstrument.NormalizeRouteName(item.Order.GetInstrumentDescription().RouteName);
                    Route route = ((CachedInstrument) instrument).DataCache.RouteCache.FindRouteByName(routeName);
                    if (route != null)
                    {
                        solvedOrderType = route.IsAllowableOrderType(10034) && route.IsAllowableOrderType(10073);
                    }
                }

                bool trailingAllowed;
                var account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(item.Order.GetAccountName());
                if (account != null && account.DataCache != null &&
                    account.DataCache.Rules != null)
                {
                    trailingAllowed = account.DataCache.Rules.IsAllowed("FUNCTION_TRAILING_STOP", account);
                }
                else
                {
                    trailingAllowed = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRAILING_STOP", null);
                }

                var isEditable = (isForOrderType && solvedOrderType) || (!isForOrderType && trailingAllowed);

                var spreadMode = item.Order.StopsSettings != null && item.Order.StopsSettings.StopPrice != -1d && isEditable;

                SetCellEditable(item, 16, spreadMode);
                // For the row's own check, a locked tick box also switches trailing off on the
                // order, so losing the permission or the stop clears the flag.
                if (!isForOrderType && !spreadMode)
                {
                    item.Order.SetTrailingStop(false);
                }

                return isEditable;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes an edited cell value into the row's order, chosen by column index, and restyles
        /// the dependent columns. The value's type follows the cell: bool for tick boxes, string
        /// for combos, double for numeric cells, a string or List&lt;Account&gt; for the account,
        /// and an InstrumentDescription for the instrument. The finally block refreshes the row,
        /// alerts and repaint even after the early returns that remove the row.
        /// </summary>
        protected virtual void list2_AfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            var basketItem = item as BasketOrderItem;
            if (basketItem == null)
            {
                return;
            }

            try
            {
                var order = basketItem.Order;
                // For option instruments the option chain is updated first, with the order's
                // strike, expiry, underlying price and option type.
                if (order.GetInstrument() != null && order.GetInstrument().isOptionSymbol())
                {
                    var optionInstrument = order.GetInstrument();
                    var expDate = optionInstrument.ExpDate;
                    Utils.UpdateOptionChain(optionInstrument, order.GetStrikePrice(), expDate.Month, expDate.Year, expDate.Day,
                                            (double) order.GetUnderlyingPrice(), order.GetOptionType());
                }

                switch (index)
                {
                    case 0:
                        order.SetSelected((bool) value);
                        break;
                    // An empty or blank account name removes the row. Several accounts are joined
                    // into one name through Account.GetAccountsNames.
                    case 1:
                        if (value == null)
                        {
                            value = "";
                        }

                        string accountName;
                        if (value is List<Account> collection)
                        {
                            accountName = Account.GetAccountsNames(collection);
                        }
                        else
                        {
                            accountName = (string) value;
                        }

                        if (accountName.Trim().Length == 0)
                        {
                            basketItem.Dispose();
                            _tradeList2.RemoveRow(basketItem.ItemId);
                            return;
                        }

                        order.SetAccountName(accountName);
                        try
                        {
                            var account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(accountName);
                            var instruments = global::Charting.UserSession.Current.GetInstrumentCache();
                            // If the new account has a data cache with subscribed symbols but the
                            // row's instrument is not in the cache, the instrument is cleared.
                            // Exceptions from this block, such as an unknown account, are
                            // swallowed.
                            if (account.DataCache != null && instruments.FindInstrument(basketItem.InstrumentInfo) == null &&
                                account.DataCache.RouteCache.GetSubscribedSymbols().Length != 0)
                            {
                                order.SetInstrumentDescription(null);
                            }

                            // Product type (34) and leverage (40) depend on the account, so both
                            // are restyled, along with SL/TP editability.
                            UpdateGridViewRow(34, basketItem.Row);
                            UpdateGridViewRow(40, basketItem.Row);
                            UpdateStopsEditable(basketItem);
                        }
                        catch
                        {
                        }

                        break;
                    case 2:
                        if (value == null)
                        {
                            value = "";
                        }

                        // Anything that is not an InstrumentDescription, including a cleared cell,
                        // removes the row.
                        var instrumentInfo = value as InstrumentDescription;
                        if (instrumentInfo == null)
                        {
                            basketItem.Dispose();
                            _tradeList2.RemoveRow(basketItem.ItemId);
                            return;
                        }

                        order.SetInstrumentDescription(instrumentInfo);
                        // A missing TIF (-1) takes the first applicable one, and an existing TIF
                        // becomes -1 when none apply. An existing TIF that no longer applies is
                        // switched by the column 11 styling in the full restyle below.
                        if (order.GetTif() == -1)
                        {
                            var tifs = BasketOrderItem.GetApplicableTifs(order);
                            if (tifs.Count > 0)
                            {
                                order.SetTif(tifs[0]);
                            }
                        }
                        else if (BasketOrderItem.GetApplicableTifs(order).Count == 0)
                        {
                            order.SetTif(-1);
                        }

                        UpdateGridViewRow(basketItem.Row);
                        UpdateLinkedEditable(basketItem);
                        UpdateStopsEditable(basketItem);
                        break;
                    // Side is matched by its translated text among three operations (10000, 10001,
                    // 10002). Unmatched text changes nothing.
                    case 3:
                        var sides = new List<Utils.ComboItem>
                                    {
                                        new Utils.ComboItem(global::Charting.Localization2.Translate("general.trading." + global::Charting.ActiveTradeManager.GetOperationName(10000)), 10000),
                                        new Utils.ComboItem(global::Charting.Localization2.Translate("general.trading." + global::Charting.ActiveTradeManager.GetOperationName(10001)), 10001),
                                        new Utils.ComboItem(global::Charting.Localization2.Translate("general.trading." + global::Charting.ActiveTradeManager.GetOperationName(10002)), 10002)
                                    };
                        if (value != null && value is string)
                        {
                            for (var i = 0; i < sides.Count; i++)
                            {
                                if (sides[i].ToString() == (string) value)
                                {
                                    order.SetSide((int) sides[i].value);
                                    basketItem.fireUpdate();
                                }
                            }
                        }

                        break;
                    case 4:
                        order.SetBaseQuantity((double) value);
                        basketItem.fireUpdate();
                        break;
                    // The type is matched by name among the types allowed for the order's account
                    // and instrument; unmatched text keeps the current type. The default price is
                    // reset on every edit of this cell, even when the type stays the same.
                    case 5:
                        var comboItems = new List<Utils.ComboItem>();
                        var orderTypes = TradeHistory.TradeAllowance.GetAllowedOrderTypes(order.GetAccount(), order.GetInstrument(), false, true,
                                                                                     OrderEntryPanelKind.Default);
                        for (var i = 0; i < orderTypes.Count; i++)
                        {
                            comboItems.Add(new Utils.ComboItem(OrderTypes.OrderTypeMapper.GetOrderTypeName(orderTypes[i], null), orderTypes[i]));
                        }

                        for (var i = 0; i < comboItems.Count; i++)
                        {
                            if (comboItems[i].ToString() == (string) value)
                            {
                                order.SetOrderType((int) comboItems[i].value);
                                break;
                            }
                        }

                        if (order.GetInstrument() != null && order.GetInstrument().LastQuote != null)
                        {
                            // Limit types and 10033 start at the bid when the side is 10001 and at
                            // the ask otherwise, both through the account's spread. Type 10034
                            // starts at 0.1 in Points mode and at 1 otherwise.
                            if (OrderExecutionHelper.IsLimitOrderType(order.GetOrderType()) || order.GetOrderType() == 10033)
                            {
                                order.SetPrice(order.GetSide() == 10001
                                                   ? order.GetInstrument().LastQuote.BidSpread(order.GetAccount(), order.GetInstrument(), true)
                                                   : order.GetInstrument().LastQuote.AskSpread(order.GetAccount(), order.GetInstrument(), true));
                            }
                            else if (order.GetOrderType() == 10034)
                            {
                                order.SetPrice(PriceCalculator.GetDefaultMode(order.GetInstrument()) == OffsetModeView.Points ? 0.1 : 1d);
                            }
                        }
                        else
                        {
                            // Without an instrument or a last quote the price becomes 0.
                            order.SetPrice(0d);
                        }

                        UpdateLinkedEditable(basketItem);
                        basketItem.fireUpdate();
                        // The type change can alter almost every column, so the whole row is
                        // restyled before trailing editability is checked.
                        UpdateGridViewRow(basketItem.Row);
                        try
                        {
                            UpdateTrailingStopEnabled(basketItem, false);
                        }
                        catch (Exception ex)
                        {
                            Utils.LogException(ex);
                        }

                        break;
                    case 6:
                        order.SetPrice((double) value);
                        basketItem.fireUpdate();
                        break;
                    // In unit mode the value is divided by the lot size: 50000 units with lot size
                    // 100000 store 0.5 lots. Max quantity follows the quantity, and column 29's
                    // range is reset to 10% to 100% of it in display units, using that cell's
                    // current increment.
                    case 10:
                        if (order.GetInstrument() != null)
                        {
                            order.SetQuantity(!_app.GetSettings().IsQuantityInLots
                                                  ? (double) value / order.GetInstrument().LotSize
                                                  : (double) value);
                            order.SetMaxQuantity(order.GetQuantity());
                            var quantityStyle = basketItem.Row.Cells[29, true].Style;
                            var lotScale = !_app.GetSettings().IsQuantityInLots ? (decimal) order.GetInstrument().LotSize : 1M;
                            quantityStyle.Maximum = (decimal) order.GetQuantity() * lotScale;
                            quantityStyle.Minimum = Math.Ceiling((decimal) order.GetQuantity() * lotScale * 0.1M / quantityStyle.Increment) * quantityStyle.Increment;
                        }

                        break;
                    case 11:
                        // Runs only when the cell's style is editable. The text is matched against
                        // all TIF values, not just the applicable ones.
                        if (basketItem.Row.Cells[11, true].Style.Editable)
                        {
                            var tifItems = new List<Utils.ComboItem>();
                            for (var i = 0; i < global::Charting.ActiveTradeManager.TifValues.Length; i++)
                            {
                                tifItems.Add(new Utils.ComboItem(global::Charting.Localization2.Translate("property." + global::Charting.ActiveTradeManager.GetTifName(global::Charting.ActiveTradeManager.TifValues[i])),
                                                                 global::Charting.ActiveTradeManager.TifValues[i]));
                            }

                            var previousTif = order.GetTif();
                            for (var i = 0; i < tifItems.Count; i++)
                            {
                                if (tifItems[i].ToString() == (string) value)
                                {
                                    order.SetTif((int) tifItems[i].value);
                                }
                            }

                            // GTD-style TIFs ask for a date; a cancelled dialog keeps the previous
                            // validity.
                            if (order.GetTif() == 11003 || order.GetTif() == 11005)
                            {
                                // Time is shown when the session allows
                                // FUNCTION_SHOW_TIME_FOR_GTD, and always for 11005. The dialog
                                // starts at the order's expiry, or at server time when the expiry
                                // is unset (DateTime.MinValue).
                                var showTime = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SHOW_TIME_FOR_GTD", null) ||
                                               order.GetTif() == 11005;
                                var selectedDate = order.GetExpireTime() != DateTime.MinValue
                                                       ? order.GetExpireTime()
                                                       : Utils.ServerTime;
                                var enabled = true;
                                var info = global::Charting.Localization2.Translate("screen.DaySelector.SpecifyDate");
                                var caption = global::Charting.Localization2.Translate("screen.DaySelector.GTDDate");
                                var isShowIcon = true;
                                var date = global::Trading.Orders2.GtdDateSelectorForm.ShowDateDialog(selectedDate, enabled, info, caption, null, isShowIcon, null, showTime);
                                if (date.HasValue)
                                {
                                    order.SetExpireTime(date.Value);
                                }
                                else
                                {
                                    order.SetTif(previousTif);
                                }
                            }

                            // The combo items are rebuilt so the chosen TIF shows its expiry: the
                            // short date for 11003 and the full DateTime text for 11005; other
                            // entries show their names only.
                            var tifs = BasketOrderItem.GetApplicableTifs(order);
                            var strItems = new string[tifs.Count];
                            for (var k = 0; k < tifs.Count; k++)
                            {
                                var s = string.Empty;
                                if (tifs[k] == 11003 && order.GetTif() == 11003)
                                {
                                    s = " " + order.GetExpireTime().ToShortDateString();
                                }
                                else if (tifs[k] == 11005 && order.GetTif() == 11005)
                                {
                                    s = " " + order.GetExpireTime();
                                }

                                strItems[k] = global::Charting.Localization2.Translate("property." + global::Charting.ActiveTradeManager.GetTifName(tifs[k])) + s;
                            }

                            basketItem.Row.Cells[11, true].Style.Items = new List<string>(strItems);
                            basketItem.fireUpdate();
                        }

                        break;
                    case 16:
                        order.SetTrailingStop((bool) value);
                        // Picks how the stop is stored after the toggle. Trailing on: default SL
                        // offset with the Trailing trigger. Trailing off: the offset form only
                        // when the trigger is not Price and SL/TP offset mode is on, otherwise the
                        // default absolute SL price with the Price trigger. Without StopsSettings
                        // only the flag changes.
                        if (order.StopsSettings != null)
                        {
                            bool useOffset;
                            if (!order.IsTrailingStop() && (order.StopsSettings.StopTriggerType != App.Alerts.OffsetType.Price || order.StopsSettings.StopTriggerType == App.Alerts.OffsetType.Price))
                            {
                                useOffset = order.StopsSettings.StopTriggerType != App.Alerts.OffsetType.Price && Utils.GetSltpOffsetMode();
                            }
                            else
                            {
                                useOffset = true;
                            }

                            if (useOffset)
                            {
                                order.StopsSettings.StopPrice = order.GetDefaultSlOffset();
                                order.StopsSettings.StopTriggerType = order.IsTrailingStop() ? OrderSide.Trailing : OrderSide.Offset;
                            }
                            else
                            {
                                order.StopsSettings.StopPrice = order.GetDefaultSlPrice();
                                order.StopsSettings.StopTriggerType = OrderSide.Price;
                            }

                            UpdateGridViewRow(30, basketItem.Row);
                            UpdateGridViewRow(38, basketItem.Row);
                            UpdateGridViewRow(32, basketItem.Row);
                            UpdateGridViewRow(39, basketItem.Row);
                            basketItem.fireUpdate();
                        }

                        break;
                    case 17:
                        // For type 10034 the value goes into the order's price and, in tick mode,
                        // is divided by the point size: 0.002 with point size 0.0001 is stored as
                        // 20. Other types set the stop price.
                        if (order.GetInstrument() != null && order.GetOrderType() == 10034)
                        {
                            var stopValue = (double) value;
                            order.SetPrice(Utils.OffsetMode == OffsetModeView.Ticks ? stopValue / order.GetInstrument().PointSize : stopValue);
                        }
                        else
                        {
                            order.SetStopPrice((double) value);
                        }

                        basketItem.fireUpdate();
                        break;
                    // Charge type is matched against the texts of charge types 1 and 0; other text
                    // sets neither. Each of columns 19 to 21 drops the default instrument and
                    // restores the quantity after the change.
                    case 19:
                        order.SetDefaultInstrument(null);
                        if (value.ToString() == AppTitles.ChargeTypeToString(1))
                        {
                            order.SetChargeType(1);
                        }
                        else if (value.ToString() == AppTitles.ChargeTypeToString(0))
                        {
                            order.SetChargeType(0);
                        }

                        order.RestoreQuantity();
                        basketItem.fireUpdate();
                        break;
                    case 20:
                        // Commission text is parsed with the current culture. Text that does not
                        // parse changes nothing.
                        if (decimal.TryParse(value.ToString(), out var commission))
                        {
                            order.SetDefaultInstrument(null);
                            order.SetCommission(commission);
                            order.RestoreQuantity();
                            basketItem.fireUpdate();
                        }

                        break;
                    case 21:
                        if (DateTime.TryParse(value.ToString(), out var chargeDate))
                        {
                            order.SetDefaultInstrument(null);
                            order.SetExpireTime(chargeDate);
                            order.RestoreQuantity();
                            basketItem.fireUpdate();
                        }

                        break;
                    // Price mode is matched by translated text. A match recalculates the order,
                    // then resets price and stop price editability and opens the offset cell for
                    // any mode but the first.
                    case 22:
                        if (value != null && !string.IsNullOrEmpty(value as string))
                        {
                            var modeItems = new List<Utils.ComboItem>();
                            for (var k = 0; k < order.PriceModes.Length; k++)
                            {
                                var key = "property." + order.PriceModes[k];
                                if (!Localizer.IsHidden(key))
                                {
                                    modeItems.Add(new Utils.ComboItem(global::Charting.Localization2.Translate(key), order.PriceModes[k]));
                                }
                            }

                            for (var k = 0; k < modeItems.Count; k++)
                            {
                                if (modeItems[k].ToString() == (string) value)
                                {
                                    order.SetPriceMode((string) modeItems[k].value);
                                    UpdatePriceModeEditable(basketItem, _tradeList2, item);
                                    SetCellEditable(item, 23, order.GetPriceMode() != order.PriceModes[0]);
                                    basketItem.fireUpdate();
                                }
                            }
                        }

                        break;
                    case 23:
                        // In tick mode the offset is divided by the point size before it is
                        // stored; text that does not parse changes nothing.
                        if (double.TryParse(value.ToString(), out var priceOffset))
                        {
                            order.SetPriceOffset(order.GetInstrument() != null && Utils.OffsetMode == OffsetModeView.Ticks
                                                     ? priceOffset / order.GetInstrument().PointSize
                                                     : priceOffset);
                            UpdatePriceModeEditable(basketItem, _tradeList2, item);
                            basketItem.fireUpdate();
                        }

                        break;
                    case 24:
                        // An empty value is ignored, so the user comment cannot be cleared from
                        // this cell.
                        if (value != null && !string.IsNullOrEmpty(value as string))
                        {
                            order.SetUserComment((string) value);
                            basketItem.fireUpdate();
                        }

                        break;
                    // Max quantity, converted from units to lots as in column 10; nothing happens
                    // without an instrument.
                    case 29:
                        if (order.GetInstrument() != null)
                        {
                            order.SetMaxQuantity(!_app.GetSettings().IsQuantityInLots
                                                     ? (double) value / order.GetInstrument().LotSize
                                                     : (double) value);
                        }

                        break;
                    case 30:
                        var stopLoss = (double) value;
                        // A value of 0 clears the stop: stop and limit price become NaN with the
                        // Price trigger.
                        if (stopLoss != 0d)
                        {
                            // A missing limit price gets the default SL limit first. With
                            // stop-limit orders enabled and a limit present, the limit is
                            // recalculated from the open price, the default SL offset and
                            // Utils.StopLimitOffset.
                            if (order.StopsSettings.IsLimitPriceUnset)
                            {
                                order.StopsSettings.LimitPrice = order.GetDefaultSlLimit();
                            }

                            order.StopsSettings.StopTriggerType = OrderSide.Price;
                            order.StopsSettings.StopPrice = stopLoss;
                            if (Utils.UseStopLimitOrders && !order.StopsSettings.IsLimitPriceUnset)
                            {
                                order.StopsSettings.LimitPrice = PriceCalculator.CalculateLimitPrice(order.GetInstrument(), order.GetSide() == 10000,
                                                                                                             order.GetOpenPrice(), order.GetDefaultSlOffset(),
                                                                                                             (double) Utils.StopLimitOffset,
                                                                                                             OrderSide.Offset);
                            }
                        }
                        else
                        {
                            order.StopsSettings.StopTriggerType = OrderSide.Price;
                            order.StopsSettings.StopPrice = order.StopsSettings.LimitPrice = double.NaN;
                        }

                        // Column 30 is restyled only when no limit price is set; the offset and
                        // stop-limit columns are always restyled.
                        if (order.StopsSettings.IsLimitPriceUnset)
                        {
                            UpdateGridViewRow(30, basketItem.Row);
                        }

                        UpdateGridViewRow(32, basketItem.Row);
                        UpdateGridViewRow(38, basketItem.Row);
                        UpdateGridViewRow(39, basketItem.Row);
                        basketItem.fireUpdate();
                        break;
                    case 38:
                        // A non-zero limit on a non-trailing order sets the limit and resets the
                        // stop to the default SL price. Zero, or a trailing order, clears both.
                        if ((double) value != 0d && !order.IsTrailingStop())
                        {
                            order.StopsSettings.LimitPrice = (double) value;
                            order.StopsSettings.StopPrice = order.GetDefaultSlPrice();
                            order.StopsSettings.StopTriggerType = OrderSide.Price;
                        }
                        else
                        {
                            order.StopsSettings.StopTriggerType = OrderSide.Price;
                            order.StopsSettings.StopPrice = order.StopsSettings.LimitPrice = double.NaN;
                        }

                        UpdateGridViewRow(30, basketItem.Row);
                        UpdateGridViewRow(32, basketItem.Row);
                        UpdateGridViewRow(38, basketItem.Row);
                        UpdateGridViewRow(39, basketItem.Row);
                        basketItem.fireUpdate();
                        break;
                    case 31:
                        // Take-profit price is held in StopsSettings.TrailingPrice with
                        // LimitTriggerType; 0 stores NaN.
                        order.StopsSettings.TrailingPrice = (double) value == 0d ? double.NaN : (double) value;
                        order.StopsSettings.LimitTriggerType = OrderSide.Price;
                        UpdateGridViewRow(31, basketItem.Row);
                        UpdateGridViewRow(33, basketItem.Row);
                        basketItem.fireUpdate();
                        break;
                    case 32:
                        var stopLossOffset = (double) value;
                        // A non-zero SL offset is collapsed into the stop price in the SL mode,
                        // falling back to the instrument's default mode, with a Trailing or offset
                        // trigger. Trailing orders get no limit; others get the default SL limit
                        // offset, or Utils.StopLimitOffset when stop-limit orders are on. 0 clears
                        // the stop.
                        if (stopLossOffset != 0d)
                        {
                            order.StopsSettings.LimitPrice = order.IsTrailingStop() ? double.NaN : order.GetDefaultSlLimitOffset();
                            var defaultMode = PriceCalculator.GetDefaultMode(order.GetInstrument());
                            var offsetMode = PriceCalculator.GetSlMode(order.GetInstrument(), order.StopsSettings).GetValueOrDefault(defaultMode);
                            order.StopsSettings.StopTriggerType = order.IsTrailingStop() ? OrderSide.Trailing : PriceCalculator.ToOffsetType(offsetMode);
                            order.StopsSettings.StopPrice = PriceCalculator.CollapseValue(stopLossOffset, order.GetInstrument(), offsetMode);
                            if (Utils.UseStopLimitOrders && !order.StopsSettings.IsLimitPriceUnset && !order.IsTrailingStop())
                            {
                                order.StopsSettings.LimitPrice = Utils.StopLimitOffset;
                            }
                        }
                        else
                        {
                            order.StopsSettings.StopTriggerType = OrderSide.Price;
                            order.StopsSettings.StopPrice = order.StopsSettings.LimitPrice = double.NaN;
                        }

                        UpdateGridViewRow(30, basketItem.Row);
                        UpdateGridViewRow(32, basketItem.Row);
                        UpdateGridViewRow(38, basketItem.Row);
                        UpdateGridViewRow(39, basketItem.Row);
                        basketItem.fireUpdate();
                        break;
                    case 39:
                        // Setting the limit offset also resets the stop to the default SL offset.
                        // The limit is collapsed from the value in the SL mode, or NaN for
                        // trailing orders.
                        order.StopsSettings.StopPrice = order.GetDefaultSlOffset();
                        var stopLimitOffset = (double) value;
                        var defaultStopMode = PriceCalculator.GetDefaultMode(order.GetInstrument());
                        var stopOffsetMode = PriceCalculator.GetSlMode(order.GetInstrument(), order.StopsSettings).GetValueOrDefault(defaultStopMode);
                        order.StopsSettings.StopTriggerType = order.IsTrailingStop() ? OrderSide.Trailing : PriceCalculator.ToOffsetType(stopOffsetMode);
                        order.StopsSettings.LimitPrice = order.IsTrailingStop()
                                                                 ? double.NaN
                                                                 : PriceCalculator.CollapseValue(stopLimitOffset, order.GetInstrument(), stopOffsetMode);
                        UpdateGridViewRow(30, basketItem.Row);
                        UpdateGridViewRow(32, basketItem.Row);
                        UpdateGridViewRow(38, basketItem.Row);
                        UpdateGridViewRow(39, basketItem.Row);
                        basketItem.fireUpdate();
                        break;
                    case 33:
                        var takeProfitOffset = (double) value;
                        // A non-zero TP offset is collapsed into TrailingPrice in the TP mode with
                        // an offset trigger; 0 clears it back to NaN with the Price trigger.
                        if (takeProfitOffset != 0d)
                        {
                            var defaultMode = PriceCalculator.GetDefaultMode(order.GetInstrument());
                            var offsetMode = PriceCalculator.GetTpMode(order.GetInstrument(), order.StopsSettings).GetValueOrDefault(defaultMode);
                            order.StopsSettings.LimitTriggerType = PriceCalculator.ToOffsetType(offsetMode);
                            order.StopsSettings.TrailingPrice = PriceCalculator.CollapseValue(takeProfitOffset, order.GetInstrument(), offsetMode);
                        }
                        else
                        {
                            order.StopsSettings.LimitTriggerType = OrderSide.Price;
                            order.StopsSettings.TrailingPrice = double.NaN;
                        }

                        UpdateGridViewRow(31, basketItem.Row);
                        UpdateGridViewRow(33, basketItem.Row);
                        basketItem.fireUpdate();
                        break;
                    case 34:
                        // Product type and leverage are written without restyling other columns;
                        // the leverage value is cast to short.
                        order.ProductType = (ProductType) value;
                        break;
                    case 40:
                        order.SetLeverage((short) value);
                        break;
                    case 41:
                        order.SetFee((double) value);
                        UpdateGridViewRow(41, basketItem.Row);
                        basketItem.fireUpdate();
                        break;
                }

                // Account and instrument edits change the lot limits, so the bottom bar's minimums
                // are recomputed.
                if (index == 1 || index == 2)
                {
                    UpdateMaximalAmount();
                }

                // Every edit refreshes the list bar.
                _searchBar.RefreshList();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                if (_tradeList2 != null && basketItem.Row != null)
                {
                    basketItem.Row.RefreshColumns(basketItem);
                    _tradeList2.RefreshAlerts();
                    _tradeList2.RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Recalculates the order, then opens the price cell only for limit types in the first
        /// price mode and the stop price cell only for type 10073 in the first mode. Every other
        /// type gets both locked.
        /// </summary>
        private void UpdatePriceModeEditable(BasketOrderItem basketItem, QuickTable quickTable, ITableItem item)
        {
            if (basketItem == null || quickTable == null || item == null)
            {
                return;
            }

            var order = basketItem.Order;
            order.Recalculate();
            SetCellEditable(item, 6, order.GetPriceMode() == order.PriceModes[0] && OrderExecutionHelper.IsLimitOrderType(order.GetOrderType()));
            SetCellEditable(item, 17, order.GetPriceMode() == order.PriceModes[0] && order.GetOrderType() == 10073);
        }

        /// <summary>
        /// Quantity and offset display settings change the formats of the stop price (17), column
        /// 18 and the price offset (23), so these are restyled on every row before all items are
        /// updated.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (_tradeList2 == null)
            {
                return;
            }

            foreach (QuickTableControls.TableRow row in _tradeList2.Rows)
            {
                UpdateGridViewRow(17, row);
                UpdateGridViewRow(18, row);
                UpdateGridViewRow(23, row);
            }

            _tradeList2.UpdateAllItems(false);
            _tradeList2.ProcessUpdates();
        }

        /// <summary>
        /// The workspace's CanAddRow can refuse a row, and the item is then dropped without notice.
        /// Exceptions are logged.
        /// </summary>
        private void AddItemRow(BasketOrderItem item)
        {
            try
            {
                if (_tradeList2 == null || !TalnoNor.Workspaces.WorkspaceManager.CanAddRow(ToString(), _tradeList2))
                {
                    return;
                }

                // The row is styled right away, so a new row never shows the template's default
                // cell styles.
                var row = _tradeList2.GetOrCreateRow(item);
                UpdateGridViewRow(row);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// The place button (13) makes the row the placing item, so controller events write their
        /// status into it, and submits only its order. The remove button (25) disposes the item,
        /// removes its row and refreshes the minimums and the list bar. Pending table updates are
        /// pushed afterwards either way.
        /// </summary>
        private void OnAfterButtonItem(ITableItem item, int index)
        {
            if (index == 13 && item is BasketOrderItem orderItem)
            {
                _placingItem = orderItem;
                _basketService.SubmitOrders(new List<OrderTypes.BasketOrder> {BasketOrderStore.ToStored(orderItem.Order)}, null, global::Charting.ActiveTradeManager.PlacedFrom.SAVED_ORDERS);
            }
            else if (index == 25)
            {
                var removedItem = (BasketOrderItem) item;
                removedItem.Dispose();
                _tradeList2.RemoveRow(removedItem.ItemId);
                UpdateMaximalAmount();
                _searchBar.RefreshList();
            }

            _tradeList2?.ProcessUpdates();
        }

        /// <summary>
        /// Copy and paste of whole orders through the private _copiedOrders list, not the system
        /// clipboard.
        /// </summary>
        public void HandleCopyPaste(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == Keys.C)
                {
                    // Ctrl+C replaces the previous copy with clones of the highlighted rows'
                    // orders, in selection order.
                    _copiedOrders.Clear();
                    for (var i = 0; i < _tradeList2.SelectedRows.Count; i++)
                    {
                        var item = (BasketOrderItem) _tradeList2.SelectedRows[i];
                        if (item.Order != null)
                        {
                            var clonedOrder = new BasketOrder2(item.Order.GetInstrument(), global::Charting.AppContext.Instance);
                            item.Order.CopyTo(clonedOrder);
                            _copiedOrders.Add(clonedOrder);
                        }
                    }

                    return;
                }

                if (e.KeyCode == Keys.V && _copiedOrders.Count > 0)
                {
                    for (var i = 0; i < _copiedOrders.Count; i++)
                    {
                        // Each paste clones a copied order again, so the same copy can be pasted
                        // repeatedly.
                        var clonedOrder = new BasketOrder2((global::Trading.Orders.IInstrument) null, Core);
                        _copiedOrders[i].CopyTo(clonedOrder);
                        AddBasketOrderToTable(clonedOrder);
                        // These run after the row has been added and styled.
                        clonedOrder.SetDefaultInstrument(null);
                        clonedOrder.RestoreQuantity();
                    }

                    _searchBar.RefreshList();
                }
            }
        }

        /// <summary>
        /// Only BasketOrder2 values are added, through the same path as dialog-created orders;
        /// anything else is ignored.
        /// </summary>
        public void AddBasketOrderFromItem(object item)
        {
            if (item is BasketOrder2 basketOrder)
            {
                OnCreateBasketOrder(basketOrder);
            }
        }
    }
}
