/*
 * Provides the common base for dockable application panels: it paints a custom header and border,
 * lays out the header buttons, turns header clicks into actions and makes the panel the active one
 * in its workspace. DrawHeader places each button from the right edge of the header leftwards and
 * saves each button's rectangle on the panel, so later mouse handling can test clicks against what
 * was last painted. MeasureHeaderWidth works out a width from the same caption and button
 * conditions without drawing anything. Mouse-down, double-click and move events are passed to the
 * header handlers only when linking is enabled or the panel floats, because only then is the
 * header painted.
 */
using AccountLookup;
using AccountSelection;
using Bindings2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Controls2.Chrome;
using Core2;
using Docking2;
using Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Toolbars;
using TradeLibrary.application;
using WeifenLuo.WinFormsUI.Docking;
using HitTestArea = Interop.NativeMethods.MouseAction;
namespace App.Panels
{
	[ScreenName("ApplicationPanelNew")]
	public abstract partial class ApplicationPanelBase : FormBase, IPropertyProvider, IDockable, IQuoteListener, IPanelProvider, IThemeable, IDetailsPanelProvider
	{
		/// <summary>
		/// Empty hook that subclasses can override to update their state before the workspace
		/// stores the panel.
		/// </summary>
		public virtual void BeforeSavePanelToWorkspace()
		{
		}

		/// <summary>
		/// OnKeyPress reads this flag so that a key already used by a hotkey is not also sent to
		/// the lookup control.
		/// </summary>
		public virtual bool KeyPressWasProcessedByHotkey
		{
			get { return keyPressProcessedByHotkey; }
			set { keyPressProcessedByHotkey = value; }
		}

		/// <summary>
		/// A letter, a digit or a lookup character typed while focus is outside the lookup control
		/// and outside any TextBox starts a lookup. Text boxes keep their own typing.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (lookupControl != null && !lookupControl.ContainsFocus)
			{
				if (char.IsLetterOrDigit(e.KeyChar) || Utils.GetLookupChars().Contains(e.KeyChar))
				{
					if (!(GetActiveControl() is TextBox) && !KeyPressWasProcessedByHotkey)
					{
						OnLookupGetFocus(e);
					}
				}
			}
		}

		/// <summary>
		/// The lookup only takes focus when the panel's state is AlwaysEdit. In any other state the
		/// key press is ignored here.
		/// </summary>
		protected virtual void OnLookupGetFocus(KeyPressEventArgs e)
		{
			if (statusKind != FormActivation.PanelState.AlwaysEdit)
			{
				return;
			}
			lookupControl.SetFocus(e);
		}

		/// <summary>
		/// Parent itself is never tested. The search starts at Parent's parent and returns the
		/// nearest GridPanel above it, or null if there is no parent or no GridPanel in the chain.
		/// </summary>
		public virtual GridPanel ParentGridInnerPanel
		{
			get
			{
				if (Parent == null)
				{
					return null;
				}
				Control control = Parent;
				while (control.Parent != null)
				{
					control = control.Parent;
					if (control is GridPanel gridPanel)
					{
						return gridPanel;
					}
				}
				return null;
			}
		}

		protected virtual bool AllowPrintMenuPoint
		{
			get { return allowPrintMenuPoint; }
			set { allowPrintMenuPoint = value; }
		}

		/// <summary>
		/// Sets the width of the header strip that OnPaint fills. By default it is the whole panel
		/// width, and a subclass can narrow it.
		/// </summary>
		public virtual int CaptionWidth
		{
			get { return Width; }
		}

		/// <summary>
		/// preparePopup runs before the menu is returned, so every caller receives a menu built for
		/// the current state.
		/// </summary>
		public ChartActionToolStrip GetPopup()
		{
			preparePopup();
			return popupMenu;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			// The panel counts as tabbed when its pane shows documents. In that case no gap is
			// left in the top border for the tab.
			bool isTabbed = Pane != null && Pane.Appearance == DockPane.AppearanceStyle.Document;
			if (IsLinkingEnabled || isFloating)
			{
				// The header is 30 pixels high. The bottom line is raised by the pen width so that
				// it lies fully inside the header.
				Region = new Region(ClientRectangle);
				var headerBounds = new Rectangle(0, 0, CaptionWidth, 30);
				graphics.FillRectangle(headerBrush, headerBounds);
				if (drawHeaderBottomLine)
				{
					graphics.DrawLine(headerBottomPen, headerBounds.Left, headerBounds.Bottom - headerBottomPen.Width, headerBounds.Right, headerBounds.Bottom - headerBottomPen.Width);
				}
				DrawHeader(graphics, this, headerBounds, true, false);
				if (isVisibleFlag)
				{
					Rectangle border = ClientRectangle;
					// Width and height are reduced by one because DrawRectangle draws one pixel
					// beyond the right and bottom of the rectangle.
					border.Width--;
					border.Height--;
					graphics.DrawRectangle(AppContext2.Instance.ThemeColors.Brushes.WindowBorderDefaultPen, border);
				}
			}
			// A docked panel draws its own frame only when its host says so. The top edge depends
			// on where the tab strip is.
			if (!IsLinkingEnabled && !isFloating && !isBorderHidden && HostPanel != null && HostPanel.DrawsBorderFor(this))
			{
				Pen pen = AppContext2.Instance.ThemeColors.Brushes.WindowBorderDefaultPen;
				var frame = new Rectangle(0, 0, Width - 1, Height - 1);
				// Depending on the tab strip location, the top edge is either drawn in full or
				// drawn in two parts that leave a gap under the pane's visible tab. The gap runs
				// from tabLeft to 3 pixels before tabLeft + tabWidth.
				if (DockHandler.DockPanel.DocumentTabStripLocation == default)
				{
					graphics.DrawLine(pen, frame.X, frame.Y, frame.Right, frame.Y);
				}
				else if (!isTabbed && Pane.TabStripControl != null && Pane.TabStripControl.Visible)
				{
					GetTabBounds(out int tabLeft, out int tabWidth);
					graphics.DrawLine(pen, frame.X, frame.Y, tabLeft, frame.Y);
					graphics.DrawLine(pen, tabLeft + tabWidth - 3, frame.Y, frame.Right, frame.Y);
				}
				graphics.DrawLine(pen, frame.X, frame.Y, frame.X, frame.Bottom);
				graphics.DrawLine(pen, frame.X, frame.Bottom, frame.Right, frame.Bottom);
				graphics.DrawLine(pen, frame.Right, frame.Bottom, frame.Right, frame.Top);
				// A full-screen panel, or one docked as a document in a document-style host, gets
				// a full top line even if a gap was left above.
				if (IsFullscreen || HostPanel.IsDocumentStyle && CurrentDockState == DockState.Document)
				{
					graphics.DrawLine(pen, frame.X, frame.Y, frame.Right, frame.Y);
				}
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			// ActiveControl is cleared before the base activation so that no child takes the keys,
			// except in AlwaysEdit mode.
			if (statusKind != FormActivation.PanelState.AlwaysEdit)
			{
				ActiveControl = null;
			}
			base.OnActivated(e);
			if (IsLinkingEnabled)
			{
				AdvancedForm.IAmActiveForm(this);
			}
		}

		/// <summary>
		/// A mouse button pressed on the panel or on one of its controls, one that takes no focus too
		/// (a label, the chart), makes it the workspace's active panel. The dock library activates the
		/// pane on WM_MOUSEACTIVATE, which Mono does not send: it hands a child's press to the parents
		/// as WM_PARENTNOTIFY (the chart panel already takes focus on it).
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// For WM_PARENTNOTIFY the low 16 bits of WParam carry the child's event code. A press
			// on a child and a press on the panel itself are therefore tested the same way.
			// DoActivate is skipped when there is no active workspace or when this panel is
			// already active.
			int press = m.Msg == 0x210 ? m.WParam.ToInt32() & 0xFFFF : m.Msg;
			if ((press == 0x201 || press == 0x204 || press == 0x207) && TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace != null && TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.ActivePanel != this)
				DoActivate();
			base.WndProc(ref m);
		}

		/// <summary>
		/// Focus entering the panel (a click into one of its controls) makes it the workspace's active
		/// panel, which takes the keys. The Enter is raised on the panel's own controls: the panel is a
		/// form, and under Mono focus moving between forms' controls raises no Enter on the form. A panel
		/// shown while there is no workspace has none to be active in.
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			// Only controls added directly to this panel get the handler. A control placed inside
			// a nested container does not raise this event here.
			e.Control.Enter += (sender, args) =>
			{
				if (TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace != null)
					DoActivate();
			};
		}

		public static int MeasureHeaderWidth(
			ApplicationPanelBase app,
			bool active,
			int proposedWith
		)
		{
			// Adds up a header width from the same parts DrawHeader uses. Example: caption text
			// measuring 80 px, not collapsible, active, initialized, with the menu button shown: 5
			// + 80 + 6 + 10 + 25 + 25 = 151.
			var width = 0;
			// A null panel gives a width of 0 and no Graphics is created.
			if (app == null) { return width; }
			width = 5; // Cushion from left side.
			using var g = Graphics.FromHwnd(app.Handle);
			var displayedText = app.captionText;
			// Only closeable panels show the filter key or the amount text after the caption. With
			// the filter, 16 extra pixels are also added.
			if (app.isCloseable)
			{
				var isStripAccountValue = app.isAccountLinkable
											 && MultiBrokerManager.IsMultiBrokerModeOn();
				if (app.PositionStore is { IsEnabled: true }
					&& app.PositionStore.RowFilter.Enabled
					&& !isStripAccountValue)
				{
					displayedText += app.selectedKey;
					width += 16;
				}
				else
				{
					displayedText += app.AmountText;
				}
			}
			width += (int)Math.Round(g.MeasureString(displayedText, app.HeaderFont).Width) + 6;
			// A collapsible header that is linked or undocked reserves 25 pixels for its window
			// buttons. Any other header gets a 10-pixel margin.
			if (app.isCollapsible && (app.IsLinkingEnabled || !app.IsDocked))
			{
				width += 25;
			}
			else
			{
				width += 10;
			}
			if (active && app.IsInitialized)
			{
				width += 25;
			}
			if (active && app.isAccountLinkable && !Utils.IsReadOnlyMode && !FeatureToggles.IsAccountSharingEnabled())
			{
				width += 25;
			}
			if (active && app.isMenuButtonVisible)
			{
				width += 25;
			}
			if (active && (app.HeaderButtons & HeaderButtonFlags.Linking) == HeaderButtonFlags.Linking)
			{
				width += 25;
			}
			return width;
		}

		public static void DrawHeader(
			System.Drawing.Graphics gr,
			ApplicationPanelBase app,
			System.Drawing.Rectangle boundRect,
			bool active,
			bool hover)
		{
			// Linked, floating and document-pane headers all use the "link" variants of the close
			// images.
			bool isInLink = app.IsLinkingEnabled || app.isFloating || app.Pane?.Appearance == DockPane.AppearanceStyle.Document;
			int bY = 0;
			int x = 0;
			int btnWidth = 25;
			// Since x is 0, btnxCoord starts at the right edge of the header. Every button that is
			// drawn moves it 25 pixels to the left, so the buttons sit right to left in the order
			// this method draws them.
			int btnxCoord = boundRect.Right - x;
			int x1;
			string text, moneyText;
			int textWidth;
			Rectangle textRectangle;
			// Draw window buttons
			if (app.isCollapsible)
			{
				if (app.IsLinkingEnabled || !app.IsDocked)
				{
					// The window buttons appear only while the header is active or hovered.
					// Otherwise their rectangles are cleared below, so a hidden button keeps no
					// old bounds.
					if (active || hover)
					{
						if (app.isDraggable)
						{
							var bRect = app.closeButtonRect;
							bRect.X = btnxCoord - btnWidth;
							bRect.Y = bY;
							bRect.Size = new Size(25, 25);
							app.closeButtonRect = bRect;
							Image buttonImage = null;
							if (app.CurrentHitArea == HeaderButton.Close)
							{
								gr.FillRectangle(closePressedBrush, app.closeButtonRect);
								buttonImage = isInLink ? closeLinkPressedImage : closePressedImage;
							}
							else
							{
								buttonImage = isInLink ? closeLinkImage : closeImage;
							}
							gr.DrawImage(buttonImage,
								CenterLocation(app.closeButtonRect,
									buttonImage.Size
								));
							btnxCoord -= btnWidth;
						}
						// Maximize and minimize are drawn only for a detached, drag-locked panel
						// with a visible grid. The minimize rectangle is stored in closeZone.
						if (app.IsDetached && app.IsDragLocked && app.isGridVisible)
						{
							var bRect = app.maximizeButtonRect;
							bRect.X = btnxCoord - btnWidth;
							bRect.Y = bY;
							bRect.Size = new Size(25, 25);
							app.maximizeButtonRect = bRect;
							Image buttonImage = null;
							if (app.CurrentHitArea == HeaderButton.Maximize)
							{
								// A maximized panel shows the restore image in place of the
								// maximize image, in both the pressed and the normal look.
								if (app.WindowState == FormWindowState.Maximized)
								{
									buttonImage = restorePressedImage;
								}
								else
								{
									buttonImage = maximizePressedImage;
								}
								gr.FillRectangle(pressedButtonBrush, app.maximizeButtonRect);
							}
							else
							{
								if (app.WindowState == FormWindowState.Maximized)
								{
									buttonImage = restoreImage;
								}
								else
								{
									buttonImage = maximizeImage;
								}
							}
							gr.DrawImage(buttonImage,
								CenterLocation(app.maximizeButtonRect,
									buttonImage.Size
								));
							btnxCoord -= btnWidth;
							/// Minimize button.
							var minBtn = app.closeZone;
							minBtn.X = btnxCoord - btnWidth;
							minBtn.Y = bY;
							minBtn.Size = new Size(25, 25);
							app.closeZone = minBtn;
							Image minimizeButtonImage = null;
							if (app.CurrentHitArea == HeaderButton.Minimize)
							{
								minimizeButtonImage = minimizePressedImage;
								gr.FillRectangle(pressedButtonBrush, app.closeZone);
							}
							else
							{
								minimizeButtonImage = minimizeImage;
							}
							gr.DrawImage(minimizeButtonImage,
										CenterLocation(app.closeZone, minimizeButtonImage.Size));
							btnxCoord -= btnWidth;
						}
						else
						{
							app.closeZone = Rectangle.Empty;
							app.maximizeButtonRect = Rectangle.Empty;
						}
					}
					else
					{
						app.closeButtonRect = app.closeZone = app.maximizeButtonRect = Rectangle.Empty;
					}
				}
				else
				{
					app.closeButtonRect = app.closeZone = app.maximizeButtonRect = Rectangle.Empty;
				}
			}
			else
			{
				app.closeButtonRect = app.closeZone = app.maximizeButtonRect = Rectangle.Empty;
			}
			// Draw help button
			if (app.IsInitialized && active)
			{
				var bRect = app.helpButtonRect;
				bRect.X = btnxCoord - btnWidth;
				bRect.Y = bY;
				bRect.Size = new Size(25, 25);
				app.helpButtonRect = bRect;
				btnxCoord -= btnWidth;
				Image buttonImage = app.CurrentHitArea == HeaderButton.Help ? helpPressedImage : helpImage;
				// The help button also stays highlighted while the pendingCallback menu is open
				// for this panel.
				if (app.CurrentHitArea == HeaderButton.Help || (pendingCallback != null && pendingCallback.Visible && app == pendingCallback.Tag))
				{
					gr.FillRectangle(pressedButtonBrush, app.helpButtonRect);
				}
				gr.DrawImageUnscaledAndClipped(buttonImage,
					new Rectangle(CenterLocation(app.helpButtonRect, buttonImage.Size), buttonImage.Size));
			}
			else
			{
				app.helpButtonRect = Rectangle.Empty;
			}
			// Draw hotkey / linking button
			if (!app.IsLinkingEnabled && app.HeaderButtons != HeaderButtonFlags.None && active)
			{
				var bRect = new Rectangle(new Point(btnxCoord - btnWidth, bY), new Size(btnWidth, 25));
				Image buttonImage = null;
				Brush brush = null;
				if (app.ParentGridInnerPanel == null && (app.HeaderButtons & HeaderButtonFlags.Linking) == HeaderButtonFlags.Linking)
				{
					if (app.CurrentHitArea == HeaderButton.Linking)
					{
						brush = pressedButtonBrush;
					}
					buttonImage = app.CurrentHitArea == HeaderButton.Linking ? linkPressedImage : linkImage;
					app.dockZone = bRect;
				}
				if (app.ParentGridInnerPanel != null && (app.HeaderButtons & HeaderButtonFlags.HotKeyGroup) == HeaderButtonFlags.HotKeyGroup)
				{
					// The hotkey button appears only when the grid holds more than one panel. The
					// grid's selected panel shows the hotkey image, and every other panel shows
					// the link image.
					if (app.ParentGridInnerPanel.ChildPanels != null && app.ParentGridInnerPanel.ChildPanels.Count > 1)
					{ // more than 1 panel in the mapping
						if (app.ParentGridInnerPanel.SelectedPanel != app)
						{ // panel is not first in the mapping
							if (app.CurrentHitArea == HeaderButton.HotKeyGroup)
							{
								brush = pressedButtonBrush;
							}
							buttonImage = app.CurrentHitArea == HeaderButton.HotKeyGroup ? linkPressedImage : linkImage;
						}
						else
						{ // panel is first in the mapping
							if (app.CurrentHitArea == HeaderButton.HotKeyGroup)
							{
								brush = pressedButtonBrush;
							}
							buttonImage = app.CurrentHitArea == HeaderButton.HotKeyGroup ? hotkeyPressedImage : hotkeyImage;
						}
						app.fullsizeButtonRect = bRect;
					}
				}
				// btnxCoord moves only when an image was chosen, so the slot is not used up if
				// neither case applied.
				if (buttonImage != null)
				{
					if (brush != null)
					{
						gr.FillRectangle(brush, bRect);
					}
					gr.DrawImage(buttonImage,
						CenterLocation(bRect, buttonImage.Size));
					btnxCoord -= btnWidth;
				}
			}
			else
			{
				app.dockZone = app.fullsizeButtonRect = Rectangle.Empty;
			}
			// Draw menu button
			if (app.isMenuButtonVisible && active)
			{
				// GetButtonImage returns null for a state it does not list. The slot is still
				// taken, but nothing is painted in it.
				var stateImage = app.GetButtonImage(app.linkColor, HeaderButton.Menu);
				var menuBtn = app.lockZone;
				// Y is reset to the top only for the default colour. For any other colour the Y of
				// the earlier lockZone is kept.
				if (app.linkColor == ButtonState.Default) { menuBtn.Y = bY; }
				menuBtn.X = btnxCoord -= 25;
				menuBtn.Size = new Size(25, 25);
				app.lockZone = menuBtn;
				if (stateImage != null)
				{
					if (app.CurrentHitArea == HeaderButton.Menu || (activeMenu != null && activeMenu.Visible && app == pendingCallback?.Tag))
					{
						if (app.linkColor == ButtonState.Default)
						{
							gr.FillRectangle(pressedButtonBrush, app.lockZone);
						}
					}
					var point = CenterLocation(app.lockZone, stateImage.Size);
					gr.DrawImage(stateImage, new Rectangle(point, stateImage.Size));
				}
			}
			else
			{
				app.lockZone = Rectangle.Empty;
			}
			// Draw account linking button
			if ((app.isAccountLinkable && !app.IsLinkingActive && !Utils.IsReadOnlyMode && active) && (AccountDetailsPanel.IsAccountLinking || app.isAccountsButtonVisible)
			&& !MultiBrokerManager.IsMultiBrokerModeOn()
			)
			{
				btnxCoord -= 25;
				app.accountLinkButtonRect = new Rectangle(btnxCoord, 0, 25, 25);
				
				// Set background only if MwAccounts & Hover and not selected
				if (app.isAccountsButtonVisible && !app.isAccountsButtonLocked && app.CurrentHitArea == HeaderButton.MultiWndAccounts)
				{
					gr.FillRectangle(accountsHoverBrush, app.accountLinkButtonRect);
				}
				Image linkImage = AccountDetailsPanel.IsAccountLinking ? accountsOnImage : accountsOffImage;
				gr.DrawImage(linkImage, new Rectangle(CenterLocation(app.accountLinkButtonRect, accountsOnImage.Size), accountsOnImage.Size));
			}
			else
			{
				app.accountLinkButtonRect = Rectangle.Empty;
			}
			// Caption drawing
			x1 = boundRect.Left;
			text = app.captionText;
			moneyText = "";
			// The text after the caption uses the same rules as MeasureHeaderWidth, with the
			// secondary filter also counted here. In right-to-left layouts it goes in front of the
			// caption, separated by a space.
			if (app.isCloseable)
			{
				bool isStripAccountValue = app.isAccountLinkable && MultiBrokerManager.IsMultiBrokerModeOn();
				if (app.PositionStore != null && app.PositionStore.IsEnabled
					&& (app.PositionStore.RowFilter.Enabled || app.PositionStore.Secondary.Enabled2)
					&& app.isCloseable && !isStripAccountValue
				)
				{
					moneyText = app.selectedKey;
				}
				else
				{
					moneyText = app.AmountText;
				}
			}
			text = global::Charting.Localization2.IsRightToLeft() ? $"{moneyText} {text}" : $"{text}{moneyText}";
			textWidth = (int)Math.Round(gr.MeasureString(text, app.HeaderFont).Width) + 6;
			textRectangle = new Rectangle(boundRect.X + 5, 0, textWidth, 30);
			textRectangle.Width = textWidth;
			// The caption is cut off at the leftmost button. Example: header X=0 and Right=200
			// with two buttons gives btnxCoord=150. A 160-pixel text ends at 165, so its width
			// shrinks by 15 to 145. Below 5 pixels the width becomes 0 and no text is drawn.
			if (textRectangle.Right > btnxCoord)
			{
				textRectangle.Width -= textRectangle.Right - btnxCoord;
				if (textRectangle.Width < 5)
				{
					textRectangle.Width = 0;
				}
			}
			app.headerRect = textRectangle;
			if (textRectangle.Width != 0)
			{
				using var brush = BrushFactory.CreateSolidBrush(active
					? AppContext2.Instance.ThemeColors.Colors.ApplicationPanelNew_ActiveHeaderTextColor
					: AppContext2.Instance.ThemeColors.Colors.ApplcationPanelNew_HeaderTextColor);
				ComboBoxHelper.DrawString(gr, text, app.HeaderFont, brush, textRectangle, TextFormat);
			}
			x1 += textWidth;
			// With the numbers above, captionMaxWidth = 150 - 0 - 5 = 145, and headerReservedWidth
			// = 160 + (200 - 150) = 210. An empty caption sets captionMaxWidth to btnxCoord
			// itself.
			if (!string.IsNullOrEmpty(app.captionText))
			{
				app.captionMaxWidth = (btnxCoord - boundRect.X) - 5;
			}
			else
			{
				app.captionMaxWidth = btnxCoord;
			}
			app.headerReservedWidth = x1 - boundRect.Left + (boundRect.Right - btnxCoord);
		}

		/// <summary>
		/// Maps a colour state to its pair of images. The pressed image is used when the pointer's
		/// hit area is this button. States not listed return null.
		/// </summary>
		protected Image GetButtonImage(
			ButtonState state,
			HeaderButton btn
		)
		{
			switch (state)
			{
				case ButtonState.Default:
					if (CurrentHitArea != btn)
						return defaultLinkImage;
					return defaultLinkPressedImage;
				case ButtonState.Green:
					if (CurrentHitArea != btn)
						return greenLinkImage;
					return greenLinkPressedImage;
				case ButtonState.Red:
					if (CurrentHitArea != btn)
						return redLinkImage;
					return redLinkPressedImage;
				case ButtonState.Yellow:
					if (CurrentHitArea != btn)
						return yellowLinkImage;
					return yellowLinkPressedImage;
				case ButtonState.Orange:
					if (CurrentHitArea != btn)
						return orangeLinkImage;
					return orangeLinkPressedImage;
				case ButtonState.Blue:
					if (CurrentHitArea != btn)
						return blueLinkImage;
					return blueLinkPressedImage;
				case ButtonState.Purple:
					if (CurrentHitArea != btn)
						return purpleLinkImage;
					return purpleLinkPressedImage;
			}
			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// PendingHitCode is reset on every press, so a press that lands outside the header
			// leaves no drag or resize code from the press before.
			PendingHitCode = HitTestArea.None;
			if (IsLinkingEnabled || isFloating)
			{
				// A left press on a header button is fully handled by HandleHeaderMouseDown, and
				// the border hit test is skipped.
				if (e.Button == MouseButtons.Left && HandleHeaderMouseDown(this, e.Location, this))
				{
					return;
				}
			}
			HitTestArea area = HitTestBorder(e.Location);
			// A panel that is not drag-locked treats any hit as the caption, so it cannot be
			// resized from its border. A panel that is not sortable then turns caption hits into
			// none, so it cannot be dragged.
			if (!IsDragLocked && area != HitTestArea.Caption)
			{
				area = HitTestArea.Caption;
			}
			if (!isSortable && area == HitTestArea.Caption)
			{
				area = HitTestArea.None;
			}
			if (IsLinkingEnabled || isFloating)
			{
				PendingHitCode = area;
			}
			if (area == HitTestArea.Caption)
			{
				DragStartPoint = e.Location;
			}
			// Mouse capture is released when the press hit a border area, meaning anything other
			// than none or the caption.
			if (PendingHitCode != HitTestArea.None && PendingHitCode != HitTestArea.Caption)
			{
				Capture = false;
			}
			if (IsLinkingEnabled || isFloating)
			{
				if (e.Button == MouseButtons.Right && area == HitTestArea.Caption)
				{
					ShowPanelMenu(this, false);
				}
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			HitTestArea area = HitTestBorder(e.Location);
			// For a linked, drag-locked panel, a double click on the caption switches between
			// maximized and normal, unless the click is on the help button. Any other double click
			// goes to ToggleMaximize.
			if (IsLinkingEnabled && area == HitTestArea.Caption && IsDragLocked && HitTestBorder2(e.Location) != HeaderButton.Help)
			{
				if (WindowState == FormWindowState.Maximized)
				{
					WindowState = FormWindowState.Normal;
					return;
				}
				WindowState = FormWindowState.Maximized;
				return;
			}
			ToggleMaximize();
		}

		public new virtual FormWindowState WindowState
		{
			get { return base.WindowState; }
			set
			{
				if (value == FormWindowState.Maximized)
				{
					// Maximizing limits the panel to the working area of its screen. Example: a
					// 1920x1080 screen with a 40-pixel bar at the top has its working area at
					// Y=40, so MaximizedBounds becomes (0, 40, 1920, 1040).
					Screen screen = Screen.FromControl(this);
					Rectangle workingArea = screen.WorkingArea;
					MaximumSize = new Size(workingArea.Width, workingArea.Height);
					MaximizedBounds = new Rectangle(Math.Abs(screen.Bounds.X - workingArea.X), Math.Abs(screen.Bounds.Y - workingArea.Y), workingArea.Width, workingArea.Height);
				}
				else if (value == FormWindowState.Normal)
				{
					// In WinForms a MaximumSize of (0, 0) sets no limit, so returning to Normal
					// removes the cap set when maximizing. Minimizing leaves both values as they
					// are.
					MaximumSize = new Size(0, 0);
				}
				base.WindowState = value;
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			// A panel in a control that is shown after it had no size maps its window, which tells it
			// again that it is shown (Mono's window manager of such a form): that notice is not taken.
			if (visibleChanging)
			{
				return;
			}
			// The flag stops this handler from running again while it is already running. It is
			// cleared in finally so that an exception cannot leave later visibility changes
			// ignored.
			visibleChanging = true;
			try
			{
				// A linked panel that was saved as maximized is maximized again before the base
				// raises VisibleChanged.
				if (IsLinkingEnabled && savedWindowState == FormWindowState.Maximized)
				{
					base.WindowState = savedWindowState;
				}
				base.OnVisibleChanged(e);
				// A layout asked for while hidden (ahtp) runs now that the panel shows.
				if (layoutPendingWhenShown && axny)
				{
					ahto();
				}
			}
			finally
			{
				visibleChanging = false;
			}
		}

		private bool visibleChanging;

		public static bool HandleHeaderMouseDown(
			ApplicationPanelBase app,
			Point pt,
			Control refreshControl
		)
		{
			// Unless the panel is in AlwaysEdit mode, a press on the header takes focus away from
			// any child other than infoLabel.
			if (app.statusKind != FormActivation.PanelState.AlwaysEdit)
				if (app.ActiveControl != null)
					if (app.ActiveControl != app.infoLabel)
					app.ActiveControl = null;
			HeaderButton isControls = app.HitTestBorder2(pt);
			switch (isControls)
			{
				case HeaderButton.None: break;
				case HeaderButton.Caption: break;
				default:
					// Only a left press triggers a button's action. In that case the method
					// returns true and the caller stops handling the event. Minimize and maximize
					// act only on drag-locked panels.
					if (Control.MouseButtons == MouseButtons.Left)
					{
						app.CurrentHitArea = isControls;
						if (isControls == HeaderButton.Close)
							app.CloseAction();
						else if (app.IsDragLocked && isControls == HeaderButton.Minimize)
						{
							app.WindowState = FormWindowState.Minimized;
						}
						else if (app.IsDragLocked && isControls == HeaderButton.Maximize)
						{
							if (app.WindowState == FormWindowState.Maximized)
							{
								app.WindowState = FormWindowState.Normal;
							}
							else
							{
								app.WindowState = FormWindowState.Maximized;
							}
						}
						else if (isControls == HeaderButton.Help)
						{
							// With online help the topic is opened as a URL. Without it, the help
							// press shows the panel menu.
							if (Utils.IsHelpOnline)
							{
								ComboBoxHelper.OpenUrl(app.HelpTopic);
							}
							else
							{
								ShowPanelMenu(app, true);
							}
						}
						else if (isControls == HeaderButton.Linking)
						{
							app.IsFullscreen = !app.IsFullscreen;
						}
						else if (isControls == HeaderButton.Menu)
						{
							ShowLinkingMenu(app);
						}
						else if (isControls == HeaderButton.HotKeyGroup)
						{
							app.ToggleMaximize();
						}
						else if (app.CurrentHitArea == HeaderButton.MultiWndAccounts && app.isAccountsButtonVisible)
						{
							// The account toggle first sends all accounts out, unless linking is
							// already on and account sharing is off. It then turns linking on when
							// the button is locked, or flips it otherwise. When linking ends up
							// on, it sends the linked accounts, or an empty list if there are
							// none. Finally the linked account list is refreshed.
							if (!AccountDetailsPanel.IsAccountLinking || FeatureToggles.IsAccountSharingEnabled())
							{
								app.AccountLinking_Out(AccountLookup2.AllAccountItem.ToList());
							}
							AccountDetailsPanel.IsAccountLinking = app.isAccountsButtonLocked || !AccountDetailsPanel.IsAccountLinking;
							if (AccountDetailsPanel.IsAccountLinking)
							{
								var accounts = app.GetLinkingAccount();
								app.AccountLinking_Out(accounts ?? new List<Account>());
							}
							AccountDetailsPanel.RefreshLinkedAccounts();
						}
						return true;
					}
					break;
			}
			// For a press that does nothing, the hit area is updated, and OnMenuDropDownChanged is
			// called only when the area actually changed.
			if (app.CurrentHitArea != isControls)
			{
				app.CurrentHitArea = isControls;
				OnMenuDropDownChanged(app, EventArgs.Empty);
			}
			return false;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// The hover state is updated only for linked or floating panels, the only ones whose
			// header OnPaint draws.
			if (IsLinkingEnabled || isFloating)
			{
				UpdateHoverState(e.Location, this, this, e.Button);
			}
		}
	}
}
