/*
 * Implements the positions grid's close, modify, break-even, reverse and account-linking actions,
 * most of them acting on the rows in positionsGrid.SelectedItems. Grid events and menu handlers
 * read the selection, run feature-flag, permission and OrderValidator checks, and then either open
 * dialogs through ModifyOrderLauncher or ClosePositionsForm or send trading messages over the
 * position's connection. Closing goes through BuildClosePositionMessage and then ClosePosition,
 * which submits on a background task. Reversing goes through OnReversePositionClicked and then
 * SendReverseOrders. A static closePositionForms table keeps one close-positions dialog per owner
 * and drops the entry when that dialog closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Positions;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using AccountDetails;
using App.ModifyOrders;
using BasketPanel;
using ct;
using Globals;
using Grid;
using Login;
using Orders2;
using Session;
using __n6829dc792cc352612177a131;
using __n801f7a70c3ac79e6588d1ef7;

namespace Positions
{
	[PanelName("PositionsPanel")]
	public partial class PositionsPanel : ChartPanelBase
	{
		/// <summary>
		/// Starts from OrderValidator.CanClosePositions over GetPositionList2(). If that result is
		/// allowed and any selected row has a stop-loss or take-profit order, it returns a new
		/// CheckResult whose only set field is Allowed = true. Otherwise it returns the validator's
		/// result unchanged.
		/// </summary>
		public CheckResult GetValidationResult()
		{
			CheckResult ufuo_uo = OrderValidator.CanClosePositions(GetPositionList2().ToArray());
			bool has_positions_excluded_routeordertype = false;
			if (positionsGrid.SelectedItems != null)
			{
				foreach (PositionRow position_panel_item in positionsGrid.SelectedItems)
				{
					if (position_panel_item.Position != null)
					{
						if ((position_panel_item.Position.GetStopLossOrder() != null || position_panel_item.Position.GetTakeProfitOrder() != null))
						{
							// This condition does not depend on the row, so the loop can only set
							// the flag when the validator already allowed the close.
							if (ufuo_uo.Allowed)
							{
								has_positions_excluded_routeordertype = true;
								break;
							}
						}
					}
				}
			}

			if (has_positions_excluded_routeordertype)
			{
				CheckResult ulpy_us = new CheckResult();
				ulpy_us.Allowed = has_positions_excluded_routeordertype;
				return ulpy_us;
			}
			else
			{
				return ufuo_uo;
			}
		}
		public void OnClosePositionClicked2(object event_sender, EventArgs e)
		{
			closePosition();
		}
		/// <summary>
		/// The priority check reads only the first selected row. If its instrument's position type
		/// is RECORD, nothing is closed for any row.
		/// </summary>
		public void CloseAllPositions(object sender, EventArgs e)
		{
			ArrayList positionsList = positionsGrid.SelectedItems;
			bool needAccountPriorityCheck = false;
			try
			{
				// Any exception while reading the first row's instrument is swallowed and leaves
				// the check false, so closing can still go ahead.
				if (positionsList.Count > 0)
				{
					needAccountPriorityCheck = ((PositionRow)positionsList[0]).GetCurrentInstrument().TradingPositionType == TradingPositionType.RECORD;
				}
			}
			catch
			{
			}
			// Each row is closed only when trading and positions-admin are both allowed. These
			// flags are read from two different context objects.
			if (needAccountPriorityCheck || !Session.AppContext.GetInstance().FeatureFlags.IsFunctionAllowed("FUNCTION_TRADING") || !ywi.FeatureFlags.IsFunctionAllowed("FUNCTION_POSITIONSADMIN"))
				return;

			// A null sender means a programmatic call, which is recorded as Popup. Any real event
			// source is recorded as Screen.
			PlacedFrom placedFrom = (sender == null) ? PlacedFrom.Popup : PlacedFrom.Screen;

			foreach (object pp in positionsList)
			{
				PositionActions.ClosePosition(((PositionRow)pp).Position, placedFrom);
			}
		}
		/// <summary>
		/// Returns null when nothing is selected, because GetAccount returns null and the
		/// null-conditional skips ToList.
		/// </summary>
		public override List<Account> GetLinkingAccount()
		{
			return GetAccount()?.ToList();
		}
		public override Instrument2 GetLinkingSymbol()
		{
			return getInstrument();
		}
		/// <summary>
		/// Takes the instrument of the first selected row only and returns null on an empty
		/// selection. GetAccount below follows the same rule.
		/// </summary>
		public override Instrument2 getInstrument()
		{
			ArrayList positionsList = positionsGrid.SelectedItems;
			if (positionsList.Count > 0)
			{
				return ((Position3)((PositionRow)positionsList[0]).Position).GetInstrument();
			}
			return null;
		}
		public override Account GetAccount()
		{
			ArrayList positionsList = positionsGrid.SelectedItems;
			if (positionsList.Count > 0)
			{
				return ((Position3)((PositionRow)positionsList[0]).Position).GetAccount();
			}
			return null;
		}

		/// <summary>
		/// In single-account linking mode, any account count other than one clears the grid and
		/// skips the base linking step.
		/// </summary>
		public override void AccountLinking_In(List<Account> accounts, ChartPanelBase app = null)
		{
			if (AccountLinkingSettings.IsEnabled() && LinkingMode.IsSingleAccount() && accounts.Count != 1)
			{
				positionsGrid.SetPositions(null, false, true);
				return;
			}
			base.AccountLinking_In(accounts, app);

			List<OrderGroup> Positions = GetAccountGroups(accounts, 1);
			// A null group list is still passed to SetPositions. An empty list leaves the grid's
			// current rows unchanged.
			if (Positions == null || Positions.Count > 0)
			{
				positionsGrid.SetPositions(Positions, false, true);
			}
		}

		public void OnPositionsMouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				if (positionsGrid == null)
					return;

				GridHitInfo item = positionsGrid.HitTest(e.Location);

				if (item != null)
				{
					var x = item.Row;
				}
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
		}
		/// <summary>
		/// Updates the cache only when something is selected, so an empty selection keeps the
		/// previously cached instrument and flag.
		/// </summary>
		private void CacheFirstInstrument()
		{
			if (positionsGrid.SelectedItems.Count > 0)
			{
				PositionRow item = (PositionRow)positionsGrid.SelectedItems[0];

				cachedInstrument = ((Position3)item.Position).GetInstrument();
				isInstrumentCached = true;
			}
		}

		/// <summary>
		/// Break-even needs exactly one selected position. The checks run in a fixed order, and the
		/// message from the first failing check is returned through message. The price check runs
		/// only when checkPrice is true.
		/// </summary>
		private bool ValidateBreakEven(out string message, bool checkPrice = false)
		{
			message = null;

			if (positionsGrid.SelectedItems == null || positionsGrid.SelectedItems.Count == 0)
			{
				message = ActionResult.Create("No positions selected").GetMessage();
				return false;
			}

			if (positionsGrid.SelectedItems.Count > 1)
			{
				message = ActionResult.Create(IsAllowedResponceReason.SelectOnlyOnePosition).GetMessage();
				return false;
			}

			foreach (PositionRow posData in positionsGrid.SelectedItems)
			{
				// The instrument must support both of these order types, checked through
				// Utils.SupportsOrderTypes.
				if (!Utils.SupportsOrderTypes(((Position3)posData.Position).GetInstrument(), new int[] { 10073, 10030 }))
				{
					message = Localization.GetString("panel.positions.breakeven.routeOrderType");
					return false;
				}

				// Break-even moves an existing stop-loss, so a position without one fails here
				// before CanModifyOrder would be called on null.
				if (posData.Position.GetStopLossOrder() == null)
				{
					message = Localization.GetString("panel.positions.breakeven.slOrderIsNotExists");
					return false;
				}

				ActionResult ufuo = OrderValidator.CanModifyOrder(posData.Position.GetStopLossOrder());

				if (!ufuo.Allowed)
				{
					message = ufuo.GetMessage();
					return false;
				}

				if (checkPrice && !Utils.IsBreakEvenPriceValid(posData.Position))
				{
					message = Localization.GetString("breakeven.slModificationPriceWarning");
					return false;
				}

				if (posData.Position.GetExerciseStatus() == OptionExerciseStatus.EAT)
				{
					message = ActionResult.Create(IsAllowedResponceReason.OperationIsNotAvailableForExpiredAndClosedPositions).GetMessage();
					return false;
				}

				if (((Position3)posData.Position).ProductType == ProductType.bond)
				{
					message = ActionResult.Create(IsAllowedResponceReason.OperationIsNotSupportedForBonds).GetMessage();
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A popup call is recognised by both arguments being null. The two menu items are compared
		/// with sender, and the resulting flags are passed by position into ModifyPositions'
		/// parameter list.
		/// </summary>
		public void OnModifyPositionClicked(object sender, EventArgs e)
		{
			PlacedFrom inModifyFromScreen = (sender == null && e == null) ? PlacedFrom.Popup : PlacedFrom.Screen;
			bool isSLselected = sender == modifyByGroupMenuItem;
			bool isTPselected = sender == modifyQuantityMenuItem;

			ModifyPositions(false, false, isTPselected, isSLselected, false, 0, inModifyFromScreen);
		}

		/// <summary>
		/// Static so that it can be used without a panel instance. All four conditions must hold,
		/// and the validator call is evaluated last.
		/// </summary>
		public static bool CanClosePosition(Position2 p)
		{
			return !Session.AppContext.GetInstance().FeatureFlags.HasFunction("FUNCTION_CLOSE_POSITIONS_DISABLE", null)
				   && !Localization.IsRestricted("screen.closePosition.title")
				   && !Utils.IsReadOnlyMode()
				   && OrderValidator.CheckClosePosition(p, false, false, false).Allowed;
		}

		/// <summary>
		/// Filters the selection and then opens one modify dialog per remaining row.
		/// PlacedFrom.None is normalised to Screen before it is passed to each request.
		/// </summary>
		private void ModifyPositions(bool isSLselected, bool isTPselected, bool isProductTypeQtySelected, bool isByGroup, bool isQuickSLTP, int tickOffset, PlacedFrom inModifyFromScreen, string focusControl = null, bool usePointSize = false, double? pointSize = null)
		{
			PlacedFrom placedFrom = inModifyFromScreen;
			if (placedFrom == PlacedFrom.None)
			{
				placedFrom = PlacedFrom.Screen;
			}

			ArrayList selectedItems = positionsGrid.SelectedItems;
			if (selectedItems != null)
			{
				// Rows whose account cannot trade are first collected and then removed in a second
				// loop, so the list being scanned is not changed during the scan. The removal acts
				// on the ArrayList returned by SelectedItems.
				ArrayList del_list = new ArrayList();
				for (int i = 0; i < selectedItems.Count; ++i)
				{
					if (!PermissionChecks.CanTrade(((PositionRow)selectedItems[i]).GetCurrentAccount(), null))
					{
						del_list.Add(selectedItems[i]);
					}
				}
				for (int j = 0; j < del_list.Count; ++j)
				{
					selectedItems.Remove(del_list[j]);
				}

				// In group mode, only one row per group id is kept, and the last row seen for an
				// id wins. Ungrouped rows are dropped. For example, rows A and B in group 5 plus
				// an ungrouped row C leave only B.
				if (isByGroup)
				{
					Dictionary<long, PositionRow> item_to_order = new Dictionary<long, PositionRow>();
					foreach (PositionRow itemInfo in selectedItems)
					{
						if (itemInfo.Position != null && ((Position3)itemInfo.Position).IsGrouped())
						{
							item_to_order[((Position3)itemInfo.Position).GetGroupId()] = itemInfo;
						}
					}
					selectedItems.Clear();
					foreach (long key in item_to_order.Keys)
					{
						selectedItems.Add(item_to_order[key]);
					}
				}
				List<Position3> _Positions = new List<Position3>();
				foreach (PositionRow itemInfo in selectedItems)
				{
					_Positions.Add((Position3)itemInfo.Position);
				}
				// For quick SL/TP, one confirmation covers all the remaining positions, and
				// declining it opens no dialogs.
				if (isQuickSLTP && !ModifyOrderForm.ConfirmModification(_Positions, isSLselected, isTPselected, tickOffset, usePointSize, pointSize))
				{
					return;
				}
				foreach (PositionRow itemInfo in selectedItems)
				{
					// A row opens a dialog if the validator allows modification, or if it already
					// has a stop-loss or take-profit order, even when the validator refuses.
					if (OrderValidator.CanModifyPosition(itemInfo.Position).Allowed || ((itemInfo.Position != null) && ((itemInfo.Position.GetStopLossOrder() != null) || (itemInfo.Position.GetTakeProfitOrder() != null))))
					{
						ModifyOrderLauncher.Show(new ModifyOrderRequest
						{
							Position = itemInfo.Position,
							CanModify = true,
							CanClose = CanClosePosition(itemInfo.Position),
							Owner = this,
							TickOffset = tickOffset,
							IsByGroup = isByGroup,
							ClickArgs = new ModifySlTpClickArgs(isQuickSLTP, isSLselected, isTPselected),
							NeedsConfirmation = false,
							PlacedFrom = placedFrom,
							FocusControl = focusControl,
							IsProductTypeQtySelected = isProductTypeQtySelected
						});
					}
				}
			}
		}

		/// <summary>
		/// ClosePositionsForm.CanShow gates the dialog on the raw selection before the positions
		/// are pulled out of their rows.
		/// </summary>
		private void OnShowPositionsWindow(object event_sender, EventArgs e)
		{
			if (ClosePositionsForm.CanShow(positionsGrid.SelectedItems))
			{
				List<Position2> listOfPositions = new List<Position2>();
				foreach (PositionRow itemInfo in positionsGrid.SelectedItems)
				{
					listOfPositions.Add(itemInfo.Position);
				}

				ShowPositionsWindow(this, listOfPositions);
			}
		}

		public override void UpdateSettings(bool showLots)
		{
			if (positionsGrid != null)
			{
				positionsGrid.UpdateColumns(false);
			}

			base.UpdateSettings(showLots);
		}

		/// <summary>
		/// Keeps at most one dialog per owner key. If that owner already has an open dialog, it is
		/// only focused, and the posList passed in is not used.
		/// </summary>
		public static void ShowPositionsWindow(object owner, List<Position2> posList)
		{
			ClosePositionsForm closePositionDialog;

			closePositionDialog = (ClosePositionsForm)closePositionForms[owner];
			if (closePositionDialog == null)
			{
				closePositionDialog = new ClosePositionsForm(posList);
				// The Closed handler removes this entry, so the next call for the same owner
				// creates a fresh dialog.
				closePositionDialog.Closed += OnPositionsWindowClosed;
				closePositionForms[owner] = closePositionDialog;
				closePositionDialog.ShowForm();
			}
			closePositionDialog.Focus();
		}

		/// <summary>
		/// Finds the entry by comparing each stored dialog with sender, because the dialog does not
		/// carry its owner key.
		/// </summary>
		public static void OnPositionsWindowClosed(object sender, EventArgs e)
		{
			object key = null;
			foreach (DictionaryEntry entry in closePositionForms)
			{
				if (entry.Value == sender)
				{
					key = entry.Key;
					break;
				}
			}
			if (key != null)
			{
				closePositionForms.Remove(key);
			}
		}

		/// <summary>
		/// Closes the whole position by passing its full current quantity.
		/// </summary>
		public static void ClosePosition(Position2 position, PlacedFrom Placed_from = 0)
		{
			ClosePosition(position, (double)((Position3)position).GetQuantity(), Placed_from);
		}

		/// <summary>
		/// Builds the close request field by field. Any exception is logged, and the partly filled
		/// message is still returned, so later steps still receive an object.
		/// </summary>
		public static ClosePositionMessage BuildClosePositionMessage(Position2 position, double amount)
		{
			ClosePositionMessage closePositionVendorMessage = new ClosePositionMessage();

			try
			{
				closePositionVendorMessage.SetInstrument(((Position3)position).GetInstrument());
				closePositionVendorMessage.SetInstrumentDescription(((Position3)position).InstrumentInfo.InstrumentDescription);
				// An amount of zero means close the full quantity. For example, a call with amount
				// 0 on a position of 300 sends 300.
				closePositionVendorMessage.SetQuantity(amount == 0 ? (double)((Position3)position).GetQuantity() : amount);
				closePositionVendorMessage.ParentOrderId = 0;
				closePositionVendorMessage.SetPositionId(((Position3)position).GetPositionId());
				closePositionVendorMessage.TradingAccount = ((Position3)position).GetAccount();
				closePositionVendorMessage.SetSide(((Position3)position).GetSide());
				closePositionVendorMessage.SetOrderType(50000);
				closePositionVendorMessage.GroupId = ((Position3)position).GetGroupId().ToString();
				closePositionVendorMessage.SelectionType = EnumLocalizer.TradingItemsSelection.Single;
				closePositionVendorMessage.SetProductType(((Position3)position).ProductType);
				Quote1Message msg = ((Position3)position).GetInstrument().LastQuote;

				// Falls back to the feature flags' last quote when the instrument has none.
				// Without any quote, no price is set.
				if (msg == null)
				{
					msg = Session.AppContext.GetInstance().FeatureFlags.GetLastQuote(((Position3)position).GetInstrument());
				}

				if (msg != null)
				{
					// Side code 10000 is priced from the bid-side spread, and every other side
					// from the ask-side spread, each passed through Utils.GetValidPrice with 0 as
					// the second argument.
					if (((Position3)position).GetSide() == 10000)
					{
						closePositionVendorMessage.SetPrice(Utils.GetValidPrice(msg.BidSpread(((Position3)position).GetAccount(), ((Position3)position).InstrumentInfo, true), 0d));
					}
					else
					{
						closePositionVendorMessage.SetPrice(Utils.GetValidPrice(msg.AskSpread(((Position3)position).GetAccount(), ((Position3)position).InstrumentInfo, true), 0d));
					}
				}
				
				Route selectedRoute = Session.AppContext.GetInstance().FeatureFlags.DCache.GetRoutes().FindRoute(((Position3)position).GetRouteName());

				// The time-in-force codes are tried in a fixed order of preference, and the first
				// one the route allows is used. The last option also sets an expiration one year
				// after server time. With no route, or none allowed, no time-in-force is set.
				if (selectedRoute != null)
				{
					if (selectedRoute.IsAllowableTif(10011, 10031))
					{
						closePositionVendorMessage.SetTimeInForce(10011);
					}
					else if (selectedRoute.IsAllowableTif(10010, 10031))
					{
						closePositionVendorMessage.SetTimeInForce(10010);
					}
					else if (selectedRoute.IsAllowableTif(10008, 10031))
					{
						closePositionVendorMessage.SetTimeInForce(10008);
					}
					else if (selectedRoute.IsAllowableTif(11003, 10031))
					{
						closePositionVendorMessage.SetTimeInForce(11003);
						closePositionVendorMessage.SetExpirationDate(Utils.GetServerTime().AddYears(1));
					}
				}
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
			return closePositionVendorMessage;
		}

		/// <summary>
		/// Placed_from and the result callback are set after the message is built. The send runs on
		/// Task.Run without being awaited, so this returns at once and the outcome reaches the
		/// caller through OrderCallbacks.OnClosePositionResult.
		/// </summary>
		public static void ClosePosition(Position2 position, double amount, PlacedFrom Placed_from)
		{
			ClosePositionMessage closePositionVendorMessage = BuildClosePositionMessage(position, amount);
			closePositionVendorMessage.SetPlacedFrom(Placed_from);
			closePositionVendorMessage.Callback = OrderCallbacks.OnClosePositionResult;
			Task.Run(() => ((Position3)position).GetConnection().GetTradingService().ClosePosition(closePositionVendorMessage));
		}

		public static void ShowClosePositionDialog(Position2 position, PlacedFrom Placed_from = 0, Form owner = null, bool showNextTimeCheckbox = true, bool ignoreLockTrading = false, double? qtyToClose = null)
		{
			// Refuses to open the dialog while the session connection reports being disconnected.
			if (Session.AppContext.GetInstance().GetConnection().IsDisconnected())
			{
				AccountDetails2.MessageBox.Show(Localization.GetString("general.messageBox.Function is not allowed in disconnected mode!"), null);
				return;
			}
			// Confirmation is skipped when trading is locked for the instrument and account,
			// locked globally, explicitly ignored, or when a close is already pending for this
			// position.
			ModifyOrderLauncher.Show(new ModifyOrderRequest
			{
				CanClose = true,
				CanModify = OrderValidator.CheckPositionModification(position) && !Localization.IsRestricted("screen.modifyOrder.modifyPosition"),
				IsCloseMode = true,
				PlacedFrom = Placed_from,
				Position = position,
				NeedsConfirmation = !Utils.IsTradingLocked(((Position3)position).InstrumentInfo, ((Position3)position).GetAccount()) && !Utils.IsTradingLockedGlobally && !ignoreLockTrading && !OrderCallbacks.HasPendingClose(position),
				Owner = owner,
				ShowNextTimeCheckbox = showNextTimeCheckbox,
				IgnoreLockTrading = ignoreLockTrading,
				QtyToClose = qtyToClose
			});
		}
		/// <summary>
		/// Runs on the thread pool and checks each position again with CanReversePosition just
		/// before placing its reverse order, so positions that fail that check are skipped
		/// silently. The caller in this file does not await the returned task.
		/// </summary>
		public static Task SendReverseOrders(List<Position2> positions, PlacedFrom placedFrom)
		{
			return Task.Run(() =>
			{
				if (positions.Count == 0)
					return;
				for (int i = 0; i < positions.Count; ++i)
				{
					Position2 pos = positions[i];
					if (OrderValidator.CanReversePosition(pos, false, false).Allowed)
					{
						PlaceOrderMessage desm = OrderFactory.CreateReverseOrder(pos, placedFrom);
						((Position3)pos).GetConnection().GetTradingService().PlaceOrder(desm);
					}
				}
			});
		}

		public void OnReversePositionClicked(object event_sender, EventArgs e)
		{
			try
			{
				if (positionsGrid == null || positionsGrid.SelectedItems == null)
					return;

				ArrayList selectedList = positionsGrid.SelectedItems;
				// A drop-down menu item as sender counts as a screen action. Any other sender is
				// treated as coming from the position grid.
				bool isScreen = event_sender is ToolStripDropDownItem;
				int hookedPositionsCount = 0;
				List<Position2> reverseable_positions = new List<Position2>();

				for (int i = 0; i < selectedList.Count; i++)
				{
					// Grouped positions are never reversed and are counted separately as errors in
					// the loop's second check.
					if ((selectedList[i] is PositionRow) && ((PositionRow)selectedList[i]).Position.CanReverse() &&
						!((Position3)((PositionRow)selectedList[i]).Position).IsGrouped())
					{
						reverseable_positions.Add(((PositionRow)selectedList[i]).Position);
					}

					if (((Position3)((PositionRow)selectedList[i]).Position).IsGrouped())
					{
						hookedPositionsCount++;
					}
				}

				foreach (Position2 position in reverseable_positions.ToArray())
				{
					// Positions that pass CanReverse but fail IsReversible are not sent below.
					// They are removed and add to the error count.
					if (!IsReversible(position))
					{
						hookedPositionsCount++;
						reverseable_positions.Remove(position);
					}
				}

				// The error text gets the count of grouped or non-reversible positions and is null
				// when that count is zero.
				string error = hookedPositionsCount == 0 ? null : Localization.GetString("positions.reverseError", new string[] { hookedPositionsCount.ToString() });

				DialogResult dialogResult = DialogResult.Yes;

				// The dialog appears only for screen actions, and only when confirmations are
				// enabled or some positions were skipped. Otherwise the result stays Yes. Passing
				// ConfirmReversePosition by ref lets the dialog change that setting.
				if ((Utils.ConfirmReversePosition || !string.IsNullOrEmpty(error)) && isScreen)
				{
					dialogResult = AccountDetails2.MessageBox.Show(
							positionsGrid.SelectedItems.Count > 1 ?
							Localization.GetString("panel.positions.confirmation.ReverseSelectedPositions") :
							Localization.GetString("panel.positions.confirmation.ReversePosition"),
							Localization.GetString("screen.confirmation.ReversePosition"), MessageBoxButtons.YesNo, ref Utils.ConfirmReversePosition,
							null, null, null, error, true);
				}

				// The permission filter applies only when both the phone-dealer and users-admin
				// functions are present, and it runs after the confirmation.
				if (Session.AppContext.GetInstance().FeatureFlags.IsFunctionAllowed("FUNCTION_PHONEDEALER") &&
					Session.AppContext.GetInstance().FeatureFlags.HasFunction("FUNCTION_USERSADMIN", null))
				{
					reverseable_positions = PermissionChecks.FilterByPermissions(reverseable_positions);
				}

				if (dialogResult == DialogResult.Yes)
				{
					if (((PositionRow)selectedList[0]).Position != null)
					{
						SendReverseOrders(reverseable_positions, isScreen ? PlacedFrom.Screen : PlacedFrom.PositionGrid);
					}
					// Skipped positions are logged as an error after the reverse orders have been
					// handed to SendReverseOrders.
					if (!string.IsNullOrEmpty(error))
					{
						Utils.Log("Position reverse reject", error, LogLevel.Error);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.Log(ex, "PositionsPanel::ReversePositionItem_Click");
			}
		}
	}
}
