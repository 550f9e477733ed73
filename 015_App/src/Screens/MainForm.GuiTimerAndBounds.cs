/*
 * Runs the main form's periodic GUI refresh from the timer tick, shows overnight margin popups for
 * messages queued in the session cache, and keeps every workspace host form sized to the client
 * area left by the sidebar, info bar and toolbar. The tick uses two counters so that light work
 * runs on every tick, item updates on every third tick and status and menu updates on every
 * seventh. The WindowState setter, OnResize and OnMove all feed RefreshPanelBounds. OnResize
 * records the last non-minimized state that the tick's re-layout toggle restores to, and OnMove
 * and OnResize record the restore size and position that Properties saves.
 */
using App.Panels;
using be;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Resources;
using RssManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DockPanel = TalnoNor.Workspaces.Workspace;
namespace Screens
{
	[ScreenName("NewNetTrader")]
	public partial class MainForm : MainFormBase
    {
	    protected override void GuiTimer_Tick(object sender, EventArgs e)
		{
			// Until the form is initialized the tick does nothing, and the counters do not
			// advance.
			if (!initialized)
			{
				return;
			}
			DockPanel currentPanel = dockManager.ActiveWorkspace;
			if (currentPanel == null)
			{
				return;
			}
			DockPanel workspace = CurrentWorkspace;
			// The second workspace is cleared when it is the active one, so UpdateTotal is not
			// called twice on the same workspace below.
			if (currentPanel == workspace)
			{
				workspace = null;
			}
			List<App.Alerts.OvernightMarginMessage> list = null;
			// The count is read without the lock as a cheap pre-check. The queue is then copied
			// and cleared under the lock, so the popups are built outside it.
			if (global::Charting.UserSession.Current.DCache != null && global::Charting.UserSession.Current.DCache.pendingChatMessages.Count > 0)
			{
				lock (global::Charting.UserSession.Current.DCache.pendingChatMessages)
				{
					// For a session allowed FUNCTION_USERSADMIN the queue is still cleared, but
					// nothing is copied, so those messages are dropped without a popup.
					if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN"))
					{
						list = new List<App.Alerts.OvernightMarginMessage>(global::Charting.UserSession.Current.DCache.pendingChatMessages);
					}
					global::Charting.UserSession.Current.DCache.pendingChatMessages.Clear();
				}
				if (list != null && list.Count > 0 && Utils.RunOverNightMarginNotificationMessageHandler)
				{
					foreach (App.Alerts.OvernightMarginMessage body in list)
					{
						string text = string.Empty;
						string message = string.Empty;
						string title = string.Empty;
						// Each message gets its own modeless form. The three strings are filled
						// through the out parameters of BuildMarginMessageRows.
						AdvancedInfoPlusMessageForm overnightMarginNotificationMessagePopUp = new AdvancedInfoPlusMessageForm(BuildMarginMessageRows(body, out text, out message, out title), text, message, title);
						overnightMarginNotificationMessagePopUp.Show();
					}
					list.Clear();
					list = null;
				}
			}
			// After a reset to 0, cacheIterator counts 1 to 7 and the block below runs at 7, so it
			// runs every seventh tick. guiIterator works the same way and resets at 3.
			guiIterator++;
			cacheIterator++;
			base.GuiTimer_Tick(sender, e);
			// A pending request is served by switching the state away and back, recomputing bounds
			// after each switch so the layout is forced to settle. The flag is then cleared so
			// this happens once per request.
			if (shouldWindowStateUpdate)
			{
				if (base.WindowState == FormWindowState.Maximized)
				{
					base.WindowState = FormWindowState.Normal;
					RefreshPanelBounds();
					base.WindowState = FormWindowState.Maximized;
					RefreshPanelBounds();
				}
				else if (base.WindowState == FormWindowState.Minimized)
				{
					// Restores to the state OnResize recorded last, not to a fixed Normal.
					base.WindowState = _fwsLastStateNonMinimazed;
					RefreshPanelBounds();
					base.WindowState = FormWindowState.Minimized;
					RefreshPanelBounds();
				}
				else if (base.WindowState == FormWindowState.Normal)
				{
					base.WindowState = FormWindowState.Maximized;
					RefreshPanelBounds();
					base.WindowState = FormWindowState.Normal;
					RefreshPanelBounds();
				}
				if (Charting.AppContext.OrdersFloatingWindow != null && Charting.AppContext.OrdersFloatingWindow.WindowState == FormWindowState.Maximized)
				{
					Charting.AppContext.OrdersFloatingWindow.WindowState = FormWindowState.Normal;
					Charting.AppContext.OrdersFloatingWindow.WindowState = FormWindowState.Maximized;
				}
				// Maximized panels in every workspace get the same away-and-back toggle.
				foreach (DockPanel nTabStrip in dockManager.Workspaces)
				{
					foreach (ApplicationPanelBase extWindow in nTabStrip.ShownPanels)
					{
						if (extWindow.WindowState == FormWindowState.Maximized)
						{
							extWindow.WindowState = FormWindowState.Normal;
							extWindow.WindowState = FormWindowState.Maximized;
						}
					}
				}
				shouldWindowStateUpdate = false;
			}
			RaiseGuiTick1();
			if (cacheIterator > 6)
			{
				cacheIterator = 0;
				// An exception is logged and the tick goes on, but the statements after the
				// failing one are skipped until the next seven-tick cycle.
				try
				{
					sidebarControl?.UpdateConnectionStatus();
					currentPanel.UpdateTotal();
					if (workspace != null)
					{
						workspace.UpdateTotal();
					}
					if (Charting.AppContext.OrdersFloatingWindow != null)
					{
						Charting.AppContext.OrdersFloatingWindow.UpdateState();
					}
					Services.HotUpdateTimer.UpdateOldMessagesStatus();
					Tooltiper.Instance.Tick();
					if (_miInsertOrders != null)
					{
						// The protective variants below pass true to GetSelectedItems. Each item
						// is enabled only while that selection is non-empty.
						_miInsertOrders.Enabled = (SessionSelection.Current.GetSelectedItems().Count > 0);
					}
					if (_miInsertProtectiveOrders != null)
					{
						_miInsertProtectiveOrders.Enabled = (SessionSelection.Current.GetSelectedItems(true).Count > 0);
					}
					if (_quickOrdering != null)
					{
						// Quick ordering stays disabled while GetManagerByFeedConnectionForm
						// returns a form.
						_quickOrdering.Enabled = (AccessControl.GetManagerByFeedConnectionForm() == null);
					}
					if (_miChart != null)
					{
						_miChart.Enabled = (SessionSelection.Current.GetSelectedItems().Count > 0);
					}
					if (_miChartProtected != null)
					{
						_miChartProtected.Enabled = (SessionSelection.Current.GetSelectedItems(true).Count > 0);
					}
					if (_quickOrderingProtected != null)
					{
						_quickOrderingProtected.Enabled = (AccessControl.GetManagerByFeedConnectionForm() == null);
					}
					RaiseGuiTick6();
				}
				catch (Exception ex)
				{
					Utils.Log("Panels synchronize error! Exception " + ex.Message);
				}
			}
			// This runs after the possible reset to 0, so it fires at counts 3 and 6, twice per
			// cycle.
			if (cacheIterator == 3 || cacheIterator == 6)
			{
				JalleTor.UpdateOrderQueryButtonsDisableStatus();
			}
		    if (guiIterator > 2)
			{
				guiIterator = 0;
                // The active workspace is updated unconditionally. The others get
                // UpdateItemsIfNeccesary instead.
                currentPanel.UpdateItems();
				if (Charting.AppContext.OrdersFloatingWindow != null)
				{
					Charting.AppContext.OrdersFloatingWindow.UpdateLists();
				}
				for (int i = 0; i < dockManager.Workspaces.Count; i++)
				{
					if (dockManager.Workspaces[i] != currentPanel)
					{
						dockManager.Workspaces[i].UpdateItemsIfNeccesary();
					}
				}
			}
			// Graphics are refreshed on every initialized tick that has an active workspace.
			currentPanel.UpdateGraphics();
			if (Charting.AppContext.OrdersFloatingWindow != null)
			{
				Charting.AppContext.OrdersFloatingWindow.UpdateGraphics();
			}
			if (toolStrip != null)
			{
				toolStrip.UpdateVisibility();
			}
		}

	    /// <summary>
	    /// Returns true when the counter equals errorSendingMaxDelay times 60, or is a multiple of
	    /// 3600. The counter is incremented after the test, so the very first call, at 0, returns
	    /// true, and so does the call at 7200.
	    /// </summary>
	    private bool IsPeriodicTick()
	    {
	        var result = false;
	        int min = 60;
				        try
                        {
                            if (iCycleWaiting == ConsoleForm.errorSendingMaxDelay * min || iCycleWaiting % (min * 60) == 0)
                            {
                                result = true;
                            }
                        }
                        catch
                        {
                        }

                        iCycleWaiting++;
	        return result;
	    }

        /// <summary>
        /// Builds label/value rows for the popup and fills the warning, body and caption texts.
        /// Values are formatted with two decimals.
        /// </summary>
        public static List<string[]> BuildMarginMessageRows(App.Alerts.OvernightMarginMessage msg, out string redText, out string message, out string caption)
        {
            List<string[]> strings = new List<string[]>();

            redText = string.Empty;
            message = string.Empty;
            caption = string.Empty;

            // When no account matches the message's AccountId, the account cell is left empty and
            // the calculation falls back to the message's own figures.
            Account account = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(msg.AccountId.ToString());

            strings.Add(new string[] { Charting.Localization2.Translate("OvernightMarginNotificationMessage.Account:"), account != null ? account.AccountLogin : "" });
            strings.Add(new string[] { Charting.Localization2.Translate("OvernightMarginNotificationMessage.Margin available:"), msg.CurrentMargin.ToString("f2") });
            strings.Add(new string[] { Charting.Localization2.Translate("OvernightMarginNotificationMessage.Maintenance margin:"), msg.MarginRequirement.ToString("f2") });

            double bpar = account != null && account.AccountType != AccountType.SubClient ? account.BalancePlusAllRisks : 0;
            // Uses BalancePlusAllRisks when the account exists, is not SubClient and that value is
            // non-zero. Otherwise it uses CurrentMargin. Example: CurrentMargin 1000, requirement
            // 1200, SubClient account gives 1000 - 1200 = -200; a regular account with
            // BalancePlusAllRisks 1500 gives 300.
            double ovmarginAv = (account != null && bpar != 0 ? bpar : msg.CurrentMargin) - msg.MarginRequirement;
            strings.Add(new string[] { Charting.Localization2.Translate("OvernightMarginNotificationMessage.Overnight margin available:"), ovmarginAv.ToString("f2") });

            redText = string.Format(Localizer.GetString("OvernightMarginNotificationMessage.Warning",
                new string[] { SessionHolidays.Current.GetLastTradingTime(msg.Date.AddYears(4), global::Charting.UserSession.Current.DCache).ToShortTimeString() }, null));

            caption = Charting.Localization2.Translate("OvernightMarginNotificationMessage.Overnight coeficient changing");
            // A negative result (the -200 case) selects the long message, and zero or more (the
            // 300 case) the short one.
            if (ovmarginAv < 0)
            {
                message = Charting.Localization2.Translate("OvernightMarginNotificationMessage.LongMessage");
            }
            else
            {
                message = Charting.Localization2.Translate("OvernightMarginNotificationMessage.ShortMessage");
            }

            return strings;
        }

        /// <summary>
        /// Lays every workspace host form over the form's Bounds, minus a fixed top offset of 53,
        /// the bars docked at the edges, the bottom panel and the sidebar, with a one-pixel margin
        /// at each side.
        /// </summary>
        public void RefreshPanelBounds()
		{
			if (skipBoundsRecalc || !dockManager.IsInitialized)
			{
				return;
			}
			Rectangle bounds = Bounds;
			int num = 53;
			// Nothing is resized unless both the info bar and the toolbar are parented.
			if (infoBar != null && infoBar.Parent != null && toolStrip != null && toolStrip.Parent != null)
			{
				if (infoBar.Visible && infoBar.Parent.Dock == DockStyle.Top && !infoBar.InHeaderNow)
				{
					num += infoBar.Height;
				}
				if (toolStrip.Visible && toolStrip.Parent.Dock == DockStyle.Top && !toolStrip.InHeaderNow)
				{
					num += toolStrip.Height;
				}
				// Example: Bounds 0,0,1200x800, a 30-high info bar and a 25-high toolbar both on
				// top, no bottom panel, sidebar 40 wide: Y = 108, Height = 692, X = 41, Width =
				// 1200 - 42 = 1158.
				bounds.Y += num;
				bounds.Height -= num;
				bounds.Height -= (bottomWindowPanel.Visible ? bottomWindowPanel.Height : 0);
				bounds.Height -= (infoBar.Visible && infoBar.Parent.Dock == DockStyle.Bottom ? infoBar.Height : 0);
				bounds.Height -= (toolStrip.Visible && toolStrip.Parent.Dock == DockStyle.Bottom ? toolStrip.Height : 0);
				int num2 = 1;
				int num3 = num2 + sidebarControl.Width;
				if (infoBar.Parent != null)
				{
					if (infoBar.Visible && infoBar.Parent.Dock == DockStyle.Left)
					{
						num3 += infoBar.Width;
					}
					bounds.X += num3;
					bounds.Width -= num3 + num2 + (infoBar.Visible && infoBar.Parent.Dock == DockStyle.Right ? infoBar.Width : 0);
				}
				// On a negative height the host forms keep their previous bounds.
				if (bounds.Height < 0)
				{
					return;
				}
				for (int i = 0; i < dockManager.Workspaces.Count; i++)
				{
					if (dockManager.Workspaces[i].HostForm != null)
					{
						dockManager.Workspaces[i].HostForm.Bounds = bounds;
					}
				}
			}
		}

		public override FormWindowState WindowState
		{
			get
			{
				return base.WindowState;
			}
			set
			{
				// Every state change, including the tick's away-and-back toggle, recomputes the
				// panel bounds and repaints.
				base.WindowState = value;
				RefreshPanelBounds();
				Refresh();
			}
		}

		protected override void OnResize(EventArgs e)
		{
		    if (_bInMoveOrResize) //избавляет от рекурсии
            {
                return;
            }
		    try
		    {
		        _bInMoveOrResize = true;
		        base.OnResize(e);
		        // The recorded non-minimized state is what the tick restores to when re-laying out
		        // a minimized form.
		        FormWindowState windowState = WindowState;
		        if (windowState != FormWindowState.Minimized)
		        {
		            _fwsLastStateNonMinimazed = windowState;
		        }
		        ResizeTabStrip();
		        if (windowState == FormWindowState.Normal)
		        {
		            // Size is recorded only in Normal state, so it stays the restore size that
		            // Properties saves.
		            _mainFormPrewidth = Width;
		            _mainFormPreheight = Height;
		        }
		        if (Utils.bMainFormCanBeHiddenFromTaskbar)
		        {
		            // With taskbar hiding enabled, the tray state is switched only when it
		            // disagrees with m_bRefsh, which keeps repeated resize events from toggling it
		            // again.
		            if (windowState == FormWindowState.Minimized && !m_bRefsh)
		            {
		                InTray = true;
		            }
		            else if (windowState != FormWindowState.Minimized && m_bRefsh)
		            {
		                InTray = false;
		            }
		        }
		        if (bUpRecalcOnResize)
		        {
		            RefreshPanelBounds();
		        }
		    }
		    catch
		    {
                //подавляем все исключения, что бы процесс ресайза не вылетал
            }
		    finally
		    {
		        // Reset in finally so that a swallowed exception cannot leave later resizes
		        // blocked.
		        _bInMoveOrResize = false;
		    }
		    
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			// Position is recorded only in Normal state, so a maximized or minimized position
			// never replaces the restore position.
			if (base.WindowState == FormWindowState.Normal)
			{
				_mainFormPreX = Left;
				_mainFormPreY = Top;
			}
			RefreshPanelBounds();
		}

		public override ArrayList Properties
		{
			// The settings as loaded and edited, with the favourite symbol lists (the watchlists' symbols) as they are
			// now, under the name callBack reads them back by, the restore bounds and state that OnMove and
			// OnResize keep, and the quick SL/TP presets, which callBack reads back at the next start.
			get
			{
				// A null base list is replaced by an empty one, so the entries below are always
				// appended.
				ArrayList properties = base.Properties ?? new ArrayList();
				string favorites = session?.GetSession()?.Favorites?.Serialize();
				PropertyItem saved = PropertyItem.Find(properties, "property.general.favoriteInstruments");
				// An existing entry is updated in place. When the session yields no favorites, any
				// stored entry is left as it was.
				if (favorites != null && saved != null)
				{
					saved.Value = favorites;
				}
				else if (favorites != null)
				{
					properties.Add(new PropertyItem("property.general.favoriteInstruments", favorites, 3, "property.hidden"));
				}
				PropertyItem[] bounds = { new PropertyItem("x", x, 0, "property.hidden"), new PropertyItem("y", y, 0, "property.hidden"), new PropertyItem("w", _mainFormPrewidth, 0, "property.hidden"), new PropertyItem("h", _mainFormPreheight, 0, "property.hidden"), new PropertyItem("property.windowState", (int)WindowState, 0, "property.hidden") };
				foreach (PropertyItem item in bounds)
				{
					// Removing before adding keeps one entry per name and places the current value
					// at the end.
					properties.Remove(PropertyItem.Find(properties, item.Name));
					properties.Add(item);
				}
				// The quick SL/TP presets (the menu's Customize dialog), which callBack hands back to LoadSettings.
				foreach (PropertyItem item in App.Trading.Ui.QuickSltpManagerForm.SettingsItems)
				{
					properties.Remove(PropertyItem.Find(properties, item.Name));
					properties.Add(item);
				}
				// The info bar: whether it is shown (the settings form offers it; callBack reads it back into
				// AdminPanelVisible) and its groups as they are now, which callBack hands back to the bar. The
				// groups' earlier entries go first, so an entry the bar no longer writes is not restored.
				if (infoBar != null)
				{
					// Walking backwards keeps RemoveAt from skipping the entry that follows each
					// removed one.
					for (int i = properties.Count - 1; i >= 0; i--)
					{
						if ((properties[i] as Charting.DynProperty)?.Name?.StartsWith("InfoBarSettings.") == true)
							properties.RemoveAt(i);
					}
					properties.AddRange(infoBar.Properties);
				}
				properties.Remove(PropertyItem.Find(properties, "ribbon.enviroment.showInfoToolbar"));
				properties.Add(new PropertyItem("ribbon.enviroment.showInfoToolbar", AdminPanelVisible, 4, "property.General"));
				// The confirmation of new orders as it is now (the confirmation's "show next time" box switches it), which
				// callBack reads back by this name.
				properties.Remove(PropertyItem.Find(properties, "property.oe.confirmOrderCreate"));
				properties.Add(new PropertyItem("property.oe.confirmOrderCreate", Utils.SilentConfirmation, 4, "property.hidden"));
				return properties;
			}
			set
			{
				// The setter only stores the list and applies nothing itself.
				_htProperties = value;
			}
		}
    }
}
