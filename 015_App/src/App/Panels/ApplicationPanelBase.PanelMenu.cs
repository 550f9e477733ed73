/*
 * Builds and drives the panel actions menu: one static ChartActionToolStrip, created on first use,
 * is shared by every panel. ShowPanelMenu stores the calling panel in the menu's Tag, sets which
 * items that panel may use, and opens the menu below the header Actions button or at the cursor.
 * OnMenuItemClick reads the panel back from the menu's Tag to run the chosen command.
 * isPopupSuppressed stays set from a successful show until the menu closes. The rest of the file
 * covers the panel's floating, closing, display mode, loading overlay, theme resources and visible
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Data;
using Svg;
using System.Windows.Forms;
using System.ComponentModel;
using WeifenLuo.WinFormsUI.Docking;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using Resources;
using AccountSelection;
using Docking2;
using FormActivation;
using RssManagement;
using Bindings2;
using Toolbars;
using PanelTab = App.Panels.ApplicationPanelBase;
using TabbedPanelROTabs = AdvancedTabControls.TabbedPanelHost;

namespace App.Panels
{	
	[ScreenName("ApplicationPanelNew")]
	public abstract partial class ApplicationPanelBase : FormBase, IPropertyProvider, IDockable, IQuoteListener, IPanelProvider, IThemeable, ChartSymbol
	{
		

		/// <summary>
		/// Fills the shared menu with one ChartMenuItem per command, each tagged with its
		/// PanelCommand. The tag is the only link between an item and its command: OnMenuItemClick,
		/// UpdateMenuItemTexts and UpdateMenuAvailability all switch on it, so a new item needs a
		/// tag and cases in those switches.
		/// </summary>
		internal static void InitializeToolStrip()
		{
			pendingCallback = new ChartActionToolStrip();
			pendingCallback.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
			// Opening and Closed both trigger OnMenuDropDownChanged so header painting is redone
			// at both ends of the menu's life. Closed also runs OnMenuClosed to clear
			// isPopupSuppressed.
			pendingCallback.Closed+=new ToolStripDropDownClosedEventHandler(OnMenuClosed);
			pendingCallback.Opening += new System.ComponentModel.CancelEventHandler(OnMenuDropDownChanged);
			pendingCallback.Closed += new ToolStripDropDownClosedEventHandler(OnMenuDropDownChanged);
			
			ToolStripItem item;
			
			item = new ChartMenuItem();			
			item.Click+=new EventHandler(OnMenuItemClick);
			item.Tag=PanelCommand.Help;
			pendingCallback.Items.Add(item);
			
			item = new ChartMenuItem();			
			item.Click+=new EventHandler(OnMenuItemClick);
			item.Tag=PanelCommand.Autohide;
			pendingCallback.Items.Add(item);
			
			item = new ChartMenuItem();			
			item.Click+=new EventHandler(OnMenuItemClick);
			item.Tag=PanelCommand.Detach;
			pendingCallback.Items.Add(item);
			
			item = new ChartMenuItem();			
			item.Click+=new EventHandler(OnMenuItemClick);
			item.Tag=PanelCommand.Attach;
			pendingCallback.Items.Add(item);
			
			item = new ChartMenuItem();			
			item.Click+=new EventHandler(OnMenuItemClick);
			item.Tag=PanelCommand.TopMost;
			pendingCallback.Items.Add(item);
			
			item = new ChartMenuItem();			
			item.Click+=new EventHandler(OnMenuItemClick);
			item.Tag=PanelCommand.CopyPanel;
			pendingCallback.Items.Add(item);
			
			// The separator is tagged too, so UpdateMenuAvailability can tell it apart from any
			// other separator; it sits just before the toolbar item.
			pendingCallback.Items.Add(new ToolStripSeparator(){Tag = PanelCommand.Separator});
			item = new ChartMenuItem();
			item.Click+=new EventHandler(OnMenuItemClick);
			item.Tag = PanelCommand.ShowToolBar;
			pendingCallback.Items.Add(item);
				
			// Captions are set once the items exist; calling this again re-translates them in
			// place.
			UpdateMenuItemTexts();
		}

		/// <summary>
		/// Separators are skipped because they show no text. Each other item has a PanelCommand tag
		/// from InitializeToolStrip, so the cast holds.
		/// </summary>
		private static void UpdateMenuItemTexts()
		{
			for(int i=0;i < pendingCallback.Items.Count;i++)
			{
				if((pendingCallback.Items[i] is ToolStripSeparator) == false)
				{
					pendingCallback.Items[i].Text=GetCommandCaption((PanelCommand)pendingCallback.Items[i].Tag);
				}
			}
		}

		/// <summary>
		/// Maps a command to its translated caption through Localization2.Translate with a fixed
		/// key.
		/// </summary>
		private static string GetCommandCaption(PanelCommand ValueIn)
		{
			switch (ValueIn)
			{
				case PanelCommand.Help:
					return global::Charting.Localization2.Translate("panel.caption.Help");
				case PanelCommand.Autohide:
					return global::Charting.Localization2.Translate("panel.caption.Autohide");
				case PanelCommand.Detach:
					return global::Charting.Localization2.Translate("panel.caption.Detach");
				case PanelCommand.Attach:
					return global::Charting.Localization2.Translate("panel.caption.Attach");
				case PanelCommand.TopMost:
					return global::Charting.Localization2.Translate("panel.caption.TopMost");
				case PanelCommand.FullScreen:
					return global::Charting.Localization2.Translate("panel.caption.fullscreen");
				case PanelCommand.CopyPanel:
					return global::Charting.Localization2.Translate("panel.caption.copypanel");
				case PanelCommand.ShowToolBar:
					return global::Charting.Localization2.Translate("panel.caption.showHideToolbar");
				// Any command without a caption, such as Separator, gets an empty text.
				default:
					return "";
			}
		}
			
		/// <summary>
		/// Runs for each item of the shared menu. The target panel is whichever one ShowPanelMenu
		/// last stored in the menu's Tag.
		/// </summary>
		static internal void OnMenuItemClick(object sender, EventArgs e)
		{
            ChartMenuItem item = (ChartMenuItem)sender;
            if (item == null) return;
            if (item.Tag == null) return;
			// GetCurrentParent returns the shared menu, whose Tag ShowPanelMenu sets before every
			// Show, so the cast gives the panel the menu was opened for.
			ApplicationPanelBase panel=(ApplicationPanelBase)item.GetCurrentParent().Tag;
			PanelCommand value=(PanelCommand)item.Tag;			
			switch(value)
			{
				case PanelCommand.Help:
					ComboBoxHelper.OpenUrl(panel.HelpTopic);
					break;
				case PanelCommand.Attach:
					panel.IsDetached = false;					
					break;
				case PanelCommand.Detach:
					panel.IsDetached = true;
					break;
				// Toggles between a docked state and its auto-hide form. When the new state is not
				// auto-hide, the click ends here. Otherwise the pane's active content is cleared
				// before the active workspace redocks the window.
				case PanelCommand.Autohide:
                    panel.PanelWindow.DockState = DockHelper.ToggleAutoHideState(panel.PanelWindow.DockState);
                    if (!DockHelper.IsDockStateAutoHide(panel.PanelWindow.DockState)) { return; }
                    panel.PanelWindow.Pane.ActiveContent = null;
                    TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.Redock(panel.PanelWindow);
					break;
				case PanelCommand.TopMost:
					// Floating on top is only offered for a detached panel; a docked one ignores
					// the command.
					if (panel.IsDetached == false) { return; }
					panel.IsFloating = !panel.IsFloating;
					break;
				case PanelCommand.CopyPanel:
					panel.CreateCopy();
					break;
				case PanelCommand.ShowToolBar:
					// Toggles the panel's toolbar and mirrors the new value into the item's check
					// mark in one assignment.
					item.Checked = panel.ShowToolBar = !panel.ShowToolBar;
					break;
			}
		}

        /// <summary>
        /// Setting true makes the panel TopMost. Setting false first hands it back to the main
        /// form, then clears TopMost. The field is written only after those steps.
        /// </summary>
        public bool IsFloating
        {
            get { return this.isFloating; }
            set 
            {
                if (value)
                {
                    // TopMost keeps a floating panel above other windows; its Owner stays, as Mono's
                    // clearing of it takes the panel out of its host (its dock pane, or the screen of a
                    // detached one) to the hidden parking window. Turning floating off hands the panel
                    // back to the main form through the dock manager.
                    TopMost = true;
                }
                else
                {
                    TalnoNor.Workspaces.WorkspaceManager.Instance.ActivateMainForm(this);
                    TopMost = false;
                }
                this.isFloating = value;

                // Assigning Visible to itself is skipped while the panel's host is hidden (a workspace tab not
                // shown, or not shown yet while its layout loads, as the host of an embedded one): the panel's
                // Visible reads false then, so it would hide.
                if (!value && (Parent == null || Parent.Visible)) 
                    this.Visible = this.Visible;
            }
        }

        /// <summary>
        /// Entry point for opening the panel menu. It builds the shared menu on first call and
        /// shows nothing when the panel has no available item.
        /// </summary>
        static public void ShowPanelMenu(ApplicationPanelBase app, bool isActionButtonClick)
        {
            if (pendingCallback == null) InitializeToolStrip();
            if (!app.UpdateMenuAvailability()) return;
            // Must be set before Show: the click handler and OnMenuDropDownChanged read the target
            // panel from this Tag.
            pendingCallback.Tag = app;
            Rectangle bounds = pendingCallback.Bounds;
            // An Actions button click anchors the menu under that header button. Any other call
            // passes no panel, so GetMenuLocation returns the cursor position.
            bounds.Location = GetMenuLocation(isActionButtonClick ? app : null, App.Panels.HeaderButton.Actions);
            // Only the location changes; the size stays the menu's current Bounds size.
            // AdvancedComboBox.CorrectPopupLocation then adjusts the rectangle before Show.
            pendingCallback.Show(AdvancedComboBox.CorrectPopupLocation(null, bounds, false));
        }

		/// <summary>
		/// Sets Available and Checked on each shared item from this panel's state. Returns whether
		/// at least one item may show; ShowPanelMenu skips Show on false.
		/// </summary>
		private bool UpdateMenuAvailability()
		{
			// shown counts every available item, toolbar item included. visibleItem counts only
			// the other commands and decides whether the separator appears.
			bool shown = false;
            bool visibleItem = false;
			for(int i=0;i < pendingCallback.Items.Count;i++)
			{
				ChartMenuItem element=pendingCallback.Items[i] as ChartMenuItem;
				if(element != null && element.Tag != null)
				{
					PanelCommand action=(PanelCommand)element.Tag;
					switch (action)
					{
						case PanelCommand.Help:
							// Help needs a help topic and a resizable panel, and is hidden
							// whenever the header itself is in help mode.
							element.Available= !string.IsNullOrEmpty(helpTopic) && isResizable && !Utils.IsHelpHeaderMode;
							break;
						case PanelCommand.Autohide:
                            // Autohide is offered only without linking, outside the Document dock
                            // state, for a pinnable panel, and when hideAutoHide is off. It is
                            // checked when the window is in any of the four side auto-hide states.
                            element.Available = !this.IsLinkingEnabled && PanelDockState != DockState.Document && isPinnable && !this.hideAutoHide;
							if (PanelWindow != null) {
                                element.Checked = PanelWindow.DockState == DockState.DockTopAutoHide ||
                                                                      PanelWindow.DockState == DockState.DockRightAutoHide ||
                                                                      PanelWindow.DockState == DockState.DockLeftAutoHide ||
                                                                      PanelWindow.DockState == DockState.DockBottomAutoHide;
                            }
							break;
						case PanelCommand.Detach:
                            // Detach requires IsLinkingEnabled to be false and Attach requires it
                            // true, so at most one of the two is offered at a time.
                            element.Available = !this.IsLinkingEnabled && isResizable && !this.hideAutoHide;
							break;
						case PanelCommand.Attach:
                            // Attach is also withheld while the main UI form exists and reports
                            // ClosingInProgress.
                            element.Available = this.IsLinkingEnabled && isResizable && (TalnoNor.Workspaces.WorkspaceManager.Instance.MainUIForm == null || TalnoNor.Workspaces.WorkspaceManager.Instance.MainUIForm.ClosingInProgress == false);
							break;
						case PanelCommand.TopMost:
                            // The TopMost check mark shows the current isFloating value whether or
                            // not the item is available.
                            element.Available = this.IsLinkingEnabled && !this.hideAutoHide && IsHiddenByUser;
							element.Checked = isFloating;
							break;
						case PanelCommand.CopyPanel:
							element.Available = isAutoHeight;
							break;
						case PanelCommand.ShowToolBar:
							element.Available = toolBarAvailable;
							element.Checked = ShowToolBar;
							break;
					}
					// A hidden item is ignored here, so a menu whose items are all unavailable
					// returns false.
					if (element.Available)
					{
						shown = true;
                        if (action != PanelCommand.ShowToolBar) visibleItem = true;
					}
				}
                var separator = pendingCallback.Items[i] as ToolStripSeparator;
                if (separator != null && separator.Tag != null && (PanelCommand)separator.Tag == PanelCommand.Separator)
                {
                    // Show the separator only when the toolbar item can appear and some earlier
                    // command item is visible, so it never sits alone at the top or the bottom.
                    // visibleItem stays set once any command item before the separator is
                    // available (Visible reads false while the menu is closed).
                    separator.Visible = toolBarAvailable & visibleItem;
                    separator.Available = toolBarAvailable & visibleItem;
                }
			}	
            // The flag stays set until OnMenuClosed clears it; it is never cleared on the false
            // path.
            if (shown) isPopupSuppressed = true;
            return shown;            
		}

		/// <summary>
		/// Clears the flag set by UpdateMenuAvailability once the shared menu closes, whatever the
		/// close reason.
		/// </summary>
		static private void OnMenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			isPopupSuppressed=false;
		}

		/// <summary>
		/// Gives the screen point for the menu's top-left corner. It is the bottom-left of the
		/// chosen header rectangle, or the cursor position when there is no panel or the rectangle
		/// is empty.
		/// </summary>
		static private Point GetMenuLocation(ApplicationPanelBase app,App.Panels.HeaderButton action)
		{
			if(app == null)	return Cursor.Position;
			Rectangle element=Rectangle.Empty;
			switch(action)
			{
				case App.Panels.HeaderButton.Actions:
					element=app.helpButtonRect;
					break;
				case App.Panels.HeaderButton.LinkMenu:
					element=app.lockZone;
					break;
			}
		
			if(element!=Rectangle.Empty)
			{
                // The rectangle is converted through the parent when there is one and the panel is
                // not inside a grid inner panel; otherwise through the panel itself.
                Rectangle bounds =   app.Parent != null && app.ParentGridInnerPanel == null ? app.Parent.RectangleToScreen(element) : app.RectangleToScreen(element);
                // Example: a button rectangle at screen (500, 100) and 16 pixels high gives (500,
                // 116), so the menu opens right below the button.
                return new Point(bounds.X, bounds.Bottom);			
			}
		
			return Cursor.Position;
		}
		
		/// <summary>
		/// Accepts either a panel or the shared menu as sender. For the menu, the panel comes from
		/// its Tag, set by ShowPanelMenu before Opening fires.
		/// </summary>
		protected static void OnMenuDropDownChanged(object sender, EventArgs e)
		{
            ApplicationPanelBase applicationPanel = sender as ApplicationPanelBase;
            if (applicationPanel == null) applicationPanel = (sender as ChartActionToolStrip)?.Tag as ApplicationPanelBase;
            if (applicationPanel != null)
            {
                // A panel with workspace documents repaints the tab holder of each document.
                // Otherwise only its own header is repainted.
                if (applicationPanel.workspacePanel?.documents != null)
                {
                    foreach (PanelTab doc in applicationPanel.workspacePanel.documents)
                    {
                        doc.panelTabsHolder?.Invalidate();
                    }
                }
                else
                {
                    applicationPanel.RefreshHeaderButtons();
                }
            }
        }
        /// <summary>
        /// By default repaints the whole panel; subclasses may narrow this to the header buttons.
        /// </summary>
        internal virtual void RefreshHeaderButtons()
        {
            this.Invalidate();
        }

        public bool IsCollapsible
        {
            get { return collapsible; }
            set { collapsible = value; }
        }

        /// <summary>
        /// A detached panel can always close; a docked one only while it is not Locked.
        /// </summary>
        public virtual bool CanClose()
        {
            return IsDetached || !Locked;
        }
        protected virtual void CloseAction()
        {
            this.Close();
        }

        /// <summary>
        /// The setter raises ShowToolBarChanged with the new value on every assignment, even when
        /// the value does not change.
        /// </summary>
        public virtual bool ShowToolBar {
			get { return isEnabledFlag; }
			set { isEnabledFlag=value; ShowToolBarChanged?.Invoke(value); }
		}

        protected override void OnClosing(CancelEventArgs e)
        {
            // isClosing is set first, whether or not CanClose then cancels the close.
            isClosing = true;
            e.Cancel = !CanClose();
            base.OnClosing(e);
        }

		/// <summary>
		/// Setting the key translates it at once into notAllowedText, which the DashBoardMini label
		/// shows. The text is only refreshed when the key is set again.
		/// </summary>
		public string CaptionKey {
			get { return notAllowedCaptionKey; } 
			set { notAllowedCaptionKey=value; notAllowedText=global::Charting.Localization2.Translate(this.CaptionKey); }
		}
		
		public virtual void SetPanelMode(PanelState? dispMode = null)
		{
            // Without an explicit mode, DisplayModeResolver picks one from this panel's ToString()
            // text. The label or overlay is then updated for the chosen mode.
            statusKind = dispMode != null ? dispMode.Value : DisplayModeResolver.Resolve(this.ToString(), null);
			UpdatePanelDisplayMode();
		}
		protected virtual void UpdatePanelDisplayMode()
		{
			switch (statusKind)
			{
				// DashBoard removes the info label if present. Any state other than DashBoard and
				// DashBoardMini leaves the controls as they are.
				case PanelState.DashBoard:
					if (this.Controls.Contains(infoLabel))
						this.Controls.Remove(infoLabel);
					break;
				// DashBoardMini covers the panel with the info label; the label is added and
				// brought to the front only once.
				case PanelState.DashBoardMini:
					infoLabel.Text = notAllowedText;
					infoLabel.Size = this.Size;

					// A detached panel keeps a 30-pixel strip at the top free. Example: a 400×300
					// panel gets a 400×270 label at (0, 30).
					if (IsDetached)
					{
						infoLabel.Height -= 30;
						infoLabel.Location = new Point(0, 30);
					}
					else
					{
						infoLabel.Location = new Point(0, 0);
					}

					if (!this.Controls.Contains(infoLabel))
					{
						this.Controls.Add(infoLabel);
						infoLabel.BringToFront();
					}
					break;
			}
		}


		#region overlay

		/// <summary>
		/// Only a panel in DashBoard mode shows the loading overlay. The work is run on the UI
		/// thread through ComboBoxHelper.UiThreadControl, with a blocking Invoke when called from
		/// another thread.
		/// </summary>
		protected void ShowOverlay()
		{
			if (statusKind != PanelState.DashBoard) return;

			Action action = new Action(() =>
			{
					LayoutOverlay();
					overlayPanel.Visible = true;
					overlayPanel.BringToFront();
					// The provider reads loadingText each time it is called, so later changes to
					// the field show without another call.
					overlayHelper.SetTextProvider(() => { return loadingText; });
			});

			if (ComboBoxHelper.UiThreadControl.InvokeRequired)
			{
				ComboBoxHelper.UiThreadControl.Invoke(action);
			}
			else
			{
				action();
			}
		}

		/// <summary>
		/// Hides the overlay in every mode, using the same UI-thread handling as ShowOverlay.
		/// </summary>
		protected void HideOverlay()
		{
			Action action = new Action(() =>
			{
				overlayPanel.Visible = false;
			});

			if (ComboBoxHelper.UiThreadControl.InvokeRequired)
			{
				ComboBoxHelper.UiThreadControl.Invoke(action);
			}
			else
			{
				action();
			}
		}

		/// <summary>
		/// Insets the overlay by 1 pixel on the left and right and, when detached, places it below
		/// the 30-pixel top strip.
		/// </summary>
		private void LayoutOverlay()
		{
			if (overlayPanel == null) return;

			// The Size set below replaces the reduced Height. Example: a 400×300 detached panel
			// puts the overlay at (1, 30) with size 398×269.
			if (IsDetached)
			{
				overlayPanel.Height -= 30;
				overlayPanel.Location = new Point(1, 30);
				overlayPanel.Size = new Size(this.Size.Width - 2, this.Size.Height - 30 - 1);
			}
			else
			{
				// Example: a 400×300 docked panel puts the overlay at (1, 0) with size 398×298.
				overlayPanel.Location = new Point(1, 0);
				overlayPanel.Size = new Size(this.Size.Width - 2, this.Size.Height - 2);
			}
		}

		#endregion


		/// <summary>
		/// Reapplies the fonts and the window background colour from the current theme. It then
		/// forwards the change to the tab host, PositionStore and findTarget when they exist.
		/// </summary>
		public virtual void ThemeChanged()
		{
            Font = AppContext2.Instance.GetFonts().DefaultFont;
            HeaderFont = AppContext2.Instance.GetFonts().CaptionFont;
            popupMenu.Font = AppContext2.Instance.GetFonts().DefaultFont;
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            SetCustomColor(AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor);

            if (PanelWindow != null && PanelWindow.panelTabsHolder is TabbedPanelROTabs)
            {
                ((TabbedPanelROTabs)PanelWindow.panelTabsHolder).ThemeChanged();
            }

            if (PositionStore != null) PositionStore.ThemeChanged();
            if (findTarget != null) findTarget.ApplyTheme();
        }

		/// <summary>
		/// Reloads the static header images and brushes shared by all panels from the current
		/// theme, so each panel's next paint uses them. It ends by applying the link menu images to
		/// activeMenu.
		/// </summary>
		public static void LoadThemeResources()
		{
			HH = AppContext2.Instance.ThemeColors.Brushes.DockedActiveTabBrush;
			HH1 = AppContext2.Instance.ThemeColors.Brushes.WindowBackgroundBrush;
			LN = AppContext2.Instance.ThemeColors.Brushes.WindowSeparatorTopPen.Brush;
			CloseImage = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_close_default.png", false);
			CloseHover = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_close_hover.png", false);
			CloseInTray = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_close_default.png", false);
			CloseHoverInTray = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_close_hover.png", false);
			Minimize = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_minimize_default.png", false);
			MinimizeHover = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_minimize_hover.png", false);
			Maximize = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_maximaze_default.png", false);
			MaximizeHover = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_maximaze_hover.png", false);
			FullScreen = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_fullscreen_default.png", false);
			FullScreenHover = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_fullscreen_hover.png", false);
			ExitFullScreen = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_exit_fullscreen_default.png", false);
			ExitFullScreenHover = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_exit_fullscreen_hover.png", false);
			Pin = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_win_default.png", false);
			PinHover = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_win_hover.png", false);
			// In help header mode, both the normal and the hover Actions image are the help image.
			ActionsButton = AppContext2.Instance.ThemeColors.GetBitmap(Utils.IsHelpHeaderMode ? "components.window_header.help_default.png" : "components.window_header.16_16_actions_default.png", false);
			ActionsButtonHover = AppContext2.Instance.ThemeColors.GetBitmap(Utils.IsHelpHeaderMode ? "components.window_header.help_default.png" : "components.window_header.16_16_actions_hover.png", false);
			defaultLinkImage = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_link_default.png", false);
			emptyLinkImage = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.link_menuItem_default.png", false);
			LinkMenuButtonHover = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_link_hover.png", false);

			//selected account icon
			AccountMenuDefault = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.account_checked.png", false);
			AccountMenu_0 = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.account_default.png", false);
			AccountColor = BrushFactory.CreateSolidBrush(AppContext2.Instance.ThemeColors.Colors.Button_Toolbar_BackgroundHoverColor);

			redLinkImage = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_red_reg.png", false);
			orangeLinkImage = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_orange_reg.png", false);
			yellowLinkImage = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_yellow_reg.png", false);
			greenLinkImage = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_green_reg.png", false);
			blueLinkImage = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_blue_reg.png", false);
			purpleLinkImage = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_purple_reg.png", false);

			LinkMenuHover_0 = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_red_hover.png", false);
			LinkMenuHover_1 = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_orange_hover.png", false);
			LinkMenuHover_2 = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_yellow_hover.png", false);
			LinkMenuHover_3 = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_green_hover.png", false);
			LinkMenuHover_4 = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_blue_hover.png", false);
			LinkMenuHover_5 = AppContext2.Instance.ThemeColors.GetBitmap("components.link_menu.16_16_purple_hover.png", false);

			// Runs after all link images are loaded, because it applies them to the active link
			// menu.
			ApplyLinkMenuImages(activeMenu);
		}



        /// <summary>
        /// Empty hook; subclasses override it to react when the panel enters or leaves the tray.
        /// </summary>
        public virtual void InTray(bool state) { }

        /// <summary>
        /// Заголовок панели для блока
        /// </summary>
        public virtual string PanelHeader { get { return ""; } }

        /// <summary>
        /// Each assignment rebuilds the shown name through UpdatePanelName.
        /// </summary>
        public string PanelName2
		{
			get { return visualName; }
			set 
			{ 
				visualName = value; 
				UpdatePanelName(); 
			}
		}

		/// <summary>
		/// Builds VisName from the user-given name, falling back to PanelHeader, and can append the
		/// instrument's display name.
		/// </summary>
		public virtual void UpdatePanelName()
		{

			string visName = "";
			// A name that is only whitespace counts as empty and falls back to PanelHeader.
			if (!String.IsNullOrEmpty(visualName) && visualName.Trim() != string.Empty)
			{
				visName = visualName;
			}
			else
			{
				visName = PanelHeader;
			}

			// Example: the name "Quotes" with an instrument shown as "EURUSD" becomes "Quotes
			// EURUSD"; without an instrument the name stays as it is.
			if (isUseInstrumentName)
			{			
				IInstrument instrument = getInstrument();
                
                if (instrument != null)
				{
					visName += " " + instrument.DisplayName;
				}
			}
			VisName = visName;
		}

		/// <summary>
		/// Returns null by default, so callers must handle null when a subclass has no actions.
		/// </summary>
		public virtual List<ActionInfo> GetActions
        {
			get
			{
				return null;
			}
		}

    }
}
