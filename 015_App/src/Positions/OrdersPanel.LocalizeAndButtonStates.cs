/*
 * Provides the order panel's static cancel helpers and keeps its toolbar and context menu in step
 * with the orders and trading permissions. The two cancel helpers read market positions from the
 * session's open-orders cache and pass either one chosen id or the whole list to
 * SubmitOrderAction. Each context menu item carries its translation key as its Tag, and
 * OnMenuItemCheckedChanged uses that key to show or hide the matching toolbar button.
 * UpdateButtonStates then enables buttons from the current selection, the full order list and
 * permission checks; menu changes, Localize and OnShown all lead back to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Accounts;
using App.Panels;
using Connection;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Resources;
using Screens;
using TableRow = QuickTableControls.TableRow;

using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
using OrderExecutionHelper = OrderTypes.OrderStatusMapper;
namespace Positions
{
	[ScreenName("OrdersPanel")]
	public partial class OrdersPanel : ApplicationPanelBase
	{
		/// <summary>
		/// Submits an action for only the newest market position of this instrument and account,
		/// chosen by creation time; nothing is sent when there are none.
		/// </summary>
		public static void CancelMostRecent(IInstrument instrument, Account account, PlacedFrom placeFrom)
		{
			List<OrderTypes.ProtectiveOrder> marketPositions = global::Charting.UserSession.Current.DCache.OpenOrdersCache.GetMarketPositions(instrument, account.AccountId);
			if (marketPositions.Count == 0)
				return;
			// Linear scan for the largest creation tick count. The comparison is strict, so on a
			// tie the earlier list entry wins: ticks [5, 9, 9] pick index 1.
			OrderTypes.ProtectiveOrder latestPosition = marketPositions[0];
			for (int index = 1; index < marketPositions.Count; ++index)
			{
				var position = marketPositions[index];
				if (latestPosition.GetCreationTime().Ticks < position.GetCreationTime().Ticks)
					latestPosition = position;
			}
			// This path passes a single id and no position list, while CancelAllForInstrument
			// passes the position list and no ids.
			int cancelType = 8;
			IInstrument instrument1 = instrument;
			Account account1 = account;
			List<string> stringList = new List<string>();
			stringList.Add(latestPosition.GetId());
			SubmitOrderAction(cancelType, instrument1, account1, stringList, null, OrderActions.DispatchClosedPositionNotice, placeFrom);
		}

		/// <summary>
		/// Passes every cached market position for the instrument and account to SubmitOrderAction.
		/// There is no empty check here, so an empty list is passed on as it is.
		/// </summary>
		public static void CancelAllForInstrument(IInstrument instrument, Account account, PlacedFrom placeFrom)
		{
			List<OrderTypes.ProtectiveOrder> marketPositions = global::Charting.UserSession.Current.DCache.OpenOrdersCache.GetMarketPositions(instrument, account.AccountId);
			int num = 1;
			IInstrument instrument1 = instrument;
			Account account1 = account;
			List<OrderTypes.ProtectiveOrder> positions = marketPositions;
			SubmitOrderAction(num, instrument1, account1, null, positions, OrderActions.DispatchClosedPositionNotice, placeFrom);
		}

		/// <summary>
		/// Can be called from any thread. Off the UI thread it queues itself through BeginInvoke
		/// with the same argument, so the dialog is always shown on the control's thread.
		/// </summary>
		private void ShowOrderError(CloseRequest parameter)
		{
			try
			{
				if (InvokeRequired)
				{
					BeginInvoke(new CloseCallback(ShowOrderError), new object[]
					{
						parameter
					});
				}
				else if (parameter != null && !string.IsNullOrEmpty(parameter.Message) && parameter.Message.IndexOf("error") != -1)
				{
					Utils.ShowError(parameter.Message);
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Reapplies translated text to all eleven menu items and toolbar buttons, plus tooltips
		/// for the buttons, then refreshes the instrument cell of every row. Menu item N and
		/// toolbar button N always share the same key.
		/// </summary>
		public override void Localize()
		{
			menuItem1.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelAllButton");
			menuItem2.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelBuyButton");
			menuItem3.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelSellButton");
			menuItem4.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelStopsButton");
			menuItem5.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelLimitsButton");
			menuItem6.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelDayButton");
			menuItem7.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelGTCButton");
			menuItem8.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelSelectedButton");
			menuItem9.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelByInstrumentButton");
			menuItem10.Text = Charting.Localization2.Translate("panels.orders.buttons.ModifyOrder");
			menuItem11.Text = Charting.Localization2.Translate("panels.orders.buttons.AsMarket");
			toolBarButton1.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelAllButton");
			toolBarButton2.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelBuyButton");
			toolBarButton3.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelSellButton");
			toolBarButton4.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelStopsButton");
			toolBarButton5.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelLimitsButton");
			toolBarButton6.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelDayButton");
			toolBarButton7.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelGTCButton");
			toolBarButton8.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelSelectedButton");
			toolBarButton9.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelByInstrumentButton");
			toolBarButton10.Text = Charting.Localization2.Translate("panels.orders.buttons.ModifyOrder");
			toolBarButton11.Text = Charting.Localization2.Translate("panels.orders.buttons.AsMarket");
			toolBarButton1.Tooltip = Charting.Localization2.Translate("panels.orders.buttons.CancelAllButton.tooltip");
			toolBarButton2.Tooltip = Charting.Localization2.Translate("panels.orders.buttons.CancelBuyButton.tooltip");
			toolBarButton3.Tooltip = Charting.Localization2.Translate("panels.orders.buttons.CancelSellButton.tooltip");
			toolBarButton4.Tooltip = Charting.Localization2.Translate("panels.orders.buttons.CancelStopsButton.tooltip");
			toolBarButton5.Tooltip = Charting.Localization2.Translate("panels.orders.buttons.CancelLimitsButton.tooltip");
			toolBarButton6.Tooltip = Charting.Localization2.Translate("panels.orders.buttons.CancelDayButton.tooltip");
			toolBarButton7.Tooltip = Charting.Localization2.Translate("panels.orders.buttons.CancelGTCButton.tooltip");
			toolBarButton8.Tooltip = Charting.Localization2.Translate("panels.orders.buttons.CancelSelectedButton.tooltip");
			toolBarButton9.Tooltip = Charting.Localization2.Translate("panels.orders.buttons.CancelByInstrumentButton.tooltip");
			toolBarButton10.Tooltip = Charting.Localization2.Translate("panels.orders.buttons.ModifyOrder.tooltip");
			toolBarButton11.Tooltip = Charting.Localization2.Translate("panels.orders.buttons.AsMarketButton.tooltip");
			
			// The row refresh runs inside BeginUpdate and EndUpdate. The finally block always ends
			// the update, even when a row throws and the catch swallows the error.
			if (PositionStore != null)
			{
				PositionStore.BeginUpdate();
				try
				{
					foreach (TableRow item2 in PositionStore.Rows)
					{
						OrderTableModel item = item2.Item as OrderTableModel;
						if (item != null)
						{
							// Only rows whose Item is an OrderTableModel are refreshed; other row
							// items are skipped.
							this.UpdateInstrumentColumn(item);
						}
					}
				}
				catch
				{
				}
				finally
				{
					PositionStore.EndUpdate(null);
				}
			}
			
			// The base call runs last, after this panel's own text and rows are updated.
			base.Localize();
		}
		
		/// <summary>
		/// Rewrites cell 0 of the row from the order's instrument. A null CurrentOrder passes null
		/// to Utils.GetInstrumentText.
		/// </summary>
		private void UpdateInstrumentColumn(OrderTableModel orderItem)
		{
			if (orderItem != null)
			{
				orderItem.Row.Cells[0, true].FormattedText = Utils.GetInstrumentText(orderItem.CurrentOrder?.GetInstrument());
			}
		}
		
		/// <summary>
		/// Copies the order's Comment into cell 52 of its row; with no current order the cell text
		/// becomes null.
		/// </summary>
		private void UpdateSecondaryColumn(OrderTableModel orderItem)
		{
			if (orderItem != null)
			{
				orderItem.Row.Cells[52, true].FormattedText = orderItem.CurrentOrder?.Comment;
			}
		}
		
		/// <summary>
		/// After the base handling, appends a translated filtered suffix to the texts of buttons 1
		/// through 7 only. Buttons 8 to 11 keep their own text; button 9's text is set by
		/// UpdateButtonStates instead.
		/// </summary>
		public override void SetAmountText(string text, bool hasFilter, string filterStr)
		{
			base.SetAmountText(text, hasFilter, filterStr);
			// With no filter the suffix stays empty, so the texts match what Localize sets.
			string str = "";
			if (hasFilter)
			{
				str = " " + Charting.Localization2.Translate("panels.orders.buttons.filtered");
			}
			this.toolBarButton1.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelAllButton") + str;
			this.toolBarButton2.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelBuyButton") + str;
			this.toolBarButton3.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelSellButton") + str;
			this.toolBarButton4.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelStopsButton") + str;
			this.toolBarButton5.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelLimitsButton") + str;
			this.toolBarButton6.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelDayButton") + str;
			this.toolBarButton7.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelGTCButton") + str;
		}
		
		/// <summary>
		/// Recomputes toolbar visibility and enabled states. Every exception is swallowed, so a
		/// failure leaves the buttons as they were.
		/// </summary>
		private void UpdateButtonStates()
		{
			try
			{
				if (PositionStore == null || !ShowToolBar)
					return;
				// In read-only mode every AdvancedButton in the first control of toolBarPanel is
				// disabled and the order buttons are hidden, and the method returns before any
				// other state is computed.
				if (Utils.IsReadOnlyMode)
				{
					ButtonPanel panel = toolBarPanel.Controls[0] as ButtonPanel;
					for (int index = 0; index < panel.Buttons.Count; index++)
					{
						AdvancedButton control = panel.Buttons[index] as AdvancedButton;
						if (control != null)
							control.Enabled = false;
					}
					orderSource.ButtonsVisible = false;
					return;
				}
				// When general trading is not allowed and restrictCloseAll is set, button 1 is
				// hidden and menu item 1 is unchecked. The uncheck raises CheckedChanged, which
				// calls this method again; on that pass the item is already unchecked, so no
				// further event fires.
				if (!TradeHistory.TradeAllowance.CheckGeneralTrading(false, false).IsAllowed && restrictCloseAll)
				{
					this.toolBarButton1.Visible = false;
					if (this.menuItem1 != null)
						this.menuItem1.Checked = false;
				}
				// Selection-based buttons are updated only when the first selected row is an
				// OrderTableModel. A selection of other row types leaves buttons 8 to 11 as they
				// were.
				if (PositionStore.SelectedRows.Count > 0)
				{
					ArrayList path2_1 = PositionStore.SelectedRows;
					// The cancel and execute-at-market checks use all visible orders, while the
					// modify check and the instrument name use only the first selected order.
					List<OrderTypes.ProtectiveOrder> pathr2_1 = GetVisibleOrders();
					
					if (PositionStore.SelectedRows[0] is OrderTableModel)
					{
						OrderTypes.ProtectiveOrder path2_2 = ((OrderTableModel)path2_1[0]).CurrentOrder;
						List<Account> account2 = new List<Account>();
						account2.Add(path2_2.GetAccount());
						this.toolBarButton9.Enabled = TradeHistory.TradeAllowance.CheckOrdersCancel(pathr2_1.ToArray()).IsBlocked;
						this.toolBarButton8.Enabled = TradeHistory.TradeAllowance.CheckOrdersCancel(pathr2_1.ToArray()).IsBlocked;
						this.toolBarButton10.Enabled = TradeHistory.TradeAllowance.CheckOrderModify(path2_2).IsAllowed;
						string itemModifyMessage = null;
						int num = this.CountSingleOrders(pathr2_1, out itemModifyMessage);
						// When CountSingleOrders returns zero or less, button 11 takes its state
						// from a result created with a fixed message. Otherwise it uses the
						// execute-at-market check over the visible orders.
						this.toolBarButton11.Enabled = num <= 0 ? TradeHistory.TradeAccessResult.Create("Unable to modify order opened through MAM panel").IsAllowed : TradeHistory.TradeAllowance.CheckOrdersExecuteAtMarket(pathr2_1.ToArray()).IsBlocked;
						string str1 = path2_2.GetInstrument()?.DisplayName ?? "";
						// Button 9's text gains the selected order's instrument display name, or
						// an empty suffix when there is no instrument.
						this.toolBarButton9.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelByInstrumentButton") + " " + str1;
					}
				}
				else
				{
					// With nothing selected, the four selection buttons are disabled and button 9
					// goes back to its plain translated text.
					this.toolBarButton9.Enabled = this.toolBarButton11.Enabled = this.toolBarButton8.Enabled = this.toolBarButton10.Enabled = false;
					this.toolBarButton9.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelByInstrumentButton");
				}
				// With no rows, or when the session does not allow the FUNCTION_TRADING function,
				// buttons 1 to 7 are all disabled without scanning any orders.
				if (PositionStore.Rows.Count == 0 || !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING"))
				{
					this.toolBarButton1.Enabled = this.toolBarButton2.Enabled = this.toolBarButton3.Enabled = this.toolBarButton4.Enabled = this.toolBarButton5.Enabled = this.toolBarButton6.Enabled = this.toolBarButton7.Enabled = false;
				}
				else
				{
					// Each of the six flags records whether at least one order meets one fixed
					// test, and flags 1 to 6 drive buttons 2 to 7. The first flag only depends on
					// whether the full order list is non-empty and drives button 1.
					bool isAnySelected = false;
					bool isAnySelected1 = false;
					bool isAnySelected2 = false;
					bool isAnySelected3 = false;
					bool isAnySelected4 = false;
					bool isAnySelected5 = false;
					bool isAnySelected6 = false;
					List<OrderTypes.ProtectiveOrder> path2_3 = GetAllOrders();
					isAnySelected = path2_3.Count > 0;
					for (int index = 0; index < path2_3.Count; index++)
					{
						// Stops scanning once all six tests have matched. The check runs at the
						// top of each pass, so a match on the last order simply ends the loop.
						if (isAnySelected1 & isAnySelected2 & isAnySelected3 & isAnySelected4 & isAnySelected5 & isAnySelected6)
						{
							break;
						}
						OrderTypes.ProtectiveOrder tags = path2_3[index];
						if (tags != null)
						{
							// Worked case: orders with side 10000 and time in force 10011 set
							// flags 1 and 5, so buttons 1, 2 and 6 are enabled and buttons 3, 4, 5
							// and 7 are disabled.
							if (!isAnySelected1 && tags.GetSide() == 10000)
								isAnySelected1 = true;
							if (!isAnySelected2 && tags.GetSide() == 10001)
								isAnySelected2 = true;
							if (!isAnySelected3 && tags.GetOrderType() == 10073)
								isAnySelected3 = true;
							if (!isAnySelected4 && OrderExecutionHelper.IsLimitOrderType(tags.GetOrderType()))
								isAnySelected4 = true;
							if (!isAnySelected5 && tags.GetTimeInForce() == 10011)
								isAnySelected5 = true;
							if (!isAnySelected6 && tags.GetTimeInForce() == 10008)
								isAnySelected6 = true;
						}
					}
					this.toolBarButton1.Enabled = isAnySelected;
					this.toolBarButton2.Enabled = isAnySelected1;
					this.toolBarButton3.Enabled = isAnySelected2;
					this.toolBarButton4.Enabled = isAnySelected3;
					this.toolBarButton5.Enabled = isAnySelected4;
					this.toolBarButton6.Enabled = isAnySelected5;
					this.toolBarButton7.Enabled = isAnySelected6;
				}
				// The read-only branch has already returned, so this line always shows the order
				// buttons here.
				orderSource.ButtonsVisible = !Utils.IsReadOnlyMode;
			}
			catch { }
		}
		
		/// <summary>
		/// Button states are computed before the base OnShown runs, so the first display already
		/// reflects the orders.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			this.UpdateButtonStates();
			base.OnShown(e);
		}
		
		/// <summary>
		/// Fixes the button height at 22 and bounds its width between 98 and 360. The button starts
		/// hidden until its menu item's checked state shows it, and it is added to orderSource's
		/// button list.
		/// </summary>
		private void ConfigureButton(AdvancedButton button)
		{
			button.Size = new Size(120, 22);
			button.Style = AdvancedButtonStyle.ToolbarHotButtons;
			button.MaximumSize = new Size(360, 22);
			button.MinimumSize = new Size(98, 22);
			button.Visible = false;
			orderSource.Buttons.Add(button);
			button.AutoSize = true;
		}
		
		/// <summary>
		/// Adds the item to the context menu. CheckOnClick lets each click toggle it, which raises
		/// CheckedChanged and so changes the matching button's visibility.
		/// </summary>
		private void AddMenuItem(ToolStripMenuItem mi)
		{
			this.contextMenu.Items.Add(mi);
			mi.CheckOnClick = true;
			mi.CheckedChanged += new EventHandler(OnMenuItemCheckedChanged);
			mi.MouseDown += new MouseEventHandler(OnMenuItemMouseDown);
		}
		
		/// <summary>
		/// Records that a mouse press landed on a menu item; this handler only sets the flag.
		/// </summary>
		private void OnMenuItemMouseDown(object sender, MouseEventArgs e)
		{
			this.isMenuMouseDown = true;
		}
		
		/// <summary>
		/// Maps the item's Tag key to toolbar buttons 1 to 11 by the same numbering as the menu
		/// items. A button is shown only while its item is both checked and Available.
		/// </summary>
		private void OnMenuItemCheckedChanged(object sender, EventArgs e)
		{
			if (sender is ToolStripMenuItem)
			{
				ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
				switch ((string)toolStripMenuItem.Tag)
				{
					case "panels.orders.buttons.CancelAllButton":
						// Cancel All also requires the general trading check to pass, so a checked
						// item can still leave this button hidden.
						this.toolBarButton1.Visible = toolStripMenuItem.Checked && TradeHistory.TradeAllowance.CheckGeneralTrading(false, true).IsAllowed && toolStripMenuItem.Available;
						break;
					case "panels.orders.buttons.CancelBuyButton":
						this.toolBarButton2.Visible = toolStripMenuItem.Checked && toolStripMenuItem.Available;
						break;
					case "panels.orders.buttons.CancelSellButton":
						this.toolBarButton3.Visible = toolStripMenuItem.Checked && toolStripMenuItem.Available;
						break;
					case "panels.orders.buttons.CancelStopsButton":
						this.toolBarButton4.Visible = toolStripMenuItem.Checked && toolStripMenuItem.Available;
						break;
					case "panels.orders.buttons.CancelLimitsButton":
						this.toolBarButton5.Visible = toolStripMenuItem.Checked && toolStripMenuItem.Available;
						break;
					case "panels.orders.buttons.CancelDayButton":
						this.toolBarButton6.Visible = toolStripMenuItem.Checked && toolStripMenuItem.Available;
						break;
					case "panels.orders.buttons.CancelGTCButton":
						this.toolBarButton7.Visible = toolStripMenuItem.Checked && toolStripMenuItem.Available;
						break;
					case "panels.orders.buttons.CancelSelectedButton":
						this.toolBarButton8.Visible = toolStripMenuItem.Checked && toolStripMenuItem.Available;
						break;
					case "panels.orders.buttons.CancelByInstrumentButton":
						this.toolBarButton9.Visible = toolStripMenuItem.Checked && toolStripMenuItem.Available;
						break;
					case "panels.orders.buttons.ModifyOrder":
						this.toolBarButton10.Visible = toolStripMenuItem.Checked && toolStripMenuItem.Available;
						break;
					case "panels.orders.buttons.AsMarket":
						this.toolBarButton11.Visible = toolStripMenuItem.Checked && toolStripMenuItem.Available;
						break;
				}
				// Runs for every checked change, even when the Tag matches no case, so enabled
				// states always follow the new visibility.
				this.UpdateButtonStates();
			}
		}
		
		/// <summary>
		/// Registers the eleven items in order. The Tag is assigned before Checked is set to true,
		/// so the CheckedChanged raised by that assignment already finds a key and shows the
		/// button.
		/// </summary>
		private void BuildContextMenu()
		{
			if (this.contextMenu == null)
				return;
			AddMenuItem(this.menuItem1);
			this.menuItem1.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelAllButton");
			this.menuItem1.Tag = "panels.orders.buttons.CancelAllButton";
			AddMenuItem(this.menuItem2);
			this.menuItem2.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelBuyButton");
			this.menuItem2.Tag = "panels.orders.buttons.CancelBuyButton";
			AddMenuItem(this.menuItem3);
			this.menuItem3.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelSellButton");
			this.menuItem3.Tag = "panels.orders.buttons.CancelSellButton";
			AddMenuItem(this.menuItem4);
			this.menuItem4.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelStopsButton");
			this.menuItem4.Tag = "panels.orders.buttons.CancelStopsButton";
			// Items 4, 5, 8, 10 and 11 start checked, so their buttons are shown. The other items
			// start unchecked, and their buttons stay hidden as set in ConfigureButton.
			this.menuItem4.Checked = true;
			AddMenuItem(this.menuItem5);
			this.menuItem5.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelLimitsButton");
			this.menuItem5.Tag = "panels.orders.buttons.CancelLimitsButton";
			this.menuItem5.Checked = true;
			AddMenuItem(this.menuItem6);
			this.menuItem6.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelDayButton");
			this.menuItem6.Tag = "panels.orders.buttons.CancelDayButton";
			AddMenuItem(this.menuItem7);
			this.menuItem7.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelGTCButton");
			this.menuItem7.Tag = "panels.orders.buttons.CancelGTCButton";
			AddMenuItem(this.menuItem8);
			this.menuItem8.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelSelectedButton");
			this.menuItem8.Tag = "panels.orders.buttons.CancelSelectedButton";
			this.menuItem8.Checked = true;
			AddMenuItem(this.menuItem9);
			this.menuItem9.Text = Charting.Localization2.Translate("panels.orders.buttons.CancelByInstrumentButton");
			this.menuItem9.Tag = "panels.orders.buttons.CancelByInstrumentButton";
			AddMenuItem(this.menuItem10);
			this.menuItem10.Text = Charting.Localization2.Translate("panels.orders.buttons.ModifyOrder");
			this.menuItem10.Tag = "panels.orders.buttons.ModifyOrder";
			this.menuItem10.Checked = true;
			AddMenuItem(this.menuItem11);
			this.menuItem11.Text = Charting.Localization2.Translate("panels.orders.buttons.AsMarket");
			this.menuItem11.Tag = "panels.orders.buttons.AsMarket";
			this.menuItem11.Checked = true;
			// Availability is updated only after every item is added and tagged.
			UpdateMenuAvailability();
		}
	}
}
