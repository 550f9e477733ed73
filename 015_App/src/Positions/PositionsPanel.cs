/*
 * Keeps a table of open positions in step with the user session's data cache. OnConnectToCore
 * subscribes handlers to the cache and to ActionGate, and OnDisconnectFromCore detaches the same
 * set. Until IsPopulated is true, added and removed positions are only buffered in pendingAdds and
 * pendingRemovals, keyed by item id; after that, rows are created or removed directly. Stop-loss
 * and take-profit changes are queued in pendingOrders under pendingOrdersLock and drained by
 * RecalculateTotal, which refreshes the rows of matching positions. IsInitialLoad makes the next
 * RecalculateTotal reapply the account currency.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.legacy;
using com.TalnoNor.Trading.controls.QuickTrader;
using com.TalnoNor.Trading.forms;
using com.TalnoNor.Trading.TerminalControl.Attributes;
using com.TalnoNor.Trading.util;
using Accounts;
using AccountSelection;
using App.Panels;
using ChartControls;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Resources;
using RssManagement;
using TableRow = QuickTableControls.TableRow;
using AccountChangedHandler = TradeHistory.PositionEventHandler;
using PositionChangedHandler = TradeHistory.OrderUpdateHandler;
using DataEventHandler = TradeHistory.OrderEventHandler;

namespace Positions
{
	[ScreenName("PositionsPanel")]
	public partial class PositionsPanel : ApplicationPanelBase
	{
		/// <summary>
		/// While Utils.IsReadOnlyMode is on, the getter returns null instead of the action list, so
		/// callers get no actions at all.
		/// </summary>
		public override List<ActionInfo> GetActions
		{
			get
			{
				bool tradingLocked = Utils.IsReadOnlyMode;
				if (tradingLocked)
				{
					return null;
				}
				return this.actionList;
			}
		}
		/// <summary>
		/// The fields are created before jbInit runs, and PositionStore is used without a null
		/// check after it, so that order has to stay.
		/// </summary>
		public PositionsPanel(Charting.AppContext application, bool satelite) : base(application, satelite)
		{
			// Set here so that the first RecalculateTotal calls ApplyAccountCurrency once.
			this.IsInitialLoad = true;
			// Concurrent dictionaries let the add and remove handlers call TryAdd and TryRemove
			// without a lock.
			this.pendingAdds = new ConcurrentDictionary<string, OrderTypes.Position2>();
			this.pendingRemovals = new ConcurrentDictionary<string, OrderTypes.Position2>();
			// This is a plain list, so every read and write of it takes pendingOrdersLock, in
			// QueueOrderUpdate and in RecalculateTotal.
			this.pendingOrders = new List<OrderTypes.ProtectiveOrder>();
			this.pendingOrdersLock = new object();
			this.searchPanel = new SearchStripPanel();
			this.buttonsPanel = new Panel();
			this.actionToolStrip = new ChartActionToolStrip();
			this.orderButtonPanel = new ButtonPanel();
			this.totalLabel = new AdvancedLabel();
			this.actionButton1 = new AdvancedButton { IsTradingButton = true };
			this.actionButton2 = new AdvancedButton { IsTradingButton = true };
			this.actionButton3 = new AdvancedButton { IsTradingButton = true };
			this.actionButton4 = new AdvancedButton { IsTradingButton = true };
			this.actionButton5 = new AdvancedButton { IsTradingButton = true };
			this.actionButton6 = new AdvancedButton { IsTradingButton = true };
			this.actionButton7 = new AdvancedButton { IsTradingButton = true };
			this.actionButton8 = new AdvancedButton { IsTradingButton = true };
			this.actionButton9 = new AdvancedButton { IsTradingButton = true };
			this.actionButton10 = new AdvancedButton { IsTradingButton = true };
			this.actionButton11 = new AdvancedButton { IsTradingButton = true };
			this.actionButton12 = new AdvancedButton { IsTradingButton = true };
			this.actionButton13 = new AdvancedButton { IsTradingButton = true };
			this.menuItem1 = new ToolStripMenuItem();
			this.menuItem2 = new ToolStripMenuItem();
			this.menuItem3 = new ToolStripMenuItem();
			this.menuItem4 = new ToolStripMenuItem();
			this.menuItem5 = new ToolStripMenuItem();
			this.menuItem6 = new ToolStripMenuItem();
			this.menuItem7 = new ToolStripMenuItem();
			this.menuItem8 = new ToolStripMenuItem();
			this.menuItem9 = new ToolStripMenuItem();
			this.menuItem10 = new ToolStripMenuItem();
			this.menuItem11 = new ToolStripMenuItem();
			this.menuItem12 = new ToolStripMenuItem();
			this.menuItem13 = new ToolStripMenuItem();
			this.menuSeparator1 = new ToolStripSeparator();
			this.menuSeparator2 = new ToolStripSeparator();
			this.menuSeparator3 = new ToolStripSeparator();
			this.menuSeparator4 = new ToolStripSeparator();
			this.placedFrom = PlacedFrom.POSITIONS_PANEL_HOT_BTN;
			this.IsSymbolInfoEnabled = true;
			this.ViewMode = PanelViewMode.Grid;
			this.jbInit();
			this.UpdatePanelName();
			this.PositionStore.AllowGrouping = true;
			this.PositionStore.AllowSorting = true;
			// The ShowToolBar setter combines its value with this flag, so a hidden localizer key
			// keeps the toolbar off whatever is requested.
			this.ToolbarAllowed = !Localizer.IsHidden("panel.positions.menu.ShowToolbar");
			this.SetUpSearchControl(null, this.searchPanel, false);
			// This goes through the overridden setter, which hides searchPanel and calls
			// SetUpSearchControl again with null, replacing the setup done on the line above.
			this.ShowToolBar = false;
		}
		public override string PanelHeader
		{
			get
			{
				return Charting.Localization2.Translate("panel.positions");
			}
		}
		/// <summary>
		/// True only when the store's current item is a PositionRow with InBaseCurrency set. It is
		/// false when there is no store, no current item, or an item of another type.
		/// </summary>
		private bool HasActiveOrder
		{
			get
			{
				PositionRow positionRow = this.PositionStore?.CurrentItem as PositionRow;
				return positionRow != null && positionRow.InBaseCurrency;
			}
		}
		/// <summary>
		/// This must remove exactly the handlers that OnConnectToCore adds, with the same
		/// event-to-handler pairs, so the two lists have to change together.
		/// </summary>
		protected override void OnDisconnectFromCore()
		{
			// Two cache events share each handler: added and opened go to the add handler, updated
			// and modified go to the update handler, and removed and closed go to the remove
			// handler.
			global::Charting.UserSession.Current.DCache.AddPositionEvent -= new AccountChangedHandler(this.BaseDataCache_AddPositionEvent);
			global::Charting.UserSession.Current.DCache.PositionOpenedEvent -= new AccountChangedHandler(this.BaseDataCache_AddPositionEvent);
			global::Charting.UserSession.Current.DCache.UpdatePositionEvent -= new AccountChangedHandler(this.BaseDataCache_UpdatePositionEvent);
			global::Charting.UserSession.Current.DCache.PositionModifiedEvent -= new AccountChangedHandler(this.BaseDataCache_UpdatePositionEvent);
			global::Charting.UserSession.Current.DCache.RemovePositionEvent -= new PositionChangedHandler(this.BaseDataCache_RemovePositionEvent);
			global::Charting.UserSession.Current.DCache.PositionClosedEvent -= new PositionChangedHandler(this.BaseDataCache_RemovePositionEvent);
			// Each of these four events reaches a handler that only calls RefreshRow for the given
			// position.
			global::Charting.UserSession.Current.DCache.PositionTotalFloatingChanged -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(this.OnPositionRowSync);
			global::Charting.UserSession.Current.DCache.BuyPositionTotalFloatingChanged -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(this.OnPositionRowChanged);
			global::Charting.UserSession.Current.DCache.SellPositionTotalFloatingChanged -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(this.OnPositionRowUpdate);
			global::Charting.UserSession.Current.DCache.ObjectModified -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(this.OnPositionRowRefresh);
			global::Charting.UserSession.Current.DCache.StopLossAndTakeProfitChanged -= new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>(this.QueueOrderUpdate);
			global::Charting.UserSession.Current.DCache.ManualOrderModified -= new DataEventHandler(this.QueueOrderUpdate);
			ActionGate.StateChanged -= new Action(this.RefreshPanelIfVisible);
			ActionGate.StateUpdated -= new Action(this.RefreshPanelIfVisible);
			base.OnDisconnectFromCore();
		}
		protected override void OnConnectToCore()
		{
			global::Charting.UserSession.Current.DCache.AddPositionEvent += new AccountChangedHandler(this.BaseDataCache_AddPositionEvent);
			global::Charting.UserSession.Current.DCache.PositionOpenedEvent += new AccountChangedHandler(this.BaseDataCache_AddPositionEvent);
			global::Charting.UserSession.Current.DCache.UpdatePositionEvent += new AccountChangedHandler(this.BaseDataCache_UpdatePositionEvent);
			global::Charting.UserSession.Current.DCache.PositionModifiedEvent += new AccountChangedHandler(this.BaseDataCache_UpdatePositionEvent);
			global::Charting.UserSession.Current.DCache.RemovePositionEvent += new PositionChangedHandler(this.BaseDataCache_RemovePositionEvent);
			global::Charting.UserSession.Current.DCache.PositionClosedEvent += new PositionChangedHandler(this.BaseDataCache_RemovePositionEvent);
			global::Charting.UserSession.Current.DCache.PositionTotalFloatingChanged += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(this.OnPositionRowSync);
			global::Charting.UserSession.Current.DCache.BuyPositionTotalFloatingChanged += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(this.OnPositionRowChanged);
			global::Charting.UserSession.Current.DCache.SellPositionTotalFloatingChanged += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(this.OnPositionRowUpdate);
			global::Charting.UserSession.Current.DCache.ObjectModified += new Action<TradeHistory.DataCache2, OrderTypes.Position2>(this.OnPositionRowRefresh);
			global::Charting.UserSession.Current.DCache.StopLossAndTakeProfitChanged += new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>(this.QueueOrderUpdate);
			global::Charting.UserSession.Current.DCache.ManualOrderModified += new DataEventHandler(this.QueueOrderUpdate);
			ActionGate.StateChanged += new Action(this.RefreshPanelIfVisible);
			ActionGate.StateUpdated += new Action(this.RefreshPanelIfVisible);
			base.OnConnectToCore();
		}
		/// <summary>
		/// The main window's timer: the rows whose positions told them of a change (a new quote, an
		/// update) take their values again; nothing else refreshes the table's changed rows.
		/// </summary>
		public override void UpdateItems()
		{
			this.PositionStore?.ProcessUpdates();
		}
		/// <summary>
		/// Queued protective orders are drained here. Rows are refreshed only for positions that a
		/// queued order matches, and the initial-load step runs afterwards.
		/// </summary>
		public override void RecalculateTotal()
		{
			base.RecalculateTotal();
			// The count is read without the lock as a cheap check. An order added just after it
			// stays in the list for a later call.
			bool flag = this.pendingOrders.Count > 0;
			if (flag)
			{
				OrderTypes.ProtectiveOrder[] array = null;
				try
				{
					// The snapshot is copied and cleared under the lock, so QueueOrderUpdate can
					// keep adding orders while rows are refreshed outside it.
					lock (this.pendingOrdersLock)
					{
						try
						{
							array = new OrderTypes.ProtectiveOrder[this.pendingOrders.Count];
							this.pendingOrders.CopyTo(array);
							this.pendingOrders.Clear();
						}
						catch
						{
						}
					}
					// Each position is refreshed at most once per call. For example, if queued
					// orders A and B both match position P, the break after A means RefreshRow(P)
					// runs only once.
					using (IEnumerator<OrderTypes.Position2> enumerator = this.GetPositionList().GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							OrderTypes.Position2 position = enumerator.Current;
							bool flag2 = position != null;
							if (flag2)
							{
								OrderTypes.ProtectiveOrder[] array2 = array;
								for (int i = 0; i < array2.Length; i++)
								{
									OrderTypes.ProtectiveOrder order = array2[i];
									// An order matches when it is non-null, a stop or limit order,
									// has order type 10001, has the same InstrumentDescription,
									// and holds the very same Symbol object as the position. This
									// is a reference comparison, not a value comparison.
									bool flag3 = order != null && order.IsStopOrLimitOrder() && order.GetOrderType() == 10001 && order.Instrument.InstrumentDescription == position.Instrument.InstrumentDescription && (object)order.Symbol == (object)position.Symbol;
									if (flag3)
									{
										this.RefreshRow(position);
										break;
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// The snapshot goes back into the queue so its orders are tried again. Rows
					// already refreshed before the failure may be refreshed a second time.
					Utils.LogException(ex);
					if (array != null)
					{
						lock (this.pendingOrdersLock)
						{
							this.pendingOrders.AddRange(array);
						}
					}
				}
			}
			// The flag is cleared before ApplyAccountCurrency, so the currency is applied once
			// until an add or remove handler sets the flag again.
			bool initialLoad = this.IsInitialLoad;
			if (initialLoad)
			{
				this.IsInitialLoad = false;
				this.ApplyAccountCurrency();
			}
		}
		/// <summary>
		/// This handles both StopLossAndTakeProfitChanged and ManualOrderModified. Off the UI
		/// thread it re-posts itself with the same arguments through BeginInvoke and returns; all
		/// later work runs on the table's thread.
		/// </summary>
		private void QueueOrderUpdate(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
		{
			try
			{
				bool flag = this.PositionStore == null;
				if (!flag)
				{
					bool invokeRequired = this.PositionStore.InvokeRequired;
					if (invokeRequired)
					{
						this.PositionStore.BeginInvoke(new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>(this.QueueOrderUpdate), new object[]
						{
							sender,
							order
						});
					}
					else
					{
						// Command buttons are refreshed only when actionButton2 is currently
						// disabled but the general trading check now allows trading. This
						// re-enables them without refreshing on every order event.
						bool flag2 = global::Charting.AppContext.Instance != null && !this.actionButton2.Enabled && TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed;
						if (flag2)
						{
							this.RefreshCommandButtons();
						}
						// Orders are queued only while the table column at index 44 is visible.
						// With it hidden, the order is dropped and RecalculateTotal has nothing to
						// match.
						bool visible = this.PositionStore.tableColumns[44].Visible;
						if (visible)
						{
							lock (this.pendingOrdersLock)
							{
								this.pendingOrders.Add(order);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}
		/// <summary>
		/// Finds the row by the position's item id and updates it only if it holds a PositionRow. A
		/// position with no row is ignored. Nothing here marshals to the UI thread.
		/// </summary>
		private void RefreshRow(OrderTypes.Position2 position)
		{
			TableRow row = this.PositionStore.FindRow(position.GetItemId());
			bool flag = row != null;
			if (flag)
			{
				PositionRow positionRow = row.Item as PositionRow;
				bool flag2 = positionRow != null;
				if (flag2)
				{
					row.updateItem(positionRow);
				}
			}
		}
		/// <summary>
		/// Taking PositionBase lets this method bind to the cache events typed with Position2, so
		/// the cast back succeeds for them. A null position throws inside RefreshRow, and that
		/// exception is swallowed here along with any other.
		/// </summary>
		private void OnPositionRowRefresh(TradeHistory.DataCache2 sender, OrderTypes.PositionBase baseOrderPosition)
		{
			bool flag = this.PositionStore == null;
			if (!flag)
			{
				try
				{
					this.RefreshRow((OrderTypes.Position2)baseOrderPosition);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Same as OnPositionRowRefresh; bound to SellPositionTotalFloatingChanged.
		/// </summary>
		private void OnPositionRowUpdate(TradeHistory.DataCache2 sender, OrderTypes.PositionBase baseOrderPosition)
		{
			bool flag = this.PositionStore == null;
			if (!flag)
			{
				try
				{
					this.RefreshRow((OrderTypes.Position2)baseOrderPosition);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Same as OnPositionRowRefresh; bound to BuyPositionTotalFloatingChanged.
		/// </summary>
		private void OnPositionRowChanged(TradeHistory.DataCache2 sender, OrderTypes.PositionBase baseOrderPosition)
		{
			bool flag = this.PositionStore == null;
			if (!flag)
			{
				try
				{
					this.RefreshRow((OrderTypes.Position2)baseOrderPosition);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Same as OnPositionRowRefresh; bound to PositionTotalFloatingChanged.
		/// </summary>
		private void OnPositionRowSync(TradeHistory.DataCache2 sender, OrderTypes.PositionBase baseOrderPosition)
		{
			bool flag = this.PositionStore == null;
			if (!flag)
			{
				try
				{
					this.RefreshRow((OrderTypes.Position2)baseOrderPosition);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Before population, a removal cancels a buffered add with the same id. For example, an
		/// add then a remove of id X leaves both buffers without X. A removal with no buffered add
		/// is recorded in pendingRemovals instead.
		/// </summary>
		protected virtual void BaseDataCache_RemovePositionEvent(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
		{
			bool flag = this.PositionStore == null;
			if (!flag)
			{
				try
				{
					bool flag2 = !this.IsPopulated;
					if (flag2)
					{
						OrderTypes.Position2 removedPosition;
						bool flag4 = !this.pendingAdds.TryRemove(position.GetItemId(), out removedPosition);
						if (flag4)
						{
							this.pendingRemovals.TryAdd(position.GetItemId(), position);
						}
					}
					else
					{
						TableRow tableRow = this.PositionStore.FindRow(position.GetItemId());
						bool flag3 = tableRow == null;
						if (!flag3)
						{
							PositionRow positionRow = tableRow.Item as PositionRow;
							bool flag5 = positionRow != null;
							if (flag5)
							{
								this.PositionStore.RemoveRow(positionRow.ItemId);
							}
							// This is checked after the row is gone, so it reflects whatever item
							// is current then. Account-currency reapplication is requested when
							// that item is not InBaseCurrency, the reverse of the condition in the
							// add handler.
							bool flag6 = !this.HasActiveOrder;
							if (flag6)
							{
								this.IsInitialLoad = true;
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
		protected virtual void BaseDataCache_AddPositionEvent(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
		{
			bool flag = this.PositionStore == null;
			if (!flag)
			{
				ActionGate actionGate = global::Charting.UserSession.Current.GetAccountSelection();
				// Positions whose account the action gate blocks, or that are not visible under the
				// current filter, are never added, neither buffered nor shown.
				bool flag2 = actionGate != null && actionGate.IsHiddenByMode(position.GetAccount(), false);
				if (!flag2)
				{
					bool flag3 = !this.IsPositionVisible(position);
					if (!flag3)
					{
						try
						{
							bool flag4 = !this.IsPopulated;
							if (flag4)
							{
								// TryAdd leaves an existing entry untouched, so a second add for
								// the same id before population keeps the first Position2 object.
								this.pendingAdds.TryAdd(position.GetItemId(), position);
							}
							else
							{
								TableRow row = this.PositionStore.GetOrCreateRow(this.CreatePositionItem(position, global::Charting.AppContext.Instance.GetSettings()));
								this.ApplyPositionTags(row, position);
								this.BuildPositionRow(row);
								// Reapplying the account currency on the next RecalculateTotal is
								// requested only when the current item is InBaseCurrency.
								bool flag5 = this.HasActiveOrder;
								if (flag5)
								{
									this.IsInitialLoad = true;
								}
							}
						}
						catch (Exception ex)
						{
							Utils.LogException(ex);
						}
					}
				}
			}
		}
		/// <summary>
		/// An orphaned position that already has a row is removed first. Every update then goes
		/// through the add handler, so its filters and its population buffering apply to updates
		/// too. Before population, the removal step runs only if a row already exists.
		/// </summary>
		protected virtual void BaseDataCache_UpdatePositionEvent(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
		{
			bool orphan = position.IsOrphan();
			if (orphan)
			{
				bool flag = this.PositionStore != null && this.PositionStore.FindRow(position.GetItemId()) != null;
				if (flag)
				{
					this.BaseDataCache_RemovePositionEvent(sender, position);
				}
			}
			this.BaseDataCache_AddPositionEvent(sender, position);
		}
		/// <summary>
		/// Nothing happens unless the workspace manager lists this panel. Otherwise the rows are
		/// reset before populate rebuilds them.
		/// </summary>
		private void RefreshPanelIfVisible()
		{
			bool flag = !TalnoNor.Workspaces.WorkspaceManager.Instance.GetItemsOfType<ApplicationPanelBase>().Contains(this);
			if (!flag)
			{
				this.PositionStore?.ResetRows();
				this.populate();
			}
		}
		/// <summary>
		/// Returns false for a null row, a non-PositionRow item or a null Position. Otherwise it
		/// returns true when the position itself is allowed, or when its stop and limit orders,
		/// evaluated together, are allowed.
		/// </summary>
		private static bool NeedsQuoteSubscription(TableRow row)
		{
			PositionRow positionRow = (row?.Item) as PositionRow;
			bool flag = positionRow?.Position == null;
			return !flag && (TradeHistory.TradeAllowance.EvaluatePosition(positionRow.Position).IsAllowed || TradeHistory.TradeAllowance.EvaluateOrders(new OrderTypes.ProtectiveOrder[]
			{
				positionRow.Position.GetStopOrder(),
				positionRow.Position.GetLimitOrder()
			}).IsAllowed);
		}
		public override string ToString()
		{
			return "POSITIONSPANEL";
		}
		/// <summary>
		/// The base stores value AND ToolbarAllowed, and searchPanel visibility mirrors that. For
		/// example, setting true while ToolbarAllowed is false leaves the toolbar off, hides the
		/// panel and passes null to SetUpSearchControl.
		/// </summary>
		public override bool ShowToolBar
		{
			get
			{
				return base.ShowToolBar;
			}
			set
			{
				this.searchPanel.Visible = (base.ShowToolBar = (value && this.ToolbarAllowed));
				this.SetUpSearchControl(null, this.ShowToolBar ? this.searchPanel : null, false);
			}
		}
		private bool ShowZeroPositions
		{
			get
			{
				return this.showZeroPositions;
			}
			// Every set repopulates the table, even when the value has not changed, and passes the
			// value on to NotCollapseAllGrp when a store exists.
			set
			{
				this.showZeroPositions = value;
				bool flag = this.PositionStore != null;
				if (flag)
				{
					this.PositionStore.NotCollapseAllGrp = value;
				}
				this.populate();
			}
		}
		protected virtual bool IsAsyncPopulate
		{
			get
			{
				return true;
			}
		}
	}
}
