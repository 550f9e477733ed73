/*
 * Keeps a dockable trading panel's localized texts, hotkeys and window mode in step with the rest
 * of the application. Texts are retranslated from translation keys in menu tags and fixed keys,
 * and the hotkeys of the panel's actions and the global key parser are both run and shown beside
 * matching popup menu items. The panel can be turned into a floating top-level window and back
 * through IsDetached, or filled onto one screen through IsFullscreen. Both paths destroy and
 * remake the window handle before showing it again, and they share flags such as isFullscreen,
 * IsLinkingEnabled and parentBeforeFullscreen. While full screen, SetBoundsCore ignores the pane's
 * layout until the setter turns full screen off again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AccountSelection;
using Bindings2;
using BuilderPanels;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Docking2;
using FormActivation;
using OrderEntry;
using RssManagement;
using Screens;
namespace App.Panels {
	[Controls2.ScreenName("ApplicationPanelNew")]
	public abstract partial class ApplicationPanelBase : FormBase, Resources.IPropertyProvider, IDockable, IQuoteListener, IPanelProvider, ILocalizable, IDetailsPanelProvider {
		/// <summary>
		/// Any exception thrown while retranslating is logged and swallowed, so the texts set
		/// before the failing step keep their new language and the later ones keep the old.
		/// </summary>
		public virtual void Localize() {
			try {
				notAllowedText = global::Charting.Localization2.Translate(CaptionKey);
				loadingText = global::Charting.Localization2.Translate("panel.selector.loading_data");
				if (PositionStore != null) {
					PositionStore.Localize();
				}
				// All seven link colour items are updated under this one check, which treats
				// linkEmptyMenuItem as present exactly when the others are.
				if (linkEmptyMenuItem != null) {
					linkEmptyMenuItem.Text = global::Charting.Localization2.Translate("ribbon.linking.linkEmpty");
					linkRedMenuItem.Text = global::Charting.Localization2.Translate("ribbon.linking.linkRed");
					linkYellowMenuItem.Text = global::Charting.Localization2.Translate("ribbon.linking.linkYellow");
					linkGreenMenuItem.Text = global::Charting.Localization2.Translate("ribbon.linking.linkGreen");
					linkOrangeMenuItem.Text = global::Charting.Localization2.Translate("ribbon.linking.linkOrange");
					linkBlueMenuItem.Text = global::Charting.Localization2.Translate("ribbon.linking.linkBlue");
					linkPurpleMenuItem.Text = global::Charting.Localization2.Translate("ribbon.linking.linkPurple");
				}
				// The window-list button tooltip goes on the pane's tab strip, so a panel outside
				// a pane gets none.
				Control a = Pane == null ? null : Pane.TabStripControl;
				if (a != null) {
					TooltipTypes.ToolTipR.Instance().SetToolTip(a, global::Charting.Localization2.Translate("general.VS2005DockPaneStrip.m_buttonWindowList.Tooltip"), false, false);
				}
				LocalizeMenuStrip();
				UpdatePanelName();
				if (PositionStore != null) {
					PositionStore.UpdateTexts(false);
				}
				if (pendingCallback != null) {
					UpdateMenuItemTexts();
				}
				if (quitFullscreenLabel != null) {
					TooltipTypes.ToolTipR.Instance().SetToolTip(quitFullscreenLabel, global::Charting.Localization2.Translate("panels.ApplicationPanelNew.ExitFullscreen.Tooltip"), false, false);
				}
			} catch (Exception c) {
				Utils.LogException(c);
			}
		}
		private void ClearPending() {
		}
		public void LocalizeMenuStrip() {
			if (popupMenu == null || popupMenu.Items == null) {
				return;
			}
			LocalizeToolStripItems(popupMenu.Items);
		}
		/// <summary>
		/// Walks the menu depth first, translating sub-items before their parent. A string Tag such
		/// as "ribbon.linking.linkRed" is passed to Translate and becomes the text. A Tag starting
		/// with "#", or a Tag that is not a string, leaves the item's text unchanged.
		/// </summary>
		private void LocalizeToolStripItems(ToolStripItemCollection items) {
			for (int a = 0; a < items.Count; a++) {
				if (items[a] is ToolStripDropDownItem && ((ToolStripDropDownItem)items[a]).DropDownItems != null && ((ToolStripDropDownItem)items[a]).DropDownItems.Count > 0) {
					LocalizeToolStripItems(((ToolStripDropDownItem)items[a]).DropDownItems);
				}
				if (items[a].Tag is string && !((string)items[a].Tag).StartsWith("#")) {
					items[a].Text = global::Charting.Localization2.Translate(items[a].Tag.ToString());
				}
			}
		}
		public virtual void OnLoadMainForm() {
		}
		/// <summary>
		/// Returns true only when an enabled action ran. Actions are checked in list order, each
		/// against the exact code and then its lowercase form, so "Ctrl+S" also runs an action
		/// whose HotKey is "ctrl+s". Only the first match runs, and nothing runs unless the panel
		/// is Ready.
		/// </summary>
		public virtual bool ProcessKey(string code) {
			if (statusKind != PanelState.Ready) {
				return false;
			}
			List<ActionInfo> a = GetActions;
			if (a == null) {
				return false;
			}
			for (int b = 0; b < a.Count; b++) {
				if (a[b].HotKey == code && a[b].IsEnabled) {
					a[b].Action(this);
					return true;
				}
				if (a[b].HotKey == code.ToLower() && a[b].IsEnabled) {
					a[b].Action(this);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Builds a map from action ID to hotkey text and shows it on each menu item whose
		/// MergeIndex equals an ID. The panel's own actions are added before the global parser's,
		/// so for a duplicate ID the global hotkey overwrites the panel's. Only top-level items and
		/// their direct sub-items are searched.
		/// </summary>
		public virtual void ProcessHotkeysMenu() {
			if (popupMenu == null) {
				return;
			}
			List<ActionInfo> a = GetActions;
			List<ActionInfo> b = new List<ActionInfo>();
			if (a != null) {
				b.AddRange(a);
			}
			b.AddRange(KeyGestureParser.Instance().Actions);
			Dictionary<int, string> c = new Dictionary<int, string>();
			for (int d = 0; d < b.Count; d++) {
				c[b[d].GetID()] = b[d].HotKey;
			}
			string fastr = null;
			// Layout is resumed in the finally block, so an exception while setting texts cannot
			// leave the menu suspended.
			popupMenu.SuspendLayout();
			try {
				for (int e = 0; e < popupMenu.Items.Count; e++) {
					ToolStripMenuItem f = popupMenu.Items[e] as ToolStripMenuItem;
					if (f != null) {
						if (c.TryGetValue(f.MergeIndex, out fastr)) {
							f.ShortcutKeyDisplayString = fastr;
						}
						for (int g = 0; g < f.DropDownItems.Count; g++) {
							ToolStripMenuItem h = f.DropDownItems[g] as ToolStripMenuItem;
							if (h != null && c.TryGetValue(h.MergeIndex, out fastr)) {
								h.ShortcutKeyDisplayString = fastr;
							}
						}
					}
				}
			} finally {
				popupMenu.ResumeLayout();
			}
		}
		/// <summary>
		/// Clamps each side to one pixel less than the primary screen's working area. For a
		/// 1920x1040 area, a request of 2000x500 becomes 1919x500. A width of -1 keeps the current
		/// Width but is stored as -1, which ApplyDetachedBounds later reads as "use the current
		/// width".
		/// </summary>
		public void SetSizeLimited(int width, int height) {
			Rectangle a = Screen.PrimaryScreen.WorkingArea;
			if (width >= a.Width) {
				width = a.Width - 1;
			}
			if (height >= a.Height) {
				height = a.Height - 1;
			}
			Size = new Size(width == -1 ? Width : width, height);
			limitedWidth = width;
			limitedHeight = height;
		}
		public void SetLocation(int x, int y) {
			Location = new Point(x, y);
		}
		/// <summary>
		/// The docking layout stores this id through GetPersistString as its decimal text.
		/// </summary>
		public int PersistId {
			get {
				return pendingIndex;
			}
			set {
				pendingIndex = value;
			}
		}
		protected override string GetPersistString() {
			return pendingIndex.ToString();
		}
		public void ResetState() {
		}
		public virtual void showOrder(object sender, EventArgs e) {
			if (AccessControl.Instance != null) {
				AccessControl.Instance.ShowOrder(this);
			}
		}
		public void RefreshPanel() {
			UpdateItems();
		}
		public void LoadIcons() {
			alertsIcon = global::Localization.Localizer.GetImage("resources.Panels.tableAlerts.ico");
			linkImage = global::Localization.Localizer.GetImage("resources.main.link.png");
			linkWhiteImage = global::Localization.Localizer.GetImage("resources.main.LinkWhite.png");
			attachImage = global::Localization.Localizer.GetImage("resources.main.Attach.png");
			attachWhiteImage = global::Localization.Localizer.GetImage("resources.main.AttachWhite.png");
			filterImage = global::Localization.Localizer.GetImage("resources.main.filterSmall.png");
			filterWhiteImage = global::Localization.Localizer.GetImage("resources.main.FilterWhiteSmall.png");
			triggerImage = global::Localization.Localizer.GetImage("resources.main.Trigger.png");
			triggerWhiteImage = global::Localization.Localizer.GetImage("resources.main.TriggerWhite.png");
			minimizeImage = global::Localization.Localizer.GetImage("resources.main.minimize.gif");
			minimizeWhiteImage = global::Localization.Localizer.GetImage("resources.main.minimizeWhite.gif");
			linkGrayImage = global::Localization.Localizer.GetImage("resources.Panels.link.gray.gif");
			linkTransparentImage = global::Localization.Localizer.GetImage("resources.Panels.link.transpa.gif");
			linkRedImage = global::Localization.Localizer.GetImage("resources.Panels.link.red.gif");
			linkYellowImage = global::Localization.Localizer.GetImage("resources.Panels.link.yellow.gif");
			linkGreenImage = global::Localization.Localizer.GetImage("resources.Panels.link.green.gif");
			linkBlackImage = global::Localization.Localizer.GetImage("resources.Panels.link.black.gif");
			linkBlueImage = global::Localization.Localizer.GetImage("resources.Panels.link.blue.gif");
			linkBrownImage = global::Localization.Localizer.GetImage("resources.Panels.link.brown.gif");
		}
		public bool IsPinned {
			get {
				return isPinned;
			}
			set {
				isPinned = value;
			}
		}
		public virtual void Deactivatebar() {
		}
		/// <summary>
		/// The isClosing flag stops a second ClosePanel call made while Close is still running from
		/// closing the form again. The reason argument is not used here.
		/// </summary>
		public virtual void ClosePanel(CloseReason reason = CloseReason.None) {
			if (isClosing) {
				return;
			}
			isClosing = true;
			Close();
			isClosing = false;
		}
		/// <summary>
		/// With no PositionStore, the getter returns false and the setter does nothing. When a
		/// store exists, a new value is applied to it at once with ApplyLink.
		/// </summary>
		public bool IsLinked {
			get {
				return PositionStore != null && PositionStore.IsLinked;
			}
			set {
				if (PositionStore != null) {
					PositionStore.IsLinked = value;
					PositionStore.ApplyLink();
				}
			}
		}
		public virtual void UpdateGraphics() {
		}
		public virtual void UpdateItemsAsync() {
			if (PositionStore != null) {
				PositionStore.UpdateItems();
			}
		}
		/// <summary>
		/// Only EditorsPanel instances are reported to the main window as the active editor, and
		/// any exception from that call is ignored.
		/// </summary>
		public virtual void ActivatePanel() {
			try {
				if (this is EditorsPanel && global::Charting.AppContext.MainWindow != null) {
					global::Charting.AppContext.MainWindow.ActivateEditor((EditorsPanel)(object)this);
				}
			} catch {
			}
		}
		public virtual void RecalculateTotal() {
			if (PositionStore != null) {
				PositionStore.UpdateAggregates();
			}
		}
		public virtual bool NewCreatedPanel {
			get {
				return isMenuEnabled;
			}
			set {
				isMenuEnabled = value;
			}
		}
		public override bool Locked {
			get {
				return base.Locked;
			}
			set {
				base.Locked = value;
				// The tab strip is repainted so that it draws with the new lock state.
				if (Pane != null && Pane.TabStripControl != null) {
					Pane.TabStripControl.Refresh();
				}
			}
		}
		public Color PanelColor {
			get {
				return headerColor;
			}
			set {
				headerColor = value;
			}
		}
		/// <summary>
		/// Sets both the stored caption and the form's Text. When EntryControl is nested four
		/// levels below a Form, that form's title is set too. The repaint is marshalled through
		/// ComboBoxHelper.UiThreadControl when the setter is called off the UI thread.
		/// </summary>
		public virtual string VisName {
			set {
				try {
					captionText = value;
					this.Text = value;
					Control a;
					if (EntryControl != null) {
						try {
							Control b = EntryControl;
							if (b.Parent != null && b.Parent.Parent != null && b.Parent.Parent.Parent != null && b.Parent.Parent.Parent.Parent is Form) {
								((Form)b.Parent.Parent.Parent.Parent).Text = Text;
								((Form)b.Parent.Parent.Parent.Parent).Refresh();
							}
						} catch {
						}
					}
					a = ComboBoxHelper.UiThreadControl;
					if (a != null && a.InvokeRequired) {
						a.Invoke(new Action(delegate {
							Refresh();
						}));
					} else {
						Refresh();
					}
				} catch (Exception exc) {
					Utils.LogException(exc, "ApplicationPanelNew::VisName");
				}
			}
			get {
				return captionText;
			}
		}
		public virtual string AmountText {
			set {
				amountText = value;
			}
			get {
				return amountText;
			}
		}
		public Icon PanelIcon {
			set {
			}
			get {
				return Icon;
			}
		}
		public Bitmap InactiveImage {
			set {
				inactiveImage = value;
				RefreshImages();
			}
			get {
				return inactiveImage;
			}
		}
		public Bitmap ActiveImage {
			set {
				activeImage = value;
				RefreshImages();
			}
			get {
				return activeImage;
			}
		}
		public void RefreshImages() {
		}
		/// <summary>
		/// The detached state is held in IsLinkingEnabled. Reattaching is refused while the active
		/// workspace is loading, and detaching is refused while the panel sits in a grid panel.
		/// Both refusals return silently, as does any exception.
		/// </summary>
		public bool IsDetached {
			get {
				return IsLinkingEnabled;
			}
			set {
				try {
					if (IsLinkingEnabled != value) {
						if (!value && TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.IsLoading) {
							return;
						}
						if (value && ParentGridInnerPanel != null) {
							return;
						}
						IsLinkingEnabled = value;
						IsDetachedWindow = IsLinkingEnabled;
						// Detaching builds the floating window with ApplyDetachedBounds.
						// Reattaching hands the panel back to the workspace and clears any window
						// region.
						if (IsLinkingEnabled) {
							ApplyDetachedBounds();
						} else {
							ResetDetachedState();
							Region = null;
						}
						if (statusKind != PanelState.Ready) {
							UpdatePanelDisplayMode();
						}
						// Subclasses are notified only after the window mode has changed, and then
						// the search box and overlay are laid out again for the new size.
						OnDetachedChanged();
						if (findTarget != null) {
							SetUpSearchControl(null, null, true);
						}
						LayoutOverlay();
					}
				} catch {
				}
			}
		}
		protected virtual void OnDetachedChanged() {
		}
		public bool IsHiddenByUser {
			get {
				return isTitleShown;
			}
			protected set {
				isTitleShown = value;
			}
		}
		public bool IsFullscreen {
			get {
				return isFullscreen;
			}
			set {
				// Full screen needs the Fullscreen header button and is refused for a detached
				// panel.
				if ((headerButtons & HeaderButtonFlags.Fullscreen) != HeaderButtonFlags.Fullscreen || IsDetached) {
					return;
				}
				try {
					if (isFullscreen != value) {
						isFullscreen = value;
						if (isFullscreen) {
							// Only one panel is full screen at a time: the current one is switched
							// back first, which runs its own restore path.
							if (TalnoNor.Workspaces.WorkspaceManager.Instance.FullscreenPanel != null) {
								TalnoNor.Workspaces.WorkspaceManager.Instance.FullscreenPanel.IsFullscreen = false;
							}
							TalnoNor.Workspaces.WorkspaceManager.Instance.FullscreenPanel = this;
							// The screen is taken while the panel still has its parent, so it is
							// the screen the panel is showing on.
							Screen a = Screen.FromControl(this);
							// The parent is saved so that leaving full screen can put the panel
							// back in the same pane.
							parentBeforeFullscreen = Parent;
							Parent = null;
							TopLevel = true;
							// Its window is then made anew, as a top-level one: Mono leaves the window
							// it had where losing the parent put it, in its hidden parking window.
							DestroyHandle();
							CreateControl();
							Rectangle b = a.Bounds;
							Location = b.Location;
							Width = b.Width;
							Height = b.Height;
							// With its docking off, the panel also keeps these bounds from its pane (SetBoundsCore).
							if (DockHandler != null) {
								DockHandler.AllowEndUserDocking = false;
							}
							BringToFront();
							Activate();
							CreateQuitFullscreenControl();
						} else {
							// The global slot is cleared only if it still points at this panel, so
							// a newer full-screen panel stays registered.
							if (TalnoNor.Workspaces.WorkspaceManager.Instance.FullscreenPanel == this) {
								TalnoNor.Workspaces.WorkspaceManager.Instance.FullscreenPanel = null;
							}
							if (DockHandler != null) {
								DockHandler.AllowEndUserDocking = true;
							}
							RemoveQuitFullscreenControl();
							// The panel is hidden while it changes from a top-level window back
							// into a child, and shown again only after the saved parent is
							// restored, which makes its window anew in the pane (Mono's remaking of
							// it for ShowInTaskbar would keep the full-screen children's windows).
							Visible = false;
							TopLevel = false;
							DestroyHandle();
							Parent = parentBeforeFullscreen;
							parentBeforeFullscreen = null;
							ShowInTaskbar = false;
							Visible = true;
						}
						// The event fires after either change, but only when the value actually
						// changed.
						if (FullscreenModeChanged != null) {
							FullscreenModeChanged(this, EventArgs.Empty);
						}
					}
				} catch {
				}
			}
		}
		/// <summary>
		/// Toggles the grid's selected panel between this panel and none. It needs the Maximize
		/// header button and does nothing outside a grid panel.
		/// </summary>
		public void ToggleMaximize() {
			if ((headerButtons & HeaderButtonFlags.Maximize) != HeaderButtonFlags.Maximize) {
				return;
			}
			GridPanel a = ParentGridInnerPanel;
			if (a != null) {
				a.SelectedPanel = a.SelectedPanel != this ? this : null;
			}
		}
		public event EventHandler FullscreenModeChanged;
		/// <summary>
		/// Creates the exit label only once. It is docked at the top with a height of 17 pixels,
		/// swaps its background colour on hover, and leaves full screen when clicked.
		/// </summary>
		protected virtual void CreateQuitFullscreenControl() {
			if (quitFullscreenLabel == null) {
				quitFullscreenLabel = new AdvancedLabel();
				quitFullscreenLabel.Dock = DockStyle.Top;
				quitFullscreenLabel.Height = 17;
				quitFullscreenLabel.TextAlign = ContentAlignment.TopCenter;
				quitFullscreenLabel.Font = AppContext2.Instance.GetFonts().Font9;
				quitFullscreenLabel.Text = global::Charting.Localization2.Translate("panels.ApplicationPanelNew.ExitFullscreen");
				quitFullscreenLabel.CustomBackColor = AppContext2.Instance.ThemeColors.Colors.ExitFullScreen_BackgroundDefaultColor;
				quitFullscreenLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.ExitFullScreen_ForegroundColor;
				quitFullscreenLabel.Click += new EventHandler(OnExitButtonClick);
				quitFullscreenLabel.MouseEnter += new EventHandler(OnExitButtonMouseEnter);
				quitFullscreenLabel.MouseLeave += new EventHandler(OnExitButtonMouseLeave);
				Controls.Add(quitFullscreenLabel);
				TooltipTypes.ToolTipR.Instance().SetToolTip(quitFullscreenLabel, global::Charting.Localization2.Translate("panels.ApplicationPanelNew.ExitFullscreen.Tooltip"), false, false);
			}
		}
		private void OnExitButtonMouseLeave(object sender, EventArgs e) {
			quitFullscreenLabel.CustomBackColor = AppContext2.Instance.ThemeColors.Colors.ExitFullScreen_BackgroundDefaultColor;
			quitFullscreenLabel.Invalidate();
		}
		private void OnExitButtonMouseEnter(object sender, EventArgs e) {
			quitFullscreenLabel.CustomBackColor = AppContext2.Instance.ThemeColors.Colors.ExitFullScreen_BackgroundHoverColor;
			quitFullscreenLabel.Invalidate();
		}
		private void OnExitButtonClick(object sender, EventArgs e) {
			IsFullscreen = false;
		}
		private void RemoveQuitFullscreenControl() {
			if (quitFullscreenLabel != null) {
				// Unsubscribing with new delegate instances works because delegates compare equal
				// by target and method.
				quitFullscreenLabel.Click -= new EventHandler(OnExitButtonClick);
				quitFullscreenLabel.MouseEnter -= new EventHandler(OnExitButtonMouseEnter);
				quitFullscreenLabel.MouseLeave -= new EventHandler(OnExitButtonMouseLeave);
				Controls.Remove(quitFullscreenLabel);
				quitFullscreenLabel.Dispose();
				quitFullscreenLabel = null;
			}
		}
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			// A fullscreen panel stays its pane's active content, and the pane gives it the pane's rectangle
			// each time it lays itself out (DockPane.SetContentBounds), as on a new title: once the setter has
			// sized it to the screen and turned its docking off, it keeps those bounds until it leaves.
			if (isFullscreen && !DockHandler.AllowEndUserDocking) {
				return;
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}
		/// <summary>
		/// The region is reset while detached or when resetRegionOnResize is set. The loading label
		/// is kept at the panel's full size until the panel is Ready.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			if (IsLinkingEnabled || resetRegionOnResize) {
				Region = null;
			}
			if (statusKind != PanelState.Ready && infoLabel != null) {
				infoLabel.Size = Size;
			}
			// The screen is the first one whose bounds hold the top-left corner, falling back to
			// the primary screen. A corner at (-10, 5) with screens starting at x = 0 falls back
			// to the primary screen.
			Screen b = Screen.PrimaryScreen;
			Point a = new Point(Location.X, Location.Y);
			for (int d = 0; d < Screen.AllScreens.Length; d++) {
				if (Screen.AllScreens[d].Bounds.Contains(a)) {
					b = Screen.AllScreens[d];
					break;
				}
			}
			// A detached panel, unless it is a satellite, whose top-left corner is outside the
			// work area and which is not minimized, is moved back on screen by
			// CorrectPopupLocation.
			if (!isSatellite && IsLinkingEnabled && IsHandleCreated) {
				if (!b.WorkingArea.Contains(Location) && WindowState != FormWindowState.Minimized) {
					Point g = AdvancedComboBox.CorrectPopupLocation(this, Bounds, false);
					Location = g;
				}
			}
			if (findTarget != null) {
				SetUpSearchControl(null, null, true);
			}
			LayoutOverlay();
		}
		/// <summary>
		/// The panel repaints when focus changes, so its drawing can follow the focus state.
		/// </summary>
		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			Refresh();
		}
		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			Refresh();
		}
		/// <summary>
		/// Picks the floating bounds. The saved rectangle (firstIndex, secondIndex, detachW,
		/// detachH) counts when it touches the union of all screens. Without drag lock, the saved
		/// position is kept with the current size, or the panel is centred on its owner. With drag
		/// lock, the saved rectangle is used if it is on screen and nonzero, otherwise the limited
		/// size is centred, otherwise the owner's bounds are shrunk. Example: an owner at
		/// (0,0,1600,900) and a 400x300 panel centred give (600,300,400,300).
		/// </summary>
		private void ApplyDetachedBounds() {
			Visible = false;
			DockPanel = null;
			// The docked window is destroyed first and made anew when the panel is shown, as at a start:
			// ShowInTaskbar recreates a live handle, which under Mono leaves the controls' docked windows.
			DestroyHandle();
			ShowInTaskbar = true;
			// The main form's bounds are the fallback when the panel has no owner.
			Rectangle a = MainForm.Instance.Bounds;
			if (Owner != null) {
				a = Owner.Bounds;
			}
			FormBorderStyle = FormBorderStyle.FixedSingle;
			TopLevel = true;
			FormBorderStyle = FormBorderStyle.None;
			Rectangle b = new Rectangle(firstIndex, secondIndex, detachW, detachH);
			Rectangle c = AllScreensBounds;
			bool d = c.Contains(b) || c.IntersectsWith(b);
			if (!IsDragLocked) {
				if (d) {
					a = new Rectangle(firstIndex, secondIndex, Width, Height);
				} else {
					a = new Rectangle(a.X + (a.Width / 2) - (Width / 2), a.Y + (a.Height / 2) - (Height / 2), Width, Height);
				}
			} else {
				if (d && detachW != 0 && detachH != 0) {
					a = new Rectangle(firstIndex, secondIndex, detachW, detachH);
				} else {
					if (limitedWidth != 0 && limitedHeight != 0) {
						int w = limitedWidth == -1 ? Width : limitedWidth;
						a = new Rectangle(a.X + (a.Width / 2) - (w / 2), a.Y + (a.Height / 2) - (limitedHeight / 2), w, limitedHeight);
					} else {
						// Shrinks by 50 pixels on each side, so (0,0,1600,900) becomes
						// (50,50,1500,800), and then lets subclasses adjust it.
						a.Inflate(-50, -50);
						a = CorrectDefaultDetachSize(a);
					}
				}
			}
			// The window shows where it is placed here, not where the panel's own start position (the
			// high/low list's CenterScreen) would put it.
			StartPosition = FormStartPosition.Manual;
			Bounds = a;
			if (useCompactPadding) {
				HasHeader = true;
			}
			IsFloating = isFloating;
			bool e = Utils.UseAlternateShell ? global::Charting.AppContext.MainWindow.IsShown : MainForm.Instance.IsShown;
			// The floating window stays hidden in tray mode or while the main window is not shown.
			Visible = (TalnoNor.Workspaces.WorkspaceManager.Instance.IsTrayMode || !e ? 0 : 1) != 0;
			MinimumSize = defaultSize;
			WindowState = detachedWindowState;
		}
		/// <summary>
		/// Unions the bounds of all screens, starting from the primary one. A primary screen at
		/// (0,0,1920,1080) and a second at (-1280,0,1280,1024) give (-1280,0,3200,1080).
		/// </summary>
		private Rectangle AllScreensBounds {
			get {
				Rectangle result = Screen.PrimaryScreen.Bounds;
				for (int i = 0; i < Screen.AllScreens.Length; i++) {
					int alpha = Math.Min(Screen.AllScreens[i].Bounds.Left, result.Left);
					int alpha_b = Math.Min(Screen.AllScreens[i].Bounds.Top, result.Top);
					int alpha_c = Math.Max(Screen.AllScreens[i].Bounds.Right, result.Right);
					int alpha_d = Math.Max(Screen.AllScreens[i].Bounds.Bottom, result.Bottom);
					result.X = alpha;
					result.Y = alpha_b;
					result.Width = alpha_c - alpha;
					result.Height = alpha_d - alpha_b;
				}
				return result;
			}
		}
		/// <summary>
		/// Subclass hook for the default floating size. The base version returns the rectangle
		/// unchanged.
		/// </summary>
		protected virtual Rectangle CorrectDefaultDetachSize(Rectangle r) {
			return r;
		}
		public App.Panels.ResizeDirections DockContainer {
			get {
				return dockMode;
			}
			set {
				dockMode = value;
			}
		}
		/// <summary>
		/// The minimum size is cleared so that the pane can size the panel freely. suppressLayout
		/// is saved and restored around the reattach, and isReattaching is set only during
		/// AttachPanel so that code run by it can tell a reattach is in progress.
		/// </summary>
		private void ResetDetachedState() {
			MinimumSize = new Size(0, 0);
			HasHeader = false;
			bool f = suppressLayout;
			suppressLayout = true;
			// The floating window is destroyed first and made anew in the pane when shown: the dock's
			// ShowInTaskbar and parent changes recreate a live handle, which under Mono leaves the controls'
			// floating windows.
			DestroyHandle();
			isReattaching = true;
			TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.AttachPanel(this, true, false);
			isReattaching = false;
			suppressLayout = f;
			ShowInTaskbar = false;
		}
		/// <summary>
		/// Both shorter constructors pass false for the second argument of the two-argument
		/// constructor.
		/// </summary>
		public ApplicationPanelBase() : this(null, false) {
		}
		public ApplicationPanelBase(global::Charting.AppContext app) : this(app, false) {
		}
	}
}
