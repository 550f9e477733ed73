/*
 * Builds and maintains the rows of the positions grid and handles the actions that close positions
 * from it. populate checks panel state, connection and permission, then runs RebuildPositions on a
 * pool thread or inline; each rebuild replaces populateCancellation so a newer rebuild can stop an
 * older one's loop. After filling the grid, the rebuild replays the positions held in
 * pendingAddedPositions and pendingRemovedPositions through the add and remove handlers. Close
 * actions turn the selected rows or group ids into positions, check trading permission, and then
 * either open a confirmation dialog or send one batch of close messages through
 * SubmitPositionClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.ModifyOrders;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AccountDetails;
using Grid;
using Permissions;
using Panels;
using BasketPanel;
using Globals;
using Messages;
using Orders2;
using Session;
using LorbeVik.Cache.Instruments;
using MessageBox = AccountDetails2.MessageBox;

namespace Positions {
	[PanelName("PositionsPanel")]
	public partial class PositionsPanel : ChartPanelBase {
		/// <summary>
		/// A cancelled rebuild returns from inside the loop, before the loaded flag, the pending
		/// replays and EndUpdate; in this code Cancel is only called by a later BeginLoad, which
		/// then performs those steps itself.
		/// </summary>
		private void RebuildPositions() {
			BeginLoad();
			var token = populateCancellation.Token;
			List<Position2> pList = GetPositionList();
			Action<Position2> addPosition = (position) => {
				GridRow positionRow = PositionsGrid.AddItem(CreatePositionItem(position, Terminal.GetItemContext()));
				ApplyPositionLabel(positionRow, position);
				RegisterRow(positionRow);
			};
			for (int i = 0; i < pList.Count; i++)
			 {
				if (token.IsCancellationRequested)
					return;
				Position2 position = pList[i];
				// Positions with a zero amount get no row; the cast assumes every listed Position2
				// is also a Position3.
				if (ShouldShowPosition(position) && (position as Position3).GetAmount() != 0) {
					addPosition(position);
				}
			}
			// The added replay runs before the removed replay, so a position held in both
			// collections is first added and then removed again.
			positionsLoaded = true;
			foreach (Position2 position in pendingAddedPositions.Values) {
				BaseDataCache_AddPositionEvent(null, position);
			}
			pendingAddedPositions.Clear();
			foreach (Position2 position in pendingRemovedPositions.Values) {
				BaseDataCache_RemovePositionEvent(null, position);
			}
			pendingRemovedPositions.Clear();
			pendingEventsApplied = true;
			// Closes the BeginUpdate opened in BeginLoad; IsLoading is cleared only after the
			// pending events are applied.
			PositionsGrid.EndUpdate(null);
			PositionsGrid.IsLoading = false;
			PositionsGrid.RefreshView(null);
		}
		protected virtual void OnPopulateFinished() {
		}
		/// <summary>
		/// Any still-live token is cancelled before a new source replaces it, so at most one
		/// rebuild loop keeps running; the grid is then cleared for the new rows.
		/// </summary>
		private void BeginLoad() {
			if (populateCancellation != null && !populateCancellation.IsCancellationRequested) {
				populateCancellation.Cancel();
			}
			populateCancellation = new System.Threading.CancellationTokenSource();
			PositionsGrid.BeginUpdate();
			PositionsGrid.IsLoading = true;
			PositionsGrid.ClearItems();
		}
		/// <summary>
		/// The first visible row's default balance asset becomes the candidate. On the first
		/// mismatch the flag turns false, the currency switches to the global default asset, and
		/// later rows are no longer compared. For example, assets A, A, B give false plus the
		/// default asset. With no visible rows the flag stays true and the currency stays null.
		/// </summary>
		private void UpdateAccountCurrency() {
			bool isSameAccountCurrency = true;
			Asset firstAccountCurrency = null;
			PositionRow parentItem = PositionsGrid.SummaryItem as PositionRow;
			List<GridRow> visibles = PositionsGrid.Rows.Where(row => row.IsVisible).ToList();
			List<PositionRow> visibleItems = new List<PositionRow>();
			foreach (GridRow row in visibles) {
				PositionRow visibleItem = row.Item as PositionRow;
				if (visibleItem != null) {
					visibleItems.Add(visibleItem);
					if (isSameAccountCurrency) {
						Account account = visibleItem.GetCurrentAccount();
						if (firstAccountCurrency == null) {
							firstAccountCurrency = account.assetBalanceDefault?.Asset;
						} else if (firstAccountCurrency != account.assetBalanceDefault?.Asset) {
							isSameAccountCurrency = false;
							firstAccountCurrency = MainSession.DataCenter.DCache.Asset_Default_Get();
						}
					}
				}
			}
			visibleItems.ForEach(visibleItem => { visibleItem.keepProfitInAccountCurrency = isSameAccountCurrency; });
			parentItem.accountCurrency = firstAccountCurrency;
			parentItem.keepProfitInAccountCurrency = isSameAccountCurrency;
		}
		private Task PopulateAsync() {
			return Task.Run(() => {
				RebuildPositions();
			});
		}
		/// <summary>
		/// Because the method is async void, callers cannot await it. When the panel is inactive or
		/// disconnected nothing changes, and when the show-positions function is not allowed the
		/// grid is only cleared.
		/// </summary>
		public override async void populate() {
			if (State != PanelState.Active)
				return;
			if (!Session.AppContext.GetCurrent().DataCenter.IsConnected())
				return;
			if (!Terminal.FeatureFlags.IsFunctionAllowed("FUNCTION_SHOW_POSITIONS", null))
				 {
				PositionsGrid.ClearItems();
				return;
			}
			try {
				isPopulating = true;
				base.populate();
				if (IsAsyncPopulate)
					await PopulateAsync();
				else RebuildPositions();
				// FinishPopulate runs only when the rebuild did not throw, while the finally block
				// resets isPopulating and calls OnPopulateFinished on both paths, including after
				// this return.
				FinishPopulate();
				return;
			}
			catch (Exception ex) {
				Utils.LogException(ex);
			}
			finally {
				isPopulating = false;
				OnPopulateFinished();
			}
		}
		/// <summary>
		/// Child positions are hidden only when group display is off; every other position is
		/// shown.
		/// </summary>
		private bool ShouldShowPosition(Position2 position) {
			if (!ShowPositionGroups && position.IsChildPosition())
				 return false;
			return true;
		}
		/// <summary>
		/// Grouping applies only with group display on and a non-empty parent key. The parent
		/// itself becomes a header row, and other positions are tagged with the parent key.
		/// </summary>
		private void ApplyPositionLabel(GridRow row, Position2 position) {
			if (ShowPositionGroups && !string.IsNullOrEmpty(position.GetParentKey()))
				 {
				if (position.IsParentPosition()) {
					row.MarkAsGroupHeader();
					return;
				}
				row.SetGroupKey(position.GetParentKey());
			}
		}
		public virtual void closeAllPositions(object event_sender, EventArgs e) {
			OrderDialogLauncher.OpenClosePositionsDialog(false, null, null, null);
		}
		public void OnClosePositionClicked(object event_sender, EventArgs e) {
			// A null sender marks the call as coming from a hotkey, and any real sender marks it
			// as coming from the panel; closePosition reads this field.
			if (event_sender == null)
				 closePlacedFrom = PlacedFrom.Hotkey;
			else closePlacedFrom = PlacedFrom.PositionsPanel;
			closePosition();
		}
		public void OnCloseAccountPositionsClicked(object event_sender, EventArgs e) {
			ArrayList visibleRows = PositionsGrid.SelectedItems;
			// Only the first selected item's type is checked before the dialog opens with the
			// accounts of the selected rows.
			if (visibleRows.Count > 0 && visibleRows[0] is PositionRow)
				 OrderDialogLauncher.OpenClosePositionsDialog(false, null, null, GetAccounts());
		}
		public void OnCloseInstrumentPositionsClicked(object event_sender, EventArgs e) {
			ArrayList visibleRows = PositionsGrid.SelectedItems;
			if (visibleRows.Count > 0 && visibleRows[0] is PositionRow)
				 OrderDialogLauncher.OpenClosePositionsDialog(false, null, GetInstrumentDescriptions(), null);
		}
		public void OnCloseGroupsClicked(object event_sender, EventArgs e) {
			try {
				// The menu item's Tag must be a string holding comma-separated group ids. Ids that
				// fail to parse are skipped, and duplicate ids overwrite the same dictionary
				// entry, so each group is handled once.
				if (!(event_sender is ToolStripMenuItem) || !(((ToolStripMenuItem) event_sender).Tag is string))
					return;
				if (PositionsGrid.SelectedItems != null) {
					Dictionary<int, List<Position2>> grouped = new Dictionary<int, List<Position2>>();
					string[] groupIds = ((string) ((ToolStripMenuItem) event_sender).Tag).Split(',');
					for (int i = 0; i < groupIds.Length; i++) {
						int groupId = -1;
						if (int.TryParse(groupIds[i], out groupId))
							 grouped[groupId] = Session.AppContext.GetCurrent().DataCenter.Server_Get().Group_Get(groupId);
					}
					if (grouped.Count > 0) {
						foreach (int groupId in grouped.Keys) {
							List<Position2> positions = grouped[groupId];
							// With confirmation enabled, a partial-close dialog opens for each
							// group and the chosen amounts are closed on a pool thread. Without
							// it, the whole group is submitted directly on the calling thread.
							if (Utils.ShowCloseConfirmation) {
								if (positions != null && positions.Count > 0) {
									List<Position2> selectedPositions = new List<Position2>();
									for (int i = 0; i < positions.Count; i++)
										 selectedPositions.Add(positions[i]);
									List<SellData> sdss = PartialCloseDialog.SelectAmounts(selectedPositions);
									if (sdss != null && sdss.Count > 0) {
										ThreadPoolRunner.Run(CloseSelectedWorker, sdss);
									}
								}
							} else SubmitPositionClose(positions, null, PlacedFrom.PositionsPanel);
						}
					}
				}
			}
			catch (Exception ex) {
				Utils.LogException(ex);
			}
		}
		/// <summary>
		/// Only entries marked Selected are kept, building parallel lists in which the amount at
		/// index i belongs to the position at index i.
		/// </summary>
		static public void CloseSelectedWorker(object obj) {
			List<SellData> sdss = obj as List<SellData>;
			if (sdss == null)
				return;
			List<Position2> positions = new List<Position2>();
			List<double> amounts = new List<double>();
			for (int i = 0; i < sdss.Count; i++) {
				if (sdss[i].Selected) {
					positions.Add(sdss[i].Position);
					amounts.Add(sdss[i].Amount);
				}
			}
			SubmitPositionClose(positions, amounts, PlacedFrom.PositionsPanel);
		}
		/// <summary>
		/// The worker receives an object array of the positions followed by placedFrom;
		/// CloseGroupWorker unpacks it in that layout.
		/// </summary>
		static public void CloseGroupById(DataCenter mdc, long groupId, PlacedFrom placedFrom = PlacedFrom.None) {
			try {
				if (mdc != null) { List<Position2> positions = mdc.Server_Get().Group_Get(groupId);
					if (positions.Count > 0)
						 ThreadPoolRunner.Run(CloseGroupWorker, new object[] { positions, placedFrom });
				}
			}
			catch (Exception ex) {
				Utils.LogException(ex);
			}
		}
		static public void CloseGroupWorker(object obj) {
			object[] objs = (object[]) obj;
			if (objs.Length == 0)
				 return;
			// placedFrom falls back to None unless the array has exactly two elements and the
			// second is a PlacedFrom.
			PlacedFrom placedFrom = objs.Length == 2 && objs[1] is PlacedFrom ? (PlacedFrom) objs[1] : PlacedFrom.None;
			List<Position2> list = objs[0] as List<Position2>;
			if (list != null)
				 SubmitPositionClose(list, null, placedFrom);
		}
		static private void SubmitPositionClose(List<Position2> positions, List<double> amounts, PlacedFrom placedFrom = PlacedFrom.None) {
			try {
				if (positions == null || positions.Count == 0)
					return;
				bool accepted = true;
				OrderMessage firstMessage = null;
				List<OrderMessage> messages = new List<OrderMessage>();
				for (int i = 0; i < positions.Count; i++) {
					var position = positions[i];
					// An amount comes from the list by index when one exists and otherwise is the
					// full position amount; zero amounts produce no message. For example, amounts
					// [0, 5] for P1 and P2 yield one message, for P2, and that message becomes
					// first.
					double amount = amounts != null && i < amounts.Count ? amounts[i] : (position as Position3).GetAmount();
					if (amount != 0) {
						OrderMessage cpm = BuildClosePositionMessage(position, amount);
						(cpm as TradingMessage).SetPlacedFrom(placedFrom);
						if (firstMessage == null)
							 firstMessage = cpm;
						messages.Add(cpm);
					}
				}
				if (firstMessage == null)
					return;
				// The first message carries the whole list, itself included, and is sent as one
				// batch with the order result callback attached.
				if (firstMessage != null) {
					firstMessage.GroupMessages = messages;
					firstMessage.SetSendType(SendType.Batch);
					(firstMessage as TradingMessage).ResultCallback = OrderHelper.OnOrderResult;
				}
				// The connection comes from the first listed position's data center, even when
				// that position produced no message. The batch counts as accepted only if the
				// reply text contains "accepted".
				string reply = (positions[0] as Position3).GetDataCenter().GetConnection().SendMessage(firstMessage).Response;
				if (reply == null || reply.IndexOf("accepted") == -1) {
					accepted = false;
				}
				if (Utils.ShowSuccessMessages && accepted)
					 MessageBox.Show(Localization.Get("Positions was closed successfully"), null);
			}
			catch (Exception ex) {
				Utils.LogException(ex);
			}
		}
		/// <summary>
		/// All selected positions are validated together. The trading-halted text appears only for
		/// a single position whose first reason is a halt, and every other refusal shows the
		/// general message.
		/// </summary>
		internal virtual void closePosition() {
			List<Position2> positions = GetPositionList2();
			CheckResult checkResult = OrderValidator.CanClosePositions(positions.ToArray());
			if (!checkResult.IsAllowed) {
				if (positions.Count == 1 && checkResult.Reasons[0].Reason == IsAllowedResponceReason.TradingHalted)
					MessageBox.Show(Localization.Get("panel.positions.closingdisabledbytradinghalted"), null); else MessageBox.Show(Localization.Get("panel.positions.closingdisabled"), null);
				return;
			}
			ArrayList rows = PositionsGrid.SelectedItems;
			// For a single row without trade permission nothing is shown and nothing is closed.
			// The dialog opens when global confirmation, the position itself, or its instrument
			// and account require it.
			if (rows.Count == 1) {
				IEnumerator enmum = rows.GetEnumerator();
				if (enmum.MoveNext()) {
					PositionRow posItem = (PositionRow) enmum.Current;
					if (PermissionChecks.CanTrade(posItem.GetCurrentAccount(), null)) {
						if (Utils.ShowCloseConfirmation || OrderHelper.RequiresConfirmation(posItem.Position) || Utils.RequiresCloseDialog((posItem.Position as Position3).Instrument, (posItem.Position as Position3).GetAccount()))
							 ShowClosePositionDialog(posItem.Position, closePlacedFrom, this, true, false, null);
						else ClosePosition(posItem.Position, closePlacedFrom);
						return;
					}
				}
			}
			else if (Terminal.FeatureFlags.IsFunctionEnabled("FUNCTION_FIFO_POSITIONS")) return;
			else {
				List<Position3> confirmPositions = new List<Position3>();
				// Trade permission is cached per user login, so rows that share an account login
				// are checked once; rows that cannot be closed or have no account are skipped.
				Hashtable canClosePosData = new Hashtable();
				for (int i = 0; i < rows.Count; i++) {
					if (rows[i] is PositionRow && (rows[i] as PositionRow).Position.CanBeClosed()) {
						Account account = (rows[i] as PositionRow).GetCurrentAccount();
						if (account != null) {
							string login = account.UserLogin;
							bool isAccess;
							if (!canClosePosData.ContainsKey(login)) {
								isAccess = PermissionChecks.CanTrade(account, null);
								canClosePosData[login] = isAccess;
							} else isAccess = (bool) canClosePosData[login];
							if (isAccess) {
								confirmPositions.Add((rows[i] as PositionRow).Position as Position3);
							}
						}
					}
				}
				if (confirmPositions.Count > 0) {
					// The choice between a dialog and direct closing depends only on the first
					// permitted position.
					if (Utils.ShowCloseConfirmation || OrderHelper.RequiresConfirmation((object) confirmPositions[0] as Position2) || Utils.RequiresCloseDialog(confirmPositions[0].Instrument, confirmPositions[0].GetAccount()))
						 OrderDialogLauncher.OpenClosePositionsDialog(false, confirmPositions, null, null); else
						for (int i = 0; i < confirmPositions.Count; i++) {
							ClosePosition((Position2) (object) confirmPositions[i], closePlacedFrom);
						}
				}
			}
		}
		private List<InstrumentDescription> GetInstrumentDescriptions() {
			ArrayList visibleRows = PositionsGrid.SelectedItems;
			if (visibleRows.Count >= 1) {
				List<Instrument2> instruments = new List<Instrument2>();
				for (int i = 0; i < visibleRows.Count; i++) {
					if (visibleRows[i] is PositionRow) {
						if (!instruments.Contains(((visibleRows[i] as PositionRow).Position as Position3).Instrument)) {
							Instrument2 instrumentInfo = ((visibleRows[i] as PositionRow).Position as Position3).GetInstrument();
							instruments.Add(instrumentInfo);
						}
						// The loop stops once the list holds more than 10 entries, so at most 11
						// are returned; a null instrument maps to a null description.
						if (instruments.Count > 10)
							 break;
					}
				}
				return instruments.Select(x => x == null ? null : x.InstrumentDescription).ToList();
			}
			return new List<InstrumentDescription>();
		}
		private List<Account> GetAccounts() {
			ArrayList visibleRows = PositionsGrid.SelectedItems;
			if (visibleRows.Count >= 1) {
				List<Account> accounts = new List<Account>();
				for (int i = 0; i < visibleRows.Count; i++) {
					if (visibleRows[i] is PositionRow) {
						if (!accounts.Contains(((visibleRows[i] as PositionRow).Position as Position3).GetAccount()))
							 accounts.Add(((visibleRows[i] as PositionRow).Position as Position3).GetAccount());
						if (accounts.Count > 10)
							 break;
					}
				}
				return accounts;
			}
			// Returns null when nothing is selected, whereas GetInstrumentDescriptions returns an
			// empty list in that case.
			return null;
		}
		public List<Position2> GetPositionList2() {
			return PositionsGrid.SelectedItems.OfType<PositionRow>().Select(posItem => posItem.Position).ToList();
		}
		/// <summary>
		/// Only rows that are both checked and selected are collected, in grid order; rows without
		/// a PositionRow item are skipped.
		/// </summary>
		private List<Position2> GetFilteredPositions() {
			List<Position2> selectedPositions = new List<Position2>();
			for (int i = 0; i < PositionsGrid.Rows.Count; i++) {
				var posItem = PositionsGrid.Rows[i].Item as PositionRow;
				if (posItem == null)
					 continue;
				if (posItem.IsChecked && posItem.Row.IsSelected)
					 selectedPositions.Add(posItem.Position);
			}
			return selectedPositions;
		}
	}
}
