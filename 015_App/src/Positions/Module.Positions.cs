/*
 * Refreshes the positions panel's context menu just before it opens. The selected rows come from
 * PositionStore and the matching position objects from GetSelectedPositions. Each menu item's
 * permission comes from TradeHistory.TradeAllowance or from session function flags, and
 * MenuHelper.setEnableButton applies that access result to the item. The work splits into two
 * paths, one for a non-empty selection and one for an empty selection, and then a shared tail sets
 * the items that do not depend on the selection. Items set early, such as the top-level Reverse
 * and Close entries, may be overwritten later in the same call, so the order of steps decides the
 * final state.
 */
namespace Positions
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Data;
    using System.Security.Cryptography.X509Certificates;
    using System.Linq;

    using Accounts;
    using App.MutualClosing;
    using App.Panels;
    using Controls2;
    using Core2;
    using FeatureToggles = global::FeatureToggles;
    using Instruments2;
    using Resources;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.cache.Positions;
    using com.TalnoNor.Trading.util;
    using Keys = System.Windows.Forms.Keys;
    using PositionRow = Accounts.PositionRow;
    using TradeItem = OrderTypes.PositionBase;

    [ScreenName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Runs the base popup preparation and UpdateButtonStates first, then recomputes every menu
        /// item from the current selection and permissions. Each call rebuilds state, including the
        /// group submenu, so no earlier popup state has to be cleared by the caller.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();

            // Two views of the same selection. selectedRows holds grid rows, which are cast to
            // PositionRow and used for counts, texts and group ids. menuList holds position
            // objects and feeds the TradeAllowance checks.
            var selectedRows = PositionStore.SelectedRows;
            var menuList = GetSelectedPositions();
            
            // Items looked up by id can come back null, which is why most of the blocks below test
            // for null before they touch an item.
            var menuCommandMutual = GetMenuCommandById("panel.positions.menu.Mutual");

            ToolStripMenuItem closeSelectedItem = menuItemCloseSelected;
            ToolStripMenuItem closeByOeItem = menuItemCloseByOe;
            ToolStripMenuItem reverseSelectedItem = menuItemReverseSelected;
            
            ToolStripMenuItem menuItemEdit = GetMenuCommandById("panel.positions.menu.Modify");
            ToolStripMenuItem menuItemRollbackSLTP = GetMenuCommandById("panel.positions.menu.Rollback");
            ToolStripMenuItem menuItemCreateSl = GetMenuCommandById("panel.positions.menu.Set_SL");
            ToolStripMenuItem menuItemRemoveSl = GetMenuCommandById("panel.positions.menu.Remove_SL");
            ToolStripMenuItem menuItemCreateTp = GetMenuCommandById("panel.positions.menu.Set_TP");
            ToolStripMenuItem menuItemRemoveTp = GetMenuCommandById("panel.positions.menu.Remove_TP");
            ToolStripMenuItem menuItemCloseAll = GetMenuCommandById("panel.positions.menu.Close.CloseAll");
            ToolStripMenuItem menuItemReverseAll = GetMenuCommandById("panel.positions.menu.reverse.reverseAll");

            // This stays null on the selection path except for the symbol-reverse check. On the
            // empty path it becomes the single "No positions selected" result shared by most
            // items.
            TradeHistory.TradeAccessResult responseReason = null;
            UpdateButtonStates();

            // When FIFO is on, bulk close items are hidden: close-selected shows only for a single
            // row, and close-all, close-by-symbol and close-for-account are hidden.
            bool fifoMode = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_FIFO_POSITIONS");

            // The breakeven item is shown only when this function is not allowed (see the tail of
            // the method).
            var protectiveOrdersIsAllowed = global::Charting.UserSession.Current.IsFunctionAllowed("PROTECTIVE_ORDERS");
            
            TradeHistory.TradeAccessResult fIsAllowed;

            // fIsAllowed gates the top-level Reverse and Close items and is the starting value of
            // the reverse check further down. Read-only mode always blocks it. Otherwise it is
            // allowed exactly when GetPendingClosePositions returns at least one position.
            if (Utils.IsReadOnlyMode)
            {
                fIsAllowed = TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.NoResult);
            }
            else
            {
                fIsAllowed = GetPendingClosePositions().Count == 0 ? 
				TradeHistory.TradeAccessResult.Create(Charting.Localization2.Translate("IsAllowedResponceReason.NoPositionsSelected")) : TradeHistory.TradeAccessResult.CreateAllowed();
            }

            // These two settings are provisional. On the selection path menuItemReverse is set
            // again from isAllowedSelectedReverse. On the empty path both are replaced only when
            // the general trading check fails.
            MenuHelper.setEnableButton(menuItemReverse, fIsAllowed, null);
            MenuHelper.setEnableButton(menuItemClose, fIsAllowed, null);

            // The optional selection items only need at least one selected row. No trading
            // permission is checked for them.
            var isAllowedSelectRowsResult = PositionStore.SelectedRows.Count > 0 ? TradeHistory.TradeAccessResult.CreateAllowed() : TradeHistory.TradeAccessResult.Create(Charting.Localization2.Translate("IsAllowedResponceReason.NoPositionsSelected"));

            if (menuItemSelection1 != null)
            {
                MenuHelper.setEnableButton(menuItemSelection1, isAllowedSelectRowsResult, null);
            }

            if (menuItemSelection2 != null)
            {
                MenuHelper.setEnableButton(menuItemSelection2, isAllowedSelectRowsResult, null);
            }

            if (menuItemSelection3 != null)
            {
                MenuHelper.setEnableButton(menuItemSelection3, isAllowedSelectRowsResult, null);
            }

            if (menuItemSelection4 != null)
            {
                MenuHelper.setEnableButton(menuItemSelection4, isAllowedSelectRowsResult, null);
            }

            if (menuItemBreakeven != null)
            {
                string breakevenReason;
                // Breakeven requires a valid single selection. On failure, the reason string
                // filled by TryValidateSingleSelection becomes the blocked result.
                var isSingleSelection = TryValidateSingleSelection(out breakevenReason, true);
                MenuHelper.setEnableButton(menuItemBreakeven, isSingleSelection ? TradeHistory.TradeAccessResult.CreateAllowed() : TradeHistory.TradeAccessResult.Create(breakevenReason), null);
            }

            if (selectedRows.Count >= 1)
            {
                // The first selected row stands in for the whole selection wherever one instrument
                // or account is needed. For example, with EURUSD and GBPUSD selected in that
                // order, the close-by-OE text, the symbol checks and the reverse title all use the
                // EURUSD position.
                var point = (PositionRow)selectedRows[0];
                // This is only a first value. When reversing is allowed, setEnableButton below
                // replaces it with the CanReversePositions result.
                reverseSelectedItem.Enabled = !Utils.IsReadOnlyMode;

                // Computed once over all selected positions. It is reused both for close-selected
                // and for the mutual close condition.
                var closeCheck = TradeHistory.TradeAllowance.CanClosePositions(menuList.ToArray(), true);
                if (closeSelectedItem != null)
                {
                    closeSelectedItem.Text = BuildCloseMenuText(selectedRows.Count, fifoMode, point);
                    // Example: with FIFO on, 2 selected rows hide the item and 1 row shows it.
                    // With FIFO off it is always visible.
                    closeSelectedItem.Visible = selectedRows.Count == 1 || !fifoMode;
                    MenuHelper.setEnableButton(closeSelectedItem, closeCheck);
                }

                if (closeByOeItem != null)
                {
                    var closeViaOeToolTip = Charting.Localization2.Translate("panel.positions.ClosingViaOE.Tooltip");
                    closeByOeItem.Text = BuildCloseByOeText(point);
                    closeByOeItem.Visible = !Localizer.IsHidden("panel.positions.menu.CloseByOE");
                    // Close via OE is checked against the first selected position only, and the
                    // translated tooltip text is passed along with the result.
                    MenuHelper.setEnableButton(closeByOeItem, TradeHistory.TradeAllowance.CanCloseByOe(point.Position, default(CheckContext), false), closeViaOeToolTip);
                }

                if (menuItemCloseAllBySymbol != null)
                {
                    // The check runs in two stages. The general trading check runs only if
                    // instrument access passes, and it then replaces the result. The item
                    // therefore shows the first check that fails.
                    var closeAllBySymbolResponce = TradeHistory.TradeAllowance.CheckInstrumentAccess(point.Position.Instrument, null);
                    if (closeAllBySymbolResponce.IsAllowed)
                    {
                        closeAllBySymbolResponce = TradeHistory.TradeAllowance.CheckGeneralTrading(true, true);
                    }
                    menuItemCloseAllBySymbol.Text = Charting.Localization2.Translate("panel.positions.menu.Close.CloseAllBySymbol");
                    MenuHelper.setEnableButton(menuItemCloseAllBySymbol, closeAllBySymbolResponce, null);
                    menuItemCloseAllBySymbol.Visible = !fifoMode && !Localizer.IsHidden("panel.positions.menu.Close.CloseAllBySymbol");
                }

                if (menuItemCloseAllForAccount != null)
                {
                    menuItemCloseAllForAccount.Text = Charting.Localization2.Translate("panel.positions.menu.Close.CloseAllForAccount");
                    MenuHelper.setEnableButton(menuItemCloseAllForAccount, TradeHistory.TradeAllowance.CheckGeneralTrading(true, true), null);
                    menuItemCloseAllForAccount.Visible = !fifoMode && !Localizer.IsHidden("panel.positions.menu.Close.CloseAllForAccount");
                }

                // The modify permission for the whole selection. It also drives the close options
                // item and the send-reverse-orders item below.
                var isAllowedEdit = TradeHistory.TradeAllowance.CanModify(menuList.ToArray());

                if (menuItemEdit != null)
                {
                    MenuHelper.setEnableButton(menuItemEdit, ValidateSelection());
                }

                // Each flag becomes true if any selected position, not null and with an option
                // exercise status other than Cancelled, has a stop-loss or take-profit order with
                // quantity above zero that passes CheckOrderModify. Example: if one of two
                // positions has a modifiable SL of quantity 1, isAllowedSLOrders is true.
                var isAllowedSLOrders = false;
                var isAllowedTPOrders = false;
                for (var i = 0; i < menuList.Count; i++)
                {
                    var x = menuList[i];

                    if (x != null && x.OptionExerciseStatus != OptionExerciseStatus.Cancelled)
                    {
                        if (x.GetStopLossOrder() != null && x.GetStopLossOrder().GetQuantity() > 0.0 && TradeHistory.TradeAllowance.CheckOrderModify(x.GetStopLossOrder()).IsAllowed)
                        {
                            isAllowedSLOrders = true;
                        }

                        if (x.GetTakeProfitOrder() != null && x.GetTakeProfitOrder().GetQuantity() > 0.0 && TradeHistory.TradeAllowance.CheckOrderModify(x.GetTakeProfitOrder()).IsAllowed)
                        {
                            isAllowedTPOrders = true;
                        }
                    }
                }

                if (menuItemCloseOptions != null)
                {
                    closeMenuAllowed = isAllowedEdit.IsBlocked;
                    // A modifiable SL or TP order enables close options directly, regardless of
                    // isAllowedEdit. Otherwise the item follows the modify permission.
                    if (isAllowedSLOrders || isAllowedTPOrders)
                    {
                        menuItemCloseOptions.Enabled = true;
                    }
                    else
                    {
                        MenuHelper.setEnableButton(menuItemCloseOptions, isAllowedEdit);
                    }
                    // This runs after the enable decision. A multi-position selection therefore
                    // ends disabled even if the previous step enabled it. Example: 2 positions
                    // with modifiable SLs are first enabled, then blocked with
                    // NotOnlyOnePositionSelected.
                    if (menuItemCloseOptions.Enabled && menuList.Count > 1)
                    {
                        MenuHelper.setEnableButton(menuItemCloseOptions, TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.NotOnlyOnePositionSelected), null);
                    }
                    // The submenu is built lazily by BuildCloseMenu only when the item is enabled
                    // and still empty. It is emptied whenever the item is disabled, so a later
                    // enabled popup rebuilds it.
                    if (menuItemCloseOptions.DropDownItems != null)
                    {
                        if (menuItemCloseOptions.Enabled && menuItemCloseOptions.DropDownItems.Count == 0)
                        {
                            BuildCloseMenu(null, null);
                        }
                        if (!menuItemCloseOptions.Enabled)
                        {
                            menuItemCloseOptions.DropDownItems.Clear();
                        }
                    }
                }

                // Starts from fIsAllowed. If that is allowed but no selected position passes
                // CanReverse, the first position's CanReverse result replaces it, so its reason is
                // shown. If at least one position passes, the allowed result stays.
                var isAllowedSelectedReverse = fIsAllowed;
                if (fIsAllowed.IsAllowed)
                {
                    if (!menuList.Any(p => TradeHistory.TradeAllowance.CanReverse(p, false, false).IsAllowed))
                    {
                        isAllowedSelectedReverse = TradeHistory.TradeAllowance.CanReverse(menuList.First(), false, false);
                    }
                }

                MenuHelper.setEnableButton(menuItemReverse, isAllowedSelectedReverse, null);

                // When reversing is not allowed, the reverse sub-items below are not touched and
                // keep whatever state they had before.
                if (isAllowedSelectedReverse.IsAllowed)
                {
                    if (reverseSelectedItem != null)
                    {
                        // The account suffix is added only for multi-account sessions.
                        // Single-account sessions get an empty string.
                        var title = global::Charting.UserSession.Current.IsSingleAccount ? string.Empty : $" {Charting.Localization2.Translate("panel.positions.menu.InAccount")} {point.Position.GetAccount()}";
                        MenuHelper.setEnableButton(reverseSelectedItem, TradeHistory.TradeAllowance.CanReversePositions(menuList.ToArray(), false));

                        // One row shows the symbol name plus the optional account suffix. Several
                        // rows show the selected-positions label with the count, for example
                        // "[3]".
                        if (selectedRows.Count == 1)
                        {
                            reverseSelectedItem.Text = $"{Charting.Localization2.Translate("panel.positions.menu.reverse")} {point.Position.GetSymbolName()}{title}";
                        }
                        else
                        {
                            reverseSelectedItem.Text = $"{Charting.Localization2.Translate("panel.positions.menu.reverseSelected")} {Charting.Localization2.Translate("panel.positions.menu.SelectedPositions")} [{selectedRows.Count}]";
                        }
                        reverseSelectedItem.Visible = !Localizer.IsHidden("panel.positions.menu.reverse");
                    }
                    if (menuItemReverseAllBySymbol != null)
                    {
                        menuItemReverseAllBySymbol.Text = Charting.Localization2.Translate("panel.positions.menu.reverse.reverseAllBySymbol");
                        if (isAllowedSelectedReverse.IsAllowed)
                        {
                            // The symbol reverse item reuses the instrument access check of the
                            // first selected position and stores it in responseReason.
                            responseReason = TradeHistory.TradeAllowance.CheckInstrumentAccess(point.Position.Instrument, null);
                            MenuHelper.setEnableButton(menuItemReverseAllBySymbol, responseReason, null);
                        }
                        else
                        {
                            MenuHelper.setEnableButton(menuItemReverseAllBySymbol, isAllowedSelectedReverse, null);
                        }

                        menuItemReverseAllBySymbol.Visible = !Localizer.IsHidden("panel.positions.menu.reverse.reverseAllBySymbol");
                    }

                    if (menuItemReverseAllForAccount != null)
                    {
                        menuItemReverseAllForAccount.Text = Charting.Localization2.Translate("panel.positions.menu.reverse.reverseAllForAccount");
                        var visibleCount = 0;

                        // Unlike the selection-based checks, this one runs on the currently
                        // visible rows. GetVisibleRows fills visibleCount by reference, and the
                        // rows are cast to Position2 before CanReversePositions runs with its flag
                        // set to true.
                        MenuHelper.setEnableButton(menuItemReverseAllForAccount, TradeHistory.TradeAllowance.CanReversePositions(GetVisibleRows(ref visibleCount).Cast<OrderTypes.Position2>().ToList().ToArray(), true));
                        menuItemReverseAllForAccount.Visible = !Localizer.IsHidden("panel.positions.menu.reverse.reverseAllForAccount");
                    }
                }

                if (menuItemCreateIceBergTakeOrders != null)
                {
                    // The iceberg item needs no check beyond having at least one selected row.
                    menuItemCreateIceBergTakeOrders.Enabled = true;
                }

                if (menuCommandMutual != null)
                {
                    // All three conditions must hold: MutualClosingForm accepts the selected rows,
                    // FUNCTION_MUTUAL_CLOSE is allowed with no specific account, and
                    // closeCheck.IsBlocked is true.
                    menuCommandMutual.Enabled = MutualClosingForm.CanMutuallyClose(selectedRows) && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_MUTUAL_CLOSE", (Account)null) && closeCheck.IsBlocked;
                }
                // Collects the distinct group ids of the selected positions. A position without a
                // group id sets hasMamPositions instead. Example: rows with groups 5, 5 and 7 plus
                // one row without a group give listGroupBy [5, 7] and hasMamPositions true.
                var listGroupBy = new List<long>();
                var hasMamPositions = false;

                for (var i = 0; i < selectedRows.Count; i++)
                {
                    var info = (PositionRow)selectedRows[i];

                    if (info.Position != null)
                    {
                        if (info.Position.HasGroupId())
                        {
                            if (!listGroupBy.Contains(info.Position.GetGroupId()))
                            {
                                listGroupBy.Add(info.Position.GetGroupId());
                            }
                        }
                        else
                        {
                            hasMamPositions = true;
                        }
                    }
                }
                if (menuItemCloseAllForGroup != null)
                {
                    if (point != null && point.Position != null)
                    {
                        // closePositionsEnable is the inverse of FUNCTION_CLOSE_POSITIONS_DISABLE.
                        // It is applied only to the visibility of the generated multi-group
                        // submenu entries.
                        var closePositionsEnable = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", (Account)null);
                        // The dropdown is cleared on every popup, so submenu entries from earlier
                        // popups do not pile up.
                        menuItemCloseAllForGroup.DropDownItems.Clear();
                        // With exactly one group, the item acts directly and its Tag holds that
                        // group id. With no groups, the item is reset to its plain text, with no
                        // Tag, and disabled.
                        if (listGroupBy.Count == 1)
                        {
                            menuItemCloseAllForGroup.Text = $"{Charting.Localization2.Translate("panel.positions.menu.Close.CloseAllForGroup")} [{listGroupBy[0]}]";
                            menuItemCloseAllForGroup.Tag = listGroupBy[0].ToString();
                            if (hasMamPositions)
                            {
                                MenuHelper.setEnableButton(menuItemCloseAllForGroup, TradeHistory.TradeAccessResult.Create("Include MAM positions"), null);
                            }
                            else
                            {
                                menuItemCloseAllForGroup.Enabled = true;
                            }
                        }
                        else if (listGroupBy.Count > 1)
                        {
                            // With several groups, the parent carries no Tag. Each group gets its
                            // own entry, plus an "All" entry, and every entry is wired to
                            // OnCloseGroupMenuClicked with its group id(s) in Tag.
                            menuItemCloseAllForGroup.Text = Charting.Localization2.Translate("panel.positions.menu.Close.CloseAllForGroup");
                            menuItemCloseAllForGroup.Tag = null;
                            var allGroups = "";
                            for (var i = 0; i < listGroupBy.Count; i++)
                            {
                                var groupMenu = new ToolStripMenuItem($"[{listGroupBy[i]}]");
                                groupMenu.Click += OnCloseGroupMenuClicked;
                                groupMenu.Tag = listGroupBy[i].ToString();
                                menuItemCloseAllForGroup.DropDownItems.Add(groupMenu);
                                groupMenu.Visible = closePositionsEnable;
                                // Builds a comma list with a trailing comma. Groups 5 and 7 give
                                // "5,7," as the Tag of the "All" entry.
                                allGroups += $"{listGroupBy[i]},";
                            }
                            var groupAll = new ToolStripMenuItem("All");
                            groupAll.Click += OnCloseGroupMenuClicked;
                            groupAll.Tag = allGroups;
                            menuItemCloseAllForGroup.DropDownItems.Add(groupAll);
                            groupAll.Visible = closePositionsEnable;
                            menuItemCloseAllForGroup.Enabled = true;
                        }
                        else
                        {
                            menuItemCloseAllForGroup.Text = Charting.Localization2.Translate("panel.positions.menu.Close.CloseAllForGroup");
                            menuItemCloseAllForGroup.Tag = null;
                            menuItemCloseAllForGroup.Enabled = false;
                        }
                    }
                    else
                    {
                        // Without a representative position, only the submenu is cleared. The
                        // parent's text, Tag and enabled state stay as they were.
                        menuItemCloseAllForGroup.DropDownItems.Clear();
                    }
                }

                if (menuItemSendReverseOrders != null)
                {
                    // The first assignment is a baseline. Then the checks run in priority order:
                    // positions without a group id block the item first, then a group count other
                    // than one, then the modify result. When isAllowedEdit.IsBlocked is true, the
                    // item is enabled directly.
                    menuItemSendReverseOrders.Enabled = listGroupBy.Count == 1 && !hasMamPositions;
                    if (hasMamPositions)
                    {
                        MenuHelper.setEnableButton(menuItemSendReverseOrders, TradeHistory.TradeAccessResult.Create("Include MAM positions"), null);
                    }
                    else if (listGroupBy.Count != 1)
                    {
                        MenuHelper.setEnableButton(menuItemSendReverseOrders, TradeHistory.TradeAccessResult.Create("Not only one group selected"), null);
                    }
                    else if (!isAllowedEdit.IsBlocked)
                    {
                        MenuHelper.setEnableButton(menuItemSendReverseOrders, isAllowedEdit);
                    }
                    else
                    {
                        menuItemSendReverseOrders.Enabled = true;
                    }
                }

                // The trailing stop items are evaluated only when Available and need exactly one
                // selected position. The custom-SL variant passes true as the second argument to
                // CanRunTrailingStop.
                if (menuItemRunTrailingStop.Available)
                {
                    var trailingStopCreateResponce = menuList.Count == 1 ? TradeHistory.TradeAllowance.CanRunTrailingStop(menuList[0], false) : TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.NotOnlyOnePositionSelected);
                    MenuHelper.setEnableButton(menuItemRunTrailingStop, trailingStopCreateResponce, null);
                }
                if (menuItemRunTrailingStopCustomSl.Available)
                {
                    var trailingStopCreateResponceCustomSl = menuList.Count == 1 ? TradeHistory.TradeAllowance.CanRunTrailingStop(menuList[0], true) : TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.NotOnlyOnePositionSelected);
                    MenuHelper.setEnableButton(menuItemRunTrailingStopCustomSl, trailingStopCreateResponceCustomSl, null);
                }
            }
            else
            {
                // Empty selection: one shared blocked result is applied to the selection-dependent
                // items. Close and Reverse keep their earlier fIsAllowed state unless the general
                // trading check fails.
                responseReason = TradeHistory.TradeAccessResult.Create("No positions selected");
                if (menuItemClose != null && !TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed)
                {
                    MenuHelper.setEnableButton(menuItemClose, responseReason, null);
                }

                if (menuItemCloseAllBySymbol != null)
                {
                    menuItemCloseAllBySymbol.Text = Charting.Localization2.Translate("panel.positions.menu.Close.CloseAllBySymbol");
                    MenuHelper.setEnableButton(menuItemCloseAllBySymbol, responseReason, null);
                    menuItemCloseAllBySymbol.Visible = !Localizer.IsHidden("panel.positions.menu.Close.CloseAllBySymbol");
                }

                if (menuItemCloseAllForAccount != null)
                {
                    menuItemCloseAllForAccount.Text = Charting.Localization2.Translate("panel.positions.menu.Close.CloseAllForAccount");
                    MenuHelper.setEnableButton(menuItemCloseAllForAccount, responseReason, null);
                    menuItemCloseAllForAccount.Visible = !Localizer.IsHidden("panel.positions.menu.Close.CloseAllForAccount");
                }

                if (menuItemReverse != null && !TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed)
                {
                    MenuHelper.setEnableButton(menuItemReverse, responseReason, null);
                }

                if (reverseSelectedItem != null)
                {
                    reverseSelectedItem.Text = Charting.Localization2.Translate("panel.positions.menu.reverseSelected");
                    MenuHelper.setEnableButton(reverseSelectedItem, responseReason, null);
                    reverseSelectedItem.Visible = !Localizer.IsHidden("panel.positions.menu.reverseSelected");
                }

                if (menuItemReverseAllBySymbol != null)
                {
                    menuItemReverseAllBySymbol.Text = Charting.Localization2.Translate("panel.positions.menu.reverse.reverseAllBySymbol");
                    MenuHelper.setEnableButton(menuItemReverseAllBySymbol, responseReason, null);
                    menuItemReverseAllBySymbol.Visible = !Localizer.IsHidden("panel.positions.menu.reverse.reverseAllBySymbol");
                }

                if (menuItemReverseAllForAccount != null)
                {
                    menuItemReverseAllForAccount.Text = Charting.Localization2.Translate("panel.positions.menu.reverse.reverseAllForAccount");
                    MenuHelper.setEnableButton(menuItemReverseAllForAccount, responseReason, null);
                    menuItemReverseAllForAccount.Visible = !Localizer.IsHidden("panel.positions.menu.reverse.reverseAllForAccount");
                }

                if (menuCommandMutual != null)
                {
                    MenuHelper.setEnableButton(menuCommandMutual, responseReason, null);
                }

                if (closeSelectedItem != null)
                {
                    // Close-selected is hidden rather than disabled when nothing is selected.
                    closeSelectedItem.Visible = false;
                }

                if (menuItemEdit != null)
                {
                    MenuHelper.setEnableButton(menuItemEdit, responseReason, null);
                }

                if (menuItemCloseOptions != null)
                {
                    MenuHelper.setEnableButton(menuItemCloseOptions, responseReason, null);
                    // The close options submenu is emptied so that the next enabled popup rebuilds
                    // it through BuildCloseMenu.
                    menuItemCloseOptions.DropDownItems.Clear();
                }

                if (menuItemRollbackSLTP != null)
                {
                    MenuHelper.setEnableButton(menuItemRollbackSLTP, responseReason, null);
                }

                if (menuItemCreateSl != null)
                {
                    MenuHelper.setEnableButton(menuItemCreateSl, responseReason, null);
                }

                if (menuItemRemoveSl != null)
                {
                    MenuHelper.setEnableButton(menuItemRemoveSl, responseReason, null);
                }

                if (menuItemCreateTp != null)
                {
                    MenuHelper.setEnableButton(menuItemCreateTp, responseReason, null);
                }

                if (menuItemRemoveTp != null)
                {
                    MenuHelper.setEnableButton(menuItemRemoveTp, responseReason, null);
                }
            }

            // From here on, items are set the same way whether or not anything is selected.
            if (menuItemCloseAll != null)
            {
                MenuHelper.setEnableButton(menuItemCloseAll, TradeHistory.TradeAllowance.CheckGeneralTrading(true, true), null);
                menuItemCloseAll.Visible = !fifoMode && !Localizer.IsHidden("panel.positions.menu.Close.CloseAll");
            }

            if (menuItemBreakeven != null)
            {
                menuItemBreakeven.Visible = !protectiveOrdersIsAllowed && !Localizer.IsHidden("panel.positions.menu.Breakeven");
            }

            if (menuItemReverseAll != null)
            {
                // Reverse-all checks the pending-close list, the same source that decided
                // fIsAllowed, instead of the selection.
                MenuHelper.setEnableButton(menuItemReverseAll, TradeHistory.TradeAllowance.CanReversePositions(GetPendingClosePositions().ToArray(), true));
                menuItemReverseAll.Visible = !Localizer.IsHidden("panel.positions.menu.reverse.reverseAll");
            }

            // The Close parent is shown only if at least one child is Available. Example: FIFO on
            // with 2 rows selected hides close-selected, close-by-symbol, close-for-account and
            // close-all, so the parent then depends only on the group item.
            menuItemClose.Visible = closeSelectedItem.Available || menuItemCloseAllBySymbol.Available || menuItemCloseAllForAccount.Available || menuItemCloseAllForGroup.Available || menuItemCloseAll.Available;

            // Column show/hide is enabled only when exactly one position is selected.
            menuItemShowHideColumns.Enabled = menuList.Count == 1;
        }
	}
}
