/*
 * Builds the positions panel's close and modify menu texts and carries out its modify, breakeven,
 * close, reverse and mutual-closing actions on the rows selected in PositionStore. Most actions
 * read PositionStore.SelectedRows, filter them through account confirmation and the TradeAllowance
 * checks, and then either dispatch a PositionActionArgs through ActionDispatcher to open a screen
 * or send a request straight to the position's connection manager. Close and reverse requests are
 * sent on a worker thread through Task.Run, and nothing waits for them. Mutual-closing dialogs are
 * kept in the static mutualClosingForms table, one per owner, and each is removed from it when its
 * form closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Accounts;
using App.MutualClosing;
using App.Panels;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Positions;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using DateSelector;
using Instruments2;
using OrderEntry2;
using Screens;
using PositionRow = Accounts.PositionRow;
using TradePosition = OrderTypes.Position2;
using ActiveTradeManager = Charting.ActiveTradeManager;
using OrderDetailsMessage = App.Messages.OrderDetailsMessage;
using ClosePositionOrder = App.Messages.OrderDetailsMessage;
using OrderFactories = MessageFactories;
using OrderExecutor = Indicators.OrderExecutor;

using AccountFilter = Trading.Orders2.OrderFilter;
using AccountCheckResult = TradeHistory.TradeAccessResultSet;
using Condition2 = OrderTypes.Condition;
using SltpSelection = OrderEntry.QuickSlTpParams;
namespace Positions
{
	[ScreenName("PositionsPanel")]
	public partial class PositionsPanel : ApplicationPanelBase
	{
		private string BuildCloseMenuText(int positionsCount, bool isFIFO, PositionRow position)
		{
			// Any count other than one, zero included, gives the generic "close selected [n]"
			// text, so position is only read when exactly one row is selected.
			if (positionsCount != 1)
			{
				return Charting.Localization2.Translate("panel.positions.menu.CloseSelected") + " " + Charting.Localization2.Translate("panel.positions.menu.SelectedPositions") + " [" + positionsCount + "]";
			}
			// The account suffix is built before the FIFO branch, but only the market-close text
			// uses it.
			string text = this.BuildInAccountSuffix(position);
			if (isFIFO)
			{
				return Localizer.GetString("panel.positions.menu.CloseFifo", new string[]
				{
					position.Position.GetQuantity().ToString(),
					position.Position.GetInstrument().DisplayName
				}, null);
			}
			return string.Format(Charting.Localization2.Translate("panel.positions.menu.CloseByMkt"), position.Position.GetOrderType()) + text;
		}

		private string BuildCloseByOeText(PositionRow position)
		{
			return string.Format(Charting.Localization2.Translate("panel.positions.menu.CloseByOE"), position.Position.GetOrderType()) + this.BuildInAccountSuffix(position);
		}

		private string BuildInAccountSuffix(PositionRow position)
		{
			// In a single-account session every position shares one account, so the suffix is left
			// out.
			if (global::Charting.UserSession.Current.IsSingleAccount)
			{
				return string.Empty;
			}
			return " " + Charting.Localization2.Translate("panel.positions.menu.InAccount") + " " + position.Position.GetAccount()?.ToString();
		}

		public AccountCheckResult ValidateSelection()
		{
			// The TradeAllowance result for the whole selection is returned unchanged unless the
			// loop below finds a reason to replace it.
			AccountCheckResult result = TradeHistory.TradeAllowance.CheckPositionsSlTp(this.GetSelectedPositions().ToArray());
			bool flag = false;
			ArrayList selectedRows = PositionStore.SelectedRows;
			if (selectedRows != null)
			{
				foreach (PositionRow row in selectedRows)
				{
					// The replacement is only chosen when the check already reports blocked and
					// some selected row has a stop loss or a take profit order.
					if (row.Position != null && (row.Position.GetStopLossOrder() != null || row.Position.GetTakeProfitOrder() != null) && result.IsBlocked)
					{
						flag = true;
						break;
					}
				}
			}
			if (flag)
			{
				// The new result carries only IsBlocked, so any message or other detail of the
				// original result is dropped.
				return new AccountCheckResult
				{
					IsBlocked = true // IsAllowed
				};
			}
			return result;
		}

		public void OnRefreshRequested(object event_sender, EventArgs e)
		{
			// A refresh request from this panel is routed to ClosePositions with true.
			this.ClosePositions(true);
		}

		public void OnCloseSelectedPositions(object sender, EventArgs e)
		{
			ArrayList arrayList = PositionStore.SelectedRows;
			bool flag = false;
			try
			{
				// Only the first selected row decides whether the selection is FIFO; an exception
				// while reading its instrument is swallowed and leaves the flag false.
				if (arrayList.Count > 0)
				{
					flag = (((PositionRow)arrayList[0]).GetCurrentInstrument().TradingPositionType == TradingPositionType.FIFO);
				}
			}
			catch
			{
			}
			// Nothing opens for a FIFO selection, or when either trading or positions-admin rights
			// are missing.
			if (flag || !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING") || !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN"))
			{
				return;
			}
			// A null sender marks a hot-button call; any other sender is taken as the context
			// menu.
			PlacedFrom placedFrom = (sender == null) ? PlacedFrom.POSITIONS_PANEL_HOT_BTN : PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU;
			// One admin form is opened for each selected row, so n selected rows give n forms.
			foreach (object item in arrayList)
			{
				PositionsAdminForm.Open(((PositionRow)item).Position, placedFrom);
			}
		}

		public override List<Account> GetLinkingAccount()
		{
			// With no selected row GetAccount returns null, and the null-conditional hands null
			// back in place of a list.
			return this.GetAccount()?.ToList();
		}

		public override Trading.Orders.IInstrument GetLinkingSymbol()
		{
			return this.getInstrument();
		}

		public override Trading.Orders.IInstrument getInstrument()
		{
			// The linked instrument and account both come from the first selected row, or null
			// when nothing is selected.
			ArrayList arrayList = PositionStore.SelectedRows;
			if (arrayList.Count > 0)
			{
				return ((PositionRow)arrayList[0]).Position.GetInstrument();
			}
			return null;
		}

		public override Account GetAccount()
		{
			ArrayList arrayList = PositionStore.SelectedRows;
			if (arrayList.Count > 0)
			{
				return ((PositionRow)arrayList[0]).Position.GetAccount();
			}
			return null;
		}

		public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
		{
			// With single-account linking and the gate enabled, a set of other than one account
			// clears the filter and skips the base linking.
			if (FeatureToggles.IsSingleAccountLinking() && ActionGate.IsEnabled() && accounts.Count != 1)
			{
				PositionStore.ApplyFilter(null, false, true);
				return;
			}
			base.AccountLinking_In(accounts, app);
			List<Condition2> list = this.BuildAccountFilters(accounts, 1);
			// A null list is applied as no filter, and an empty list leaves the current filter in
			// place.
			if (list == null || list.Count > 0)
			{
				PositionStore.ApplyFilter(list, false, true);
			}
			// IsInitialLoad is set even when the filter was not changed.
			this.IsInitialLoad = true;
		}

		public void OnGridMouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				if (PositionStore == null)
				{
					return;
				}
				// Hit testing updates the grid's state for the click point; a null store or any
				// exception just ends the handler, and the exception is logged.
				PositionStore.HitTest(e.Location);
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		private void CaptureSelectedInstrument()
		{
			// Only the first selected row's instrument is remembered, and savedInstrument records
			// that a value was captured.
			if (PositionStore.SelectedRows.Count > 0)
			{
				PositionRow row = (PositionRow)PositionStore.SelectedRows[0];
				this.currentInstrument = row.Position.GetInstrument();
				this.savedInstrument = true;
			}
		}

		/// <summary>
		/// The checks run in a fixed order and the first one that fails supplies the message, so an
		/// empty selection reports "no positions" before any price or order check is made.
		/// </summary>
		private bool TryValidateSingleSelection(out string message, bool checkPrice = false)
		{
			message = null;
			if (PositionStore.SelectedRows == null || PositionStore.SelectedRows.Count == 0)
			{
				message = TradeHistory.TradeAccessResult.Create("No positions selected").Message;
				return false;
			}
			if (PositionStore.SelectedRows.Count > 1)
			{
				message = TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.SetBreakeven_SelectedFew).Message;
				return false;
			}
			PositionRow row = (PositionRow)PositionStore.SelectedRows[0];
			// The instrument must support both listed order types, or breakeven is refused with
			// the route-order-type message.
			if (!Utils.SupportsOrderTypes(row.Position.GetInstrument(), new int[]
			{
				10073,
				10030
			}))
			{
				message = Charting.Localization2.Translate("panel.positions.breakeven.routeOrderType");
				return false;
			}
			if (row.Position.GetStopLossOrder() == null)
			{
				message = Charting.Localization2.Translate("panel.positions.breakeven.slOrderIsNotExists");
				return false;
			}
			// A stop loss must exist before its modify permission can be checked; a refused
			// check's message is passed through as it stands.
			TradeHistory.TradeAccessResult showMessage = TradeHistory.TradeAllowance.CheckOrderModify(row.Position.GetStopLossOrder());
			if (!showMessage.IsAllowed)
			{
				message = showMessage.Message;
				return false;
			}
			// The price check only runs when checkPrice is true, as it is for the breakeven click.
			if (checkPrice && !Utils.IsPriceValidForOrder(row.Position))
			{
				message = Charting.Localization2.Translate("breakeven.slModificationPriceWarning");
				return false;
			}
			OptionExerciseStatus? num = row.Position.OptionExerciseStatus;
			OptionExerciseStatus optionExerciseStatus = OptionExerciseStatus.Empty;
			// The position is refused only when an exercise status is set and equals Empty; a null
			// status passes this check.
			if (num.GetValueOrDefault() == optionExerciseStatus && num != null)
			{
				message = TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.SetBreakeven_OPT_EXPIRE).Message;
				return false;
			}
			if (row.Position.ProductCategory == ProductType.WARRANTS)
			{
				message = TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.SetBreakeven_WARR_OR_CFD).Message;
				return false;
			}
			return true;
		}

		public void OnModifyClick(object sender, EventArgs e)
		{
			// Only a call with both sender and e null counts as the hot button, and sender is then
			// compared with the menu items to choose by-group or product-type-quantity mode.
			PlacedFrom placed_from = (sender == null && e == null) ? PlacedFrom.POSITIONS_PANEL_HOT_BTN : PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU;
			bool isByGroup = sender == this.byGroupMenuItem;
			bool isProductTypeQty = sender == this.productTypeQtyMenuItem;
			this.ModifyPositions(false, false, isProductTypeQty, isByGroup, false, 0.0, placed_from, null);
		}

		// Breakeven: the stop loss of the one selected position moves to its breakeven price
		// (Utils.GetBreakevenPrice, the price the modify screen's breakeven button puts in its stop
		// loss), sent as a price with the take profit the position keeps, after the position's modify
		// confirmation.
		public void OnBreakevenClick(object sender, EventArgs e)
		{
			string message;
			// The price check is included here, so a breakeven whose price is not valid is stopped
			// with a warning before any dialog.
			if (!TryValidateSingleSelection(out message, true))
			{
				AdvancedMessageBox.ShowWithFocus(message, Charting.Localization2.Translate("panel.positions.menu.Breakeven"), MessageBoxButtons.OK, com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Warning);
				return;
			}
			PositionRow row = (PositionRow)PositionStore.SelectedRows[0];
			// Declining the foreign-account confirmation ends the action with no message.
			if (!AccountFilter.ConfirmForeignAccount(row.GetCurrentAccount()))
			{
				return;
			}
			TradePosition position = row.Position;
			// The position's own SL/TP holder is changed in place before the confirmation, so a
			// declined confirmation still leaves the new stop price set on it.
			HistoryRequests2.OrderTriggerState slTp = position.SlTpHolder;
			slTp.StopTriggerType = App.Alerts.OffsetType.Price;
			slTp.StopPrice = Utils.GetBreakevenPrice(position);
			// The dialog only shows while ShowWarningsSetting is true, and it is passed by
			// reference so the dialog can turn it off; without warnings the request is sent
			// straight away.
			if (Utils.ShowWarningsSetting && ConfirmationDialog<LorbeVik.Cache.Orders.OrderConfirmationParameter>.ShowConfirmation(ModifyOrderScreen.BuildConfirmationParams(position, slTp).GetConfirmationParameters(), Charting.Localization2.Translate("screen.confirmation.ModifyPosition.Message"),
				Charting.Localization2.Translate("screen.confirmation.ModifyPosition"), MessageBoxButtons.YesNo, ref Utils.ShowWarningsSetting, null, null, true, "", com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Question, "") != DialogResult.Yes)
			{
				return;
			}
			// The modify request is sent without waiting for it, and no result is checked here.
			_ = new OrderEntry.OrderModifyRequest(position, PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU) { SlTpHolder = slTp }.SendAsync();
		}

		public static bool CanClosePosition(OrderTypes.Position2 p)
		{
			// Closing needs all four conditions: the close-disable function is not granted, the
			// close screen title is not hidden, the app is not read-only, and TradeAllowance
			// allows the close.
			return !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && !Localizer.IsHidden("screen.closePosition.title") && !Utils.IsReadOnlyMode && TradeHistory.TradeAllowance.CheckPositionClose(p, false, true).IsAllowed;
		}

		private void ModifyPositions(bool isSLselected, bool isTPselected, bool isProductTypeQtySelected, bool isByGroup, bool isQuickSLTP, double offset, PlacedFrom inModifyFromScreen, string focusControl = null)
		{
			PlacedFrom inModifyFromScreen2 = inModifyFromScreen;
			// A default PlacedFrom is treated as the context menu.
			if (inModifyFromScreen2 == default(PlacedFrom))
			{
				inModifyFromScreen2 = PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU;
			}
			ArrayList selectedRows = PositionStore.SelectedRows;
			if (selectedRows == null)
			{
				return;
			}
			ArrayList excludedRows = new ArrayList();
			// Rows whose foreign account is not confirmed are gathered first and removed after the
			// loop, since removing them while indexing would skip rows.
			for (int i = 0; i < selectedRows.Count; i++)
			{
				if (!AccountFilter.ConfirmForeignAccount(((PositionRow)selectedRows[i]).GetCurrentAccount()))
				{
					excludedRows.Add(selectedRows[i]);
				}
			}
			for (int i = 0; i < excludedRows.Count; i++)
			{
				selectedRows.Remove(excludedRows[i]);
			}
			if (isByGroup)
			{
				// In group mode one row is kept for each group id, the last one seen, and rows
				// without a group id are dropped; for example, rows in groups 7, 7 and 9 leave two
				// rows.
				Dictionary<long, PositionRow> dictionary = new Dictionary<long, PositionRow>();
				foreach (PositionRow row in selectedRows)
				{
					if (row.Position != null && row.Position.HasGroupId())
					{
						dictionary[row.Position.GetGroupId()] = row;
					}
				}
				selectedRows.Clear();
				foreach (long key in dictionary.Keys)
				{
					selectedRows.Add(dictionary[key]);
				}
			}
			List<TradePosition> list2 = (from PositionRow row in selectedRows
			select row.Position).ToList<TradePosition>();
			// The quick SL/TP path asks for one confirmation for all positions at once, and
			// declining it cancels the whole action.
			if (isQuickSLTP && !ModifyOrderScreen.ConfirmSltpChange(list2.ConvertAll<OrderTypes.PositionBase>(p => p), isSLselected, isTPselected, offset))
			{
				return;
			}
			foreach (PositionRow row2 in selectedRows)
			{
				// A position without modify permission is still dispatched when it has a stop loss
				// or a take profit order, with CanModify set to true either way.
				if (TradeHistory.TradeAllowance.CheckPositionModify(row2.Position).IsAllowed || (row2.Position != null && (row2.Position.GetStopLossOrder() != null || row2.Position.GetTakeProfitOrder() != null)))
				{
					ActionDispatcher.Dispatch(new PositionActionArgs
					{
						Position = row2.Position,
						CanModify = true,
						CanClose = PositionsPanel.CanClosePosition(row2.Position),
						Owner = this,
						Offset = offset,
						ByGroup = isByGroup,
						SltpSelection = new SltpSelection(isQuickSLTP, isSLselected, isTPselected),
						CheckQuantity = false,
						PlacedFrom = inModifyFromScreen2,
						FocusControl = focusControl,
						ProductTypeQtySelected = isProductTypeQtySelected
					});
				}
			}
		}

		private void OnOpenPositionsDialogClick(object event_sender, EventArgs e)
		{
			// The dialog opens only when MutualClosingForm accepts the selected rows; otherwise
			// the click does nothing.
			if (MutualClosingForm.CanMutuallyClose(PositionStore.SelectedRows))
			{
				List<OrderTypes.Position2> list = new List<OrderTypes.Position2>();
				foreach (PositionRow row in PositionStore.SelectedRows)
				{
					list.Add(row.Position);
				}
				PositionsPanel.ShowPositionsDialog(this, list);
			}
		}

		public override void UpdateSettings(bool showLots)
		{
			if (PositionStore != null)
			{
				// Items are refreshed before the base settings update, and only when the store
				// exists.
				PositionStore.UpdateAllItems(false);
			}
			base.UpdateSettings(showLots);
		}

		public static void ShowPositionsDialog(object owner, List<OrderTypes.Position2> posList)
		{
			// A null lookup means no form exists yet for this owner; a new one is stored and
			// opened, and an existing one is only focused.
			MutualClosingForm mutualClosingForm = (MutualClosingForm)PositionsPanel.mutualClosingForms[owner];
			if (mutualClosingForm == null)
			{
				mutualClosingForm = new MutualClosingForm(posList);
				PositionsPanel.mutualClosingForms[owner] = mutualClosingForm;
				// The Closed handler removes the entry, so the next call for that owner builds a
				// new form.
				mutualClosingForm.Closed += PositionsPanel.OnPositionsDialogClosed;
				mutualClosingForm.OpenIfPermitted();
			}
			mutualClosingForm.Focus();
		}

		public static void OnPositionsDialogClosed(object sender, EventArgs e)
		{
			object obj = null;
			// The owner key is found by scanning for the closed form as a value; a form that is
			// not in the table leaves obj null and nothing is removed.
			foreach (object obj2 in PositionsPanel.mutualClosingForms)
			{
				DictionaryEntry dictionaryEntry = (DictionaryEntry)obj2;
				if (dictionaryEntry.Value == sender)
				{
					obj = dictionaryEntry.Key;
					break;
				}
			}
			if (obj != null)
			{
				PositionsPanel.mutualClosingForms.Remove(obj);
			}
		}

		public static void ClosePosition(OrderTypes.Position2 position, PlacedFrom Placed_from = default(PlacedFrom))
		{
			// The position's full quantity is passed as the amount.
			PositionsPanel.ClosePosition(position, (double)position.GetQuantity(), Placed_from);
		}

		/// <summary>
		/// The close request of the position as the order executor builds it (position id, side,
		/// the spread of the side that closes, the route's time in force), for the given amount; an
		/// amount of zero means the full position quantity.
		/// </summary>
		public static OrderDetailsMessage BuildClosePositionMessage(OrderTypes.Position2 position, double amount)
		{
			OrderDetailsMessage message = OrderExecutor.CreateClosePositionMessage(position, default(ActiveTradeManager.PlacedFrom));
			// An amount of exactly 0.0 falls back to position.Amount.
			message.Price = (amount == 0.0) ? position.Amount : amount;
			return message;
		}

		public static void ClosePosition(OrderTypes.Position2 position, double amount, PlacedFrom Placed_from)
		{
			OrderDetailsMessage closePositionVendorMessage = PositionsPanel.BuildClosePositionMessage(position, amount);
			// The origin is converted through its integer value, so the two PlacedFrom enums must
			// share numbering.
			closePositionVendorMessage.Origin = (ActiveTradeManager.PlacedFrom)(int)Placed_from;
			// The vendor call runs on the thread pool and is not awaited; an exception in it is
			// not seen by the caller.
			Task.Run(() => position.DataCache.ConnectionManager.ClosePositionOnVendor(closePositionVendorMessage));
		}

		public static void ShowClosePositionDialog(OrderTypes.Position2 position, PlacedFrom Placed_from = default(PlacedFrom), Form owner = null, bool showNextTimeCheckbox = true, bool ignoreLockTrading = false, double? qtyToClose = null)
		{
			// A disconnected session gets an error box and no dialog.
			if (global::Charting.UserSession.Current.IsDisconnected())
			{
				AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("general.messageBox.Function is not allowed in disconnected mode!"), null);
				return;
			}
			TradePosition tradePosition = position;
			// The close screen opens in close mode and offers modify only when modify is allowed
			// and the modify screen title is not hidden.
			ActionDispatcher.Dispatch(new PositionActionArgs
			{
				CanClose = true,
				CanModify = TradeHistory.TradeAllowance.CheckPositionModify(position).IsAllowed && !Localizer.IsHidden("screen.modifyOrder.modifyPosition"),
				CloseMode = true,
				PlacedFrom = Placed_from,
				Position = position,
				CheckQuantity = !Utils.IsFixedQuantity(tradePosition.Instrument, tradePosition.GetAccount()) && !Utils.IsQuantityCheckDisabled && !ignoreLockTrading && !OrderEligibility.IsRestricted(position),
				Owner = owner,
				ShowNextTimeCheckbox = showNextTimeCheckbox,
				IgnoreLockTrading = ignoreLockTrading,
				QuantityToClose = qtyToClose
			});
		}

		public static Task ClosePositionsAsync(List<OrderTypes.Position2> positions, PlacedFrom placedFrom)
		{
			// Positions are closed one after another on a single worker thread, and any position
			// that fails the close check is skipped without notice.
			return Task.Run(delegate()
			{
				if (positions.Count == 0)
				{
					return;
				}
				for (int index = 0; index < positions.Count; index++)
				{
					OrderTypes.Position2 position = positions[index];
					if (TradeHistory.TradeAllowance.CheckPositionClose(position, false, false).IsAllowed)
					{
						// Each close order is built by the factory with the given origin and sent
						// through the position's own connection.
						ClosePositionOrder closePositionOrder = OrderFactories.ClosePositionOrderFactory.Create(position, placedFrom);
						position.GetConnection().ConnectionManager.ClosePositionOnVendor(closePositionOrder);
					}
				}
			});
		}

		/// <summary>
		/// Sends the order executor's reverse request of each position (a market order of the opposite side), one
		/// after another on one worker thread; positions that fail the reverse check are skipped.
		/// </summary>
		public static Task ReversePositionsAsync(List<OrderTypes.Position2> positions, PlacedFrom placedFrom)
		{
			return Task.Run(delegate()
			{
				foreach (OrderTypes.Position2 position in positions)
				{
					// The reverse check result decides alone whether the request is sent; a
					// refused position produces no message.
					if (TradeHistory.TradeAllowance.CanReverse(position, false, false).IsAllowed)
					{
						App.Messages.OrderRequestMessage request = OrderExecutor.CreateReverseOrderMessage(position, (ActiveTradeManager.PlacedFrom)(int)placedFrom);
						position.GetConnection().ConnectionManager.ReversePosition(request);
					}
				}
			});
		}
	}
}
