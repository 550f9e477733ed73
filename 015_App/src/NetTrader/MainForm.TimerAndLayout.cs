/*
 * Drives the main window's periodic GUI refresh and keeps hosted panel views fitted to the space
 * left inside the form. Each timer tick first drains queued overnight-margin messages into
 * confirmation dialogs. It then uses two counters to stagger the work: totals and status every
 * seventh tick, rate updates twice per seven-tick cycle, item refreshes every third tick and
 * graphics on every tick. LayoutChildBounds computes the free client rectangle and applies it to
 * panels that do not show updates. The WindowState setter, OnResize, OnMove and the pending
 * OS-resize handling all route back into it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Panels;
using RssManagement;

namespace NetTrader
{
	[ControlName("NewNetTrader")]
	public partial class MainForm : MainFormBase, ILocalizable
	{
		/// <summary>
		/// Until the form is initialized and a current panel exists, the whole tick is skipped,
		/// including the base tick and both counter increments.
		/// </summary>
		protected override void GuiTimer_Tick(object sender, EventArgs e)
		{
			if (!this._Initialized)
			{
				return;
			}
			Workspace panelItem = MainWindowHost.CurrentPanelItem;
			if (panelItem == null)
			{
				return;
			}
			Workspace panelItem2 = this.ViewSettings;
			// ViewSettings gets its own totals update later; it is nulled when it is already the
			// current panel so it is not updated twice.
			if (panelItem == panelItem2)
			{
				panelItem2 = null;
			}
			// Count is read outside the lock as a cheap pre-check; the copy and the clear happen
			// under the lock so that no message is lost between them.
			if (AppContext3.Session.DCache != null && AppContext3.Session.DCache.lstQueuedMessage.Count > 0)
			{
				List<IOrderEntryView.OvernightMarginMessage> list = null;
				lock (AppContext3.Session.DCache.lstQueuedMessage)
				{
					// For users with FUNCTION_USERSADMIN the queue is still cleared, so their
					// messages are dropped without being shown.
					if (!AppContext2.AppContext.CurrentUser().Session.HasFunction("FUNCTION_USERSADMIN"))
					{
						list = new List<IOrderEntryView.OvernightMarginMessage>(AppContext3.Session.DCache.lstQueuedMessage);
					}
					AppContext3.Session.DCache.lstQueuedMessage.Clear();
				}
				// With notifications disabled, the copied messages are discarded as well.
				if (list != null && list.Count > 0 && Utils.NotificationsEnabled)
				{
					foreach (IOrderEntryView.OvernightMarginMessage msg in list)
					{
						string message;
						string text;
						string message2;
						// The out values arrive in the order redText, message, caption and are
						// passed on to the dialog in that same order.
						List<string[]> reloadData = MainForm.BuildOvernightMarginRows(msg, out message, out text, out message2);
						new ConfirmationMessageForm(reloadData, message, text, message2).Show();
					}
					list.Clear();
					list = null;
				}
			}
			this.timer2_tick++;
			this.refreshiiterations++;
			base.GuiTimer_Tick(sender, e);
			// A pending OS resize is handled by switching to another window state and back. Each
			// switch goes through the WindowState setter, and LayoutChildBounds is also called
			// explicitly, so layout is recomputed for both states.
			if (this.IsOSResisingUpdate)
			{
				if (base.WindowState == FormWindowState.Maximized)
				{
					base.WindowState = FormWindowState.Normal;
					this.LayoutChildBounds();
					base.WindowState = FormWindowState.Maximized;
					this.LayoutChildBounds();
				}
				else if (base.WindowState == FormWindowState.Minimized)
				{
					// lastness is the last non-minimized state recorded in OnResize, so a
					// minimized window passes briefly through its restore state.
					base.WindowState = this.lastness;
					this.LayoutChildBounds();
					base.WindowState = FormWindowState.Minimized;
					this.LayoutChildBounds();
				}
				else if (base.WindowState == FormWindowState.Normal)
				{
					base.WindowState = FormWindowState.Maximized;
					this.LayoutChildBounds();
					base.WindowState = FormWindowState.Normal;
					this.LayoutChildBounds();
				}
				// The portfolio and maximized external views are toggled too, so that they re-fit
				// the new screen size.
				if (AppState.MainPortfolio != null && AppState.MainPortfolio.WindowState == FormWindowState.Maximized)
				{
					AppState.MainPortfolio.WindowState = FormWindowState.Normal;
					AppState.MainPortfolio.WindowState = FormWindowState.Maximized;
				}
				foreach (Workspace workspace in MainWindowHost.Panels)
				{
					foreach (ApplicationPanel netView in workspace.ExternalNetViews)
					{
						if (netView.WindowState == FormWindowState.Maximized)
						{
							netView.WindowState = FormWindowState.Normal;
							netView.WindowState = FormWindowState.Maximized;
						}
					}
				}
				// Clearing the flag makes this relayout happen once per request rather than on
				// every tick.
				this.IsOSResisingUpdate = false;
			}
			this.RaiseGuiTimerTick1();
			// The counter runs 1 to 7; on reaching 7 it resets to 0 and this block runs, so it
			// fires once every seven ticks.
			if (this.timer2_tick > 6)
			{
				this.timer2_tick = 0;
				// Any exception logs and skips the rest of this block for that cycle, including
				// RaiseGuiTimerTick6.
				try
				{
					panelItem.UpdateTotal();
					// Panels other than the current one get totals only when ShowUpdates is set.
					for (int i = 0; i < MainWindowHost.Panels.Count; i++)
					{
						if (MainWindowHost.Panels[i].ShowUpdates && MainWindowHost.Panels[i] != panelItem)
						{
							MainWindowHost.Panels[i].UpdateTotal();
						}
					}
					if (panelItem2 != null)
					{
						panelItem2.UpdateTotal();
					}
					if (AppState.MainPortfolio != null)
					{
						AppState.MainPortfolio.PerformIncPanelUpdate();
					}
					NetView.MarketRatesNotificator.NotificationList();
					TooltipForm.Instance.ExtendCurrent();
					if (this.OrderMessaging != null)
					{
						this.OrderMessaging.ProcessQueue();
					}
					if (this.connectionInfo != null)
					{
						this.connectionInfo.UpdateState();
					}
					if (this.mStatusIContainer != null)
					{
						// The status-strip containers are enabled only while there are open
						// positions, or pending orders for the pending-orders container.
						this.mStatusIContainer.Enabled = (AppContext2.AppContext.CurrentUser().Session.GetTradingData().GetOpenPositions().Count > 0);
					}
					if (this.m_PendingOrdersStripLabelContainer != null)
					{
						this.m_PendingOrdersStripLabelContainer.Enabled = (AppContext2.AppContext.CurrentUser().Session.GetTradingData().GetPendingOrders(true).Count > 0);
					}
					if (this.m_ActivePositionsStripLabelContainer != null)
					{
						this.m_ActivePositionsStripLabelContainer.Enabled = (AppContext2.AppContext.CurrentUser().Session.GetTradingData().GetOpenPositions().Count > 0);
					}
					if (this.m_ProfitFromOpenedPositionsStripLabelContainer != null)
					{
						this.m_ProfitFromOpenedPositionsStripLabelContainer.Enabled = (AppContext2.AppContext.CurrentUser().Session.GetTradingData().GetOpenPositions().Count > 0);
					}
					if (Instance.MainWindowHost.SyncPanels)
					{
						Instance.MainWindowHost.SyncPositionsOrders();
					}
					this.RaiseGuiTimerTick6();
				}
				catch (Exception ex)
				{
					Utils.LogError("Panels synchronize error! Exception " + ex.Message);
				}
			}
			// Because the counter was just reset to 0 when it passed 6, this matches the values 3
			// and 6, which is twice per seven-tick cycle.
			if (this.timer2_tick == 3 || this.timer2_tick == 6)
			{
				AppContext2.RateUpdater.Update();
			}
			// The counter fires when it passes 2, so items refresh on every third tick.
			if (this.refreshiiterations > 2)
			{
				this.refreshiiterations = 0;
				panelItem.UpdateItems();
				if (AppState.MainPortfolio != null)
				{
					AppState.MainPortfolio.PerformIncPanelRefresh();
				}
				for (int j = 0; j < MainWindowHost.Panels.Count; j++)
				{
					if (MainWindowHost.Panels[j].ShowUpdates && MainWindowHost.Panels[j] != panelItem)
					{
						MainWindowHost.Panels[j].UpdateItems();
					}
					else if (MainWindowHost.Panels[j] != panelItem)
					{
						MainWindowHost.Panels[j].UpdateItemsIfNeccesary();
					}
				}
			}
			// Graphics are redrawn on every tick that gets this far, for the current panel and for
			// the panels that show updates.
			panelItem.UpdateGraphics();
			if (AppState.MainPortfolio != null)
			{
				AppState.MainPortfolio.PerformIncPanelGraphic();
			}
			for (int k = 0; k < MainWindowHost.Panels.Count; k++)
			{
				if (MainWindowHost.Panels[k].ShowUpdates && MainWindowHost.Panels[k] != panelItem)
				{
					MainWindowHost.Panels[k].UpdateGraphics();
				}
			}
			if (this.OrderMessaging != null)
			{
				this.OrderMessaging.PerformGraphUpdate();
			}
			if (this.InfoToolStrip != null)
			{
				this.InfoToolStrip.StatusBarStateUpdate();
			}
		}

		/// <summary>
		/// A keep-alive is sent when the counter equals Globals.InitTime*60 or is a multiple of
		/// 3600. A counter of 0 passes the modulo test, so the first call sends one. Send failures
		/// are swallowed, and the counter still advances.
		/// </summary>
		private void TickMinuteCounter()
		{
			int num = 60;
			try
			{
				if (this.syncDemoActiveSessionKeepAliveIterations == Globals.InitTime * num || this.syncDemoActiveSessionKeepAliveIterations % (num * 60) == 0)
				{
					KeepAliveManager.Instance.SendKeepAlive();
				}
			}
			catch
			{
			}
			this.syncDemoActiveSessionKeepAliveIterations++;
		}

		/// <summary>
		/// Builds four label/value rows, with values formatted to two decimals, plus the warning,
		/// body and caption texts for one overnight-margin message.
		/// </summary>
		public static List<string[]> BuildOvernightMarginRows(IOrderEntryView.OvernightMarginMessage msg, out string redText, out string message, out string caption)
		{
			List<string[]> list = new List<string[]>();
			redText = string.Empty;
			message = string.Empty;
			caption = string.Empty;
			// When no account is found, the login cell is empty and the calculation falls back to
			// the message's own margin figures.
			Account account = AppContext2.AppContext.CurrentUser().Session.GetAccountCache().FindAccount(msg.RelatedAccountId.ToString());
			list.Add(new string[]
			{
				Localization.Localizer.Translate("OvernightMarginNotificationMessage.Account:"),
				(account != null) ? account.AccountLogin : ""
			});
			list.Add(new string[]
			{
				Localization.Localizer.Translate("OvernightMarginNotificationMessage.Margin available:"),
				msg.AvailableMargin.ToString("f2")
			});
			list.Add(new string[]
			{
				Localization.Localizer.Translate("OvernightMarginNotificationMessage.Maintenance margin:"),
				msg.MaintenanceMargin.ToString("f2")
			});
			// Demo or missing accounts yield 0, which makes the next line use AvailableMargin. For
			// example, a live account with BalancePlusAllRisks 1500 and maintenance 400 gives
			// 1100, while a demo account with AvailableMargin 300 gives -100.
			double num = (account == null || account.AccountType == AccountType.Demo) ? 0.0 : account.BalancePlusAllRisks;
			double num2 = (account != null && num != 0.0 ? num : msg.AvailableMargin) - msg.MaintenanceMargin;
			list.Add(new string[]
			{
				Localization.Localizer.Translate("OvernightMarginNotificationMessage.Overnight margin available:"),
				num2.ToString("f2")
			});
			// The shifted trading date is converted to the user's local time and passed as a
			// short-time argument to the translated warning.
			redText = string.Format(Localization.Localizer.Translate("OvernightMarginNotificationMessage.Warning", new string[]
			{
				AppContext2.AppContext.CurrentUser().GetTimeConverter().ToLocalTime(msg.TradingDate.AddYears(4), AppContext2.AppContext.CurrentUser().Session.DCache).ToShortTimeString()
			}, null), new object[0]);
			caption = Localization.Localizer.Translate("OvernightMarginNotificationMessage.Overnight coeficient changing");
			// A negative overnight margin selects the long message; zero or above selects the
			// short one.
			if (num2 < 0.0)
			{
				message = Localization.Localizer.Translate("OvernightMarginNotificationMessage.LongMessage");
			}
			else
			{
				message = Localization.Localizer.Translate("OvernightMarginNotificationMessage.ShortMessage");
			}
			return list;
		}

		public void LayoutChildBounds()
		{
			// Layout is skipped during initialization and until the window host is ready.
			if (this.Initializing || !MainWindowHost.Ready)
			{
				return;
			}
			Rectangle bounds = this.Bounds;
			// The fixed top offset grows by the height of each visible top-docked strip that is
			// not currently in the header.
			int num = 53;
			// If either strip or its parent is missing, no panel is resized.
			if (this.ToolStrip2?.Parent != null && this.InfoToolStrip?.Parent != null)
			{
				if (this.ToolStrip2.Visible && this.ToolStrip2.Parent.Dock == DockStyle.Top && !this.ToolStrip2.InHeaderNow)
				{
					num += this.ToolStrip2.Height;
				}
				if (this.InfoToolStrip.Visible && this.InfoToolStrip.Parent.Dock == DockStyle.Top && !this.InfoToolStrip.InHeaderNow)
				{
					num += this.InfoToolStrip.Height;
				}
				bounds.Y += num;
				bounds.Height -= num;
				int height = bounds.Height;
				int height2;
				if (((Control)this.m_tabPanelSelectionControl).Visible)
				{
					height2 = ((Control)this.m_tabPanelSelectionControl).Height;
				}
				else
				{
					height2 = 0;
				}
				bounds.Height = height - height2;
				int height3 = bounds.Height;
				int height4;
				if (this.ToolStrip2.Visible && this.ToolStrip2.Parent.Dock == DockStyle.Bottom)
				{
					height4 = this.ToolStrip2.Height;
				}
				else
				{
					height4 = 0;
				}
				bounds.Height = height3 - height4;
				int height5 = bounds.Height;
				int height6;
				if (this.InfoToolStrip.Visible && this.InfoToolStrip.Parent.Dock == DockStyle.Bottom)
				{
					height6 = this.InfoToolStrip.Height;
				}
				else
				{
					height6 = 0;
				}
				bounds.Height = height5 - height6;
				// The side margin is 10 px, or 3 px when maximized. For example, a normal window
				// with no side strip and width 1000 gets X+10 and Width 980.
				int num2 = 10;
				if (this.m_utilFormWindowState == FormWindowState.Maximized || this.WindowState == FormWindowState.Maximized)
				{
					num2 = 3;
				}
				int num3 = num2;
				if (this.ToolStrip2.Parent != null)
				{
					if (this.ToolStrip2.Visible && this.ToolStrip2.Parent.Dock == DockStyle.Left)
					{
						num3 += this.ToolStrip2.Width;
					}
					bounds.X += num3;
					bounds.Width -= num3 + num2 + ((this.ToolStrip2.Visible && this.ToolStrip2.Parent.Dock == DockStyle.Right) ? this.ToolStrip2.Width : 0);
				}
				// A negative height means the window is too small, so the panels keep their
				// current bounds.
				if (bounds.Height < 0)
				{
					return;
				}
				for (int i = 0; i < MainWindowHost.Panels.Count; i++)
				{
					if (!MainWindowHost.Panels[i].ShowUpdates && MainWindowHost.Panels[i].m_NetView != null)
					{
						// CancelResize is true only while Bounds is assigned and is reset right
						// after, so later resizes of the view are unaffected.
						MainWindowHost.Panels[i].m_NetView.CancelResize = true;
						MainWindowHost.Panels[i].m_NetView.Bounds = bounds;
						MainWindowHost.Panels[i].m_NetView.CancelResize = false;
					}
				}
			}
		}

		/// <summary>
		/// Every state change notifies order messaging, relays out and repaints, so each toggle in
		/// the tick handler lays out at least twice.
		/// </summary>
		public override FormWindowState WindowState
		{
			get
			{
				return base.WindowState;
			}
			set
			{
				base.WindowState = value;
				if (this.OrderMessaging != null)
				{
					this.OrderMessaging.ProcessWindowStateChanged();
				}
				this.LayoutChildBounds();
				this.Refresh();
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// The Resizing flag blocks re-entry, since layout or base resize handling can raise
			// Resize again; the finally block always clears it.
			if (this.Resizing)
			{
				return;
			}
			this.Resizing = true;
			try
			{
				base.OnResize(e);
				FormWindowState windowState = this.WindowState;
				if (windowState != FormWindowState.Minimized)
				{
					// Remembers the last non-minimized state so that the OS-resize path can
					// restore through it.
					this.lastness = windowState;
				}
				this.UpdateTabStripWidth();
				if (windowState == FormWindowState.Normal)
				{
					// The size is saved only in the Normal state, so a maximized size never
					// overwrites the restore size.
					this.LastWidth = base.Width;
					this.LastHeight = base.Height;
				}
				// InTray changes only on a consistent pair of facts: minimized and hidden, or not
				// minimized and visible.
				if (Utils.MinimizeToTray)
				{
					if (windowState == FormWindowState.Minimized && !this.FormVisible)
					{
						this.InTray = true;
					}
					else if (windowState != FormWindowState.Minimized && this.FormVisible)
					{
						this.InTray = false;
					}
				}
				// Layout waits for the form to be loaded; exceptions in the resize path are
				// swallowed.
				if (this._FormLoaded)
				{
					this.LayoutChildBounds();
				}
			}
			catch
			{
			}
			finally
			{
				this.Resizing = false;
			}
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			// The position is saved only in the Normal state, mirroring the size handling in
			// OnResize.
			if (this.WindowState == FormWindowState.Normal)
			{
				this.LastX = base.Left;
				this.LastY = base.Top;
			}
			this.LayoutChildBounds();
		}

		/// <summary>
		/// The property only has a setter, which stores the list for later use without applying it
		/// here.
		/// </summary>
		public override ArrayList Properties
		{
			set
			{
				this._ActiveProperties = value;
			}
		}
	}
}
