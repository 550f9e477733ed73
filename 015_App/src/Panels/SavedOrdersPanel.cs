/*
 * Shows a user's saved basket orders as rows in a QuickTable2, lets each cell be edited, and
 * places the ticked, ready rows either one at a time or all together on a worker thread. Each
 * row's tag is a BasketOrderItem that wraps a BasketEntry. UpdateRowCells builds each cell's
 * format and edit state, and list2_AfterEditItem writes edits back into the entry. The
 * BasketOrderManager controller and DataCache order and position events feed status text back into
 * the rows. The fields placingBasket, placingThread_, noReadyOrders_ and offsetStopMode_ carry
 * state between these handlers. The constructor must run jbInit before anything touches INTTable,
 * and destroy undoes every subscription the constructor made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AccountLookup;
using AccountsPanel;
using AppSettings;
using AppStates;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Dialogs;
using HotKeys;
using Localization;
using OrderEntry;
using PanelEnums;
using PriceTargets;
using QuickTables;
using RssManagement;
using SymbolTrees;
using LorbeVik.Cache.Instruments;
using Ui2;
using AppContext = AppContext2.AppContext;

namespace Panels
{
    [ControlName("SavedOrdersPanel")]
    public partial class SavedOrdersPanel : ApplicationPanel
    {
        /// <summary>
        /// Showing or hiding the toolbar also shows or hides the search control. The search control
        /// is handed to SetUpSearchControl only while it is visible.
        /// </summary>
        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            set
            {
                // The chained assignment sets base.ShowToolBar first and then gives the same value
                // to the search control's Visible, so the two always match after a set.
                searchControl1.Visible = base.ShowToolBar = value;
                // This reads the property back through the getter after the base has stored it, so
                // it sees the new value. When the toolbar is hidden, null is passed in place of
                // the search control.
                SetUpSearchControl(null, ShowToolBar ? searchControl1 : null, false);
            }
        }

        /// <summary>
        /// Pushes fresh localized text into the child controls, the four popup menu items and the
        /// panel name. It then rebuilds every row's symbol tooltip, because those hints are built
        /// from localized instrument text.
        /// </summary>
        public override void Localize()
        {
            base.Localize();

            if (searchControl1 != null)
            {
                searchControl1.Localize();
            }

            if (manager_ != null)
            {
                manager_.Localize();
            }

            // The menu items are created in jbInit and set to null in destroy. This guard stops
            // renaming from running once the panel has been torn down.
            if (loadFromToolStripMenuItem != null && removeBasketToolStripMenuItem != null)
            {
                loadFromToolStripMenuItem.Text = Localizer.GetString("panel.BasketOrder.menu.EditOrder");
                removeBasketToolStripMenuItem.Text = Localizer.GetString("panel.BasketOrder.menu.RemoveBasket");
                removeAllBasketToolStripMenuItem.Text = Localizer.GetString("panel.BasketOrder.menu.RemoveAllBasket");
                addBasketToolStripMenuItem.Text = Localizer.GetString("panel.BasketOrder.menu.AddBasket");
            }

            this.UpdatePanelName();

            // The loop sits inside an empty catch. The first failing row ends the loop without a
            // message, and the rows after it keep their old hints.
            if (INTTable != null)
            {
                try
                {
                    foreach (TreeRow row in INTTable.rows)
                    {
                        BasketOrderItem inf = row.tag as BasketOrderItem;
                        if (inf != null)
                            UpdateSymbolHint(inf);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes the instrument tooltip into cell 2, the symbol cell. When the basket is null,
        /// null is passed to GetInstrumentToolTip. A null basketRow throws, and both shown callers
        /// catch that exception.
        /// </summary>
        private static void UpdateSymbolHint(BasketOrderItem savedOrderItem)
        {
            if (savedOrderItem != null)
            {
                savedOrderItem.basketRow.cells[2].toolTip = Utils.GetInstrumentToolTip(savedOrderItem.basket?.GetInstrument());
            }
        }

        /// <summary>
        /// Reapplies theme resources that are stored per cell and not per column. Each row's place
        /// and remove button images are fetched again from the new palette, and the side colour is
        /// set again, before the table is themed and redrawn.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            if (manager_ != null)
            {
                manager_.ThemeChanged();
            }

            if (searchControl1 != null)
            {
                searchControl1.ThemeChanged();
            }

            if (INTTable != null)
            {
                foreach (TreeRow row in INTTable.rows)
                {
                    // UpdateRowCells puts these bitmaps straight into each cell's format. Without
                    // this reassignment, cells 13 and 25 would keep showing icons from the
                    // previous theme.
                    row.cells[13].cellFormat.cellImage1 = ThemeManager.Current2().Palette.GetBitmap("common_icons.16x16_icon_place_default.png", false);
                    row.cells[13].cellFormat.cellImage2 = ThemeManager.Current2().Palette.GetBitmap("common_icons.16x16_icon_place_hover.png", false);
                    row.cells[25].cellFormat.cellImage1 = ThemeManager.Current2().Palette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                    row.cells[25].cellFormat.cellImage2 = ThemeManager.Current2().Palette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);

                    // The side colour comes from palette colours, so it has to be recomputed for
                    // the new theme as well.
                    this.SetSideColumnColor(row);
                }

                INTTable.ThemeChanged();
                INTTable.reDraw();
            }
        }

        /// <summary>
        /// The constructor runs in a fixed order. It subscribes to cache events, creates the bottom
        /// totals panel, runs jbInit to build INTTable and the popup menu, creates the search
        /// control, and creates the controller last. Column settings are adjusted at the end, once
        /// the table exists.
        /// </summary>
        public SavedOrdersPanel(AppContext app) : base(app)
        {
            // Starts out as "nothing ready", so UpdateTotal keeps both submit buttons disabled
            // until RecalculateTotal finds at least one row whose IsReadyToSend is true.
            noReadyOrders_ = true;
            // A snapshot of the offset-stop setting. RecalculateTotal compares it with the current
            // setting to tell when stop-loss and take-profit cells must be rebuilt.
            offsetStopMode_ = Utils.IsOffsetStopMode();
            // Holds the copies made by Ctrl+C in OnPreviewCopyPaste. It is kept after a paste, so
            // the same rows can be pasted again.
            rowsForCopy_ = new List<BasketEntry>();
            tradingForm_ = app;
            SymbolInfoEnabled = true;
            RowSelection = SelectionState.Extended;

            // Order updates, position updates and position creations are all routed into
            // SynchronizeBasketOrder. destroy removes them by passing new delegates built from the
            // same methods.
            tradingForm_.DataCacheInstance.GetOrderEvents()
                .AddOrderUpdated(new Action<DataCache, Order>(CreateBasketOrder_BasketOrderWasChanged));
            tradingForm_.DataCacheInstance.GetOrderEvents()
                .AddPositionUpdated(new PositionChangedHandler(App_BasketOrderWasChanged));
            tradingForm_.DataCacheInstance.GetOrderEvents()
                .AddPositionCreated(new PositionChangedHandler(App_BasketOrderWasChanged));
            // When the account list changes, the table is cleared and the search control
            // repopulates its lists.
            tradingForm_.DataCacheInstance.AddAccountChanged(new AccountChangedHandler(OnListOfOrderPropertiesHasChanged));

            // manager_ is the totals strip docked at the bottom. Its size-amount, submit-all and
            // view-messages requests are handled by this panel.
            manager_ = new BasketTotalPanel
            {
                Dock = DockStyle.Bottom
            };
            manager_.SizeAmountChangeRequested += manager_SizeAmountChangeRequested;
            manager_.SubmitAllRequested += new ActionCallback(SubmitAllOrders);
            manager_.ViewMessagesRequested += viewMessageButton_DoViewMessagesRequested;

            PanelIcon = Localizer.GetIcon("resources.Panels.basketPanel.ico");
            PrimaryBitmap = Localizer.GetBitmap("resources.Panels.basketPanel.ico");
            SecondaryBitmap = Localizer.GetBitmap("resources.Panels.Inverse.basketPanel.png");

            SaveControlPositionEnabled = true;
            selectAllRowsOnFirstCtrlAEnabled = true;

            // jbInit creates INTTable and the popup items. Everything after this line may assume
            // the table exists.
            jbInit();
            this.Name = Localizer.GetString("panel.basket");
            // The search control is created after jbInit. Its UniqueListNameProvider still returns
            // null while no table exists, and otherwise returns the live BasketEntry objects of
            // rows that have a basket.
            searchControl1 = new OrderBasketListControl
            {
                UseLocalization = true,
                UniqueListNameProvider = () =>
                {
                    if (INTTable == null)
                        return null;
                    var list = new List<BasketEntry>();
                    for (int i = 0; i < INTTable.rows.Count; i++)
                    {
                        if (INTTable.rows[i].tag is BasketOrderItem basketOrderItem && basketOrderItem.basket != null)
                            list.Add(basketOrderItem.basket);
                    }
                    return list;
                },
            };
            // The submit button on the search control and the one on manager_ both lead to
            // SubmitAllOrders. Submitting from either strip behaves the same.
            searchControl1.SubmitAllRequested += new ActionCallback(SubmitAllOrders);
            searchControl1.Dock = DockStyle.Top;
            this.Controls.Add(searchControl1);
            searchControl1.AddBasketRequested += new ActionCallback(addBasketToolStripMenuItem_Click);
            searchControl1.SelectedNameListChanged += new ActionCallback(OnSelectedNameListChanged);

            InitializeSearchControl(null, searchControl1);

            // The controller reports in several ways. BlockChanged, StatusChanged and Preparing
            // write status into placingBasket. OrderUpdated refreshes the matching rows, and
            // OrderCreated adds a row for a new entry.
            controller = new BasketOrderManager(app);
            controller.BlockChanged += new Action<bool>(controller_BlockChanged);
            controller.StatusChanged += new Action<string>(controller_StatusChanged);
            controller.Preparing += new Action(controller_Preparing);
            controller.OrderUpdated += new Action<BasketEntry>(controller_OrderUpdated);
            controller.OrderCreated += new Action<BasketEntry>(controller_OrderCreated);

            this.UpdatePanelName();
            if (INTTable != null)
            {
                // Columns 13 and 25 carry the place and remove buttons. At column level they are
                // set to show text and no icon, while UpdateRowCells still gives each cell its own
                // images.
                INTTable.tableColumns[13].showIcon = false;
                INTTable.tableColumns[25].showIcon = false;
                INTTable.tableColumns[13].showText = true;
                INTTable.tableColumns[25].showText = true;
            }
        }

        public override string PanelHeader
        {
            get { return Localizer.GetString("panel.basket"); }
        }

        /// <summary>
        /// Position events are forwarded to SynchronizeBasketOrder like order events, so a basket
        /// row can also report a position opening.
        /// </summary>
        private void App_BasketOrderWasChanged(DataCache sender, IPosition position)
        {
            SynchronizeBasketOrder(position);
        }

        private void CreateBasketOrder_BasketOrderWasChanged(DataCache sender, Order order)
        {
            SynchronizeBasketOrder(order);
        }

        /// <summary>
        /// An account change can make every row's account choices and checks stale. All rows are
        /// dropped, and the search control is asked to repopulate.
        /// </summary>
        private void OnListOfOrderPropertiesHasChanged(string s)
        {
            INTTable?.ClearRows();
            searchControl1?.Repopulate();
        }

        /// <summary>
        /// Fills the table from the saved list chosen in the search control. Each saved entry is
        /// cloned and the row is built around the clone, so table edits do not change the cached
        /// entry until the list is saved. An empty list name leaves the table cleared. Any
        /// exception is logged and ends the refill early.
        /// </summary>
        public void OnSelectedNameListChanged()
        {
            try
            {
                if (INTTable != null && searchControl1 != null)
                {
                    INTTable.ClearRows();

                    string currListName = searchControl1.SelectedNameList;
                    if (!string.IsNullOrEmpty(currListName))
                    {
                        // GetBasketOrders may return null. In that case no rows are added, but the
                        // table has already been cleared.
                        List<BasketEntry> tableOrders = tradingForm_.DataCacheInstance.GetBasketOrders(currListName);
                        List<BasketEntry> rebillOrders = new List<BasketEntry>();
                        // The entries are copied into a new list before the loop, so the loop
                        // walks a list that this panel owns.
                        if (tableOrders != null)
                            rebillOrders.AddRange(tableOrders.ToArray());
                        if (rebillOrders != null)
                        {
                            for (int i = 0; i < rebillOrders.Count; i++)
                            {
                                // The clone starts from the source's instrument and context.
                                BasketEntry clone = new BasketEntry(rebillOrders[i].GetInstrument(), rebillOrders[i].GetContext());
                                if (clone.GetInstrument() != null)
                                {
                                    // When the clone has an instrument, it is set again from its
                                    // own description, any linked symbol is dropped, and the clone
                                    // is refreshed.
                                    clone.SetInstrument(clone.GetInstrument()?.InstrumentDescription);
                                    clone.SetLinkedSymbol((InstrumentDescription)null);
                                    clone.Refresh();
                                }

                                // CopyTo runs after the reset, so the saved entry's fields
                                // overwrite whatever the reset produced.
                                rebillOrders[i].CopyTo(clone);
                                BasketOrderItem info = new BasketOrderItem(clone, tradingForm_, tradingForm_.GetSessionSettings());
                                AddRow(info);
                                UpdateLinkedEditable(info);
                            }
                        }
                        // The layout is recomputed once after all rows are added, not once per
                        // row.
                        INTTable.UpdateLayout();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "BasketPanel::basketListCtrl_SelectedNameListChangedEvent");
            }
        }

        /// <summary>
        /// Links a cache order or position event back to a basket row. SubmitAllOrders tags each
        /// submitted entry with a group id of "Basket " plus the row index. An event whose group id
        /// starts with "Basket" and matches a row's id after Trim writes a success message into the
        /// first matching row. For example, an event with id "Basket 3 " matches the row tagged
        /// "Basket 3". A null group id or a missing table throws, and the empty catch ignores it.
        /// </summary>
        private void SynchronizeBasketOrder(Order order)
        {
            try
            {
                if (order.GetBasketGroupId().StartsWith("Basket"))
                {
                    foreach (TreeRow row in INTTable.rows)
                    {
                        BasketOrderItem item = row.tag as BasketOrderItem;
                        if (item != null && item.basket.BasketGroupId == order.GetBasketGroupId().Trim())
                        {
                            // The message is built from three parts: the localized word for
                            // position or order, the object's Id, and the localized "opened
                            // successfully" text.
                            item.basket.SetMessage($"{(order is IPosition ? Localizer.GetString("panel.BasketOrder.position") : Localizer.GetString("panel.BasketOrder.order"))} {((DataCacheBusinessObject)order).Id} {Localizer.GetString("panel.BasketOrder.openedSucessfully")}");
                            item.fireUpdate();
                            return;
                        }
                    }
                }
            }
            catch { }
        }

        // Places the basket orders on a worker thread
        private void placeOrder(object obj)
        {
            // Each entry is placed in turn. A failure on one entry is logged and the loop moves
            // on, so one bad order does not stop the rest.
            try
            {
                List<BasketEntry> orders = (List<BasketEntry>)obj;
                for (int i = 0; i < orders.Count; i++)
                {
                    try
                    {
                        controller.PlaceOrder(orders[i], true, PlacedFrom.PanelBasket);
                    }
                    catch (Exception ex)
                    {
                        Utils.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                // SubmitAllOrders assigns placingThread_ while holding a lock on this same list.
                // If the work finishes very quickly, this lock waits for that assignment, so the
                // null written here comes after the handle is stored and SubmitAllOrders does not
                // see a stale running thread.
                lock (obj)
                {
                    placingThread_ = null;
                }
            }
        }

        // Selects the next row that has an error message
        private void viewMessageButton_DoViewMessagesRequested(object sender, EventArgs e)
        {
            // The search starts just after the selected row when that row has an error, and at the
            // top otherwise. For example, with errors on rows 1 and 3 and row 3 selected, the
            // first pass starts at 4 and finds nothing, and the second pass wraps around to row 1.
            int index = 0;
            if (INTTable.SelectedRows.Count > 0 && INTTable.SelectedRows[0].tag is BasketOrderItem selected && selected.basket != null && !string.IsNullOrEmpty(selected.ErrorText))
            {
                // Rows are matched by reference. If the selected row is not in rows, FindIndex
                // returns -1 and the search starts at 0.
                index = INTTable.rows.FindIndex(m => (object)m == INTTable.SelectedRows[0]) + 1;
            }

            for (; index < INTTable.rows.Count; index++)
            {
                if (INTTable.rows[index].tag is BasketOrderItem item && !string.IsNullOrEmpty(item.ErrorText))
                {
                    INTTable.UnselectAllRows();
                    INTTable.SelectRow(INTTable.rows[index]);
                    return;
                }
            }

            // This is the wrap-around pass from the top. If no row has an error text, the
            // selection is left as it was.
            foreach (TreeRow row in INTTable.rows)
            {
                if (row.tag is BasketOrderItem item && item.basket != null && !string.IsNullOrEmpty(item.ErrorText))
                {
                    INTTable.UnselectAllRows();
                    INTTable.SelectRow(row);
                    return;
                }
            }
        }

        /// <summary>
        /// Submits every row that is both ready and ticked. It can ask for confirmation and handles
        /// a placing run that is still going. It then tags the chosen entries, clears their old
        /// messages, and hands the list to a worker. Nothing happens on an empty table or a missing
        /// totals panel.
        /// </summary>
        protected void SubmitAllOrders()
        {
            try
            {
                if (INTTable == null || manager_ == null || INTTable.rows.Count == 0)
                {
                    return;
                }

                // The confirmation dialog appears only when the setting is on. Any answer other
                // than Yes cancels the whole submit.
                if (Utils.IsBasketSubmitConfirmationEnabled() && AdvancedMessageBox.ShowWithOptions(Localizer.GetString("panel.BasketOrder.submitall"), BasketPlacementUtils.GetApplicationTitle(), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.None, true, null, null, true) != DialogResult.Yes)
                {
                    return;
                }

                // Aborting only runs when the user agrees. If they refuse, no second placing run is
                // started.
                if (placingThread_ != null && AdvancedMessageBox.ShowWithOptions("Previous request did not finished yet. Cancel it?", BasketPlacementUtils.GetApplicationTitle(), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.None, true, null, null, true) == DialogResult.Yes)
                {
                    try
                    {
                        // Any exception from Abort is swallowed, and the handle is cleared so that
                        // a new run can start below.
                        placingThread_.Abort();
                        placingThread_ = null;
                    }
                    catch
                    {
                    }
                }
                else if (placingThread_ != null)
                {
                    return;
                }

                // bindObjectEditableR set to true makes a cell read-only. Every place button is
                // locked while entries are being collected and tagged.
                for (int i = 0; i < INTTable.rows.Count; i++)
                {
                    INTTable.rows[i].cells[13].bindObjectEditableR = true;
                }

                List<BasketEntry> orders = new List<BasketEntry>();
                for (int i = 0; i < INTTable.rows.Count; i++)
                {
                    try
                    {
                        // Rows without an item, basket or row link are skipped. Any exception on a
                        // row is swallowed, so that row is left out of the batch.
                        BasketOrderItem info = INTTable.rows[i].tag as BasketOrderItem;
                        if (info == null || info.basket == null || info.basketRow == null)
                        {
                            continue;
                        }

                        // IsReadyToSend is set by UpdateRowCells for column 13 from the
                        // trading-allowed check. Rows that fail that check are never submitted.
                        if (!info.basket.IsReadyToSend)
                        {
                            continue;
                        }

                        // Every ready row loses its earlier group id, so SynchronizeBasketOrder
                        // stops matching ready rows that are left out of this run. Ticked rows get
                        // "Basket " plus their table index, for example "Basket 0" and "Basket 2",
                        // which is unique within the run.
                        info.basket.BasketGroupId = null;
                        if (info.basket.IsSelected())
                        {
                            // Old status text is cleared and the row is refreshed, so a message
                            // from an earlier run does not stay next to a new submission.
                            info.basket.SetMessage("");
                            info.fireUpdate();
                            info.basket.BasketGroupId = "Basket " + i.ToString();
                            // placingBasket is the target of the controller's status callbacks for
                            // a single-row placement. Clearing it keeps batch progress from being
                            // written into one row.
                            placingBasket = null;
                            orders.Add(info.basket);
                        }
                    }
                    catch
                    {
                    }
                }

                // Afterwards every place cell is made editable again, whatever its state before.
                // The next UpdateRowCells call for column 13, made from RecalculateTotal, sets it
                // back from IsReadyToSend.
                for (int i = 0; i < INTTable.rows.Count; i++)
                {
                    INTTable.rows[i].cells[13].bindObjectEditableR = false;
                }

                INTTable.RefreshRows();

                if (orders.Count > 0)
                {
                    // The totals panel is told how many orders to expect before the worker starts.
                    manager_.StartSubmit(orders.Count);
                    // The lock on the list pairs with the lock in placeOrder's finally block, as
                    // explained there.
                    lock (orders)
                    {
                        placingThread_ = ThreadPoolHelper.QueueWork(new WaitCallback(placeOrder), orders);
                    }
                }
                else
                {
                    // Shown when no row was both ready and ticked.
                    AdvancedMessageBox.ShowError(Localizer.GetString("panel.BasketOrder.NoSelected"), BasketPlacementUtils.GetApplicationTitle());
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Applies the amount from the totals panel to every ticked row, in one of two ways chosen
        /// by SizeAmountKind. In kind 0 each row gets the size times its lot amount, so size 3 and
        /// lot amount 2 give 6. Otherwise the size is shared out in proportion to lot amounts: size
        /// 10 across lot amounts 2 and 3 gives a ratio of 2, so the rows get 4 and 6. Those results
        /// are then limited to each row's minimum and maximum and rounded.
        /// </summary>
        private void manager_SizeAmountChangeRequested(object sender, EventArgs e)
        {
            decimal size = decimal.One;

            if (manager_ != null)
            {
                size = manager_.SizeAmount;
            }

            if ((int)manager_.SizeAmountKind == 0)
            {
                // Every selected order gets the size amount multiplied by its lots
                try
                {
                    foreach (TreeRow row in INTTable.rows)
                    {
                        BasketOrderItem info = row.tag as BasketOrderItem;
                        if (info != null && info.basket.IsSelected())
                        {
                            // Both the current and the source amount are set, as an edit of the
                            // amount cell does.
                            info.basket.SetAmount((double)size * info.basket.GetLotAmount());
                            info.basket.SetSourceAmount((double)size * info.basket.GetLotAmount());
                            info.fireUpdate();
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                // The size amount is split among the selected orders
                decimal totalSize = 0;
                foreach (TreeRow row in INTTable.rows)
                {
                    BasketOrderItem info = row.tag as BasketOrderItem;
                    if (info != null && info.basket.IsSelected())
                    {
                        totalSize += (decimal)info.basket.GetLotAmount();
                    }
                }

                // The total is forced to 1 when no row is ticked or all lot amounts are zero,
                // which avoids dividing by zero. With no ticked rows, the loop below changes
                // nothing.
                if (totalSize == 0)
                {
                    totalSize = 1;
                }

                totalSize = size / totalSize;

                foreach (TreeRow row in INTTable.rows)
                {
                    BasketOrderItem info = row.tag as BasketOrderItem;
                    if (info != null && info.basket.IsSelected())
                    {
                        // The minimum is looked up by instrument description and product type. The
                        // maximum is looked up by instrument, the row's account and product type,
                        // all from the current user's data cache.
                        decimal minAmount = (decimal)AppContext.CurrentUser().DataCacheInstance.getMinAmount(info.basket.GetInstrument()?.InstrumentDescription, (SessionSettings)null, info.basket.ProductType);
                        decimal maxAmount = (decimal)AppContext.CurrentUser().DataCacheInstance.getMaxAmount(info.basket.GetInstrument(), AppContext.CurrentUser().DataCacheInstance.GetAccountCache().getAccountById(info.basket.GetAccountId()), info.basket.ProductType);

                        decimal amount = (decimal)info.basket.GetLotAmount() * totalSize;
                        // The amount is first limited to the range from minAmount to maxAmount.
                        if (amount < minAmount)
                        {
                            amount = minAmount;
                        }
                        if (amount > maxAmount)
                        {
                            amount = maxAmount;
                        }

                        // A nonzero minimum becomes the rounding step. When there is no minimum,
                        // the instrument's amount increment is used.
                        if (minAmount != 0)
                        {
                            amount = AdvancedNumeric.RoundTo(amount, minAmount);
                        }
                        else
                        {
                            decimal increment = (decimal)AppContext.CurrentUser().DataCacheInstance.getAmountIncrement(info.basket.GetInstrument()?.InstrumentDescription);
                            amount = AdvancedNumeric.RoundTo(amount, increment);
                        }
                        info.basket.SetAmount((double)amount);
                        info.basket.SetSourceAmount((double)amount);
                        info.fireUpdate();
                    }
                }
            }

            // The search control is notified and the rows are refreshed once, after all amounts
            // have changed.
            searchControl1.UpdateBasketPanel();

            INTTable.RefreshRows();
        }

        /// <summary>
        /// Works out the amount limits that the totals panel allows. For each row with an
        /// instrument it takes the minimum amount and lot step times the lot size, and keeps the
        /// smallest of each. For example, a row with minimum 0.01 and lot size 100000 gives 1000,
        /// and a row with minimum 1 and lot size 1 gives 1, so the result is 1. If either result is
        /// zero, including on an empty table, the panel keeps its previous limits.
        /// </summary>
        private void UpdateAmountLimits()
        {
            try
            {
                if (INTTable != null)
                {
                    decimal minAmount = 0;
                    decimal amountStep = 0;
                    bool seeded = false;
                    for (int i = 0; i < INTTable.rows.Count; i++)
                    {
                        BasketOrderItem row = INTTable.rows[i].tag as BasketOrderItem;
                        if (row != null && row.basket != null && row.basket.GetInstrument() != null)
                        {
                            Instrument2 instrument = row.basket.GetInstrument();
                            // The minimum is read with ProductType.Default and the session
                            // settings, not with the row's own product type.
                            decimal tempMinAmount = (decimal)((ICachedObject)instrument).DataCache.GetMinAmount(instrument != null ? instrument.InstrumentDescription : null, AppContext.CurrentUser().GetSessionSettings(), ProductType.Default);
                            decimal tempAmountStep = (decimal)((ICachedObject)instrument).DataCache.GetLotStep(instrument != null ? instrument.InstrumentDescription : null);
                            tempMinAmount *= (decimal)instrument.LotSize;
                            tempAmountStep *= (decimal)instrument.LotSize;
                            // The first row with an instrument seeds the values and later rows
                            // keep the smallest.
                            if (!seeded)
                            {
                                seeded = true;
                                minAmount = tempMinAmount;
                                amountStep = tempAmountStep;
                            }
                            else
                            {
                                if (tempMinAmount < minAmount)
                                    minAmount = tempMinAmount;
                                if (tempAmountStep < amountStep)
                                    amountStep = tempAmountStep;
                            }
                        }
                    }
                    if (minAmount != 0 && amountStep != 0)
                    {
                        // The minimum passed on is never below 1.
                        if (minAmount < 1)
                            minAmount = 1;
                        manager_.SetAmountLimits(minAmount, amountStep);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Finds every row whose basket is the same object as the updated entry, matching by
        /// reference. It rebuilds that row's item and all its cell formats, then refreshes the
        /// table once.
        /// </summary>
        private void controller_OrderUpdated(BasketEntry basketOrder)
        {
            try
            {
                if (INTTable != null)
                {
                    for (int i = 0; i < INTTable.rows.Count; i++)
                    {
                        BasketOrderItem row = INTTable.rows[i].tag as BasketOrderItem;
                        if (row != null && row.basketRow != null && (object)row.basket == basketOrder)
                        {
                            row.basketRow.updateItem(row);
                            UpdateRowCells(-1, INTTable.rows[i]);
                        }
                    }

                    INTTable.RefreshRows();
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Writes a "preparing parameters" message only during a single-row placement. A batch
        /// submit clears placingBasket, so nothing is written then.
        /// </summary>
        private void controller_Preparing()
        {
            if (placingBasket != null && placingBasket.basket != null && placingBasket.basketRow != null)
            {
                placingBasket.basket.SetMessage(Localizer.GetString("panel.BasketOrder.preparingParams"));
                placingBasket.basketRow.updateItem(placingBasket);
            }
        }

        /// <summary>
        /// Status text from the controller goes into the row being placed and refreshes it.
        /// </summary>
        private void controller_StatusChanged(string s)
        {
            if (placingBasket != null)
            {
                placingBasket.basket.SetMessage(s);
                placingBasket.fireUpdate();
            }
        }

        /// <summary>
        /// When called from a thread other than the one that owns manager_, the call is re-posted
        /// to it with BeginInvoke, so row and panel updates happen on the UI thread.
        /// </summary>
        private void controller_BlockChanged(bool block)
        {
            if (manager_.InvokeRequired)
            {
                manager_.BeginInvoke(new Action<bool>(controller_BlockChanged), new object[] { block });
                return;
            }

            // A true block marks the row as "placing order". A false block ends the single-row
            // placement by clearing placingBasket.
            if (placingBasket != null)
            {
                if (block)
                {
                    placingBasket.basket.SetMessage(Localizer.GetString("panel.BasketOrder.placingOrder"));
                    placingBasket.fireUpdate();
                }
                else
                    placingBasket = null;
            }

            // When block is false, placingBasket is always null by this point, so every unblock
            // tells the totals panel that the controller request has finished.
            if (!block && placingBasket == null)
                manager_.SetControllerRequestToFalse();
        }

        /// <summary>
        /// New entries from the controller get a row, and the search control is told that the
        /// basket content changed.
        /// </summary>
        private void controller_OrderCreated(BasketEntry basketOrder)
        {
            try
            {
                if (basketOrder != null)
                {
                    AddBasketOrderToTable(basketOrder);
                    searchControl1.UpdateBasketPanel();
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "BasketPanel::OnCrateBasketOrder");
            }
        }

        /// <summary>
        /// Builds the popup menu and the table. Each custom menu item's Tag holds the same key that
        /// preparePopup later passes to GetMenuCommandById, which is how those items are found
        /// again to enable or disable them.
        /// </summary>
        public override void jbInit()
        {
            addBasketToolStripMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.BasketOrder.menu.AddBasket"));
            addBasketToolStripMenuItem.Tag = "panel.BasketOrder.menu.AddBasket";
            addBasketToolStripMenuItem.Click += addBasketToolStripMenuItem_Click;
            dataGridPopup.Items.Add(addBasketToolStripMenuItem);

            loadFromToolStripMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.BasketOrder.menu.EditOrder"));
            loadFromToolStripMenuItem.Tag = "panel.BasketOrder.menu.EditOrder";
            loadFromToolStripMenuItem.Click += OnEditOrderClicked;
            dataGridPopup.Items.Add(loadFromToolStripMenuItem);

            removeBasketToolStripMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.BasketOrder.menu.RemoveBasket"));
            removeBasketToolStripMenuItem.Tag = "panel.BasketOrder.menu.RemoveBasket";
            removeBasketToolStripMenuItem.Click += removeSymbol;
            dataGridPopup.Items.Add(removeBasketToolStripMenuItem);

            removeAllBasketToolStripMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.BasketOrder.menu.RemoveAllBasket"));
            removeAllBasketToolStripMenuItem.Tag = "panel.BasketOrder.menu.RemoveAllBasket";
            removeAllBasketToolStripMenuItem.Click += removeAllSymbol;
            dataGridPopup.Items.Add(removeAllBasketToolStripMenuItem);

            dataGridPopup.Items.Add(new ToolStripSeparator());

            // The list-manager submenu starts empty. preparePopup fills it from the search control
            // each time the menu opens.
            ListMangerMenuItem = new ToolStripMenuItem(Localizer.GetString("panel.BasketOrder.menu.ListManager"));
            dataGridPopup.Items.Add(ListMangerMenuItem);

            dataGridPopup.Items.Add(new ToolStripSeparator());

            BuildPopupMenu(true);
            INTTable = new QuickTable2();
            // The table is given an empty BasketOrderItem, built with null arguments, as its row
            // class.
            INTTable.setRowClass(new BasketOrderItem(null, null, null), this);
            INTTable.popupMenu = dataGridPopup;
            INTTable.disableScrollOnColumnClick = true;
            INTTable.UseClosedEndedList = true;
            INTTable.showTotals = false;

            INTTable.KeyDown += table_KeyDown;
            // Column 2, the symbol, gets a plain ColumnStyle. Column 29 is hidden when its title
            // key has no translation. Columns 30 and 32 use PositionColumnStyle.
            INTTable.tableColumns[2].colType = new ColumnStyle(false);
            INTTable.tableColumns[29].Hidden = Localizer.IsKeyMissing(INTTable.tableColumns[29].titleKey);
            INTTable.tableColumns[30].colType = new PositionColumnStyle();
            INTTable.tableColumns[32].colType = new PositionColumnStyle();

            Controls.Add(INTTable);

            ResizePanel(794, 350);
            CenterOnOwner();
            INTTable.Dock = DockStyle.Fill;
            INTTable.BringToFront();

            ProcessHotkeysMenu();

            // The columns are moved into a fixed display order. The remove column and the place
            // column get the largest indexes, 100 and 101.
            INTTable.tableColumns[17].DisplayIndex = 7;
            INTTable.tableColumns[7].DisplayIndex = 8;
            INTTable.tableColumns[8].DisplayIndex = 9;
            INTTable.tableColumns[22].DisplayIndex = 10;
            INTTable.tableColumns[9].DisplayIndex = 11;
            INTTable.tableColumns[23].DisplayIndex = 12;
            INTTable.tableColumns[10].DisplayIndex = 13;
            INTTable.tableColumns[11].DisplayIndex = 14;
            INTTable.tableColumns[14].DisplayIndex = 15;
            INTTable.tableColumns[15].DisplayIndex = 16;
            INTTable.tableColumns[26].DisplayIndex = 17;
            INTTable.tableColumns[16].DisplayIndex = 18;
            INTTable.tableColumns[27].DisplayIndex = 19;
            INTTable.tableColumns[19].DisplayIndex = 20;
            INTTable.tableColumns[24].DisplayIndex = 21;
            INTTable.tableColumns[20].DisplayIndex = 22;
            INTTable.tableColumns[21].DisplayIndex = 23;
            INTTable.tableColumns[12].DisplayIndex = 24;
            INTTable.tableColumns[18].DisplayIndex = 25;
            INTTable.tableColumns[25].DisplayIndex = 100;
            INTTable.tableColumns[13].DisplayIndex = 101;

            INTTable.UpdateLayout();
            // Cell edits go to list2_AfterEditItem, and button clicks in the place or remove cells
            // go to INTTable_ConfigurableCellButtonClickedEvent. destroy detaches these handlers.
            INTTable.AfterEdit += new QuickTable2.CellEditedHandler(list2_AfterEditItem);
            INTTable.AfterButton += new QuickTable2.CellButtonHandler(INTTable_ConfigurableCellButtonClickedEvent);
            INTTable.onInteractiveSelectionStart = new QuickTable2.AmountFormatterHandler(SetAmountText);

            // Ctrl+C and Ctrl+V are handled in OnPreviewCopyPaste.
            INTTable.PreviewKeyDown += OnPreviewCopyPaste;
            HelpTopic = "basketPanel.helpIndex";
        }

        /// <summary>
        /// Saving adds one "basketListElement" element, with the Name "BasketOrders", to the base
        /// settings. It holds one child per row, taken from that row's basket ToXml, and null
        /// results are skipped. If anything throws, such as a row with a null basket, the error is
        /// logged and plain base settings are returned without any rows.
        /// </summary>
        public override XmlElement XmlSettings
        {
            get
            {
                try
                {
                    XmlElement objfxField = XmlDocumentFactory.Document.CreateElement("basketListElement");
                    objfxField.SetAttribute("Name", "BasketOrders");

                    for (int i = 0; i < INTTable.rows.Count; i++)
                    {
                        BasketOrderItem info = INTTable.rows[i].tag as BasketOrderItem;
                        if (info != null)
                        {
                            XmlElement e1 = info.basket.ToXml();
                            if (e1 != null)
                            {
                                objfxField.AppendChild(e1);
                            }
                        }
                    }
                    XmlElement e = base.XmlSettings;
                    e.AppendChild(objfxField);
                    return e;
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "BasketPanel::XmlSettings(get)");
                }

                return base.XmlSettings;
            }

            // Loading ignores a null element and applies base settings before anything else. It
            // then clears all rows and adds a row for each entry in each "basketListElement". A
            // maxCount of -1 means no limit. Otherwise a saved list longer than the limit is not
            // loaded at all and a message is shown. For example, with a limit of 50, a list of 60
            // loads none of its entries.
            set
            {
                try
                {
                    if (value == null)
                        return;

                    base.XmlSettings = value;

                    // Rows are disposed and removed first, so a restore replaces the table and
                    // does not add to it.
                    removeAllSymbols_internal();

                    foreach (XmlNode node in value.ChildNodes)
                    {
                        if (node.Name != "basketListElement")
                            continue;

                        XmlNodeList ords = node.ChildNodes;

                        int maxCount = WorkspaceRegistry.GetMaxCount(this.ToString(), Utils.ThrottleKind.Rows);
                        if (maxCount == -1 || ords.Count <= maxCount)
                        {
                            foreach (XmlNode ordItem in ords)
                            {
                                // Entries that FromXml cannot rebuild return null and are skipped.
                                BasketEntry order = BasketEntry.FromXml((XmlElement)ordItem);
                                if (order != null)
                                {
                                    AddBasketOrderToTable(order);
                                }
                            }
                        }
                        else
                        {
                            // The message names the panel through the "BASKETPANEL" key, the same
                            // string that ToString returns.
                            AdvancedMessageBox.ShowErrorMarshaled(Localizer.GetString("error.Throtling.Rows", new string[] { Utils.GetThrotlingName("BASKETPANEL") }, null), "Info");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "BasketPanel::XmlSettings(set)");
                }
            }
        }

        /// <summary>
        /// Tear-down runs in this order: cache events, table handlers, the search control, the
        /// totals panel, the controller, then the menu items. After that it clears placingBasket,
        /// disposes the row items, and calls base.destroy last.
        /// </summary>
        public override void destroy()
        {
            if (tradingForm_ != null)
            {
                tradingForm_.DataCacheInstance.GetOrderEvents()
                    .RemoveOrderUpdated(new Action<DataCache, Order>(CreateBasketOrder_BasketOrderWasChanged));
                tradingForm_.DataCacheInstance.GetOrderEvents()
                    .RemovePositionUpdated(new PositionChangedHandler(App_BasketOrderWasChanged));
                tradingForm_.DataCacheInstance.GetOrderEvents()
                    .RemovePositionCreated(new PositionChangedHandler(App_BasketOrderWasChanged));
                tradingForm_.DataCacheInstance.RemoveAccountChanged(new AccountChangedHandler(OnListOfOrderPropertiesHasChanged));
            }

            if (INTTable != null)
            {
                INTTable.KeyDown -= this.table_KeyDown;
                INTTable.AfterEdit -= new QuickTable2.CellEditedHandler(list2_AfterEditItem);
                INTTable.AfterButton -= new QuickTable2.CellButtonHandler(INTTable_ConfigurableCellButtonClickedEvent);
                INTTable.PreviewKeyDown -= this.OnPreviewCopyPaste;
                INTTable.onInteractiveSelectionStart = null;
            }

            if (searchControl1 != null)
            {
                searchControl1.SelectedNameListChanged -= new ActionCallback(OnSelectedNameListChanged);
                searchControl1.AddBasketRequested -= new ActionCallback(addBasketToolStripMenuItem_Click);
                searchControl1.Dispose();
                searchControl1 = null;
            }

            if (manager_ != null)
            {
                this.manager_.SizeAmountChangeRequested -= this.manager_SizeAmountChangeRequested;
                this.manager_.SubmitAllRequested -= new ActionCallback(SubmitAllOrders);
                this.manager_.ViewMessagesRequested -= viewMessageButton_DoViewMessagesRequested;

                manager_.Dispose();
                manager_ = null;
            }

            if (controller != null)
            {
                this.controller.BlockChanged -= new Action<bool>(controller_BlockChanged);
                this.controller.StatusChanged -= new Action<string>(controller_StatusChanged);
                this.controller.Preparing -= new Action(controller_Preparing);
                this.controller.OrderUpdated -= new Action<BasketEntry>(controller_OrderUpdated);
                this.controller.OrderCreated -= new Action<BasketEntry>(controller_OrderCreated);

                controller.Dispose();
                controller = null;
            }

            // The submenu holds items taken from the search control, so it is emptied before the
            // panel goes away.
            ListMangerMenuItem?.DropDownItems?.Clear();

            if (addBasketToolStripMenuItem != null)
            {
                addBasketToolStripMenuItem.Click -= addBasketToolStripMenuItem_Click;
                addBasketToolStripMenuItem = null;
            }

            if (loadFromToolStripMenuItem != null)
            {
                loadFromToolStripMenuItem.Click -= OnEditOrderClicked;
                loadFromToolStripMenuItem = null;
            }

            if (removeBasketToolStripMenuItem != null)
            {
                removeBasketToolStripMenuItem.Click -= removeSymbol;
                removeBasketToolStripMenuItem = null;
            }

            if (removeAllBasketToolStripMenuItem != null)
            {
                removeAllBasketToolStripMenuItem.Click -= removeAllSymbol;
                removeAllBasketToolStripMenuItem = null;
            }

            placingBasket = null;

            // removeAllSymbols disposes each row's item but does not remove the rows.
            removeAllSymbols();

            base.destroy();
        }

        /// <summary>
        /// Only a docked panel repopulates. populated_ stays false during the refill, and in an
        /// undocked panel it never turns true, so RecalculateTotal does not push basket updates to
        /// the search control. The finally block sets it to true even when Repopulate throws.
        /// </summary>
        public override void populate()
        {
            populated_ = false;
            if (widgetDockState != PanelState.Docked)
            {
                return;
            }
            try
            {
                searchControl1.Repopulate();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "BasketPanel::populate");
            }
            finally
            {
                populated_ = true;
            }
        }

        /// <summary>
        /// Sets edit states for the price (6), column 17, order property (22) and order property
        /// value (23) cells, based on the order type code. For codes 10030 and 10073, the first
        /// entry of OrderProperties decides which is open: the price-like cell (6 or 17) with it,
        /// cell 23 without it. Other codes leave the cells unchanged.
        /// </summary>
        protected virtual void UpdateLinkedEditable(BasketOrderItem item)
        {
            try
            {
                if (item == null || item.basket == null)
                {
                    return;
                }

                if (item.basket.GetOrderType() == 10031)
                {
                    SetCellEditable(item, 6, false);
                    SetCellEditable(item, 17, false);
                    SetCellEditable(item, 22, false);
                    SetCellEditable(item, 23, false);
                }
                else if (item.basket.GetOrderType() == 10030)
                {
                    SetCellEditable(item, 6, item.basket.GetOrderProperty() == item.basket.OrderProperties[0]);
                    SetCellEditable(item, 17, false);
                    SetCellEditable(item, 22, true);
                    SetCellEditable(item, 23, item.basket.GetOrderProperty() != item.basket.OrderProperties[0]);
                }
                else if (item.basket.GetOrderType() == 10073)
                {
                    SetCellEditable(item, 6, false);
                    SetCellEditable(item, 17, item.basket.GetOrderProperty() == item.basket.OrderProperties[0]);
                    SetCellEditable(item, 22, true);
                    SetCellEditable(item, 23, item.basket.GetOrderProperty() != item.basket.OrderProperties[0]);
                }
                else if (item.basket.GetOrderType() == 10033 || item.basket.GetOrderType() == 10076 || item.basket.GetOrderType() == 10060)
                {
                    SetCellEditable(item, 6, true);
                    SetCellEditable(item, 17, true);
                    SetCellEditable(item, 22, false);
                    SetCellEditable(item, 23, false);
                }
                else if (item.basket.GetOrderType() == 10034)
                {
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
        /// Refreshes the controller state, then enables both submit buttons only when some row is
        /// ready and the totals panel has not locked submits. It then recomputes the row errors.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();

            controller?.UpdateState();

            if (manager_ != null)
            {
                manager_.SubmitButton.Enabled = !noReadyOrders_ && !manager_.IsSubmitLocked;
            }

            if (searchControl1 != null)
            {
                searchControl1.SubmitEnabled = !noReadyOrders_ && !manager_.IsSubmitLocked;
            }

            UpdateErrors();
        }

        /// <summary>
        /// Uses two different meanings of "selected". The message comes from the first row
        /// highlighted in the table. The count and cell marks cover rows ticked through their own
        /// IsSelected flag. Each ticked row with error text gets red cells chosen by matching the
        /// text against localized messages. Rows that are not ticked, or have no error, are
        /// cleared.
        /// </summary>
        private void UpdateErrors()
        {
            // An empty table clears the message. The rest of the method still runs and ends by
            // clearing it again.
            if (INTTable.rows.Count == 0)
            {
                manager_.ErrorMessage = null;
            }

            string error = null;
            int errorCount;
            // The error text is taken from the first highlighted row that has a basket, even when
            // that text is empty.
            foreach (TreeRow row in INTTable.SelectedRows)
            {
                if (row.tag is BasketOrderItem && ((BasketOrderItem)row.tag).basket != null)
                {
                    error = ((BasketOrderItem)row.tag).ErrorText;
                    break;
                }
            }

            errorCount = 0;
            foreach (TreeRow row in INTTable.rows)
            {
                if (row.tag is BasketOrderItem && ((BasketOrderItem)row.tag).basket != null)
                {
                    BasketOrderItem info = (BasketOrderItem)row.tag;
                    string text = info.ErrorText;
                    if (!string.IsNullOrEmpty(text) && info.basket.IsSelected())
                    {
                        // The account, symbol and price cells are cleared first, because the chain
                        // below marks only one of them. Cell 17 is not in this list.
                        ClearCellErrors(row, 1, 2, 6);

                        // Quantity-limit messages mark the amount cell (10).
                        if (text.Contains(Localizer.GetString("general.trading.qtyMoreMaxQty")) || text.Contains(Localizer.GetString("general.trading.qtyLessMinQty")))
                        {
                            MarkCellError(row, 10, text);
                        }
                        else
                        {
                            ClearCellErrors(row, 10);
                        }

                        // In market-orders-only mode, any order type other than 10030 marks the
                        // order type cell (5).
                        if (info.basket.GetOrderType() != 10030 && ApplicationState.IsMarketOrdersOnly())
                        {
                            MarkCellError(row, 5, text);
                        }
                        else
                        {
                            ClearCellErrors(row, 5);
                        }

                        // Stop-loss price messages mark cell 30. A message that stops are not
                        // allowed in the trading session marks both 30 and 32, and no match clears
                        // both.
                        if (text.Contains(Localizer.GetString("general.trading.slMoreOpenPrice")) || text.Contains(Localizer.GetString("general.trading.slLessOpenPrice")))
                        {
                            MarkCellError(row, 30, text);
                        }
                        else if (text.Contains(Localizer.GetString("general.trading.Stop.NotAllowed.ByTradingSession")))
                        {
                            MarkCellError(row, 30, text);
                            MarkCellError(row, 32, text);
                        }
                        else
                        {
                            ClearCellErrors(row, 30);
                            ClearCellErrors(row, 32);
                        }

                        // The same is done for take profit, with cells 31 and 33.
                        if (text.Contains(Localizer.GetString("general.trading.tpLessOpenPrice")) || text.Contains(Localizer.GetString("general.trading.tpMoreOpenPrice")))
                        {
                            MarkCellError(row, 31, text);
                        }
                        else if (text.Contains(Localizer.GetString("general.trading.Limit.NotAllowed.ByTradingSession")))
                        {
                            MarkCellError(row, 31, text);
                            MarkCellError(row, 33, text);
                        }
                        else
                        {
                            ClearCellErrors(row, 31);
                            ClearCellErrors(row, 33);
                        }

                        // The symbol and account messages are compared for exact equality, unlike
                        // the Contains checks above. Any other text goes to a cell picked by order
                        // type.
                        if (text == Localizer.GetString("general.trading.Symbol is unknown."))
                        {
                            MarkCellError(row, 2, text);
                        }
                        else if (text == Localizer.GetString("general.trading.Account is unknown."))
                        {
                            MarkCellError(row, 1, text);
                        }
                        else if (info.basket.GetOrderType() == 10033)
                        {
                            MarkCellError(row, 17, text);
                        }
                        else if (info.basket.GetOrderType() == 10073 || info.basket.GetOrderType() == 10034)
                        {
                            MarkCellError(row, 17, text);
                        }
                        else if (info.basket.GetOrderType() == 10076)
                        {
                            if (text.Contains(Localizer.GetString("general.trading.limitSellMoreBid")) || text.Contains(Localizer.GetString("general.trading.limitBuyLessAsk")))
                            {
                                MarkCellError(row, 6, text);
                            }
                            else
                            {
                                ClearCellErrors(row, 6);
                            }

                            if (text.Contains(Localizer.GetString("general.trading.stopBuyMoreAsk")) || text.Contains(Localizer.GetString("general.trading.stopSellLessBid")))
                            {
                                MarkCellError(row, 17, text);
                            }
                            else
                            {
                                ClearCellErrors(row, 17);
                            }
                        }
                        else
                        {
                            MarkCellError(row, 6, text);
                        }

                        // errorCount counts ticked rows with any error text, not marked cells.
                        errorCount++;
                    }
                    else
                    {
                        ClearCellErrors(row, 1, 2, 5, 6, 17, 10, 30, 31, 32, 33);
                    }
                }
            }

            // When a selected row's own error is shown, the table is redrawn and the method
            // returns early.
            if (!string.IsNullOrEmpty(error))
            {
                INTTable.reDraw();
                manager_.ErrorMessage = error;
                // With more than one error row, the button reads "Next" and cycles through them
                // through viewMessageButton_DoViewMessagesRequested. With one, it reads "View".
                if (errorCount > 1)
                {
                    manager_.ErrorButtonText = Localizer.GetString("panel.basketPanel.Next");
                    return;
                }
                manager_.ErrorButtonText = Localizer.GetString("panel.basketPanel.View");
                return;
            }

            // With no message from a highlighted row, the panel shows a summary built from the
            // count. For example, 2 error rows fill "SavedOrders.Errors" with "2".
            if (errorCount > 0)
            {
                manager_.ErrorMessage = string.Format(Localizer.GetString("SavedOrders.Errors", new string[] { errorCount.ToString() }, null));
            }
            else
            {
                manager_.ErrorMessage = null;
            }
            manager_.ErrorButtonText = Localizer.GetString("panel.basketPanel.View");
            INTTable.reDraw();
        }

        /// <summary>
        /// The red background and tooltip set here also matter elsewhere. UpdateRiskCellsEditable
        /// treats a non-null tooltip on cells 30 to 33 as an error and keeps the cell editable.
        /// </summary>
        private void MarkCellError(TreeRow row, int columnIndex, string errorText)
        {
            row.cells[columnIndex].backBrush = ThemeManager.Current2().Palette.TableValueRedBackColorBrush;
            row.cells[columnIndex].toolTip = errorText;
        }

        /// <summary>
        /// Clearing the tooltips on cells 30 to 33 can make UpdateRiskCellsEditable lock those
        /// cells again when permissions do not allow them.
        /// </summary>
        private void ClearCellErrors(TreeRow row, params int[] columnIndexes)
        {
            for (int i = 0; i < columnIndexes.Length; i++)
            {
                int columnIndex = columnIndexes[i];
                row.cells[columnIndex].backBrush = null;
                // The symbol cell keeps its hint
                if (columnIndex != 2)
                {
                    row.cells[columnIndex].toolTip = null;
                }
            }
        }

        /// <summary>
        /// When the row count is within the workspace limit, each row's account is set again from
        /// its id and its instrument is looked up again in the instrument cache. Over the limit,
        /// all rows are cleared and a message is shown. Totals, the product-type column and column
        /// settings are refreshed afterwards.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();

            int maxCount = WorkspaceRegistry.GetMaxCount(this.ToString(), Utils.ThrottleKind.Rows);
            if (maxCount == -1 || INTTable.rowCount <= maxCount)
            {
                foreach (TreeRow row in INTTable.rows)
                {
                    BasketOrderItem info = row.tag as BasketOrderItem;
                    if (info != null && info.basket != null)
                    {
                        info.basket.SetAccount(info.basket.GetAccountId());
                        if (info.basket.GetInstrument() != null)
                        {
                            // Looking up by description swaps in the cache's current instrument
                            // object for the row.
                            info.basket.UpdateInstrument(((IInstrumentSource)AppContext.CurrentUser().DataCacheInstance.GetInstrumentCache()).FindInstrument(info.basket.GetInstrument()?.InstrumentDescription));
                        }
                    }
                }
            }
            else
            {
                INTTable.ClearRows();
                AdvancedMessageBox.ShowErrorMarshaled(Localizer.GetString("error.Throtling.Rows", new string[] { Utils.GetThrotlingName("BASKETPANEL") }, null), "Info");
            }

            this.RecalculateTotal();
            if (INTTable != null)
            {
                INTTable.tableColumns[34].Hidden = !Utils.ShowProductType;
                INTTable.ApplyColumnSettings();
                INTTable.reDraw();
            }
        }

        /// <summary>
        /// Keeps derived state in step with the rows. It tells the search control when the table
        /// differs from the saved list, recomputes noReadyOrders_, and rebuilds the place,
        /// order-type and, after an offset-mode switch, stop and take-profit cells. It does nothing
        /// while Updating or FirstPopulateRows is set.
        /// </summary>
        public override void RecalculateTotal()
        {
            try
            {
                controller?.RefreshState();

                if (INTTable == null || INTTable.rows == null || Updating || FirstPopulateRows)
                    return;

                INTTable.RefreshTotals();

                bool doUpdate = false;

                string nameList = searchControl1.SelectedNameList;

                if (!string.IsNullOrEmpty(nameList))
                {
                    List<BasketEntry> tableOrders = tradingForm_.DataCacheInstance.GetBasketOrders(nameList);

                    if (tableOrders != null)
                    {
                        List<BasketEntry> rebillOrders = new List<BasketEntry>();
                        for (int i = 0; i < INTTable.rows.Count; i++)
                        {
                            if (INTTable.rows[i].tag is BasketOrderItem basketOrderItem && basketOrderItem.basket != null)
                                rebillOrders.Add(basketOrderItem.basket);
                        }

                        // Rows differ from the saved list when the counts differ or a saved entry
                        // has no IsSameAs match among the rows. With saved [A, A] and rows [A, B],
                        // both saved entries find A, so no update is flagged.
                        if (tableOrders.Count == rebillOrders.Count)
                        {
                            for (int i = 0; i < tableOrders.Count; i++)
                            {
                                bool found = false;
                                for (int j = 0; j < rebillOrders.Count; j++)
                                {
                                    if (tableOrders[i].IsSameAs(rebillOrders[j]))
                                        found = true;
                                }
                                if (!found)
                                {
                                    doUpdate = true;
                                    break;
                                }
                            }
                        }
                        else
                            doUpdate = true;
                    }
                }
                else
                {
                    // With no list chosen, any row at all counts as unsaved content.
                    doUpdate = INTTable.rows.Count > 0;
                }

                // Updates reach the search control only after populate has finished once.
                if (doUpdate && populated_)
                {
                    searchControl1?.UpdateBasketPanel();
                }

                // Reset first, then cleared by any ready row. UpdateRowCells for column 13 sets
                // IsReadyToSend just before it is read, so the flag is current.
                noReadyOrders_ = true;
                bool offsetModeChanged = offsetStopMode_ != Utils.IsOffsetStopMode();

                for (int i = 0; i < INTTable.rows.Count; i++)
                {
                    BasketOrderItem row = INTTable.rows[i].tag as BasketOrderItem;
                    if (row != null && row.basket != null)
                    {
                        UpdateRowCells(13, row.basketRow);
                        UpdateRowCells(5, row.basketRow);
                        if (offsetModeChanged)
                        {
                            UpdateRowCells(30, row.basketRow);
                            UpdateRowCells(38, row.basketRow);
                            UpdateRowCells(31, row.basketRow);
                            UpdateRowCells(32, row.basketRow);
                            UpdateRowCells(39, row.basketRow);
                            UpdateRowCells(33, row.basketRow);
                        }
                        if (row.basket.IsReadyToSend)
                        {
                            noReadyOrders_ = false;
                        }
                    }
                }

                // The snapshot is updated after the loop, so every row is rebuilt in the same pass
                // as the switch.
                if (offsetModeChanged)
                {
                    offsetStopMode_ = Utils.IsOffsetStopMode();
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "BasketPanel::UpdateGraphics");
            }
        }

        #region Linking

        /// <summary>
        /// Puts the linked instrument into every row that has a basket, refreshes each row and its
        /// status, and then recomputes amount limits. If the name is not found in the cache, rows
        /// keep their instruments but are still refreshed. linkingSymbol stores the lookup result
        /// for GetLinkingSymbol.
        /// </summary>
        public override void SymbolLinking_In(InstrumentDescription newName, ApplicationPanel app = null)
        {
            base.SymbolLinking_In(newName, null);
            linkingSymbol = ((IInstrumentSource)tradingForm_.DataCacheInstance.GetInstrumentCache()).FindInstrument(newName);

            if (INTTable != null)
            {
                object[] item = new object[INTTable.rows.Count];
                for (int i = 0; i < INTTable.rows.Count; i++)
                {
                    item[i] = INTTable.rows[i].tag;
                }

                List<BasketOrderItem> inf = new List<BasketOrderItem>();
                for (int i = 0; i < item.Length; i++)
                {
                    BasketOrderItem info = (BasketOrderItem)item[i];

                    if (info.basket != null)
                        inf.Add(info);
                }
                for (int i = 0; i < inf.Count; i++)
                {
                    Instrument2 instr = ((IInstrumentSource)tradingForm_.DataCacheInstance.GetInstrumentCache()).FindInstrument(newName);
                    if (instr != null)
                        inf[i].basket.SetInstrument(instr.InstrumentDescription);
                    inf[i].fireUpdate();

                    inf[i].basket.RefreshStatus();
                }

                UpdateAmountLimits();

                // The search control is notified only when at least one row was touched.
                if (inf.Count > 0)
                {
                    searchControl1.UpdateBasketPanel();
                }
            }
        }

        public override string GetLinkingAccount()
        {
            return linkingAccount?.ToString();
        }

        public override Instrument2 GetLinkingSymbol()
        {
            return linkingSymbol;
        }

        /// <summary>
        /// Rows are changed only when the parsed filter is null or has entries. An empty result
        /// leaves the account cells as they are.
        /// </summary>
        public override void AccountLinking_In(string newName, ApplicationPanel app = null)
        {
            base.AccountLinking_In(newName, app);

            try
            {
                List<AccountFilterItem> results = ParseAccountFilter(newName, 1);
                if (results == null || results.Count > 0)
                {
                    INTTable.replaceCellInComboList(results, false, true);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Delete removes the selected rows, as the remove menu item does.
        /// </summary>
        private void table_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                removeSymbol(null, null);
            }
        }

        #endregion

        /// <summary>
        /// This string is the key used for WorkspaceRegistry row limits and for the throttling
        /// message.
        /// </summary>
        public override string ToString()
        {
            return "BASKETPANEL";
        }

        /// <summary>
        /// Each selected item is disposed before its row is removed by ItemId. Amount limits are
        /// then recomputed because the set of instruments changed.
        /// </summary>
        public virtual void removeSymbol(object sender, EventArgs e)
        {
            if (INTTable != null)
            {
                searchControl1.UpdateBasketPanel();
                ArrayList list = INTTable.SelectedItems;
                for (int i = 0; i < list.Count; i++)
                {
                    BasketOrderItem info = (BasketOrderItem)list[i];
                    info.Dispose();
                    INTTable.removeRow(info.ItemId);
                }
                UpdateAmountLimits();
            }
        }

        /// <summary>
        /// The remove item is enabled when any row is selected, remove-all when any row exists, and
        /// edit only when exactly one row is selected. The list-manager submenu is rebuilt from the
        /// search control's items.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();

            ToolStripMenuItem tt = GetMenuCommandById("panel.BasketOrder.menu.RemoveBasket");
            if (tt != null)
            {
                tt.Enabled = INTTable.SelectedItems.Count > 0;
            }

            tt = GetMenuCommandById("panel.BasketOrder.menu.RemoveAllBasket");
            if (tt != null)
            {
                tt.Enabled = INTTable.rows.Count > 0;
            }

            tt = GetMenuCommandById("panel.BasketOrder.menu.EditOrder");
            if (tt != null)
            {
                tt.Enabled = INTTable.SelectedItems.Count == 1;
            }

            if (ListMangerMenuItem != null && searchControl1 != null)
            {
                ListMangerMenuItem.DropDownItems.Clear();
                ListMangerMenuItem.DropDownItems.AddRange(searchControl1.ListMangerMenuItems.ToArray());
            }
        }

        /// <summary>
        /// Any exception is swallowed, so a failed clear shows nothing to the user.
        /// </summary>
        public virtual void removeAllSymbol(object sender, EventArgs e)
        {
            try
            {
                if (INTTable != null)
                {
                    searchControl1.UpdateBasketPanel();
                    removeAllSymbols_internal();
                    UpdateAmountLimits();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tags are copied out before removal starts, because removeRow shortens INTTable.rows and
        /// an index loop over the live list would skip rows. Tags that are not BasketOrderItem are
        /// removed through their GridItem id without being disposed.
        /// </summary>
        private void removeAllSymbols_internal()
        {
            object[] item = new object[INTTable.rows.Count];
            for (int i = 0; i < INTTable.rows.Count; i++)
            {
                item[i] = INTTable.rows[i].tag;
            }
            for (int i = 0; i < item.Length; i++)
            {
                BasketOrderItem info = (BasketOrderItem)item[i];

                if (info != null)
                {
                    info.Dispose();
                    INTTable.removeRow(info.ItemId);
                }
                else
                {
                    INTTable.removeRow(((GridItem)item[i]).ItemId);
                }
            }
        }

        /// <summary>
        /// Opens the symbol lookup and adds one row per chosen instrument. Cancelling, or choosing
        /// nothing, adds nothing.
        /// </summary>
        public virtual void AddSymbol(object sender, EventArgs e)
        {
            List<InstrumentDescription> symbols = AdvancedSymbolLookupDropDownForm.SelectInstruments(InstrumentProvider.Create(TreeKind.Basic, (Predicate<Instrument2>)null), this, true, null, false, true, LookupMode.Default);
            if (symbols.Count == 0)
            {
                return;
            }
            foreach (InstrumentDescription symbol in symbols)
            {
                addSymbol(symbol);
            }
        }

        /// <summary>
        /// Symbols not found in the instrument cache are ignored. A new entry takes the current
        /// account, and the row limit is checked in AddRow.
        /// </summary>
        public virtual void addSymbol(InstrumentDescription symbol)
        {
            Instrument2 ins = ((IInstrumentSource)tradingForm_.DataCacheInstance.GetInstrumentCache()).FindInstrument(symbol);

            if (ins != null)
            {
                BasketEntry order = new BasketEntry(ins, CoreApp);
                order.SetAccount(tradingForm_.DataCacheInstance.GetCurrentAccount().Account.ToString());

                BasketOrderItem item = new BasketOrderItem(order, tradingForm_, tradingForm_.GetSessionSettings());
                AddRow(item);
                UpdateAmountLimits();
            }
        }

        /// <summary>
        /// The shared way to add an existing entry, used when loading XML, for controller-created
        /// entries and when pasting. A null entry is ignored.
        /// </summary>
        protected virtual void AddBasketOrderToTable(BasketEntry basketOrder)
        {
            try
            {
                if (basketOrder == null)
                {
                    return;
                }

                BasketOrderItem item = new BasketOrderItem(basketOrder, tradingForm_, tradingForm_.GetSessionSettings());
                AddRow(item);
                UpdateAmountLimits();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// A parameterless overload so the search control's ActionCallback can reach the same
        /// handler as the menu item.
        /// </summary>
        private void addBasketToolStripMenuItem_Click()
        {
            addBasketToolStripMenuItem_Click(this, EventArgs.Empty);
        }

        private void addBasketToolStripMenuItem_Click(object sender, EventArgs e)
        {
            controller.AddBasket(null);
        }

        /// <summary>
        /// Only the first selected row with a basket is sent to the controller's editor.
        /// preparePopup allows this item only when exactly one row is selected.
        /// </summary>
        public void OnEditOrderClicked(object sender, EventArgs e)
        {
            if (INTTable != null)
            {
                ArrayList list = INTTable.SelectedItems;
                List<BasketEntry> rebillOrders = new List<BasketEntry>();
                for (int i = 0; i < list.Count; i++)
                {
                    BasketOrderItem info = (BasketOrderItem)list[i];
                    if (info.basket != null)
                        rebillOrders.Add(info.basket);
                }

                if (rebillOrders.Count > 0)
                {
                    BasketEntry bb = rebillOrders[0];
                    controller.EditOrder(bb, null);
                    UpdateAmountLimits();
                }
            }
        }

        /// <summary>
        /// -1 is outside the column range, so this overload rebuilds every column.
        /// </summary>
        private void UpdateRowCells(TreeRow row)
        {
            UpdateRowCells(-1, row);
        }

        /// <summary>
        /// Sets the cell formats and edit states of a row, for one column or for all of them.
        /// </summary>
        private void UpdateRowCells(int indexColumn, TreeRow row)
        {
            // An indexColumn inside the column range rebuilds just that column. Any other value,
            // such as -1, rebuilds all of them. Columns with no case get a null format and become
            // read-only.
            try
            {
                if (INTTable == null || row == null || !(row.tag is BasketOrderItem))
                {
                    return;
                }

                BasketEntry order = ((BasketOrderItem)row.tag).basket;

                if (order == null)
                {
                    return;
                }
                // account is assigned only in the place-button case.
                Account account = null;
                int firstIndex = 0;
                int lastIndex = INTTable.tableColumns.Count - 1;
                if (indexColumn >= 0 && indexColumn < INTTable.tableColumns.Count)
                {
                    firstIndex = lastIndex = indexColumn;
                }

                // types is scratch space shared by the combo cases and is overwritten by each one.
                string[] types = null;
                for (int i = firstIndex; i <= lastIndex; i++)
                {
                    CellFormat format = null;
                    bool isEditable = true;

                    switch (i)
                    {
                        // Column 0 holds the row's ticked flag. Its edit handler casts the value
                        // to bool and calls SetSelected.
                        case 0:
                            format = new CellFormat();
                            format.cellType = 4;
                            break;

                        case 1:
                            {
                                // The account combo lists every account from determineAccountId
                                // and allows neither an empty nor a typed value.
                                List<Account> accList = AppContext.CurrentUser().DataCacheInstance.determineAccountId(true, true);
                                types = new string[accList.Count];
                                for (int j = 0; j < accList.Count; j++)
                                {
                                    types[j] = accList[j].ToString();
                                }

                                format = new CellFormat();
                                format.cellType = 57;
                                format.allowEmpty = false;
                                format.allowCustomText = false;
                                format.descriptionData = new List<string>(types);
                                break;
                            }

                        // The symbol cell also refreshes its instrument tooltip whenever it is
                        // rebuilt.
                        case 2:
                            format = new CellFormat();
                            format.cellType = 55;
                            UpdateSymbolHint(row.tag as BasketOrderItem);
                            break;

                        // The side combo lists the localized names for sides 10000 and 10001.
                        case 3:
                            format = new CellFormat();
                            format.cellType = 27;
                            types = new string[] { Localizer.GetString("general.trading." + BasketPlacementUtils.getOrderType(10000)), Localizer.GetString("general.trading." + BasketPlacementUtils.getOrderType(10001)) };
                            format.descriptionData = new List<string>(types);
                            break;

                        case 4:
                            format = new CellFormat();
                            format.cellType = 1;
                            format.cellMaxValue = 1000000000m;
                            format.cellMinValue = 0.0m;
                            format.decimals = 2;
                            format.cellIncrement = 0.01m;
                            break;

                        case 5:
                            try
                            {
                                format = new CellFormat();
                                format.cellType = 27;
                                // Portfolio instruments offer a single order type.
                                if (order.GetInstrument() is IPortfolio)
                                {
                                    types = OrderFormatter.GetOrderTypeNames(new int[] { 10031 });
                                    format.descriptionData = new List<string>(types);
                                }
                                else
                                {
                                    List<int> allowed = OrderEntryBase.PopulateOrderTypesForAccounts(new List<Account>() { order.GetAccount() }, order.GetInstrument(), new AdvancedComboBox(), null);

                                    List<string> res = new List<string>();
                                    for (int j = 0; j < allowed.Count; j++)
                                    {
                                        res.Add(OrderFormatter.GetOrderTypeName(allowed[j], null));
                                    }
                                    types = res.ToArray();

                                    if (types != null)
                                    {
                                        format.descriptionData = new List<string>(types);
                                    }
                                    else
                                    {
                                        format.descriptionData = new List<string>();
                                    }
                                }

                                // In market-orders-only mode the column gets a description text.
                                if (ApplicationState.IsMarketOrdersOnly())
                                {
                                    format.columnDesc = Localizer.GetString("panel.newOrderEntry.typePanel.TradingIdeaWithOrder.descr");
                                }
                            }
                            catch (Exception ex)
                            {
                                Utils.LogException(ex);
                            }
                            break;

                        case 6:
                            {
                                format = new CellFormat();
                                format.cellType = 1;
                                format.cellMaxValue = 1000000000m;
                                format.cellMinValue = 0.0m;
                                // Without an instrument, or for order type 10070, the default
                                // decimals and a very fine step are used. Type 10034 gets no
                                // default price.
                                if (order.GetInstrument() != null && order.GetOrderType() != 10070)
                                {
                                    int decimals;
                                    decimal step;
                                    Utils.GetPriceStep(order.GetInstrument(), out decimals, out step, order.GetOrderType() == 10034, order.GetBasePrice(), order.GetInstrument().ExpDate.Month, order.GetInstrument().ExpDate.Year, order.GetInstrument().ExpDate.Day, (double)order.GetStrikePrice(), order.GetOptionType(), null);
                                    format.decimals = decimals;
                                    format.cellIncrement = step;
                                    format.defaultValue = order.GetOrderType() != 10034 ? ComboHelper.GetDefaultPrice(order.GetInstrument(), format.cellMaxValue) : null;
                                }
                                else
                                {
                                    format.decimals = NumberFormat.DefaultDecimals;
                                    format.cellIncrement = 0.0000001m;
                                    format.defaultValue = null;
                                }

                                isEditable = true;
                                // 10031 locks the price. 10030 and 10073 open it only with the
                                // first order property. UpdateLinkedEditable, run after the loop,
                                // can still change this.
                                if (order != null)
                                {
                                    if (order.GetOrderType() == 10031)
                                    {
                                        isEditable = false;
                                    }
                                    else if (order.GetOrderType() == 10030 || order.GetOrderType() == 10073)
                                    {
                                        isEditable = order.GetOrderProperty() == order.OrderProperties[0];
                                    }
                                    else if (order.GetOrderType() == 10033 || order.GetOrderType() == 10076 || order.GetOrderType() == 10060)
                                    {
                                        isEditable = true;
                                    }
                                }
                                break;
                            }

                        // The amount cell takes its decimals, step, minimum and maximum from the
                        // data cache. Outside lot mode all three bounds are multiplied by LotSize,
                        // so the cell works in units. For example, step 0.01 and lot size 100000
                        // give a step of 1000. With no instrument the range is 0 to 1e9.
                        case 10:
                            {
                                format = new CellFormat();
                                format.cellType = 1;
                                format.cellMaxValue = 1000000000m;
                                format.cellMinValue = 0m;
                                if (order.GetInstrument() != null)
                                {
                                    format.decimals = ((ICachedObject)order.GetInstrument()).DataCache.GetAmountDecimals(order.GetInstrument(), AppContext.CurrentUser().GetSessionSettings().IsLotMode(), order.ProductType);
                                    format.cellIncrement = (decimal)((ICachedObject)order.GetInstrument()).DataCache.GetLotStep(order.GetInstrument()?.InstrumentDescription);
                                    decimal minAmount = (decimal)((ICachedObject)order.GetInstrument()).DataCache.GetMinAmount(order.GetInstrument()?.InstrumentDescription, AppContext.CurrentUser().GetSessionSettings(), ProductType.Default);
                                    decimal maxAmount = (decimal)((ICachedObject)order.GetInstrument()).DataCache.GetMaxAmount(order.GetInstrument(), AppContext.CurrentUser().DataCacheInstance.GetAccountCache().getAccountById(order.GetAccountId()), order.ProductType);
                                    if (!AppContext.CurrentUser().GetSessionSettings().IsLotMode())
                                    {
                                        minAmount *= (decimal)order.GetInstrument().LotSize;
                                        maxAmount *= (decimal)order.GetInstrument().LotSize;
                                        format.cellIncrement *= (decimal)order.GetInstrument().LotSize;
                                    }
                                    format.cellMinValue = minAmount;
                                    format.cellMaxValue = maxAmount;
                                }
                                break;
                            }

                        // Lists the localized names of the allowed TIF types. If the order's
                        // current TIF is not among them and the list is not empty, the order
                        // itself is switched to the first allowed TIF while its cell is being
                        // formatted.
                        case 11:
                            format = new CellFormat();
                            format.cellType = 27;
                            if (order != null)
                            {
                                List<int> allowedTifs = BasketOrderItem.GetAllowedTIFTypes(order);
                                bool found = false;
                                int currentTif = order.GetTif();
                                string[] tifNames = new string[allowedTifs.Count];
                                for (int j = 0; j < allowedTifs.Count; j++)
                                {
                                    tifNames[j] = Localizer.GetString("property." + BasketPlacementUtils.getTIFName(allowedTifs[j]));
                                    if (currentTif == allowedTifs[j])
                                        found = true;
                                }
                                types = tifNames;
                                format.descriptionData = new List<string>(types);

                                if (!found && allowedTifs.Count > 0)
                                {
                                    order.SetTif(allowedTifs[0]);
                                }
                            }
                            else
                            {
                                format.descriptionData = new List<string>();
                            }
                            break;

                        // The place button's cell decides whether the row can be sent. The row is
                        // ready only when its account exists and the trading-allowed check passes.
                        // In market-orders-only mode, types other than 10030 are never ready. The
                        // result is stored in IsReadyToSend for SubmitAllOrders and
                        // RecalculateTotal, and the button is editable only when ready.
                        case 13:
                            {
                                format = new CellFormat();
                                format.cellType = 174;
                                format.cellImage1 = ThemeManager.Current2().Palette.GetBitmap("common_icons.16x16_icon_place_default.png", false);
                                format.cellImage2 = ThemeManager.Current2().Palette.GetBitmap("common_icons.16x16_icon_place_hover.png", false);

                                // Can the order be placed with its account?
                                bool validAccount = false;
                                account = tradingForm_.DataCacheInstance.GetAccountCache().getAccountById(order.GetAccountId());
                                if (account != null)
                                {
                                    validAccount = OrderService.CheckTradingAllowed(new List<Account>() { account }, order.GetInstrument(), order.GetOrderType(), order.ProductType, order.GetTif(), -1, -1, false, false, false, true, (DataCache2)null, true, false).IsAllowed;
                                    if (validAccount && ApplicationState.IsMarketOrdersOnly() && order.GetOrderType() != 10030)
                                    {
                                        validAccount = false;
                                    }
                                }
                                order.IsReadyToSend = validAccount;
                                isEditable = validAccount;
                                break;
                            }

                        case 14:
                        case 15:
                            {
                                format = new CellFormat();
                                format.cellType = 1;
                                format.cellMinValue = 0.0m;
                                format.cellMaxValue = 1000000000m;
                                if (order.GetInstrument() != null)
                                {
                                    int decimals;
                                    decimal step;
                                    // These offset cells always ask GetPriceStep with the flag set
                                    // to true. Without an instrument they fall back to 5 decimals
                                    // and a step of 0.0001.
                                    Utils.GetPriceStep(order.GetInstrument(), out decimals, out step, true, order.GetBasePrice(), order.GetInstrument().ExpDate.Month, order.GetInstrument().ExpDate.Year, order.GetInstrument().ExpDate.Day, (double)order.GetStrikePrice(), order.GetOptionType(), null);
                                    format.decimals = decimals;
                                    format.cellIncrement = step;
                                }
                                else
                                {
                                    format.decimals = 5;
                                    format.cellIncrement = 0.0001m;
                                }
                                break;
                            }

                        case 16:
                            format = new CellFormat();
                            format.cellType = 4;
                            // Editable only while the order is trailing.
                            // UpdateTrailingStopEditable, run after the loop, sets this cell's
                            // final state.
                            isEditable = order.IsTrailing();
                            break;

                        case 17:
                            {
                                format = new CellFormat();
                                format.cellType = 1;
                                format.cellMinValue = 0.0m;
                                format.cellMaxValue = 1000000000m;
                                if (order.GetInstrument() != null)
                                {
                                    int decimals;
                                    decimal step;
                                    Utils.GetPriceStep(order.GetInstrument(), out decimals, out step, order.GetOrderType() == 10034, order.GetBasePrice(), order.GetInstrument().ExpDate.Month, order.GetInstrument().ExpDate.Year, order.GetInstrument().ExpDate.Day, (double)order.GetStrikePrice(), order.GetOptionType(), null);
                                    format.decimals = decimals;
                                    format.cellIncrement = step;
                                    format.defaultValue = order.GetOrderType() != 10034 ? ComboHelper.GetDefaultPrice(order.GetInstrument(), format.cellMaxValue) : null;
                                }
                                else
                                {
                                    format.decimals = 5;
                                    format.cellIncrement = 0.0001m;
                                    format.defaultValue = null;
                                }
                                break;
                            }

                        case 18:
                            {
                                format = new CellFormat();
                                format.cellType = !(Utils.OffsetModeValue == OffsetModeView.DefaultPoints) ? 1 : 0;
                                // In points mode the cell uses the instrument's price step as both
                                // its step and its minimum. Otherwise it counts in whole steps of
                                // 1 from 0.
                                if (Utils.OffsetModeValue == OffsetModeView.DefaultPoints)
                                {
                                    format.cellType = 1;
                                    int decimals;
                                    decimal step;
                                    Utils.GetPriceStep(order.GetInstrument(), out decimals, out step, true, -1d, -1, -1, -1, -1d, -1, null);
                                    format.cellIncrement = step;
                                    format.cellMinValue = step;
                                    format.cellMaxValue = 9999999m;
                                    format.decimals = decimals;
                                }
                                else
                                {
                                    format.cellType = 0;
                                    format.cellIncrement = 1m;
                                    format.cellMinValue = 0m;
                                    format.cellMaxValue = 9999999m;
                                }
                                break;
                            }

                        // Columns 19 to 21 are read-only combos holding one empty entry. Edits
                        // made through other paths are still handled in list2_AfterEditItem.
                        case 19:
                            format = new CellFormat();
                            format.cellType = 27;
                            types = new string[] { "" };
                            isEditable = false;
                            format.descriptionData = new List<string>(types);
                            break;

                        case 20:
                            format = new CellFormat();
                            format.cellType = 27;
                            types = new string[] { "" };
                            isEditable = false;
                            format.descriptionData = new List<string>(types);
                            break;

                        case 21:
                            format = new CellFormat();
                            format.cellType = 27;
                            types = new string[] { "" };
                            isEditable = false;
                            format.descriptionData = new List<string>(types);
                            break;

                        case 22:
                            format = new CellFormat();
                            format.cellType = 27;
                            if (order.GetInstrument() != null)
                            {
                                List<string> propertyNames = new List<string>();
                                // Only order properties whose "property." key has a translation
                                // are listed. The cell is read-only for types 10031, 10033, 10076,
                                // 10060 and 10034, or when there is no instrument.
                                for (int j = 0; j < order.OrderProperties.Length; j++)
                                {
                                    string key = "property." + order.OrderProperties[j];
                                    if (!Localizer.IsKeyMissing(key))
                                    {
                                        propertyNames.Add(Localizer.GetString(key));
                                    }
                                }
                                types = propertyNames.ToArray();
                                if (order.GetOrderType() == 10031 || order.GetOrderType() == 10033 || order.GetOrderType() == 10076 || order.GetOrderType() == 10060 || order.GetOrderType() == 10034)
                                {
                                    isEditable = false;
                                }
                            }
                            else
                            {
                                types = new string[] { string.Empty };
                                isEditable = false;
                            }
                            format.descriptionData = new List<string>(types);
                            break;

                        case 23:
                            // For the listed order types no format is created, so the cell ends up
                            // read-only with a null format. Otherwise it takes a signed range of
                            // ±1e9.
                            if (order.GetOrderType() == 10031 || order.GetOrderType() == 10033 || order.GetOrderType() == 10076 || order.GetOrderType() == 10060 || order.GetOrderType() == 10034)
                            {
                                isEditable = false;
                            }
                            else
                            {
                                int decimals;
                                decimal step;
                                Utils.GetPriceStep(order.GetInstrument(), out decimals, out step, true, -1d, -1, -1, -1, -1d, -1, null);
                                format = new CellFormat();
                                format.cellType = 1;
                                format.cellMinValue = -1000000000m;
                                format.cellMaxValue = 1000000000m;
                                format.cellIncrement = step;
                                format.decimals = decimals;
                            }
                            break;

                        case 24:
                            format = new CellFormat();
                            format.cellType = 27;
                            isEditable = false;
                            break;

                        // The remove button is always clickable.
                        case 25:
                            format = new CellFormat();
                            format.cellType = 174;
                            format.cellImage1 = ThemeManager.Current2().Palette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                            format.cellImage2 = ThemeManager.Current2().Palette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                            isEditable = true;
                            break;

                        case 29:
                            {
                                format = new CellFormat();
                                format.cellType = 1;
                                format.cellMaxValue = 1000000000m;
                                format.cellMinValue = 0m;
                                if (order.GetInstrument() != null)
                                {
                                    format.decimals = ((ICachedObject)order.GetInstrument()).DataCache.GetAmountDecimals(order.GetInstrument(), AppContext.CurrentUser().GetSessionSettings().IsLotMode(), order.ProductType);
                                    format.cellIncrement = (decimal)((ICachedObject)order.GetInstrument()).DataCache.GetLotStep(order.GetInstrument()?.InstrumentDescription);
                                    // The range runs from 10% of the amount, rounded up to a whole
                                    // lot step, to the full amount. For example, amount 5 with
                                    // step 0.01 gives a minimum of 0.5, and amount 0.03 gives
                                    // 0.003, which rounds up to 0.01. Outside lot mode the bounds
                                    // and step are multiplied by LotSize.
                                    decimal minAmount = Math.Ceiling((decimal)order.GetAmount() * 0.1m / format.cellIncrement) * format.cellIncrement;
                                    decimal maxAmount = (decimal)order.GetAmount();
                                    if (!AppContext.CurrentUser().GetSessionSettings().IsLotMode())
                                    {
                                        minAmount *= (decimal)order.GetInstrument().LotSize;
                                        maxAmount *= (decimal)order.GetInstrument().LotSize;
                                        format.cellIncrement *= (decimal)order.GetInstrument().LotSize;
                                    }
                                    format.cellMinValue = minAmount;
                                    format.cellMaxValue = maxAmount;
                                }
                                break;
                            }

                        case 30:
                        case 38:
                            {
                                format = new CellFormat();
                                format.cellType = 1;
                                format.cellMinValue = 0.0m;
                                format.cellMaxValue = 1000000000m;
                                if (order.GetInstrument() != null)
                                {
                                    int decimals;
                                    decimal step;
                                    Utils.GetPriceStep(order.GetInstrument(), out decimals, out step, false, order.GetBasePrice(), order.GetInstrument().ExpDate.Month, order.GetInstrument().ExpDate.Year, order.GetInstrument().ExpDate.Day, (double)order.GetStrikePrice(), order.GetOptionType(), null);
                                    format.decimals = decimals;
                                    format.cellIncrement = step;
                                }
                                else
                                {
                                    format.decimals = 5;
                                    format.cellIncrement = 0.0001m;
                                }
                                // Stop-loss price cells are editable only when offset-stop mode is
                                // off.
                                isEditable = !Utils.IsOffsetStopMode();
                                break;
                            }

                        case 31:
                            {
                                format = new CellFormat();
                                format.cellType = 1;
                                format.cellMinValue = 0.0m;
                                format.cellMaxValue = 1000000000m;
                                if (order.GetInstrument() != null)
                                {
                                    int decimals;
                                    decimal step;
                                    Utils.GetPriceStep(order.GetInstrument(), out decimals, out step, false, order.GetBasePrice(), order.GetInstrument().ExpDate.Month, order.GetInstrument().ExpDate.Year, order.GetInstrument().ExpDate.Day, (double)order.GetStrikePrice(), order.GetOptionType(), null);
                                    format.decimals = decimals;
                                    format.cellIncrement = step;
                                }
                                else
                                {
                                    format.decimals = 5;
                                    format.cellIncrement = 0.0001m;
                                }
                                isEditable = !Utils.IsOffsetStopMode();
                                break;
                            }

                        case 32:
                        case 39:
                            {
                                format = new CellFormat();
                                format.cellType = 1;
                                int decimals;
                                decimal step;
                                Utils.GetPriceStep(order.GetInstrument(), out decimals, out step, true, -1d, -1, -1, -1, -1d, -1, null);
                                format.cellIncrement = step;
                                // Column 39 allows negative offsets down to decimal.MinValue,
                                // while column 32 starts at zero. Both are editable only in
                                // offset-stop mode.
                                format.cellMinValue = i == 39 ? decimal.MinValue : decimal.Zero;
                                format.cellMaxValue = 9999999m;
                                format.decimals = decimals;
                                isEditable = Utils.IsOffsetStopMode();
                                break;
                            }

                        case 33:
                            {
                                format = new CellFormat();
                                format.cellType = 1;
                                int decimals;
                                decimal step;
                                Utils.GetPriceStep(order.GetInstrument(), out decimals, out step, true, -1d, -1, -1, -1, -1d, -1, null);
                                format.cellIncrement = step;
                                format.cellMinValue = 0m;
                                format.cellMaxValue = 9999999m;
                                format.decimals = decimals;
                                // The take-profit offset, like the stop offsets, is editable only
                                // in offset-stop mode.
                                isEditable = Utils.IsOffsetStopMode();
                                break;
                            }

                        case 34:
                            format = new CellFormat();
                            format.cellType = 27;
                            format.comboItems = new List<object>();
                            // The product combo lists the order's allowed product types, each
                            // paired with its display name.
                            foreach (ProductType productType in order.GetAllowedProducts())
                            {
                                format.comboItems.Add(new Utils.ComboItem(NumberFormat.GetProductTypeName(order.GetInstrument(), productType), productType));
                            }
                            row.cells[34].cellFormat = format;
                            row.cells[34].bindObjectEditableR = false;
                            break;
                    }

                    // bindObjectEditableR set to true means read-only, so a null format always
                    // makes the cell read-only.
                    row.cells[i].bindObjectEditableR = !isEditable || format == null;
                    row.cells[i].cellFormat = format;
                }

                // These three calls run after the loop and override the edit states set above. An
                // edit rule for the price, property, risk or trailing cells has to be changed
                // there as well as in the switch.
                UpdateLinkedEditable((BasketOrderItem)row.tag);

                UpdateRiskCellsEditable((BasketOrderItem)row.tag);

                UpdateTrailingStopEditable((BasketOrderItem)row.tag, false);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

            // Reached after the try completes or an exception is logged. The early returns for a
            // missing table, tag or order skip it.
            SetSideColumnColor(row);
        }

        /// <summary>
        /// Side 10000 uses the up colour, sides 10001 and 10002 the down colour, and any other side
        /// no colour.
        /// </summary>
        private void SetSideColumnColor(TreeRow row)
        {
            if (row == null || !(row.tag is BasketOrderItem))
                return;

            switch ((row.tag as BasketOrderItem).basket.GetSide())
            {
                case 10000:
                    row.cells[3].textColor = ThemeManager.Current2().Palette.TableValueUpForeColor;
                    break;

                case 10001:
                case 10002:
                    row.cells[3].textColor = ThemeManager.Current2().Palette.TableValueDownForeColor;
                    break;

                default:
                    row.cells[3].textColor = Color.Empty;
                    break;
            }
        }

        /// <summary>
        /// Set the row column state
        /// </summary>
        protected void SetCellEditable(GridItem item, int index, bool isEditable)
        {
            // Sets read-only to the opposite of isEditable on one cell of the item's own row. An
            // index past the row's cells is ignored, and the side colour is applied again on every
            // call.
            try
            {
                BasketOrderItem info = item as BasketOrderItem;
                if (INTTable == null || info == null || info.basketRow == null)
                {
                    return;
                }
                TreeRow row = info.basketRow;

                if (row != null && row.cells.Count > index)
                {
                    row.cells[index].bindObjectEditableR = !isEditable;
                }

                SetSideColumnColor(row);
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Collects the items first and then disposes them. The rows stay in the table.
        /// </summary>
        public virtual void removeAllSymbols()
        {
            ArrayList listOfBasketToRemove = new ArrayList();

            if (INTTable != null)
            {
                foreach (TreeRow orderRow in INTTable.rows)
                {
                    if (orderRow.tag is BasketOrderItem)
                        listOfBasketToRemove.Add(orderRow.tag);
                }

                foreach (BasketOrderItem bib in listOfBasketToRemove)
                {
                    bib.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the instrument of the first selected row, or null when nothing is selected or
        /// anything throws.
        /// </summary>
        public override Instrument2 getInstrument()
        {
            try
            {
                if (INTTable.SelectedItems.Count > 0)
                {
                    return ((BasketOrderItem)INTTable.SelectedItems[0]).basket.GetInstrument();
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the account of the first selected row by id, or null on no selection or failure.
        /// </summary>
        public override Account getAccount()
        {
            try
            {
                if (INTTable.SelectedItems.Count > 0)
                {
                    return CoreApp.DataCacheInstance.GetAccountCache().getAccountById(((BasketOrderItem)INTTable.SelectedItems[0]).basket.GetAccountId());
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the edit states of the stop loss and take profit cells.
        /// </summary>
        private void UpdateRiskCellsEditable(BasketOrderItem item)
        {
            // Opens stop-loss and take-profit cells when the account's session allows the SLTP
            // function and the instrument and account allow them. A cell that carries an error
            // tooltip from MarkCellError stays editable, so the user can correct it. Cells 38 and
            // 39 also need UseNewAmendmentCommands. An unknown account leaves only cells with
            // errors editable.
            try
            {
                if (INTTable == null || item == null || item.basket == null)
                {
                    return;
                }

                bool stopVisible = false;
                bool tpVisible = false;

                bool hasStopError = item.basketRow.cells[30].toolTip != null;
                bool hasTpError = item.basketRow.cells[31].toolTip != null;
                bool hasStopOffsetError = item.basketRow.cells[32].toolTip != null;
                bool hasTpOffsetError = item.basketRow.cells[33].toolTip != null;

                Account account = tradingForm_.DataCacheInstance.GetAccountCache().getAccountById(item.basket.GetAccountId());
                if (account != null && ((DataCacheBusinessObject)account).DataCache != null && ((DataCacheBusinessObject)account).DataCache.GetUserSession() != null)
                {
                    bool isRiskManagmentAllowed = ((DataCacheBusinessObject)account).DataCache.GetUserSession().IsAllowed("FUNCTION_SLTP", account);
                    stopVisible = Utils.IsStopLossVisible(item.GetCurrentInstrument(), account) & isRiskManagmentAllowed;
                    tpVisible = Utils.IsTakeProfitVisible(item.GetCurrentInstrument(), account) & isRiskManagmentAllowed;
                }

                SetCellEditable(item, 30, stopVisible | hasStopError);
                SetCellEditable(item, 38, stopVisible && Utils.UseNewAmendmentCommands);
                SetCellEditable(item, 31, tpVisible | hasTpError);
                SetCellEditable(item, 32, stopVisible | hasStopOffsetError);
                SetCellEditable(item, 39, stopVisible && Utils.UseNewAmendmentCommands);
                SetCellEditable(item, 33, tpVisible | hasTpOffsetError);
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Sets the edit state of the trailing stop cell and returns whether trailing stops are allowed.
        /// </summary>
        private bool UpdateTrailingStopEditable(BasketOrderItem item, bool isForOrderType)
        {
            // Sets cell 16, the trailing cell, and returns whether trailing is allowed. It returns
            // false when the data cache is not ready or there is no basket.
            try
            {
                if (AppContext.CurrentUser().DataCacheInstance == null || AppContext.CurrentUser().DataCacheInstance.DCache == null ||
                    !AppContext.CurrentUser().DataCacheInstance.DCache.IsReady())
                {
                    return false;
                }
                if (item == null || item.basket == null)
                {
                    return false;
                }

                bool allowTrailingStop = false;
                Instrument2 ins = ((IInstrumentSource)AppContext.CurrentUser().DataCacheInstance.GetInstrumentCache()).FindInstrument(item.basket.GetInstrumentDescription());
                if (ins != null && ((ICachedObject)ins).DataCache != null)
                {
                    string routeName = NumberFormat.GetRouteKey(item.basket.GetInstrumentDescription().RouteName);

                    Route curRoute = ((ICachedObject)ins).DataCache.GetRoutes().GetRoute(routeName);
                    if (curRoute != null)
                    {
                        // The route allows trailing only when it accepts both type 10034 and type
                        // 10073.
                        allowTrailingStop = curRoute.IsAllowableOrderType(10034) && curRoute.IsAllowableOrderType(10073);
                    }
                }

                bool tmpStop = false;
                Account account = AppContext.CurrentUser().DataCacheInstance.GetAccountCache().getAccountById(item.basket.GetAccountId());
                if (account != null && ((DataCacheBusinessObject)account).DataCache != null && ((DataCacheBusinessObject)account).DataCache.GetUserSession() != null)
                {
                    tmpStop = ((DataCacheBusinessObject)account).DataCache.GetUserSession().IsAllowed("FUNCTION_TRAILING_STOP", account);
                }
                else tmpStop = AppContext.CurrentUser().DataCacheInstance.IsAllowed("FUNCTION_TRAILING_STOP", (Account)null);

                // & binds tighter than ||, so this reads as the route check when isForOrderType is
                // true and the permission check when it is false. Every shown caller passes false.
                bool visible = isForOrderType & allowTrailingStop || !isForOrderType & tmpStop;

                // The cell opens only when a stop target exists, meaning a StopValue other than
                // -1, and trailing is allowed.
                bool isStopVisible = (item.basket.PriceTargets != null && !(item.basket.PriceTargets.StopValue == -1d)) & visible;
                SetCellEditable(item, 16, isStopVisible);

                // When trailing cannot be edited, the order's trailing flag is switched off.
                if (!isForOrderType && !isStopVisible)
                {
                    item.basket.SetTrailing(false);
                }

                return visible;
            }
            catch (Exception e)
            {
                Utils.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Writes one edited cell back into the row's BasketEntry, chosen by column index, and
        /// rebuilds any cells that depend on it. Option rows get a rate-expiry check before
        /// anything else. Clearing the account or symbol removes the row. Those early returns skip
        /// the amount-limit and search-control updates, but the finally block still refreshes the
        /// row and redraws.
        /// </summary>
        protected virtual void list2_AfterEditItem(object sender, GridItem item, int index, object value, int comboIndex)
        {
            BasketOrderItem placement = item as BasketOrderItem;

            if (placement == null)
                return;
            try
            {
                if (placement.basket.GetInstrument() != null && placement.basket.GetInstrument().isOptionSymbol())
                {
                    Utils.checkRateExpired(placement.basket.GetInstrument(), placement.basket.GetBasePrice(), placement.basket.GetInstrument().ExpDate.Month, placement.basket.GetInstrument().ExpDate.Year, placement.basket.GetInstrument().ExpDate.Day, (double)placement.basket.GetStrikePrice(), placement.basket.GetOptionType());
                }

                switch (index)
                {
                    case 0:
                        if (placement != null)
                        {
                            placement.basket.SetSelected((bool)value);
                        }
                        break;

                    case 1:		// Account
                        {
                            if (value == null)
                                value = "";

                            string newValue = (string)value;

                            // A blank or whitespace account removes the row.
                            if (newValue.Trim().Length == 0)
                            {
                                placement.Dispose();
                                INTTable.removeRow(placement.ItemId);
                                return;
                            }

                            placement.basket.SetAccount(newValue);

                            try
                            {
                                Account account = tradingForm_.DataCacheInstance.GetAccountCache().getAccountById(newValue);
                                // The instrument is dropped when the new account is known, the
                                // symbol is not in the current instrument cache, and the account's
                                // data cache has routes.
                                if (account != null && ((IInstrumentSource)AppContext.CurrentUser().DataCacheInstance.GetInstrumentCache()).FindInstrument(placement.Symbol) == null && ((DataCacheBusinessObject)account).DataCache.GetRoutes().GetAll().Length != 0)
                                {
                                    placement.basket.SetInstrument((InstrumentDescription)null);
                                }
                                UpdateRowCells(34, placement.basketRow);
                                UpdateRiskCellsEditable(placement);
                            }
                            catch { }
                            break;
                        }

                    case 2:		// Symbol
                        {
                            if (value == null)
                                value = "";

                            InstrumentDescription symbol = value as InstrumentDescription;

                            // Any value that is not an InstrumentDescription, including the empty
                            // string substituted for null, removes the row.
                            if (symbol == null)
                            {
                                placement.Dispose();
                                INTTable.removeRow(placement.ItemId);
                                return;
                            }

                            placement.basket.SetInstrument(symbol);
                            // -1 marks an unset TIF. A new symbol picks the first allowed TIF, or
                            // resets the TIF to -1 when the symbol allows none.
                            if (placement.basket.GetTif() == -1)
                            {
                                List<int> tifTypes = BasketOrderItem.GetAllowedTIFTypes(placement.basket);
                                if (tifTypes.Count > 0)
                                    placement.basket.SetTif(tifTypes[0]);
                            }
                            else if (BasketOrderItem.GetAllowedTIFTypes(placement.basket).Count == 0)
                            {
                                placement.basket.SetTif(-1);
                            }

                            UpdateRowCells(placement.basketRow);
                            UpdateLinkedEditable(placement);
                            UpdateRiskCellsEditable(placement);
                            break;
                        }

                    case 3:		// Side
                        {
                            List<Utils.ComboItem> orderSides = new List<Utils.ComboItem>();
                            orderSides.Add(new Utils.ComboItem(Localizer.GetString("general.trading." + BasketPlacementUtils.getOrderType(10000)), 10000));
                            orderSides.Add(new Utils.ComboItem(Localizer.GetString("general.trading." + BasketPlacementUtils.getOrderType(10001)), 10001));
                            orderSides.Add(new Utils.ComboItem(Localizer.GetString("general.trading." + BasketPlacementUtils.getOrderType(10002)), 10002));
                            // The displayed text is matched against the localized names of sides
                            // 10000, 10001 and 10002.
                            if (value != null && value is string)
                            {
                                for (int i = 0; i < orderSides.Count; i++)
                                {
                                    if (orderSides[i].ToString() == (string)value)
                                    {
                                        placement.basket.SetSide((int)orderSides[i].value);
                                        placement.fireUpdate();
                                    }
                                }
                            }
                            break;
                        }

                    case 4:		// Quantity
                        placement.basket.SetQuantity((double)value);
                        placement.fireUpdate();
                        break;

                    case 5:		// Order type
                        {
                            List<Utils.ComboItem> orderTypes = new List<Utils.ComboItem>();
                            List<int> allowedTypes = OrderEntryBase.PopulateOrderTypesForAccounts(new List<Account>() { placement.basket.GetAccount() }, placement.basket.GetInstrument(), new AdvancedComboBox(), null);
                            for (int i = 0; i < allowedTypes.Count; i++)
                            {
                                orderTypes.Add(new Utils.ComboItem(OrderFormatter.GetOrderTypeName(allowedTypes[i], null), allowedTypes[i]));
                            }

                            // The displayed name is matched against the names of the order types
                            // allowed for this account and instrument, and the first match is
                            // applied.
                            for (int j = 0; j < orderTypes.Count; j++)
                            {
                                if (orderTypes[j].ToString() == (string)value)
                                {
                                    placement.basket.SetOrderType((int)orderTypes[j].value);
                                    break;
                                }
                            }

                            if (placement.basket.GetInstrument() != null && placement.basket.GetInstrument().LastQuote != null)
                            {
                                // With a quote available, types 10030 and 10033 start from the
                                // bid-side price when the side is 10001 and the ask-side price
                                // otherwise. Type 10034 starts at 0.1 in absolute offset mode for
                                // instruments with fractional forex ticks, and at 1 otherwise.
                                if (placement.basket.GetOrderType() == 10030 || placement.basket.GetOrderType() == 10033)
                                {
                                    placement.basket.SetPrice(placement.basket.GetSide() == 10001 ? placement.basket.GetInstrument().LastQuote.BidSpread(placement.basket.GetInstrument()) : placement.basket.GetInstrument().LastQuote.AskSpread(placement.basket.GetInstrument()));
                                }
                                else if (placement.basket.GetOrderType() == 10034)
                                {
                                    placement.basket.SetPrice(Utils.OffsetModeValue == OffsetModeView.DefaultAbs && placement.basket.GetInstrument().AllowUseFractinalTicksForForex ? 0.1 : 1d);
                                }
                            }
                            else
                            {
                                // With no instrument or no quote, the price is reset to 0.
                                placement.basket.SetPrice(0d);
                            }

                            UpdateLinkedEditable(placement);

                            placement.fireUpdate();

                            UpdateRowCells(placement.basketRow);

                            try
                            {
                                UpdateTrailingStopEditable(placement, false);
                            }
                            catch (Exception ex)
                            {
                                Utils.LogException(ex);
                            }
                            break;
                        }

                    case 6:		// Price
                        placement.basket.SetPrice((double)value);
                        placement.fireUpdate();
                        break;

                    case 10:	// Amount
                        if (placement.basket.GetInstrument() != null)
                        {
                            // Outside lot mode the typed units are stored as lots. For example,
                            // 250000 with a lot size of 100000 is stored as 2.5.
                            placement.basket.SetAmount((double)(!tradingForm_.GetSessionSettings().IsLotMode() ? (double)value / placement.basket.GetInstrument().LotSize : (double)value));
                            placement.basket.SetSourceAmount(placement.basket.GetAmount());
                            decimal lotScale = !tradingForm_.GetSessionSettings().IsLotMode() ? (decimal)placement.basket.GetInstrument().LotSize : 1m;
                            // Column 29's range is reset to follow the new amount. With 2.5 lots,
                            // a scale of 100000 and a cell-29 step of 1000, the maximum becomes
                            // 250000 and the minimum becomes ceil(25000/1000)*1000, which is
                            // 25000.
                            placement.basketRow.cells[29].cellFormat.cellMaxValue = (decimal)placement.basket.GetAmount() * lotScale;
                            placement.basketRow.cells[29].cellFormat.cellMinValue = Math.Ceiling((decimal)placement.basket.GetAmount() * lotScale * 0.1m / placement.basketRow.cells[29].cellFormat.cellIncrement) * placement.basketRow.cells[29].cellFormat.cellIncrement;
                        }
                        break;

                    case 11:	// Order validity
                        // Only an actual change of the combo is handled.
                        if (placement.basketRow.cells[11].cellFormat.cellIsModified)
                        {
                            List<Utils.ComboItem> tifTypes = new List<Utils.ComboItem>();

                            for (int i = 0; i < BasketPlacementUtils.AllowedTifTypes.Length; i++)
                            {
                                tifTypes.Add(new Utils.ComboItem(Localizer.GetString("property." + BasketPlacementUtils.getTIFName(BasketPlacementUtils.AllowedTifTypes[i])), BasketPlacementUtils.AllowedTifTypes[i]));
                            }

                            int previousTif = placement.basket.GetTif();
                            for (int i = 0; i < tifTypes.Count; i++)
                            {
                                if (tifTypes[i].ToString() == (string)value)
                                    placement.basket.SetTif((int)tifTypes[i].value);
                            }

                            // TIF types 11003 and 11005 need a date. The time part is shown when
                            // the GTD-time permission is set or the type is 11005, and an unset
                            // date starts from the default validity date.
                            if (placement.basket.GetTif() == 11003 || placement.basket.GetTif() == 11005)
                            {
                                bool showTime = AppContext.CurrentUser().DataCacheInstance.IsAllowed("FUNCTION_SHOW_TIME_FOR_GTD", (Account)null) || placement.basket.GetTif() == 11005;
                                DateTime initialDate = placement.basket.GetExpireDate() != DateTime.MinValue ? placement.basket.GetExpireDate() : Utils.GetDefaultValidityDate();
                                DateTime? selectedDate = DateSelector.Show(initialDate, true, Localizer.GetString("screen.DaySelector.SpecifyDate"), Localizer.GetString("screen.DaySelector.GTDDate"), null, true, null, showTime);
                                // A dialog closed without a date keeps the previous validity.
                                if (selectedDate.HasValue)
                                    placement.basket.SetExpireDate(selectedDate.Value);
                                else
                                    placement.basket.SetTif(previousTif);
                            }

                            // The combo entries are rebuilt. The chosen dated TIF shows its date:
                            // the short date for 11003 and the full date and time for 11005.
                            List<int> bigTifTypes = BasketOrderItem.GetAllowedTIFTypes(placement.basket);

                            string[] newTypes = new string[bigTifTypes.Count];
                            for (int i = 0; i < bigTifTypes.Count; i++)
                            {
                                string tmpSuffix = string.Empty;
                                if (bigTifTypes[i] == 11003 && placement.basket.GetTif() == 11003)
                                {
                                    tmpSuffix = " " + placement.basket.GetExpireDate().ToShortDateString();
                                }
                                else if (bigTifTypes[i] == 11005 && placement.basket.GetTif() == 11005)
                                {
                                    tmpSuffix = " " + placement.basket.GetExpireDate().ToString();
                                }

                                newTypes[i] = Localizer.GetString("property." + BasketPlacementUtils.getTIFName(bigTifTypes[i])) + tmpSuffix;
                            }
                            placement.basketRow.cells[11].cellFormat.descriptionData = new List<string>(newTypes);
                            placement.fireUpdate();
                        }
                        break;

                    case 14:
                        try
                        {
                            if (placement.basket.GetInstrument() != null)
                            {
                                double val = (double)value;

                                var instrument = placement.basket.GetInstrument();

                                // In points mode the offset is rounded with
                                // RoundPriceToNearestPointSize and divided by PointSize. With
                                // PointSize 0.0001, a rounded 0.0012 is stored as 12. A zero
                                // PointSize skips the conversion.
                                if (Utils.OffsetModeValue == OffsetModeView.DefaultPoints && instrument != null && instrument.PointSize != 0)
                                {
                                    val = (double)instrument.RoundPriceToNearestPointSize(val);
                                    val = val / instrument.PointSize;
                                }

                                placement.basket.StopLimitOffset = val;
                                placement.fireUpdate();

                                // The trailing cell's state is checked again after the stop-limit
                                // offset changes.
                                UpdateTrailingStopEditable(placement, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            Utils.LogException(ex);
                        }
                        break;

                    case 15:
                        if (placement.basket.GetInstrument() != null)
                        {
                            double val = (double)value;

                            var instrument = placement.basket.GetInstrument();

                            if (Utils.OffsetModeValue == OffsetModeView.DefaultPoints && instrument != null && instrument.PointSize != 0)
                            {
                                val = (double)instrument.RoundPriceToNearestPointSize(val);
                                val = val / instrument.PointSize;
                            }

                            placement.basket.TakeLimitOffset = val;
                            placement.fireUpdate();
                        }
                        break;

                    case 16:	// Trailing stop
                        placement.basket.SetTrailing((bool)value);

                        if (placement.basket.PriceTargets != null)
                        {
                            bool useTrailingOffset;
                            // Turning trailing on always uses the trailing offset, with mode
                            // TrailingOffset. Turning it off with a stop set uses the trailing
                            // offset with mode Offset in offset-stop mode, and otherwise the stop
                            // offset with mode Price. Turning it off with no stop but a trailing
                            // target set still uses the trailing offset, with mode Offset.
                            if (!placement.basket.IsTrailing() && (placement.basket.PriceTargets.IsStopSet() || !placement.basket.PriceTargets.IsTrailingSet()))
                            {
                                useTrailingOffset = placement.basket.PriceTargets.IsStopSet() && Utils.IsOffsetStopMode();
                            }
                            else
                            {
                                useTrailingOffset = true;
                            }

                            if (useTrailingOffset)
                            {
                                placement.basket.PriceTargets.StopValue = placement.basket.GetTrailingOffset();
                                placement.basket.PriceTargets.StopMode = placement.basket.IsTrailing() ? IOrderEntryView.OffsetMode.TrailingOffset : IOrderEntryView.OffsetMode.Offset;
                            }
                            else
                            {
                                placement.basket.PriceTargets.StopValue = placement.basket.GetStopOffset();
                                placement.basket.PriceTargets.StopMode = IOrderEntryView.OffsetMode.Price;
                            }

                            UpdateRowCells(30, placement.basketRow);
                            UpdateRowCells(38, placement.basketRow);
                            UpdateRowCells(32, placement.basketRow);
                            UpdateRowCells(39, placement.basketRow);
                            placement.fireUpdate();
                        }
                        break;

                    case 17:
                        // For type 10034 the value is stored as the order price, divided by
                        // PointSize in points mode. For any other type it is stored as the stop
                        // price.
                        if (placement.basket.GetInstrument() != null && placement.basket.GetOrderType() == 10034)
                        {
                            double val = (double)value;
                            placement.basket.SetPrice(Utils.OffsetModeValue == OffsetModeView.DefaultPoints ? val / placement.basket.GetInstrument().PointSize : val);
                        }
                        else
                        {
                            placement.basket.SetStopPrice((double)value);
                        }
                        placement.fireUpdate();
                        break;

                    case 19:	// Valid
                        // Changing the validity drops the linked symbol. The flag becomes 1 or 0
                        // when the text matches the corresponding validity text, and is left alone
                        // otherwise.
                        placement.basket.SetLinkedSymbol((InstrumentDescription)null);
                        if (value.ToString() == BasketPlacementUtils.GetValidityText(1))
                        {
                            placement.basket.SetValidityFlag(1);
                        }
                        else if (value.ToString() == BasketPlacementUtils.GetValidityText(0))
                        {
                            placement.basket.SetValidityFlag(0);
                        }
                        placement.basket.Refresh();
                        placement.fireUpdate();
                        break;

                    case 20:
                        {
                            decimal gtdValue = 0;
                            // Text that does not parse as a number is ignored, and the order is
                            // left as it was.
                            if (decimal.TryParse(value.ToString(), out gtdValue))
                            {
                                placement.basket.SetLinkedSymbol((InstrumentDescription)null);
                                placement.basket.SetDays(gtdValue);
                                placement.basket.Refresh();
                                placement.fireUpdate();
                            }
                            break;
                        }

                    case 21:
                        {
                            DateTime dateValue = new DateTime();
                            // Text that does not parse as a date is ignored.
                            if (DateTime.TryParse(value.ToString(), out dateValue))
                            {
                                placement.basket.SetLinkedSymbol((InstrumentDescription)null);
                                placement.basket.SetExpireDate(dateValue);
                                placement.basket.Refresh();
                                placement.fireUpdate();
                            }
                            break;
                        }

                    case 22:	// Order property
                        if (value != null && !string.IsNullOrEmpty(value as string))
                        {
                            List<Utils.ComboItem> orderProperties = new List<Utils.ComboItem>();
                            for (int i = 0; i < placement.basket.OrderProperties.Length; i++)
                            {
                                string orderPropertyTemp = "property." + placement.basket.OrderProperties[i];

                                if (!Localizer.IsKeyMissing(orderPropertyTemp))
                                {
                                    orderProperties.Add(new Utils.ComboItem(Localizer.GetString(orderPropertyTemp), placement.basket.OrderProperties[i]));
                                }
                            }

                            for (int i = 0; i < orderProperties.Count; i++)
                            {
                                if (orderProperties[i].ToString() == (string)value)
                                {
                                    // A new order property changes which price cell may be edited,
                                    // and opens cell 23 only when the property is not the first
                                    // one.
                                    placement.basket.SetOrderProperty((string)orderProperties[i].value);
                                    UpdatePriceCellsEditable(placement, INTTable, item);

                                    SetCellEditable(item, 23, placement.basket.GetOrderProperty() != placement.basket.OrderProperties[0]);

                                    placement.fireUpdate();
                                }
                            }
                        }
                        break;

                    case 23:	// Order property value
                        {
                            double cleanRow = 0;
                            if (double.TryParse(value.ToString(), out cleanRow))
                            {
                                // This parses as (instrument known && points mode) ? value /
                                // PointSize : value. A value that does not parse leaves the order
                                // unchanged.
                                placement.basket.SetOrderPropertyValue(placement.basket.GetInstrument() != null &&
                                    Utils.OffsetModeValue == OffsetModeView.DefaultPoints ? cleanRow / placement.basket.GetInstrument().PointSize : cleanRow);

                                UpdatePriceCellsEditable(placement, INTTable, item);

                                placement.fireUpdate();
                            }
                            break;
                        }

                    case 24:	// Comment
                        // An empty comment is ignored, so this cell cannot clear a comment to
                        // empty.
                        if (value != null && !string.IsNullOrEmpty(value as string))
                        {
                            placement.basket.SetComment((string)value);
                            placement.fireUpdate();
                        }
                        break;

                    case 29:
                        if (placement.basket.GetInstrument() != null)
                            placement.basket.SetSourceAmount((double)(!tradingForm_.GetSessionSettings().IsLotMode() ? (double)value / placement.basket.GetInstrument().LotSize : (double)value));
                        break;

                    case 30:	// Stop loss price
                        // Zero clears the stop loss by storing NaN. When a stop price is already
                        // set, it is first replaced by GetStopOffset.
                        if (placement.basket.PriceTargets == null)
                            placement.basket.PriceTargets = new PriceTargetValues();
                        else if (!double.IsNaN(placement.basket.PriceTargets.StopPrice))
                        {
                            placement.basket.PriceTargets.StopPrice = placement.basket.GetStopOffset();
                        }

                        placement.basket.PriceTargets.StopValue = (double)value == 0 ? double.NaN : (double)value;
                        placement.basket.PriceTargets.StopMode = IOrderEntryView.OffsetMode.Price;

                        if (!double.IsNaN(placement.basket.PriceTargets.StopPrice))
                        {
                            UpdateRowCells(30, placement.basketRow);
                        }
                        UpdateRowCells(32, placement.basketRow);
                        UpdateRowCells(38, placement.basketRow);
                        UpdateRowCells(39, placement.basketRow);

                        placement.fireUpdate();
                        break;

                    case 38:	// Stop loss actual price
                        if (placement.basket.PriceTargets == null)
                            placement.basket.PriceTargets = new PriceTargetValues();

                        // A nonzero price on a non-trailing order sets the stop price and takes
                        // the stop value from GetStopOffset. Zero, or a trailing order, clears the
                        // stop price to NaN.
                        if ((double)value != 0 && !placement.basket.IsTrailing())
                        {
                            placement.basket.PriceTargets.StopPrice = (double)value;
                            placement.basket.PriceTargets.StopValue = placement.basket.GetStopOffset();
                            placement.basket.PriceTargets.StopMode = IOrderEntryView.OffsetMode.Price;
                        }
                        else
                        {
                            placement.basket.PriceTargets.StopPrice = double.NaN;
                        }

                        UpdateRowCells(30, placement.basketRow);
                        UpdateRowCells(32, placement.basketRow);
                        UpdateRowCells(38, placement.basketRow);
                        UpdateRowCells(39, placement.basketRow);

                        placement.fireUpdate();
                        break;

                    case 31:	// Take profit price
                        if (placement.basket.PriceTargets == null)
                            placement.basket.PriceTargets = new PriceTargetValues();

                        // Zero clears the take profit by storing NaN, and the mode becomes Price.
                        placement.basket.PriceTargets.TakeProfitValue = (double)value == 0 ? double.NaN : (double)value;
                        placement.basket.PriceTargets.TakeProfitMode = IOrderEntryView.OffsetMode.Price;

                        UpdateRowCells(31, placement.basketRow);
                        UpdateRowCells(33, placement.basketRow);

                        placement.fireUpdate();
                        break;

                    case 32:	// Stop loss offset
                        {
                            double priceOffset = (double)value;

                            var instrument = placement.basket.GetInstrument();

                            if (Utils.OffsetModeValue == OffsetModeView.DefaultPoints && instrument != null && instrument.PointSize != 0)
                            {
                                priceOffset = (double)instrument.RoundPriceToNearestPointSize(priceOffset);
                                priceOffset /= instrument.PointSize;
                            }

                            // An existing stop price is refreshed from GetCurrentStopPrice. A zero
                            // offset clears the stop, and the mode follows whether the order is
                            // trailing.
                            if (placement.basket.PriceTargets == null)
                                placement.basket.PriceTargets = new PriceTargetValues();
                            else if (!double.IsNaN(placement.basket.PriceTargets.StopPrice))
                            {
                                placement.basket.PriceTargets.StopPrice = placement.basket.GetCurrentStopPrice();
                            }

                            placement.basket.PriceTargets.StopValue = priceOffset == 0 ? double.NaN : priceOffset;
                            placement.basket.PriceTargets.StopMode = placement.basket.IsTrailing() ? IOrderEntryView.OffsetMode.TrailingOffset : IOrderEntryView.OffsetMode.Offset;

                            UpdateRowCells(30, placement.basketRow);
                            UpdateRowCells(32, placement.basketRow);
                            UpdateRowCells(38, placement.basketRow);
                            UpdateRowCells(39, placement.basketRow);

                            placement.fireUpdate();
                            break;
                        }

                    case 39:	// Stop loss actual offset
                        {
                            double priceOffset = (double)value;

                            var instrument = placement.basket.GetInstrument();

                            if (Utils.OffsetModeValue == OffsetModeView.DefaultPoints && instrument != null && instrument.PointSize != 0)
                            {
                                priceOffset = (double)instrument.RoundPriceToNearestPointSize(priceOffset);
                                priceOffset /= instrument.PointSize;
                            }

                            if (placement.basket.PriceTargets == null)
                                placement.basket.PriceTargets = new PriceTargetValues();

                            // For trailing orders the actual-offset stop price is cleared.
                            // Otherwise the offset becomes the stop price and the stop value is
                            // taken from the trailing offset.
                            if (placement.basket.IsTrailing())
                            {
                                placement.basket.PriceTargets.StopPrice = double.NaN;
                            }
                            else
                            {
                                placement.basket.PriceTargets.StopPrice = priceOffset;
                                placement.basket.PriceTargets.StopValue = placement.basket.GetTrailingOffset();
                                placement.basket.PriceTargets.StopMode = IOrderEntryView.OffsetMode.Offset;
                            }

                            UpdateRowCells(30, placement.basketRow);
                            UpdateRowCells(32, placement.basketRow);
                            UpdateRowCells(38, placement.basketRow);
                            UpdateRowCells(39, placement.basketRow);

                            placement.fireUpdate();
                            break;
                        }

                    case 33:	// Take profit offset
                        {
                            double priceOffset = (double)value;

                            var instrument = placement.basket.GetInstrument();

                            if (Utils.OffsetModeValue == OffsetModeView.DefaultPoints && instrument != null && instrument.PointSize != 0)
                            {
                                priceOffset = (double)instrument.RoundPriceToNearestPointSize(priceOffset);
                                priceOffset /= instrument.PointSize;
                            }

                            if (placement.basket.PriceTargets == null)
                                placement.basket.PriceTargets = new PriceTargetValues();

                            // A zero offset clears the take profit, and a nonzero one switches the
                            // mode to Offset.
                            placement.basket.PriceTargets.TakeProfitValue = priceOffset == 0 ? double.NaN : priceOffset;
                            placement.basket.PriceTargets.TakeProfitMode = IOrderEntryView.OffsetMode.Offset;

                            UpdateRowCells(31, placement.basketRow);
                            UpdateRowCells(33, placement.basketRow);

                            placement.fireUpdate();
                            break;
                        }

                    case 34:	// Product type
                        // The value arrives as a ProductType object from the combo items built for
                        // column 34.
                        placement.basket.ProductType = (ProductType)value;
                        break;
                }
                // Amount limits depend on the account and instrument, so only those two edits
                // recompute them.
                if (index == 1 || index == 2)
                {
                    UpdateAmountLimits();
                }
                searchControl1.UpdateBasketPanel();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                if (INTTable != null && placement.basketRow != null)
                {
                    placement.basketRow.RefreshAllCells(placement);
                    INTTable.RebuildAlerts();
                    INTTable.reDraw();
                }
            }
        }

        /// <summary>
        /// Refreshes the basket's status, then opens the price cell (6) only for type 10030 and
        /// cell 17 only for type 10073, each only with the first order property. Null arguments
        /// return without changes.
        /// </summary>
        private void UpdatePriceCellsEditable(BasketOrderItem infor, QuickTable2 quickTable, GridItem item)
        {
            if (infor == null || quickTable == null || item == null)
            {
                return;
            }

            infor.basket.RefreshStatus();
            SetCellEditable(item, 6, infor.basket.GetOrderProperty() == infor.basket.OrderProperties[0] && infor.basket.GetOrderType() == 10030);
            SetCellEditable(item, 17, infor.basket.GetOrderProperty() == infor.basket.OrderProperties[0] && infor.basket.GetOrderType() == 10073);
        }

        /// <summary>
        /// Rebuilds the offset and price-step cells (14, 15, 17, 18, 23) in every row when the
        /// display settings change, then refreshes columns and rows.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (INTTable == null)
            {
                return;
            }

            foreach (TreeRow row in INTTable.rows)
            {
                UpdateRowCells(14, row);
                UpdateRowCells(15, row);
                UpdateRowCells(17, row);
                UpdateRowCells(18, row);
                UpdateRowCells(23, row);
            }
            INTTable.UpdateColumns(false);
            INTTable.RefreshRows();
        }

        private void AddRow(BasketOrderItem item)
        {
            try
            {
                // Rows beyond the workspace row limit for this panel are not added.
                if (INTTable == null || !WorkspaceRegistry.CanAddRow(ToString(), INTTable))
                {
                    return;
                }

                TreeRow row = INTTable.addItem(item);
                // Every new row gets its full set of cell formats straight away.
                UpdateRowCells(row);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// The place button remembers the row in placingBasket, so the controller's status
        /// callbacks report on it, and then places that row's entry. The remove button disposes the
        /// item, removes the row, and recomputes limits.
        /// </summary>
        private void INTTable_ConfigurableCellButtonClickedEvent(GridItem item, int index)
        {
            if (index == 13 && item is BasketOrderItem)
            {
                placingBasket = (BasketOrderItem)item;
                controller.PlaceOrder(((BasketOrderItem)item).basket, null, PlacedFrom.PanelBasket);
            }
            else if (index == 25)
            {
                BasketOrderItem placement = (BasketOrderItem)item;
                placement.Dispose();
                INTTable.removeRow(placement.ItemId);
                UpdateAmountLimits();
                searchControl1.UpdateBasketPanel();
            }

            if (INTTable != null)
            {
                INTTable.RefreshRows();
            }
        }

        public void OnPreviewCopyPaste(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == Keys.C)
                {
                    // Ctrl+C replaces the clipboard with copies of the selected baskets, so later
                    // edits to those rows do not change what gets pasted.
                    rowsForCopy_.Clear();

                    for (int i = 0; i < INTTable.SelectedItems.Count; i++)
                    {
                        BasketOrderItem row = (BasketOrderItem)INTTable.SelectedItems[i];

                        if (row.basket != null)
                        {
                            BasketEntry newOrder = new BasketEntry(row.basket.GetInstrument(), AppContext.CurrentUser());
                            row.basket.CopyTo(newOrder);
                            rowsForCopy_.Add(newOrder);
                        }
                    }
                    return;
                }

                if (e.KeyCode == Keys.V && rowsForCopy_.Count > 0)
                {
                    // Ctrl+V adds a fresh clone of each copied entry, so pasting twice gives
                    // separate rows. Each clone is built with no instrument and filled by CopyTo.
                    for (int i = 0; i < rowsForCopy_.Count; i++)
                    {
                        BasketEntry clone = new BasketEntry((Instrument2)null, CoreApp);

                        rowsForCopy_[i].CopyTo(clone);

                        AddBasketOrderToTable(clone);
                        // The row is built around this same clone, so dropping its linked symbol
                        // and refreshing it after the add is reflected in the new row.
                        clone.SetLinkedSymbol((InstrumentDescription)null);
                        clone.Refresh();
                    }

                    searchControl1.UpdateBasketPanel();
                }
            }
        }
    }
}
