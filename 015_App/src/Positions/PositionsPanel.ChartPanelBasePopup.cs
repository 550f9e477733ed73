/*
 * Recomputes the enabled state, visibility and labels of the positions grid's context-menu
 * commands each time the popup is prepared. It reads the grid's selected rows and the matching
 * position records, then looks up menu items by command id alongside the panel's own menu fields.
 * The trading lock, feature flags and OrderValidator checks produce ActionResult or CheckResult
 * values, and MenuItemHelper.SetAllowed applies them to the items. One branch handles a non-empty
 * selection: it builds per-selection labels, leg checks and MAM group submenus. The other branch
 * disables the selection commands, and the close-all, breakeven, reverse-all and parent close-menu
 * settings are applied after either branch.
 */
namespace Positions;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AccountDetails;
using BasketPanel;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache.Positions;
using com.TalnoNor.Trading.util;
using ActionResult = Session.ActionResult;
using AppContext = Session.AppContext;
using CheckResult = Session.CheckResult;
using MenuItemHelper = Session.MenuItemHelper;
using OrderValidator = Session.OrderValidator;
using Position2 = Orders2.Position2;
using Position3 = Orders2.Position3;
using FeatureFlags = ywi.FeatureFlags;

[ScreenName("PositionsPanel")]
public partial class PositionsPanel : ChartPanelBase
{
	/// <summary>
	/// The base preparation runs first, so any state it gives these items is overwritten by the
	/// assignments below.
	/// </summary>
	public override void preparePopup()
	{
		base.preparePopup();
		// The two lists are used side by side. The row count picks the branch, and the rows are
		// cast to PositionRow. The record count drives the single-position checks.
		ArrayList selectedItems = InstrumentsGrid.SelectedItems;

		List<Position2> selectedRecords = GetPositionList2();
		// Items looked up by command id can be null, so each one is null-checked before use.
		// closeSelected and reverseSelected come from panel fields.
		ToolStripMenuItem menuMutual = GetMenuCommandById("panel.positions.menu.Mutual");
		ToolStripMenuItem closeSelected = menuCloseSelected;
		ToolStripMenuItem reverseSelected = menuReverseSelected;
		ToolStripMenuItem menuModify = GetMenuCommandById("panel.positions.menu.Modify");
		ToolStripMenuItem menuRollback = GetMenuCommandById("panel.positions.menu.Rollback");
		ToolStripMenuItem menuSetSL = GetMenuCommandById("panel.positions.menu.Set_SL");
		ToolStripMenuItem menuRemoveSL = GetMenuCommandById("panel.positions.menu.Remove_SL");
		ToolStripMenuItem menuSetTP = GetMenuCommandById("panel.positions.menu.Set_TP");
		ToolStripMenuItem menuRemoveTP = GetMenuCommandById("panel.positions.menu.Remove_TP");
		ToolStripMenuItem menuCloseAll = GetMenuCommandById("panel.positions.menu.Close.CloseAll");
		ToolStripMenuItem menuReverseAll = GetMenuCommandById("panel.positions.menu.reverse.reverseAll");
		// The branches reuse this result: the reverse-by-symbol check stores its account result
		// here, and the empty-selection branch stores the shared "No positions selected" reason.
		ActionResult responce = null;
		makemenuClosePosition();
		// Flags come from two sources: the static FeatureFlags class and the AppContext instance.
		// FIFO changes the single-close label and hides the bulk close items. Protective orders
		// hide the breakeven item.
		bool fifoEnabled = FeatureFlags.IsEnabled("FUNCTION_FIFO_POSITIONS");
		bool protectiveOrdersEnabled = AppContext.GetInstance().FeatureFlags.IsFeatureEnabled("PROTECTIVE_ORDERS");
		// The trading lock takes priority over an empty list. With the lock on and three positions
		// the result is TRADING_LOCKED; unlocked with zero filtered positions it is
		// NoPositionsSelected. The count comes from GetFilteredPositions, not from the selection.
		ActionResult isAllowedResponce = (Utils.IsTradingLocked()
			? ActionResult.NotAllowed(IsAllowedResponceReason.TRADING_LOCKED)
			: ((GetFilteredPositions().Count == 0) ? ActionResult.NotAllowed(Globals.Lang.getString("IsAllowedResponceReason.NoPositionsSelected")) : ActionResult.Ok()));
		// The reverse result set here is provisional. With rows selected it is replaced further
		// down, and with no selection it can be replaced by the shared reason.
		MenuItemHelper.SetAllowed(menuReversePosition, isAllowedResponce);
		MenuItemHelper.SetAllowed(menuClosePosition, isAllowedResponce);

		// The breakeven edit items and the group-from-SL item only require at least one selected
		// grid row.
		ActionResult breakevenAllowEditResponce = ((InstrumentsGrid.SelectedItems.Count > 0) ? ActionResult.Ok() : ActionResult.NotAllowed(Globals.Lang.getString("IsAllowedResponceReason.NoPositionsSelected")));
		if (menuSetBreakevenPS != null)
		{
			MenuItemHelper.SetAllowed(menuSetBreakevenPS, breakevenAllowEditResponce);
		}
		if (menuRemoveBreakEvePS != null)
		{
			MenuItemHelper.SetAllowed(menuRemoveBreakEvePS, breakevenAllowEditResponce);
		}
		if (menuEditBreakevenPS != null)
		{
			MenuItemHelper.SetAllowed(menuEditBreakevenPS, breakevenAllowEditResponce);
		}
		if (menuCreateGroupFromAllSL != null)
		{
			MenuItemHelper.SetAllowed(menuCreateGroupFromAllSL, breakevenAllowEditResponce);
		}
		if (menuBreakeven != null)
		{
			bool breakevenAllowed;
			string breakevenReason;
			// The reason filled in by ValidateBreakEven becomes the not-allowed text whenever
			// validation fails.
			breakevenAllowed = ValidateBreakEven(out breakevenReason, true);
			MenuItemHelper.SetAllowed(menuBreakeven, breakevenAllowed ? ActionResult.Ok() : ActionResult.NotAllowed(breakevenReason));
		}
		if (selectedItems.Count >= 1)
		{
			// The first selected row supplies the account name for the labels and the account for
			// the by-symbol checks, even when several rows are selected.
			PositionRow positionRow = (PositionRow)selectedItems[0];
			// This direct Enabled value stands unless the reverse result allows reversing, in
			// which case SetAllowed below replaces it.
			reverseSelected.Enabled = !Utils.IsTradingLocked();
			CheckResult closeCheck = OrderValidator.CanClose(selectedRecords.ToArray());
			CheckResult modifyCheck;
			bool firstLegModifiable;
			bool secondLegModifiable;
			ActionResult reverseResponce;
			List<long> list;
			bool hasNonMamPositions;
			if (closeSelected != null)
			{
				MenuItemHelper.SetAllowed(closeSelected, closeCheck);
				string text = string.Empty;
				// The suffix is empty in single-account mode; otherwise it is a space, the
				// InAccount text, a space and the first row's account name.
				string accountSuffix = (AppContext.GetInstance().FeatureFlags.IsSingleAccount() ? string.Empty : (" " + Globals.Lang.getString("panel.positions.menu.InAccount") + " " + ((Position3)positionRow.InstrumentRecord).GetAccountName()));
				if (selectedItems.Count == 1)
				{
					// In FIFO mode the label is a formatted string built from the signed quantity
					// and the instrument display name. Otherwise it is the Close text, the
					// instrument name and the account suffix.
					text = (fifoEnabled ? Globals.Lang.getString("panel.positions.menu.CloseFifo", new string[2]
					{
						((Position3)positionRow.InstrumentRecord).GetSignedQuantity().ToString(),
						((Position3)positionRow.InstrumentRecord).GetInstrument().DisplayName
					}, null) : (Globals.Lang.getString("panel.positions.menu.Close") + " " + ((Position3)positionRow.InstrumentRecord).GetInstrumentDisplayName() + accountSuffix));
				}
				else
				{
					// For example, three selected rows produce the CloseSelected text, the
					// SelectedPositions text and "[3]".
					text = Globals.Lang.getString("panel.positions.menu.CloseSelected") + " " + Globals.Lang.getString("panel.positions.menu.SelectedPositions") + " [" + selectedItems.Count + "]";
				}
				// Under FIFO the item is shown only for a single row; with FIFO on and two rows it
				// is hidden.
				closeSelected.Visible = selectedItems.Count == 1 || !fifoEnabled;
				closeSelected.Text = text;
			}
			if (menuCloseAllBySymbol != null)
			{
				// The account check runs first, and the close-all check replaces it only if the
				// account passes. A failing account therefore shows the account reason.
				ActionResult bySymbolResponce = OrderValidator.CheckAccount(((Position3)positionRow.InstrumentRecord).Account, null);
				if (bySymbolResponce.IsAllowed)
				{
					bySymbolResponce = OrderValidator.IsAllowedCloseAll(true, true);
				}
				menuCloseAllBySymbol.Text = Globals.Lang.getString("panel.positions.menu.Close.CloseAllBySymbol");
				MenuItemHelper.SetAllowed(menuCloseAllBySymbol, bySymbolResponce);
				menuCloseAllBySymbol.Visible = !fifoEnabled && !Globals.Lang.isHidden("panel.positions.menu.Close.CloseAllBySymbol");
			}
			if (menuCloseAllForAccount != null)
			{
				menuCloseAllForAccount.Text = Globals.Lang.getString("panel.positions.menu.Close.CloseAllForAccount");
				MenuItemHelper.SetAllowed(menuCloseAllForAccount, OrderValidator.IsAllowedCloseAll(true, true));
				menuCloseAllForAccount.Visible = !fifoEnabled && !Globals.Lang.isHidden("panel.positions.menu.Close.CloseAllForAccount");
			}
			// modifyCheck is computed even when menuModify is absent, because the block item and
			// the MAM group item reuse it. menuModify itself uses GetValidationResult.
			modifyCheck = OrderValidator.CanModify(selectedRecords.ToArray());
			if (menuModify != null)
			{
				MenuItemHelper.SetAllowed(menuModify, GetValidationResult());
			}

			// A leg counts as modifiable only when its position is non-null, the exercise status
			// is not the default value, the leg exists with open quantity above zero, and
			// CanModifyOrder allows it. One such leg anywhere in the selection is enough.
			firstLegModifiable = false;
			secondLegModifiable = false;
			for (int i = 0; i < selectedRecords.Count; i++)
			{
				Position2 position = selectedRecords[i];
				if (position != null && position.GetExerciseStatus() != default(OptionExerciseStatus) && position.GetFirstLeg() != null && ((Position3)position.GetFirstLeg()).GetOpenQuantity() > 0.0 && OrderValidator.CanModifyOrder(position.GetFirstLeg(), false, false, false).IsAllowed)
				{
					firstLegModifiable = true;
				}
				if (position != null && position.GetExerciseStatus() != default(OptionExerciseStatus) && position.GetSecondLeg() != null && ((Position3)position.GetSecondLeg()).GetOpenQuantity() > 0.0 && OrderValidator.CanModifyOrder(position.GetSecondLeg(), false, false, false).IsAllowed)
				{
					secondLegModifiable = true;
				}
			}
			if (menuBlockPS_long != null)
			{
				// The canModifyOrders field records the modify check, but only when
				// menuBlockPS_long exists.
				canModifyOrders = modifyCheck.IsAllowed;
				// A modifiable leg enables the item even if modifyCheck failed for the whole
				// selection.
				if (firstLegModifiable || secondLegModifiable)
				{
					menuBlockPS_long.Enabled = true;
				}
				else
				{
					MenuItemHelper.SetAllowed(menuBlockPS_long, modifyCheck);
				}
				// This runs after the leg override, so more than one selected record always
				// disables the item.
				if (menuBlockPS_long.Enabled && selectedRecords.Count > 1)
				{
					MenuItemHelper.SetAllowed(menuBlockPS_long, ActionResult.NotAllowed(IsAllowedResponceReason.POSITIONS_FROM_DIFFERENT_ACCOUNTS));
				}
				if (menuBlockPS_long.DropDownItems != null)
				{
					// The multi-record check above must come first. An item that is still enabled
					// with an empty dropdown triggers ForceRecacheLimitOrders_Click with null
					// sender and arguments, and a disabled item has its dropdown cleared.
					if (menuBlockPS_long.Enabled && menuBlockPS_long.DropDownItems.Count == 0)
					{
						ForceRecacheLimitOrders_Click(sender: null, e: null);
					}
					if (!menuBlockPS_long.Enabled)
					{
						menuBlockPS_long.DropDownItems.Clear();
					}
				}
			}
			// The provisional result is kept if at least one selected record passes CanReverse. If
			// none pass, the first record's CanReverse result supplies the reason.
			reverseResponce = isAllowedResponce;
			if (isAllowedResponce.IsAllowed)
			{
				if (!selectedRecords.Any((Position2 x) => OrderValidator.CanReverse(x, false, false).IsAllowed))
				{
					reverseResponce = OrderValidator.CanReverse(selectedRecords.First(), false, false);
				}
			}
			MenuItemHelper.SetAllowed(menuReversePosition, reverseResponce);
			if (reverseResponce.IsAllowed)
			{
				if (reverseSelected != null)
				{
					string reverseAccountSuffix = (AppContext.GetInstance().FeatureFlags.IsSingleAccount() ? string.Empty : (" " + Globals.Lang.getString("panel.positions.menu.InAccount") + " " + ((Position3)positionRow.InstrumentRecord).GetAccountName()));
					// The reverse-selected item checks the whole selection with
					// CanReversePositions, separately from the per-record test above.
					MenuItemHelper.SetAllowed(reverseSelected, OrderValidator.CanReversePositions(selectedRecords.ToArray(), false));
					if (selectedItems.Count == 1)
					{
						reverseSelected.Text = Globals.Lang.getString("panel.positions.menu.reverse") + " " + ((Position3)positionRow.InstrumentRecord).GetInstrumentDisplayName() + reverseAccountSuffix;
					}
					else
					{
						reverseSelected.Text = Globals.Lang.getString("panel.positions.menu.reverseSelected") + " " + Globals.Lang.getString("panel.positions.menu.SelectedPositions") + " [" + selectedItems.Count + "]";
					}
					reverseSelected.Visible = !Globals.Lang.isHidden("panel.positions.menu.reverse");
				}
				if (menuReversePositionBySymbol != null)
				{
					menuReversePositionBySymbol.Text = Globals.Lang.getString("panel.positions.menu.reverse.reverseAllBySymbol");
					// Reverse-by-symbol is gated only by the account check on the first row's
					// account.
					responce = OrderValidator.CheckAccount(((Position3)positionRow.InstrumentRecord).Account, null);
					MenuItemHelper.SetAllowed(menuReversePositionBySymbol, responce);
					menuReversePositionBySymbol.Visible = !Globals.Lang.isHidden("panel.positions.menu.reverse.reverseAllBySymbol");
				}
				if (menuReversePositionForAccount != null)
				{
					menuReversePositionForAccount.Text = Globals.Lang.getString("panel.positions.menu.reverse.reverseAllForAccount");
					int accountPositionCount = 0;
					// The account positions are cast to Position2 and checked with the same second
					// argument, true, that reverse-all uses.
					MenuItemHelper.SetAllowed(menuReversePositionForAccount, OrderValidator.CanReversePositions(GetAccountPositions(ref accountPositionCount).Cast<Position2>().ToList().ToArray(), true));
					menuReversePositionForAccount.Visible = !Globals.Lang.isHidden("panel.positions.menu.reverse.reverseAllForAccount");
				}
			}
			if (menuShowPageSelect != null)
			{
				menuShowPageSelect.Enabled = true;
			}
			if (menuMutual != null)
			{
				// Mutual close needs all three conditions: the rows qualify for mutual close, the
				// feature flag is on, and closing is allowed.
				menuMutual.Enabled = Login.MutualCloseHelper.CanCloseMutually(selectedItems) && FeatureFlags.IsEnabledFor("FUNCTION_MUTUAL_CLOSE", null) && closeCheck.IsAllowed;
			}

			// This loop collects the distinct MAM position ids among the selected rows and flags
			// any row that is not MAM. For example, rows with ids 5, 5 and 7 plus one plain row
			// give [5, 7] with the flag set.
			list = new();
			hasNonMamPositions = false;
			for (int j = 0; j < selectedItems.Count; j++)
			{
				PositionRow row = (PositionRow)selectedItems[j];
				if (row.InstrumentRecord != null)
				{
					if (((Position3)row.InstrumentRecord).IsMAMPosition())
					{
						if (!list.Contains(((Position3)row.InstrumentRecord).GetMAMPositionID()))
						{
							list.Add(((Position3)row.InstrumentRecord).GetMAMPositionID());
						}
					}
					else
					{
						hasNonMamPositions = true;
					}
				}
			}
			if (menuCloseGroup != null)
			{
				if (positionRow != null && positionRow.InstrumentRecord != null)
				{
					bool closeAllowed = !FeatureFlags.IsEnabledFor("FUNCTION_CLOSE_POSITIONS_DISABLE", null);
					// The dropdown is cleared each time, so entries from earlier popups do not
					// pile up. With a single id the item acts directly and carries that id in Tag.
					menuCloseGroup.DropDownItems.Clear();
					if (list.Count == 1)
					{
						menuCloseGroup.Text = Globals.Lang.getString("panel.positions.menu.Close.CloseAllForGroup") + " [" + list[0] + "]";
						menuCloseGroup.Tag = list[0].ToString();
						if (hasNonMamPositions)
						{
							MenuItemHelper.SetAllowed(menuCloseGroup, ActionResult.NotAllowed("Include MAM positions"));
						}
						else
						{
							menuCloseGroup.Enabled = true;
						}
					}
					else if (list.Count > 1)
					{
						// With several ids the submenu gets one entry per id plus an "All" entry.
						// The All entry's Tag lists every id with a trailing comma, e.g. "5,7,".
						// This path does not consult hasNonMamPositions.
						menuCloseGroup.Text = Globals.Lang.getString("panel.positions.menu.Close.CloseAllForGroup");
						menuCloseGroup.Tag = null;
						string allIds = "";
						ToolStripMenuItem item;
						for (int k = 0; k < list.Count; k++)
						{
							item = new("[" + list[k] + "]");
							item.Click += OnCloseGroupsClicked;
							item.Tag = list[k].ToString();
							menuCloseGroup.DropDownItems.Add(item);
							// Each entry's visibility follows the close-disable flag, but the
							// parent item stays enabled either way.
							item.Visible = closeAllowed;
							allIds = allIds + list[k] + ",";
						}
						item = new ToolStripMenuItem("All");
						item.Click += OnCloseGroupsClicked;
						item.Tag = allIds;
						menuCloseGroup.DropDownItems.Add(item);
						item.Visible = closeAllowed;
						menuCloseGroup.Enabled = true;
					}
					else
					{
						menuCloseGroup.Text = Globals.Lang.getString("panel.positions.menu.Close.CloseAllForGroup");
						menuCloseGroup.Tag = null;
						menuCloseGroup.Enabled = false;
					}
				}
				else
				{
					menuCloseGroup.DropDownItems.Clear();
				}
			}
			if (menuCloseMamGroup != null)
			{
				// The checks run in order, so the first failing one supplies the reason: mixed
				// non-MAM rows first, then a count other than one, then a failed modify check.
				menuCloseMamGroup.Enabled = (list.Count == 1 && !hasNonMamPositions);
				if (hasNonMamPositions)
				{
					MenuItemHelper.SetAllowed(menuCloseMamGroup, ActionResult.NotAllowed("Include MAM positions"));
				}
				else if (list.Count != 1)
				{
					MenuItemHelper.SetAllowed(menuCloseMamGroup, ActionResult.NotAllowed("Not only one group selected"));
				}
				else if (!modifyCheck.IsAllowed)
				{
					MenuItemHelper.SetAllowed(menuCloseMamGroup, modifyCheck);
				}
				else
				{
					menuCloseMamGroup.Enabled = true;
				}
			}
			// Available is read instead of Visible, because Visible also depends on whether the
			// menu is currently displayed.
			if (menuPositionAction.Available)
			{
				// Exactly one selected record is required. For two or more the reason given is
				// POSITIONS_FROM_DIFFERENT_ACCOUNTS.
				ActionResult positionActionResponce = ((selectedRecords.Count == 1) ? OrderValidator.CheckPosition(selectedRecords[0], false) : ActionResult.NotAllowed(IsAllowedResponceReason.POSITIONS_FROM_DIFFERENT_ACCOUNTS));
				MenuItemHelper.SetAllowed(menuPositionAction, positionActionResponce);
			}

			if (menuPositionActionExtended.Available)
			{
				ActionResult positionActionExtendedResponce = ((selectedRecords.Count == 1) ? OrderValidator.CheckPosition(selectedRecords[0], true) : ActionResult.NotAllowed(IsAllowedResponceReason.POSITIONS_FROM_DIFFERENT_ACCOUNTS));
				MenuItemHelper.SetAllowed(menuPositionActionExtended, positionActionExtendedResponce);
			}
		}
		else
		{
			// Every selection-dependent command in this branch gets the same reason.
			responce = ActionResult.NotAllowed("No positions selected");
			// The shared reason is applied only when close-all is not allowed. Otherwise the item
			// keeps the lock/filtered result set earlier.
			if (menuClosePosition != null && !OrderValidator.IsAllowedCloseAll(true, true).IsAllowed)
			{
				MenuItemHelper.SetAllowed(menuClosePosition, responce);
			}
			if (menuCloseAllBySymbol != null)
			{
				menuCloseAllBySymbol.Text = Globals.Lang.getString("panel.positions.menu.Close.CloseAllBySymbol");
				MenuItemHelper.SetAllowed(menuCloseAllBySymbol, responce);
				menuCloseAllBySymbol.Visible = !Globals.Lang.isHidden("panel.positions.menu.Close.CloseAllBySymbol");
			}
			if (menuCloseAllForAccount != null)
			{
				menuCloseAllForAccount.Text = Globals.Lang.getString("panel.positions.menu.Close.CloseAllForAccount");
				MenuItemHelper.SetAllowed(menuCloseAllForAccount, responce);
				menuCloseAllForAccount.Visible = !Globals.Lang.isHidden("panel.positions.menu.Close.CloseAllForAccount");
			}
			// The reverse item follows the same close-all gate as the close item.
			if (menuReversePosition != null && !OrderValidator.IsAllowedCloseAll(true, true).IsAllowed)
			{
				MenuItemHelper.SetAllowed(menuReversePosition, responce);
			}
			if (reverseSelected != null)
			{
				reverseSelected.Text = Globals.Lang.getString("panel.positions.menu.reverseSelected");
				MenuItemHelper.SetAllowed(reverseSelected, responce);
				reverseSelected.Visible = !Globals.Lang.isHidden("panel.positions.menu.reverseSelected");
			}
			if (menuReversePositionBySymbol != null)
			{
				menuReversePositionBySymbol.Text = Globals.Lang.getString("panel.positions.menu.reverse.reverseAllBySymbol");
				MenuItemHelper.SetAllowed(menuReversePositionBySymbol, responce);
				menuReversePositionBySymbol.Visible = !Globals.Lang.isHidden("panel.positions.menu.reverse.reverseAllBySymbol");
			}
			if (menuReversePositionForAccount != null)
			{
				menuReversePositionForAccount.Text = Globals.Lang.getString("panel.positions.menu.reverse.reverseAllForAccount");
				MenuItemHelper.SetAllowed(menuReversePositionForAccount, responce);
				menuReversePositionForAccount.Visible = !Globals.Lang.isHidden("panel.positions.menu.reverse.reverseAllForAccount");
			}
			if (menuMutual != null)
			{
				MenuItemHelper.SetAllowed(menuMutual, responce);
			}
			if (closeSelected != null)
			{
				// Without a selection, close-selected is hidden rather than just disabled.
				closeSelected.Visible = false;
			}
			if (menuModify != null)
			{
				MenuItemHelper.SetAllowed(menuModify, responce);
			}
			if (menuBlockPS_long != null)
			{
				MenuItemHelper.SetAllowed(menuBlockPS_long, responce);
				// The block item's dropdown is emptied so no stale order entries remain.
				menuBlockPS_long.DropDownItems.Clear();
			}
			if (menuRollback != null)
			{
				MenuItemHelper.SetAllowed(menuRollback, responce);
			}
			if (menuSetSL != null)
			{
				MenuItemHelper.SetAllowed(menuSetSL, responce);
			}
			if (menuRemoveSL != null)
			{
				MenuItemHelper.SetAllowed(menuRemoveSL, responce);
			}
			if (menuSetTP != null)
			{
				MenuItemHelper.SetAllowed(menuSetTP, responce);
			}
			if (menuRemoveTP != null)
			{
				MenuItemHelper.SetAllowed(menuRemoveTP, responce);
			}
		}
		// Close-all depends only on the close-all check, not on the selection. It is hidden under
		// FIFO or when its text key is hidden.
		if (menuCloseAll != null)
		{
			MenuItemHelper.SetAllowed(menuCloseAll, OrderValidator.IsAllowedCloseAll(true, true));
			menuCloseAll.Visible = !fifoEnabled && !Globals.Lang.isHidden("panel.positions.menu.Close.CloseAll");
		}
		if (menuBreakeven != null)
		{
			// Breakeven is hidden whenever protective orders are enabled, whatever its allowance
			// above.
			menuBreakeven.Visible = !protectiveOrdersEnabled && !Globals.Lang.isHidden("panel.positions.menu.Breakeven");
		}
		if (menuReverseAll != null)
		{
			// Reverse-all checks the filtered positions, not the selection.
			MenuItemHelper.SetAllowed(menuReverseAll, OrderValidator.CanReversePositions(GetFilteredPositions().ToArray(), true));
			menuReverseAll.Visible = !Globals.Lang.isHidden("panel.positions.menu.reverse.reverseAll");
		}
		// The parent close menu is shown if any of its child items is Available, so it disappears
		// once every close option is hidden.
		menuClosePosition.Visible = closeSelected.Available || menuCloseAllBySymbol.Available || menuCloseAllForAccount.Available || menuCloseGroup.Available || menuCloseAll.Available;
		// Position info is enabled only for exactly one selected record.
		menuPositionInfo.Enabled = selectedRecords.Count == 1;
	}
}
