/*
 * Handles the orders panel's modify, cancel and OCO-binding actions, keeps which cancel/modify
 * menu items and the SL/TP toggle are checked across save and restore, and fills the order grid.
 * Handlers turn the selected grid rows into Order lists and pass them to static helpers. Those
 * helpers either bind the orders into one OCO group through the order sender or send one modify
 * request per order. populate runs the grid rebuild on a worker task, saving the selection before
 * rows are cleared and restoring it after. Dropped items and account linking become column filters
 * on the grid.
 */
#region Usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using AccountsPanel;
using ae;
using Alerts;
using OrderEntry;
using Panels;
using PanelEnums;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using QuickTables;
using NetTrader;
using AppSettings;
using Dispatch;
using Localization;
using Calendar;

#endregion

namespace AccountsUi
{
	[ControlName("OrdersPanel")]
	public partial class OrdersPanel : ApplicationPanel
	{
		/// <summary>
		/// Counts the non-null orders that are not closed. singleOrderID ends as the id of the last
		/// such order, so it names the only active order just when the count is 1. With two active
		/// orders it holds the second one's id, and with none it stays null.
		/// </summary>
		private int CountActiveOrders(List<Order> ordersArray, out string singleOrderID)
		{
			int count = 0;
			singleOrderID = null;
			for (int i = 0; i < ordersArray.Count; i++)
			{
				Order order = ordersArray[i];
				if (null != order && !order.IsClosed())
				{
					count = count + 1;
					singleOrderID = order.Id;
				}
			}
			return count;
		}
		/// <summary>
		/// Restores saved panel settings by name: the SL/TP toggle when that function is allowed,
		/// then the checked state of each cancel/modify menu item. A missing entry leaves its item
		/// unchanged.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			if (FeatureFlags.FunctionAccess.IsAllowed("FUNCTION_SLTP", (Account)null))
			{
				try
				{
					object showSLTPValue = DynProperty.GetValue(properties, "show_sl_tp");
					ToolStripMenuItem showSLTP = GetMenuCommandById("panel.orders.menu.Show_SL/TP");
					// Only a bool value is applied; a stored value of any other type leaves the
					// menu item as it is.
					if (showSLTPValue != null && showSLTP != null && showSLTPValue is bool)
					{
						showSLTP.Checked = (bool)showSLTPValue;
					}
				}
				catch (Exception)
				{
				}
			}
			// All items are set in one try in this order, so a value that fails the bool cast
			// skips every later item; base.callBack still runs afterwards.
			try
			{
				DynProperty dp = DynProperty.FindProperty(properties, "CancelAllButtonMI");
				if (dp != null)
				{
					cancelAllButtonMI.Checked = (bool)dp.Value;
				}
				dp = DynProperty.FindProperty(properties, "CancelBuyButtonMI");
				if (dp != null)
				{
					cancelBuyButtonMI.Checked = (bool)dp.Value;
				}
				dp = DynProperty.FindProperty(properties, "CancelSellButtonMI");
				if (dp != null)
				{
					cancelSellButtonMI.Checked = (bool)dp.Value;
				}
				dp = DynProperty.FindProperty(properties, "CancelStopsButtonMI");
				if (dp != null)
				{
					cancelStopsButtonMI.Checked = (bool)dp.Value;
				}
				dp = DynProperty.FindProperty(properties, "CancelLimitsButtonMI");
				if (dp != null)
				{
					cancelLimitsButtonMI.Checked = (bool)dp.Value;
				}
				dp = DynProperty.FindProperty(properties, "CancelDayButtonMI");
				if (dp != null)
				{
					cancelDayButtonMI.Checked = (bool)dp.Value;
				}
				dp = DynProperty.FindProperty(properties, "CancelGTCButtonMI");
				if (dp != null)
				{
					cancelGTCButtonMI.Checked = (bool)dp.Value;
				}
				dp = DynProperty.FindProperty(properties, "CancelSelectedButtonMI");
				if (dp != null)
				{
					cancelSelectedButtonMI.Checked = (bool)dp.Value;
				}
				dp = DynProperty.FindProperty(properties, "CancelByInstrumentButtonMI");
				if (dp != null)
				{
					cancelByInstrumentButtonMI.Checked = (bool)dp.Value;
				}
				dp = DynProperty.FindProperty(properties, "ModifyOrderButtonMI");
				if (dp != null)
				{
					modifyOrderButtonMI.Checked = (bool)dp.Value;
				}
				dp = DynProperty.FindProperty(properties, "AsMarketButtonMI");
				if (dp != null)
				{
					asMarketButtonMI.Checked = (bool)dp.Value;
				}
			}
			catch
			{
			}
			base.callBack(properties);
		}

		/// <summary>
		/// The getter appends one hidden entry per toggle to the base list, using the same names
		/// callBack looks up, so the two lists must stay in step.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList result = base.Properties;
				// show_sl_tp is saved as false when the SL/TP function is not allowed or its menu
				// item is not found.
				bool showSLTP = false;
				if (FeatureFlags.FunctionAccess.IsAllowed("FUNCTION_SLTP", (Account)null))
				{
					ToolStripMenuItem showSLTP2 = GetMenuCommandById("panel.orders.menu.Show_SL/TP");
					if (showSLTP2 != null)
					{
						showSLTP = showSLTP2.Checked;
					}
				}
				result.Add(new DynProperty("show_sl_tp", showSLTP, 4, "property.hidden"));
				result.Add(new DynProperty("CancelAllButtonMI", cancelAllButtonMI.Checked, 4, "property.hidden"));
				result.Add(new DynProperty("CancelBuyButtonMI", cancelBuyButtonMI.Checked, 4, "property.hidden"));
				result.Add(new DynProperty("CancelSellButtonMI", cancelSellButtonMI.Checked, 4, "property.hidden"));
				result.Add(new DynProperty("CancelStopsButtonMI", cancelStopsButtonMI.Checked, 4, "property.hidden"));
				result.Add(new DynProperty("CancelLimitsButtonMI", cancelLimitsButtonMI.Checked, 4, "property.hidden"));
				result.Add(new DynProperty("CancelDayButtonMI", cancelDayButtonMI.Checked, 4, "property.hidden"));
				result.Add(new DynProperty("CancelGTCButtonMI", cancelGTCButtonMI.Checked, 4, "property.hidden"));
				result.Add(new DynProperty("CancelSelectedButtonMI", cancelSelectedButtonMI.Checked, 4, "property.hidden"));
				result.Add(new DynProperty("CancelByInstrumentButtonMI", cancelByInstrumentButtonMI.Checked, 4, "property.hidden"));
				result.Add(new DynProperty("ModifyOrderButtonMI", modifyOrderButtonMI.Checked, 4, "property.hidden"));
				result.Add(new DynProperty("AsMarketButtonMI", asMarketButtonMI.Checked, 4, "property.hidden"));
				return result;
			}
			set
			{
				base.Properties = value;
			}
		}

		/// <summary>
		/// A null sender means the call came from code rather than a menu click, so the item is
		/// looked up by id; if it is absent nothing changes. After toggling, the rows are rebuilt.
		/// </summary>
		public void OnShowSlTpClick(object sender, EventArgs e)
		{
			if (null == sender)
			{
				sender = GetMenuCommandById("panel.orders.menu.Show_SL/TP");
				if (null == sender)
				{
					return;
				}
			}
			ToolStripMenuItem showSLTP = (ToolStripMenuItem)sender;
			showSLTP.Checked = !showSLTP.Checked;
			RefreshOrderItems();
		}

		/// <summary>
		/// Collects the order behind each selected row, casting every row to OrderRow. Any
		/// exception, including a failed cast, is swallowed, so the action then does nothing.
		/// </summary>
		public void ModifySelectedOrders(object sender, EventArgs e)
		{
			try
			{
				ArrayList selectedRows = SelectionState.SelectedRows;
				if (selectedRows.Count == 0)
					return;
				List<Order> orders = new List<Order>();
				for (int i = 0; i < selectedRows.Count; i++)
				{
					orders.Add(((OrderRow)selectedRows[i]).Order);
				}
				ModifyOrdersOco(orders, new ResultCallback(OnOrderModified));
			}
			catch
			{

			}
		}

		/// <summary>
		/// When advanced OCO mode is allowed for the first order's account, all ids and OCO data go
		/// to the sender in one BindOcoOrders call. That call is skipped if any later order's
		/// account differs, compared by reference. Without that mode only a pair is handled: orders
		/// A and B are resent as A bound to B and B bound to A. Other counts do nothing.
		/// </summary>
		public static void ModifyOrdersOco(List<Order> orders, ResultCallback ModifyCallback)
		{
			if (orders.Count == 0)
			{
				return;
			}
			Order firstOrder = orders[0];
			Account account = firstOrder.GetAccount();
			if (AppContext2.AppContext.CurrentUser()
				.Session
				.DCache.GetFunctionRules()
				.IsAllowed("FUNCTION_ADVANCED_OCO_MODE", account))
			{
				// Parallel arrays: index i holds the id and OCO data of orders[i].
				string[] ocoGroups = new string[orders.Count];
				string[] ocoGroupsData = new string[orders.Count];
				ocoGroups[0] = firstOrder.GetOrderId();
				ocoGroupsData[0] = firstOrder.GetOcoData();
				for (int i = 1; i < ocoGroups.Length; i++)
				{
					firstOrder = orders[i];
					ocoGroups[i] = firstOrder.GetOrderId();
					ocoGroupsData[i] = firstOrder.GetOcoData();
					if (firstOrder.GetAccount() != account)
					{
						return;
					}
				}
				// firstOrder now refers to the last order in the list, and its DataCache supplies
				// the sender.
				firstOrder.DataCache.GetOrderSender().BindOcoOrders(account, ocoGroups, ocoGroupsData);
				return;
			}
			if (orders.Count == 2)
			{
				Order order1 = orders[0];
				Order order2 = orders[1];
				if (null != order1 && null != order2)
				{
					SendOrderModify(order1, order2.GetOrderId(), ModifyCallback);
					SendOrderModify(order2, order1.GetOrderId(), ModifyCallback);
				}
			}
		}

		public void OnCancelOrdersClick(object sender, EventArgs e)
		{

			try
			{
				ArrayList selectedRows = SelectionState.SelectedRows;
				if (selectedRows.Count == 0)
					return;
				List<Order> orders = new List<Order>();
				for (int i = 0; i < selectedRows.Count; i++)
				{
					orders.Add(((OrderRow)selectedRows[i]).Order);
				}
				CancelOrdersOco(orders, new ResultCallback(OnOrderModified));
			}
			catch
			{

			}
		}

		/// <summary>
		/// Unlinks orders by resending each one with "-1" as the bound order id. In advanced mode
		/// every non-null order is sent, whatever the count; otherwise only exactly two non-null
		/// orders are sent.
		/// </summary>
		public static void CancelOrdersOco(List<Order> orders, ResultCallback ModifyCallback)
		{
			if (orders.Count == 0)
			{
				return;
			}
			Order firstOrder = orders[0];
			Account account = firstOrder.GetAccount();
			if (AppContext2.AppContext.CurrentUser()
				.Session
				.DCache.GetFunctionRules()
				.IsAllowed("FUNCTION_ADVANCED_OCO_MODE", account))
			{
				for (int i = 0; i < orders.Count; i++)
				{
					firstOrder = orders[i];
					if (null != firstOrder)
					{
						SendOrderModify(firstOrder, "-1", ModifyCallback);
					}
				}
				return;
			}
			if (orders.Count == 2)
			{
				Order order1 = orders[0];
				Order order2 = orders[1];
				if (null != order1 && null != order2)
				{
					SendOrderModify(order1, "-1", ModifyCallback);
					SendOrderModify(order2, "-1", ModifyCallback);
				}
			}
		}

		/// <summary>
		/// Results can arrive off the UI thread, so BeginInvoke re-posts this method onto the
		/// control's thread before the message is shown.
		/// </summary>
		public void OnOrderModified(CallbackArgs parameter)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new ResultCallback(OnOrderModified), new object[] { parameter });
				return;
			}
			Utils.ShowResultMessage(parameter.Message, string.Empty);
		}

		/// <summary>
		/// Resends the order's current parameters, with only boundTo supplied by the caller. For a
		/// trailing stop, the stored price is first offset by the quote spread for its side: a buy
		/// uses AskSpread and price minus spread, a sell uses BidSpread and spread minus price. For
		/// example, a buy with price 50 and spread 5 sends 45, after RoundPrice for the route and
		/// account.
		/// </summary>
		private static void SendOrderModify(Order order, string boundTo, ResultCallback ModifyCallback)
		{
			double modifyingPrice = order.Price;
			if (order.GetOrderType() == OrderType.TrlStop)
			{
				double spread = 0;
				if (order.GetSide() == OrderDef.Buy)
				{
					spread = order.Instrument.LastQuote.AskSpread(order.GetAccount(), order.Instrument);
				}
				else
				{
					spread = order.Instrument.LastQuote.BidSpread(order.GetAccount(), order.Instrument);
				}
				if (order.GetSide() == OrderDef.Sell)
				{
					modifyingPrice = spread - modifyingPrice;
				}
				else
				{
					modifyingPrice -= spread;
				}
				modifyingPrice = (double)Utils.RoundPrice(order.GetRoute(), order.GetAccount(), order.GetSide(), (decimal)modifyingPrice, true);
			}
			// The expiration date is sent only for GTD orders, otherwise DateTime.MinValue. The
			// flag after it is true for stop-loss or take-profit orders. The sender's result is
			// passed to ModifyCallback.Invoke.
			order.DataCache.GetOrderSender().ModifyOrder(order.GetOrderId(), order.Instrument?.InstrumentDescription, order.Amount, 0, order.GetOrderType(), order.GetTimeInForce(), modifyingPrice, order.GetStopPrice(), boundTo, null, order.GetAccount(), order.GetSide(), order.GetCreationTime().Ticks, string.Empty, string.Empty, ModifyCallback.Invoke, null, order.GetTimeInForce() == OrderTypeTIF.GTD ? order.GetExpirationDate() : DateTime.MinValue, order.IsStopLoss() || order.IsTakeProfit(), PlacedFrom.UNDEF, -1d, -1d, false, -1d, null);
		}

		public override Instrument2 GetLinkingSymbol()
		{
			return getInstrument();
		}

		/// <summary>
		/// Returns the instrument of the first selected row, or null when nothing is selected;
		/// GetLinkingSymbol returns the same value.
		/// </summary>
		public override Instrument2 getInstrument()
		{
			ArrayList selectedRows = SelectionState.SelectedRows;
			if (selectedRows.Count > 0)
			{
				return ((OrderRow)selectedRows[0]).Order.Instrument;
			}

			return null;
		}

		/// <summary>
		/// Button states are refreshed before the base class updates the totals.
		/// </summary>
		public override void UpdateTotal()
		{
			RefreshButtonStates();
			base.UpdateTotal();
		}

		/// <summary>
		/// With SltpEnabled, only the active-orders list is loaded and every order in it is shown.
		/// Otherwise the order cache's IsVisible check at the current server time decides. The
		/// selection is saved before Clear and restored after the rows are re-added, so the user's
		/// selection survives the rebuild. IsUpdating covers the whole batch.
		/// </summary>
		private void RefreshOrderItems()
		{
			bool activeOnly = SltpEnabled;
			SelectionState.SaveSelection();
			SelectionState.IsUpdating = true;
			SelectionState.Clear();
			foreach (Order order in GetOrdersList(activeOnly))
			{
				if (activeOnly || ((OrderCacheSource)order.FDataCache.GetOrderCache())
					.IsVisible(order, Utils.GetServerTime()))
				{
					TreeRow row = SelectionState.AddItem(CreateOrderItem(null, order, FeatureFlags.GetOrderItemStyle()));
					RefreshRowCells(row);
				}
			}
			SelectionState.RestoreSelection(null);
			SelectionState.IsUpdating = false;
		}

		/// <summary>
		/// Virtual, so a subclass can return a different order list. By default it reads the
		/// current user's session cache.
		/// </summary>
		protected virtual List<Order> GetOrdersList(bool activeOnly)
		{
			return AppContext2.AppContext.CurrentUser().Session.GetOrderCache().GetOrders(activeOnly);
		}

		/// <summary>
		/// async void: awaits the worker task. Exceptions from PopulateCore are logged inside that
		/// task and do not reach the caller.
		/// </summary>
		public async override void populate()
		{
			await PopulateAsync();
		}

		private Task PopulateAsync()
		{
			return Task.Run(() =>
			{
				try
				{
					PopulateCore();
				}
				catch (Exception ex)
				{
					Utils.LogException(ex, "OrdersPanel::Populate");
				}
			});
		}
		/// <summary>
		/// Runs on a thread-pool thread. It returns early unless the panel is Ready and the session
		/// is loaded. Without FUNCTION_SHOW_ORDERS the grid is cleared instead of filled. isRefr is
		/// set around the rebuild, the base populate, the grid refresh and the button update.
		/// </summary>
		private void PopulateCore()
		{

			if (panelState != PanelState.Ready)
				return;
			if (!AppContext2.AppContext.CurrentUser().Session.IsLoaded())
				return;
			if (!FeatureFlags.FunctionAccess.IsAllowed("FUNCTION_SHOW_ORDERS", (Account)null))
			{
				SelectionState.Clear();
				return;
			}
			isRefr = true;
			RefreshOrderItems();
			base.populate();
			SelectionState.Refresh(null);
			RefreshButtonStates();
			isRefr = false;
		}

		/// <summary>
		/// Each supported dropped item adds one condition. An instrument matches column 0 by
		/// ShortName. A user, account, account row or position matches column 16 by its account's
		/// text. Filters are applied only when at least one was built.
		/// </summary>
		protected override void list1_DropOperation(Object[] droppedItems)
		{
			List<IRowFilter> filters = new List<IRowFilter>();
			foreach (Object droppedItem in droppedItems)
			{
				if (droppedItem is WatchlistRow)
				{

					WatchlistRow droppedGroup = (WatchlistRow)droppedItem;
					if (droppedGroup.Instrument != null)
					{
						filters.Add(new ColumnCondition(0, FilterMode.Undefined,
							droppedGroup.Instrument != null && droppedGroup.Instrument.IsHideRouteMode 
								? droppedGroup.Instrument.ShortName
								: droppedGroup.Instrument.ShortName));
					}

				}
				else if (droppedItem is User)
				{
					User droppedUser = (User)droppedItem;
					filters.Add(new ColumnCondition(16, FilterMode.Undefined, droppedUser.Account.ToString()));

				}
				else if (droppedItem is Account)
				{
					Account droppedAccount = (Account)droppedItem;
					filters.Add(new ColumnCondition(16, FilterMode.Undefined, droppedAccount + string.Empty));
				}
				else if (droppedItem is AccountTableRow)
				{
					AccountTableRow droppedBalance = (AccountTableRow)droppedItem;
					filters.Add(new ColumnCondition(16, FilterMode.Undefined, droppedBalance.AccountUser.Account + string.Empty));
				}
				else if (droppedItem is PositionItem)
				{
					PositionItem droppedPositionItem = (PositionItem)droppedItem;
					filters.Add(new ColumnCondition(16, FilterMode.Undefined, ((Order)droppedPositionItem.Position).GetAccount() + string.Empty));
				}
				else if (droppedItem is OrderRow)
				{
					// A dropped OrderRow returns at once, discarding any filters already built
					// from earlier items.
					return;
				}
			}

			if (filters.Count > 0)
			{
				SelectionState.SetFilters(filters, false, false);
			}
		}

		/// <summary>
		/// The linked name is parsed into filters on column 16. A null result is still passed to
		/// SetFilters, while an empty list leaves the current filters in place.
		/// </summary>
		public override void AccountLinking_In(string newName, ApplicationPanel app = null)
		{
			base.AccountLinking_In(newName, app);
			List<IRowFilter> filters = ParseAccountFilter(newName, 16);
			if (null == filters || filters.Count > 0)
			{
				SelectionState.SetFilters(filters, false, true);
			}
		}

		public override Account getAccount()
		{
			ArrayList selectedRows = SelectionState.SelectedRows;
			if (selectedRows.Count > 0)
			{
				return ((OrderRow)selectedRows[0]).Order.GetAccount();
			}
			return null;
		}

		/// <summary>
		/// Ignores its table and row arguments and works on the first selected row. Does nothing
		/// while trading is locked. Cancels only when FUNCTION_TRADING is enabled and CanCancel
		/// allows it. Otherwise it shows CanCancel's own message if that refused, or the generic
		/// forbidden text when only the trading function is off.
		/// </summary>
		private void ConfirmCancelOrder(QuickTable2 table, TreeRow row)
		{
			if (Utils.IsTradingLocked())
			{
				return;
			}
			placedFrom = PlacedFrom.GridDoubleClick;
			ArrayList selectedRows = SelectionState.SelectedRows;
			if (selectedRows.Count > 0)
			{
				Order order = ((OrderRow)selectedRows[0]).Order;
				bool tradingFunctionEnabled = AppContext2.AppContext.CurrentUser().Session.IsFunctionEnabled("FUNCTION_TRADING");
				MenuState orderCanBeCancelResult = OrderService.CanCancel(order, false, false, false);
				if (tradingFunctionEnabled && orderCanBeCancelResult.Allowed)
				{
					// A null sender with EventArgs.Empty makes OnCancelOrders record a grid
					// double-click as the origin.
					OnCancelOrders(null, EventArgs.Empty);
				}
				else
				{
					if (!orderCanBeCancelResult.Allowed)
					{
						AdvancedMessageBox.ShowWithOptions(orderCanBeCancelResult.GetMessage(), Localization.Localizer.GetString("panel.orders.Warning"), MessageBoxButtons.OK, com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Exclamation, true, null, null, true);
					}
					else
					{
						AdvancedMessageBox.ShowWithOptions(Localization.Localizer.GetString("panel.orders.CancellingForbidden"), Localization.Localizer.GetString("panel.orders.Warning"), MessageBoxButtons.OK, com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Exclamation, true, null, null, true);
					}

				}
			}
		}

		/// <summary>
		/// Returns the ItemId of the first selected tree row, or an empty string when there is no
		/// selection.
		/// </summary>
		public virtual string SelectedRowId
		{
			get
			{
				if (SelectionState != null && SelectionState.SelectedTreeRows != null && SelectionState.SelectedTreeRows.Count > 0)
				{
					return SelectionState.SelectedTreeRows[0].Item.ItemId;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// The caller sets placedFrom: a null sender with EventArgs.Empty is a grid double-click, a
		/// null sender with other args is the context menu, and any sender is the menu bar. With
		/// several rows, each cancellable OrderRow needs its own Yes answer, and the accepted
		/// orders go to ShowCloseDialog. A single row is cancelled directly, and placedFrom is then
		/// reset to GridLinking.
		/// </summary>
		public void OnCancelOrders(object event_sender, EventArgs e)
		{
			ArrayList selectedRows = SelectionState.SelectedRows;
			if (selectedRows != null)
			{
				if (event_sender == null)
				{
					placedFrom = e == EventArgs.Empty ? PlacedFrom.GridDoubleClick : PlacedFrom.ContextMenu;
				}
				else
				{
					placedFrom = PlacedFrom.MenuBar;
				}
				if (selectedRows.Count > 1)
				{
					List<Order> ordersList = new List<Order>();
					for (int i = 0; i < selectedRows.Count; i++)
					{
						if (selectedRows[i] is OrderRow &&
							OrderService.CanCancel(((OrderRow)selectedRows[i]).Order, false, false, false)
							.Allowed && DialogService.ConfirmCancel(((OrderRow)selectedRows[0]).GetCurrentAccount()) == DialogResult.Yes)
						{
							ordersList.Add(((OrderRow)selectedRows[i]).Order);
						}
					}
					if (ordersList.Count > 0)
					{
						ClosePositionsForm.ShowCloseDialog(true, ordersList, null, null);
					}
				}
				else if (selectedRows.Count == 1 && selectedRows[0] is OrderRow &&
					OrderService.CanCancel(((OrderRow)selectedRows[0]).Order, false, false, false).Allowed
					&& DialogService.ConfirmCancel(((OrderRow)selectedRows[0]).GetCurrentAccount()) == DialogResult.Yes)
				{
					OrderBatchHelper.CancelOrder(((OrderRow)selectedRows[0]).Order, placedFrom, this);
					placedFrom = PlacedFrom.GridLinking;
				}
			}
		}

		/// <summary>
		/// Runs only when the first selected row is an OrderRow; other non-order rows are skipped.
		/// It passes the orders' instrument descriptions as the dialog's third argument.
		/// </summary>
		public void OnModifyStopClick(object event_sender, EventArgs e)
		{
			ArrayList selectedRows = SelectionState.SelectedRows;
			if (selectedRows.Count > 0 && selectedRows[0] is OrderRow)
			{
				List<Order> ordersList = new List<Order>();
				for (int i = 0; i < selectedRows.Count; i++)
				{
					if (selectedRows[i] is OrderRow)
					{
						ordersList.Add(((OrderRow)selectedRows[i]).Order);
					}
				}
				ClosePositionsForm.ShowCloseDialog(true, null, GetInstrumentDescriptions(ordersList), null);
			}
		}

		/// <summary>
		/// Same selection rules as OnModifyStopClick, but it passes the joined order ids as the
		/// fourth argument.
		/// </summary>
		public void OnModifyTargetClick(object event_sender, EventArgs e)
		{
			ArrayList selectedRows = SelectionState.SelectedRows;
			if (selectedRows.Count > 0 && selectedRows[0] is OrderRow)
			{
				List<Order> ordersList = new List<Order>();
				for (int i = 0; i < selectedRows.Count; i++)
				{
					if (selectedRows[i] is OrderRow)
					{
						ordersList.Add(((OrderRow)selectedRows[i]).Order);
					}
				}
				ClosePositionsForm.ShowCloseDialog(true, null, null, JoinOrderIds(ordersList));
			}
		}

		/// <summary>
		/// The sender and args pick the origin, checked in order: both null is the context menu, a
		/// null sender with EventArgs.Empty is grid linking, the group menu item modifies by group,
		/// and anything else is the menu bar.
		/// </summary>
		public void OnModifyOrderClick(object sender, EventArgs e)
		{
			if (sender == null && e == null)
			{
				ModifyOrder(false, false, false, PlacedFrom.ContextMenu);
			}
			else if (sender == null && e == EventArgs.Empty)
			{
				ModifyOrder(false, false, false, PlacedFrom.GridLinking);
			}
			else if (sender == modifyByGroupButtonMI)
			{
				ModifyOrder(false, false, true, PlacedFrom.MenuBar);
			}
			else
			{
				ModifyOrder(false, false, false, PlacedFrom.MenuBar);
			}
		}

		/// <summary>
		/// Forwards to ApplyStopLossTakeProfit, with false, 0 and null fixed for the arguments this
		/// path does not use.
		/// </summary>
		private void ModifyOrder(bool isSLselected, bool isTPselected, bool isByGroup, PlacedFrom ModifyFromScreen, string focusedControl = null)
		{
			ApplyStopLossTakeProfit(isSLselected, isTPselected, isByGroup, false, 0, ModifyFromScreen, focusedControl, false, null);
		}

	}
}
