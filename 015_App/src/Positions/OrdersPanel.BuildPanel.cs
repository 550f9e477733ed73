/*
 * Builds the orders panel's grid, popup menu and toolbar, and turns grid edits and menu openings
 * into order actions. jbInit sets up the PositionStore table columns and hooks its events. It then
 * fills PopupMenu with translated items whose Tag holds their translation key or a panel id, and
 * adds the toolbar; it ends with InitializeButtons, BuildContextMenu and UpdateMenuAvailability.
 * UpdateMenuAvailability runs again on each toolbar context-menu opening and from ReInitialize,
 * gating entries on Localizer.IsHidden and on general trading permission. HandleColumnEdit turns
 * cell edits into a populate call with SL/TP flags and a field name, and the static
 * SubmitOrderAction gathers order IDs by mode and sends a cancel request on a worker task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Accounts;
using AccountSelection;
using App.Panels;
using DateSelector;
using OrderEntry2;
using QuickTableControls;
using Resources;


using AccountFilter = Trading.Orders2.OrderFilter;
using TradeOrder = OrderTypes.ProtectiveOrder;
using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
using ActiveTradeManager = Charting.ActiveTradeManager;
using QuickSltpManagerForm = App.Trading.Ui.QuickSltpManagerForm;
namespace Positions
{
	[Controls2.ScreenName("OrdersPanel")]
	public partial class OrdersPanel : ApplicationPanelBase
    {
        #region Build custom panel

   
        /// <summary>
        /// Order matters here: columns are configured and sorted before the table is added, menu
        /// items exist before BuildPopupMenu and ProcessHotkeysMenu run, and UpdateMenuAvailability
        /// comes last because it reads the context-menu items and toolbar buttons.
        /// </summary>
        public override void jbInit()
        {
			// The table uses the context-menu items built below as its popup, and AmountText
			// supplies the text shown for amounts.
			this.PositionStore.Dock = DockStyle.Fill;
			this.PositionStore.AllowMultiSelect = true;
			this.PositionStore.AllowSorting = true;
			this.PositionStore.PopupMenu = this.PopupMenu;
			this.PositionStore.AmountText = this.SetAmountText;
			this.PositionStore.RowDoubleClicked += this.OnOrderDoubleClick;
			
            // Button and editable cells report back through HandleColumnEdit with the column
            // index, so the indices made editable or button-like here must match the ones that
            // method tests.
            PositionStore.AfterButtonItem += HandleColumnEdit;
            this.PositionStore.MouseDown           += this.OnMouseMoveOrders;

            this.PositionStore.SelectionChanged           += this.OnPanelLoaded;
           
            // Only the columns flagged here can be edited in place; HandleColumnEdit decides per
            // index what an edit of each one means.
            this.PositionStore.tableColumns[ 6].IsEditable = true;
            this.PositionStore.tableColumns[ 7].IsEditable = true;
            // Column 0 gets a ColumnFilter cell handler built with false.
            this.PositionStore.tableColumns[ 0].CellHandler = new ColumnFilter(false);
            // The display order is set after columns 6 and 7 are marked editable and before the
            // other columns are; display order does not depend on editability.
            SetColumnDisplayOrder();
			this.PositionStore.tableColumns[ 5].IsEditable = true;
                       
          
            this.PositionStore.tableColumns[21].IsEditable = true;
            this.PositionStore.tableColumns[22].IsEditable = true;
            this.PositionStore.tableColumns[41].IsEditable = true;
            this.PositionStore.tableColumns[49].IsEditable = true;
            this.PositionStore.tableColumns[42].IsEditable = true;
            this.PositionStore.tableColumns[43].IsEditable = true;
            this.PositionStore.tableColumns[50].IsEditable = true;
            this.PositionStore.tableColumns[44].IsEditable = true;

            // Columns 41 and 43 use a ColumnList cell handler, while 42, 44, 49 and 50 stay
            // editable with the default handler.
            this.PositionStore.tableColumns[41].CellHandler = new ColumnList();
            this.PositionStore.tableColumns[43].CellHandler = new ColumnList();

            // Column 46 shows no value and acts as a button; HandleColumnEdit treats a press on it
            // like a double-click on that row.
            this.PositionStore.tableColumns[46].ShowValue = false;
            this.PositionStore.tableColumns[46].IsButtonColumn = true;

            // Sorting runs once all column flags and display indices are in place.
            PositionStore.SortColumns();

            //set control position and size
            this.SetSizeLimited(794, 350);
            // Size is set before positioning so PositionOnOwner works with the limited 794 x 350
            // size.
            this.PositionOnOwner();
                       

            // Adding the Fill-docked table before the Top-docked toolbar makes WinForms lay out
            // the toolbar first, so the table takes the remaining area below it.
            this.Controls.Add(this.PositionStore);

            //menu
            ToolStripMenuItem miOCO;
			
            // One local variable is reused for both OCO items; each item is added to the menu
            // before the variable is reassigned, so both stay in the menu.
            miOCO = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.LinkAsOCO"));
            miOCO.Click += new System.EventHandler(this.OnModifySelectedClick);
            miOCO.Tag = @"panel.orders.menu.LinkAsOCO";
            this.PopupMenu.Items.Add(miOCO);

            miOCO = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.UnLinkAsOCO"));
            miOCO.Click += new System.EventHandler(this.OnCancelBoundClick);
            miOCO.Tag = @"panel.orders.menu.UnLinkAsOCO";
            this.PopupMenu.Items.Add(miOCO);
            
			// The separator is added only when FUNCTION_SLTP is allowed; the items below are added
			// either way.
			if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", null) == true)
                this.PopupMenu.Items.Add(new ToolStripSeparator());

            // MergeIndex 29, like 30 and 31 below, fixes where the item lands when this menu is
            // merged with another.
            ToolStripMenuItem miModifyOrder = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.ModifyOrder"));
            miModifyOrder.Click += new System.EventHandler(this.OnModifyClick);
            miModifyOrder.Tag = @"panel.orders.menu.ModifyOrder";
            this.PopupMenu.Items.Add(miModifyOrder);
            miModifyOrder.MergeIndex = 29;
            // Both modify items share OnModifyClick, and the group item is kept in a field so its
            // state can be changed later.
            ToolStripMenuItem miModifyGroup = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.ModifyGroup"));
            miModifyGroup.Click += new System.EventHandler(this.OnModifyClick);
            miModifyGroup.Tag = @"panel.orders.menu.ModifyGroup";
            this.PopupMenu.Items.Add(miModifyGroup);
            this.miModifyGroup = miModifyGroup;
            // The Quick SL/TP item is filled only when its submenu opens, so its entries always
            // match the rows selected at that moment.
            this.dropDownMenu = new System.Windows.Forms.ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.Quick_SLTP"));
            dropDownMenu.Tag = @"panel.orders.menu.Quick_SLTP";
            dropDownMenu.Name = @"quickSLTPItem";
            this.PopupMenu.Items.Add(dropDownMenu);

            dropDownMenu.DropDownOpening += OnQuickSltpDropDownOpening;
            dropDownMenu.Visible = true;

            // The Execute-as-market parent item has no click handler; its actions are in its
            // submenu.
            this.miExecuteAsMarket = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.ExecuteAsMarket"));
            this.miExecuteAsMarket.Tag = @"panel.orders.menu.ExecuteAsMarket";
            this.miExecuteAsMarket.MergeIndex = 31;
            this.PopupMenu.Items.Add(miExecuteAsMarket);

            // Hiding the parent through Localizer hides its whole submenu, though the child items
            // below are still built.
            if (Localizer.IsHidden("panel.orders.menu.ExecuteAsMarket") == true)
                this.miExecuteAsMarket.Visible = false;

            // The child reuses the parent's translated text but gets its own Tag with a _selected
            // suffix, so it can be told apart from the parent by key.
            ToolStripMenuItem miExecuteAsMarketSelected = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.ExecuteAsMarket"));
            miExecuteAsMarketSelected.Tag = @"panel.orders.menu.ExecuteAsMarket_selected";
            miExecuteAsMarketSelected.Click += new System.EventHandler(this.ExecuteAllOrders);
            this.miExecuteAsMarket.DropDownItems.Add(miExecuteAsMarketSelected);
            miExecuteAsMarketSelected.MergeIndex = 31;
            this.miExecuteAsMarket.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem miExecuteAsMarketByInstr = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.ExecuteAsMarketAllByGroup"));
            this.miExecuteAsMarketGroup = miExecuteAsMarketByInstr;
            miExecuteAsMarketByInstr.Click += new System.EventHandler(this.ExecuteSelectedOrders);
            this.miExecuteAsMarket.DropDownItems.Add(miExecuteAsMarketByInstr);

            // The Remove item is a submenu holder with no click handler; each cancel action below
            // is a child with its own handler.
            this.subDropDownMenu = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.Remove"));
            this.subDropDownMenu.Tag = @"panel.orders.menu.Remove";
            this.PopupMenu.Items.Add(subDropDownMenu);

            ToolStripMenuItem miCancelOrder = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.CancelOrder"));
            miCancelOrder.Tag = @"panel.orders.menu.CancelOrder";
            miCancelOrder.Click += new System.EventHandler(this.OnCancelOrderClick);
            this.subDropDownMenu.DropDownItems.Add(miCancelOrder);
            miCancelOrder.MergeIndex = 30;

            this.subDropDownMenu.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem miCancelAllByInstrument = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.CancelAllByInstrument"));
            miCancelAllByInstrument.Tag = @"panel.orders.menu.CancelAllByInstrument";
            miCancelAllByInstrument.Click += new System.EventHandler(this.OnSetSlClick);
            this.subDropDownMenu.DropDownItems.Add(miCancelAllByInstrument);

            ToolStripMenuItem miCancelAllForAccount = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.CancelAllForAccount"));
            miCancelAllForAccount.Tag = @"panel.orders.menu.CancelAllForAccount";
            miCancelAllForAccount.Click += new System.EventHandler(this.OnSetTpClick);
            this.subDropDownMenu.DropDownItems.Add(miCancelAllForAccount);

            ToolStripMenuItem miCancelAllByInstrGroup = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.CancelAllByGroup"));
            miCancelAllByInstrGroup.Tag = @"panel.orders.menu.CancelAllByGroup";
            miCancelAllByInstrGroup.Click += new System.EventHandler(this.CloseGroup);
            this.miCancelAllInstGroup = miCancelAllByInstrGroup;
            this.subDropDownMenu.DropDownItems.Add(miCancelAllByInstrGroup);

            // Cancel-all can be hidden on its own through Localizer while the other cancel items
            // stay visible.
            ToolStripMenuItem miCancelAll = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.CancelAllOrders"));
            miCancelAll.Tag = @"panel.orders.menu.CancelAllOrders";
            miCancelAll.Click += new EventHandler(CancelAll_Click);
            this.subDropDownMenu.DropDownItems.Add(miCancelAll);
            if (Localizer.IsHidden("panel.orders.menu.CancelAllOrders") == true)
                miCancelAll.Visible = false;

            // The View submenu holds the show-totals and show-toolbar toggles.
            this.miView = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.View"));
            this.miView.Tag = @"panel.orders.menu.View";
            this.PopupMenu.Items.Add(miView);

            this.miViewTotals       = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.ShowTotals"));
            this.miViewTotals.Tag   = @"panel.orders.menu.ShowTotals";
            this.miViewTotals.Click += new System.EventHandler(this.miOrdersViewTotals_Click);
            this.miView.DropDownItems.Add(this.miViewTotals);

            this.miViewToolbar      = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.menu.ShowToolbar"));
            this.miViewToolbar.Tag  = @"panel.orders.menu.ShowToolbar";
            this.miViewToolbar.Click += new System.EventHandler(this.OnShowToolBarClick);
            this.miView.DropDownItems.Add(this.miViewToolbar);

            // A separator is added only when at least one of the four panel-launch items below
            // will exist, so the menu never ends with a bare separator.
            if (Localizer.IsHidden("panel.orders.showChartMI") == false || Localizer.IsHidden("panel.orders.showMDMI") == false || Localizer.IsHidden("panel.orders.showTSMI") == false || Localizer.IsHidden("panel.orders.showOEMI") == false)
                this.PopupMenu.Items.Add(new ToolStripSeparator());

            // Each launch item's Tag is a panel id, not a translation key; ExecuteMenuCommand
            // passes it to PanelManager.RouteOpenPanel. An item hidden by Localizer is never
            // created and its field stays unassigned.
            if (Localizer.IsHidden("panel.orders.showChartMI") == false)
            {
                this.miChart = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.showChartMI"));
                this.miChart.Tag = @"CHARTPANEL";
                this.miChart.Click += new System.EventHandler(this.ExecuteMenuCommand);
                this.PopupMenu.Items.Add(this.miChart);
            }
            if (Localizer.IsHidden("panel.orders.showMDMI") == false)
            {
                this.miLevel2 = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.showMDMI"));
                this.miLevel2.Tag = @"LEVEL2PANEL";
                this.miLevel2.Click += new System.EventHandler(this.ExecuteMenuCommand);
                this.PopupMenu.Items.Add(this.miLevel2);
            }
            if (Localizer.IsHidden("panel.orders.showTSMI") == false)
            {
                this.miTrades = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.showTSMI"));
                this.miTrades.Tag = @"TRADESPANEL";
                this.miTrades.Click += new System.EventHandler(this.ExecuteMenuCommand);
                this.PopupMenu.Items.Add(this.miTrades);
            }
            if (Localizer.IsHidden("panel.orders.showOEMI") == false)
            {
                this.miOrderEntry = new ToolStripMenuItem(Charting.Localization2.Translate(@"panel.orders.showOEMI"));
                this.miOrderEntry.Tag = @"NAME_ADVANCED_ORDER_ENTRY_PANEL";
                this.miOrderEntry.Click += new System.EventHandler(this.ExecuteMenuCommand);
                this.PopupMenu.Items.Add(this.miOrderEntry);
            }

            // AddMenuNew is passed so a derived panel can build the popup menu without the New
            // entries.
            this.BuildPopupMenu(this.AddMenuNew);

            // Hotkeys are processed after the popup menu is complete, so every item built above is
            // covered.
            this.ProcessHotkeysMenu();

            //set help section
            this.HelpTopic = "ordersPanel.helpIndex";

            // The toolbar's context menu re-runs UpdateMenuAvailability each time it opens, and
            // OnToolStripClosing can cancel one close through _disableClosing.
            this.contextMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            this.contextMenu.Closing += new ToolStripDropDownClosingEventHandler(this.OnToolStripClosing);
            this.contextMenu.Opening += this.OnToolStripOpening;
            // The toolbar is 27 pixels high and docked to the top, and it takes its background
            // from the current theme's window colour.
            this.toolBarPanel.Size       = new System.Drawing.Size(20, 27);
            this.toolBarPanel.Dock       = System.Windows.Forms.DockStyle.Top;
            this.toolBarPanel.Visible    = true;
            this.toolBarPanel.ContextMenuStrip = this.contextMenu;
            this.Controls.Add(this.toolBarPanel);
            this.toolBarPanel.BackColor  = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
           
            // After the search control is set up, orderSource fills the toolbar with an 8-pixel
            // left indent and 2 pixels of top padding.
            this.InitializeSearchControl(null, null);
            this.orderSource.Dock    = System.Windows.Forms.DockStyle.Fill;
            this.orderSource.LeftIndent     = 8;
            this.orderSource.Padding = new Padding(0, 2, 0, 0);
            this.toolBarPanel.Controls.Add(this.orderSource);
            InitializeButtons();
            BuildContextMenu();
            UpdateMenuAvailability();
        }
        /// <summary>
        /// Opens the panel named by the clicked item's Tag; senders that are not menu items are
        /// ignored.
        /// </summary>
        void ExecuteMenuCommand(object sender, EventArgs e)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            if (mi != null)
                PanelManager.RouteOpenPanel(mi.Tag.ToString(), this, EventArgs.Empty);
        }
       
		/// <summary>
		/// Derived panels can override this to leave the New entries out of the popup menu.
		/// </summary>
		protected virtual bool AddMenuNew
		{
			get{return true;}
		}
        /// <summary>
        /// Hands out display positions 0 to 11 in the order listed, so column 0 shows first, column
        /// 1 second, column 4 third, column 11 fourth, and column 35 twelfth.
        /// </summary>
        protected void SetColumnDisplayOrder()
        {
            int nOffset = 0;
            this.PositionStore.tableColumns[ 0].DisplayIndex = nOffset++;
            this.PositionStore.tableColumns[ 1].DisplayIndex = nOffset++;
            this.PositionStore.tableColumns[ 4].DisplayIndex = nOffset++;
            this.PositionStore.tableColumns[11].DisplayIndex = nOffset++;
            this.PositionStore.tableColumns[ 6].DisplayIndex = nOffset++;
            this.PositionStore.tableColumns[ 7].DisplayIndex = nOffset++;
            this.PositionStore.tableColumns[ 9].DisplayIndex = nOffset++;
            this.PositionStore.tableColumns[ 5].DisplayIndex = nOffset++;
            this.PositionStore.tableColumns[10].DisplayIndex = nOffset++;
            this.PositionStore.tableColumns[39].DisplayIndex = nOffset++;
            this.PositionStore.tableColumns[16].DisplayIndex = nOffset++;
            this.PositionStore.tableColumns[35].DisplayIndex = nOffset++;
            
            // Column 35 is hidden when Localizer hides its key, so whether it appears depends on
            // configuration.
            this.PositionStore.tableColumns[35].Hidden = Localizer.IsHidden(this.PositionStore.tableColumns[35].Key);
        }
        /// <summary>
        /// Column 45 is shown only to admin users; ReInitialize calls this so the flag follows the
        /// current session.
        /// </summary>
        protected void UpdateHiddenColumns()
        {
            this.PositionStore.tableColumns[45].Hidden = !Utils.IsAdmin;
        }
        /// <summary>
        /// Hooked to the table's SelectionChanged event, so column snapping runs on every selection
        /// change.
        /// </summary>
        void OnPanelLoaded(object sender, EventArgs e)
        {
            SnapToColumns();
        }
        #region Menu
        
        /// <summary>
        /// Each context-menu item is shown only if Localizer does not hide its Tag key. Items 1 to
        /// 7 are then enabled only when general trading is allowed, and unchecked and hidden when
        /// it is not. Each toolbar button is visible only while its menu item is both checked and
        /// available.
        /// </summary>
        private void UpdateMenuAvailability()
        {
            // Returns early when the context menu is not built, since every step below reads its
            // items.
            if (this.contextMenu == null)
                return;

            // The trading check runs once, outside the loops, and its result gates items 1 to 7.
            bool emEnabled = TradeHistory.TradeAllowance.CheckGeneralTrading(true, false).IsAllowed;
            try
            {
                // An item without a Tag throws here; the catch logs it and skips every step that
                // follows, including the button updates.
                for (int i = 0; i < this.contextMenu.Items.Count; i++)
                    this.contextMenu.Items[i].Available = !Localizer.IsHidden(this.contextMenu.Items[i].Tag.ToString());
                // Items 8 to 11 are not in this list, so the trading check never disables them;
                // their buttons follow only Checked and Available.
                ToolStripMenuItem[] mis = { this.menuItem1, this.menuItem3, this.menuItem2, this.menuItem4, this.menuItem5, this.menuItem6, this.menuItem7 };
                foreach (ToolStripMenuItem it in mis)
                {
                    if (it != null && it.Available == true)
                    {
                        it.Enabled = emEnabled;
                        if (emEnabled == false)
                            it.Available = it.Checked = false;
                    }
                }

                // When trading is blocked, items 1 to 7 were just unchecked, so their buttons are
                // hidden here.
                this.toolBarButton1.Visible = this.menuItem1.Checked && this.menuItem1.Available;
                this.toolBarButton2.Visible = this.menuItem2.Checked && this.menuItem2.Available;
                this.toolBarButton3.Visible = this.menuItem3.Checked && this.menuItem3.Available;
                this.toolBarButton4.Visible = this.menuItem4.Checked && this.menuItem4.Available;
                this.toolBarButton5.Visible = this.menuItem5.Checked && this.menuItem5.Available;
                this.toolBarButton6.Visible = this.menuItem6.Checked && this.menuItem6.Available;
                this.toolBarButton7.Visible = this.menuItem7.Checked && this.menuItem7.Available;
                this.toolBarButton8.Visible = this.menuItem8.Checked && this.menuItem8.Available;
                this.toolBarButton9.Visible = this.menuItem9.Checked && this.menuItem9.Available;
                this.toolBarButton10.Visible = this.menuItem10.Checked && this.menuItem10.Available;
                this.toolBarButton11.Visible = this.menuItem11.Checked && this.menuItem11.Available;

                // Button states are refreshed only after the visibility pass completes.
                UpdateButtonStates();
            }
            catch (Exception excp)
            {
                Utils.LogException(excp);
            }
            
        }
        /// <summary>
        /// Runs when the Quick SL/TP submenu opens and builds its entries from the currently
        /// selected rows.
        /// </summary>
        void OnQuickSltpDropDownOpening(object sender, EventArgs e)
        {
            // Only selected rows holding an OrderTableModel with a non-null CurrentOrder are
            // counted; other rows are skipped.
            ArrayList visibleOrders = this.PositionStore.SelectedRows;
            List<TradeOrder> visibleInTableOrders = new List<TradeOrder>();
            for (int i = 0; i < visibleOrders.Count; i++)
            {
                OrderTableModel porder = visibleOrders[i] as OrderTableModel;
                if (porder != null && porder.CurrentOrder != null)
                    visibleInTableOrders.Add(porder.CurrentOrder);
            }
			// A disabled menu has its items cleared, so stale quick SL/TP entries are never shown.
			// With no order selected the SL/TP entries are left out and the remove entries are disabled.
			bool anySelected = visibleInTableOrders.Count > 0;
			// The callback drops the last two arguments (usePointSize and pointSize) and forwards
			// the other eight to populate.
			if (dropDownMenu.Enabled)
            	QuickSltpManagerForm.PopulateMenu(dropDownMenu, (sl, tp, qty, byGroup, quick, offset, from, focus, usePointSize, pointSize) => populate(sl, tp, qty, byGroup, quick, offset, from, focus), anySelected, anySelected, anySelected, PlacedFrom.ORDERS_PANEL_CONTEXT_MENU);
            else dropDownMenu.DropDownItems.Clear();
        }
        /// <summary>
        /// Runs the base ReInitialize, then refreshes the menus and columns. Errors in the menu
        /// step are swallowed, so the column refresh below still runs when a menu item lacks a Tag
        /// or is missing.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            try
            {
                // The Show SL/TP command is visible only when FUNCTION_SLTP is allowed; if no
                // command has that id, the step is skipped.
                ToolStripMenuItem miQuickSLTP = GetMenuCommandById(@"panel.orders.menu.Show_SL/TP");
                if (miQuickSLTP != null)
                    miQuickSLTP.Visible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", null);

                if (this.contextMenu != null)
                {
                    //update menu
                    for (int i = 0; i < this.contextMenu.Items.Count; i++)
                        this.contextMenu.Items[i].Available = !Localizer.IsHidden(this.contextMenu.Items[i].Tag.ToString());
                }

                // Calls the opening handler directly so menu and toolbar availability is
                // recomputed without the menu being opened.
                this.OnToolStripOpening(null, null);
            }
            catch { }
            // Hidden columns are updated before the column menu is rebuilt, so the menu lists the
            // current column set.
            if (this.PositionStore != null)
            {
                UpdateHiddenColumns();
                this.PositionStore.RebuildColumnMenu();
                this.PositionStore.RequestRepaint();
            }
        }
        public void OnToolStripOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.UpdateMenuAvailability();
        }
        /// <summary>
        /// _disableClosing cancels exactly one close; it is reset on every close attempt, so the
        /// next close goes through.
        /// </summary>
        private void OnToolStripClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (_disableClosing == true)
                e.Cancel = true;
            _disableClosing = false;
        }
        #region Filter & Search
        /// <summary>
        /// Turns an edit on an editable column into a populate call, or handles a press on button
        /// column 46 like a double-click. Errors are logged and the edit is dropped.
        /// </summary>
        public void HandleColumnEdit(ITableItem item, int index)
        {
            try
            {
                OrderTableModel portfItem = item as OrderTableModel;
                if (portfItem == null || portfItem.CurrentOrder == null)
                    return;

                // Because && binds tighter than ||, columns 6 and 7 pass this test even when the
                // order has a parent; the other listed columns pass only for orders without a
                // parent.
                if (!portfItem.CurrentOrder.HasParent() && (index == 5 || index == 21 || index == 22 || index == 41 || index == 49 || index == 42 || index == 43 || index == 50 || index == 44) || index == 6 || index == 7)
                {                    
                    // The selected orders, not only the edited one, go into the modify check, and
                    // nothing happens when no row is selected.
                    List<OrderTypes.ProtectiveOrder> orders = GetVisibleOrders();
                    if (orders.Count >= 1 && TradeHistory.TradeAllowance.CheckOrdersModify(orders.ToArray()).IsBlocked)
                    {
                        // SL and TP permissions are checked on the edited order's trade context,
                        // apart from the group check above.
                        bool slAllowed = TradeHistory.TradeAllowance.CheckOrderSl(portfItem.CurrentOrder.GetTradeContext()).IsAllowed;
                        bool tpAllowed = TradeHistory.TradeAllowance.CheckOrderTp(portfItem.CurrentOrder.GetTradeContext()).IsAllowed;
                        // A child order uses its parent's SL/TP holder; only columns 6 and 7 can
                        // reach here with a child order.
                        var sltpholder = portfItem.CurrentOrder.HasParent() ?
                            portfItem.CurrentOrder.GetParent().SlTpHolder : portfItem.CurrentOrder.SlTpHolder;
                        // disableOpenSl is true only when SL is allowed and either an SL column
                        // (41 or 43) was edited or there is no stop loss yet; for example, editing
                        // column 43 with SL allowed gives true. The TP flag works the same way for
                        // 42 and 44.
                        bool disableOpenSl = slAllowed && (index == 41 || index == 43 || !sltpholder.HasStopLoss());
                        bool disableOpenTp = tpAllowed && (index == 42 || index == 44 || !sltpholder.HasTakeProfit());
                        // Maps a column index to the field name passed to populate. Column 7
                        // edits Price for order type 10034 and StopPrice for every other type.
                        var cc = new Dictionary<int, string>() { { 6, "Price" }, { 7, portfItem.CurrentOrder.GetOrderType() == 10034 ? "Price" : "StopPrice" },{5,"Quantity"},
                        {41,"SL"},{42,"TP"},{43,"SL"},{44,"TP"},{49,"SLL"},{50,"SLL"} };
                        // A price column that does not apply to the order's type is ignored:
                        // column 6 for stop-only types and column 7 for the rest.
                        if (index == 6 || index == 7)
                        {
                            var orderIntType = portfItem.CurrentOrder.GetOrderType();
                            var orderTypeDesc = global::Charting.UserSession.Current.OrderTypes.GetOrderParams(orderIntType);
                            // When the session has no parameters for the order type, stop-only is
                            // decided from two fixed type codes instead.
                            bool? mbs = orderTypeDesc != null ? orderTypeDesc.IsStopOnly() : (orderIntType == 10075 || orderIntType == 10072);
                            if ((index == 6 && mbs.HasValue && mbs.Value == true) || (index == 7 && mbs.HasValue && mbs.Value == false))
                                return;
                        }

                        // Columns 21 and 22 are not in the map, so an edit there passes an empty
                        // field name.
                        populate(disableOpenSl, disableOpenTp, false, false, PlacedFrom.OTHER, cc.ContainsKey(index) ? cc[index] : string.Empty);
                    }
                }
                else if (index == 46)
                {
                    // The double-click action that follows is recorded with PlacedFrom.OTHER.
                    this.placedFrom = PlacedFrom.OTHER;
                    if (portfItem != null)
                    {
                        // If the pressed row is already the only selection it is acted on
                        // directly; otherwise the selection is cleared and set to that row first,
                        // so the action applies to it alone.
                        if (this.PositionStore.SelectedRows.Count == 1 && this.PositionStore.SelectedRows[0] == (object)item)
                            HandleDoubleClickAction();
                        else
                        {
                            this.PositionStore.ClearSelectedItems();                                
                            this.PositionStore.SelectItem(portfItem.Row);
                            HandleDoubleClickAction();
                        }

                    }
                }
            }
            catch (Exception excp)
            {
                Utils.LogException(excp);
            }
        }
        /// <summary>
        /// Collects the CurrentOrder of each selected OrderTableModel row; unlike the Quick SL/TP
        /// handler, it does not skip rows whose CurrentOrder is null.
        /// </summary>
        private List<OrderTypes.ProtectiveOrder> GetVisibleOrders()
        {
            ArrayList orders = this.PositionStore.SelectedRows;
            List<OrderTypes.ProtectiveOrder> ordersList = new List<OrderTypes.ProtectiveOrder>();
            for (int i = 0; i < orders.Count; i++)
            {
                if (orders[i] is OrderTableModel)
                    ordersList.Add(((OrderTableModel)orders[i]).CurrentOrder);
            }
            return ordersList;
        }
        #endregion

        #endregion

        /// <summary>
        /// Collects order IDs by mode and sends them as one cancel request. Mode 8 uses posIDs
        /// directly, and modes 0 to 7 filter the given orders. Any other mode, or mode 8 with null
        /// posIDs, matches nothing and sends an empty list.
        /// </summary>
        public static void SubmitOrderAction(int mode, IInstrument instrument, Account account, List<string> posIDs, List<OrderTypes.ProtectiveOrder> visibleInTableOrders, CloseCallback callBack, PlacedFrom PlacedFrom = PlacedFrom.ORDERS_PANEL_CONTEXT_MENU)
        {
            try
            {
				
                List<string> IDs = new List<string>();
                // In mode 8 IDs becomes the caller's own list, not a copy, so the access filter
                // below reassigns IDs and does not add to it.
                if (mode == 8 && posIDs != null)
                {
                    IDs = posIDs;                    
                }
                else
                {
					ArrayList allOrders = new ArrayList();
					// A null order list throws here. The outer catch shows the error and nothing
					// is cancelled.
					allOrders.AddRange(visibleInTableOrders);

                    
                    // An element that is not a ProtectiveOrder throws an InvalidCastException,
                    // which the outer catch shows as an error.
                    foreach (OrderTypes.ProtectiveOrder order in allOrders)
                    {
                        switch (mode)
                        {
                            // Mode 0 takes every given order.
                            case 0:
                                IDs.Add(order.GetId());
                                break;
                            // Mode 1 keeps orders whose normalized instrument and account both
                            // match with ==; if either argument is null, nothing is added.
                            case 1:
                                IInstrument _instr = CachedInstrument.Normalize(instrument);
                                if (instrument != null && order.GetInstrument() == _instr &&
                                    account != null && order.GetAccount() == account)
                                {
                                    IDs.Add(order.GetId());
                                }
                                break;
                            case 2:
                                // Modes 2 and 3 select by side, mode 4 by order type,
                                // mode 5 by trailing types, and modes 6 and 7 by time in force.
                                if (order.GetSide() == 10000)
                                {
                                    IDs.Add(order.GetId());
                                }
                                break;
                            case 3:
                                if (order.GetSide() == 10001)
                                {
                                    IDs.Add(order.GetId());
                                }
                                break;
                            case 4:
                                if (order.GetOrderType() == 10073)
                                {
                                    IDs.Add(order.GetId());
                                }
                                break;
                            case 5:
                                if (OrderTypes.OrderStatusMapper.IsTrailingType(order.GetOrderType()))
                                {
                                    IDs.Add(order.GetId());
                                }
                                break;
                            case 6:
                                if (order.GetTimeInForce() == 10011)
                                {
                                    IDs.Add(order.GetId());
                                }
                                break;
                            case 7:
                                if (order.GetTimeInForce() == 10008)
                                {
                                    IDs.Add(order.GetId());
                                }
                                break;
                        }
                    }
                }

                // The ID list is narrowed to accessible items only when the session allows both
                // the phone-dealer and users-admin functions.
                if (global::Charting.UserSession.Current.IsFunctionAllowed(@"FUNCTION_PHONEDEALER") == true && global::Charting.UserSession.Current.IsFunctionAllowed(@"FUNCTION_USERSADMIN", null) == true)
                    IDs = AccountFilter.FilterAccessibleItems(IDs);

                // The cancel runs on a thread-pool task, so this method returns at once; an
                // exception inside the task does not reach the catch below. PlacedFrom is
                // converted through int, so the two enums need matching numeric values.
                System.Threading.Tasks.Task.Run(() => global::Charting.UserSession.Current.DCache.ConnectionManager.CancelOrderList(IDs, callBack, null, (ActiveTradeManager.PlacedFrom)(int)PlacedFrom));
            }
            catch (Exception ex)
            {
                // Only errors raised before the task starts are shown here.
                Utils.ShowError(ex.Message);
            }
        }        
        #endregion
    }
}
