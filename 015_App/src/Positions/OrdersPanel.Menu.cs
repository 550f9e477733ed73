/*
 * Builds the orders panel's grid, right-click menu and top search toolstrip, and turns grid cell
 * clicks and menu openings into order-modification requests. jbInit sets the column flags, hooks
 * the grid events, creates the menu items and ends with UpdateMenuAvailability.
 * UpdateMenuAvailability and ReInitialize share one rule: a search toolstrip item is available
 * only while the resource key in its Tag is not hidden, and each estimate label shows only while
 * its menu item is both checked and available. OnTableCellAction and OnQuickSltpDropDownOpening
 * read the grid selection and pass flags and an edit column name to
 * _populateModifyTransactionControl or MenuBuilder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using __na69090d0ad68153963f07a9b;
using __nf920d086f3f0288a0e5a62be;
using AdvancedCharts;
using com.TalnoNor.TradingAssist;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.account.request;
using com.TalnoNor.Trading.history;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.async;
using com.TalnoNor.Trading.gen_cfg.common;
using dh;
using dx;
using j;
using OptionTrader.Ui;

namespace Positions
{
	[__n51efacc570613adad23852d8.PanelId("OrdersPanel")]
	public partial class OrdersPanel : PanelBase
	{
		/// <summary>
		/// Do local initialization
		/// </summary>
		public override void jbInit()
		{
            _ordersGrid.IsShowScaleColumn = true;
            _ordersGrid.AutoShowDetailPanel = true;
            // The same _contextMenu instance gets its items later in this method, so those items
            // reach the grid through this assignment.
            _ordersGrid.ToolStrip = _contextMenu;

            _ordersGrid.OnValueToReflectionObjectViewConverter = new OrderGridView.AmountTextHandler(SetAmountText);

            _ordersGrid.ShowAddRemovePanel += new OrderSelectionHandler(OrdersPanel_ShowLinkDialog);

			_ordersGrid.MouseDown += new MouseEventHandler(ypj_MouseDown);          

            _ordersGrid.OnOrderColumnFormatChangeRequested += new System.EventHandler(this.OnColumnsChanged);

            _ordersGrid.OnCustomFormatCell += new OrderGridView.TableCellActionHandler(this.OnTableCellAction);

            // Columns 6 and 7 are the price columns. OnTableCellAction checks the order side
            // before it lets either of them be edited.
            _ordersGrid.tableColumns[ 6 ].ShowEditItem = true;
            _ordersGrid.tableColumns[ 7 ].ShowEditItem = true;
            
            _ordersGrid.tableColumns [ 0 ].EditControlCreator = new ColumnFilterSetting( false );

            // Runs between the edit-flag assignments. It changes only DisplayIndex and one Hidden
            // flag, so it does not touch the edit settings around it.
            ApplyColumnDisplayOrder();

            // These indices match the isEditColumn set in OnTableCellAction, so keep both lists in
            // step when making a column editable.
            _ordersGrid.tableColumns[ 5 ].ShowEditItem = true;
            _ordersGrid.tableColumns[ 21 ].ShowEditItem = true;
            _ordersGrid.tableColumns[ 22 ].ShowEditItem = true;

            _ordersGrid.tableColumns[41].ShowEditItem = true;
            _ordersGrid.tableColumns[49].ShowEditItem = true;
            _ordersGrid.tableColumns[42].ShowEditItem = true;

            _ordersGrid.tableColumns[43].ShowEditItem = true;
            _ordersGrid.tableColumns[50].ShowEditItem = true;
            _ordersGrid.tableColumns[44].ShowEditItem = true;

            // Columns 41 and 43 both map to the "SL" edit column in OnTableCellAction.
            _ordersGrid.tableColumns[41].EditControlCreator = new ColumnEditorSetting();
            _ordersGrid.tableColumns[43].EditControlCreator = new ColumnEditorSetting();

            // Column 46 is the comment-group column. A click on it reaches the index 46 branch of
            // OnTableCellAction, which opens the link dialog for the row's comment.
            _ordersGrid.tableColumns[46].Sortable = false;
            _ordersGrid.tableColumns[46].ShowActionItem = true;

            _ordersGrid.Init();

            InitSize(794, 350);
            InitCaptionAndImage();

            _ordersGrid.Dock = DockStyle.Fill;
			Controls.Add( _ordersGrid );
            			
            // Each item keeps its resource key in Tag, the same key used for its text.
            ToolStripMenuItem linkliOCO = new ToolStripMenuItem( Resources.Strings.GetString( "panel.orders.menu.LinkAsOCO" ) );
			linkliOCO.Click += new EventHandler( linkliOCO_Click );
            linkliOCO.Tag = "panel.orders.menu.LinkAsOCO";
            _contextMenu.Items.Add( linkliOCO );

            ToolStripMenuItem unlinkOCO = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.UnLinkAsOCO"));
            unlinkOCO.Click += new EventHandler(unlinkOCO_Click);
            unlinkOCO.Tag = "panel.orders.menu.UnLinkAsOCO";
            _contextMenu.Items.Add(unlinkOCO);

            // The separator is added only when the SL/TP function is enabled.
            if (yup.FunctionAccess.IsFunctionEnabled("FUNCTION_SLTP", null))
            {
                _contextMenu.Items.Add(new ToolStripSeparator());
            }

            ToolStripMenuItem moI = new ToolStripMenuItem( Resources.Strings.GetString( "panel.orders.menu.ModifyOrder" ) );
			moI.Click += new EventHandler( moI_Click );
            moI.Tag = "panel.orders.menu.ModifyOrder";
            _contextMenu.Items.Add(moI);
            moI.MergeIndex = 29;

            ToolStripMenuItem mgI = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.ModifyGroup"));
            // Modify Group shares moI_Click with Modify Order. The item is also kept in _mgI.
            mgI.Click += new EventHandler(moI_Click);
            mgI.Tag = "panel.orders.menu.ModifyGroup";
            _contextMenu.Items.Add(mgI);
            _mgI = mgI;

            _quickSLTPItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.Quick_SLTP"));
            _quickSLTPItem.Tag = "panel.orders.menu.Quick_SLTP";
            _quickSLTPItem.Name = "quickSLTPItem";
            _contextMenu.Items.Add( _quickSLTPItem );
            // The Quick SL/TP submenu is not filled here. OnQuickSltpDropDownOpening rebuilds it
            // each time it opens, so it always reflects the current selection.
            _quickSLTPItem.DropDownOpening += OnQuickSltpDropDownOpening;
			_quickSLTPItem.Visible = true;

            // This parent item has no Click handler of its own; its actions are the dropdown
            // children added below.
            _executeAsMarketItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.ExecuteAsMarket"));
            _executeAsMarketItem.Tag = "panel.orders.menu.ExecuteAsMarket";
            _executeAsMarketItem.MergeIndex = 31;
            _contextMenu.Items.Add(_executeAsMarketItem);

            if (Resources.Strings.IsHidden("panel.orders.menu.ExecuteAsMarket"))
            {
                _executeAsMarketItem.Visible = false;
            }

            // The child reuses the parent's text but has its own Tag, with a "_selected" suffix.
            ToolStripMenuItem menuItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.ExecuteAsMarket"));
            menuItem.Tag = "panel.orders.menu.ExecuteAsMarket_selected";
            menuItem.Click += new System.EventHandler(this.menuItemExecuteMarket_Click);
            _executeAsMarketItem.DropDownItems.Add(menuItem);
            menuItem.MergeIndex = 31;

            _executeAsMarketItem.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem menuItemMarketAll = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.ExecuteAsMarketAllByGroup"));
            _executeAsMarketAllGroupItem = menuItemMarketAll;
            _executeAsMarketAllGroupItem.Click += new System.EventHandler(menuItemExecuteMarketAll_Click);
            _executeAsMarketItem.DropDownItems.Add(menuItemMarketAll);

            _removeAllItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.Remove"));
            _removeAllItem.Tag = "panel.orders.menu.Remove";
            _contextMenu.Items.Add(_removeAllItem);

            // menuItem is reused for each child, so each reassignment needs its own Tag and
            // handler.
            menuItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.CancelOrder"));
            menuItem.Tag = "panel.orders.menu.CancelOrder";
            menuItem.Click += new System.EventHandler(this.cancelLiI_Click);
            _removeAllItem.DropDownItems.Add(menuItem);
            menuItem.MergeIndex = 30;

            _removeAllItem.DropDownItems.Add(new ToolStripSeparator());

            menuItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.CancelAllByInstrument"));
            menuItem.Tag = "panel.orders.menu.CancelAllByInstrument";
            menuItem.Click += new System.EventHandler(this.CancelAllByInstrument_Click);
            _removeAllItem.DropDownItems.Add(menuItem);

            menuItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.CancelAllForAccount"));
            menuItem.Tag = "panel.orders.menu.CancelAllForAccount";
            menuItem.Click += new System.EventHandler(this.CancelAllForAccount_Click);
            _removeAllItem.DropDownItems.Add(menuItem);

            ToolStripMenuItem menuItemAll = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.CancelAllByGroup"));
            menuItemAll.Tag = "panel.orders.menu.CancelAllByGroup";
            menuItemAll.Click += new System.EventHandler(this.CancelAllByGroup_Click);
            _cancelAllByGroupItem = menuItemAll;
            _removeAllItem.DropDownItems.Add(menuItemAll);

            menuItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.CancelAllOrders"));
            menuItem.Tag = "panel.orders.menu.CancelAllOrders";
            menuItem.Click += new System.EventHandler(this.CancelAll_Click);
            _removeAllItem.DropDownItems.Add(menuItem);

            // At this point menuItem refers to the Cancel All Orders item, so only that child is
            // hidden.
            if (Resources.Strings.IsHidden("panel.orders.menu.CancelAllOrders"))
            {
                menuItem.Visible = false;
            }

            _misViewAll = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.View"));
            _misViewAll.Tag = "panel.orders.menu.View";
            _contextMenu.Items.Add(_misViewAll);

            _miTotalsMenu = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.ShowTotals"));
            _miTotalsMenu.Tag = "panel.orders.menu.ShowTotals";
            _miTotalsMenu.Click += new System.EventHandler( this._miTotalsMenu_Click);
            _misViewAll.DropDownItems.Add(_miTotalsMenu);

            _miToolbarMenu = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.menu.ShowToolbar"));
            _miToolbarMenu.Tag = "panel.orders.menu.ShowToolbar";
            _miToolbarMenu.Click += new System.EventHandler(this.miToolbarMenu_Click);
            _misViewAll.DropDownItems.Add(_miToolbarMenu);

            // One separator is added if at least one of the four open-panel items below will be
            // created.
            if (!Resources.Strings.IsHidden("panel.orders.showChartMI")
                || !Resources.Strings.IsHidden("panel.orders.showMDMI")
                || !Resources.Strings.IsHidden("panel.orders.showTSMI")
                || !Resources.Strings.IsHidden("panel.orders.showOEMI"))
            {
                _contextMenu.Items.Add(new ToolStripSeparator());
            }

            if (!Resources.Strings.IsHidden("panel.orders.showChartMI"))
            {
                // The Tag holds the panel id that OpenPanelFromMenu passes to
                // MenuActions.OpenPanel. The field stays null when the key is hidden.
                _showChartItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.showChartMI"));
                _showChartItem.Tag = "CHARTPANEL";
                _showChartItem.Click += new EventHandler(OpenPanelFromMenu);
                _contextMenu.Items.Add(_showChartItem);
            }

            if (!Resources.Strings.IsHidden("panel.orders.showMDMI"))
            {
                _showMarketDepthItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.showMDMI"));
                _showMarketDepthItem.Tag = "LEVEL2PANEL";
                _showMarketDepthItem.Click += new EventHandler(OpenPanelFromMenu);
                _contextMenu.Items.Add(_showMarketDepthItem);
            }

            if (!Resources.Strings.IsHidden("panel.orders.showTSMI"))
            {
                _showTradesItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.showTSMI"));
                _showTradesItem.Tag = "TRADESPANEL";
                _showTradesItem.Click += new EventHandler(OpenPanelFromMenu);
                _contextMenu.Items.Add(_showTradesItem);
            }

            if (!Resources.Strings.IsHidden("panel.orders.showOEMI"))
            {
                _showOrderEntryItem = new ToolStripMenuItem(Resources.Strings.GetString("panel.orders.showOEMI"));
                _showOrderEntryItem.Tag = "NAME_ADVANCED_ORDER_ENTRY_PANEL";
                _showOrderEntryItem.Click += new EventHandler(OpenPanelFromMenu);
                _contextMenu.Items.Add(_showOrderEntryItem);
            }

            // AddMenuNew is virtual, so a subclass can change what AddMenuCommands receives.
            AddMenuCommands(this.AddMenuNew);

            ProcessHotkeysMenu();

			this.HelpTopic = "ordersPanel.helpIndex";

            _toolstripSearchPannel.Renderer = DockAreaStripRendererExt.CreateSubtoolstripRenderer();

            // Closing may be cancelled once by _isCancelEventTriggered, and Opening refreshes
            // availability before the menu shows.
            _toolstripSearchPannel.Closing += new ToolStripDropDownClosingEventHandler(OnToolStripDropDownClosing);
            _toolstripSearchPannel.Opening += new CancelEventHandler(OnMenuOpening);

            // panel2 is a 27-pixel strip docked at the top. It carries the search toolstrip as its
            // context menu and hosts the slider container added below.
            this.panel2.Size = new System.Drawing.Size(20, 27);
            this.panel2.Dock = DockStyle.Top;
            this.panel2.Visible = true;

            this.panel2.ContextMenuStrip = _toolstripSearchPannel;
            this.Controls.Add(this.panel2);          

            this.panel2.BackColor = AppContext2.GetInstance().Theme.Colors.Window_BackgroundColor;

            InitializeSearchControl(null, null);

            _touchSliderSplitContainer.Dock = DockStyle.Fill;
            _touchSliderSplitContainer.Padding = new Padding(0, 2, 0, 0);
            _touchSliderSplitContainer.PanelThickness = 8;
            this.panel2.Controls.Add(_touchSliderSplitContainer);

            // The return value is discarded, so jbInit goes on without waiting on the slider panel
            // setup.
            _ = InitTouhSliderPanel();

            InitAutoTraders();

            // Runs last, so every item and label created above already exists when availability is
            // applied.
            UpdateMenuAvailability();
        }

        /// <summary>
        /// Only ToolStripMenuItem senders are handled. The Tag, set in jbInit, names the panel to
        /// open.
        /// </summary>
        private void OpenPanelFromMenu(Object sender, EventArgs e)
        {
            var control = sender as ToolStripMenuItem;

            if (control != null)
                MenuActions.OpenPanel(control.Tag.ToString(), this);
        }

        /// <summary>
        /// Defaults to true. jbInit passes this value straight to AddMenuCommands.
        /// </summary>
        protected virtual bool AddMenuNew
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sets the left-to-right position of ten columns. For example, column 4 is shown third
        /// (DisplayIndex 2), after columns 0 and 1, and column 35 is shown tenth. Column 35 is then
        /// hidden when its format key is hidden in resources.
        /// </summary>
        protected void ApplyColumnDisplayOrder()
        {
            _ordersGrid.tableColumns[0].DisplayIndex = 0;
            _ordersGrid.tableColumns[1].DisplayIndex = 1;
            _ordersGrid.tableColumns[4].DisplayIndex = 2;
            _ordersGrid.tableColumns[11].DisplayIndex = 3;
            _ordersGrid.tableColumns[6].DisplayIndex = 4;
            _ordersGrid.tableColumns[7].DisplayIndex = 5;
            _ordersGrid.tableColumns[9].DisplayIndex = 6;
            _ordersGrid.tableColumns[5].DisplayIndex = 7;
            _ordersGrid.tableColumns[16].DisplayIndex = 8;
            _ordersGrid.tableColumns[35].DisplayIndex = 9;

            _ordersGrid.tableColumns[35].Hidden = Resources.Strings.IsHidden(_ordersGrid.tableColumns[35].format);
        }

        protected void UpdateTradeColumnVisibility()
        {
            // The commission column 45 is hidden unless commissions are enabled.
            _ordersGrid.tableColumns[45].Hidden = !Utils.IsEnableCommission;
        }

        private void OnColumnsChanged( object sender, EventArgs e )
		{
            ShowColumnSettings();
        }
                
        /// <summary>
        /// Returns early if the search toolstrip does not exist yet. First it sets each item's
        /// Available from its Tag key. Then, among the seven estimate items that are still
        /// available, Enabled follows the trading permission; when trading is not allowed, an item
        /// is also unchecked and made unavailable. The extra info items are not in that array, so
        /// only their checked and available state drives their labels. Any exception goes to
        /// Utils.ProcessException.
        /// </summary>
        private void UpdateMenuAvailability()
        {
            if( _toolstripSearchPannel == null )
                return;

            bool bEnable = TradingPermissions.Check( true, false ).IsAllowed;
            
            try
            {
                // Because this runs first, an item hidden by resources is skipped by the
                // permission loop below, since its Available is already false.
                for (int i = 0; i < _toolstripSearchPannel.Items.Count; i++ )
                    _toolstripSearchPannel.Items[i].Available = !Resources.Strings.IsHidden(_toolstripSearchPannel.Items[i].Tag.ToString());

                var toolstripArray = new ToolStripMenuItem[]
                {
                    this._estPrice, this._breakEven, _estPLPanel, _estPips, _estProfit, _estProfitInPips, this._estFunds
                };

                foreach (ToolStripMenuItem toolstripCurrent in toolstripArray)
                {
                    if (toolstripCurrent != null && toolstripCurrent.Available)
                    {
                        toolstripCurrent.Enabled = bEnable;
                        if (!bEnable)
                        {
                            // The chained assignment sets both Checked and Available to false. The
                            // label updates below then hide the matching label.
                            toolstripCurrent.Available = toolstripCurrent.Checked = false;
                        }
                    }
                }

                // For example, _estPrice checked but trading not allowed gives Available false, so
                // _estPriceLbl is hidden.
                _estPriceLbl.Visible = this._estPrice.Checked && this._estPrice.Available;
                _estPLPanelLbl.Visible = this._estPLPanel.Checked && this._estPLPanel.Available;
                _breakEvenlbl.Visible = this._breakEven.Checked && this._breakEven.Available;
                _estPipsLbl.Visible = this._estPips.Checked && this._estPips.Available;
                _estProfitLbl.Visible = this._estProfit.Checked && this._estProfit.Available;
                _estProfitInPipsLbl.Visible = this._estProfitInPips.Checked && this._estProfitInPips.Available;
                _estFundsLbl.Visible = this._estFunds.Checked && this._estFunds.Available;
                _extraInfoLbl1.Visible = this._extraInfoItem1.Checked && this._extraInfoItem1.Available;
                _extraInfoLbl2.Visible = this._extraInfoItem2.Checked && this._extraInfoItem2.Available;
                _extraInfoLbl3.Visible = this._extraInfoItem3.Checked && this._extraInfoItem3.Available;
                _extraInfoLbl4.Visible = this._extraInfoItem4.Checked && this._extraInfoItem4.Available;

                ReinitializeCalculations();
            }
            catch (Exception ex)
            {
                Utils.ProcessException(ex);
            }
        }

        /// <summary>
        /// Computes the arguments for the Quick SL/TP submenu from the grid selection.
        /// </summary>
        private void OnQuickSltpDropDownOpening(object sender, EventArgs e)
        {
            ArrayList selected = this._ordersGrid.SelectedControlsCollection;

            bool haveProtectiveSl = false;
            bool haveProtectiveTp = false;
            bool isPointHasChanged = Utils.SlSide == OffsetModeView.StopTake;
            double? currentPt = null;
            Order oItem = null;
            // A single order is passed on as oItem only when one row is selected. Because && binds
            // tighter than ||, the order qualifies if it has an absolute TP, or an absolute SL, or
            // has no TP with an SL that is unset or relative while legacy SL is not supported. The
            // legacy check applies only to that third case.
            if (selected.Count == 1)
            {
                Order order = ((OrderTableRow)selected[0]).Order;

                if (
                    !double.IsNaN(order.GetTPPrice()) && order.GetTPPriceType() == StopLevelMode.PriceType.Absolute ||
                    !double.IsNaN(order.GetSLPrice()) && order.GetSLPriceType() == StopLevelMode.PriceType.Absolute || 
                    double.IsNaN(order.GetTPPrice()) && (double.IsNaN(order.GetSLPrice()) || order.GetSLPriceType() == StopLevelMode.PriceType.Relative) &&
                    !Utils.IsSupportLegacySL())
                    oItem = order;
            }

            // haveProtectiveSl and haveProtectiveTp become true if any permitted selected order
            // has that level. isPointHasChanged starts true only in StopTake mode and stays true
            // only while all selected instruments share one PointSize. For example, point sizes
            // 0.01 then 0.0001 turn it false on the second row. currentPt ends as the last order's
            // point size.
            for (int i = 0; i < selected.Count; i++)
            {
                Order order = (selected[i] as OrderTableRow)?.Order;

                if (order != null)
                {
                    if (order.HasSL && TradingPermissions.CheckOrder(order).IsAllowed)
                    {
                        haveProtectiveSl = true;
                    }

                    if (order.HasTP && TradingPermissions.CheckOrder(order).IsAllowed)
                    {
                        haveProtectiveTp = true;
                    }
                }

                if (isPointHasChanged && order?.GetInstrument() != null)
                {
                    if (currentPt.HasValue && currentPt.Value != order.GetInstrument().PointSize)
                        isPointHasChanged = false;

                    currentPt = order.GetInstrument().PointSize;
                }
            }

            // An order of type id 10034 is never passed to the menu builder as oItem.
            if (oItem != null && oItem.GetTypeId() == 10034)
            {
                oItem = null;
            }

            // When the item is disabled, the old entries are cleared instead of being rebuilt.
            if (_quickSLTPItem.Enabled)
            {
                MenuBuilder.PopulateQuickSltpMenu(_quickSLTPItem, new MenuBuilderCallback(_populateModifyTransactionControl), haveProtectiveSl, haveProtectiveTp, _orderHistoryKey, 
                    PlacedFrom.QuickSLTP, isPointHasChanged, currentPt, oItem);
            }
            else
            {
                _quickSLTPItem.DropDownItems.Clear();
            }
        }


        /// <summary>
        /// Calls the base class first, then shows the SL/TP command only when its function is
        /// enabled, reapplies the resource-based availability and runs OnMenuOpening. Any exception
        /// in that block is discarded, so the grid refresh below still runs.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            try
            {
                ToolStripMenuItem mi = GetMenuCommandById("panel.orders.menu.Show_SL/TP");
                if (mi != null)
                {
                    mi.Visible = yup.FunctionAccess.IsFunctionEnabled("FUNCTION_SLTP", null);
                }

                if( _toolstripSearchPannel != null )
                {
                    for(int i = 0; i < _toolstripSearchPannel.Items.Count; i++)
                        _toolstripSearchPannel.Items[i].Available = !Resources.Strings.IsHidden(_toolstripSearchPannel.Items[i].Tag.ToString());
                }

                // Passes nulls, which the handler does not read. This runs UpdateMenuAvailability,
                // including the permission and label updates.
                OnMenuOpening( null, null );
            }
            catch
            {
            }

            // Refreshes the commission column visibility, the column display names and every cell.
            if (_ordersGrid != null)
            {
                UpdateTradeColumnVisibility();
                _ordersGrid.UpdateColumnsDisplayName();
                _ordersGrid._reinitializeAllColumnCells();
            }
        }

        /// <summary>
        /// The sender and arguments are not used, so ReInitialize can call this with nulls.
        /// </summary>
        public void OnMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UpdateMenuAvailability();
        }

        /// <summary>
        /// The flag is cleared on each closing, so a set flag blocks only the next close.
        /// </summary>
        private void OnToolStripDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if(_isCancelEventTriggered)
                e.Cancel = true;

            _isCancelEventTriggered = false;
        }

        /// <summary>
        /// Rows without an order are ignored. Columns 6 and 7 bypass the IsReadOnly test that
        /// limits the other editable columns.
        /// </summary>
        public void OnTableCellAction(GridItem item, int index)
        {
            try
            {
                OrderTableRow row = item as OrderTableRow;
                if ( row?.Order == null )
                    return;

                bool isEditColumn = !row.Order.IsReadOnly() &&
                    (index == 5 || index == 21 || index == 22 ||
                     index == 41 || index == 49 || index == 42 ||
                     index == 43 || index == 50 || index == 44);

                if (isEditColumn || index == 6 || index == 7)
                {
                    List<Order> selectedOrders = GetSelectedOrders();
                    // Needs at least one selected order, and permission over all of them, before
                    // anything opens.
                    if (selectedOrders.Count >= 1 &&
                        TradingPermissions.CheckOrders(selectedOrders.ToArray()).IsAllowed)
                    {
                        bool hasSl = TradingPermissions.CheckStopLoss(row.Order.GetAccount()).IsAllowed;
                        bool hasTp = TradingPermissions.CheckTakeProfit(row.Order.GetAccount()).IsAllowed;

                        // The warning flags read the first selected order, not the clicked row.
                        // The SL warning is set for column 21, for column 41 when that order's SL
                        // is absolute or unset, and for column 43 when it is not absolute or
                        // unset. For example, column 43 with a relative SL gives true if stop loss
                        // is allowed. TP follows the same pattern on columns 22, 42 and 44.
                        bool showWarningOnSl = hasSl && (index == 21 ||
                            (index == 41 &&
                            (selectedOrders[0].GetSLPriceType() == StopLevelMode.PriceType.Absolute ||
                            double.IsNaN(selectedOrders[0].GetSLPrice()))) ||
                            index == 43 && (selectedOrders[0].GetSLPriceType() != StopLevelMode.PriceType.Absolute ||
                            double.IsNaN(selectedOrders[0].GetSLPrice())));

                        bool showWarningOnTp = hasTp &&
                            (index == 22 || index == 42 &&
                            (selectedOrders[0].GetTPPriceType() == StopLevelMode.PriceType.Absolute
                            || double.IsNaN(selectedOrders[0].GetTPPrice())) ||
                            index == 44 &&
                            (selectedOrders[0].GetTPPriceType() != StopLevelMode.PriceType.Absolute
                            || double.IsNaN(selectedOrders[0].GetTPPrice())));

                        if (index == 6 || index == 7)
                        {
                            // The side comes from the order type table. If the type id is not
                            // found, ids 10075 and 10072 count as true and all others as false.
                            // Column 6 returns early when the side is true and column 7 when it is
                            // false. For example, an unknown type 10072 ignores a click on column
                            // 6 but edits column 7 as "StopPrice".
                            int otId = row.Order.GetTypeId();
                            OrderTypeInfo orderType = __nf920d086f3f0288a0e5a62be.AppContext.Current().FunctionAccess.OrderTypes.Find(otId);
                            bool? orderSide = false;
                            if (orderType != null)
                                orderSide = orderType.GetSide();
                            else
                                orderSide = (otId == 10075 || otId == 10072);

                            if ((index == 6 && orderSide.HasValue && orderSide.Value)
                                || (index == 7 && orderSide.HasValue && !orderSide.Value))
                                return;
                        }

                        // Columns 21 and 22 leave editColumn empty; only the warning flags carry
                        // their meaning.
                        string editColumn = string.Empty;
                        if (index == 5)
                        {
                            editColumn = "Quantity";
                        }
                        else if (index == 41 || index == 43)
                        {
                            editColumn = "SL";
                        }
                        else if (index == 49 || index == 50)
                        {
                            editColumn = "SLL";
                        }
                        else if (index == 42 || index == 44)
                        {
                            editColumn = "TP";
                        }
                        else if (index == 6)
                        {
                            editColumn = "Price";
                        }
                        else if (index == 7)
                        {
                            // Type id 10034 edits "Price" from column 7; every other type edits
                            // "StopPrice".
                            editColumn = row.Order.GetTypeId() == 10034 ? "Price" : "StopPrice";
                        }

                        // The two false arguments and PlacedFrom.Grid mark the request as coming
                        // from a grid cell.
                        _populateModifyTransactionControl(showWarningOnSl, showWarningOnTp, false, false,
                            PlacedFrom.Grid, editColumn);
                    }
                }
                else if (index == 46)		// comment group
                {
                    // If the clicked row is already the only selection, the dialog opens at once.
                    // Otherwise the grid first reselects every row with the same comment, so the
                    // dialog works on that whole group.
                    _from = PlacedFrom.Grid;
                    if (row != null)
                    {
                        if (_ordersGrid.SelectedControlsCollection.Count == 1 && _ordersGrid.SelectedControlsCollection[0] == (object)item)
                        {
                            OrdersPanel_ShowLinkDialog(_ordersGrid, row.Comment);
                        }
                        else
                        {
                            _ordersGrid.UnSelectAll();
                            _ordersGrid.Select(row.Comment);
                            OrdersPanel_ShowLinkDialog(_ordersGrid, row.Comment);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ProcessException(ex);
            }
		}

        /// <summary>
        /// Collects the orders of selected rows in selection order, skipping any selected control
        /// that is not an OrderTableRow. An empty selection gives an empty list.
        /// </summary>
        private List<Order> GetSelectedOrders()
        {
            ArrayList allSelectedControls = this._ordersGrid.SelectedControlsCollection;
            List<Order> selectedOrders = new List<Order>();
            for (int i = 0; i < allSelectedControls.Count; i++)
            {
                if (allSelectedControls[i] is OrderTableRow)
                {
                    selectedOrders.Add(((OrderTableRow)allSelectedControls[i]).Order);
                }
            }

            return selectedOrders;
        }
    }
}
