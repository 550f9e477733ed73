/*
 * Lets a manager build groups of trading accounts, edit each group's name and allocation type, add
 * or remove accounts, and place orders for the selected group through an embedded order entry
 * panel. The constructor builds the group table, takes the account table from an account manager
 * control, adds context menu items, and subscribes to session events for group changes, account
 * changes and margin updates. Session callbacks are moved onto the UI thread before they update
 * rows or the selected group. Many of them only set a pending flag, so the host must call
 * FlushPendingSelection to reselect a row. The SelectedGroup setter is the hub that pushes the
 * chosen group into the order panel, the account manager and the allocation column, and
 * ReleaseHandlers undoes the session subscriptions and drops the order panel and account manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using HotKeys;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using QuickTables;
using LorbeVik.Cache.Instruments;
using OrderEntry2;
using AppSettings;
using AccountLookup;
using Calendar;
using Localization;
using Panels;
using Grid;
using AppContext = AppContext2.AppContext;

namespace OrderEntry {
	public class MamManagerControl : UserControl, IThemeableInterface {
		/// <summary>
		/// Shows or hides the group header and the account header together; there is no getter.
		/// </summary>
		public bool PanelsVisible {
			set {
				panelAccountHeader.Visible = panelGroupHeader.Visible = value;
			}
		}

		private AccountGroup SelectedGroup {
			get {
				return selectedGroup;
			}
			// Every change of group goes through here. The order panel gets the group's name as
			// its account and the group as its product source, the group is given back its own
			// instrument, and the account manager lists the group's accounts. Passing null still
			// clears ProductSource and AccountList. Errors are logged, and the allocation column
			// is updated afterwards even when one of the steps threw.
			set {
				try {
					selectedGroup = value;
					if(orderPanel != null) {
						if(selectedGroup != null) {
							orderPanel.SetAccount(selectedGroup.ToString());
						}
						if(selectedGroup != null) {
							selectedGroup.SetInstrument(selectedGroup.GetInstrument());
						}
						orderPanel.ProductSource = selectedGroup;
					}
					if(accountManager != null) {
						accountManager.AccountList = selectedGroup;
					}
				} catch(Exception ex) {
					Utils.LogException(ex);
				}
				this.UpdateAllocationColumns();
			}
		}

		/// <summary>
		/// The order of steps matters. The remove icons are loaded first because group rows built
		/// later copy them into their cell formats. The account manager must exist before
		/// CreateMamPanels binds the warning controls to it. ThemeChanged runs last because it uses
		/// the warning icon and the order panel created there. The account table itself belongs to
		/// the account manager; this control only attaches its handlers to it.
		/// </summary>
		public MamManagerControl(MainPanel parentPanel) {
			removeImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
			removeHoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
			this.InitializeComponent();
			ownerPanel = parentPanel;
			accountManager = new MamAccountMrg(parentPanel);
			accountManager.TabStop = false;
			accountManager.Dock = DockStyle.Fill;
			panelMain.Controls.Add(accountManager);
			accountTable = accountManager.Table;
			accountTable.MouseDown += this.OnTableMouseDown;
			accountTable.KeyDown += this.OnTableKeyDown;
			accountTable.AfterButton += this.OnAccountRemoveButton;
			accountTable.SelectionChanged += this.OnAccountSelectionChanged;
			AccountToolStrip panelMenu = parentPanel.PanelMenu;
			((ToolStripDropDown)panelMenu).Opening += this.OnContextMenuOpening;
			((ToolStrip)panelMenu).Renderer = ButtonImages.CreateRenderer();
			// Both delete items share one label; OnContextMenuOpening shows either the group pair
			// or the account pair, depending on which table the cursor is over.
			ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(Localizer.Translate("panel.MamManagerCtrl.menu.CreateGroup"));
			toolStripMenuItem.Click += this.OnCreateGroup;
			menuCreateGroup = toolStripMenuItem;
			((ToolStrip)panelMenu).Items.Add(toolStripMenuItem);
			toolStripMenuItem = new ToolStripMenuItem(Localizer.Translate("panel.MamManagerCtrl.menu.Delete"));
			toolStripMenuItem.Click += this.OnDeleteGroups;
			menuDeleteGroup = toolStripMenuItem;
			((ToolStrip)panelMenu).Items.Add(toolStripMenuItem);
			toolStripMenuItem = new ToolStripMenuItem(Localizer.Translate("panel.MamManagerCtrl.menu.AddAccount"));
			toolStripMenuItem.Click += this.OnAddAccounts;
			menuAddAccount = toolStripMenuItem;
			((ToolStrip)panelMenu).Items.Add(toolStripMenuItem);
			toolStripMenuItem = new ToolStripMenuItem(Localizer.Translate("panel.MamManagerCtrl.menu.Delete"));
			toolStripMenuItem.Click += this.OnDeleteAccounts;
			menuDeleteAccount = toolStripMenuItem;
			((ToolStrip)panelMenu).Items.Add(toolStripMenuItem);
			// The View submenu holds a checkable item that toggles the order entry panel; its
			// check mark is set from the panel width each time the menu opens.
			ToolStripMenuItem toolStripMenuItem2 = new ToolStripMenuItem(Localizer.Translate(Localizer.Translate("panel.MamManagerCtrl.menu.View")));
			((ToolStrip)panelMenu).Items.Add(toolStripMenuItem2);
			toolStripMenuItem = new ToolStripMenuItem(Localizer.Translate(Localizer.Translate("panel.MamManagerCtrl.menu.OE")));
			toolStripMenuItem.Click += this.OnToggleOrderPanel;
			toolStripMenuItem.CheckOnClick = true;
			menuShowOrderEntry = toolStripMenuItem;
			toolStripMenuItem2.DropDownItems.Add(toolStripMenuItem);
			parentPanel.SetCustomMenu(true);
			// The owner's copy panel command, when it has one, is turned off for this panel.
			if(ownerPanel != null) {
				ToolStripMenuItem tsDuplicateItem = ownerPanel.GetMenuCommandById("panel.copypanel");
				if(tsDuplicateItem != null) {
					tsDuplicateItem.Enabled = false;
				}
			}
			// Group table rows are GroupTableItem objects. The table shares the owner's context
			// menu with the account table, and its edits, clicks, Delete key and remove button are
			// routed to this control's handlers.
			groupTable = new QuickTable2();
			groupTable.Initialize(new GroupTableItem(), ownerPanel);
			groupTable.MenuStrip = panelMenu;
			this.ConfigureGroupTable();
			groupTable.SelectionChanged += this.OnGroupSelectionChanged;
			groupTable.AfterEdit += this.OnCellValueChanged;
			groupTable.MouseDown += this.OnTableMouseDown;
			groupTable.KeyDown += this.OnTableKeyDown;
			groupTable.AfterButton += this.OnGroupRemoveButton;
			panelGroupTable.Controls.Add(groupTable);
			groupTable.Dock = DockStyle.Fill;
			groupTable.TabStop = false;
			groupTable.BringToFront();
			this.CreateMamPanels();
			// These subscriptions keep the tables in step with the session. ReleaseHandlers
			// removes the same six, so any handler added here must also be removed there.
			AppContext.CurrentUser().Session.AddGroupAddedHandler(new AccountGroupHandler(this.OnAccountGroupAdded));
			AppContext.CurrentUser().Session.AddGroupRenamedHandler(new GroupRenamedHandler(this.OnAccountGroupRenamed));
			AppContext.CurrentUser().Session.AddGroupRemovedHandler(new AccountGroupHandler(this.OnAccountGroupRemoved));
			AppContext.CurrentUser().Session.AddAccountAssignedHandler(new AccountGroupAccountAction(this.OnAccountAssigned));
			AppContext.CurrentUser().Session.AddAccountUnassignedHandler(new AccountGroupAccountAction(this.OnAccountUnassigned));
			AppContext.CurrentUser().Session.AddMarginsUpdatedHandler(new Action(this.RefreshGroupMembers));
			this.ApplyLocalization();
			this.ThemeChanged();
		}

		private void OnAccountSelectionChanged(object sender, EventArgs e) {
			this.UpdateWarningText();
		}

		/// <summary>
		/// Picks one message by priority: a group with mixed account types comes first, then the
		/// warning on the first displayed account row, then the count of accounts that fail the
		/// condition. With no group selected and no row warning, the label keeps its previous text.
		/// For example, a group with 2 failing accounts and no other warning shows "(2) " followed
		/// by the translated no-match text.
		/// </summary>
		public void UpdateWarningText() {
			if(selectedGroup != null && selectedGroup.HasMixedTypes) {
				warningLabel.Text = Localizer.Translate("panel.MamAccountMrg.Warning.MixingType");
				return;
			}
			if(accountTable.DisplayedRows.Count > 0 && ((MamAccountTableModel)accountTable.DisplayedRows[0].Item).Account.Warning != null) {
				warningLabel.Text = ((MamAccountTableModel)accountTable.DisplayedRows[0].Item).Account.Warning;
				return;
			}
			if(selectedGroup != null) {
				warningLabel.Text = "(" + selectedGroup.WrongAccountsCount.ToString() + ") " + Localizer.Translate("panel.MamAccountMrg.Warning.NoMatchCondition");
			}
		}

		/// <summary>
		/// Margin updates can arrive off the UI thread, so the call re-queues itself on the group
		/// table's thread. Each member of the selected group then recomputes its margin and stores
		/// the result. With no group or no member list nothing happens.
		/// </summary>
		private void RefreshGroupMembers() {
			if(panelGroupTable.InvokeRequired) {
				panelGroupTable.BeginInvoke(new Action(this.RefreshGroupMembers));
				return;
			}
			if(selectedGroup != null && selectedGroup.Members() != null) {
				foreach(GroupMember member in selectedGroup.Members()) {
					member.UpdateMargin(member.ComputeMargin());
				}
			}
		}

		/// <summary>
		/// Builds the right-hand trading area: the order panel docked left inside panelOrderEntry,
		/// and below it a host holding the warning panel with its icon, label and four buttons. The
		/// warning panel starts hidden and is handed to the account manager, which drives its text
		/// and buttons from then on. Symbol and volume changes from the order panel feed the
		/// selected group, and drops onto it go to the window manager.
		/// </summary>
		protected void CreateMamPanels() {
			orderPanel = new NewStyleOrderPanel(AppContext.CurrentUser().Session, AppContext.CurrentUser().Settings());
			orderPanel.SymbolChanged += this.OnSymbolChanged;
			orderPanel.OrderProcessor.AddVolumeChangedHandler(new Action<int>(this.OnVolumeChanged));
			orderPanel.Dock = DockStyle.Left;
			orderPanel.DragEnter += this.OnOrderPanelDragEnter;
			orderPanel.DragDrop += this.OnOrderPanelDragDrop;
			orderPanel.AllowDrop = true;
			warningHost = new Panel();
			warningPanel = new Panel();
			warningLabel = new AdvancedLabel();
			warningButtonsPanel = new Panel();
			linkView = new AdvancedButton();
			linkExclude = new AdvancedButton();
			linkNext = new AdvancedButton();
			linkPrev = new AdvancedButton();
			warningIcon = new PictureBox();
			warningHost.Controls.Add(warningPanel);
			warningHost.Dock = DockStyle.Bottom;
			warningHost.AutoSize = true;
			warningPanel.Controls.Add(warningLabel);
			warningPanel.Controls.Add(warningButtonsPanel);
			warningPanel.Controls.Add(warningIcon);
			warningPanel.Location = new Point(0, 0);
			warningPanel.Padding = new Padding(3, 0, 3, 0);
			warningPanel.Size = new Size(210, 114);
			warningPanel.TabIndex = 7;
			warningIcon.Location = new Point(89, 3);
			warningIcon.Size = new Size(200, 32);
			warningIcon.Visible = true;
			warningIcon.BringToFront();
			warningLabel.AutoSize = false;
			warningLabel.WordWrap = true;
			warningLabel.Location = new Point(5, 38);
			warningLabel.Size = new Size(200, 24);
			warningLabel.Text = "Warning";
			warningLabel.TextAlign = ContentAlignment.MiddleCenter;
			warningButtonsPanel.Controls.Add(linkView);
			warningButtonsPanel.Controls.Add(linkExclude);
			warningButtonsPanel.Controls.Add(linkNext);
			warningButtonsPanel.Controls.Add(linkPrev);
			warningButtonsPanel.Location = new Point(0, 66);
			warningButtonsPanel.Name = "panel4";
			warningButtonsPanel.Padding = new Padding(3);
			warningButtonsPanel.Size = new Size(210, 50);
			warningButtonsPanel.TabIndex = 8;
			// Positions are fixed pixels inside the 210 by 114 warning panel. linkPrev and
			// linkNext sit side by side on the first row of the button panel, and linkView and
			// linkExclude are given the same position on the second row.
			linkView.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			linkView.Location = new Point(5, 25);
			linkView.Name = "linkView";
			linkView.Size = new Size(200, 21);
			linkView.TabIndex = 3;
			linkView.TabStop = true;
			linkView.Text = "View";
			linkExclude.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			linkExclude.Location = new Point(5, 25);
			linkExclude.Name = "linkExclude";
			linkExclude.Size = new Size(200, 21);
			linkExclude.TabIndex = 2;
			linkExclude.TabStop = true;
			linkExclude.Text = "Exclude wrong accs";
			linkNext.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			linkNext.Location = new Point(107, 1);
			linkNext.Name = "linkNext";
			linkNext.Size = new Size(98, 21);
			linkNext.TabIndex = 1;
			linkNext.TabStop = true;
			linkNext.Text = "Next";
			linkPrev.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			linkPrev.Location = new Point(5, 1);
			linkPrev.Name = "linkPrev";
			linkPrev.Size = new Size(98, 21);
			linkPrev.TabIndex = 0;
			linkPrev.TabStop = true;
			linkPrev.Text = "Prev";
			warningPanel.Visible = false;
			accountManager.BindWarningControls(warningPanel, warningLabel, linkView, linkPrev, linkNext, linkExclude);
			panelOrderEntry.Controls.Add(warningHost);
			panelOrderEntry.Controls.Add(orderPanel);
		}

		/// <summary>
		/// The row's remove button selects only that row and then reuses the normal delete path,
		/// confirmation prompt included.
		/// </summary>
		private void OnAccountRemoveButton(GridItem item, int index) {
			accountTable.SelectedItems.Clear();
			accountTable.SelectRow(((object)item as MamAccountTableModel).Row);
			this.OnDeleteAccounts(null, null);
		}

		/// <summary>
		/// Account selection is cleared first and only the clicked group row is selected, so the
		/// shared delete path removes that one group after confirmation.
		/// </summary>
		private void OnGroupRemoveButton(GridItem item, int index) {
			if(accountTable != null) {
				accountTable.ClearSelection();
			}
			groupTable.SelectedItems.Clear();
			groupTable.SelectRow(((object)item as GroupTableItem).Row);
			this.OnDeleteGroups(null, null);
		}

		/// <summary>
		/// Reapplies the column settings of both tables.
		/// </summary>
		public void RefreshLayout() {
			this.ConfigureGroupTable();
			this.ConfigureAccountTable();
		}

		private void ConfigureGroupTable() {
			if(groupTable != null) {
				groupTable.MultiSelect = true;
				groupTable.FullRowSelect = true;
				groupTable.AllowColumnResize = true;
				groupTable.ShowTotals = true;
				groupTable.ShowRowHeaders = false;
				// Columns 1 to 4 become sortable with their display mode left unset. Columns 0, 5
				// and 6 keep whatever the table item defines.
				for(int i = 1; i < 5; i++) {
					groupTable.tableColumns[i].Sortable = true;
					groupTable.tableColumns[i].DisplayMode = ColumnDisplayMode.NotSet;
				}
				groupTable.ApplyColumns();
			}
		}

		private void ConfigureAccountTable() {
			if(accountManager != null) {
				accountManager.ConfigureColumns();
			}
		}

		/// <summary>
		/// A single string takes precedence and is wrapped in a one-element array; otherwise an
		/// object array is passed on as it is. Any other data, or a missing window manager, makes
		/// the drop do nothing.
		/// </summary>
		private void OnOrderPanelDragDrop(object sender, DragEventArgs e) {
			object[] array = null;
			if(e.Data.GetDataPresent(typeof(string))) {
				object data = e.Data.GetData(typeof(string));
				if(data != null) {
					array = new object[] { data };
				}
			} else if(e.Data.GetDataPresent(typeof(object[]))) {
				object[] array2 = (object[])e.Data.GetData(typeof(object[]));
				if(array2 != null) {
					array = array2;
				}
			}
			if(array != null && PanelFactory.WindowManager != null) {
				PanelFactory.WindowManager.HandleDrop(ownerPanel, array);
			}
		}

		/// <summary>
		/// Hands drag enter to the window manager together with the owner panel; without a window
		/// manager the drag is left alone.
		/// </summary>
		private void OnOrderPanelDragEnter(object sender, DragEventArgs e) {
			if(PanelFactory.WindowManager != null) {
				PanelFactory.WindowManager.HandleDragEnter(ownerPanel, e);
			}
		}

		/// <summary>
		/// Must be called before the control is discarded, since the session keeps delegates to it.
		/// Removing with new delegate instances works because delegates compare equal when their
		/// target and method match. Afterwards the order panel is disposed, and the owner, group
		/// and instrument references are cleared.
		/// </summary>
		public void ReleaseHandlers() {
			AppContext.CurrentUser().Session.RemoveGroupAddedHandler(new AccountGroupHandler(this.OnAccountGroupAdded));
			AppContext.CurrentUser().Session.RemoveGroupRenamedHandler(new GroupRenamedHandler(this.OnAccountGroupRenamed));
			AppContext.CurrentUser().Session.RemoveGroupRemovedHandler(new AccountGroupHandler(this.OnAccountGroupRemoved));
			AppContext.CurrentUser().Session.RemoveAccountAssignedHandler(new AccountGroupAccountAction(this.OnAccountAssigned));
			AppContext.CurrentUser().Session.RemoveAccountUnassignedHandler(new AccountGroupAccountAction(this.OnAccountUnassigned));
			AppContext.CurrentUser().Session.RemoveMarginsUpdatedHandler(new Action(this.RefreshGroupMembers));
			if(accountManager != null) {
				accountManager.ReleaseAccounts();
				accountManager = null;
			}
			if(orderPanel != null) {
				orderPanel.DragEnter -= this.OnOrderPanelDragEnter;
				orderPanel.DragDrop -= this.OnOrderPanelDragDrop;
				orderPanel.SymbolChanged -= this.OnSymbolChanged;
				orderPanel.SetAccountHandler = null;
				orderPanel.Dispose();
				orderPanel = null;
			}
			ownerPanel = null;
			selectedGroup = null;
			currentInstrument = null;
		}

		/// <summary>
		/// The warning buttons exist only after CreateMamPanels, and the guard checks linkView and
		/// labelAccounts before any header text is set. Child tables and the order panel localize
		/// themselves. The margin link text and the three tooltips are set on every call.
		/// </summary>
		public void ApplyLocalization() {
			if(linkView != null && labelAccounts != null) {
				linkView.Text = Localizer.Translate("panel.MamAccountMrg.View");
				linkExclude.Text = Localizer.Translate("panel.MamAccountMrg.ExcludeWrongAccs");
				linkNext.Text = Localizer.Translate("panel.MamAccountMrg.Next");
				linkPrev.Text = Localizer.Translate("panel.MamAccountMrg.Prev");
				warningLabel.Text = Localizer.Translate("panel.MamAccountMrg.Warning");
				labelAccounts.Text = Localizer.Translate("panel.MamManagerCtrl.Accounts");
				butAddAccounts.Text = Localizer.Translate("panel.MamManagerCtrl.AddAccounts");
				labelGroups.Text = Localizer.Translate("panel.MamManagerCtrl.Groups");
				butCreateGroup.Text = Localizer.Translate("panel.MamManagerCtrl.CreateGroup");
			}
			if(groupTable != null) {
				groupTable.Localize();
			}
			if(accountTable != null) {
				accountTable.Localize();
			}
			if(orderPanel != null) {
				orderPanel.Localize();
			}
			if(accountManager != null) {
				accountManager.NoOp();
			}
			refreshMarginReqLink.Text = Localizer.Translate("panel.MamManagerCtrl.RefreshMarginReq");
			ToolTipHelper.ToolTipService().SetToolTip(butCreateGroup, Localizer.Translate("panel.MamManagerCtrl.butCreateGroup.ToolTip"), false, false);
			ToolTipHelper.ToolTipService().SetToolTip(butAddAccounts, Localizer.Translate("panel.MamManagerCtrl.butAddAccounts.ToolTip"), false, false);
			ToolTipHelper.ToolTipService().SetToolTip(oeButton, Localizer.Translate("panel.newOrderEntry.headerPanel"), false, false);
		}

		/// <summary>
		/// Remove icons are reloaded and pushed into column 6 of every existing group row, because
		/// each row's cell format holds its own reference to the images it was built with. Rows
		/// without an item, or without a format in that cell, are skipped.
		/// </summary>
		public void ThemeChanged() {
			warningIcon.Image = ThemeManager.Current2().ThemePalette.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
			removeImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
			removeHoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
			oeButton.ThemeImage = ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.chart_trading_button_regular.png", false);
			oeButton.ThemeImageCheked = ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.chart_trading_button_checked.png", false);
			if(groupTable != null) {
				groupTable.ThemeChanged();
				foreach(TreeRow row in groupTable.Rows) {
					if(row.Item != null && row.Cells[6].Format != null) {
						row.Cells[6].Format.Image = removeImage;
						row.Cells[6].Format.HoverImage = removeHoverImage;
					}
				}
			}
			panelGroupHeader.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			panelAccountHeader.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			panelBottom.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			settlementPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			panelMain.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			base.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			if(groupTable != null) {
				groupTable.ThemeChanged();
			}
			if(accountManager != null) {
				accountManager.ThemeChanged();
			}
			panelOrderEntry.Appearance.ApplyBackColor(ThemeManager.Current2().ThemePalette.Window_BackgroundColor);
			panelOrderEntry.Appearance.BorderColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			orderPanel.ThemeChanged();
			refreshMarginReqLink.LinkColor = ThemeManager.Current2().ThemePalette.LinkColor;
			base.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
		}

		/// <summary>
		/// New groups are inserted with their name cell open for editing, and the order panel's
		/// account list is refreshed so the group appears there as well.
		/// </summary>
		public void OnAccountGroupAdded(AccountGroup accGroup) {
			if(panelGroupTable.InvokeRequired) {
				panelGroupTable.BeginInvoke(new AccountGroupHandler(this.OnAccountGroupAdded), new object[] { accGroup });
				return;
			}
			this.InsertGroup(accGroup, true);
			if(orderPanel != null) {
				orderPanel.RefreshAccountsList();
			}
		}

		/// <summary>
		/// After the row is renamed, the group is looked up again by its new name and set as the
		/// order panel's account.
		/// </summary>
		public void OnAccountGroupRenamed(string oldName, string newName) {
			if(panelGroupTable.InvokeRequired) {
				panelGroupTable.BeginInvoke(new GroupRenamedHandler(this.OnAccountGroupRenamed), new object[]
				{
					oldName,
					newName
				});
				return;
			}
			this.RenameGroupRow(oldName, newName);
			if(orderPanel != null) {
				orderPanel.RefreshAccountsList();
				AccountGroup accountGroup = AppContext.CurrentUser().Session.AccountGroups().FindGroup(newName);
				if(accountGroup != null) {
					orderPanel.SetAccount(accountGroup.ToString());
				}
			}
		}

		/// <summary>
		/// Removing the row also clears the selected group and marks a selection as pending.
		/// </summary>
		public void OnAccountGroupRemoved(AccountGroup accGroup) {
			if(panelGroupTable.InvokeRequired) {
				panelGroupTable.BeginInvoke(new AccountGroupHandler(this.OnAccountGroupRemoved), new object[] { accGroup });
				return;
			}
			this.RemoveGroupRow(accGroup);
			if(orderPanel != null) {
				orderPanel.RefreshAccountsList();
			}
		}

		/// <summary>
		/// Returns before marshalling when suppressGroupEvents is set, so bulk additions from
		/// OnAddAccounts do not reselect the group for every account. Otherwise the group becomes
		/// selected and a selection is marked pending.
		/// </summary>
		public void OnAccountAssigned(AccountGroup accGroup, string account) {
			if(accGroup == null || suppressGroupEvents) {
				return;
			}
			if(panelGroupTable.InvokeRequired) {
				panelGroupTable.BeginInvoke(new AccountGroupAccountAction(this.OnAccountAssigned), new object[]
				{
					accGroup,
					account
				});
				return;
			}
			if(!suppressGroupEvents) {
				this.SelectedGroup = accGroup;
			}
			selectionPending = true;
		}

		/// <summary>
		/// Unlike OnAccountAssigned, this checks suppressGroupEvents only after marshalling, and it
		/// still marks a selection as pending while events are suppressed.
		/// </summary>
		public void OnAccountUnassigned(AccountGroup accGroup, string account) {
			if(accGroup == null) {
				return;
			}
			if(panelGroupTable.InvokeRequired) {
				panelGroupTable.BeginInvoke(new AccountGroupAccountAction(this.OnAccountUnassigned), new object[]
				{
					accGroup,
					account
				});
				return;
			}
			if(!suppressGroupEvents) {
				this.SelectedGroup = accGroup;
			}
			selectionPending = true;
		}

		/// <summary>
		/// Passes changed settings on to the order panel; nothing happens without one.
		/// </summary>
		public void RefreshSettings() {
			if(orderPanel != null) {
				orderPanel.UpdateSettings();
			}
		}

		/// <summary>
		/// Runs the deferred RestoreSelection once per request. The flag is cleared first, so a
		/// second call does nothing until another event sets it again.
		/// </summary>
		public void FlushPendingSelection() {
			if(selectionPending) {
				selectionPending = false;
				this.RestoreSelection();
			}
		}

		/// <summary>
		/// Copies the order panel's values into groupVolume and into the selected group. Volume is
		/// divided by the lot size only when the settings show volume in units and an instrument is
		/// known: a volume of 5000 with a lot size of 1000 gives 5. A missing limit or stop price
		/// is passed as 0.
		/// </summary>
		public void PushPanelValues() {
			if(orderPanel != null) {
				if(AppContext.CurrentUser().Settings().ShowVolumeInLots()) {
					groupVolume = (double)orderPanel.Volume;
				} else if(currentInstrument != null) {
					groupVolume = (double)orderPanel.Volume / currentInstrument.LotSize;
				} else {
					groupVolume = (double)orderPanel.Volume;
				}
				if(selectedGroup != null) {
					selectedGroup.SetOperation(orderPanel.Operation);
					selectedGroup.SetOrderType(orderPanel.OrderProcessor.GetOrderType());
					selectedGroup.SetLimitPrice((double)orderPanel.LimitPrice.GetValueOrDefault());
					selectedGroup.SetStopPrice((double)orderPanel.StopPrice.GetValueOrDefault());
					selectedGroup.Validity = orderPanel.OrderProcessor.Validity;
				}
			}
		}

		/// <summary>
		/// Turns MAM trading on or off in the order panel from the selected group's state, copies
		/// the group's minimum lot and maximum volume, and then calls Tick on the panel. With no
		/// group selected, trading is disabled.
		/// </summary>
		private void UpdateTradingState() {
			try {
				if(orderPanel.InvokeRequired) {
					orderPanel.BeginInvoke(new ActionCallback(this.UpdateTradingState));
				} else if(orderPanel != null) {
					if(selectedGroup != null) {
						// Trading is disabled when any account fails the condition, when the group
						// is empty, or when the instrument is a mutual fund. With no instrument
						// chosen yet, the mutual fund test does not apply.
						orderPanel.IsMamDisableTrading = (selectedGroup.WrongAccountsCount > 0 || selectedGroup.AccountsCount == 0 || (currentInstrument != null && currentInstrument.InstrType == InstrumentTypeEnum.MutualFund));
					} else {
						orderPanel.IsMamDisableTrading = true;
					}
					if(selectedGroup != null) {
						orderPanel.MinLotVolume = selectedGroup.GetMinLotVolume();
						orderPanel.MaxVolume = selectedGroup.GetMaxVolume();
					}
					orderPanel.Tick();
				}
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Applies groupVolume, which PushPanelValues sets, to every checked group row. A group is
		/// marked modified only if its volume changed: a volume of 3 with groupVolume 5 gives true,
		/// and equal values pass false to SetModified. Margins and trading state are recalculated
		/// only while the account manager still exists.
		/// </summary>
		public void CommitGroupChanges() {
			try {
				if(groupTable != null) {
					for(int i = 0; i < groupTable.Rows.Count; i++) {
						TreeRow row = groupTable.Rows[i];
						if(row.Item is GroupTableItem && row.Checked) {
							AccountGroup group = ((GroupTableItem)row.Item).Group;
							if(group != null) {
								bool flag = group.GetVolume() != groupVolume;
								group.SetVolume(groupVolume);
								group.SetModified(flag);
								row.NeedsRefresh = true;
							}
						}
					}
					groupTable.UpdateRows();
					groupTable.RefreshTotals();
					if(accountManager != null) {
						accountManager.RecalculateMargins();
						this.UpdateTradingState();
					}
				}
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Chooses which table the menu serves by testing whether the cursor lies inside the
		/// account table's screen bounds, and falls back to the group table. The group table shows
		/// the create and delete group items, and the account table shows the add and delete
		/// account items. Each delete item needs a selection in its own table, and adding accounts
		/// needs a selected group.
		/// </summary>
		private void OnContextMenuOpening(object sender, CancelEventArgs e) {
			try {
				if((sender is ContextMenuStrip) && accountTable != null && groupTable != null) {
					activeTable = groupTable;
					if(accountManager.RectangleToScreen(accountTable.Bounds).Contains(System.Windows.Forms.Cursor.Position)) {
						activeTable = accountTable;
					}
					if(activeTable == groupTable) {
						if(menuAddAccount != null) {
							menuAddAccount.Visible = false;
						}
						if(menuDeleteAccount != null) {
							menuDeleteAccount.Visible = false;
						}
						if(menuCreateGroup != null) {
							menuCreateGroup.Visible = true;
						}
						if(menuDeleteGroup != null) {
							menuDeleteGroup.Visible = true;
							menuDeleteGroup.Enabled = (groupTable.SelectedItems.Count > 0);
						}
					} else if(activeTable == accountTable) {
						if(menuCreateGroup != null) {
							menuCreateGroup.Visible = false;
						}
						if(menuDeleteGroup != null) {
							menuDeleteGroup.Visible = false;
						}
						if(menuAddAccount != null) {
							menuAddAccount.Visible = true;
							menuAddAccount.Enabled = (groupTable.SelectedItems.Count > 0);
						}
						if(menuDeleteAccount != null) {
							menuDeleteAccount.Visible = true;
							menuDeleteAccount.Enabled = (accountTable.SelectedItems.Count > 0);
						}
					}
					if(menuShowOrderEntry != null) {
						// The panel width is 204 when shown and 0 when hidden, so any width above
						// 50 counts as showing.
						menuShowOrderEntry.Checked = (panelOrderEntry.Width > 50);
					}
				}
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Finds the row whose group name matches the selected group, keeping the last match. With
		/// no selected group or no match, num stays 0 and the first row is selected, so the first
		/// group becomes current. Only an empty table clears both tables and the selected group.
		/// The selection handler is then called directly to apply the group.
		/// </summary>
		private void RestoreSelection() {
			int num = 0;
			string text = null;
			if(selectedGroup != null) {
				text = selectedGroup.GetName();
			}
			for(int i = 0; i < groupTable.Rows.Count; i++) {
				GroupTableItem groupItem = (GroupTableItem)groupTable.Rows[i].Item;
				if(text != null && text == groupItem.Group.GetName()) {
					num = i;
				}
			}
			if(num >= 0 && groupTable.Rows.Count > num) {
				groupTable.ClearSelection();
				groupTable.SelectRow(groupTable.Rows[num]);
				this.OnGroupSelectionChanged(null, null);
				return;
			}
			if(groupTable.Rows.Count == 0) {
				this.ClearTables();
			}
		}

		/// <summary>
		/// Uses only the first selected row. The current instrument is pushed into the group before
		/// it is selected, and SelectedGroup is reassigned only when the group differs. When the
		/// selected item has no group, the method returns without updating the Add accounts button.
		/// </summary>
		private void OnGroupSelectionChanged(object sender, EventArgs e) {
			if(groupTable != null && groupTable.SelectedItems.Count != 0) {
				GroupTableItem groupItem = groupTable.SelectedItems[0] as GroupTableItem;
				if(groupItem == null || groupItem.Group == null) {
					return;
				}
				AccountGroup group = groupItem.Group;
				group.SetInstrument(currentInstrument);
				if(this.SelectedGroup != group) {
					this.SelectedGroup = group;
				}
			}
			// Adding accounts is enabled only while at least one group row is selected.
			butAddAccounts.Enabled = (groupTable.SelectedItems.Count > 0);
		}

		/// <summary>
		/// Handles edits in the group table by column: index 0 renames the group and index 5
		/// changes its allocation type. Whatever happens, the finally block refreshes the row's
		/// cells and repaints the table so the row shows the group's actual state.
		/// </summary>
		public void OnCellValueChanged(object sender, GridItem item, int index, object value, int comboIndex) {
			if(groupTable != null) {
				GroupTableItem groupItem = item as GroupTableItem;
				if(groupItem != null && groupItem.Group != null) {
					try {
						switch(index) {
						case 0:
							if(groupItem != null && value is string) {
								string text = (string)value;
								AccountGroupList groups = AppContext.CurrentUser().Session.AccountGroups();
								// A new name is accepted only when it is not empty, not used by
								// another group, and not equal to any account login in the
								// session. For example, renaming a group to an existing account
								// login shows the illegal name error and leaves the group
								// unchanged.
								if(!string.IsNullOrEmpty(text) && !groups.Contains(text)) {
									List<Account> list = AppContext.CurrentUser().Session.GetAccounts(true, true);
									bool flag = true;
									for(int i = 0; i < list.Count; i++) {
										if(list[i].AccountLogin == text) {
											flag = false;
											break;
										}
									}
									if(flag) {
										groups.RenameGroup(groupItem.Group.GetName(), text);
									} else {
										AdvancedMessageBox.ShowError(Localizer.Translate("screen.AccountGroups.IllegalName"), null);
									}
								} else if(groupItem.Group.GetName() != text && groups.Contains(text)) {
									AdvancedMessageBox.ShowError(Localizer.Translate("screen.AccountGroups.groupExists"), null);
								}
							}
							break;
						case 5:
							try {
								if(groupItem.Group != null) {
									// The labels are built in the same order as the combo items in
									// SetupGroupRowCells, and the edited text is matched against
									// them to find the enum value. Text that matches none leaves
									// the type unchanged but still marks the group modified.
									List<Utils.ComboItem> list2 = new List<Utils.ComboItem>();
									list2.Add(new Utils.ComboItem(Localizer.Translate("panel.MamAccountMrg.AllocationType." + (AllocationType.BalanceProp).ToString()), AllocationType.BalanceProp));
									list2.Add(new Utils.ComboItem(Localizer.Translate("panel.MamAccountMrg.AllocationType." + (AllocationType.EquityProp).ToString()), AllocationType.EquityProp));
									list2.Add(new Utils.ComboItem(Localizer.Translate("panel.MamAccountMrg.AllocationType." + (AllocationType.LotProp).ToString()), AllocationType.LotProp));
									list2.Add(new Utils.ComboItem(Localizer.Translate("panel.MamAccountMrg.AllocationType." + (AllocationType.LotAlgorith).ToString()), AllocationType.LotAlgorith));
									if(value != null && value is string) {
										for(int j = 0; j < list2.Count; j++) {
											if(list2[j].ToString() == (string)value) {
												groupItem.Group.AllocationType = (AllocationType)list2[j].value;
												// The choice is copied onto the session's copy of
												// the group, found by name, in case it is a
												// different object from the row's group.
												AccountGroup accountGroup = AppContext.CurrentUser().Session.AccountGroups().FindGroup(groupItem.Group.GetName());
												if(accountGroup == null) {
													break;
												}
												accountGroup.AllocationType = groupItem.Group.AllocationType;
												break;
											}
										}
									}
									this.UpdateAllocationColumns();
									groupItem.Group.SetModified(true);
								}
							} catch(Exception ex) {
								Utils.LogException(ex);
							}
							break;
						}
					} catch(Exception ex2) {
						Utils.LogException(ex2);
					} finally {
						if(groupItem.Row != null) {
							groupItem.Row.RefreshAllCells(groupItem);
							groupTable.RepaintTable();
						}
					}
				}
			}
		}

		/// <summary>
		/// The account table's column 5 is shown only for BalanceProp and EquityProp groups and is
		/// hidden for the lot-based types. With no selected group, the column keeps its current
		/// state.
		/// </summary>
		private void UpdateAllocationColumns() {
			if(this.SelectedGroup != null && accountTable != null) {
				if(this.SelectedGroup.AllocationType == AllocationType.BalanceProp || this.SelectedGroup.AllocationType == AllocationType.EquityProp) {
					accountTable.tableColumns[5].Hidden = false;
				} else {
					accountTable.tableColumns[5].Hidden = true;
				}
				accountTable.ApplyColumns();
				accountTable.PerformTableLayout();
			}
		}

		/// <summary>
		/// Records the last clicked table and shares it with the owner panel. A sender of any other
		/// type keeps the previous table.
		/// </summary>
		public void OnTableMouseDown(object sender, MouseEventArgs e) {
			if(sender is QuickTable2) {
				activeTable = (QuickTable2)sender;
			}
			if(ownerPanel != null) {
				ownerPanel.ActiveTable = activeTable;
			}
		}

		/// <summary>
		/// Delete in either table runs the same confirmed delete path as the menu items.
		/// </summary>
		public void OnTableKeyDown(object sender, KeyEventArgs e) {
			if(e.KeyCode == Keys.Delete) {
				if(sender == groupTable) {
					this.OnDeleteGroups(null, null);
					return;
				}
				if(sender == accountTable) {
					this.OnDeleteAccounts(null, null);
				}
			}
		}

		/// <summary>
		/// The description is resolved to an instrument through the session's list and stored, so
		/// later group selections and volume conversions use it. The selected group gets it at
		/// once, and the symbol is passed on for linking.
		/// </summary>
		public void OnSymbolChanged(InstrumentDescription value) {
			try {
				currentInstrument = ((Localization.IInstrumentList)AppContext.CurrentUser().Session.Instruments()).Find(value);
				if(selectedGroup != null) {
					selectedGroup.SetInstrument(currentInstrument);
				}
				if(ownerPanel != null) {
					ownerPanel.SymbolLinking_Out(value);
				}
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// The order panel's raw volume goes straight into the selected group, with no lot
		/// conversion.
		/// </summary>
		public void OnVolumeChanged(int value) {
			try {
				if(selectedGroup != null) {
					selectedGroup.SetRawVolume(value);
				}
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Both oeButton and the View menu item end up here; the order panel's current visibility
		/// decides which way to toggle.
		/// </summary>
		private void OnToggleOrderPanel(object sender, EventArgs e) {
			if(orderPanel.Visible) {
				this.HideTradingPanel();
				return;
			}
			this.ShowTradingPanel();
		}

		/// <summary>
		/// A width of 0 collapses the right-hand panel, which is also what the menu check reads.
		/// </summary>
		public void HideTradingPanel() {
			oeButton.Checked = false;
			orderPanel.Visible = false;
			warningHost.Visible = false;
			panelOrderEntry.Width = 0;
		}

		/// <summary>
		/// A width of 204 restores the panel; anything above 50 makes the menu item show as
		/// checked.
		/// </summary>
		public void ShowTradingPanel() {
			oeButton.Checked = true;
			orderPanel.Visible = true;
			warningHost.Visible = true;
			panelOrderEntry.Width = 204;
		}

		/// <summary>
		/// Rebuilds every group row from the session and marks a selection as pending. The order
		/// panel's account is set to the user's first account that is not a Manager account. If
		/// every account is a Manager account, the last one is used, and an empty string is used
		/// only when the user has none. For example, accounts [Manager, Client, Client] give the
		/// first Client. Reassigning SelectedGroup to itself at the end repeats the setter's
		/// updates.
		/// </summary>
		public void ReloadGroups() {
			try {
				groupTable.ClearRows();
				AccountGroupList groups = AppContext.CurrentUser().Session.AccountGroups();
				for(int i = 0; i < groups.Groups().Count; i++) {
					GroupTableItem groupItem = new GroupTableItem(groups.Groups()[i], AppContext.CurrentUser().Settings());
					this.AddGroupRow(groupItem);
				}
				selectionPending = true;
				if(orderPanel != null) {
					orderPanel.PopulatePanel();
					Account account = null;
					// When the cache has no current user, the user is looked up by the cache's
					// login.
					DataCache cache = AppContext.CurrentUser().Session.DCache;
					User user = cache.User;
					if(user == null) {
						user = cache.FindUser(cache.UserLogin());
					}
					for(int j = 0; j < user.Accounts.Count; j++) {
						account = user.Accounts[j];
						if(account.AccountType != AccountType.Manager) {
							break;
						}
					}
					if(account != null) {
						orderPanel.SetAccount(account.ToString());
					} else {
						orderPanel.SetAccount("");
					}
				}
				this.SelectedGroup = selectedGroup;
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Symbol coming in from linking; an unknown symbol or a missing order panel leaves the
		/// panel unchanged.
		/// </summary>
		public void ApplySymbol(InstrumentDescription newName) {
			Instrument2 instrument = ((Localization.IInstrumentList)AppContext.CurrentUser().Session.Instruments()).Find(newName);
			if(instrument != null && orderPanel != null) {
				orderPanel.SetSymbol(instrument);
			}
		}

		/// <summary>
		/// Clears both tables and the selected group; going through the setter also empties the
		/// account manager's list.
		/// </summary>
		private void ClearTables() {
			try {
				groupTable.ClearRows();
				accountTable.ClearRows();
				this.SelectedGroup = null;
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Adds the row and gives it its per-column cell formats. Returns null when there is no
		/// group table or adding fails.
		/// </summary>
		public TreeRow AddGroupRow(GroupTableItem item) {
			try {
				if(groupTable != null) {
					TreeRow row = groupTable.AddItem(item);
					this.SetupGroupRowCells(row);
					return row;
				}
				return null;
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
			return null;
		}

		/// <summary>
		/// Only asks the session to create a group with the default BalanceProp allocation; no row
		/// is added here, since rows come from OnAccountGroupAdded.
		/// </summary>
		private void OnCreateGroup(object sender, EventArgs e) {
			try {
				AllocationType allocationType = AllocationType.BalanceProp;
				AppContext.CurrentUser().Session.AccountGroups().CreateGroup(allocationType);
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Selects the new group right away, and with isEdit opens its name cell in the editor so a
		/// name can be typed at once. A pending selection is marked so the table row is selected on
		/// the next flush.
		/// </summary>
		private void InsertGroup(AccountGroup group, bool isEdit) {
			try {
				if(group == null) {
					return;
				}
				GroupTableItem item = new GroupTableItem(group, AppContext.CurrentUser().Settings());
				TreeRow row = this.AddGroupRow(item);
				this.SelectedGroup = group;
				if(isEdit && row != null) {
					GridStyle cell = row.Cells[0];
					groupTable.BeginEdit(cell.Format, cell, row);
				}
				selectionPending = true;
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Only the first row with the old name is renamed in place; the table then redraws the
		/// rows marked for refresh.
		/// </summary>
		private void RenameGroupRow(string oldName, string newName) {
			try {
				for(int i = 0; i < groupTable.Rows.Count; i++) {
					GroupTableItem groupItem = groupTable.Rows[i].Item as GroupTableItem;
					if(groupItem != null && groupItem.Group != null && groupItem.Group.GetName() == oldName) {
						groupItem.Group.SetName(newName);
						groupItem.Row.NeedsRefresh = true;
						break;
					}
				}
				groupTable.UpdateRows();
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// With nothing selected, an error is shown. The prompt switches to its plural text for
		/// more than one group, Cancel aborts, and any other result deletes. Selected items are
		/// copied to a list before any group is removed, so the loop works from a fixed set, and
		/// groups are removed by name.
		/// </summary>
		private void OnDeleteGroups(object sender, EventArgs e) {
			try {
				if(groupTable != null) {
					if(groupTable.SelectedItems.Count == 0) {
						AdvancedMessageBox.ShowError(Localizer.Translate("panel.MamManagerCtrl.Message.NoSelectedGroups"), null);
					} else {
						GroupTableItem groupItem = groupTable.SelectedItems[0] as GroupTableItem;
						if(groupItem != null && groupItem.Group != null) {
							string text = Localizer.Translate("panel.MamManagerCtrl.Message.YouSureDeleteGroup");
							if(groupTable.SelectedItems.Count > 1) {
								text = Localizer.Translate("panel.MamManagerCtrl.Message.YouSureDeleteGroups");
							}
							if(AdvancedMessageBox.ShowWithOptions(text, Localizer.Translate("panel.MamManagerCtrl.Message.DeleteGroup"), MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.Question, true, null, null, true) != DialogResult.Cancel) {
								List<GroupTableItem> list = new List<GroupTableItem>();
								for(int i = 0; i < groupTable.SelectedItems.Count; i++) {
									list.Add((GroupTableItem)groupTable.SelectedItems[i]);
								}
								for(int j = 0; j < list.Count; j++) {
									GroupTableItem groupItem2 = list[j];
									if(groupItem2 != null && groupItem2.Group != null) {
										AppContext.CurrentUser().Session.AccountGroups().RemoveGroup(groupItem2.Group.GetName());
									}
								}
							}
						}
					}
				}
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Matches rows by group name rather than by object. Afterwards the selection is cleared
		/// and left pending, so the next flush selects the first row or clears the tables.
		/// </summary>
		private void RemoveGroupRow(AccountGroup group) {
			try {
				if(group != null) {
					GroupTableItem found = null;
					for(int i = 0; i < groupTable.Rows.Count; i++) {
						GroupTableItem groupItem = groupTable.Rows[i].Item as GroupTableItem;
						if(groupItem != null && groupItem.Group != null && groupItem.Group.GetName() == group.GetName()) {
							found = groupItem;
							break;
						}
					}
					if(found != null) {
						groupTable.RemoveItem(found.ItemId);
					}
					this.SelectedGroup = null;
					selectionPending = true;
				}
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// The picker offers the accounts found for the cached user's pin, or for a null pin when
		/// there is no cached user, and returns logins separated by commas: "A1,A2" becomes
		/// ["A1","A2"]. suppressGroupEvents stops OnAccountAssigned from reselecting for each
		/// account, and the finally block resets it even if adding fails. The group is reselected
		/// once afterwards and marked modified.
		/// </summary>
		private void OnAddAccounts(object sender, EventArgs e) {
			try {
				if(this.SelectedGroup != null) {
					AccountGroup accountGroup = this.SelectedGroup;
					string pin = (AppContext.CurrentUser().Session.DCache != null && AppContext.CurrentUser().Session.DCache.User != null) ? AppContext.CurrentUser().Session.DCache.User.Pin : null;
					string text = AdvancedAccountLookup.ShowAccountPicker(new List<object>((IEnumerable<object>)AppContext.CurrentUser().Session.AccountsByPin(pin)), this.FindForm(), false, true);
					if(!string.IsNullOrEmpty(text)) {
						suppressGroupEvents = true;
						string[] logins = text.Split(new char[] { ',' });
						AppContext.CurrentUser().Session.AccountGroups().AddAccounts(accountGroup, logins);
						suppressGroupEvents = false;
						this.SelectedGroup = accountGroup;
						selectedGroup.SetModified(true);
					}
				}
			} catch(Exception ex) {
				Utils.LogException(ex);
			} finally {
				suppressGroupEvents = false;
			}
		}

		/// <summary>
		/// Logins are collected before any removal, and rows without an account are skipped. Events
		/// are suppressed while accounts are removed, then the group is reselected once and marked
		/// modified.
		/// </summary>
		private void OnDeleteAccounts(object sender, EventArgs e) {
			try {
				if(this.SelectedGroup != null && accountTable != null) {
					if(accountTable.SelectedItems.Count == 0) {
						AdvancedMessageBox.ShowError(Localizer.Translate("panel.MamManagerCtrl.Message.NoSelectedAccounts"), null);
					} else {
						string text = Localizer.Translate("panel.MamManagerCtrl.Message.YouSureDeleteAccount");
						if(accountTable.SelectedItems.Count > 1) {
							text = Localizer.Translate("panel.MamManagerCtrl.Message.YouSureDeleteAccounts");
						}
						if(AdvancedMessageBox.ShowWithOptions(text, Localizer.Translate("panel.MamManagerCtrl.Message.DeleteAccount"), MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.Question, true, null, null, true) != DialogResult.Cancel) {
							AccountGroup accountGroup = this.SelectedGroup;
							List<string> list = new List<string>();
							for(int i = 0; i < accountTable.SelectedItems.Count; i++) {
								MamAccountTableModel model = (MamAccountTableModel)accountTable.SelectedItems[i];
								if(model.Account != null) {
									list.Add(model.Account.GetLogin());
								}
							}
							suppressGroupEvents = true;
							for(int j = 0; j < list.Count; j++) {
								AppContext.CurrentUser().Session.AccountGroups().RemoveAccount(accountGroup, list[j]);
							}
							suppressGroupEvents = false;
							this.SelectedGroup = accountGroup;
							selectedGroup.SetModified(true);
						}
					}
				}
			} catch(Exception ex) {
				Utils.LogException(ex);
			} finally {
				suppressGroupEvents = false;
			}
		}

		/// <summary>
		/// Column 0 gets its own editor format, which InsertGroup opens for the name. Column 5 gets
		/// the allocation types in the order OnCellValueChanged expects, and column 6 gets the
		/// remove button images. flag is never cleared, so each cell that gets a format is set with
		/// IsEnabled false; other columns are left untouched.
		/// </summary>
		private void SetupGroupRowCells(TreeRow row) {
			try {
				if(groupTable != null && row != null && row.Item is GroupTableItem && ((GroupTableItem)row.Item) != null) {
					for(int i = 0; i < groupTable.tableColumns.Count; i++) {
						CellFormat format = null;
						bool flag = true;
						switch(i) {
						case 0:
							format = new CellFormat();
							format.EditorType = 3;
							break;
						case 5:
							format = new CellFormat();
							format.EditorType = 27;
							format.Items = new List<string>();
							format.Items.Add(Localizer.Translate("panel.MamAccountMrg.AllocationType." + AllocationType.BalanceProp));
							format.Items.Add(Localizer.Translate("panel.MamAccountMrg.AllocationType." + AllocationType.EquityProp));
							format.Items.Add(Localizer.Translate("panel.MamAccountMrg.AllocationType." + AllocationType.LotProp));
							format.Items.Add(Localizer.Translate("panel.MamAccountMrg.AllocationType." + AllocationType.LotAlgorith));
							break;
						case 6:
							format = new CellFormat();
							format.EditorType = 174;
							format.Image = removeImage;
							format.HoverImage = removeHoverImage;
							break;
						}
						if(format != null) {
							row.Cells[i].IsEnabled = !flag;
							row.Cells[i].Format = format;
						}
					}
				}
			} catch(Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Asks the selected group for fresh margin requirements and marks it modified; without a
		/// group the link does nothing.
		/// </summary>
		private void OnRefreshMarginReq(object sender, EventArgs e) {
			if(this.SelectedGroup != null) {
				this.SelectedGroup.RequestMarginRequirements();
				selectedGroup.SetModified(true);
			}
		}

		/// <summary>
		/// Only designer components are disposed here; session handlers and the order panel are
		/// released by ReleaseHandlers.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the static frame. settlementPanel fills the left side with the group header,
		/// the group table panel, a splitter and the bottom account area, whose panelMain later
		/// receives the account manager. panelOrderEntry docks right at 218 pixels, and Add
		/// accounts starts disabled until a group is selected.
		/// </summary>
		private void InitializeComponent() {
			panelMain = new Panel();
			panelGroupTable = new Panel();
			panelBottom = new Panel();
			panelAccountHeader = new AppSettings.AdvancedPanel();
			refreshMarginReqLink = new AppSettings.AdvancedLink();
			butAddAccounts = new AdvancedButton();
			labelAccounts = new AdvancedLabel();
			panelGroupHeader = new Panel();
			oeButton = new AdvancedButton();
			butCreateGroup = new AdvancedButton();
			labelGroups = new AdvancedLabel();
			settlementPanel = new Panel();
			expandableSplitter = new AppSettings.Splitter();
			panelOrderEntry = new AppSettings.AdvancedPanel();
			panelBottom.SuspendLayout();
			panelAccountHeader.SuspendLayout();
			((ISupportInitialize)butAddAccounts).BeginInit();
			panelGroupHeader.SuspendLayout();
			((ISupportInitialize)oeButton).BeginInit();
			((ISupportInitialize)butCreateGroup).BeginInit();
			settlementPanel.SuspendLayout();
			base.SuspendLayout();
			panelMain.Dock = DockStyle.Fill;
			panelMain.Location = new Point(0, 25);
			panelMain.Name = "panelMain";
			panelMain.Size = new Size(721, 238);
			panelMain.TabIndex = 115;
			panelGroupTable.Dock = DockStyle.Fill;
			panelGroupTable.Location = new Point(0, 24);
			panelGroupTable.Name = "panelGroupTable";
			panelGroupTable.Size = new Size(721, 242);
			panelGroupTable.TabIndex = 3;
			panelBottom.Controls.Add(panelMain);
			panelBottom.Controls.Add(panelAccountHeader);
			panelBottom.Dock = DockStyle.Bottom;
			panelBottom.Location = new Point(0, 271);
			panelBottom.Name = "panelBottom";
			panelBottom.Size = new Size(721, 263);
			panelBottom.TabIndex = 120;
			panelAccountHeader.Controls.Add(refreshMarginReqLink);
			panelAccountHeader.Controls.Add(butAddAccounts);
			panelAccountHeader.Controls.Add(labelAccounts);
			panelAccountHeader.Dock = DockStyle.Top;
			panelAccountHeader.Location = new Point(0, 0);
			panelAccountHeader.Name = "panelAccountHeader";
			panelAccountHeader.Size = new Size(721, 25);
			panelAccountHeader.TabIndex = 116;
			refreshMarginReqLink.ActiveLinkColor = Color.FromArgb(0, 120, 255);
			refreshMarginReqLink.AutoSize = true;
			refreshMarginReqLink.Dock = DockStyle.Right;
			refreshMarginReqLink.LinkBehavior = LinkBehavior.HoverUnderline;
			refreshMarginReqLink.Location = new Point(647, 0);
			refreshMarginReqLink.MinimumSize = new Size(40, 24);
			refreshMarginReqLink.Name = "refreshMarginReqLink";
			refreshMarginReqLink.Size = new Size(74, 24);
			refreshMarginReqLink.TabIndex = 53;
			refreshMarginReqLink.TabStop = true;
			refreshMarginReqLink.Text = "advancedLink1";
			refreshMarginReqLink.TextAlign = ContentAlignment.MiddleCenter;
			refreshMarginReqLink.Click += this.OnRefreshMarginReq;
			butAddAccounts.AccessibleRole = AccessibleRole.PushButton;
			butAddAccounts.Checked = false;
			butAddAccounts.Cursor = Cursors.Default;
			butAddAccounts.DialogResult = DialogResult.None;
			butAddAccounts.Enabled = false;
			butAddAccounts.Group = null;
			butAddAccounts.Image = null;
			butAddAccounts.ImageAlign = ContentAlignment.MiddleLeft;
			butAddAccounts.ImageCheked = null;
			butAddAccounts.LinkArea = new LinkArea(0, 0);
			butAddAccounts.Location = new Point(0, 0);
			butAddAccounts.Margin = new Padding(0);
			butAddAccounts.MinimumDropDownSize = new Size(0, 0);
			butAddAccounts.Name = "butAddAccounts";
			butAddAccounts.NotAllowedReasonMainButtons = null;
			butAddAccounts.Size = new Size(108, 21);
			butAddAccounts.TabIndex = 52;
			butAddAccounts.AdvancedButtonStyle = AdvancedButtonStyle.LightBackColor;
			butAddAccounts.Text = "Add accounts";
			butAddAccounts.ToolStripItemGroupIndex = -1;
			butAddAccounts.ToolStripItemText = "Add accounts";
			butAddAccounts.Tooltip = null;
			butAddAccounts.TooltipDirection = TooltipDirection2.NotSet;
			butAddAccounts.Click += this.OnAddAccounts;
			labelAccounts.CustomBackColor = Color.Empty;
			labelAccounts.CustomForeColor = Color.Empty;
			labelAccounts.CustomShadowColor = Color.Empty;
			labelAccounts.Dock = DockStyle.Fill;
			labelAccounts.Location = new Point(0, 0);
			labelAccounts.Name = "labelX1";
			labelAccounts.PreferSystemRenderingHint = false;
			labelAccounts.ShowToolTip = false;
			labelAccounts.Size = new Size(721, 25);
			labelAccounts.TabIndex = 51;
			labelAccounts.Text = "Accounts:";
			labelAccounts.TextAlign = ContentAlignment.MiddleCenter;
			labelAccounts.TextAlignment = StringAlignment.Center;
			labelAccounts.TextLineAlignment = StringAlignment.Center;
			panelGroupHeader.Controls.Add(oeButton);
			panelGroupHeader.Controls.Add(butCreateGroup);
			panelGroupHeader.Controls.Add(labelGroups);
			panelGroupHeader.Dock = DockStyle.Top;
			panelGroupHeader.Location = new Point(0, 0);
			panelGroupHeader.Name = "panelGroupHeader";
			panelGroupHeader.Padding = new Padding(3, 1, 1, 1);
			panelGroupHeader.Size = new Size(721, 24);
			panelGroupHeader.TabIndex = 4;
			oeButton.Checked = false;
			oeButton.DialogResult = DialogResult.None;
			oeButton.Dock = DockStyle.Right;
			oeButton.Group = null;
			oeButton.Image = null;
			oeButton.ImageAlign = ContentAlignment.MiddleCenter;
			oeButton.ImageCheked = null;
			oeButton.LinkArea = new LinkArea(0, 0);
			oeButton.Location = new Point(700, 3);
			oeButton.MinimumDropDownSize = new Size(0, 0);
			oeButton.Name = "oeButton";
			oeButton.NotAllowedReasonMainButtons = null;
			oeButton.Size = new Size(21, 21);
			oeButton.TabIndex = 53;
			oeButton.AdvancedButtonStyle = AdvancedButtonStyle.DarkBackColor;
			oeButton.ToolStripItemGroupIndex = -1;
			oeButton.ToolStripItemText = "advancedButton1";
			oeButton.Tooltip = null;
			oeButton.TooltipDirection = TooltipDirection2.NotSet;
			oeButton.Click += this.OnToggleOrderPanel;
			butCreateGroup.AccessibleRole = AccessibleRole.PushButton;
			butCreateGroup.Checked = false;
			butCreateGroup.Cursor = Cursors.Default;
			butCreateGroup.DialogResult = DialogResult.None;
			butCreateGroup.Group = null;
			butCreateGroup.Image = null;
			butCreateGroup.ImageAlign = ContentAlignment.MiddleLeft;
			butCreateGroup.ImageCheked = null;
			butCreateGroup.LinkArea = new LinkArea(0, 0);
			butCreateGroup.Location = new Point(0, 0);
			butCreateGroup.Margin = new Padding(0);
			butCreateGroup.MinimumDropDownSize = new Size(0, 0);
			butCreateGroup.Name = "butCreateGroup";
			butCreateGroup.NotAllowedReasonMainButtons = null;
			butCreateGroup.Size = new Size(108, 21);
			butCreateGroup.TabIndex = 0;
			butCreateGroup.AdvancedButtonStyle = AdvancedButtonStyle.LightBackColor;
			butCreateGroup.Text = "Create group";
			butCreateGroup.ToolStripItemGroupIndex = -1;
			butCreateGroup.ToolStripItemText = "Create group";
			butCreateGroup.Tooltip = null;
			butCreateGroup.TooltipDirection = TooltipDirection2.NotSet;
			butCreateGroup.Click += this.OnCreateGroup;
			labelGroups.CustomBackColor = Color.Empty;
			labelGroups.CustomForeColor = Color.Empty;
			labelGroups.CustomShadowColor = Color.Empty;
			labelGroups.Dock = DockStyle.Fill;
			labelGroups.Location = new Point(3, 3);
			labelGroups.Name = "labelX2";
			labelGroups.PreferSystemRenderingHint = false;
			labelGroups.ShowToolTip = false;
			labelGroups.Size = new Size(715, 18);
			labelGroups.TabIndex = 52;
			labelGroups.Text = "Groups:";
			labelGroups.TextAlign = ContentAlignment.MiddleCenter;
			labelGroups.TextAlignment = StringAlignment.Center;
			labelGroups.TextLineAlignment = StringAlignment.Center;
			settlementPanel.Controls.Add(panelGroupTable);
			settlementPanel.Controls.Add(expandableSplitter);
			settlementPanel.Controls.Add(panelGroupHeader);
			settlementPanel.Controls.Add(panelBottom);
			settlementPanel.Dock = DockStyle.Fill;
			settlementPanel.Location = new Point(0, 0);
			settlementPanel.Name = "settlementPanel";
			settlementPanel.Size = new Size(721, 534);
			settlementPanel.TabIndex = 118;
			expandableSplitter.BackColor = Color.White;
			expandableSplitter.Dock = DockStyle.Bottom;
			expandableSplitter.Location = new Point(0, 266);
			expandableSplitter.Name = "expandableSplitter1";
			expandableSplitter.Size = new Size(721, 5);
			expandableSplitter.TabIndex = 119;
			expandableSplitter.TabStop = false;
			panelOrderEntry.Dock = DockStyle.Right;
			panelOrderEntry.Location = new Point(721, 0);
			panelOrderEntry.Name = "panelOE_GUI";
			panelOrderEntry.Size = new Size(218, 534);
			panelOrderEntry.TabIndex = 121;
			base.Controls.Add(settlementPanel);
			base.Controls.Add(panelOrderEntry);
			base.Name = "MamManagerCtrl";
			base.Size = new Size(939, 534);
			panelBottom.ResumeLayout(false);
			panelAccountHeader.ResumeLayout(false);
			panelAccountHeader.PerformLayout();
			((ISupportInitialize)butAddAccounts).EndInit();
			panelGroupHeader.ResumeLayout(false);
			((ISupportInitialize)oeButton).EndInit();
			((ISupportInitialize)butCreateGroup).EndInit();
			settlementPanel.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		private IContainer components;

		private Panel panelMain;

		private Panel panelBottom;

		private AppSettings.AdvancedPanel panelAccountHeader;

		private AppSettings.AdvancedLink refreshMarginReqLink;

		private AdvancedButton butAddAccounts;

		private AdvancedLabel labelAccounts;

		private Panel panelGroupTable;

		private Panel panelGroupHeader;

		private AdvancedButton oeButton;

		private AdvancedButton butCreateGroup;

		private AdvancedLabel labelGroups;

		private Panel settlementPanel;

		private AppSettings.Splitter expandableSplitter;

		private AppSettings.AdvancedPanel panelOrderEntry;

		/// <summary>
		/// The hosting panel, which supplies the menu, the active table slot and symbol linking;
		/// ReleaseHandlers clears it.
		/// </summary>
		private MainPanel ownerPanel;

		/// <summary>
		/// Owns the account table and the warning logic; null after ReleaseHandlers.
		/// </summary>
		private MamAccountMrg accountManager;

		private QuickTable2 groupTable;

		/// <summary>
		/// Taken from accountManager.Table in the constructor rather than created here.
		/// </summary>
		private QuickTable2 accountTable;

		private NewStyleOrderPanel orderPanel;

		/// <summary>
		/// Backing field for SelectedGroup. Some methods write it directly and skip the setter's
		/// updates.
		/// </summary>
		private AccountGroup selectedGroup;

		private ToolStripMenuItem menuShowOrderEntry;

		private ToolStripMenuItem menuCreateGroup;

		private ToolStripMenuItem menuDeleteGroup;

		private ToolStripMenuItem menuAddAccount;

		private ToolStripMenuItem menuDeleteAccount;

		private Panel warningHost;

		private Panel warningPanel;

		private AdvancedLabel warningLabel;

		private Panel warningButtonsPanel;

		private AdvancedButton linkView;

		private AdvancedButton linkExclude;

		private AdvancedButton linkNext;

		private AdvancedButton linkPrev;

		private PictureBox warningIcon;

		/// <summary>
		/// Remove icons for column 6 of the group rows, reloaded on every theme change.
		/// </summary>
		private Image removeImage;

		private Image removeHoverImage;

		/// <summary>
		/// Volume captured by PushPanelValues, in lots when an instrument allows conversion, and
		/// applied to checked groups by CommitGroupChanges.
		/// </summary>
		private double groupVolume;

		/// <summary>
		/// Set by group and account events and consumed by FlushPendingSelection.
		/// </summary>
		private bool selectionPending;

		/// <summary>
		/// Instrument behind the order panel's symbol. It stays null until a symbol is chosen, and
		/// while it is null the mutual fund check and the lot conversion are skipped.
		/// </summary>
		private Instrument2 currentInstrument;

		/// <summary>
		/// The last clicked table, or the one under the cursor when the menu opened.
		/// </summary>
		private QuickTable2 activeTable;

		/// <summary>
		/// True while this control adds or removes accounts itself, so session account events do
		/// not reselect the group for each account.
		/// </summary>
		private bool suppressGroupEvents;
	}
}
