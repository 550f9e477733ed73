/*
 * Three status-bar panels built on NewStatusBarPanelBase. Each one draws itself into its slot of
 * the parent StatusBar and reacts to clicks. The date-time panel paints the current server time,
 * converted into the chosen zone. It keeps a zero-width combo box that is refilled on click;
 * choosing an item stores the zone in settings and repaints the bar. The lock-trading panel
 * listens to connection events to track the first connection's state and its own visibility, and
 * it switches icon, background brush and tooltip on Utils.IsOverrideActive. The event-log panel
 * opens the events toolbar at its right edge and saves and restores that toolbar's properties
 * through PanelState.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.screen;
using com.TalnoNor.Trading.util;
using App.Trading.Ui;
using App.ConnectionSetup;
using ControlLayout;
using Actions;
using Positions;
using TalnoNor.Workspaces;
using StatusBar = OrderEntry2.StatusBarControl;

namespace com.TalnoNor.Trading.controls.element
{
	[System.Reflection.Obfuscation(ApplyToMembers = false, Exclude = true)]
	public partial class DateTimePanelForStatusBar : NewStatusBarPanelBase
	{
		/// <summary>
		/// Added to the parent with zero width, so it never shows as a box. DrawPanel places it
		/// under the painted time, and OnPanelClick drops it down.
		/// </summary>
		public AdvancedComboBox ZoneComboBox;
		/// <summary>
		/// Localized prefix; SetTooltip appends the date to it.
		/// </summary>
		private string _toolTipPattern;
		/// <summary>
		/// Value of the last combo item. Choosing it opens the selector form instead of storing a
		/// zone.
		/// </summary>
		public const string Others = "CUSTOMIZE";

		public DateTimePanelForStatusBar(StatusBar parent) : base(parent)
		{
			_width = 128;
			// _toolTipPattern is not loaded yet at this point, so the real text arrives only when
			// SetTooltip runs on a mouse move or a draw.
			_toolTip = _toolTipPattern;
			LoadTooltip();

			ZoneComboBox = new AdvancedComboBox();
			ZoneComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			ZoneComboBox.MinDropDownWidth = _width;
			// Zero width keeps the combo out of sight; the open list still gets the panel's 128 px
			// through MinDropDownWidth.
			ZoneComboBox.Size = new Size(0, StatusBar.mineHeight);
			ZoneComboBox.DrawAsDisabled = true;
			ZoneComboBox.SelectedValueChanged += CmbTimeZone_Changed;
			// Picking the same item again also reaches the handler, so choosing "Customize" twice
			// reopens the selector form.
			ZoneComboBox.OnSameItemSelected += CmbTimeZone_Changed;
			parent.Controls.Add(ZoneComboBox);
			// Every mouse move over the bar rebuilds the tooltip, so the date in it stays current.
			parent.MouseMove += parent_MouseMove;
		}

		public override void LoadTooltip()
		{
			_toolTipPattern = Charting.Localization2.Translate("NewStatusBar.DateTimePanelForStatusBar.tooltip");
		}

		public override string ToString()
		{
			return ("DateTimePanelForStatusBar");
		}


		private void parent_MouseMove(object sender, MouseEventArgs e)
		{
			var serverTime = AppContext.Instance.GetSettings().ToLocalTime(Utils.ServerUtcTime /* now, in UTC, which GetTime converts */, global::Charting.UserSession.Current.DCache);
			SetTooltip(serverTime);
		}

		private void CmbTimeZone_Changed(object sender, EventArgs e)
		{
			// The cast relies on BuildZoneItems having filled the combo with Utils.ComboItem
			// entries only.
			if (((Utils.ComboItem)ZoneComboBox.SelectedItem).value.ToString() == Others)
				TimeZoneSelectorForm.Instance.Show();
			else
			{
				AppContext.Instance.GetSettings().SetTimeZone(((Utils.ComboItem)ZoneComboBox.SelectedItem).value.ToString());
				// Workspaces pick up the new zone here. Focus then goes back to the bar so the
				// combo lets go of it, and the repaint shows the new zone label.
				WorkspaceManager.Instance.UpdateAllSettings();

				if (ZoneComboBox.Parent != null)
				{
					ZoneComboBox.Parent.Focus();
				}

				_parent.Invalidate();
			}

		}

		public override bool DrawPanel(Graphics gr, int leftBorder, bool shouldUpdateLocations)
		{
			var serverTime = AppContext.Instance.GetSettings().ToLocalTime(Utils.ServerUtcTime /* now, in UTC, which GetTime converts */, global::Charting.UserSession.Current.DCache);
			SetTooltip(serverTime);
			// Example: at 14:05:09 in a zone shown as "(UTC+01:00) Paris", the text is "14:05:09
			// (UTC+01:00)".
			var time = String.Concat(serverTime.ToString("HH:mm:ss"), GetTimeZoneLabel(AppContext.Instance.GetSettings().GetTimeZone()));
			SizeF size = gr.MeasureString(time, _parent.Font);
			// Centres the text in the 128 px slot, whose right edge is leftBorder. Text 100 px
			// wide gives an offset of 14, so drawing starts at leftBorder - 114.
			var leftOffset = (_width - size.Width) / 2;

			if (shouldUpdateLocations)
			{
				// The combo is moved only when the layout changes, so its list opens under the
				// text.
				ZoneComboBox.Location = new Point((int)(leftBorder - _width + leftOffset), StatusBar.TextTopPadding);
			}

			var brush = _parent.CurrentItemHovered == this ? StatusBar.HoverTextBrush : StatusBar.TextBrush;
			// The theme's text drawing at a point with no shadow brush: the text alone, at (x, y).
			ThemeManager.DrawShadowedTextAt(time, _parent.Font, gr, brush, null, leftBorder - _width + leftOffset, StatusBar.TextTopPadding, null);
			return true;
		}

		private void SetTooltip(DateTime dt)
		{
			// The short date follows the current culture's format.
			string currentDate = dt.ToShortDateString();
			_toolTip = String.Format("{0}: {1}", _toolTipPattern, currentDate);
		}

		public override void OnPanelClick(MouseEventArgs e)
		{
			base.OnPanelClick(e);
			// The list is rebuilt on each click, so changes to the configured zone ids show up at
			// once.
			ZoneComboBox.Items.Clear();

			foreach (Utils.ComboItem info in BuildZoneItems())
			{
				ZoneComboBox.Items.Add(info);
			}

			// The current zone is preselected before the list opens.
			UiHelper.SelectComboItem(ZoneComboBox, AppContext.Instance.GetSettings().GetTimeZoneId());

			ZoneComboBox.DroppedDown = true;
			ZoneComboBox.Focus();
		}

		public static List<Utils.ComboItem> BuildZoneItems()
		{
			var items = new List<Utils.ComboItem>();
			// Item order is fixed: local, server, the configured zones in sorted order, then
			// "Customize".
			items.Add(new Utils.ComboItem(Charting.Localization2.Translate("screen.TimeZoneSelector.TIMEZONE_LOCAL") + GetTimeZoneLabel(TimeZoneInfo.Local), "local"));
			items.Add(new Utils.ComboItem(Charting.Localization2.Translate("screen.TimeZoneSelector.TIMEZONE_SERVER"), "server"));
			var tzInfo = new List<TimeZoneInfo>();

			foreach (var id in AppContext.Instance.GetSettings().TimeZonesIds)
			{
				// FindSystemTimeZoneById throws TimeZoneNotFoundException for an id the system
				// does not know.
				tzInfo.Add(TimeZoneInfo.FindSystemTimeZoneById(id));
			}

			tzInfo.Sort(delegate (TimeZoneInfo left, TimeZoneInfo right)
			{
				// Zones sort by base offset, and ties sort ordinally by display name. For example,
				// two +01:00 zones keep alphabetical order between them.
				int comp = Comparer<TimeSpan>.Default.Compare(left.BaseUtcOffset, right.BaseUtcOffset);

				if (comp != 0)
					return comp;

				return string.CompareOrdinal(left.DisplayName, right.DisplayName);
			});

			foreach (var info in tzInfo)
			{
				var id = Localization.Localizer.GetString("screen.TimeZoneSelector.ZoneId." + info.Id, new string[] { GetTimeZoneLabel(info) }, null);
				// When the localizer hands back the key itself, the text counts as missing and the
				// system display name is used.
				id = id == ("screen.TimeZoneSelector.ZoneId." + info.Id) ? info.DisplayName : id;
				items.Add(new Utils.ComboItem(id, info.Id));
			}

			items.Add(new Utils.ComboItem(Charting.Localization2.Translate("screen.TimeZoneSelector.Customize"), DateTimePanelForStatusBar.Others));
			return items;
		}

		public override Cursor GetCursor()
		{
			return Cursors.Hand;
		}

		private static string GetTimeZoneLabel(TimeZoneInfo info)
		{
			if (info == null)
				return string.Empty;

			// The UTC zone gets a fixed label rather than its display name.
			if (info.Id == "UTC")
				return " (UTC)";

			// Keeps the display name up to and including the first ')': "(UTC-05:00) Eastern Time"
			// becomes " (UTC-05:00)". With no ')', IndexOf gives -1, so the label is a single
			// space.
			return " " + info.DisplayName.Substring(0, info.DisplayName.IndexOf(')') + 1);
		}

		public override XmlElement PanelState
		{
			get
			{
				try
				{
					// The element is named after ToString and holds only visibility. Any exception
					// is logged, and null is returned.
					var content = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement(this.ToString());
					content.SetAttribute("Visible", this.Visible.ToString());
					return content;
				}
				catch (System.Exception e)
				{
					Utils.DebugPrint(e);
					return null;
				}
			}

			set
			{
				// A null state leaves visibility as it is; bool.Parse throws on text other than
				// true or false.
				if (value == null)
					return;

				XmlAttribute visibleAtt = (XmlAttribute)value.Attributes.GetNamedItem("Visible");

				if (visibleAtt != null)
				{
					Visible = bool.Parse(visibleAtt.Value);
				}



			}

		}

		private enum ZoneKind
		{
			LocalTime = 0,
			ServerTime = 1

		}
	}



	#region LockTradingPanelForStatusBar

	[System.Reflection.Obfuscation(ApplyToMembers = false, Exclude = true)]
	public partial class LockTradingPanelForStatusBar : NewStatusBarPanelBase
	{
		private Image _unlockTradingImage;
		private Image _lockTradingImage;
		private Image _lockTradingHoverImage;
		private Brush _normalTradingBrush;
		private Brush _hoverTradingBrush;
		private Brush _normalEnvironmentBrush;
		private Brush _hoverEnvironmentBrush;
		private Rectangle _imageRect;
		private string _themeLockTooltip;
		private string _themeNormalTooltip;
		/// <summary>
		/// Backs both TradingLockForStatusBarIsVisible and IsLocked.
		/// </summary>
		private bool _isTradingLocked;
		/// <summary>
		/// Holds the unlock dialog's result, with a null result read as false;
		/// AfterLastClientDetached reads it.
		/// </summary>
		private bool _ignoreDialogAutoDockPnlStatusChange;

		private bool TradingLockForStatusBarIsVisible
		{
			get { return _isTradingLocked; }
			set
			{
				_isTradingLocked = value;
				UpdateTooltip();
			}
		}

		public LockTradingPanelForStatusBar(StatusBar parent) : base(parent)
		{
			// State stays Disconnected until the first StateChanged event.
			_connectionState = BrokerResponses.ConnectionState.Disconnected;
			_width = 32;
			AppContext.Instance.GetConnections().StateChanged += LockTradingPanelForStatusBar_ConnectionOnConnectionDown;
			AppContext.Instance.GetConnections().DataChanged += LockTradingPanelForStatusBar_ConnectionOnConnectionApplied;
			LoadTooltip();
			UpdateTooltip();
			LoadIcons();
		}

		private void LockTradingPanelForStatusBar_ConnectionOnConnectionApplied(object sender, EventArgs e)
		{
			// DataChanged may come from another thread, so the work is marshalled with Invoke,
			// which waits for it to finish.
			if (UiHelper.MainInvokeControl != null && UiHelper.MainInvokeControl.InvokeRequired)
			{
				UiHelper.MainInvokeControl.Invoke(new Action(AfterLastClientDetached));
				return;
			}

			AfterLastClientDetached();
		}

		private void LockTradingPanelForStatusBar_ConnectionOnConnectionDown(object sender, EventArgs e)
		{
			Utils.TryToLockWhenDisabled(false);
			// Only the first connection's state is tracked.
			BrokerResponses.ClientConnection connetionState = AppContext.Instance.GetConnections().ConnectionStatesList[0];
			if (connetionState != null)
			{
				_connectionState = connetionState.StateValue();
			}
		}

		public override bool DrawPanel(Graphics gr, int leftBorder, bool shouldUpdateLocations)
		{
			var isHover = _parent.CurrentItemHovered == this;

			Image image;
			Brush brush;

			// With the override on, the unlock image is drawn over the trading brushes. Otherwise
			// the lock image, which alone has a hover variant, is drawn over the environment
			// brushes.
			if (Utils.IsOverrideActive)
			{
				image = _unlockTradingImage;
				brush = isHover ? _hoverTradingBrush : _normalTradingBrush;
			}
			else
			{
				image = isHover ? _lockTradingHoverImage : _lockTradingImage;
				brush = isHover ? _hoverEnvironmentBrush : _normalEnvironmentBrush;
			}

			// The background fill is skipped when no brush was resolved.
			if (brush != null)
			{
				gr.FillRectangle(brush, _panelRect);
			}

			// Centres the image in the 32 px slot, then shifts it one pixel right. Example:
			// leftBorder 500 and a 16 px image give 468 + 8 + 1 = 477.
			var imageX = (leftBorder - _width) + (_width - image.Width) / 2 + 1;
			_imageRect = new Rectangle(imageX, _panelRect.Y + (_panelRect.Height - image.Height) / 2, image.Width, image.Height);
			gr.DrawImageUnscaledAndClipped(image, _imageRect);

			return true;
		}

		public override void OnPanelClick(MouseEventArgs e)
		{
			if (Utils.IsActionsFromUIAllowed())
			{
				// The dialog is placed at the panel's screen rectangle.
				_ignoreDialogAutoDockPnlStatusChange = UnlockTradingScreenWPF.ShowDialogScreen(_parent.RectangleToScreen(_panelRect)) ?? false;
			}
			else
			{
				// When UI actions are not allowed, a notification is raised instead of the dialog.
				EventDispatcher.ConnectionNotification("ENVIROMENT_LOCKTRADING");
			}

			UpdateTooltip();
		}

		public override void LoadTooltip()
		{
			_themeLockTooltip = Charting.Localization2.Translate("NewStatusBar.TradingLockPanelForStatusBar.LockTooltip");
			_themeNormalTooltip = Charting.Localization2.Translate("NewStatusBar.TradingLockPanelForStatusBar.UnlockTooltip");
			UpdateTooltip();
		}

		public override Cursor GetCursor()
		{
			return Cursors.Hand;
		}

		public void LoadIcons()
		{
			var theme = ThemeManager.GetInstance().ActiveTheme;
			_unlockTradingImage = OrBlank(theme.GetBitmap("f_statusbar.terminal_unlock_default.png", false));
			_lockTradingImage = OrBlank(theme.GetBitmap("f_statusbar.terminal_lock_default.png", false));
			_lockTradingHoverImage = OrBlank(theme.GetBitmap("f_statusbar.terminal_lock_hover.png", false));
			var colors = theme.Colors;
			_normalTradingBrush = ChartStyles.BrushCache.GetBrush(colors.StatusBar_LockTrading_Button_BackgroundLockedDefaultColor);
			_hoverTradingBrush = ChartStyles.BrushCache.GetBrush(colors.StatusBar_LockTrading_Button_BackgroundLockedHoverColor);
			_normalEnvironmentBrush = ChartStyles.BrushCache.GetBrush(colors.StatusBar_LockTrading_Button_BackgroundUnlockedDefaultColor);
			_hoverEnvironmentBrush = ChartStyles.BrushCache.GetBrush(colors.StatusBar_LockTrading_Button_BackgroundUnlockedHoverColor);
		}

		private void UpdateTooltip()
		{
			_toolTip = Utils.IsOverrideActive
				? _themeNormalTooltip
				: _themeLockTooltip;
		}

		public override void AfterLastClientDetached()
		{
			base.AfterLastClientDetached();
			// Visible only when the localizer has no "newStatusBar.lockTradingPanel" key and the
			// session allows FUNCTION_TRADING.
			TradingLockForStatusBarIsVisible
				= !Localization.Localizer.HasKey("newStatusBar.lockTradingPanel")
				  && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING", null);
			// The lock attempt repeats only while trading is connected and the last dialog
			// returned true.
			if (_connectionState == BrokerResponses.ConnectionState.Trading && _ignoreDialogAutoDockPnlStatusChange)
			{
				Utils.TryToLockWhenDisabled(false);
			}
		}

		public override bool IsLocked
		{
			get { return _isTradingLocked; }
		}
	}

	#endregion LockTradingPanelForStatusBar

	#region EventLogPanelForStatusBar

	[System.Reflection.Obfuscation(ApplyToMembers = false, Exclude = true)]
	public class EventLogPanelForStatusBar : NewStatusBarPanelBase
	{
		private Image _normalImage;
		private Image _hoverImage;
		private Brush _hoverBrush;

		public EventLogPanelForStatusBar(StatusBar parent) : base(parent)
		{
			_width = 32;
			LoadTooltip();
			LoadImages();
		}

		/// <summary>The panel's images and brushes are taken from the new theme (the bar's theme change).</summary>
		public void ApplyTheme()
		{
			LoadImages();
		}

		public void LoadImages()
		{
			_normalImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap("f_statusbar.event_log.png", false);
			_hoverImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap("f_statusbar.event_log_hover.png", false);
			_hoverBrush = ChartStyles.BrushCache.GetBrush(ThemeManager.GetInstance().ActiveTheme.Colors.Button_Toolbar_BackgroundHoverColor);
		}

		public override void LoadTooltip()
		{
			_toolTip = Charting.Localization2.Translate("NewStatusBar.EventLogPanelForStatusBar.tooltip");
		}

		public override void AfterLastClientDetached()
		{
			base.AfterLastClientDetached();
			// Visibility is recomputed from the feature toggle each time this runs.
			Visible = !FeatureToggles.EventLogIsHidden();
		}

		public override void OnPanelClick(MouseEventArgs e = null)
		{
			// The toolbar is anchored at the panel's right edge, level with the top of the bar.
			EventsToolbarPanel.ShowAt(_parent.PointToScreen(new Point(_panelRect.Right, 0)), MainForm.CurrentForm);
		}

		public override bool DrawPanel(Graphics gr, int leftBorder, bool shouldUpdateLocation)
		{
			// The panel keeps its hover look while the toolbar is open.
			var isHover = _parent.CurrentItemHovered == this || EventsToolbarPanel.IsOpen;
			Image image = isHover
				? _hoverImage
				: _normalImage;

			// Nothing is drawn when the theme has no image for the current state.
			if (image != null)
			{
				if (isHover)
				{
					gr.FillRectangle(_hoverBrush, _panelRect);
				}

				gr.DrawImageUnscaledAndClipped(image, ThemeManager.GetImageRect(_panelRect, image.Size)); // (already the centred image-sized rectangle)
			}

			return true;
		}

		public override XmlElement PanelState
		{
			get
			{
				var content = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement(this.ToString());
				// The toolbar's saved properties become the only child; the setter reads them back
				// from that first child.
				content.AppendChild(EventsToolbarPanel.SavedProperties);
				return content;
			}

			set
			{
				// With no child nodes, the toolbar keeps its current saved properties.
				if (value.ChildNodes.Count > 0)
				{
					EventsToolbarPanel.SavedProperties = value.ChildNodes[0];
				}
			}
		}

		public override string ToString()
		{
			return "EventLogPanelForStatusBar";
		}
	}

	#endregion EventLogPanelForStatusBar
}
