/*
 * Lists the open orders of the account behind a script runtime in a QuickTable. Rows are keyed by
 * order id. Assigning CurrentPerformItems reloads the table from the account's open-orders cache.
 * If the runtime is connected, the panel then follows the runtime's AddOrderEvent and the session
 * cache's order-removed and position-closed events. Each path applies the same filter: the
 * currency check on the order id, and stop-loss and take-profit orders only when ShowSlTpOrders
 * holds. destroy detaches the same handlers that the setter attaches.
 */
using System;
using System.Windows.Forms;
using Accounts;
using App.Panels;
using Builder;
using Connectivity;
using Controls2;
using Core2;
using Debugging;
using Instruments2;
using PerformanceModel;
using QuickTableControls;
using Resources;
using RssManagement;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using ApplicationHost = Charting.UserSession;
// An order's key is its id, the one the orders table keys its rows by (OrderTableModel.ItemId = order.GetId()).
using IKeyedItem = OrderTypes.PositionBase;

namespace BuilderPanels
{
	[ScreenName("BuilderOrdersPanel")]
	public partial class OrdersPanel : ApplicationPanelBase, IPanel
	{
        public Indicators.IScriptRuntime CurrentPerformItems
		{
			get { return currentPerformItems; }
			set
			{
				try
				{
					// Handlers are detached from the session's DCache, which is where they are
					// attached below, not from the runtime's own DataCache.
					if (currentPerformItems != null)
					{
						currentPerformItems.AddOrderEvent -= AddOrderEvent;
						TradeHistory.DataCache2 cache = global::Charting.UserSession.Current.DCache;
						cache.OpenOrdersCache.OrderRemoved -= OnOrderRemoved;
						cache.OpenOrdersCache.HedgePositionClosed -= PositionHs_RemoveOrderEvent;
						cache.OpenOrdersCache.NetPositionClosed -= PositionNett_RemoveOrderEvent;
					}
					// A runtime that is not IAccountPerformItems becomes null here, so the table
					// is cleared and nothing is subscribed.
					currentPerformItems = value as IAccountPerformItems;
					populate();
					// Handlers are attached only for a connected runtime; a disconnected one still
					// has its rows loaded by populate.
					if (currentPerformItems != null && ((IConnectable)currentPerformItems).IsConnected)
					{
						currentPerformItems.AddOrderEvent += AddOrderEvent;
						TradeHistory.DataCache2 cache = global::Charting.UserSession.Current.DCache;
						cache.OpenOrdersCache.OrderRemoved += OnOrderRemoved;
						cache.OpenOrdersCache.HedgePositionClosed += PositionHs_RemoveOrderEvent;
						cache.OpenOrdersCache.NetPositionClosed += PositionNett_RemoveOrderEvent;
					}
				}
				catch (Exception ex)
				{
					Utils.LogException(ex);
				}
			}
		}
		
		public OrdersPanel(AppContext app) : base(app)
        {
			// runner is null when no BuilderManager instance exists; OnOrderRemoved treats that as
			// "not running".
			runner = BuilderManager.Instance != null ? BuilderManager.Instance.Runner : null;
			jbInit();
			PositionStore.ShowTableDataLoadIndicator = false;
			Localize();
			IsColumnManagerAvailable = false;
			ScrollAllowed = false;
			MoveAllowed = false;
			ThemeChanged();
		}

        protected override void OnConnectToCore()
        {
            base.OnConnectToCore();
			BuilderManager.Instance.Runner.StateChanged += Runner_StateChanged;
		}

        protected override void OnDisconnectFromCore()
        {
            base.OnDisconnectFromCore();
            BuilderManager.Instance.Runner.StateChanged -= Runner_StateChanged;
        }

        public override void populate()
		{
			base.populate();
			PositionStore.ResetRows();
			// Orders are read from the business object's DataCache; an empty cache leaves the
			// table empty after the reset.
			if (currentPerformItems != null && currentPerformItems.BusinessObject != null)
			{
				PositionStore.IsLiveUpdating = true;
				foreach (OrderTypes.ProtectiveOrder order in ((DataCacheBusinessObject)currentPerformItems.BusinessObject).DataCache.OpenOrdersCache.Orders)
				{
					// With ShowSlTpOrders true every order passing the currency filter is shown;
					// otherwise SL and TP orders are also skipped.
					if (ShowSlTpOrders)
					{
						if (currentPerformItems.FilterByCurrency(((IKeyedItem)order).GetId()))
						{
							PositionStore.GetOrCreateRow(new OrderTableModel((ApplicationHost)null, order, global::Charting.AppContext.Instance.GetSettings()));
						}
					}
					else
					{
						if (currentPerformItems.FilterByCurrency(((IKeyedItem)order).GetId()) && !order.IsSLOrder &&
							!order.IsTPOrder)
						{
							PositionStore.GetOrCreateRow(new OrderTableModel((ApplicationHost)null, order, global::Charting.AppContext.Instance.GetSettings()));
						}
					}
				}
				PositionStore.IsLiveUpdating = false;
				PositionStore.RequestRepaint();
			}
		}

		public override String ToString()
		{
			return "BUILDERORDERSPANEL";
		}

		public override String PanelHeader
		{
			get { return Charting.Localization2.Translate("builder.orders"); }
		}
		
		public override void Localize()
		{
			base.Localize();
		}

		public override void jbInit()
		{
			PositionStore = new QuickTable();
			// The table binds to a template row with a null order and null settings; the column
			// indexes below refer to the columns this binding produces.
			PositionStore.BindTable(new OrderTableModel(global::Charting.UserSession.Current, (OrderTypes.ProtectiveOrder)null, (SessionSettings)null), this);
			PositionStore.Dock = DockStyle.Fill;
			PositionStore.AmountText = new QuickTable.AmountTextHandler(SetAmountText);
			PositionStore.PopupMenu = PopupMenu;
			PositionStore.SearchControlShowHideEnable = true;
			this.Controls.Add(PositionStore);

			PositionStore.tableColumns[11].DisplayIndex = 6;
			PositionStore.tableColumns[12].DisplayIndex = 8;
			PositionStore.tableColumns[26].Hidden = true;
			PositionStore.tableColumns[29].Hidden = true;
			PositionStore.tableColumns[30].Hidden = true;
			PositionStore.SortColumns();
			ToolStripMenuItem showSLTPMI = new ToolStripMenuItem(Charting.Localization2.Translate("panel.orders.menu.Show_SL/TP"));
			showSLTPMI.Click += new EventHandler(this.OnShowSlTpToggled);
			// The Tag holds the same string that ShowSlTpOrders and OnShowSlTpToggled pass to
			// GetMenuCommandById.
			showSLTPMI.Tag = "panel.orders.menu.Show_SL/TP";
			PopupMenu.Items.Add(showSLTPMI);
			// The item is shown only when the session allows FUNCTION_SLTP, and it starts checked.
			showSLTPMI.Visible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", (Account)null);
			showSLTPMI.Checked = true;
			BuildPopupMenu(false);
			HelpTopic = "builder.ordersPanel.helpIndex";
			CanAutoHide = false;
			ProcessHotkeysMenu();
		}

		public Boolean ShowSlTpOrders
		{
			get
			{
				ToolStripMenuItem item = GetMenuCommandById("panel.orders.menu.Show_SL/TP");
				// Example: with FUNCTION_SLTP allowed and the item checked this is true, but if
				// FeatureToggles is null, the function is denied or the item is not found, it is
				// false whatever the check state.
				return FeatureToggles != null && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", (Account)null) && item != null && item.Checked;
			}
		}
		public void OnShowSlTpToggled(Object sender, EventArgs e)
		{
			// A null sender, as from a call made outside the menu, is replaced by the menu item
			// looked up by id; if none exists nothing changes.
			if (sender == null)
			{
				sender = GetMenuCommandById("panel.orders.menu.Show_SL/TP");
				if (sender == null)
					return;
			}
			ToolStripMenuItem mi = (ToolStripMenuItem)sender;
			mi.Checked = !mi.Checked;
			// Toggling rebuilds the whole table, so SL/TP rows appear or disappear at once.
			populate();
		}
		
		public override void destroy()
		{
			runner = null;
			// Detaches the same handlers as the setter, but keeps currentPerformItems and does not
			// repopulate.
			if (currentPerformItems != null)
			{
				currentPerformItems.AddOrderEvent -= AddOrderEvent;
				TradeHistory.DataCache2 cache = global::Charting.UserSession.Current.DCache;
				cache.OpenOrdersCache.OrderRemoved -= OnOrderRemoved;
				cache.OpenOrdersCache.HedgePositionClosed -= PositionHs_RemoveOrderEvent;
				cache.OpenOrdersCache.NetPositionClosed -= PositionNett_RemoveOrderEvent;
			}
			base.destroy();
		}

		public override void RecalculateTotal()
		{
			base.RecalculateTotal();
		}
		
		public override void preparePopup()
		{
			base.preparePopup();
			GetMenuCommandById("panel.orders.menu.Show_SL/TP");
		}

		public override void UpdateSettings(Boolean showLots)
		{
			if(PositionStore != null)
				PositionStore.UpdateAllItems(false);
			base.UpdateSettings(showLots);
		}

		void AddOrderEvent(Indicators.IScriptRuntime sender, OpenOrderMessage message)
		{
			// Each early return logs its reason through Utils.DebugPrint and leaves the table as
			// it is.
			if (message == null || FeatureToggles == null || PositionStore == null)
			{
				Utils.DebugPrint("BuilderOrdersPanel::AddOrderEvent::Reason:message == null || FApp == null || quickTable == null");
				return;
			}
			if (currentPerformItems == null || currentPerformItems.BusinessObject == null || ((DataCacheBusinessObject)currentPerformItems.BusinessObject).DataCache == null)
			{
				Utils.DebugPrint("BuilderOrdersPanel::AddOrderEvent::Reason:currentPerformItems == null || currentPerformItems.AccountValue == null || currentPerformItems.AccountValue.DataCache == null");
				return;
			}

			// The message carries only an order number; the full order is read from the cache, and
			// an order not found there adds no row.
			OrderTypes.ProtectiveOrder rec = ((DataCacheBusinessObject)currentPerformItems.BusinessObject).DataCache.OpenOrdersCache.GetOrderById(message.OrderNumber);
			if (rec == null)
				return;
			// This is the same filter populate applies, combined in one condition.
			if (currentPerformItems.FilterByCurrency(((IKeyedItem)rec).GetId()) && (ShowSlTpOrders || (!rec.IsSLOrder && !rec.IsTPOrder)))
			{
				PositionStore.GetOrCreateRow(new OrderTableModel((ApplicationHost)null, rec, global::Charting.AppContext.Instance.GetSettings()));
			}
        }

        void OnOrderRemoved(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
        {
            // While the runner is running, removals are ignored unless its debugging step is
            // BeforeStart or PassedValidation; a null runner, a runner that is not running or a
            // null AppState lets the removal through.
            if (runner != null && runner.IsRunning && runner.AppState != null &&
                runner.AppState.DebuggingStep != DebuggingStep.BeforeStart &&
                runner.AppState.DebuggingStep != DebuggingStep.PassedValidation)
                return;
            if (order == null)
                return;
            // Removes the row keyed by the order id; this matches the key the rows were created
            // under.
            PositionStore.RemoveRow(((IKeyedItem)order).GetId());
        }
        void PositionHs_RemoveOrderEvent(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            // A closed hedge position removes the row of its close order.
            OnOrderRemoved(sender, position.GetCloseOrder());
        }
        void PositionNett_RemoveOrderEvent(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            // A closed net position removes the row of its own order.
            OnOrderRemoved(sender, position.GetOrder());
        }

        private void Runner_StateChanged(object sender, EventArgs e)
        {
        }
    }
}
