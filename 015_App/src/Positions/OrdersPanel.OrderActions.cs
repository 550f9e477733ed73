/*
 * Runs the orders panel's order actions: checking whether a group of orders may take an SL/TP
 * modify, saving and restoring menu check states, binding or unbinding paired orders, loading
 * order rows, and routing double-click and context-menu commands. Each action reads
 * PositionStore.SelectedRows, casts the rows to OrderTableModel and works on their CurrentOrder.
 * Populate runs on a thread-pool task. LoadOrderItems first swaps in a new cancellation token and
 * clears the rows, so a newer load stops an older one between orders. Replace requests go through
 * the order's data cache connection manager, and replies return to OnModifyCompleted. Properties
 * writes the menu check states under fixed keys, and callBack reads the same keys back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Accounts;
using App.Panels;
using Controls2;
using Core2;
using DateSelector;
using Execution;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Resources;
using Routing;
using Screens;
using HistoryRequests2;
using TableRow = QuickTableControls.TableRow;

using TradeOrder = OrderTypes.ProtectiveOrder;
using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
using OrderExecutor = Indicators.OrderExecutor;
using ActiveTradeManager = Charting.ActiveTradeManager;
using Condition2 = OrderTypes.Condition;
using OrderSide = App.Alerts.OffsetType;
using Orderbook = Trading.Orders.IInstrument;
using AccountFilter = Trading.Orders2.OrderFilter;
namespace Positions
{
	[ScreenName("OrdersPanel")]
	public partial class OrdersPanel : ApplicationPanelBase
	{
        /// <summary>
        /// Returns the first failing check as a result with a message, or an allowed result. flag
        /// marks that a percent offset trigger was seen and flag2 that some other trigger was seen.
        /// Neither is reset between orders, so order one with a percent stop and order two with
        /// another stop trigger fail on the second pass with the same-offset message.
        /// </summary>
        private TradeHistory.TradeAccessResult ValidateSlTpModify()
        {
            ArrayList arrayList = PositionStore.SelectedRows;
            bool flag = false;
            bool flag2 = false;
            foreach (OrderTableModel row in arrayList)
            {
                var order = row.CurrentOrder;
                // Rejects SL or TP legs themselves, and orders of type 10031 whose stop order type
                // is anything but "-1" or the empty string.
                if (order.IsSLOrder || order.IsTPOrder || (order.GetOrderType() == 10031 && order.getStopOrderType() != "-1" && order.getStopOrderType() != ""))
                {
                    return TradeHistory.TradeAccessResult.Create("Selected no SLTP order");
                }

                OrderTriggerState sltpHolder = order.SlTpHolder;
                // A stop price that is set must use the Price trigger, and so must a trailing
                // price that is set; here the trailing price is checked against LimitTriggerType.
                if ((!sltpHolder.IsStopPriceUnset && sltpHolder.StopTriggerType != OrderSide.Price) || (!sltpHolder.IsTrailingPriceUnset && sltpHolder.LimitTriggerType != OrderSide.Price))
                {
                    return TradeHistory.TradeAccessResult.Create("To modify group of orders, each one has to take SL/TP values in offset");
                }
                // When both prices are set, the trailing one on the Price trigger, the SL/TP
                // offset mode option from Utils must also be on.
                if (!sltpHolder.IsTrailingPriceUnset && sltpHolder.LimitTriggerType == OrderSide.Price && !sltpHolder.IsStopPriceUnset && !Utils.GetSltpOffsetMode())
                {
                    return TradeHistory.TradeAccessResult.Create("To modify group of orders, the option Set SL/TP values in offset has to take value true");
                }

                // This branch also runs when the stop price is unset, so an unset stop still adds
                // its trigger type to flag or flag2.
                if (sltpHolder.IsStopPriceUnset || sltpHolder.StopTriggerType != OrderSide.Price)
                {
                    if (!flag && sltpHolder.StopTriggerType == OrderSide.OFFSET_PERCENT)
                    {
                        flag = true;
                    }
                    if (!flag2 && sltpHolder.StopTriggerType != OrderSide.OFFSET_PERCENT)
                    {
                        flag2 = true;
                    }
                }
                if (sltpHolder.IsTrailingPriceUnset || sltpHolder.LimitTriggerType != OrderSide.Price)
                {
                    if (!flag && sltpHolder.LimitTriggerType == OrderSide.OFFSET_PERCENT)
                    {
                        flag = true;
                    }
                    if (!flag2 && sltpHolder.LimitTriggerType != OrderSide.OFFSET_PERCENT)
                    {
                        flag2 = true;
                    }
                }
                if (flag & flag2)
                {
                    return TradeHistory.TradeAccessResult.Create("To modify group of orders, each one has to take SL/TP values in same offset");
                }
                // Even a consistent percent offset is refused once more than one row is selected;
                // a single order in percent passes.
                if (flag && arrayList.Count > 1)
                {
                    return TradeHistory.TradeAccessResult.Create("Not allow modify group of orders in percent offset");
                }
            }

            // The global offset view is checked after the loop, so a percent view with two or more
            // rows fails even when every order passed.
            if(Utils.OffsetMode == OffsetModeView.Percent && arrayList.Count > 1)
            {
                return TradeHistory.TradeAccessResult.Create("Not allow modify group of orders in percent offset");
            }
            return TradeHistory.TradeAccessResult.CreateAllowed();
        }

        /// <summary>
        /// Counts the non-null orders for which IsActiveOrder is false. singleOrderID ends as the
        /// id of the last one found, or null if none. For [active, inactive A, null, inactive B] it
        /// returns 2 with the id of B.
        /// </summary>
        private int CountSingleOrders(List<OrderTypes.ProtectiveOrder> ordersArray, out string singleOrderID)
		{
			int num = 0;
			singleOrderID = null;
			for (int i = 0; i < ordersArray.Count; i++)
			{
				OrderTypes.ProtectiveOrder order = ordersArray[i];
				if (order != null && !order.IsActiveOrder())
				{
					num++;
					singleOrderID = order.GetId();
				}
			}
			return num;
		}

		/// <summary>
		/// Restores menu check states from saved properties. The SL/TP item is restored only when
		/// FUNCTION_SLTP is allowed and the stored value is a bool. In the second block, a non-bool
		/// value throws on the cast, and the empty catch skips every later key. base.callBack runs
		/// in all cases.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", (Account)null))
			{
				try
				{
					object boxValue = PropertyItem.GetValue(properties, "show_sl_tp");
					ToolStripMenuItem menuCommandById = GetMenuCommandById("panel.orders.menu.Show_SL/TP");
					if (boxValue != null && menuCommandById != null && boxValue is bool)
					{
						menuCommandById.Checked = (bool)boxValue;
					}
				}
				catch (Exception)
				{
				}
			}
			try
			{
				PropertyItem property = PropertyItem.Find(properties, "CancelAllButtonMI");
				if (property != null)
				{
					menuItem1.Checked = (bool)property.Value;
				}
				property = PropertyItem.Find(properties, "CancelBuyButtonMI");
				if (property != null)
				{
					menuItem2.Checked = (bool)property.Value;
				}
				property = PropertyItem.Find(properties, "CancelSellButtonMI");
				if (property != null)
				{
					menuItem3.Checked = (bool)property.Value;
				}
				property = PropertyItem.Find(properties, "CancelStopsButtonMI");
				if (property != null)
				{
					menuItem4.Checked = (bool)property.Value;
				}
				property = PropertyItem.Find(properties, "CancelLimitsButtonMI");
				if (property != null)
				{
					menuItem5.Checked = (bool)property.Value;
				}
				property = PropertyItem.Find(properties, "CancelDayButtonMI");
				if (property != null)
				{
					menuItem6.Checked = (bool)property.Value;
				}
				property = PropertyItem.Find(properties, "CancelGTCButtonMI");
				if (property != null)
				{
					menuItem7.Checked = (bool)property.Value;
				}
				property = PropertyItem.Find(properties, "CancelSelectedButtonMI");
				if (property != null)
				{
					menuItem8.Checked = (bool)property.Value;
				}
				property = PropertyItem.Find(properties, "CancelByInstrumentButtonMI");
				if (property != null)
				{
					menuItem9.Checked = (bool)property.Value;
				}
				property = PropertyItem.Find(properties, "ModifyOrderButtonMI");
				if (property != null)
				{
					menuItem10.Checked = (bool)property.Value;
				}
				property = PropertyItem.Find(properties, "AsMarketButtonMI");
				if (property != null)
				{
					menuItem11.Checked = (bool)property.Value;
				}
			}
			catch
			{
			}
			base.callBack(properties);
		}

		/// <summary>
		/// Appends hidden entries of type 4 to the base list. The key strings must match the ones
		/// callBack looks up, or a saved state will not come back.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				var arrayList = base.Properties;
				bool flag = false;
				// show_sl_tp is saved as false when FUNCTION_SLTP is not allowed or the menu item
				// is missing.
				if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", (Account)null))
				{
					ToolStripMenuItem menuCommandById = GetMenuCommandById("panel.orders.menu.Show_SL/TP");
					if (menuCommandById != null)
					{
						flag = menuCommandById.Checked;
					}
				}
				arrayList.Add(new PropertyItem("show_sl_tp", flag, 4, "property.hidden"));
				arrayList.Add(new PropertyItem("CancelAllButtonMI", menuItem1.Checked, 4, "property.hidden"));
				arrayList.Add(new PropertyItem("CancelBuyButtonMI", menuItem2.Checked, 4, "property.hidden"));
				arrayList.Add(new PropertyItem("CancelSellButtonMI", menuItem3.Checked, 4, "property.hidden"));
				arrayList.Add(new PropertyItem("CancelStopsButtonMI", menuItem4.Checked, 4, "property.hidden"));
				arrayList.Add(new PropertyItem("CancelLimitsButtonMI", menuItem5.Checked, 4, "property.hidden"));
				arrayList.Add(new PropertyItem("CancelDayButtonMI", menuItem6.Checked, 4, "property.hidden"));
				arrayList.Add(new PropertyItem("CancelGTCButtonMI", menuItem7.Checked, 4, "property.hidden"));
				arrayList.Add(new PropertyItem("CancelSelectedButtonMI", menuItem8.Checked, 4, "property.hidden"));
				arrayList.Add(new PropertyItem("CancelByInstrumentButtonMI", menuItem9.Checked, 4, "property.hidden"));
				arrayList.Add(new PropertyItem("ModifyOrderButtonMI", menuItem10.Checked, 4, "property.hidden"));
				arrayList.Add(new PropertyItem("AsMarketButtonMI", menuItem11.Checked, 4, "property.hidden"));
				return arrayList;
			}
			set
			{
				base.Properties = value;
			}
		}

		/// <summary>
		/// Gathers the CurrentOrder of each selected row and hands them to ModifyOrders, with
		/// OnModifyCompleted as the reply handler. An empty selection does nothing, and any
		/// exception, such as a failed row cast, is swallowed.
		/// </summary>
		public void OnModifySelectedClick(object sender, EventArgs e)
		{
			try
			{
				ArrayList arrayList = PositionStore.SelectedRows;
				if (arrayList.Count == 0)
				{
					return;
				}
				List<OrderTypes.ProtectiveOrder> list = new List<OrderTypes.ProtectiveOrder>();
				for (int i = 0; i < arrayList.Count; i++)
				{
					list.Add(((OrderTableModel)arrayList[i]).CurrentOrder);
				}
				ModifyOrders(list, new CloseCallback(OnModifyCompleted));
			}
			catch
			{
			}
		}

		/// <summary>
		/// The first order's account decides the OCO mode check. Outside advanced OCO mode, only a
		/// list of exactly two non-null orders does anything: each is replaced with the other's id
		/// as its boundTo, so the two become linked both ways. In advanced mode the loop collects
		/// ids and mirrored ids, and returns early when a later order's account differs by != from
		/// the first one's.
		/// </summary>
		public static void ModifyOrders(List<OrderTypes.ProtectiveOrder> orders, CloseCallback ModifyCallback)
		{
			if (orders.Count == 0)
			{
				return;
			}
			OrderTypes.ProtectiveOrder order = orders[0];
			Account account = order.GetAccount();
			if (global::Charting.UserSession.Current.DCache.Rules.IsAllowed("FUNCTION_ADVANCED_OCO_MODE", account))
			{
				string[] array = new string[orders.Count];
				string[] array2 = new string[orders.Count];
				array[0] = order.GetId();
				array2[0] = order.GetMirroredOrderId();
				for (int j = 1; j < array.Length; j++)
				{
					order = orders[j];
					array[j] = order.GetId();
					array2[j] = order.GetMirroredOrderId();
					if (order.GetAccount() != account)
					{
						return;
					}
				}
			}
			else if (orders.Count == 2)
			{
				OrderTypes.ProtectiveOrder order2 = orders[0];
				OrderTypes.ProtectiveOrder order3 = orders[1];
				if (order2 != null && order3 != null)
				{
					// Two separate replace requests share one callback, so OnModifyCompleted can
					// run once for each order.
					ModifyOrder(order2, order3.GetId(), ModifyCallback);
					ModifyOrder(order3, order2.GetId(), ModifyCallback);
				}
			}
		}

		public void OnCancelBoundClick(object sender, EventArgs e)
		{
			try
			{
				ArrayList arrayList = PositionStore.SelectedRows;
				if (arrayList.Count == 0)
				{
					return;
				}
				List<OrderTypes.ProtectiveOrder> list = new List<OrderTypes.ProtectiveOrder>();
				for (int i = 0; i < arrayList.Count; i++)
				{
					list.Add(((OrderTableModel)arrayList[i]).CurrentOrder);
				}
				CancelBoundOrders(list, new CloseCallback(OnModifyCompleted));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Unbinds orders by replacing each with "-1" as boundTo. In advanced OCO mode this covers
		/// every non-null order in the list. Otherwise it acts only on exactly two orders, both
		/// non-null, as ModifyOrders does.
		/// </summary>
		public static void CancelBoundOrders(List<OrderTypes.ProtectiveOrder> orders, CloseCallback ModifyCallback)
		{
			if (orders.Count == 0)
			{
				return;
			}
			OrderTypes.ProtectiveOrder order = orders[0];
			Account account = order.GetAccount();
			if (global::Charting.UserSession.Current.DCache.Rules.IsAllowed("FUNCTION_ADVANCED_OCO_MODE", account))
			{
				for (int i = 0; i < orders.Count; i++)
				{
					order = orders[i];
					if (order != null)
					{
						ModifyOrder(order, "-1", ModifyCallback);
					}
				}
			}
			else if (orders.Count == 2)
			{
				OrderTypes.ProtectiveOrder order2 = orders[0];
				OrderTypes.ProtectiveOrder order3 = orders[1];
				if (order2 != null && order3 != null)
				{
					ModifyOrder(order2, "-1", ModifyCallback);
					ModifyOrder(order3, "-1", ModifyCallback);
				}
			}
		}

		/// <summary>
		/// Router callbacks can arrive off the UI thread, so the call is re-posted through
		/// BeginInvoke before the warning is shown. A reply that succeeded carries the order's id,
		/// no warning.
		/// </summary>
		public void OnModifyCompleted(CloseRequest parameter)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new CloseCallback(OnModifyCompleted), new object[]
				{
					parameter
				});
				return;
			}
			if (!parameter.Success)
				Utils.ShowError(parameter.Message);
		}

		/// <summary>
		/// Builds a replace request from the order's current quantity, type, time in force, stop
		/// price, account and side, changing only boundTo. For type 10034 the price is recomputed
		/// from the quote spread first.
		/// </summary>
		private static void ModifyOrder(OrderTypes.ProtectiveOrder order, string boundTo, CloseCallback ModifyCallback)
		{
			TradeOrder tradeOrder = order;
			double num = tradeOrder.GetPrice();
			if (order.GetOrderType() == 10034)
			{
				double num2 = 0.0;
				// Side 10000 takes the ask spread and any other side takes the bid spread. The
				// sign check that follows tests side 10001 separately.
				if (tradeOrder.GetSide() == 10000)
				{
					num2 = tradeOrder.Instrument.LastQuote.AskSpread(tradeOrder.GetAccount(), tradeOrder.Instrument, true);
				}
				else
				{
					num2 = tradeOrder.Instrument.LastQuote.BidSpread(tradeOrder.GetAccount(), tradeOrder.Instrument, true);
				}
				// With price 1.2 and spread 0.5, side 10001 gives 0.5 - 1.2 = -0.7 and any other
				// side gives 1.2 - 0.5 = 0.7. The result is then converted through
				// Utils.convertCurrency as a decimal.
				if (tradeOrder.GetSide() == 10001)
				{
					num = num2 - num;
				}
				else
				{
					num -= num2;
				}
				num = (double)Utils.convertCurrency(tradeOrder.GetInstrumentCurrencyCode(), tradeOrder.GetAccount(), tradeOrder.GetSide(), (decimal)num, true);
			}
			// The expiration date is sent only for time in force 11003, otherwise
			// DateTime.MinValue. The SL/TP flag marks protective legs, and the source is always
			// PlacedFrom.OTHER.
			var request = OrderExecutor.CreateModifyOrderMessage(tradeOrder.GetId(), tradeOrder.Instrument, tradeOrder.GetQuantity(), order.GetOrderType(), order.GetTimeInForce(), num, order.GetStopPrice(), boundTo, tradeOrder.GetAccount(), tradeOrder.GetSide(), ModifyCallback, order.GetTimeInForce() == 11003 ? order.GetExpirationDate() : DateTime.MinValue, order.IsSLOrder || order.IsTPOrder, (ActiveTradeManager.PlacedFrom)(int)PlacedFrom.OTHER, -1.0, null, null, null);
			// The request is sent through the order's own data cache connection manager, and the
			// result reaches ModifyCallback.
			tradeOrder.GetDataCache().ConnectionManager.ReplaceOrder(request);
		}

		public override Orderbook GetLinkingSymbol()
		{
			return getInstrument();
		}

		/// <summary>
		/// Returns the instrument of the first selected row, or null when nothing is selected;
		/// GetLinkingSymbol returns the same value.
		/// </summary>
		public override Orderbook getInstrument()
		{
			ArrayList arrayList = PositionStore.SelectedRows;
			if (arrayList.Count > 0)
			{
				return ((OrderTableModel)arrayList[0]).CurrentOrder.Instrument;
			}
			return null;
		}

		/// <summary>
		/// Button states are refreshed before the base total update runs.
		/// </summary>
		public override void UpdateTotal()
		{
			UpdateButtonStates();
			base.UpdateTotal();
		}

		/// <summary>
		/// Clears the rows and resets the token, then adds one row per active order from the cache.
		/// The token is checked before each order, so when a newer load cancels it, this loop
		/// returns at once. In that case the group rebuild, the IsLiveUpdating reset and the sort
		/// are all skipped.
		/// </summary>
		private void LoadOrderItems()
		{
			ResetCancellationToken();
			List<OrderTypes.ProtectiveOrder> ordersList = GetOrdersList(activeOnly: true);
            var token = _cancellationTokenSource.Token;
            Action<OrderTypes.ProtectiveOrder> addOrder = delegate (OrderTypes.ProtectiveOrder order)
            {
                TableRow row = PositionStore.GetOrCreateRow(CreateOrderItem(null, order, global::Charting.AppContext.Instance.GetSettings()));
                PopulateRow(row);
            };

            foreach (var order in ordersList)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }
                addOrder(order);
            }
            PositionStore.RebuildGroups(null);
            PositionStore.IsLiveUpdating = false;
            PositionStore.SortRowsAsync(null);
        }

        /// <summary>
        /// Cancels any earlier load's token and creates a new one. It then saves group expansion
        /// before ResetRows clears the rows, and marks the store as live-updating while rows are
        /// re-added.
        /// </summary>
        private void ResetCancellationToken()
        {
            if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
            }
            _cancellationTokenSource = new CancellationTokenSource();

            PositionStore.SaveGroupExpansion();
            PositionStore.IsLiveUpdating = true;
            PositionStore.ResetRows();
        }

        /// <summary>
        /// Virtual, so a subclass can supply its own order list in place of the session's order
        /// cache handler.
        /// </summary>
        protected virtual List<OrderTypes.ProtectiveOrder> GetOrdersList(bool activeOnly)
        {
            return global::Charting.UserSession.Current.GetOrderCacheHandler().GetOrders(activeOnly);
        }

        /// <summary>
        /// Exceptions from PopulateInternal are caught and logged inside the task, so this await
        /// does not rethrow them. Being async void, populate cannot be awaited by callers.
        /// </summary>
        public async override void populate()
        {
            await StartPopulateTask();
        }

        private Task StartPopulateTask()
        {
            return Task.Run(() =>
            {
                try
                {
                    PopulateInternal();
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "OrdersPanel::Populate");
                }
            });
        }

        /// <summary>
        /// Runs on a thread-pool thread. It does nothing unless the panel mode is StaticData and
        /// the session is ready. Without FUNCTION_SHOW_ORDERS it only clears the rows.
        /// skipAfterLinkage stays true while base.populate and the row load run.
        /// </summary>
        private void PopulateInternal()
        {
            if (m_panelMode != PanelState.StaticData)
            {
                return;
            }
            if (!global::Charting.UserSession.Current.IsReady)
            {
                return;
            }
            if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SHOW_ORDERS", (Account)null))
            {
                PositionStore.ResetRows();
                return;
            }
            skipAfterLinkage = true;
            base.populate();
            LoadOrderItems();
            PositionStore.SortRowsAsync(null);
            UpdateButtonStates();
            skipAfterLinkage = false;
        }

        /// <summary>
        /// With the account-link restriction and the action gate both on, any count other than one
        /// account applies a null filter and skips base linking. Otherwise filters are built from
        /// the accounts with 16. A null list or a non-empty list is applied, and an empty list
        /// leaves the current filter as it is.
        /// </summary>
        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            if (FeatureToggles.IsAccountLinkRestricted() && ActionGate.IsEnabled() && accounts.Count != 1)
            {
                PositionStore.ApplyFilter(null, false, true);
                return;
            }
            base.AccountLinking_In(accounts, app);
            List<Condition2> list = BuildAccountFilters(accounts, 16);
            if (list == null || list.Count > 0)
            {
                PositionStore.ApplyFilter(list, false, true);
            }
        }

        /// <summary>
        /// Double-click handling goes ahead only when the localized boolean reads false.
        /// </summary>
        private void OnOrderDoubleClick(QuickTable table, TableRow row)
		{
			if (Localizer.GetBoolean("panel.orders.doubleClickAvailability"))
			{
				return;
			}
			HandleDoubleClickAction();
		}

		/// <summary>
		/// Does nothing while the session is downloading. Only the first selected row is validated.
		/// When trading is allowed and the order book check passes, OnModifyClick is called with a
		/// null sender and EventArgs.Empty, which keeps the double-click source. A failed check
		/// shows its own message. A passed check without trading rights shows the
		/// cancelling-forbidden text.
		/// </summary>
		private void HandleDoubleClickAction()
		{
			if (Utils.CheckSessionDownloading())
			{
				return;
			}
			placedFrom = PlacedFrom.ORDERS_PANEL_DB_CLICK;
			ArrayList arrayList = PositionStore.SelectedRows;
			if (arrayList.Count > 0)
			{
				OrderTypes.ProtectiveOrder order = ((OrderTableModel)arrayList[0]).CurrentOrder;
				bool flag = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING");
				TradeHistory.TradeAccessResult validationResult = TradeHistory.TradeAllowance.ValidateOrderBook(order, isMultipleValidation: false, isValidationFromBuySell: false, isSimpleTrade: false);
				if (flag && validationResult.IsAllowed)
				{
					OnModifyClick(null, EventArgs.Empty);
				}
				else if (!validationResult.IsAllowed)
				{
					AdvancedMessageBox.ShowWithFocus(validationResult.Message, Charting.Localization2.Translate("panel.orders.Warning"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
				}
				else
				{
					AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("panel.orders.CancellingForbidden"), Charting.Localization2.Translate("panel.orders.Warning"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
				}
			}
		}

		/// <summary>
		/// Item id of the first selected table row, or an empty string when the store, its
		/// selection or the selection's contents are missing.
		/// </summary>
		public virtual string SelectedRowId
		{
			get
			{
				if (PositionStore != null && PositionStore.SelectedTableRows != null && PositionStore.SelectedTableRows.Count > 0)
				{
					return PositionStore.SelectedTableRows[0].Item.ItemId;
				}
				return "";
			}
		}

		/// <summary>
		/// A null sender with EventArgs.Empty records a double-click source, and any other call
		/// records the context menu. With two or more rows, the rows that pass validation go to
		/// ShowCloseAllPositions, and nothing happens when none pass. A single valid row goes to
		/// OrderActions.ModifyOrder. Zero rows do nothing.
		/// </summary>
		public void OnModifyClick(object event_sender, EventArgs e)
		{
			ArrayList arrayList = PositionStore.SelectedRows;
			if (arrayList != null)
			{
				if (event_sender == null)
				{
					placedFrom = ((e == EventArgs.Empty) ? PlacedFrom.ORDERS_PANEL_DB_CLICK : PlacedFrom.ORDERS_PANEL_CONTEXT_MENU);
				}
				else
				{
					placedFrom = PlacedFrom.ORDERS_PANEL_CONTEXT_MENU;
				}
				if (arrayList.Count > 1)
				{
					List<TradeOrder> list = new List<TradeOrder>();
					for (int i = 0; i < arrayList.Count; i++)
					{
						if (arrayList[i] is OrderTableModel && TradeHistory.TradeAllowance.ValidateOrderBook(((OrderTableModel)arrayList[i]).CurrentOrder, isMultipleValidation: false, isValidationFromBuySell: false, isSimpleTrade: false).IsAllowed && AccountFilter.ConfirmForeignAccount(((OrderTableModel)arrayList[0]).GetCurrentAccount()))
						{
							list.Add(((OrderTableModel)arrayList[i]).CurrentOrder);
						}
					}
					if (list.Count > 0)
					{
						// ConvertAll passes each order unchanged as a PositionBase in the form's
						// first list argument.
						ClosePositionsForm.ShowCloseAllPositions(true, list.ConvertAll<OrderTypes.PositionBase>(o => o), null, null);
						return;
					}
				}
				else if (arrayList.Count == 1 && arrayList[0] is OrderTableModel && TradeHistory.TradeAllowance.ValidateOrderBook(((OrderTableModel)arrayList[0]).CurrentOrder, isMultipleValidation: false, isValidationFromBuySell: false, isSimpleTrade: false).IsAllowed && AccountFilter.ConfirmForeignAccount(((OrderTableModel)arrayList[0]).GetCurrentAccount()))
				{
					OrderActions.ModifyOrder(((OrderTableModel)arrayList[0]).CurrentOrder, placedFrom, this);
					// placedFrom is set to OTHER after a single modify, so a later
					// action does not reuse this source.
					placedFrom = PlacedFrom.OTHER;
				}
			}
		}

		/// <summary>
		/// The context menu's cancel item: cancels the selected orders by id, as the toolbar's
		/// cancel-selected button does.
		/// </summary>
		public void OnCancelOrderClick(object event_sender, EventArgs e)
		{
			List<string> ids = new List<string>();
			foreach (object row in PositionStore.SelectedRows)
			{
				if (row is OrderTableModel && ((OrderTableModel)row).CurrentOrder != null)
				{
					ids.Add(((OrderTableModel)row).CurrentOrder.GetId());
				}
			}
			// Action code 8 is submitted with only the id list filled in, and failures go to
			// ShowOrderError. An empty selection still submits an empty list.
			SubmitOrderAction(8, null, null, ids, null, ShowOrderError, PlacedFrom.ORDERS_PANEL_CONTEXT_MENU);
		}

		/// <summary>
		/// Runs only when the first selected row is an OrderTableModel; later rows of other types
		/// are skipped. The instrument descriptions of the collected orders go in as the form's
		/// third argument.
		/// </summary>
		public void OnSetSlClick(object event_sender, EventArgs e)
		{
			ArrayList arrayList = PositionStore.SelectedRows;
			if (arrayList.Count > 0 && arrayList[0] is OrderTableModel)
			{
				List<OrderTypes.ProtectiveOrder> list = new List<OrderTypes.ProtectiveOrder>();
				for (int i = 0; i < arrayList.Count; i++)
				{
					if (arrayList[i] is OrderTableModel)
					{
						list.Add(((OrderTableModel)arrayList[i]).CurrentOrder);
					}
				}
				ClosePositionsForm.ShowCloseAllPositions(true, null, GetInstrumentDescriptions(list), null);
			}
		}

		/// <summary>
		/// Uses the same collection rules as OnSetSlClick, but passes the orders' accounts as the
		/// form's fourth argument instead of instrument descriptions.
		/// </summary>
		public void OnSetTpClick(object event_sender, EventArgs e)
		{
			ArrayList arrayList = PositionStore.SelectedRows;
			if (arrayList.Count > 0 && arrayList[0] is OrderTableModel)
			{
				List<OrderTypes.ProtectiveOrder> list = new List<OrderTypes.ProtectiveOrder>();
				for (int i = 0; i < arrayList.Count; i++)
				{
					if (arrayList[i] is OrderTableModel)
					{
						list.Add(((OrderTableModel)arrayList[i]).CurrentOrder);
					}
				}
				ClosePositionsForm.ShowCloseAllPositions(true, null, null, GetAccounts(list));
			}
		}
	}
}
