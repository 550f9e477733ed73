/*
 * Builds and maintains the positions panel's right-hand toolbar. BuildButtons styles each action
 * button, leaves it hidden and wires its click handler. BuildMenuItems adds one checkable menu
 * item per button; each check change shows or hides the matching button by tag and then calls
 * RefreshButtons. RefreshButtons decides each button's enabled state from the user's function
 * access, the table selection, the pending positions and order-service checks, and it also runs
 * when the panel is shown. BuildButtons must run before BuildMenuItems, because StyleButton sets
 * Visible to false and would otherwise hide buttons the checked items had already shown.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

using AccountsPanel;
using Calendar;
using Localization;
using OrderEntry;
using Panels;
using QuickTables;

namespace AccountsUi
{
    /// <summary>
    /// Panel that displays all open positions along with some information about them
    /// </summary>
    [ControlName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanel
    {
        #region Override of Methods of UserControl-Related to Customizing UI
        /// <summary>
        ///  This method is responsible for the setting UI dynamically 
        ///  regarding current situation (DataFetched etc.)
        /// </summary>
        private void RefreshButtons()
        {
            // Any exception thrown while evaluating the state is caught and ignored below, so
            // buttons keep whatever state was set before the failing step.
            try
            {
                // Nothing is recomputed until a selection state exists and the toolbar is shown;
                // otherwise every button keeps its current state.
                if (this.SelectionState != null && ShowToolBar)
                {
                    // Disable all the buttons while the panel is not using correctly
                    if (Utils.IsFinalWebMode())
                    {
                        // In web mode only the first control of toolbarsContainer is scanned, and
                        // every AdvancedButton on it is disabled. Items of other types are skipped
                        // by the null check.
                        AutoHideToolstrip toolBar = this.toolbarsContainer.Controls[0] as AutoHideToolstrip;
                        for (int i = 0; i < toolBar.Items.Count; i++)
                        {
                            AdvancedButton button = toolBar.Items[i] as AdvancedButton;
                            if (button != null)
                            {
                                button.Enabled = false;
                            }
                        }
                        // The right toolbar is disabled as a whole and the method returns early,
                        // so none of the per-button logic below runs in this mode.
                        this.rightLAdvancedToolBar1.ItemsEnabled = false;
                        return;
                    }

                    // Gate for the position-based buttons. It is true only when the trading
                    // function is available, the close-positions-disable flag is off, and at least
                    // one row is selected.
                    bool anMan = AppContext2.AppContext.CurrentUser().FunctionAccess.IsFunctionAvailable("FUNCTION_TRADING") && !FeatureFlags.FunctionAccess.IsFunctionEnabled("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && SelectionState.SelectedRows.Count > 0;
                    bool showNegativePosition = false;
                    bool showPositivePosition = false;
                    bool showLongPosition = false;
                    bool showShortPosition = false;
                    bool showCloseAll;
                    bool showClxAll;
                    if (anMan)
                    {
                        // Scans the pending positions and raises one flag per property found. A
                        // position of type 10000 sets the long flag, type 10001 sets the short
                        // flag, and a profit/loss above or below zero sets the positive or
                        // negative flag. A profit/loss of exactly zero sets neither of those two.
                        List<IPosition> positions = GetPendingPositions();
                        for (int i = 0; i < positions.Count; i++)
                        {
                            IPosition position = positions[i];
                            if (((Order)position).GetPositionType() == 10000)
                            {
                                showLongPosition = true;
                            }
                            if (((Order)position).GetPositionType() == 10001)
                            {
                                showShortPosition = true;
                            }
                            if (position.CalculateProfitLossInClientCurrency(true) > 0)
                                showPositivePosition = true;
                            if (position.CalculateProfitLossInClientCurrency(true) < 0)
                                showNegativePosition = true;

                            // The loop stops early once all four flags are set, since later
                            // positions cannot change the result.
                            if (showLongPosition && showShortPosition && showPositivePosition && showNegativePosition)
                                break;
                        }
                    }
                    else
                    {
                        // anMan is false on this branch, so this assignment clears all four flags.
                        showShortPosition = showLongPosition = showPositivePosition = showNegativePosition = anMan;
                    }
                    // When the first confirm-reception check fails and the quote confirm box is in
                    // use, close-all and the positive/negative buttons are turned off regardless
                    // of the scan above.
                    if (!OrderService.IsConfirmReception(true, false).Result && showQuoteConfirmBox)
                    {
                        showClxAll = false;
                        showPositivePosition = false;
                        showNegativePosition = false;
                        showCloseAll = false;
                        // Unchecking a menu item that is currently checked raises CheckedChanged.
                        // That hides the matching button through OnMenuItemCheckedChanged and
                        // re-enters RefreshButtons. Items that are already unchecked raise
                        // nothing.
                        if (btnCloseAll_MI != null)
                        {
                            btnCloseAll_MI.Checked = false;
                        }
                        if (btnCLXAll_MI != null)
                        {
                            btnCLXAll_MI.Checked = false;
                        }
                        if (btnMarkOrCancel_MI != null)
                        {
                            btnMarkOrCancel_MI.Checked = false;
                        }
                        if (btnReverseAll_MI != null)
                        {
                            btnReverseAll_MI.Checked = false;
                        }
                        if (btnCloseNegative_MI != null)
                        {
                            btnCloseNegative_MI.Checked = false;
                        }
                        if (btnClosePositive_MI != null)
                        {
                            btnClosePositive_MI.Checked = false;
                        }
                    }
                    else if (!anMan)
                    {
                        // Close-all follows the same gate as the position buttons. It is enabled
                        // only when anMan is true and the confirm-box branch above did not apply.
                        showCloseAll = false;
                    }
                    else
                    {
                        showCloseAll = true;
                    }
                    // The CLX decision is made independently of the branch above. Example: with
                    // the second reception check passing and no rows selected, CLX all is enabled
                    // if the trading data reports at least one open position or one pending order.
                    // It is disabled when both lists are null or empty.
                    if (!OrderService.IsConfirmReception(true, true).Result)
                    {
                        showClxAll = false;
                    }
                    else if (SelectionState.CountRows(RowKind.Selected) > 0)
                    {
                        showClxAll = true;
                    }
                    else
                    {
                        // Open positions and pending orders are read fresh from the current user's
                        // trading data; either list may be null.
                        List<IPosition> openPositions = AppContext2.AppContext.CurrentUser().FunctionAccess.GetTradingData().GetOpenPositions();
                        List<Order> pendingOrders = AppContext2.AppContext.CurrentUser().FunctionAccess.GetTradingData().GetPendingOrders();
                        if ((openPositions != null && openPositions.Count > 0) || (pendingOrders != null && pendingOrders.Count > 0))
                        {
                            showClxAll = true;
                        }
                        else
                        {
                            showClxAll = false;
                        }
                    }
                    // Get positions for the contextmenu items
                    List<IPosition> contextPosition = new List<IPosition>();
                    // Only the first selected row is used, even when several rows are selected,
                    // and only when that row is a PositionItem. Its instrument name is appended to
                    // the three per-instrument button captions.
                    if (SelectionState.Rows.Count > 0)
                    {
                        ArrayList rows = SelectionState.Rows;
                        // If the first row is not a PositionItem, contextPosition stays empty, the
                        // captions keep their previous text, and every context button below is
                        // disabled.
                        if (SelectionState.Rows[0] is PositionItem) {
                            IPosition pos = ((PositionItem)rows[0]).Position;
                            contextPosition.Add(pos);
                            String instrument = ((Order)pos).GetInstrument().DisplayName;
                            btnCloseSelectedOrder.Text = Localizer.GetTranslation("panels.positions.buttons.closeForInstrument") + " " + instrument;
                            btnReverseSelectedOrder.Text = Localizer.GetTranslation("panels.positions.buttons.reverseForInstrument") + " " + instrument;
                            btnMarkOrCancel.Text = Localizer.GetTranslation("panels.positions.buttons.clxForInstrument") + " " + instrument;
                        }
                    }
                    // Reverse-all is evaluated only while its menu item is checked and available;
                    // otherwise its Enabled state is left unchanged. Positions for which
                    // CLExistOrPending returns true are excluded. The button is enabled when at
                    // least one position remains and the service accepts the remaining set.
                    if (btnReverseAll_MI.Checked && btnReverseAll_MI.Available) {
                        IPosition[] reversible = GetPendingPositions().Where(pos => !((Order)pos).CLExistOrPending()).ToArray();
                        btnReverseAll.Enabled = reversible.Length > 0 && OrderService.CheckFunctionAvailabilityForPositions(reversible, false).Result;
                    }
                    // The flags computed above are applied here. Long and short follow the scan
                    // only; close-all and CLX all also depend on the confirm-reception checks.
                    btnCloseAll.Enabled = showCloseAll;
                    btnCLXAll.Enabled = showClxAll;
                    btnCloseNegative.Enabled = showNegativePosition;
                    btnClosePositive.Enabled = showPositivePosition;
                    btnCloseLong.Enabled = showLongPosition;
                    btnCloseShort.Enabled = showShortPosition;
                    // The context test comes first, so the service call and the contextPosition
                    // lookup run only when a position row is selected.
                    btnMarkOrCancel.Enabled = contextPosition.Count > 0 && OrderService.CheckFunctionAvailabilityForInstrument(((Order)contextPosition[0]).GetInstrument(), null).Result;
                    // Uses the same instrument check as the CLX-for-instrument button, so both
                    // buttons are enabled or disabled together for the selected row.
                    btnCloseSelectedOrder.Enabled = contextPosition.Count > 0 && OrderService.CheckFunctionAvailabilityForInstrument(((Order)contextPosition[0]).GetInstrument(), null).Result;
                    // The single-position reverse check and the layer checks below receive the
                    // context list, so they evaluate at most the first selected position.
                    btnReverseSelectedOrder.Enabled = contextPosition.Count > 0 && OrderService.CheckFunctionAvailabilityForPosition(contextPosition[0], true, false).Result;
                    btnReverseLayer.Enabled = contextPosition.Count > 0 && OrderService.CheckFunctionAvailabilityForPositions(contextPosition.ToArray(), false).Result;
                    btnCloseLayer.Enabled = contextPosition.Count > 0 && OrderService.CheckCloseAvailabilityForPositions(contextPosition.ToArray(), true).Result;
                    // Break-even availability comes from ValidateBreakevenSl; its out value is
                    // discarded here.
                    btnMoveStopOtoBreakEven.Enabled = ValidateBreakevenSl(out var _, false);

                    // The help label is shown only when no other right-toolbar item is visible,
                    // for example when every menu item is unchecked. The check is skipped while
                    // the panel itself is hidden.
                    if (this.Visible)
                    {
                        bool visible = false;
                        foreach (Control item in rightLAdvancedToolBar1.Items)
                        {
                            if (item.Visible && item != helpLabel)
                            {
                                visible = true;
                                break;
                            }
                        }
                        helpLabel.Visible = !visible;
                    }

                    // Re-enables the right toolbar after the early web-mode return above, which
                    // turns its items off.
                    rightLAdvancedToolBar1.ItemsEnabled = !Utils.IsFinalWebMode();
                    // Repaints the container so the new enabled and visible states appear at once.
                    toolbarsContainer.Refresh();
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Button state is computed before the base handler runs, so anything reacting to the panel
        /// being shown sees up-to-date buttons.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            RefreshButtons();
            base.OnShown(e);
        }
        /// <summary>
        /// Sets the columns in the table to the default positions
        /// </summary>
        protected void SetColumnDisplayOrder()
        {
            // Maps each of the first 25 columns to a fixed display slot. The slots 0 to 24 are
            // each used exactly once. Example: column 7 moves to the second position and column 13
            // to the third, while column 1 goes to slot 15. Columns from index 25 onward keep
            // their current display index.
            SelectionState.tableColumns[0].DisplayIndex = 0;
            SelectionState.tableColumns[1].DisplayIndex = 15;
            SelectionState.tableColumns[2].DisplayIndex = 4;
            SelectionState.tableColumns[3].DisplayIndex = 5;
            SelectionState.tableColumns[4].DisplayIndex = 7;
            SelectionState.tableColumns[5].DisplayIndex = 9;
            SelectionState.tableColumns[6].DisplayIndex = 10;
            SelectionState.tableColumns[7].DisplayIndex = 1;
            SelectionState.tableColumns[8].DisplayIndex = 14;
            SelectionState.tableColumns[9].DisplayIndex = 6;
            SelectionState.tableColumns[10].DisplayIndex = 16;
            SelectionState.tableColumns[11].DisplayIndex = 17;
            SelectionState.tableColumns[12].DisplayIndex = 8;
            SelectionState.tableColumns[13].DisplayIndex = 2;
            SelectionState.tableColumns[14].DisplayIndex = 3;
            SelectionState.tableColumns[15].DisplayIndex = 11;
            SelectionState.tableColumns[16].DisplayIndex = 18;
            SelectionState.tableColumns[17].DisplayIndex = 19;
            SelectionState.tableColumns[18].DisplayIndex = 20;
            SelectionState.tableColumns[19].DisplayIndex = 21;
            SelectionState.tableColumns[20].DisplayIndex = 22;
            SelectionState.tableColumns[21].DisplayIndex = 23;
            SelectionState.tableColumns[22].DisplayIndex = 24;
            SelectionState.tableColumns[23].DisplayIndex = 13;
            SelectionState.tableColumns[24].DisplayIndex = 12;
        }
        /// <summary>
        /// Only column 43 is affected; it is hidden whenever Utils.ShowGTCColumns is false.
        /// </summary>
        protected void ApplyColumnVisibility()
        {
            this.SelectionState.tableColumns[43].Hidden = !Utils.ShowGTCColumns;
        }
        /// <summary>
        /// Returns true for a null position, a position with no instrument or no account, or when
        /// the order-service availability check for that single position returns true. The null
        /// test comes first, so the Order casts never run on null.
        /// </summary>
        public static bool IsInvalidPosition(IPosition pos)
        {
            return pos == null
                || ((Order)pos).GetInstrument() == null
                || ((Order)pos).GetAccount() == null
                || OrderService.CheckFunctionAvailabilityForPositions(new IPosition[] { pos }, false).Result;
        }
        /// <summary>
        /// Gives the button a 22-pixel height and a width limited to 98–360 pixels. It is added
        /// hidden, so the order of StyleButton calls decides the order on the right toolbar.
        /// Visibility is then controlled only through the matching menu item.
        /// </summary>
        private void StyleButton(AdvancedButton button)
        {
            button.Size = new System.Drawing.Size(120, 22);
            button.MaximumSize = new System.Drawing.Size(360, 22);
            button.MinimumSize = new System.Drawing.Size(98, 22);
            button.AdvancedButtonStyle = AdvancedButtonStyle.RightLToolBarItem;
            button.Visible = false;
            rightLAdvancedToolBar1.Items.Add(button);
        }
        /// <summary>
        /// CheckOnClick makes each click toggle the item. Because the CheckedChanged handler is
        /// attached here, any later assignment to Checked that changes the value updates the
        /// matching button.
        /// </summary>
        private void AddMenuItem(ToolStripMenuItem mi)
        {
            toolStrip1.Items.Add(mi);
            mi.CheckOnClick = true;
            mi.CheckedChanged += new EventHandler(OnMenuItemCheckedChanged);
            mi.MouseDown += new MouseEventHandler(OnMenuItemMouseDown);
        }
        /// <summary>
        /// MouseDown fires before the click toggles the check, so close_settings_mode is already
        /// set when OnMenuItemCheckedChanged runs.
        /// </summary>
        private void OnMenuItemMouseDown(object sender, MouseEventArgs e)
        {
            close_settings_mode = true;
        }
        /// <summary>
        /// The item's Tag, which must be a string or null, selects the button. That button is
        /// visible only while the item is both checked and available. Tags with no matching case,
        /// including null, change no visibility but still refresh the buttons.
        /// </summary>
        private void OnMenuItemCheckedChanged(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                switch ((String)tsmi.Tag)
                {
                    case "panels.positions.buttons.breakeven":
                        btnMoveStopOtoBreakEven.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    case "panels.positions.buttons.closeAll":
                        btnCloseAll.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    case "panels.positions.buttons.clxAll":
                        btnCLXAll.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    case "panels.positions.buttons.reverseAll":
                        btnReverseAll.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    case "panels.positions.buttons.closeNegative":
                        btnCloseNegative.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    case "panels.positions.buttons.closePositive":
                        btnClosePositive.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    case "panels.positions.buttons.closeLong":
                        btnCloseLong.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    case "panels.positions.buttons.closeShort":
                        btnCloseShort.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    // Per-instrument tags map to the SelectedOrder buttons, and the selected-row
                    // tags map to the Layer buttons. The CLX-for-instrument tag drives
                    // btnMarkOrCancel.
                    case "panels.positions.buttons.closeForInstrument":
                        btnCloseSelectedOrder.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    case "panels.positions.buttons.closeSelected":
                        btnCloseLayer.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    case "panels.positions.buttons.reverseForInstrument":
                        btnReverseSelectedOrder.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    case "panels.positions.buttons.reverseSelected":
                        btnReverseLayer.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    case "panels.positions.buttons.clxForInstrument":
                        btnMarkOrCancel.Visible = tsmi.Checked && tsmi.Available;
                        
                        break;
                    default:
                        break;
                }
                // Refreshing after every toggle re-evaluates enabled states and the help label,
                // which depends on how many buttons are visible.
                this.RefreshButtons();
            }
        }
        /// <summary>
        /// Each item is added before its text, tag and check state are set, so setting Checked to
        /// true fires the handler and shows the paired button. Items left unchecked here keep their
        /// buttons hidden unless UpdateButtonStates changes them. The whole setup is skipped when
        /// toolStrip1 is null.
        /// </summary>
        private void BuildMenuItems()
        {
            if (toolStrip1 != null)
            {
                AddMenuItem(h_menuItem);
                h_menuItem.Text = Localizer.GetTranslation("panels.positions.buttons.breakeven");
                h_menuItem.Tag = "panels.positions.buttons.breakeven";
                // This assignment runs before btnCloseAll_MI is passed to AddMenuItem, so it does
                // not reach OnMenuItemCheckedChanged. The next block then checks the item through
                // the handler, making close-all visible.
                btnCloseAll_MI.Checked = false;

                // Close-all, CLX all, close negative, close positive, close selected and reverse
                // selected start checked. Break-even, reverse all, close long/short and the
                // per-instrument items start unchecked.
                AddMenuItem(btnCloseAll_MI);
                btnCloseAll_MI.Text = Localizer.GetTranslation("panels.positions.buttons.closeAll");
                btnCloseAll_MI.Tag = "panels.positions.buttons.closeAll";
                btnCloseAll_MI.Checked = true;

                AddMenuItem(btnCLXAll_MI);
                btnCLXAll_MI.Text = Localizer.GetTranslation("panels.positions.buttons.clxAll");
                btnCLXAll_MI.Tag = "panels.positions.buttons.clxAll";
                btnCLXAll_MI.Checked = true;

                AddMenuItem(btnReverseAll_MI);
                btnReverseAll_MI.Text = Localizer.GetTranslation("panels.positions.buttons.reverseAll");
                btnReverseAll_MI.Tag = "panels.positions.buttons.reverseAll";

                AddMenuItem(btnCloseNegative_MI);
                btnCloseNegative_MI.Text = Localizer.GetTranslation("panels.positions.buttons.closeNegative");
                btnCloseNegative_MI.Tag = "panels.positions.buttons.closeNegative";
                btnCloseNegative_MI.Checked = true;

                AddMenuItem(btnClosePositive_MI);
                btnClosePositive_MI.Text = Localizer.GetTranslation("panels.positions.buttons.closePositive");
                btnClosePositive_MI.Tag = "panels.positions.buttons.closePositive";
                btnClosePositive_MI.Checked = true;

                AddMenuItem(btnCloseLong_MI);
                btnCloseLong_MI.Text = Localizer.GetTranslation("panels.positions.buttons.closeLong");
                btnCloseLong_MI.Tag = "panels.positions.buttons.closeLong";

                AddMenuItem(btnCloseShort_MI);
                btnCloseShort_MI.Text = Localizer.GetTranslation("panels.positions.buttons.closeShort");
                btnCloseShort_MI.Tag = "panels.positions.buttons.closeShort";

                AddMenuItem(btnCloseSelectedOrder_MI);
                btnCloseSelectedOrder_MI.Text = Localizer.GetTranslation("panels.positions.buttons.closeForInstrument");
                btnCloseSelectedOrder_MI.Tag = "panels.positions.buttons.closeForInstrument";

                AddMenuItem(btnCloseLayer_MI);
                btnCloseLayer_MI.Text = Localizer.GetTranslation("panels.positions.buttons.closeSelected");
                btnCloseLayer_MI.Tag = "panels.positions.buttons.closeSelected";
                btnCloseLayer_MI.Checked = true;

                AddMenuItem(btnReverseSelectedOrder_MI);
                btnReverseSelectedOrder_MI.Text = Localizer.GetTranslation("panels.positions.buttons.reverseForInstrument");
                btnReverseSelectedOrder_MI.Tag = "panels.positions.buttons.reverseForInstrument";

                AddMenuItem(btnReverseLayer_MI);
                btnReverseLayer_MI.Text = Localizer.GetTranslation("panels.positions.buttons.reverseSelected");
                btnReverseLayer_MI.Tag = "panels.positions.buttons.reverseSelected";
                btnReverseLayer_MI.Checked = true;

                AddMenuItem(btnMarkOrCancel_MI);
                btnMarkOrCancel_MI.Text = Localizer.GetTranslation("panels.positions.buttons.clxForInstrument");
                btnMarkOrCancel_MI.Tag = "panels.positions.buttons.clxForInstrument";

                // Runs after every item exists and has its tag, so it can rely on the full menu.
                UpdateButtonStates();
            }
        }
        /// <summary>
        /// Each button gets a localized caption and a tooltip from the same key with a ".tooltip"
        /// suffix, plus its click handler. AutoSize with GrowAndShrink then sizes it to its text,
        /// within the minimum and maximum set in StyleButton. Nothing happens when
        /// toolbarsContainer is null.
        /// </summary>
        private void BuildButtons()
        {
            if (toolbarsContainer != null)
            {
                StyleButton(btnMoveStopOtoBreakEven);
                btnMoveStopOtoBreakEven.Text = Localizer.GetTranslation("panels.positions.buttons.breakeven");
                btnMoveStopOtoBreakEven.Tooltip = Localizer.GetTranslation("panels.positions.buttons.breakeven.tooltip");
                // Event handlers are added with +=, so calling BuildButtons twice would attach
                // each click handler twice.
                btnMoveStopOtoBreakEven.Click += new System.EventHandler(MoveOCOBreakEvenButton_Click);
                btnMoveStopOtoBreakEven.AutoSize = true;
                btnMoveStopOtoBreakEven.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnCloseAll);
                btnCloseAll.Text = Localizer.GetTranslation("panels.positions.buttons.closeAll");
                btnCloseAll.Tooltip = Localizer.GetTranslation("panels.positions.buttons.closeAll.tooltip");
                btnCloseAll.Click += new System.EventHandler(OnCloseAllClicked);
                btnCloseAll.AutoSize = true;
                btnCloseAll.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnCLXAll);
                btnCLXAll.Text = Localizer.GetTranslation("panels.positions.buttons.clxAll");
                btnCLXAll.Tooltip = Localizer.GetTranslation("panels.positions.buttons.clxAll.tooltip");
                btnCLXAll.Click += new System.EventHandler(OnClxAllClick);
                btnCLXAll.AutoSize = true;
                btnCLXAll.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnReverseAll);
                btnReverseAll.Text = Localizer.GetTranslation("panels.positions.buttons.reverseAll");
                btnReverseAll.Tooltip = Localizer.GetTranslation("panels.positions.buttons.reverseAll.tooltip");
                btnReverseAll.Click += new System.EventHandler(btnReverseAll_Click);
                btnReverseAll.AutoSize = true;
                btnReverseAll.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnCloseNegative);
                btnCloseNegative.Text = Localizer.GetTranslation("panels.positions.buttons.closeNegative");
                btnCloseNegative.Tooltip = Localizer.GetTranslation("panels.positions.buttons.closeNegative.tooltip");
                btnCloseNegative.Click += new System.EventHandler(OnCloseNegativeClick);
                btnCloseNegative.AutoSize = true;
                btnCloseNegative.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnClosePositive);
                btnClosePositive.Text = Localizer.GetTranslation("panels.positions.buttons.closePositive");
                btnClosePositive.Tooltip = Localizer.GetTranslation("panels.positions.buttons.closePositive.tooltip");
                btnClosePositive.Click += new System.EventHandler(OnClosePositiveClick);
                btnClosePositive.AutoSize = true;
                btnClosePositive.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnCloseLong);
                btnCloseLong.Text = Localizer.GetTranslation("panels.positions.buttons.closeLong");
                btnCloseLong.Tooltip = Localizer.GetTranslation("panels.positions.buttons.closeLong.tooltip");
                // Close long and close short are wired to the mode-5 and mode-6 click handlers
                // respectively.
                btnCloseLong.Click += new System.EventHandler(OnCloseMode5Clicked);
                btnCloseLong.AutoSize = true;
                btnCloseLong.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnCloseShort);
                btnCloseShort.Text = Localizer.GetTranslation("panels.positions.buttons.closeShort");
                btnCloseShort.Tooltip = Localizer.GetTranslation("panels.positions.buttons.closeShort.tooltip");
                btnCloseShort.Click += new System.EventHandler(OnCloseMode6Clicked);
                btnCloseShort.AutoSize = true;
                btnCloseShort.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnCloseSelectedOrder);
                btnCloseSelectedOrder.Text = Localizer.GetTranslation("panels.positions.buttons.closeForInstrument");
                btnCloseSelectedOrder.Tooltip = Localizer.GetTranslation("panels.positions.buttons.closeForInstrument.tooltip");
                btnCloseSelectedOrder.Click += new System.EventHandler(OnCloseForInstrumentClick);
                btnCloseSelectedOrder.AutoSize = true;
                btnCloseSelectedOrder.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnCloseLayer);
                btnCloseLayer.Text = Localizer.GetTranslation("panels.positions.buttons.closeSelected");
                btnCloseLayer.Tooltip = Localizer.GetTranslation("panels.positions.buttons.closeSelected.tooltip");
                btnCloseLayer.Click += new System.EventHandler(OnCloseSelectedClick);
                btnCloseLayer.AutoSize = true;
                btnCloseLayer.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnReverseSelectedOrder);
                btnReverseSelectedOrder.Text = Localizer.GetTranslation("panels.positions.buttons.reverseForInstrument");
                btnReverseSelectedOrder.Tooltip = Localizer.GetTranslation("panels.positions.buttons.reverseForInstrument.tooltip");
                btnReverseSelectedOrder.Click += new System.EventHandler(btnReverseSelectedOrder_Click);
                btnReverseSelectedOrder.AutoSize = true;
                btnReverseSelectedOrder.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnReverseLayer);
                btnReverseLayer.Text = Localizer.GetTranslation("panels.positions.buttons.reverseSelected");
                btnReverseLayer.Tooltip = Localizer.GetTranslation("panels.positions.buttons.reverseSelected.tooltip");
                btnReverseLayer.Click += new System.EventHandler(OnReversePositionClick);
                btnReverseLayer.AutoSize = true;
                btnReverseLayer.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                StyleButton(btnMarkOrCancel);
                btnMarkOrCancel.Text = Localizer.GetTranslation("panels.positions.buttons.clxForInstrument");
                btnMarkOrCancel.Tooltip = Localizer.GetTranslation("panels.positions.buttons.clxForInstrument.tooltip");
                btnMarkOrCancel.Click += new System.EventHandler(OnClxForInstrumentClick);
                btnMarkOrCancel.AutoSize = true;
                btnMarkOrCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                // The help label is added after all buttons, so it sits last on the right toolbar.
                // It starts hidden, and RefreshButtons shows it only when no button is visible.
                this.rightLAdvancedToolBar1.Items.Add(helpLabel);
                this.helpLabel.MaximumSize = new System.Drawing.Size(360, 21);
                this.helpLabel.MinimumSize = new System.Drawing.Size(98, 21);
                this.helpLabel.Size = new System.Drawing.Size(300, 21);
                this.helpLabel.Name = "helpLabel";
                this.helpLabel.Location = new System.Drawing.Point(2, 0);

                this.helpLabel.Padding = new Padding(4, 0, 8, 0);
                this.helpLabel.Margin = new Padding(0, 2, 4, 2);
                this.helpLabel.Visible = false;
                
            }
        }

        /// <summary>
        /// Passing true selects the CLX variant of the per-instrument action;
        /// OnCloseForInstrumentClick passes false for plain close.
        /// </summary>
        private void OnClxForInstrumentClick(object sender, EventArgs e)
        {
            CloseInstrumentPositions(true);
        }
        private void OnClxAllClick(object sender, EventArgs e)
        {
            // Acts on all positions in CLX mode, so the fourth argument is true here, unlike the
            // close handlers. The selected and pending positions are computed at click time.
            ClosePositions(PositionCloseMode.All, null, null, true, GetSelectedPositions(), GetPendingPositions(), PlacedFrom.PositionManagerClosePosition, null);
        }
        private void OnCloseForInstrumentClick(object sender, EventArgs e)
        {
            CloseInstrumentPositions(false);
        }
        private void OnCloseSelectedClick(object sender, EventArgs e)
        {
            if (SelectionState != null)
            {
                // Every selected row is treated as a PositionItem, and the Id of its position is
                // collected. The list of Ids is passed with the Selected close mode.
                ArrayList rows = SelectionState.Rows;
                if (rows.Count > 0)
                {
                    List<string> refefe = new List<string>();
                    for (int i = 0; i < rows.Count; i++)
                    {
                        refefe.Add(((DataCacheBusinessObject)(rows[i] as PositionItem).Position).Id);
                    }
                    // This is the only close handler here that passes FeatureFlags instead of null
                    // as the final argument.
                    ClosePositions(PositionCloseMode.Selected, null, refefe, false, GetSelectedPositions(), GetPendingPositions(), PlacedFrom.PositionManagerClosePosition, FeatureFlags);
                }
            }
        }
        /// <summary>
        /// The Positive and Negative handlers differ only in the close mode. Both pass the current
        /// selection and pending positions and use the position-manager origin.
        /// </summary>
        private void OnClosePositiveClick(object sender, EventArgs e)
        {
            ClosePositions(PositionCloseMode.Positive, null, null, false, GetSelectedPositions(), GetPendingPositions(), PlacedFrom.PositionManagerClosePosition, null);
        }
        private void OnCloseNegativeClick(object sender, EventArgs e)
        {
            ClosePositions(PositionCloseMode.Negative, null, null, false, GetSelectedPositions(), GetPendingPositions(), PlacedFrom.PositionManagerClosePosition, null);
        }

        #endregion
    }
}
#pragma warning restore 1591
