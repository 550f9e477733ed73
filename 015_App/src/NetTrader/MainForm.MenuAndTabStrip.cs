/*
 * Builds the main window's grouped strip menu and its workspace tab strip, connects their events
 * to switching, creating and closing workspaces, and runs the periodic background work.
 * InitializeMenuStrip fills the groups from RibbonItem.ItemsById and sends every group click to
 * ActionDispatcher.Instance.ActionClick. The workspace tab context menu uses the same dispatcher,
 * but first copies the menu's Tag into the clicked item's Value. BuildTabStrip places a status bar
 * docked right and the tab strip docked left inside pnlTabStripContainer, and UpdateTabStripWidth
 * keeps the tab strip as wide as the form minus that bar. AsyncTimer uses three tick counters to
 * run work at different rates, and a flag to skip runs that would overlap.
 */
using ai;
using AccountLookup;
using AppSettings;
using Builder;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Connectivity;
using Grid;
using Localization;
using OrderEntry;
using Panels;
using RssManagement;
using ScriptBuilder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NetTrader
{
	[ControlName("NewNetTrader")]
	public partial class MainForm : MainFormBase, ITerminalWindow
	{
		/// <summary>
		/// Builds up to four groups in this order: Account (only when
		/// BrandingSettings.HasAccounts), Terminal, Tools and More. Within a group, entries appear
		/// in the order they are added, and each SeparatorItem marks a divider. Indexing ItemsById
		/// throws KeyNotFoundException for an unregistered id, so every id used here must already
		/// be registered when this runs.
		/// </summary>
		protected override void InitializeMenuStrip()
		{
			base.InitializeMenuStrip();
			List<GroupItem> list = new List<GroupItem>();
			if (BrandingSettings.HasAccounts())
			{
				GroupItem advancedStripGroup = new GroupItem("Account", "accountDetailsWidget.DropdownButton");
				advancedStripGroup.AdvancedStripActions.AddRange(AccountDetailsWidget.GetPanelDescriptors());
				list.Add(advancedStripGroup);
			}
			GroupItem advancedStripGroup2 = new GroupItem("Terminal", "ribbon.tradingTerminal");
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NAME_TERCERACHART_PANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_INFORMERPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_LEVEL2PANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_TRADESPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_GRIDPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NAME_VOLUME_AT_PRICE_PANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(new SeparatorItem());
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NAME_ADVANCED_ORDER_ENTRY_PANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NEW_MATRIXPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_LADDER_VIEW"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_SCALPERPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NAME_FORWARD_CURVE_PANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_OPTIONTRADERPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(new SeparatorItem());
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_POSITIONSPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_ORDERSPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NAME_ORDERHISTORY_PANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NEWTRADESPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_ASSETS_PANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_BALANCEPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_EXPOSITIONPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_BASKETPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(new SeparatorItem());
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_EVENTSPANEL"]);
			// Instrument details is listed only when accounts exist, and it sits between the
			// events panel and the options panels.
			if (BrandingSettings.HasAccounts())
			{
				advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_INSTRUMENTDETAILSPANEL"]);
			}
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_OPTIONSPANEL"]);
			advancedStripGroup2.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_OPTION_STRATEGY_PANEL"]);
			list.Add(advancedStripGroup2);
			GroupItem advancedStripGroup3 = new GroupItem("Tools", "ribbon.tools");
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["TOOLS_EVOCODE"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_AUTOTRADINGPANEL"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_MARGININFOPANEL"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NAMEMAMMANAGERPANEL"]);
			advancedStripGroup3.AdvancedStripActions.Add(new SeparatorItem());
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["TOOLS_FUTURES_FAIR_VALUE"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_PORTFOLIOINSTRUMENTPANEL"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NAME_IBOV_PANEL"]);
			advancedStripGroup3.AdvancedStripActions.Add(new SeparatorItem());
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NAME_AGGRESSOR_BALANCE_PANEL_NEW"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_TRADING_IDEAS_PANEL_V2"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NEWS_BLOTTER_PANEL"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_RSS_PANEL"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_ECONOMICCALENDARPANEL"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_NAME_TRADING_CENTRAL_PANEL"]);
			advancedStripGroup3.AdvancedStripActions.Add(new SeparatorItem());
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_MESSAGESPANEL"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["PANELS_XMPP_MESSAGESPANEL"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["TOOLS_SCRIPTSERVER"]);
			advancedStripGroup3.AdvancedStripActions.Add(RibbonItem.ItemsById["TOOLS_INSTALL_PRO_PANELS"]);
			list.Add(advancedStripGroup3);
			GroupItem advancedStripGroup4 = new GroupItem("More", "ribbon.help.help");
			advancedStripGroup4.AdvancedStripActions.Add(RibbonItem.ItemsById["MORE_HOME"]);
			advancedStripGroup4.AdvancedStripActions.Add(new SeparatorItem());
			advancedStripGroup4.AdvancedStripActions.Add(RibbonItem.ItemsById["MORE_VIEWLOG"]);
			advancedStripGroup4.AdvancedStripActions.Add(RibbonItem.ItemsById["MORE_DATAFOLDER"]);
			advancedStripGroup4.AdvancedStripActions.Add(new SeparatorItem());
			advancedStripGroup4.AdvancedStripActions.Add(RibbonItem.ItemsById["MORE_ONBOARDING"]);
			advancedStripGroup4.AdvancedStripActions.Add(RibbonItem.ItemsById["EXTERNAL_TRADING_TOOLS"]);
			advancedStripGroup4.AdvancedStripActions.Add(RibbonItem.ItemsById["MORE_BROKER_INFO"]);
			advancedStripGroup4.AdvancedStripActions.Add(RibbonItem.ItemsById["MORE_ABOUT"]);
			list.Add(advancedStripGroup4);
			// The groups must be assigned before the caption menu copies Items and before the
			// GetItem lookups below, because both read the menu built from these groups.
			this.advancedStripmenu.AdvancedStripGroups = list;
			// One handler serves every group, so each entry's behaviour is decided by the
			// dispatcher from the RibbonItem it receives.
			this.advancedStripmenu.GroupClicked += new ActionHandler(ActionDispatcher.Instance.ActionClick);
			this.captionMenu.SetItems(this.advancedStripmenu.Items);
			// The two ACCOUNT_ ids are not added explicitly in this method, so these lookups
			// depend on what the menu holds after the groups are assigned.
			this.noAccounts = this.advancedStripmenu.GetItem("ACCOUNT_CLOSEALLPOS");
			this.noOrders = this.advancedStripmenu.GetItem("ACCOUNT_CLOSEALLORDERS");
			// gridPanelCustomizer holds the PANELS_NAMEMAMMANAGERPANEL entry from the Tools group.
			this.gridPanelCustomizer = this.advancedStripmenu.GetItem("PANELS_NAMEMAMMANAGERPANEL");
			NewInterfaceNV3.HandleNoAccounts();
			// Plugin entries are added after all built-in groups are in place.
			this.AddPluginMenuItems();
		}

		public void OnPlaceholder()
		{
		}

		/// <summary>
		/// Adds nothing when BrandingSettings.ShowAccountWidget is false. In that case
		/// accountDetailsWidget stays null and TabLabelStrip is shown instead.
		/// </summary>
		private void AddAccountWidget()
		{
			if (BrandingSettings.ShowAccountWidget())
			{
				this.accountDetailsWidget = new AccountDetailsWidget();
				this.tlpCaptionActions.Controls.Add(this.accountDetailsWidget);
				// The handler is attached before Size is set, so setting the 330 by 51 size below
				// already triggers a caption re-layout whenever it differs from the widget's
				// current size.
				this.accountDetailsWidget.SizeChanged += delegate(object obj, EventArgs e)
				{
					this.ResizeCaptionControls();
				};
				this.accountDetailsWidget.Size = new Size(330, 51);
				this.accountDetailsWidget.Padding = new Padding(0, 9, 0, 9);
			}
		}

		public void BuildTabStrip()
		{
			this.advancedWorkspaceActions = new NewStatusBar();
			this.advancedWorkspaceActions.Dock = DockStyle.Right;
			// The handler is attached only after the initial width is set. UpdateTabStripWidth
			// still checks for null, because the tab strip is created only further down.
			this.advancedWorkspaceActions.Width = 625;
			this.advancedWorkspaceActions.SizeChanged += this.OnRightPanelSizeChanged;
			this.pnlTabStripContainer.Controls.Add(this.advancedWorkspaceActions);
			this.advancedTabStrip = new AdvancedTabStrip();
			this.advancedTabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.ModernUpperCenter;
			this.advancedTabStrip.TooltipDirection = TooltipDirection2.Right;
			// A true app value for this key hides the add button. The action button below uses the
			// same rule.
			this.advancedTabStrip.addButton.Visible = !Localizer.GetBooleanAppValue("workspace.AddButton.Tooltip");
			// This call must come after the tab strip is created, because it writes to
			// advancedTabStrip.brandingLink.
			this.ApplyBrandingLink();
			this.advancedTabStrip.ShowTooltips = true;
			this.advancedTabStrip.CanReorderTabs = true;
			this.advancedTabStrip.OnNewTabItemButtonClick += this.OnNewTabItemClick;
			this.advancedTabStrip.SelectedTabChanged += new TabChangedHandler(this.OnSelectedTabChanged);
			this.advancedTabStrip.OnRemoveTabItem += this.CloseTabItem;
			this.advancedTabStrip.ActionTabItem += this.OnTabItemAction;
			this.advancedTabStrip.OnDoubleClickTabItem += this.OnTabItemDoubleClick;
			this.advancedTabStrip.actionButton.Click += this.OnActionButtonClick;
			this.advancedTabStrip.brandingLink.LinkClicked += this.OnBrandingLinkClicked;
			this.advancedTabStrip.MouseDown += this.OnTabStripMouseDown;
			this.advancedTabStrip.actionButton.Visible = !Localizer.GetBooleanAppValue("workspace.ActionButton.Tooltip");
			this.advancedTabStrip.AllowDrop = true;
			// Resets the cursor whenever the mouse is over the tab strip, which undoes a resize
			// cursor left by the container's bottom-edge handler.
			this.advancedTabStrip.MouseMove += delegate(object s, MouseEventArgs e)
			{
				this.Cursor = Cursors.Default;
			};
			this.advancedTabStrip.Dock = DockStyle.Left;
			// Right-clicking the empty part of the tab strip shows the status bar's context menu,
			// so the status bar must be created first.
			this.advancedTabStrip.EmptyAreaContextMenu = this.advancedWorkspaceActions.ContextMenuStrip;
			this.advancedTabStrip.Visible = true;
			this.pnlTabStripContainer.Controls.Add(this.advancedTabStrip);
			this.advancedTabStrip.BringToFront();
			this.advancedTabStrip.Refresh();
			// The label takes the remaining space and is visible only when the account widget is
			// not shown.
			this.TabLabelStrip = new AdvancedLabel
			{
				Dock = DockStyle.Fill,
				AutoEllipsis = true,
				WordWrap = false,
				Visible = !BrandingSettings.ShowAccountWidget(),
				PreferSystemRenderingHint = true,
				TextAlign = ContentAlignment.MiddleLeft
			};
			this.pnlTabStripContainer.Controls.Add(this.TabLabelStrip);
			this.pnlTabStripContainer.Paint += this.OnTabStripPaint;
			this.pnlTabStripContainer.MouseMove += this.OnTabStripMouseMove;
			base.Controls.Add(this.pnlTabStripContainer);
		}

		/// <summary>
		/// Shows the link only when a name is configured. Links.Clear removes the LinkLabel's
		/// default link. With a name and a URL, one link spans the whole text (0 to name length)
		/// and carries the URL as LinkData. With a name but no URL, no link is added and the text
		/// is never underlined, so a click does nothing.
		/// </summary>
		private void ApplyBrandingLink()
		{
			string stringValue = AppConfig.GetStringValue("BRANDING_POWERED_BY_NAME");
			string stringValue2 = AppConfig.GetStringValue("BRANDING_POWERED_BY_URL");
			if (!string.IsNullOrEmpty(stringValue))
			{
				this.advancedTabStrip.brandingLink.Visible = true;
				this.advancedTabStrip.brandingLink.Text = stringValue;
				this.advancedTabStrip.brandingLink.Links.Clear();
				if (!string.IsNullOrEmpty(stringValue2))
				{
					this.advancedTabStrip.brandingLink.Links.Add(0, stringValue.Length, stringValue2);
					return;
				}
				this.advancedTabStrip.brandingLink.LinkBehavior = LinkBehavior.NeverUnderline;
				return;
			}
			else
			{
				this.advancedTabStrip.brandingLink.Visible = false;
			}
		}

		/// <summary>
		/// Opens only the first link's data. When no URL was configured, Links is empty and the
		/// click is ignored.
		/// </summary>
		private void OnBrandingLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			LinkLabel linkLabel = (LinkLabel)sender;
			if (linkLabel.Links.Count > 0)
			{
				BrowserPanel.OpenUrl(linkLabel.Links[0].LinkData.ToString());
			}
		}

		private void OnTabStripMouseDown(object sender, MouseEventArgs e)
		{
			// Moves focus to the tab strip on any mouse press so it receives the following
			// keyboard input.
			this.advancedTabStrip.Focus();
		}

		/// <summary>
		/// For example, a 1600-pixel form with the 625-pixel right bar gives a 975-pixel tab strip.
		/// The null check covers calls made before BuildTabStrip has created the strip.
		/// </summary>
		private void UpdateTabStripWidth()
		{
			if (this.advancedTabStrip != null)
			{
				this.advancedTabStrip.Width = base.Width - this.advancedWorkspaceActions.Width;
				this.advancedTabStrip.Refresh();
			}
		}

		private void OnRightPanelSizeChanged(object sender, EventArgs e)
		{
			this.UpdateTabStripWidth();
		}

		/// <summary>
		/// The button stays checked while the menu is up. ResetActionButtonChecked is passed as the
		/// callback that unchecks it.
		/// </summary>
		private void OnActionButtonClick(object sender, EventArgs e)
		{
			this.advancedTabStrip.actionButton.Checked = true;
			MainWindowHost.ShowCriticalMenu(sender as Control, new Action(this.ResetActionButtonChecked));
		}

		private void ResetActionButtonChecked()
		{
			this.advancedTabStrip.actionButton.Checked = false;
		}

		/// <summary>
		/// Tabs whose Tag is null or not a Workspace are ignored.
		/// </summary>
		private void CloseTabItem(AdvancedTabItem tabItem)
		{
			if (tabItem != null && tabItem.Tag is Workspace)
			{
				WorkspaceRegistry.Current2.CloseWorkspace((Workspace)tabItem.Tag, false);
			}
		}

		/// <summary>
		/// Assigns only when the selected tab's workspace differs from the current one, so a
		/// selection that already matches does not set the same workspace again.
		/// </summary>
		private void OnSelectedTabChanged(TabChangedEventArgs e)
		{
			if (e.CurrentSelectedItem != null && e.CurrentSelectedItem.Tag is Workspace && MainWindowHost.CurrentWorkspace != (Workspace)e.CurrentSelectedItem.Tag)
			{
				MainWindowHost.CurrentWorkspace = (Workspace)e.CurrentSelectedItem.Tag;
			}
		}

		private void OnNewTabItemClick(object sender, EventArgs e)
		{
			MainWindowHost.CreateNewWorkspaceTabItem();
		}

		/// <summary>
		/// Each entry is included unless its app value is true. The resulting menu can therefore
		/// hold zero to three entries. It must run after BuildTabStrip, because it assigns to
		/// advancedTabStrip.
		/// </summary>
		private void BuildTabItemContextMenu()
		{
			this.cmsWorkspaceActions = new AccountToolStrip();
			this.cmsWorkspaceActions.Renderer = ButtonImages.Current2();
			this.cmsWorkspaceActions.ImageScalingSize = new Size(19, 19);
			this.cmsWorkspaceActions.Opening += this.OnTabContextMenuOpening;
			List<RibbonItem> list = new List<RibbonItem>();
			if (!Localizer.GetBooleanAppValue("workspace.menu.Clone"))
			{
				list.Add(RibbonItem.ItemsById["WORKSPACE_CLONE"]);
			}
			if (!Localizer.GetBooleanAppValue("workspace.Rename"))
			{
				list.Add(RibbonItem.ItemsById["WORKSPACE_RENAME"]);
			}
			if (!Localizer.GetBooleanAppValue("workspace.ResetToDefault"))
			{
				list.Add(RibbonItem.ItemsById["ENVIROMENT_WORKSPACE_RESET_TO_DEFAULT"]);
			}
			List<ToolStripItem> list2 = MainForm.CreateMenuItems(list, new EventHandler(this.OnWorkspaceMenuItemClick));
			this.cmsWorkspaceActions.Items.AddRange(list2.ToArray());
			this.advancedTabStrip.TabItemContextMenuStrip = this.cmsWorkspaceActions;
		}

		/// <summary>
		/// The menu's Tag holds the workspace the menu targets. It is moved into the action's Value
		/// and cleared before dispatch, so the next use of the menu cannot pick up a stale
		/// workspace.
		/// </summary>
		public void OnWorkspaceMenuItemClick(object sender, EventArgs e)
		{
			if (sender is ToolStripItem && ((ToolStripItem)sender).Tag is RibbonItem)
			{
				RibbonItem advancedStripAction = ((ToolStripItem)sender).Tag as RibbonItem;
				advancedStripAction.Value = this.cmsWorkspaceActions.Tag;
				this.cmsWorkspaceActions.Tag = null;
				ActionDispatcher.Instance.ActionClick(advancedStripAction);
			}
		}

		/// <summary>
		/// This is the handler CreateMenuItems attaches when the caller passes none. It ignores
		/// senders whose Tag is not a RibbonItem.
		/// </summary>
		public static void OnDefaultMenuItemClick(object sender, EventArgs e)
		{
			if (sender is ToolStripItem && ((ToolStripItem)sender).Tag is RibbonItem)
			{
				ActionDispatcher.Instance.ActionClick((RibbonItem)((ToolStripItem)sender).Tag);
			}
		}

		/// <summary>
		/// Refreshes the entry states each time the menu opens, and leaves them unchanged when no
		/// workspace is current. The target workspace is the menu's Tag when it holds a Workspace,
		/// and otherwise the current workspace. The lock entry, however, always reflects the
		/// current workspace.
		/// </summary>
		private void OnTabContextMenuOpening(object sender, CancelEventArgs e)
		{
			if (MainWindowHost.CurrentWorkspace == null)
			{
				return;
			}
			string strTemp = Localizer.GetValueFromCultureInfo("workspace.menu.lockedToolTip");
			for (int i = 0; i < this.cmsWorkspaceActions.Items.Count; i++)
			{
				// Separators carry no RibbonItem Tag and are skipped. Every other entry comes from
				// CreateMenuItems, so the cast below is to a ToolStripMenuItem.
				RibbonItem advancedStripAction = this.cmsWorkspaceActions.Items[i].Tag as RibbonItem;
				if (advancedStripAction != null)
				{
					ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)this.cmsWorkspaceActions.Items[i];
					Workspace exchangeWorkspace = (this.cmsWorkspaceActions.Tag as Workspace) ?? MainWindowHost.CurrentWorkspace;
					switch (advancedStripAction.Id)
					{
					case "WORKSPACE_LOCK":
						toolStripMenuItem.Checked = MainWindowHost.CurrentWorkspace.IsLocked;
						break;
					case "WORKSPACE_CLOSE":
					case "WORKSPACE_CLEAR":
					case "WORKSPACE_RENAME":
						// A locked workspace disables these entries and shows the localized locked
						// tooltip. When the workspace is unlocked, the tooltip is cleared to null.
						toolStripMenuItem.Enabled = !exchangeWorkspace.IsLocked;
						toolStripMenuItem.ToolTipText = (exchangeWorkspace.IsLocked ? strTemp : null);
						break;
					case "ENVIROMENT_WORKSPACE_RESET_TO_DEFAULT":
						// The reset entry is shown only when the target workspace has changes from
						// its model.
						toolStripMenuItem.Available = MainWindowHost.WorkspaceHasChangesFromModel(exchangeWorkspace);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Converts actions into menu items in the same order. For example, [A, separator, B]
		/// becomes a menu item, a ToolStripSeparator and another menu item. Each RibbonItem's Text
		/// is treated as a localization key. The item's Tag keeps the RibbonItem, so click handlers
		/// can recover it.
		/// </summary>
		public static List<ToolStripItem> CreateMenuItems(List<RibbonItem> advancedStripActions, EventHandler handler = null)
		{
			List<ToolStripItem> list = new List<ToolStripItem>();
			for (int i = 0; i < advancedStripActions.Count; i++)
			{
				if (advancedStripActions[i] is SeparatorItem)
				{
					list.Add(new ToolStripSeparator());
				}
				else
				{
					ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(Localizer.GetValueFromCultureInfo(advancedStripActions[i].Text));
					toolStripMenuItem.Image = advancedStripActions[i].MenuDefaultImage;
					toolStripMenuItem.Tag = advancedStripActions[i];
					toolStripMenuItem.Click += ((handler == null) ? new EventHandler(MainForm.OnDefaultMenuItemClick) : handler);
					list.Add(toolStripMenuItem);
				}
			}
			return list;
		}

		/// <summary>
		/// Shows the vertical resize cursor within the bottom 6 pixels, and only when the window is
		/// not maximized or minimized. For example, with a 40-pixel panel, a Y of 35 to 39 shows
		/// the resize cursor.
		/// </summary>
		private void OnTabStripMouseMove(object sender, MouseEventArgs e)
		{
			AdvancedPanel paddedPanel = sender as AdvancedPanel;
			if (paddedPanel != null)
			{
				if (e.Y > paddedPanel.Height - 6 && base.WindowState == FormWindowState.Normal)
				{
					this.Cursor = Cursors.SizeNS;
					return;
				}
				this.Cursor = Cursors.Default;
			}
		}

		private void OnTabStripPaint(object sender, PaintEventArgs e)
		{
			AdvancedPanel paddedPanel = (AdvancedPanel)sender;
			// Draws a one-pixel border line across the panel's last row.
			e.Graphics.DrawLine(ThemeManager.Current2().ThemePalette.AppWindow_LightBorderColorPen, 0, paddedPanel.Height - 1, paddedPanel.Width - 1, paddedPanel.Height - 1);
		}

		/// <summary>
		/// The base timer work runs on every tick, even when the body below is skipped because a
		/// previous run is still active. All three counters are incremented only on ticks that get
		/// past the guard, so skipped ticks do not count toward any threshold.
		/// </summary>
		protected override void AsyncTimer(object sender)
		{
			base.AsyncTimer(sender);
			if (this.asyncTimerRunning)
			{
				return;
			}
			// The finally block clears the flag even when a step throws, so later ticks are not
			// blocked permanently.
			try
			{
				this.asyncTimerRunning = true;
				this.autoSaveCount2++;
				this.autoSaveCount++;
				this.autoCloudSaveCount++;
				ReportQueue.SendPendingReports();
				// Because the counter is reset after it exceeds 6, this block runs on every
				// seventh counted tick.
				if (this.autoSaveCount2 > 6)
				{
					this.autoSaveCount2 = 0;
					Workspace currentWorkspace = MainWindowHost.CurrentWorkspace;
					if (currentWorkspace != null)
					{
						currentWorkspace.IdleUpdate();
						if (AppState.MarketAlert != null)
						{
							AppState.MarketAlert.DoEvents();
						}
						// Detached workspaces other than the current one also get an idle update.
						// Non-detached background workspaces do not.
						for (int i = 0; i < MainWindowHost.WorkspaceList.Count; i++)
						{
							if (MainWindowHost.WorkspaceList[i].IsDetached && MainWindowHost.WorkspaceList[i] != currentWorkspace)
							{
								MainWindowHost.WorkspaceList[i].IdleUpdate();
							}
						}
					}
					ApplicationRuntime.Instance.IdleUpdate();
					this.RaiseBackgroundTimer6();
				}
				// Sets these monitor flags on every counted tick whenever a builder host exists.
				AsyncState instance = BuilderController.Instance?.Host;
				if (instance != null)
				{
					instance.StopAllMonitors = false;
					instance.PriceMonitorActive = true;
				}
				this.RaiseBackgroundTimer();
				if (this.checkFormulasQueued)
				{
					// The lock guards the queued set while it is drained. Every queued string is
					// checked against every panel of every workspace. For example, two queued
					// strings and five panels in total produce ten CheckFormulaWorker calls. The
					// set is then emptied and the flag cleared.
					lock (this.queuedFormulaCheckInstruments)
					{
						foreach (Workspace exchangeWorkspace2 in MainWindowHost.WorkspaceList)
						{
							foreach (ApplicationPanel beastPanel in exchangeWorkspace2.Panels)
							{
								foreach (string formula in this.queuedFormulaCheckInstruments)
								{
									beastPanel.CheckFormulaWorker(formula);
								}
							}
						}
						this.queuedFormulaCheckInstruments.Clear();
						this.checkFormulasQueued = false;
					}
				}
				// Runs once every 36001 counted ticks and calls OnTimeChanged with a null sender.
				if (this.autoSaveCount > 36000)
				{
					this.autoSaveCount = 0;
					this.OnTimeChanged(null, EventArgs.Empty);
				}
				// Runs once every 3001 counted ticks.
				if (this.autoCloudSaveCount > 3000)
				{
					this.autoCloudSaveCount = 0;
					this.RefreshChartIds();
				}
			}
			finally
			{
				this.asyncTimerRunning = false;
			}
		}

		/// <summary>
		/// On each slow tick, after the base work, sends a connection heartbeat and advances the
		/// minute counter.
		/// </summary>
		protected override void SlowAsyncTimer(object sender)
		{
			base.SlowAsyncTimer(sender);
			ConnectionManager.SendHeartbeat();
			this.TickMinuteCounter();
		}

		protected override void AutoSaveWorkspaces()
		{
			Utils.Log(Localizer.GetValueFromCultureInfo("workspace.autosave.start"), new object[]
			{
				EventSourceCode.AUTOSAVE
			});
			// A failed save is logged and swallowed, so the finished message is still written and
			// the caller sees no exception.
			try
			{
				MainWindowHost.SaveWorkspaces(false);
			}
			catch (Exception e)
			{
				Utils.Log(e);
			}
			Utils.Log(Localizer.GetValueFromCultureInfo("workspace.autosave.finished"), new object[]
			{
				EventSourceCode.AUTOSAVE
			});
		}

		private AccountDetailsWidget accountDetailsWidget;

		private NewStatusBar advancedWorkspaceActions;

		private AdvancedTabStrip advancedTabStrip;

		/// <summary>
		/// Its Tag carries the workspace the tab menu targets. OnTabContextMenuOpening reads it,
		/// and OnWorkspaceMenuItemClick reads and then clears it.
		/// </summary>
		public AccountToolStrip cmsWorkspaceActions;

		/// <summary>
		/// Counts ticks toward the seven-tick idle update block in AsyncTimer.
		/// </summary>
		private int autoSaveCount2;

		/// <summary>
		/// Counts ticks toward the OnTimeChanged call made after 36000 ticks.
		/// </summary>
		private int autoSaveCount;

		/// <summary>
		/// Counts ticks toward the RefreshChartIds call made after 3000 ticks.
		/// </summary>
		private int autoCloudSaveCount;

		/// <summary>
		/// True while the body of AsyncTimer runs, so an overlapping tick returns right after the
		/// base work.
		/// </summary>
		private bool asyncTimerRunning;
	}
}
