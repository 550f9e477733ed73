/*
 * Builds and maintains the hot-button toolbar of the positions panel. BuildButtons creates hidden
 * AdvancedButtons in vertScrollbar with translated text and click handlers, and BuildMenuItems
 * adds one checkable menu item per button whose Tag holds the same translation key. Checking or
 * unchecking a menu item shows or hides the matching button through OnMenuItemCheckedChanged,
 * which then calls RefreshCommandButtons. RefreshCommandButtons recomputes each button's Enabled
 * state from user functions, trading allowance checks, the pending-close positions and the first
 * table row, and shows a help label when no button is visible. Every close handler ends in
 * ClosePositionsByMode with a PositionCloseAction and PlacedFrom.POSITIONS_PANEL_HOT_BTN, and
 * fixed column indices set the table's column order and visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Accounts;
using App.Panels;
using Bindings2;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Resources;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Positions
{
    [ScreenName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Recomputes Enabled for the hot buttons and the per-instrument labels, and may be called
        /// from any thread. It does nothing unless PositionStore exists and ShowToolBar is true.
        /// The empty catch at the end swallows any exception, so a failure part way through leaves
        /// some buttons updated and others not, with nothing reported.
        /// </summary>
        private void RefreshCommandButtons()
        {
            try
            {
                // Re-runs itself on the UI thread through Invoke, which blocks the caller until
                // that run finishes. The return then keeps the body from also running on the
                // calling thread.
                if (ComboBoxHelper.UiThreadControl.InvokeRequired)
                {
                    ComboBoxHelper.UiThreadControl.Invoke(new Action(() => RefreshCommandButtons()));
                    return;
                }
                if (PositionStore != null && ShowToolBar)
                {
                    // In static mode every AdvancedButton on the first control of tableLayoutPanel
                    // is disabled and auto scroll is turned off. The return skips all permission
                    // checks below, so nothing in this method re-enables the buttons while that
                    // mode holds.
                    if (Utils.IsStaticVertion())
                    {
                        ButtonPanel page = tableLayoutPanel.Controls[0] as ButtonPanel;
                        for (int i = 0; i < page.Buttons.Count; i++)
                        {
                            AdvancedButton liAdvancedButton = page.Buttons[i] as AdvancedButton;
                            if (liAdvancedButton != null)
                                liAdvancedButton.Enabled = false;

                        }
                        vertScrollbar.AutoScroll = false;
                        return;
                    }

                    // The close buttons only have data when the trading function is granted, the
                    // close-positions-disable function is not, and positionsMap holds at least one
                    // position. An empty map therefore leaves canCloseAll false through this flag.
                    bool hasDataForToolBar = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING") &&
                        !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null) &&
                        PositionStore.positionsMap.Count > 0;

                    bool canCloseAll;
                    bool canClxAll;
                    bool hasNegative = false;
                    bool hasPositive = false;
                    bool hasBE = false;
                    bool hasTSL = false;
                    if (hasDataForToolBar)
                    {
                        // One pass over the pending-close positions sets four flags. Order reason
                        // 10000 sets hasBE, 10001 sets hasTSL, a positive open value sets
                        // hasPositive and a negative one sets hasNegative. An open value of
                        // exactly 0 sets neither of the last two.
                        List<OrderTypes.Position2> p = GetPendingClosePositions();
                        for (int i = 0; i < p.Count; i++)
                        {
                            OrderTypes.Position2 pos = p[i];
                            if (pos.getOrderReason() == 10000)
                            {
                                hasBE = true;
                            }
                            if (pos.getOrderReason() == 10001)
                            {
                                hasTSL = true;
                            }
                            if (pos.GetOpenValue(true) > 0)
                            {
                                hasPositive = true;
                            }
                            if (pos.GetOpenValue(true) < 0)
                            {
                                hasNegative = true;
                            }
                            if (hasBE && hasTSL && hasPositive && hasNegative)
                            {
                                //if we found all cases, we don't need to continue
                                break;
                            }
                        }

                    }
                    else
                    {
                        hasTSL = hasBE = hasPositive = hasNegative = false;
                    }
                    // When general trading is not allowed and hideWhenGroupInactive is set, the
                    // close flags are cleared and six menu items are unchecked. Unchecking an item
                    // that was checked raises CheckedChanged, which hides its button and calls
                    // RefreshCommandButtons again from inside this call. That nested call finds
                    // the items already unchecked, so no further events follow. hasBE and hasTSL
                    // are not cleared in this branch.
                    if (!TradeHistory.TradeAllowance.CheckGeneralTrading(true, false).IsAllowed && hideWhenGroupInactive)
                    {
                        canClxAll = hasPositive = hasNegative = canCloseAll = false;
                        if (closeAllStripMenuItem != null)
                            closeAllStripMenuItem.Checked = false;
                        if (clxAllStripMenuItem != null)
                            clxAllStripMenuItem.Checked = false;
                        if (clxForInstrumentStripMenuItem != null)
                            clxForInstrumentStripMenuItem.Checked = false;
                        if (reverseAllStripMenuItem != null)
                            reverseAllStripMenuItem.Checked = false;
                        if (closeNegativeStripMenuItem != null)
                            closeNegativeStripMenuItem.Checked = false;
                        if (closePositiveStripMenuItem != null)
                            closePositiveStripMenuItem.Checked = false;
                    }
                    else
                    {
                        // Otherwise Close All follows the toolbar-data flag alone.
                        canCloseAll = hasDataForToolBar;
                    }
                    // Every branch of this chain assigns canClxAll, so its final value is decided
                    // here whatever the branch above set. It is false when the second general
                    // trading check fails and true when any table row is selected. Otherwise it is
                    // true only if local storage returns a non-empty list of selected positions or
                    // of pending cash orders; a null list counts as empty.
                    if (!TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed)
                    {
                        canClxAll = false;
                    }
                    else
                    if (PositionStore.CountRowsOfKind(ColumnSearchMode.Selected) > 0)
                    {
                        canClxAll = true;
                    }
                    else
                    {
                        List<OrderTypes.Position2> localPositions = global::Charting.UserSession.Current.getLocalStorageItem().getBordersForSelectedPositions();
                        List<OrderTypes.ProtectiveOrder> localBorders = global::Charting.UserSession.Current.getLocalStorageItem().getSelectedPendingCashOrders();

                        if ((localPositions != null && localPositions.Count > 0) || (localBorders != null && localBorders.Count > 0))
                        {
                            canClxAll = true;
                        }
                        else
                        {
                            canClxAll = false;
                        }
                    }
                    // poss holds at most one position, the one in the first table row, and it
                    // drives the per-instrument and selected buttons below. For example, if that
                    // row's instrument has the DisplayName XYZ, the close label becomes the
                    // translated close-for-instrument text, a space, then XYZ.
                    List<OrderTypes.Position2> poss = new List<OrderTypes.Position2>();
                    if (PositionStore.Rows.Count > 0)
                    {
                        // sortedPos holds the sorted TableRows; their items are the position rows.
                        ArrayList list = new ArrayList(PositionStore.Rows.ConvertAll(r => r.Item));
                        // When the first row is not a PositionRow, poss stays empty and the three
                        // instrument labels keep whatever text they had before.
                        if (list[0] is PositionRow)
                        {
                            OrderTypes.Position2 pos = (list[0] as PositionRow).Position;
                            poss.Add(pos);
                            string instrument = pos.GetInstrument().DisplayName;
                            closeForInstrumentToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closeForInstrument") + " " + instrument;
                            reverseForInstrumentToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseForInstrument") + " " + instrument;
                            clxForInstrumentToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.clxForInstrument") + " " + instrument;
                        }
                    }
                    // Reverse All is recalculated only while its menu item is checked and
                    // available; otherwise its Enabled state stays as last set. Positions with a
                    // group id are dropped before the CanReversePositions check, and an empty
                    // result disables the button.
                    if (reverseAllStripMenuItem.Checked && reverseAllStripMenuItem.Available)
                    {
                        OrderTypes.Position2[] positions = GetPendingClosePositions().Where(pos => !pos.HasGroupId()).ToArray();
                        reverseAllToolStripButton.Enabled = positions.Length > 0 && TradeHistory.TradeAllowance
                                                                                          .CanReversePositions(positions, false).IsBlocked;
                    }
                    closeAllToolStripButton.Enabled = canCloseAll;
                    clxAllToolStripButton.Enabled = canClxAll;
                    closeNegativeToolStripButton.Enabled = hasNegative;
                    closePositiveToolStripButton.Enabled = hasPositive;
                    // Close Long is driven by hasBE and Close Short by hasTSL, both taken from the
                    // order-reason scan above.
                    closeLongToolStripButton.Enabled = hasBE;
                    closeShortToolStripButton.Enabled = hasTSL;
                    // Each of these checks poss before indexing poss[0], so a first row that is
                    // not a PositionRow disables them.
                    clxForInstrumentToolStripButton.Enabled = poss.Count > 0 && TradeHistory.TradeAllowance.CheckInstrumentAccess(poss[0].GetInstrument(), null).IsAllowed;
                    closeForInstrumentToolStripButton.Enabled = poss.Count > 0 && TradeHistory.TradeAllowance.CheckInstrumentAccess(poss[0].GetInstrument(), null).IsAllowed;
                    reverseForInstrumentToolStripButton.Enabled = poss.Count > 0 && TradeHistory.TradeAllowance.CanReverse(poss[0], true, false).IsAllowed;
                    // Reverse Selected and Close Selected pass the one-element poss array to the
                    // allowance checks and use IsBlocked as the Enabled value.
                    reverseSelectedToolStripButton.Enabled = poss.Count > 0 && TradeHistory.TradeAllowance.CanReversePositions(poss.ToArray(), false).IsBlocked;
                    closeSelectedToolStripButton.Enabled = poss.Count > 0 && TradeHistory.TradeAllowance.CanClosePositions(poss.ToArray(), true).IsBlocked;
                    string message;
                    // Breakeven is enabled only when TryValidateSingleSelection succeeds; the
                    // message it returns is ignored here.
                    breakevenSelectedToolStripButton.Enabled = TryValidateSingleSelection(out message, false);

                    // A child's Visible reads false while any parent is hidden. Checking only
                    // while the panel is visible keeps shown buttons from counting as hidden. The
                    // help label then appears only when no other control in vertScrollbar is
                    // visible, for example when every menu item is unchecked.
                    if (Visible)
                    {
                        bool hasControl = false;
                        foreach (Control c in vertScrollbar.Controls)
                        {
                            if (c.Visible && c != labelForHelp)
                            {
                                hasControl = true;
                                break;
                            }
                        }
                        labelForHelp.Visible = !hasControl;
                    }

                    // Turns auto scroll back on after the static branch disabled it. Reaching this
                    // line means that branch did not return.
                    vertScrollbar.AutoScroll = !Utils.IsStaticVertion();
                    tableLayoutPanel.Refresh();
                }
            }
            catch { }
        }
        /// <summary>
        /// Sets the button states before the base implementation runs, so the toolbar is already
        /// correct when the panel is first shown.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            RefreshCommandButtons();
            base.OnShown(e);
        }
        /// <summary>
        /// Gives the 28 listed entries of PositionStore.tableColumns consecutive DisplayIndex
        /// values from 0 to 27, in the order written. Column 0 gets 0, column 7 gets 1, column 13
        /// gets 2, and column 58 gets 27. Moving a line changes the visible order, and i++ keeps
        /// the values gapless. Columns not listed get no value here, and every listed index must
        /// exist or the indexer fails.
        /// </summary>
        protected void ApplyColumnOrder()
        {
            int i = 0;
            PositionStore.tableColumns[0].DisplayIndex = i++;
            PositionStore.tableColumns[7].DisplayIndex = i++;
            PositionStore.tableColumns[13].DisplayIndex = i++;
            PositionStore.tableColumns[14].DisplayIndex = i++;
            PositionStore.tableColumns[2].DisplayIndex = i++;
            PositionStore.tableColumns[53].DisplayIndex = i++;
            PositionStore.tableColumns[3].DisplayIndex = i++;
            PositionStore.tableColumns[9].DisplayIndex = i++;
            PositionStore.tableColumns[4].DisplayIndex = i++;
            PositionStore.tableColumns[12].DisplayIndex = i++;
            PositionStore.tableColumns[5].DisplayIndex = i++;
            PositionStore.tableColumns[6].DisplayIndex = i++;
            PositionStore.tableColumns[15].DisplayIndex = i++;
            PositionStore.tableColumns[24].DisplayIndex = i++;
            PositionStore.tableColumns[23].DisplayIndex = i++;
            PositionStore.tableColumns[8].DisplayIndex = i++;
            PositionStore.tableColumns[1].DisplayIndex = i++;
            PositionStore.tableColumns[10].DisplayIndex = i++;
            PositionStore.tableColumns[11].DisplayIndex = i++;
            PositionStore.tableColumns[16].DisplayIndex = i++;
            PositionStore.tableColumns[17].DisplayIndex = i++;
            PositionStore.tableColumns[18].DisplayIndex = i++;
            PositionStore.tableColumns[19].DisplayIndex = i++;
            PositionStore.tableColumns[20].DisplayIndex = i++;
            PositionStore.tableColumns[21].DisplayIndex = i++;
            PositionStore.tableColumns[22].DisplayIndex = i++;
            PositionStore.tableColumns[45].DisplayIndex = i++;
            PositionStore.tableColumns[58].DisplayIndex = i++;
        }
        protected void ApplyColumnVisibility()
        {
            // Hides column 43 unless Utils.IsShowCrossIdColumnInProtfolio is true.
            PositionStore.tableColumns[43].Hidden = Utils.IsShowCrossIdColumnInProtfolio == false;
        }
        /// <summary>
        /// Returns true for a null position, for one without an instrument or account, or when a
        /// CanReversePositions check on a one-element array reports IsBlocked. The || chain
        /// short-circuits, so the allowance check only ever sees a position that has both an
        /// instrument and an account.
        /// </summary>
        public static bool IsPositionInvalid(OrderTypes.Position2 pos)
        {
            if (pos == null ||
                pos.GetInstrument() == null ||
                pos.Account == null ||
                TradeHistory.TradeAllowance.CanReversePositions(new OrderTypes.Position2[] { pos }, false).IsBlocked)
                return true;

            return false;
        }

        /// <summary>
        /// Applies the shared size and style to a hot button, keeps it hidden until its menu item
        /// is checked, and adds it to vertScrollbar. Width is bounded from 98 to 360 pixels at a
        /// fixed height of 22. This is the range AutoSize can grow within once BuildButtons turns
        /// it on afterwards.
        /// </summary>
        private void ConfigureButton(AdvancedButton button)
        {
            button.Size = new System.Drawing.Size(120, 22);
            button.MaximumSize = new System.Drawing.Size(360, 22);
            button.MinimumSize = new System.Drawing.Size(98, 22);
            button.Style = AdvancedButtonStyle.ToolbarHotButtons;
            button.Visible = false;
            vertScrollbar.Controls.Add(button);
        }
        /// <summary>
        /// Adds the item to menuStrip and makes a click toggle Checked. The CheckedChanged handler
        /// is attached here, so a Checked assignment made before this call shows or hides no
        /// button.
        /// </summary>
        private void AddMenuItem(ToolStripMenuItem mi)
        {
            menuStrip.Items.Add(mi);
            mi.CheckOnClick = true;
            mi.CheckedChanged += new EventHandler(OnMenuItemCheckedChanged);
            mi.MouseDown += new MouseEventHandler(OnMenuItemMouseDown);

        }
        void OnMenuItemMouseDown(object sender, MouseEventArgs e)
        {
            // Set on every mouse press over any item. MouseDown arrives before the click that
            // toggles Checked.
            IsMenuStripItemLastState = true;
        }
        /// <summary>
        /// Maps a menu item to its button through the translation key stored in Tag, and shows the
        /// button only while the item is both checked and available. Tag must be a string or null,
        /// because any other type throws at the cast. A null Tag, or one that matches no case,
        /// changes no button but still leads to the refresh.
        /// </summary>
        private void OnMenuItemCheckedChanged(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                ToolStripMenuItem item = sender as ToolStripMenuItem;
                switch ((string)item.Tag)
                {
                    case "panels.positions.buttons.breakeven":
                        breakevenSelectedToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.closeAll":
                        closeAllToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.clxAll":
                        clxAllToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.reverseAll":
                        reverseAllToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.closeNegative":
                        closeNegativeToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.closePositive":
                        closePositiveToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.closeLong":
                        closeLongToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.closeShort":
                        closeShortToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.closeForInstrument":
                        closeForInstrumentToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.closeSelected":
                        closeSelectedToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.reverseForInstrument":
                        reverseForInstrumentToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.reverseSelected":
                        reverseSelectedToolStripButton.Visible = item.Checked && item.Available;
                        break;
                    case "panels.positions.buttons.clxForInstrument":
                        clxForInstrumentToolStripButton.Visible = item.Checked && item.Available;
                        break;
                }
                // Recomputes Enabled, including for a button that was just shown, and updates the
                // help label now that visibility has changed.
                RefreshCommandButtons();
            }
        }
        /// <summary>
        /// Adds the thirteen menu items in menu order, each with translated text and a Tag equal to
        /// its translation key; it does nothing without menuStrip. Text and Tag are set after
        /// AddMenuItem but before Checked = true, so the CheckedChanged handler already finds the
        /// Tag and shows the matching button. Items whose Checked is never assigned here keep the
        /// state they already had.
        /// </summary>
        private void BuildMenuItems()
        {

            if (menuStrip != null)
            {
                AddMenuItem(breakevenStripMenuItem);
                breakevenStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.breakeven");
                breakevenStripMenuItem.Tag = "panels.positions.buttons.breakeven";

                // Checked is cleared before the handler is attached and set to true below. That
                // makes the later assignment a real change, so CheckedChanged fires and the Close
                // All button becomes visible even if the item started out checked.
                closeAllStripMenuItem.Checked = false;
                AddMenuItem(closeAllStripMenuItem);
                closeAllStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.closeAll");
                closeAllStripMenuItem.Tag = "panels.positions.buttons.closeAll";
                closeAllStripMenuItem.Checked = true;

                AddMenuItem(clxAllStripMenuItem);
                clxAllStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.clxAll");
                clxAllStripMenuItem.Tag = "panels.positions.buttons.clxAll";
                clxAllStripMenuItem.Checked = true;

                AddMenuItem(reverseAllStripMenuItem);
                reverseAllStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseAll");
                reverseAllStripMenuItem.Tag = "panels.positions.buttons.reverseAll";

                AddMenuItem(closeNegativeStripMenuItem);
                closeNegativeStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.closeNegative");
                closeNegativeStripMenuItem.Tag = "panels.positions.buttons.closeNegative";
                closeNegativeStripMenuItem.Checked = true;

                AddMenuItem(closePositiveStripMenuItem);
                closePositiveStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.closePositive");
                closePositiveStripMenuItem.Tag = "panels.positions.buttons.closePositive";
                closePositiveStripMenuItem.Checked = true;

                AddMenuItem(closeLongStripMenuItem);
                closeLongStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.closeLong");
                closeLongStripMenuItem.Tag = "panels.positions.buttons.closeLong";

                AddMenuItem(closeShortStripMenuItem);
                closeShortStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.closeShort");
                closeShortStripMenuItem.Tag = "panels.positions.buttons.closeShort";

                AddMenuItem(closeForInstrumentStripMenuItem);
                closeForInstrumentStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.closeForInstrument");
                closeForInstrumentStripMenuItem.Tag = "panels.positions.buttons.closeForInstrument";

                AddMenuItem(closeSelectedStripMenuItem);
                closeSelectedStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.closeSelected");
                closeSelectedStripMenuItem.Tag = "panels.positions.buttons.closeSelected";
                closeSelectedStripMenuItem.Checked = true;

                AddMenuItem(reverseForInstrumentStripMenuItem);
                reverseForInstrumentStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseForInstrument");
                reverseForInstrumentStripMenuItem.Tag = "panels.positions.buttons.reverseForInstrument";

                AddMenuItem(reverseSelectedStripMenuItem);
                reverseSelectedStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseSelected");
                reverseSelectedStripMenuItem.Tag = "panels.positions.buttons.reverseSelected";
                reverseSelectedStripMenuItem.Checked = true;

                AddMenuItem(clxForInstrumentStripMenuItem);
                clxForInstrumentStripMenuItem.Text = Charting.Localization2.Translate("panels.positions.buttons.clxForInstrument");
                clxForInstrumentStripMenuItem.Tag = "panels.positions.buttons.clxForInstrument";
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Creates the thirteen hot buttons in vertScrollbar in display order. Each gets text from
        /// its translation key, a tooltip from that key plus .tooltip, and a Click handler. Nothing
        /// happens when tableLayoutPanel is null, even though the buttons are placed in
        /// vertScrollbar.
        /// </summary>
        private void BuildButtons()
        {
            if (tableLayoutPanel != null)
            {
                ConfigureButton(breakevenSelectedToolStripButton);
                breakevenSelectedToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.breakeven");
                breakevenSelectedToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.breakeven.tooltip");
                // Handlers are attached with +=, so this method must run only once per panel. A
                // second run would attach each handler again, and one click would then start the
                // action twice.
                breakevenSelectedToolStripButton.Click += new EventHandler(OnBreakevenClick);
                breakevenSelectedToolStripButton.AutoSize = true;

                ConfigureButton(closeAllToolStripButton);
                closeAllToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closeAll");
                closeAllToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeAll.tooltip");
                closeAllToolStripButton.Click += new EventHandler(OnCloseAllClick);
                closeAllToolStripButton.AutoSize = true;

                ConfigureButton(clxAllToolStripButton);
                clxAllToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.clxAll");
                clxAllToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.clxAll.tooltip");
                clxAllToolStripButton.Click += new EventHandler(OnClxAllClick);
                clxAllToolStripButton.AutoSize = true;

                ConfigureButton(reverseAllToolStripButton);
                reverseAllToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseAll");
                reverseAllToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.reverseAll.tooltip");
                reverseAllToolStripButton.Click += new EventHandler(ReverseAllPositionsClick);
                reverseAllToolStripButton.AutoSize = true;

                ConfigureButton(closeNegativeToolStripButton);
                closeNegativeToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closeNegative");
                closeNegativeToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeNegative.tooltip");
                closeNegativeToolStripButton.Click += new EventHandler(OnCloseNegativeClick);
                closeNegativeToolStripButton.AutoSize = true;

                ConfigureButton(closePositiveToolStripButton);
                closePositiveToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closePositive");
                closePositiveToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closePositive.tooltip");
                closePositiveToolStripButton.Click += new EventHandler(OnClosePositiveClick);
                closePositiveToolStripButton.AutoSize = true;

                ConfigureButton(closeLongToolStripButton);
                closeLongToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closeLong");
                closeLongToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeLong.tooltip");
                closeLongToolStripButton.Click += new EventHandler(OnCloseLongClick);
                closeLongToolStripButton.AutoSize = true;

                ConfigureButton(closeShortToolStripButton);
                closeShortToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closeShort");
                closeShortToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeShort.tooltip");
                closeShortToolStripButton.Click += new EventHandler(OnCloseShortClick);
                closeShortToolStripButton.AutoSize = true;

                ConfigureButton(closeForInstrumentToolStripButton);
                closeForInstrumentToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closeForInstrument");
                closeForInstrumentToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeForInstrument.tooltip");
                closeForInstrumentToolStripButton.Click += new EventHandler(OnCloseForInstrumentClick);
                closeForInstrumentToolStripButton.AutoSize = true;

                ConfigureButton(closeSelectedToolStripButton);
                closeSelectedToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closeSelected");
                closeSelectedToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeSelected.tooltip");
                closeSelectedToolStripButton.Click += new EventHandler(OnCloseSelectedClick);
                closeSelectedToolStripButton.AutoSize = true;

                ConfigureButton(reverseForInstrumentToolStripButton);
                reverseForInstrumentToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseForInstrument");
                reverseForInstrumentToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.reverseForInstrument.tooltip");
                reverseForInstrumentToolStripButton.Click += new EventHandler(ReverseBySymbolItemClick);
                reverseForInstrumentToolStripButton.AutoSize = true;

                ConfigureButton(reverseSelectedToolStripButton);
                reverseSelectedToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseSelected");
                reverseSelectedToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.reverseSelected.tooltip");
                reverseSelectedToolStripButton.Click += new EventHandler(ReversePositionItemClick);
                reverseSelectedToolStripButton.AutoSize = true;

                ConfigureButton(clxForInstrumentToolStripButton);
                clxForInstrumentToolStripButton.Text = Charting.Localization2.Translate("panels.positions.buttons.clxForInstrument");
                clxForInstrumentToolStripButton.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.clxForInstrument.tooltip");
                clxForInstrumentToolStripButton.Click += new EventHandler(OnClxForInstrumentClick);
                clxForInstrumentToolStripButton.AutoSize = true;

                // The help label is added after all buttons, with their width bounds and a height
                // of 21, and starts hidden. RefreshCommandButtons skips it by reference when it
                // looks for visible controls.
                vertScrollbar.Controls.Add(labelForHelp);
                labelForHelp.Size = new System.Drawing.Size(300, 21);
                labelForHelp.Name = "helpLabel";
                labelForHelp.MaximumSize = new System.Drawing.Size(360, 21);
                labelForHelp.MinimumSize = new System.Drawing.Size(98, 21);
                labelForHelp.Location = new System.Drawing.Point(2, 0);
                labelForHelp.Padding = new Padding(4, 0, 8, 0);
                labelForHelp.Margin = new Padding(0, 2, 4, 2);
                labelForHelp.Visible = false;
            }
        }
        private void OnClxForInstrumentClick(object sender, EventArgs e)
        {
            // Clx for instrument is the instrument close with needCancelOrders set to true.
            CloseInstrumentPositions(true);
        }
        private void OnCloseAllClick(object sender, EventArgs e)
        {
            // Close All and Clx All differ only in the fourth argument, false here and true in
            // OnClxAllClick. It is the same slot that CloseInstrumentPositions fills with
            // needCancelOrders. The selected and pending-close lists are read at click time.
            ClosePositionsByMode(PositionCloseAction.CLOSE_ALL, null, null, false, GetSelectedPositions(), GetPendingClosePositions(), PlacedFrom.POSITIONS_PANEL_HOT_BTN, null);
        }
        private void OnClxAllClick(object sender, EventArgs e)
        {
            ClosePositionsByMode(PositionCloseAction.CLOSE_ALL, null, null, true, GetSelectedPositions(), GetPendingClosePositions(), PlacedFrom.POSITIONS_PANEL_HOT_BTN, null);

        }
        private void OnCloseForInstrumentClick(object sender, EventArgs e)
        {
            CloseInstrumentPositions(false);
        }
        /// <summary>
        /// Collects the position id of every row in PositionStore.Rows, not only the selected rows,
        /// and closes them by id; with no rows it does nothing. It is the only handler here that
        /// passes application as the last argument. Each row item must be a PositionRow, because a
        /// different item gives null from the as-cast and the dereference then throws.
        /// </summary>
        private void OnCloseSelectedClick(object sender, EventArgs e)
        {
            if (PositionStore != null)
            {
                ArrayList list = new ArrayList(PositionStore.Rows.ConvertAll(r => r.Item));
                if (list.Count > 0)
                {
                    List<string> positionIds = new List<string>();
                    for (int i = 0; i < list.Count; i++)
                    {
                        positionIds.Add((list[i] as PositionRow).Position.GetPositionId());
                    }
                    ClosePositionsByMode(PositionCloseAction.CLOSE_BY_IDS, null, positionIds, false, GetSelectedPositions(), GetPendingClosePositions(), PlacedFrom.POSITIONS_PANEL_HOT_BTN, application);
                }
            }
        }
        private void OnCloseNegativeClick(object sender, EventArgs e)
        {
            // Close Negative and Close Positive send CLOSE_LOSS and CLOSE_PROFIT. The hasNegative
            // and hasPositive flags that enable them come from the sign of each pending position's
            // open value.
            ClosePositionsByMode(PositionCloseAction.CLOSE_LOSS, null, null, false, GetSelectedPositions(), GetPendingClosePositions(), PlacedFrom.POSITIONS_PANEL_HOT_BTN, null);
        }
        private void OnClosePositiveClick(object sender, EventArgs e)
        {
            ClosePositionsByMode(PositionCloseAction.CLOSE_PROFIT, null, null, false, GetSelectedPositions(), GetPendingClosePositions(), PlacedFrom.POSITIONS_PANEL_HOT_BTN, null);
        }
       
        private void OnCloseLongClick(object sender, EventArgs e)
        {
            // Close Long and Close Short send CLOSE_LONG and CLOSE_SHORT, while their Enabled
            // state comes from hasBE and hasTSL.
            ClosePositionsByMode(PositionCloseAction.CLOSE_LONG, null, null, false, GetSelectedPositions(), GetPendingClosePositions(), PlacedFrom.POSITIONS_PANEL_HOT_BTN, null);
        }
        private void OnCloseShortClick(object sender, EventArgs e)
        {
            ClosePositionsByMode(PositionCloseAction.CLOSE_SHORT, null, null, false, GetSelectedPositions(), GetPendingClosePositions(), PlacedFrom.POSITIONS_PANEL_HOT_BTN, null);
        }
        /// <summary>
        /// Closes by the instrument of the first table row with CLOSE_SELECTED. That is the same
        /// row whose instrument name RefreshCommandButtons appends to the button labels. With no
        /// rows, or a first item that is not a PositionRow, it does nothing; needCancelOrders is
        /// passed on unchanged as the fourth argument.
        /// </summary>
        private void CloseInstrumentPositions(bool needCancelOrders)
        {
            if (PositionStore != null)
            {
                ArrayList list = new ArrayList(PositionStore.Rows.ConvertAll(r => r.Item));
                if (list.Count > 0 && list[0] is PositionRow)
                {
                    ClosePositionsByMode(PositionCloseAction.CLOSE_SELECTED, (list[0] as PositionRow).Position.GetInstrument(), null, needCancelOrders, GetSelectedPositions(), GetPendingClosePositions(), PlacedFrom.POSITIONS_PANEL_HOT_BTN, null);
                }
            }
        }
    }
}
