/*
 * Shows the current user's positions in a tree grid and keeps the rows in step with position and
 * order events from the connection's data cache. OnConnectToCore subscribes the handlers and
 * OnDisconnectFromCore removes them. Position events add, remove or rebuild rows, and order events
 * refresh the row whose id matches the order. Pending orders that arrive while grid column 44 is
 * visible are queued under a lock, and RecalculateTotal later drains that queue to refresh
 * matching positions. UpdateRowCells sets up the per-column trading controls. The Properties
 * getter and callBack save and restore DisplayTrades and the check states of the toolbar menu
 * items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using OrderEntry;
using HotKeys;
using QuickTables;
using AccountsPanel;
using Panels;
using Grid;
using Calendar;
using Localization;
using AppSettings;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AppContext = AppContext2.AppContext;

namespace AccountsUi
{
    [ControlName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanel
    {
        /// <summary>
        /// Queue of pending orders filled by OnPendingOrderReceived and emptied by
        /// RecalculateTotal; adds, the copy and the clear all happen while holding
        /// _slTPOrdersToPopulateLocker.
        /// </summary>
        System.Collections.Generic.List<Order> _slTPOrdersToPopulate = new System.Collections.Generic.List<Order>();
        /// <summary>
        /// Lock object guarding _slTPOrdersToPopulate, since handlers add to it while
        /// RecalculateTotal copies and clears it.
        /// </summary>
        private object _slTPOrdersToPopulateLocker = new object();

        #region BUTTONS & MENUS

        /// <summary>
        /// Hosts the search control while the toolbar is shown; its visibility is driven by the
        /// ShowToolBar setter.
        /// </summary>
        private Panel			toolbarpanel = new Panel();
        private Panel			panel1 = new Panel();
        private AccountToolStrip	accountToolStrip = new AccountToolStrip();
        private AutoHideToolstrip	autoHideToolstrip = new AutoHideToolstrip();

        AdvancedLabel labelPositions        = new AdvancedLabel();
        AdvancedButton buttonCloseAll       = new AdvancedButton() { IsTradingButton = true };
        /// <summary>
        /// OnPendingOrderReceived reads this button's Enabled state to decide whether the buttons
        /// need refreshing.
        /// </summary>
        AdvancedButton buttonCloseForInstrument = new AdvancedButton() { IsTradingButton = true };
        AdvancedButton buttonCloseSelected  = new AdvancedButton() { IsTradingButton = true };
        AdvancedButton buttonCloseLong      = new AdvancedButton() { IsTradingButton = true };
        AdvancedButton buttonCloseShort     = new AdvancedButton() { IsTradingButton = true };
        AdvancedButton buttonClosePositive  = new AdvancedButton() { IsTradingButton = true };
        AdvancedButton buttonCloseNegative  = new AdvancedButton() { IsTradingButton = true };
        AdvancedButton buttonReverseAll     = new AdvancedButton() { IsTradingButton = true };
        AdvancedButton buttonReverseForInstrument = new AdvancedButton() { IsTradingButton = true };
        AdvancedButton buttonReverseSelected  = new AdvancedButton() { IsTradingButton = true };
        AdvancedButton buttonCLXAll         = new AdvancedButton() { IsTradingButton = true };
        AdvancedButton buttonCLXForInstrument = new AdvancedButton() { IsTradingButton = true };
        AdvancedButton buttonBreakeven      = new AdvancedButton() { IsTradingButton = true };

        /// <summary>
        /// The Checked state of each of these items is saved by the Properties getter under a
        /// "...ButtonMI" key and restored by callBack; miCLoseLongButton uses the key
        /// "CloseLongButtonMI".
        /// </summary>
        ToolStripMenuItem			miCloseAllButton = new ToolStripMenuItem();
        ToolStripMenuItem			miCLXAllButton = new ToolStripMenuItem();
        ToolStripMenuItem			miReverseAllButton = new ToolStripMenuItem();
        ToolStripMenuItem			miCloseNegativeButton = new ToolStripMenuItem();
        ToolStripMenuItem			miClosePositiveButton = new ToolStripMenuItem();
        ToolStripMenuItem			miCLoseLongButton = new ToolStripMenuItem();
        ToolStripMenuItem			miCloseShortButton = new ToolStripMenuItem();
        ToolStripMenuItem			miCloseForInstrumentButton = new ToolStripMenuItem();
        ToolStripMenuItem			miCloseSelectedButton = new ToolStripMenuItem();
        ToolStripMenuItem			miReverseForInstrumentButton = new ToolStripMenuItem();
        ToolStripMenuItem			miReverseSelectedButton = new ToolStripMenuItem();
        ToolStripMenuItem			miCLXForInstrumentButton = new ToolStripMenuItem();
        ToolStripMenuItem			miBreakevenButton = new ToolStripMenuItem();

        ToolStripSeparator			toolStripSeparator1 = new ToolStripSeparator();
        ToolStripSeparator			toolStripSeparator2 = new ToolStripSeparator();
        ToolStripSeparator			toolStripSeparator3 = new ToolStripSeparator();
        ToolStripSeparator			toolStripSeparator4 = new ToolStripSeparator();

        /// <summary>
        /// When Utils.IsRtl() is true, no panel actions are offered (null); otherwise menuActions
        /// is returned.
        /// </summary>
        public override List<PanelAction> GetActions
        {
            get
            {
                if (Utils.IsRtl()) return null; 
                return menuActions;
            }
        }
        #endregion

        /// <summary>
        /// The setup order matters: ShowToolBarMenu must be known before ShowToolBar is assigned,
        /// because the setter ANDs the two. The final ShowToolBar = false hides toolbarpanel and
        /// calls SetUpSearchControl again with a null container, undoing the earlier attachment to
        /// toolbarpanel.
        /// </summary>
        public PositionsPanel(AppContext application, bool satelite)
            : base(application, satelite)
        {
            posistionsType = PlacedFrom.Positions;
            SymbolInfoEnabled = true;
            selectionState = SelectionState.Multiple;
            jbInit();
            UpdatePanelName();
            IsCustomTitle = true;
            aggregateByInstrument = true;
            groupByInstrument = true;
            // The toolbar menu is enabled unless the localizer hides the
            // "panel.positions.menu.ShowToolbar" key.
            ShowToolBarMenu = !Localizer.IsHidden("panel.positions.menu.ShowToolbar");
            SetUpSearchControl(null, toolbarpanel, false);
            ShowToolBar = false;
		}

        public override string PanelHeader
        {
            get
            {
                return Localizer.getMessage("panel.positions");
            }
        }

		/// <summary>
		/// Mirrors OnConnectToCore handler by handler, so nothing from this panel stays attached to
		/// the data cache. Each call looks the cache up again through the current user's
		/// connection. OnPendingOrderReceived was attached for both added and updated pending
		/// orders, so it is removed from both here.
		/// </summary>
		protected override void OnDisconnectFromCore()
		{
            AppContext.CurrentUser().Connection.GetDataCache()
                .UnsubscribePositionAdded(BaseDataCache_AddPositionEvent);
            AppContext.CurrentUser().Connection.GetDataCache()
                .UnsubscribePositionUpdated(BaseDataCache_UpdatePositionEvent);
            AppContext.CurrentUser().Connection.GetDataCache()
                .UnsubscribePositionRemoved(BaseDataCache_RemovePositionEvent);

            AppContext.CurrentUser().Connection.GetDataCache()
                .UnsubscribeOrderPlaced(OnOrderPlaced);
            AppContext.CurrentUser().Connection.GetDataCache()
                .UnsubscribeOrderCancelled(OnOrderCancelled);
            AppContext.CurrentUser().Connection.GetDataCache()
                .UnsubscribeOrderAmended(OnOrderAmended);
            AppContext.CurrentUser().Connection.GetDataCache()
                .UnsubscribeOrderChanged(OnOrderChanged);

            AppContext.CurrentUser().Connection.GetDataCache()
                .UnsubscribePendingOrderAdded(OnPendingOrderReceived);

            AppContext.CurrentUser().Connection.GetDataCache()
                .UnsubscribePendingOrderUpdated(OnPendingOrderReceived);
			
            base.OnDisconnectFromCore();
		}

		/// <summary>
		/// Attaches the position and order handlers to the current user's data cache before the
		/// base connects. The same OnPendingOrderReceived handler serves both new and updated
		/// pending orders.
		/// </summary>
		protected override void OnConnectToCore()
		{
            AppContext.CurrentUser().Connection.GetDataCache()
                .SubscribePositionAdded(BaseDataCache_AddPositionEvent);
            AppContext.CurrentUser().Connection.GetDataCache()
                .SubscribePositionUpdated(BaseDataCache_UpdatePositionEvent);
            AppContext.CurrentUser().Connection.GetDataCache()
                .SubscribePositionRemoved(BaseDataCache_RemovePositionEvent);

            AppContext.CurrentUser().Connection.GetDataCache()
                .SubscribeOrderPlaced(OnOrderPlaced);
            AppContext.CurrentUser().Connection.GetDataCache()
                .SubscribeOrderCancelled(OnOrderCancelled);
            AppContext.CurrentUser().Connection.GetDataCache()
                .SubscribeOrderAmended(OnOrderAmended);
            AppContext.CurrentUser().Connection.GetDataCache()
                .SubscribeOrderChanged(OnOrderChanged);

            AppContext.CurrentUser().Connection.GetDataCache()
                .SubscribePendingOrderAdded(OnPendingOrderReceived);

            AppContext.CurrentUser().Connection.GetDataCache()
                .SubscribePendingOrderUpdated(OnPendingOrderReceived);
			
            base.OnConnectToCore();
		}

        #region RECALCULATETOTAL

        /// <summary>
        /// Drains the pending-order queue after the base total. Example: if the queue holds order A
        /// that is active, of type 10001, has the same instrument description as position P and is
        /// the very same account object as P's, then P's row is refreshed. The inner loop breaks on
        /// the first match, so each position is refreshed at most once per call. The unlocked Count
        /// check skips all work when nothing is queued.
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            if (_slTPOrdersToPopulate.Count > 0)
            {
                Order[] slTPOrders = null;
                try
                {
                    // Only the snapshot is taken under the lock, so event handlers can keep
                    // queuing orders while the positions are scanned below.
                    lock (_slTPOrdersToPopulateLocker)
                    {
                        try
                        {
                            // The array is sized from the count read inside the lock, so CopyTo
                            // fits. Clearing right after the copy means each queued order is
                            // handled by one pass.
                            slTPOrders = new Order[_slTPOrdersToPopulate.Count];
                            _slTPOrdersToPopulate.CopyTo(slTPOrders);
                            _slTPOrdersToPopulate.Clear();
                        }
                        catch { }
                    }
                    // Each position is cast to Order to read its instrument and account, so
                    // positions must be Order instances for the match to work.
                    foreach (IPosition position in GetPositionList())
                    {
                        if (position != null)
                        {
                            foreach (Order order in slTPOrders)
                            {
                                // The account comparison is by reference, so two distinct but
                                // equal account objects do not match.
                                if (order != null &&
                                    order.IsActive() && order.GetOrderType() == 10001 &&
                                    order.Instrument.InstrumentDescription == ((Order)position).Instrument.InstrumentDescription &&
                                    ReferenceEquals(order.GetAccount(), ((Order)position).GetAccount()))
                                {
                                    RefreshOrderRow(position);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // When the scan fails, the snapshot is pushed back into the queue so the next
                    // RecalculateTotal retries those orders alongside any that arrived meanwhile.
                    Utils.LogException(e);
                    if (slTPOrders != null)
                        lock (_slTPOrdersToPopulateLocker)
                        {
                            _slTPOrdersToPopulate.AddRange(slTPOrders);
                        }
                }
            }
        }

        #endregion RECALCULATETOTAL

        #region SL TP FROM SETTINGS EVENTS
        /// <summary>
        /// Runs on the grid's UI thread. A call from another thread re-posts itself through
        /// rowHeaders.BeginInvoke and returns, and the queued call does the work. The buttons are
        /// refreshed when an instrument is set, the close-for-instrument button is still disabled
        /// and trading is now allowed. The order is queued only while column 44 is visible;
        /// otherwise it is dropped and never revisited by RecalculateTotal.
        /// </summary>
        void OnPendingOrderReceived(DataCache sender, Order order)
        {
            try
            {
                if (rowHeaders == null) return;
                if (rowHeaders.InvokeRequired)
                {
                    rowHeaders.BeginInvoke(new Action<DataCache, Order>(OnPendingOrderReceived), new object[] { sender, order });
                    return;
                }
                if (instrumentCore != null && !buttonCloseForInstrument.Enabled && OrderService.CheckTradingAllowed(true, true).Allowed)
                {
                    RefreshButtons();
                }
                if (rowHeaders.tableColumns[44].Visible)
                {
                    lock (_slTPOrdersToPopulateLocker)
                    {
                        _slTPOrdersToPopulate.Add(order);
                    }
                }
            }
            catch (Exception top)
            {
                Utils.LogException(top);
            }
        }

        /// <summary>
        /// Finds the grid row whose id comes from PositionItem.GetPositionId for the given order or
        /// position, and redraws it. Nothing happens when no row exists or the row's tag is not a
        /// PositionItem.
        /// </summary>
        void RefreshOrderRow(Order sltpOrder)
        {
            TreeRow row = rowHeaders.findRow(PositionItem.GetPositionId(sltpOrder));
            if (row != null && row.Tag is PositionItem)
                row.updateItem((PositionItem)row.Tag);
        }

        /// <summary>
        /// Changed, amended, cancelled and placed orders are all handled the same way: the row
        /// whose position id matches the order is redrawn, and any exception is ignored.
        /// </summary>
        void OnOrderChanged(DataCache sender, Order order)
        {
            if (rowHeaders == null) return;
            try
            {
                RefreshOrderRow(order);
            }
            catch (Exception) { }
        }
        void OnOrderAmended(DataCache sender, Order order)
        {
            if (rowHeaders == null) return;
            try
            {
                RefreshOrderRow(order);
            }
            catch (Exception) { }
        }
        void OnOrderCancelled(DataCache sender, Order order)
        {
            if (rowHeaders == null) return;
            try
            {
                RefreshOrderRow(order);
            }
            catch (Exception) { }
        }

        void OnOrderPlaced(DataCache sender, Order order)
        {
            if (rowHeaders == null) return;
            try
            {
                RefreshOrderRow(order);
            }
            catch (Exception) { }
        }

        #endregion SL TP FROM SETTINGS EVENTS

        #region BaseDataCache EVETNS

        /// <summary>
        /// Removes the row whose position id matches, using the ItemId of the row's PositionItem
        /// tag. A missing row or a non-PositionItem tag leaves the grid unchanged.
        /// </summary>
        protected virtual void BaseDataCache_RemovePositionEvent(DataCache sender, IPosition order)
		{
            if (rowHeaders == null) return;
            try
            {
                TreeRow row = rowHeaders.findRow(PositionItem.GetPositionId(order));
                if (row == null) return;
                PositionItem position = row.Tag as PositionItem;
                if (position != null)
                    rowHeaders.removeRow(position.ItemId);
            }
            catch (Exception)
            { }
		}

        /// <summary>
        /// Positions that IsPositionVisible rejects are skipped. Otherwise a new PositionItem built
        /// with the instrument's axis is added as a row, its note is applied and its cells are set
        /// up, in that order, so UpdateRowCells sees the finished row. Any exception is logged.
        /// </summary>
        protected virtual void BaseDataCache_AddPositionEvent(DataCache sender, IPosition position)
		{
            if (rowHeaders == null) return;
            if (!IsPositionVisible(position))
                return;
            try
            {
                TreeRow gridRow = rowHeaders.addRow(CreatePositionItem(null, position, instrumentCore.getAxis()));
                ApplyPositionNote(gridRow, position);
                UpdateRowCells(gridRow);
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
		}

        /// <summary>
        /// When the position reports that a rebuild is required and a row already exists, the old
        /// row is removed first. In every case the handler ends by calling
        /// BaseDataCache_AddPositionEvent, so the visibility check and the row setup there apply to
        /// updates too.
        /// </summary>
        protected virtual void BaseDataCache_UpdatePositionEvent(DataCache sender, IPosition position)
        {
            if (rowHeaders == null) return;
            if (((Order)position).IsRebuildRequired())
            {
                TreeRow row = rowHeaders.findRow(PositionItem.GetPositionId(position));
                if (row != null)
                    BaseDataCache_RemovePositionEvent(sender, position);
            }
            BaseDataCache_AddPositionEvent(sender, position);
        }
        #endregion #region BaseDataCache EVETNS


        /// <summary>
        /// Walks every grid column and attaches trading controls to columns 10, 11, 45 and 50.
        /// forceVisibleBtns starts from IsRowActionable, so for a row that can be neither reversed
        /// nor have its SL/TP cancelled, columns 10 and 11 get IsEnabled = false. Sticky columns
        /// get neither IsEnabled nor controls.
        /// </summary>
        void UpdateRowCells(TreeRow row)
        {
            if (rowHeaders == null || row == null || !(row.Tag is PositionItem))
                return;
            try
            {
                bool forceVisibleBtns = IsRowActionable(row);
                PositionItem prow = row.Tag as PositionItem;
                IPosition position = (row.Tag as PositionItem)?.Position;
                for (int i = 0; i < rowHeaders.tableColumns.Count; i++)
                {
                    CellFormat cell = null;
                    switch (i)
                    {
                        // Column 0 gets no CellFormat; SetPositionCell handles it directly, so the
                        // assignment block after the switch skips it.
                        case 0:
                            SetPositionCell(prow);
                            break;
                        case 10: // SL
                        case 50: // AdvTPSL
                            cell = new CellFormat();
                            cell.CellWidth = 174;
                            cell.CellTradingControlsVisible = false;
                            // With no stop-loss order and stop-loss not allowed for the instrument
                            // and account, the cell value is fixed at false. Otherwise column 10
                            // uses SLPanelTrueCondition and column 50 uses
                            // AdvTPSLPanelTrueCondition.
                            if (((Order)position).GetStopLossOrder() == null
                                && !Utils.IsStopLossAllowed(((Order)position).GetUpdatedInstrument(), ((Order)position).GetAccount()))
                            {
                                row.CellsData[i].CellValueFunction = () => { return false; };
                            }
                            else
                                if (i == 10)
                                    row.CellsData[i].CellValueFunction = SLPanelTrueCondition;
                                else
                                    row.CellsData[i].CellValueFunction = AdvTPSLPanelTrueCondition;
                            break;

                        // When there is no take-profit order and one is not allowed, the cell
                        // value is always false here, as in the stop-loss columns above in the
                        // same situation.
                        case 11: // TP
                            cell = new CellFormat();
                            cell.CellWidth = 174;
                            cell.CellTradingControlsVisible = false;
                            if (((Order)position).GetTakeProfitOrder() == null
                                && !Utils.IsTakeProfitAllowed(((Order)position).GetUpdatedInstrument(), ((Order)position).GetAccount()))
                                row.CellsData[i].CellValueFunction = () => { return false; };
                            else
                                row.CellsData[i].CellValueFunction = TPPanelTrueCondition;
                            break;
                        case 45:// Close Button
                            cell = new CellFormat();
                            cell.CellWidth = 174;
                            cell.CellTradingControlsImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                            cell.CellTradingControlsImageHover = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                            cell.CellTradingControlsImageToInfoButton = ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", IconSize.Medium);
                            cell.CellTradingControlsImageToInfoButtonHover = ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", IconSize.Medium);
                            // Setting this to true makes the close button column, and any later
                            // column with controls, enabled by the IsEnabled assignment below.
                            forceVisibleBtns = true;
                            break;
                    }

                    if (cell != null && !rowHeaders.tableColumns[i].Sticky)
                    {
                        row.CellsData[i].IsEnabled = forceVisibleBtns;
                        row.CellsData[i].CellTradingControls = cell;
                    }
                }
                // Exercise state is updated after all cells are set, for every PositionItem row
                // that reaches this point.
                prow.UpdateExerciseState();
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Returns false when the row has no PositionItem or position. Otherwise it returns true if
        /// the position can be reversed or if its stop-loss/take-profit pair can be cancelled.
        /// </summary>
        private static bool IsRowActionable(TreeRow row)
        {
            var pRow = row?.Tag as PositionItem;
            if (pRow?.Position == null)
                return false;
            return OrderService.CheckReverseAllowed(pRow.Position).Allowed
                || OrderService.CheckCancelAllowed(new[] { ((Order)pRow.Position).GetStopLossOrder(), ((Order)pRow.Position).GetTakeProfitOrder() }).Allowed;
        }

        #region OVERIDES

        public override string ToString()
        {
            return "POSITIONSPANEL";
        }

        /// <summary>
        /// The stored value is true only when both the request and ShowToolBarMenu are true.
        /// Example: ShowToolBar = true with the menu hidden stores false, hides toolbarpanel and
        /// detaches the search control by passing null.
        /// </summary>
        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            set
            {
                toolbarpanel.Visible = base.ShowToolBar = value && ShowToolBarMenu;
                SetUpSearchControl(null, ShowToolBar ? toolbarpanel : null, false);
            }
        }

        /// <summary>
        /// Setting this stores the flag, pushes it to the grid when the grid exists and repopulates
        /// the panel. callBack uses it to restore the saved choice.
        /// </summary>
        private bool DisplayTrades
        {
            get { return showTrades; }
            set
            {
                showTrades = value;
                if (rowHeaders != null)
                    rowHeaders.showTrades = value;
                populate();
            }
        }

        /// <summary>
        /// Virtual so a subclass can switch populating to synchronous; this panel always answers
        /// true.
        /// </summary>
        protected virtual bool IsAsyncPopulate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Adds DisplayTrades as an appearance property and the Checked state of the 13 menu items
        /// as hidden properties to the base list. The setter only forwards to the base; these
        /// values come back through callBack.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList props = base.Properties;
                props.Add(new DynProperty("panel.positions.properties.DisplayTrades", DisplayTrades, 4, "property.appearance") { SortIndex = 1 });
                props.Add(new DynProperty("CloseAllButtonMI", miCloseAllButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("CLXAllButtonMI", miCLXAllButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("ReverseAllButtonMI", miReverseAllButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("CloseNegativeButtonMI", miCloseNegativeButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("ClosePositiveButtonMI", miClosePositiveButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("CloseLongButtonMI", miCLoseLongButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("CloseShortButtonMI", miCloseShortButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("CloseForInstrumentButtonMI", miCloseForInstrumentButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("CloseSelectedButtonMI", miCloseSelectedButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("ReverseForInstrumentButtonMI", miReverseForInstrumentButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("ReverseSelectedButtonMI", miReverseSelectedButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("CLXForInstrumentButtonMI", miCLXForInstrumentButton.Checked, 4, "property.hidden"));
                props.Add(new DynProperty("BreakevenButtonMI", miBreakevenButton.Checked, 4, "property.hidden"));
                return props;
            }
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// Each key is optional and is applied only when found. If a value is not a boxed bool, the
        /// cast throws, the remaining keys in the try are skipped, and base.callBack still runs
        /// afterwards.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            try
            {
                DynProperty prop = DynProperty.FindProperty(properties, "panel.positions.properties.DisplayTrades");
                if (prop != null)
                    DisplayTrades = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "CloseAllButtonMI");
                if (prop != null)
                    miCloseAllButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "CLXAllButtonMI");
                if (prop != null)
                    miCLXAllButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "ReverseAllButtonMI");
                if (prop != null)
                    miReverseAllButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "CloseNegativeButtonMI");
                if (prop != null)
                    miCloseNegativeButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "ClosePositiveButtonMI");
                if (prop != null)
                    miClosePositiveButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "CloseLongButtonMI");
                if (prop != null)
                    miCLoseLongButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "CloseShortButtonMI");
                if (prop != null)
                    miCloseShortButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "CloseForInstrumentButtonMI");
                if (prop != null)
                    miCloseForInstrumentButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "CloseSelectedButtonMI");
                if (prop != null)
                    miCloseSelectedButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "ReverseForInstrumentButtonMI");
                if (prop != null)
                    miReverseForInstrumentButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "ReverseSelectedButtonMI");
                if (prop != null)
                    miReverseSelectedButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "CLXForInstrumentButtonMI");
                if (prop != null)
                    miCLXForInstrumentButton.Checked = (bool)prop.Value;
                prop = DynProperty.FindProperty(properties, "BreakevenButtonMI");
                if (prop != null)
                    miBreakevenButton.Checked = (bool)prop.Value;
            }
            catch
            { }

            base.callBack(properties);
        }

        /// <summary>
        /// Takes the base color properties and, when "parentRowColors" is present, replaces its
        /// comment with the localized text for the superposition highlight.
        /// </summary>
        public override ArrayList ColorProperties
        {
            get
            {
                ArrayList colorProps = base.ColorProperties;
                DynProperty prop = DynProperty.FindProperty(colorProps, "parentRowColors");
                if (prop != null)
                {
                    prop.PropertyComment = Localizer.getMessage("panel.positions.properties.highlightSuperposition");
                }
                return colorProps;
            }
        }

        #endregion OVERRIDES

    }
}
