/*
 * Builds and maintains the positions panel's toolbar of bulk close, Clx and reverse buttons, plus
 * the drop-down menu whose check marks decide which of those buttons are shown. BuildButtons
 * configures each button hidden, adds it to panelToolbar and wires its click handler.
 * BuildMenuItems registers one menu item per button, keyed by the same localization string in Tag,
 * and OnMenuItemCheckedChanged maps that key back to the button's visibility. RefreshButtonStates
 * recomputes every button's Enabled state from trading permissions, the active positions and the
 * grid selection. The click handlers forward to UpdatePositions with a DepthField mode, and two
 * helpers set the grid's column order and visibility.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountPerformance;
using App.Trading.Ui;
using BrokerModels;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Forms2;
using GridCellEditors;
using OrderEntry;
using LocalizationService = AppPaths.LocalizationService;
using PlacedFrom = AppPaths.PlacementInfo.PlacedFrom;

namespace Positions
{
    [ControlAlias("PositionsPanel")]
    public partial class PositionsPanel : TradePanel
    {
        /// <summary>
        /// Recomputes Enabled for every toolbar button and shows the processing-orders hint label
        /// only when no other toolbar child is visible. It runs on show and after every menu check
        /// change, so it has to tolerate missing state.
        /// </summary>
        private void RefreshButtonStates()
        {
            // The whole refresh sits inside a catch-all block: an exception anywhere ends it
            // quietly, and states already assigned by then stay as they are.
            try
            {
                // With no grid, or with the toolbar hidden, the method returns at once and leaves
                // all button states unchanged.
                if (PanelDatagrid == null || !this.ShowToolBar)
                {
                    return;
                }
                // In classic mode, every AdvancedButton child of the first control in tslToolbar
                // is disabled, the panel content is disabled, and none of the per-button logic
                // below runs.
                if (Utils.IsClassicMode())
                {
                    var toolStripContainer = tslToolbar.Controls[0] as AutoHideToolstripPanel;
                    for (var i = 0; i < toolStripContainer.Children.Count; i++)
                    {
                        if (toolStripContainer.Children[i] is AdvancedButton h) h.Enabled = false;
                    }
                    panelToolbar.ContentEnabled = false;
                    return;
                }
                // Buttons that depend on positions can be enabled only when trading is enabled,
                // closing positions is not disabled and the grid has at least one row.
                var drawButton = ApplicationContext.TerminalContext().Context.AreFunctionsEnabled("FUNCTION_TRADING")
                                 && !AppContext.Context.IsFunctionDisabled("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && PanelDatagrid.Items.Count > 0;
                var closeEnable = false;
                var openEnable = false;
                var isPositiveEnable = false;
                var isNegativeEnable = false;
                var isClxEnable = false;
                if (drawButton)
                {
                    // Scans the active positions once to set four flags. Two flags come from side
                    // codes 10000 and 10001, and two come from profit sign. A profit of exactly
                    // zero sets neither profit flag.
                    var positions = GetActivePositions();
                    for (var i = 0; i < positions.Count; i++)
                    {
                        var position = positions[i];
                        if (position.GetSideCode() == 10000) openEnable = true;
                        if (position.GetSideCode() == 10001) isClxEnable = true;
                        if (position.GetProfit(true) > 0)
                            isPositiveEnable = true;
                        if (position.GetProfit(true) < 0)
                            isNegativeEnable = true;

                        // The scan stops early once all four flags are set. For example, positions
                        // with side code 10000 and profit +5, then side code 10001 and profit −3,
                        // set every flag and break after the second item.
                        if (openEnable && isClxEnable && isPositiveEnable && isNegativeEnable) break;
                    }
                }
                else
                {
                    // Every flag is already false here, because drawButton is false on this
                    // branch.
                    closeEnable = openEnable = isPositiveEnable = isNegativeEnable = isClxEnable = drawButton;
                }
                bool btnClearOrdersEnable;
                // When the permission check with arguments (true, false) refuses and orders are
                // processing, Close All, Close Negative and Close Positive are disabled, and the
                // matching menu items are unchecked.
                if (!TradingPermissions.IsClosingPositionCouldCancelAllOrders(true, false).IsAllowed && ordersProcessing)
                {
                    btnClearOrdersEnable = isNegativeEnable = isPositiveEnable = false;
                    // Unchecking an item registered through AddMenuItem raises CheckedChanged only
                    // if the item was checked. That handler hides the item's button and calls this
                    // method again. Items that are already unchecked raise nothing, so the nesting
                    // ends.
                    if (checkClosePositions != null)
                        checkClosePositions.Checked = false;
                    if (_checkCLXAll != null)
                        _checkCLXAll.Checked = false;
                    if (_menuCLXInstr != null)
                        _menuCLXInstr.Checked = false;
                    if (checkReverseAll != null)
                        checkReverseAll.Checked = false;
                    if (checkCloseNegative != null)
                        checkCloseNegative.Checked = false;
                    if (checkClosePositive != null)
                        checkClosePositive.Checked = false;
                }
                else if (!drawButton)
                {
                    btnClearOrdersEnable = false;
                }
                else btnClearOrdersEnable = true;
                bool openForAllEnable;
                // Clx All is enabled only when the permission check with arguments (true, true)
                // allows it and there is something to cancel. "Something" means a grid row
                // matching GridFilter.HasOrders or, failing that, any pending or open order in the
                // trading data.
                if (!TradingPermissions.IsClosingPositionCouldCancelAllOrders(true, true).IsAllowed || closeEnable)
                {
                    openForAllEnable = false;
                }
                else if (PanelDatagrid.CountItems(GridFilter.HasOrders) > 0)
                {
                    openForAllEnable = true;
                }
                else
                {
                    var pendingOrders = ApplicationContext.TerminalContext().Context.GetTradingData().GetPendingOrders();
                    var order = ApplicationContext.TerminalContext().Context.GetTradingData().GetOpenOrders();
                    // && binds tighter than ||, so this reads as (pending non-empty) or (open
                    // non-empty). Either list may be null without throwing.
                    if (pendingOrders != null && pendingOrders.Count > 0 || order != null && order.Count > 0)
                    {
                        openForAllEnable = true;
                    }
                    else
                    {
                        openForAllEnable = false;
                    }
                }

                // Only the first selected row is considered, and only if it is an OrderRow. With
                // several rows selected, this list still holds one order, and the Selected buttons
                // below judge only that one.
                var foundSelectedOrders = new List<CachedOrder>();
                if (PanelDatagrid.selectedItems.Count > 0)
                {
                    var selected = PanelDatagrid.selectedItems;
                    if (PanelDatagrid.selectedItems[0] is OrderRow)
                    {
                        var pos = (selected[0] as OrderRow).Order;
                        foundSelectedOrders.Add(pos);
                        // The instrument display name is appended to the three per-instrument
                        // button captions. When the first selected row is not an OrderRow, the
                        // captions keep whatever text they last had.
                        var inst = pos.GetInstrument().DisplayName;

                        btnCloseForInstrument.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeForInstrument")
                                                     + " " + inst;
                        btnReverseForInstrument.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.reverseForInstrument")
                                                       + " " + inst;
                        btnClxForInstrument.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.clxForInstrument")
                                                   + " " + inst;
                    }
                }

                // btnReverseAll is updated only while its menu item is checked and available.
                // Otherwise its Enabled state stays as it was. Expired positions are left out
                // before the reverse permission is asked.
                if (this.checkReverseAll.Checked && this.checkReverseAll.Available)
                {
                    var list = GetActivePositions().Where(pos => !pos.IsExpired()).ToArray();
                    this.btnReverseAll.Enabled = (list.Length != 0 && TradingPermissions.CanReversePositions(list, false).IsAllowed);
                }
                // Close All follows btnClearOrdersEnable, which is true only when drawButton held
                // and the processing-orders restriction above did not apply.
                btnCloseAll.Enabled = btnClearOrdersEnable;
                btnClxAll.Enabled = openForAllEnable;
                btnCloseNegative.Enabled = isNegativeEnable;
                btnClosePositive.Enabled = isPositiveEnable;
                // Close Long follows the side-code-10000 flag, and Close Short follows the
                // side-code-10001 flag.
                btnCloseLong.Enabled = openEnable;
                btnCloseShort.Enabled = isClxEnable;
                // These checks index foundSelectedOrders[0]. That list is filled only when the
                // first selected row is an OrderRow, so they test it before indexing.
                btnClxForInstrument.Enabled = foundSelectedOrders.Count > 0 &&
                                              TradingPermissions.CanClosePositionsForInstrument(foundSelectedOrders[0].GetInstrument(), null).IsAllowed;
                btnCloseForInstrument.Enabled = foundSelectedOrders.Count > 0 &&
                                                TradingPermissions.CanClosePositionsForInstrument(foundSelectedOrders[0].GetInstrument(), null).IsAllowed;
                // The single-position reverse check passes (true, false) as its flags, while the
                // Selected variant below asks about the same one-element set through
                // CanReversePositions.
                btnReverseForInstrument.Enabled = foundSelectedOrders.Count > 0 &&
                                                  TradingPermissions.CanReversePosition(foundSelectedOrders[0], true, false).IsAllowed;
                btnReverseSelected.Enabled = foundSelectedOrders.Count > 0 &&
                                             TradingPermissions.CanReversePositions(foundSelectedOrders.ToArray(), false).IsAllowed;
                btnCloseSelected.Enabled = foundSelectedOrders.Count > 0 &&
                                           TradingPermissions.CanClosePositions(foundSelectedOrders.ToArray()).IsAllowed;
                // Breakeven's state comes from IsBreakEvenEnable. The tooltip it returns is not
                // applied here.
                btnBreakeven.Enabled = IsBreakEvenEnable(out var tooltip, false);
                // The hint label tooltipProcessingOrders becomes visible only when every other
                // toolbar child is hidden. The label itself is skipped in the scan so that it does
                // not count as a visible button.
                if (Visible)
                {
                    var flag = false;
                    foreach (Control control in panelToolbar.Children)
                    {
                        if (!control.Visible || control == tooltipProcessingOrders) continue;
                        flag = true;
                        break;
                    }
                    tooltipProcessingOrders.Visible = !flag;
                }
                // Classic mode is queried again here. On a normal pass this re-enables content
                // that an earlier classic-mode pass switched off.
                panelToolbar.ContentEnabled = !Utils.IsClassicMode();
                tslToolbar.Refresh();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Button states are computed before the base handling runs, so the toolbar is already
        /// correct when the panel first appears.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            RefreshButtonStates();
            base.OnShown(e);
        }

        /// <summary>
        /// Assigns display positions 0 through 25 to 26 grid columns in the listed order. For
        /// example, columns[53] gets position 5 and columns[22] gets 25. The grid must have at
        /// least 54 columns. Columns not listed keep their existing Index.
        /// </summary>
        protected void ApplyColumnOrder()
        {
            var i = 0;
            PanelDatagrid.columns[0].Index = i++;
            PanelDatagrid.columns[7].Index = i++;
            PanelDatagrid.columns[13].Index = i++;
            PanelDatagrid.columns[14].Index = i++;
            PanelDatagrid.columns[2].Index = i++;
            PanelDatagrid.columns[53].Index = i++;
            PanelDatagrid.columns[3].Index = i++;
            PanelDatagrid.columns[9].Index = i++;
            PanelDatagrid.columns[4].Index = i++;
            PanelDatagrid.columns[12].Index = i++;
            PanelDatagrid.columns[5].Index = i++;
            PanelDatagrid.columns[6].Index = i++;
            PanelDatagrid.columns[15].Index = i++;
            PanelDatagrid.columns[24].Index = i++;
            PanelDatagrid.columns[23].Index = i++;
            PanelDatagrid.columns[8].Index = i++;
            PanelDatagrid.columns[1].Index = i++;
            PanelDatagrid.columns[10].Index = i++;
            PanelDatagrid.columns[11].Index = i++;
            PanelDatagrid.columns[16].Index = i++;
            PanelDatagrid.columns[17].Index = i++;
            PanelDatagrid.columns[18].Index = i++;
            PanelDatagrid.columns[19].Index = i++;
            PanelDatagrid.columns[20].Index = i++;
            PanelDatagrid.columns[21].Index = i++;
            // The final assignment uses i without incrementing, because no column follows.
            PanelDatagrid.columns[22].Index = i;
        }

        protected void ApplyColumnVisibility()
        {
            // Column 43 is shown only while the global option properties are not set.
            PanelDatagrid.columns[43].IsVisible = !Utils.AreGlobalOptionPropertiesSet;
        }

        /// <summary>
        /// Returns true for a null position, or for a position with no instrument or no account.
        /// The short-circuit order means GetInstrument and GetAccount are called only on a non-null
        /// position. When all three are present, the result is the IsAllowed value of a
        /// reverse-permission check on the single position.
        /// </summary>
        public static bool IsPositionUnavailable(CachedOrder pos)
        {
            return pos == null || pos.GetInstrument() == null || 
                   pos.GetAccount() == null || 
                   TradingPermissions.CanReversePositions(new[] { pos }, false).IsAllowed;
        }
        
        /// <summary>
        /// Shared setup for toolbar buttons: the height stays fixed at 22, and the width can range
        /// from 98 to 360 once AutoSize is switched on. Each button starts hidden, and a menu
        /// item's check state later decides its visibility.
        /// </summary>
        private void ConfigureButton(AdvancedButton button)
        {
            button.Size = new Size(120, 22);
            button.MaximumSize = new Size(360, 22);
            button.MinimumSize = new Size(98, 22);
            button.Style = AdvancedButtonStyle.ToolbarHotButtons;
            button.Visible = false;
            panelToolbar.Children.Add(button);
        }

        /// <summary>
        /// AddMenuItem subscribes to CheckedChanged. Callers must therefore set Tag before changing
        /// Checked, or the handler's switch will not find the button.
        /// </summary>
        private void AddMenuItem(ToolStripMenuItem mi)
        {
            tslMenuClose.Items.Add(mi);
            // CheckOnClick makes each click toggle Checked, which drives OnMenuItemCheckedChanged.
            mi.CheckOnClick = true;
            mi.CheckedChanged += OnMenuItemCheckedChanged;
            mi.MouseDown += OnMenuItemMouseDown;
        }

        private void OnMenuItemMouseDown(object sender, MouseEventArgs e)
        {
            // Mouse down fires before the click that toggles the check. The flag is recorded at
            // that point.
            _menuIsShowed = true;
        }

        /// <summary>
        /// Maps a menu item's Tag to the toolbar button with the same localization key. The button
        /// is visible only if the item is both checked and available. An unknown or null Tag
        /// matches no case, but button states are still refreshed.
        /// </summary>
        private void OnMenuItemCheckedChanged(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                var menu = sender as ToolStripMenuItem;
                switch ((string)menu.Tag)
                {
                    case "panels.positions.buttons.breakeven":
                    {
                        // menuBreakeven is the item whose Tag selects this case.
                        btnBreakeven.Visible = menu.Checked && menu.Available;
                        break;
                    }
                    case "panels.positions.buttons.closeAll":
                        btnCloseAll.Visible = menu.Checked && menu.Available;
                        break;
                    case "panels.positions.buttons.clxAll":
                        btnClxAll.Visible = menu.Checked && menu.Available;
                        break;
                    case "panels.positions.buttons.reverseAll":
                        btnReverseAll.Visible = menu.Checked && menu.Available;
                        break;
                    case "panels.positions.buttons.closeNegative":
                        btnCloseNegative.Visible = menu.Checked && menu.Available;
                        break;
                    case "panels.positions.buttons.closePositive":
                        btnClosePositive.Visible = menu.Checked && menu.Available;
                        break;
                    case "panels.positions.buttons.closeLong":
                        btnCloseLong.Visible = menu.Checked && menu.Available;
                        break;
                    case "panels.positions.buttons.closeShort":
                        btnCloseShort.Visible = menu.Checked && menu.Available;
                        break;
                    case "panels.positions.buttons.closeForInstrument":
                        btnCloseForInstrument.Visible = menu.Checked && menu.Available;
                        break;
                    case "panels.positions.buttons.closeSelected":
                        btnCloseSelected.Visible = menu.Checked && menu.Available;
                        break;
                    case "panels.positions.buttons.reverseForInstrument":
                        btnReverseForInstrument.Visible = menu.Checked && menu.Available;
                        break;
                    case "panels.positions.buttons.reverseSelected":
                        btnReverseSelected.Visible = menu.Checked && menu.Available;
                        break;
                    case "panels.positions.buttons.clxForInstrument":
                        btnClxForInstrument.Visible = menu.Checked && menu.Available;
                        break;
                }
                RefreshButtonStates();
            }
        }

        /// <summary>
        /// Runs only when the menu strip exists. Each item is registered first, then given its text
        /// and Tag, then checked where it should start visible. Setting Checked to true after the
        /// Tag fires CheckedChanged, which shows the matching button.
        /// </summary>
        private void BuildMenuItems()
        {
            if (tslMenuClose != null)
            {
                AddMenuItem(menuBreakeven);
                menuBreakeven.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.breakeven");
                menuBreakeven.Tag = "panels.positions.buttons.breakeven";
                // This item is unchecked before the handler is attached and checked once its Tag
                // is set. That guarantees a false-to-true change, so CheckedChanged fires and
                // Close All is shown.
                checkClosePositions.Checked = false;

                AddMenuItem(checkClosePositions);
                checkClosePositions.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeAll");
                checkClosePositions.Tag = "panels.positions.buttons.closeAll";
                checkClosePositions.Checked = true;

                AddMenuItem(_checkCLXAll);
                _checkCLXAll.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.clxAll");
                _checkCLXAll.Tag = "panels.positions.buttons.clxAll";
                _checkCLXAll.Checked = true;

                // Items left without Checked = true, such as this one, keep their button hidden
                // until the user checks them.
                AddMenuItem(checkReverseAll);
                checkReverseAll.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.reverseAll");
                checkReverseAll.Tag = "panels.positions.buttons.reverseAll";

                AddMenuItem(checkCloseNegative);
                checkCloseNegative.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeNegative");
                checkCloseNegative.Tag = "panels.positions.buttons.closeNegative";
                checkCloseNegative.Checked = true;

                AddMenuItem(checkClosePositive);
                checkClosePositive.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closePositive");
                checkClosePositive.Tag = "panels.positions.buttons.closePositive";
                checkClosePositive.Checked = true;

                AddMenuItem(checkCloseLongs);
                checkCloseLongs.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeLong");
                checkCloseLongs.Tag = "panels.positions.buttons.closeLong";

                AddMenuItem(checkCloseShorts);
                checkCloseShorts.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeShort");
                checkCloseShorts.Tag = "panels.positions.buttons.closeShort";

                AddMenuItem(_menuInstr);
                _menuInstr.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeForInstrument");
                _menuInstr.Tag = "panels.positions.buttons.closeForInstrument";

                AddMenuItem(_menuSelected);
                _menuSelected.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeSelected");
                _menuSelected.Tag = "panels.positions.buttons.closeSelected";
                _menuSelected.Checked = true;

                AddMenuItem(_menuReverseInstr);
                _menuReverseInstr.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.reverseForInstrument");
                _menuReverseInstr.Tag = "panels.positions.buttons.reverseForInstrument";

                AddMenuItem(tsmiReverseSelected);
                tsmiReverseSelected.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.reverseSelected");
                tsmiReverseSelected.Tag = "panels.positions.buttons.reverseSelected";
                tsmiReverseSelected.Checked = true;

                AddMenuItem(_menuCLXInstr);
                _menuCLXInstr.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.clxForInstrument");
                _menuCLXInstr.Tag = "panels.positions.buttons.clxForInstrument";

                // Runs after all items exist and carry their Tags.
                UpdateLanguage();
            }
        }

        /// <summary>
        /// Runs only when the toolbar strip exists. Each button goes through ConfigureButton, which
        /// adds it hidden to panelToolbar, then gets localized text and tooltip and its click
        /// handler. AutoSize is switched on last, so the size limits set earlier bound the width.
        /// </summary>
        private void BuildButtons()
        {
            if (tslToolbar != null)
            {
                //Breakeven
                ConfigureButton(btnBreakeven);
                btnBreakeven.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.breakeven");
                btnBreakeven.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.breakeven.tooltip"); 
                btnBreakeven.Click += new EventHandler(On_botBreakeven);
                btnBreakeven.AutoSize = true;
                
                //Close All
                ConfigureButton(btnCloseAll);
                btnCloseAll.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeAll");
                btnCloseAll.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.closeAll.tooltip");
                btnCloseAll.Click += new EventHandler(OnCloseAllClick);
                btnCloseAll.AutoSize = true;
                
                //Clx All
                ConfigureButton(btnClxAll);
                btnClxAll.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.clxAll");
                btnClxAll.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.clxAll.tooltip");
                btnClxAll.Click += new EventHandler(OnClxAllClick);
                btnClxAll.AutoSize = true;
                
                //Reverse All
                ConfigureButton(btnReverseAll);
                btnReverseAll.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.reverseAll");
                btnReverseAll.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.reverseAll.tooltip");
                btnReverseAll.Click += new EventHandler(On_btnReverseClick);
                btnReverseAll.AutoSize = true;
                
                //Close Negative
                ConfigureButton(btnCloseNegative);
                btnCloseNegative.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeNegative");
                btnCloseNegative.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.closeNegative.tooltip");
                btnCloseNegative.Click += new EventHandler(OnCloseNegativeClick);
                btnCloseNegative.AutoSize = true;
                
                //Close Positive
                ConfigureButton(btnClosePositive);
                btnClosePositive.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closePositive");
                btnClosePositive.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.closePositive.tooltip");
                btnClosePositive.Click += new EventHandler(OnClosePositiveClick);
                btnClosePositive.AutoSize = true;
                
                //Close Long
                ConfigureButton(btnCloseLong);
                btnCloseLong.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeLong");
                btnCloseLong.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.closeLong.tooltip");
                btnCloseLong.Click += new EventHandler(OnCloseLongClick);
                btnCloseLong.AutoSize = true;
                
                //Close Short
                ConfigureButton(btnCloseShort);
                btnCloseShort.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeShort");
                btnCloseShort.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.closeShort.tooltip");
                btnCloseShort.Click += new EventHandler(OnCloseShortClick);
                btnCloseShort.AutoSize = true;
                
                //Close For Instrument
                ConfigureButton(btnCloseForInstrument);
                btnCloseForInstrument.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeForInstrument");
                btnCloseForInstrument.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.closeForInstrument.tooltip");
                btnCloseForInstrument.Click += new EventHandler(OnCloseForInstrumentClick);
                btnCloseForInstrument.AutoSize = true;

                //Close Selected
                ConfigureButton(btnCloseSelected);
                btnCloseSelected.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.closeSelected");
                btnCloseSelected.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.closeSelected.tooltip");
                btnCloseSelected.Click += new EventHandler(OnCloseSelectedClick);
                btnCloseSelected.AutoSize = true;
                
                //Reverse For Instrument
                ConfigureButton(btnReverseForInstrument);
                btnReverseForInstrument.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.reverseForInstrument");
                btnReverseForInstrument.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.reverseForInstrument.tooltip");
                btnReverseForInstrument.Click += new EventHandler(On_btnReverseForInstr);
                btnReverseForInstrument.AutoSize = true;
                
                //Reverse Selected
                ConfigureButton(btnReverseSelected);
                btnReverseSelected.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.reverseSelected");
                btnReverseSelected.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.reverseSelected.tooltip");
                btnReverseSelected.Click += new EventHandler(On_btnReverseSelected);
                btnReverseSelected.AutoSize = true;
                
                //Clx For Instrument
                ConfigureButton(btnClxForInstrument);
                btnClxForInstrument.Text = LocalizationService.GetLocalizedString("panels.positions.buttons.clxForInstrument");
                btnClxForInstrument.Tooltip = LocalizationService.GetLocalizedString("panels.positions.buttons.clxForInstrument.tooltip");
                btnClxForInstrument.Click += new EventHandler(OnClxForInstrumentClick);
                btnClxForInstrument.AutoSize = true;

                // The processing-orders hint label is added after all buttons and starts hidden.
                // RefreshButtonStates shows it only when no button is visible.
                this.panelToolbar.Children.Add(tooltipProcessingOrders);
                tooltipProcessingOrders.Size = new Size(300, 21);
                tooltipProcessingOrders.Name = "helpLabel";
                tooltipProcessingOrders.MaximumSize = new Size(360, 21);
                tooltipProcessingOrders.MinimumSize = new Size(98, 21);
                tooltipProcessingOrders.Location = new Point(2, 0);
                tooltipProcessingOrders.Padding = new Padding(4, 0, 8, 0);
                tooltipProcessingOrders.Margin = new Padding(0, 2, 4, 2);
                tooltipProcessingOrders.Visible = false;
            }
        }

        /// <summary>
        /// Clx for the instrument of the first selected row, with needCancelOrders set to true.
        /// </summary>
        private void OnClxForInstrumentClick(object sender, EventArgs e)
        {
            CloseFirstPositionInstrument(true);
        }

        private void OnClxAllClick(object sender, EventArgs e)
        {
            // Same call as Close All except that the fourth argument is true. That is the slot
            // CloseFirstPositionInstrument fills with needCancelOrders.
            UpdatePositions(DepthField.CloseAll, null, null, true, GetSelectedPositions(),
                            GetActivePositions(),
                            PlacedFrom.PositionsPanel, null);
        }

        private void OnCloseForInstrumentClick(object sender, EventArgs e)
        {
            CloseFirstPositionInstrument(false);
        }

        /// <summary>
        /// Does nothing without a grid or without a selection.
        /// </summary>
        private void OnCloseSelectedClick(object sender, EventArgs e)
        {
            if (PanelDatagrid != null)
            {
                var selectedItems = PanelDatagrid.selectedItems;
                if (selectedItems.Count > 0)
                {
                    var instruments = new List<string>();
                    // Collects the instrument GUID of every selected OrderRow in selection order.
                    // Two rows on the same instrument add that GUID twice, and rows of other types
                    // are skipped.
                    for (var i = 0; i < selectedItems.Count; i++)
                        if (selectedItems[i] is OrderRow row) instruments.Add(row.Order.GetInstrumentGuid());
                    // Unlike the other handlers, this one passes AppContext as the last argument
                    // instead of null.
                    UpdatePositions(DepthField.CloseSelected, null, instruments, false,
                                    GetSelectedPositions(), GetActivePositions(), PlacedFrom.PositionsPanel, AppContext);
                }
            }
        }

        private void OnClosePositiveClick(object sender, EventArgs e)
        {
            // Positive, Negative, Long and Short each differ only in the DepthField mode passed.
            // Every one of them sends false in the fourth argument and null for the instrument
            // data.
            UpdatePositions(DepthField.ClosePositive, null, null, false,
                            GetSelectedPositions(), GetActivePositions(), PlacedFrom.PositionsPanel, null);
        }

        private void OnCloseNegativeClick(object sender, EventArgs e)
        {
            UpdatePositions(DepthField.CloseNegative, null, null, false,
                            GetSelectedPositions(), GetActivePositions(), PlacedFrom.PositionsPanel, null);
        }

        private void OnCloseLongClick(object sender, EventArgs e)
        {
            UpdatePositions(DepthField.CloseLong, null, null, false,
                            GetSelectedPositions(), GetActivePositions(), PlacedFrom.PositionsPanel, null);
        }

        private void OnCloseShortClick(object sender, EventArgs e)
        {
            UpdatePositions(DepthField.CloseShort, null, null, false,
                            GetSelectedPositions(), GetActivePositions(), PlacedFrom.PositionsPanel, null);
        }

        private void OnCloseAllClick(object sender, EventArgs e)
        {
            UpdatePositions(DepthField.CloseAll, null, null, false, GetSelectedPositions(),
                            GetActivePositions(),
                            PlacedFrom.PositionsPanel, null);
        }

        /// <summary>
        /// Acts only on the first selected row, and only when that row is an OrderRow. If the first
        /// row is of another type, nothing happens even when later rows are OrderRows. The row's
        /// instrument is passed as the target, and needCancelOrders goes in the fourth argument.
        /// </summary>
        private void CloseFirstPositionInstrument(bool needCancelOrders)
        {
            if (PanelDatagrid != null)
            {
                var selectedItems = PanelDatagrid.selectedItems;
                if (selectedItems.Count > 0 && (selectedItems[0] is OrderRow))
                {
                    UpdatePositions(DepthField.CloseForInstr,
                                    ((OrderRow)selectedItems[0]).Order.GetInstrument(), null, needCancelOrders,
                                    GetSelectedPositions(), GetActivePositions(), PlacedFrom.PositionsPanel, null);
                }
            }
        }
    }
}
