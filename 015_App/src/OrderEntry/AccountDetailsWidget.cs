/*
 * Draws a compact account summary in a header bar: two account values the user picks, plus buttons
 * for live streams, alerts, trading ideas and a dropdown toolbar. The constructor subscribes to
 * main-form refresh and timer events, to the trading-ideas count and to alert creation and
 * removal. The account panel is created on the first data refresh, and from then on its table
 * supplies the widget's values and is the source of drag-and-drop. UpdateButtonPositions lays out
 * every rectangle from left to right and sets the control's width, and painting, hit testing and
 * popup placement all read those rectangles. The two shown rows are restored from SavedState keys
 * and can be replaced by dropping a table row onto the left or right half.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonLib.ExternalLinks;

namespace OrderEntry
{
	[ControlName("AccountDetailsWidget")]
	public partial class AccountDetailsWidget : UserControl, Localization.IThemeChangeAware, ILocalizable, Theming.IContentControl
	{
		/// <summary>
		/// Toolbar shown under the dropdown button; OnPaint reads its Visible state so the dropdown
		/// stays highlighted while the toolbar is open.
		/// </summary>
		public Grid.AccountToolStrip Toolbar { get; private set; }
		/// <summary>
		/// Repaints only on a real change. While true, OnPaint draws drop-target frames in place of
		/// the two values.
		/// </summary>
		private bool IsDragging {
			get { return isDragging; }
			set {
				if (isDragging != value)
				{
					isDragging = value;
					Invalidate();
				}
			}
		}
		/// <summary>
		/// The hovered region decides both the highlight in OnPaint and which popup OnClick opens.
		/// During a drag it is set to DragLeft or DragRight, which OnDragDrop reads to choose the
		/// row to replace.
		/// </summary>
		private HitArea HoveredArea {
			get { return hoveredArea; }
			set {
				if (hoveredArea != value)
				{
					hoveredArea = value;
					Invalidate();
				}
			}
		}
		public string Guid { get; private set; }
		/// <summary>
		/// A change forces a new layout, because the live-stream rectangle is 60 pixels wide when
		/// shown and empty when hidden, and that shifts every button to its right.
		/// </summary>
		private bool IsLiveStreamVisible {
			get { return liveStreamVisible; }
			set {
				var isEnabledChanged = liveStreamVisible != value;
				liveStreamVisible = value;
				if (isEnabledChanged) UpdateButtonPositions();
			}
		}
		/// <summary>
		/// The setter hides the button first and turns null into an empty list. It then prunes
		/// expired links, which shows the button again if any remain, and passes the remaining
		/// links to the live-streams screen.
		/// </summary>
		public List<LiveStreamExternalLink> LiveStreamLinks {
			get { return liveStreamLinks; }
			set { IsLiveStreamVisible = false; liveStreamLinks = value ?? new List<LiveStreamExternalLink>(); RemoveExpiredLiveStreams(); LiveStreams.LiveStreamsScreen.RefreshStreams(liveStreamLinks); }
		}
		/// <summary>
		/// Null until the first data refresh has created the account panel.
		/// </summary>
		public com.TalnoNor.Trading.cache.Account Account => accountPanel?.getAccount();
		public AccountDetailsWidget()
		{
			// These two brushes are created once, and ThemeChanged only swaps their colour.
			// GetValueBrush returns them and the drag preview reads their Color.
			upValueBrush = new SolidBrush(Color.Empty);
			downValueBrush = new SolidBrush(Color.Empty);
			dragPreview = new DragPreviewWindow();
			buttonSize = new Size(40, 31);
			// Strings start empty so that measuring and tooltip comparison have a value before
			// Localize fills them a few lines below.
			currentTooltip = string.Empty;
			dropdownTooltip = string.Empty;
			dropdownText = string.Empty;
			tradingIdeasTooltip = string.Empty;
			tradingIdeasText = string.Empty;
			alertsText = string.Empty;
			alertsTooltip = string.Empty;
			infoTooltip = string.Empty;
			liveStreamText = string.Empty;
			liveStreamTooltip = string.Empty;
			liveStreamLinks = new List<LiveStreamExternalLink>();

			Guid = Theming.IdGenerator.NewId();
			DoubleBuffered = true;
			AllowDrop = true;

			// The shared formats are cloned so that the ellipsis trimming set on the left and
			// right copies below leaves the shared instances unchanged.
			centerFormat = com.TalnoNor.Trading.util.Utils.CenterStringFormat.Clone() as StringFormat;
			centerNearFormat = com.TalnoNor.Trading.util.Utils.CenterNearStringFormat.Clone() as StringFormat;
			leftFormat = com.TalnoNor.Trading.util.Utils.LeftStringFormat.Clone() as StringFormat;
			rightFormat = com.TalnoNor.Trading.util.Utils.RightStringFormat.Clone() as StringFormat;

			leftFormat.Trimming = rightFormat.Trimming = StringTrimming.EllipsisCharacter;

			// The toolbar must exist before Localize, because Localize calls UpdateToolbarItems,
			// which returns early without one. ThemeChanged then loads the brushes and images that
			// OnPaint uses.
			InitializeComponent();
			CreateToolbar();
			Localize();
			ThemeChanged();

			// Dispose removes all of these subscriptions. The finalizer also removes the
			// trading-ideas and alert handlers.
			NetTrader.MainForm.Instance.RepopulateRequested += OnDataRefreshed;
			NetTrader.MainForm.Instance.BackgroundTimer6Elapsed += RecalculateTotals;
			NetTrader.MainForm.Instance.GuiTimerTick6Elapsed += OnGuiTimerTick;

			AppContext2.AppContext.CurrentUser().Session.DCache.TradingIdeas.ActiveCountChanged += OnTradingIdeasCountChanged;

			Configuration.ConfigurationHolder.Current2().AddAlertCreatedHandler(OnAlertAdded);
			Configuration.ConfigurationHolder.Current2().AddAlertRemovedHandler(OnAlertRemoved);
		}

		/// <summary>
		/// Makes the trading-ideas counter blink. While new ideas are flagged and the application
		/// is not restricted, each tick toggles the counter and repaints at once. Hovering the
		/// trading-ideas button clears the flag and leaves the counter shown.
		/// </summary>
		private void OnGuiTimerTick()
		{
			if (!hasNewTradingIdeas || AppState.ApplicationState.IsRestricted()) return;
			tradingIdeasCounterVisible = !tradingIdeasCounterVisible;
			Refresh();
		}

		~AccountDetailsWidget()
		{
			AppContext2.AppContext.CurrentUser().Session.DCache.TradingIdeas.ActiveCountChanged -= OnTradingIdeasCountChanged;

			Configuration.ConfigurationHolder.Current2().RemoveAlertCreatedHandler(OnAlertAdded);
			Configuration.ConfigurationHolder.Current2().RemoveAlertRemovedHandler(OnAlertRemoved);
		}

		/// <summary>
		/// A count higher than the last one flags new ideas, which starts the blink. A lower or
		/// equal count only stores the value and leaves an existing flag as it is. Example: going
		/// from 3 to 5 sets the flag; going from 5 to 4 just stores 4.
		/// </summary>
		private void OnTradingIdeasCountChanged(object sender, int count)
		{
			if (count > tradingIdeasCount) hasNewTradingIdeas = true;
			tradingIdeasCount = count;
		}

		private void OnAlertAdded(com.TalnoNor.Trading.Alerts.InstrumentAlert alert)
		{
			// Interlocked keeps the count consistent if alert callbacks arrive on different
			// threads. DrawCounter draws no badge while the count is zero or below.
			Interlocked.Increment(ref alertsCount);
			Invalidate();
		}

		private void OnAlertRemoved(com.TalnoNor.Trading.Alerts.InstrumentAlert alert)
		{
			Interlocked.Decrement(ref alertsCount);
			Invalidate();
		}

		/// <summary>
		/// The first refresh creates the panel, and later refreshes reinitialize and repopulate it.
		/// In both cases the active trading ideas are counted again, which can set the new-ideas
		/// flag.
		/// </summary>
		public void OnDataRefreshed(object sender, EventArgs e)
		{
			if (accountPanel == null)
			{
				CreatePanel();
			}
			else
			{
				accountPanel.ReInitialize();
				accountPanel.populate();
			}
			// Passes null as the sender because this is a direct recount, not an event from the
			// ideas cache.
			OnTradingIdeasCountChanged(null, AppContext2.AppContext.CurrentUser().Session.DCache.TradingIdeas.GetAll().Count(s => s.IsActive()));
		}

		public void RefreshState()
		{
			accountPanel?.ReInitialize();
			// The trading-ideas button shows only outside lite mode, when the panel setting is
			// Enabled and when access is not blocked. The alerts button shows when the alerts
			// screen key is not hidden.
			tradingIdeasVisible = !com.TalnoNor.Trading.util.Utils.IsLiteMode && PanelEnums.SettingsStore.GetPanelState("TRADING_IDEAS_PANEL_V2", null) == PanelState.Enabled && !Panels.TradingIdeasAccess.IsBlocked;
			alertsVisible = !Localization.Localizer.IsHidden("screen.Alerts");
			// Toolbar visibility is refreshed and the buttons are laid out again, so that the
			// control's width matches the buttons now visible.
			UpdateToolbarItems();
			UpdateButtonPositions();
		}

		/// <summary>
		/// Builds the account panel as a popup window and registers it with the open panels. The
		/// workspace loading flag stays raised while the panel is populated. Settings saving is
		/// held off until defaults have been written for a panel with no saved settings. Event
		/// handlers are attached last, so the first UpdateWidgetItems here is called directly and
		/// not through TablePopulated.
		/// </summary>
		private void CreatePanel()
		{
			RssManagement.WorkspaceRegistry.Current2.IsLoading = true;
			accountPanel = new Panels.AccountDetailsPanel(AppContext2.AppContext.CurrentUser(), AppContext2.AppContext.CurrentUser().GetSettings());
			NetTrader.MainFormBase.OpenPanels.Add(accountPanel);
			accountPanel.ShowInTaskbar = false;
			accountPanel.SuppressSettingsSave = true;
			accountPanel.SetPanelMode(null);
			accountPanel.populate();

			if (!accountPanel.HasSavedSettings)
			{
				accountPanel.SaveDeafaultSettings(true);
			}

			accountPanel.SuppressSettingsSave = false;
			UpdateWidgetItems();

			RssManagement.WorkspaceRegistry.Current2.IsLoading = false;
			accountPanel.TablePopulated += UpdateWidgetItems;
			accountPanel.Deactivate += OnPanelDeactivate;
			accountPanel.Table.DragStarted += OnTableDragStarted;
			accountPanel.Table.DragEnded += OnTableDragEnded;
			accountPanel.Table.CellPaint += OnTableCellPaint;
			accountPanel.Table.GiveFeedback += OnTableGiveFeedback;
		}

		/// <summary>
		/// Toolbar items are made from the panel descriptors. Each item keeps its RibbonItem in
		/// Tag, and UpdateToolbarItems relies on that.
		/// </summary>
		private void CreateToolbar()
		{
			Toolbar = new Grid.AccountToolStrip
			{
				Renderer = AppContext2.ButtonImages.Current2()
			};

			var buttonTags = GetPanelDescriptors();

			Toolbar.Items.AddRange(
				NetTrader.MainForm.CreateMenuItems(
					buttonTags,
					null
				).ToArray());

			Toolbar.VisibleChanged += OnToolbarVisibleChanged;
		}

		/// <summary>
		/// The separator divides the account panels from the two password entries. Every id is read
		/// through the indexer, so each one must be present in ItemsById.
		/// </summary>
		internal static List<AccountLookup.RibbonItem> GetPanelDescriptors()
		{
			return new List<AccountLookup.RibbonItem>
			{
				AccountLookup.RibbonItem.ItemsById["PANELS_ASSET_BALANCES_PANEL"],
				AccountLookup.RibbonItem.ItemsById["PANELS_TRADEPERFORMANCEPANEL"],
				AccountLookup.RibbonItem.ItemsById["PANELS_NEW_TRADEPERFORMANCEPANEL"],
				AccountLookup.RibbonItem.ItemsById["PANELS_NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL"],
				AccountLookup.RibbonItem.ItemsById["ACCOUNT_WITHDRAWAL"],
				AccountLookup.RibbonItem.ItemsById["ACCOUNT_TRANSFER"],
				AccountLookup.RibbonItem.ItemsById["PANELS_NEWREPORTSPANEL"],
				AccountLookup.RibbonItem.ItemsById["PANELS_NAMEACCOUNTOPERATIONPANEL"],
				new AccountLookup.SeparatorItem(),
				AccountLookup.RibbonItem.ItemsById["ENVIROMENT_TRADING_PASSWORD"],
				AccountLookup.RibbonItem.ItemsById["ENVIROMENT_PASSWORD"]
			};
		}

		/// <summary>
		/// Refreshes visibility and text of every item that is not a separator and remembers the
		/// last separator. Only the two password entries count toward hasVisibleItems, so that
		/// separator is hidden unless at least one of them is permitted and enabled. Every item
		/// that is not a separator must carry a RibbonItem Tag, because menuItem is used without a
		/// null check.
		/// </summary>
		private void UpdateToolbarItems()
		{
			if (Toolbar == null) return;
			var hasVisibleItems = false;

			ToolStripItem lastSepartor = null;

			for (int i = 0; i < Toolbar.Items.Count; i++)
			{
				if (Toolbar.Items[i] is ToolStripSeparator)
				{
					lastSepartor = Toolbar.Items[i];
				}
				else
				{
					AccountLookup.GroupedMenuStrip.UpdateItemVisibility(Toolbar.Items[i]);
					AccountLookup.GroupedMenuStrip.LocalizeItem(Toolbar.Items[i]);

					var menuItem = Toolbar.Items[i].Tag as AccountLookup.RibbonItem;

					if (menuItem.Id == "ENVIROMENT_TRADING_PASSWORD" || menuItem.Id == "ENVIROMENT_PASSWORD")
					{
						hasVisibleItems |= !Localization.Localizer.IsHidden(menuItem.PermissionKey) && menuItem.IsEnabled;
					}
				}
			}

			if (lastSepartor != null)
			{
				lastSepartor.Visible = hasVisibleItems;
			}
		}

		/// <summary>
		/// Finds the two shown rows in the panel from the restored or dropped keys, using keys "2"
		/// and "5" when none is set. A key with no match gives a WidgetRow with null keys, whose
		/// description and tooltip stay empty. Any exception is logged and the previous rows are
		/// kept.
		/// </summary>
		private void UpdateWidgetItems()
		{
			if (accountPanel == null) return;

			try
			{
				var leftSetting = string.IsNullOrEmpty(leftRowKey) ? "2" : leftRowKey;
				var rightSetting = string.IsNullOrEmpty(rightRowKey) ? "5" : rightRowKey;

				var widgetRows = accountPanel.FindPairItems(leftSetting, rightSetting);
				var leftWidgetRow = widgetRows.Item1;
				var rightWidgetRow = widgetRows.Item2;

				leftRow = new WidgetRow(leftWidgetRow?.DescriptionKey, leftWidgetRow?.ValueId, leftWidgetRow?.TooltipKey);
				rightRow = new WidgetRow(rightWidgetRow?.DescriptionKey, rightWidgetRow?.ValueId, rightWidgetRow?.TooltipKey);

				UpdateButtonPositions();
				Invalidate();
			}
			catch (Exception e)
			{
				com.TalnoNor.Trading.util.Utils.LogError(e, "AccountDetailsWidget::UpdateWidgetItems");
			}
		}

		/// <summary>
		/// Does nothing while hidden. Expired streams are pruned on every call. The stream list is
		/// sent again once the counter passes 900, which is every 901 calls after a reset, because
		/// the reset to 0 is followed by the increment to 1. The panel's items are updated only
		/// while its popup is shown.
		/// </summary>
		public void UpdateTick()
		{
			if (!Visible) return;

			RemoveExpiredLiveStreams();

			if (tickCount > 900)
			{
				tickCount = 0;
				LiveStreams.LiveStreamsScreen.RefreshStreams(LiveStreamLinks);
			}

			tickCount++;

			Refresh();

			if (accountPanel != null && accountPanel.Visible)
			{
				accountPanel.UpdateItemsAsync();
			}
		}

		/// <summary>
		/// Expiration times are compared with the server's UTC time converted to the user's time
		/// zone. The button is hidden when every link has expired and shown when at least one
		/// remains. Each call with a non-empty list also toggles liveStreamBlink, while an empty
		/// list only hides the button.
		/// </summary>
		private void RemoveExpiredLiveStreams()
		{
			var count = LiveStreamLinks.Count;
			if (count > 0)
			{
				var currentTime = TimeZoneInfo.ConvertTimeFromUtc(com.TalnoNor.Trading.util.Utils.GetServerUtcTime(),
					AppContext2.AppContext.CurrentUser().GetSettings().GetTimeZone());

				if (LiveStreamLinks.RemoveAll(liveStream => liveStream.Expiration < currentTime) == count)
				{
					IsLiveStreamVisible = false;
					UpdateButtonPositions();
				}
				else
				{
					IsLiveStreamVisible = true;
				}
				liveStreamBlink = !liveStreamBlink;
			}
			else IsLiveStreamVisible = false;
		}

		/// <summary>
		/// Driven by a background timer; totals are recomputed only while the panel popup is shown.
		/// </summary>
		private void RecalculateTotals()
		{
			if (accountPanel != null && accountPanel.Visible)
			{
				accountPanel.RecalculateTotal();
			}
		}

		/// <summary>
		/// Lays out from left to right: live stream, alerts, trading ideas, the two account values,
		/// then the dropdown. A hidden button gets an empty size, so the next one starts where the
		/// hidden one would have. Without a panel it returns early and leaves the rectangles and
		/// the width unchanged.
		/// </summary>
		private void UpdateButtonPositions()
		{
			if (accountPanel == null) return;

			using (var gr = CreateGraphics())
			{
				//liveStreamButton
				liveStreamRect.Location = new Point(Padding.Left, 0);
				// The live-stream button has a fixed width of 60 pixels; the alerts and
				// trading-ideas buttons below are their measured text width plus 10 pixels, and
				// all three take the full client height.
				liveStreamRect.Size = IsLiveStreamVisible ? new Size(60, ClientRectangle.Height) : Size.Empty;

				//aggregatedAlertsButton
				alertsRect.Location = new Point(liveStreamRect.Right, 0);
				alertsRect.Size = alertsVisible ? new Size(gr.MeasureString(alertsText, Font).ToSize().Width + 10, ClientRectangle.Height) : Size.Empty;

				//tradingIdeasButton
				tradingIdeasRect.Location = new Point(alertsRect.Right, 0);
				tradingIdeasRect.Size = tradingIdeasVisible ? new Size(gr.MeasureString(tradingIdeasText, Font).ToSize().Width + 10, ClientRectangle.Height) : Size.Empty;

				var maxWidthLeft = 0f;
				var maxWidthRight = 0f;

				//infoIcon
				infoIconRect = new Rectangle(tradingIdeasRect.Right + 8, Padding.Top + 3, 17, 17);

				if (leftRow != null)
				{
					// The width is the wider of the description and the formatted value, each plus
					// 10 pixels, plus the icon's 17 pixels, capped at 168. Example: a 90-pixel
					// description and a 110-pixel value give 120 + 17 = 137; a 200-pixel value
					// gives 227, which is capped to 168.
					maxWidthLeft = Math.Max
					(
						gr.MeasureString(leftRow.Description, Font).Width + 10,
						gr.MeasureString(accountPanel.GetFormattedValue(leftRow.ValueId, null, null), Font).Width + 10
					) + infoIconRect.Width;

					leftItemRect = new Rectangle(
						tradingIdeasRect.Right,
						Padding.Top,
						Math.Min((int)maxWidthLeft, 168),
						Height - Padding.Top - Padding.Bottom);
				}

				// The right item has no icon allowance and starts 10 pixels after the left item.
				// The same 168-pixel cap applies.
				if (rightRow != null)
				{
					maxWidthRight = Math.Max
					(
						gr.MeasureString(rightRow.Description, Font).Width + 10,
						gr.MeasureString(accountPanel.GetFormattedValue(rightRow.ValueId, null, null), Font).Width + 10
					);

					rightItemRect = new Rectangle(
						leftItemRect.Right + 10,
						Padding.Top,
						Math.Min((int)maxWidthRight, 168),
						Height - Padding.Top - Padding.Bottom);
				}

				// The shaded account background covers both items and the 10-pixel gap. A row that
				// is null leaves its rectangle as it was, which starts out empty.
				accountItemsRect = new Rectangle(
					tradingIdeasRect.Right,
					0,
					leftItemRect.Width + rightItemRect.Width + 10,
					ClientRectangle.Height);

				dropdownRect.Location = new Point(accountItemsRect.Right, 0);
				dropdownRect.Size = new Size(gr.MeasureString(dropdownText, Font).ToSize().Width + 10, ClientRectangle.Height);
			}

			// The width adds up every part. The info icon adds nothing because it lies inside the
			// left item.
			Width = leftItemRect.Width + rightItemRect.Width + 10 + dropdownRect.Width + tradingIdeasRect.Width + alertsRect.Width + liveStreamRect.Width;
		}

		/// <summary>
		/// Hides the popup on deactivation only when the pointer is over no widget area. When it is
		/// over one, the click is left to OnClick, which hides a shown panel.
		/// </summary>
		private void OnPanelDeactivate(object sender, EventArgs e)
		{
			if (HoveredArea == HitArea.None)
			{
				accountPanel.Visible = false;
				UpdateButtonPositions();
				Invalidate();
			}
		}

		private void OnToolbarVisibleChanged(object sender, EventArgs e) => Invalidate();

		/// <summary>
		/// In the panel's table, highlights the descriptions of the rows the widget is showing and
		/// colours non-zero numeric values by sign. Null, zero and non-numeric values keep the
		/// default painting.
		/// </summary>
		private void OnTableCellPaint(System.Drawing.Graphics gr, QuickTables.CellPaintEventArgs ev)
		{
			switch (ev.Column)
			{
				case QuickTables.CellColumnKind.Description:
					var itemId = ev.Row?.ItemId;
					// Because && binds tighter than ||, this breaks out when the id is empty or
					// matches neither shown row.
					if (string.IsNullOrEmpty(itemId) || !itemId.Equals(leftRow?.ValueId) && !itemId.Equals(rightRow?.ValueId)) break;

					gr.DrawString(ev.Cell.Text, ev.Font, highlightBrush, ev.Bounds, ev.Format);
					ev.Handled = true;
					break;

				case QuickTables.CellColumnKind.Value:
					var value = accountPanel.GetRawValue(ev.Row.ItemId);
					double amount;
					if (value != null && double.TryParse(value.ToString(), out amount) && amount != 0)
					{
						gr.DrawString(ev.Cell.Text, ev.Font, amount > 0 ? tableUpBrush : tableDownBrush, ev.Bounds, ev.Format);
						ev.Handled = true;
					}
					break;
			}
		}

		/// <summary>
		/// The state to draw starts as the hovered area. A shown panel replaces it with ImageLeft.
		/// An open toolbar, alerts popup or trading-ideas popup then takes over, in that order of
		/// priority, so a button stays highlighted while its popup is open even after the pointer
		/// leaves.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			var accountBackground = backgroundBrush;			//background for account details area
			var dropdownImage = accountImage as Image;			//image for dropdown button
			Brush dropdownBackground = null;					//background for dropdown button
			var dropdownForeground = buttonTextBrush;			//foreground for dropdown button
			var tradingIdeasImage = tradingIdeasDefaultImage as Image;	//image for trading ideas button
			Brush tradingIdeasBackground = null;				//background for trading ideas button
			var tradingIdeasForeground = buttonTextBrush;		//foreground for trading ideas button
			var alertsImage = alertsDefaultImage as Image;		//alerts image
			Brush alertsBackground = null;						//alerts background
			var alertsForeground = buttonTextBrush;				//alerts foreground
			// The live-stream image shows the active variant whenever the live-streams screen
			// reports a live stream, whatever the hover state.
			var liveStreamImage = LiveStreams.LiveStreamsScreen.HasLiveStream() ? liveStreamActiveImage : liveStreamDefaultImage;
			Brush liveStreamBackground = null;					//live stream background
			var liveStreamForeground = buttonTextBrush;			//live stream foreground
			var imageVisible = true;                        //info icon visibility

			var buttonStateToDraw = hoveredArea; //Button state to render

			if (accountPanel != null && accountPanel.Visible) buttonStateToDraw = HitArea.ImageLeft;

			if (Toolbar.Visible)
			{
				buttonStateToDraw = HitArea.Dropdown;
			}
			else if (AlertUi.AlertsPopup.IsOpen)
			{
				buttonStateToDraw = HitArea.Alerts;
			}
			else if (Panels.TradingIdeasPopup.IsOpen)
			{
				buttonStateToDraw = HitArea.TradingIdeas;
			}

			// Each state swaps in the hover image and active brushes for its button. The info icon
			// is hidden for the trading-ideas, alerts, live-stream and None states and shown for
			// the rest, including the drag states.
			switch (buttonStateToDraw)
			{
				case HitArea.Dropdown:
					dropdownImage = accountHoverImage;
					accountBackground = selectionBrush;
					dropdownBackground = activeBackgroundBrush;
					dropdownForeground = activeTextBrush;
					break;

				case HitArea.ImageLeft:
				case HitArea.ImageRight:
				case HitArea.Info:
					dropdownBackground = accountBackground = selectionBrush; //for right/left image and info tooltip
					break;

				case HitArea.TradingIdeas:
					tradingIdeasImage = tradingIdeasHoverImage;
					tradingIdeasBackground = activeBackgroundBrush;
					tradingIdeasForeground = activeTextBrush;
					imageVisible = false;
					break;

				case HitArea.Alerts:
					alertsImage = alertsHoverImage;
					alertsBackground = activeBackgroundBrush;
					alertsForeground = activeTextBrush;
					imageVisible = false;
					break;

				case HitArea.LiveStreamButton:
					liveStreamBackground = activeBackgroundBrush;
					liveStreamForeground = activeTextBrush;
					imageVisible = false;
					break;

				case HitArea.None:
					imageVisible = false;
					break;
			}

			if (accountBackground != null)
			{
				e.Graphics.FillRectangle(accountBackground, accountItemsRect);
			}

			//Aggregated item
			DrawButton(e.Graphics, dropdownImage, dropdownBackground, dropdownForeground, dropdownText, dropdownRect);

			//Trading ideas button
			if (tradingIdeasVisible)
			{
				DrawButton(e.Graphics, tradingIdeasImage, tradingIdeasBackground, tradingIdeasForeground, tradingIdeasText, tradingIdeasRect);

				// The counter is drawn only in the visible phase of the blink toggled by
				// OnGuiTimerTick.
				if (!AppState.ApplicationState.IsRestricted() && tradingIdeasCounterVisible)
				{
					DrawCounter(e.Graphics, tradingIdeasCount, tradingIdeasRect, ideasCounterBackBrush, ideasCounterForeBrush);
				}
			}

			//Alerts button
			if (alertsVisible)
			{
				DrawButton(e.Graphics, alertsImage, alertsBackground, alertsForeground, alertsText, alertsRect);
				DrawCounter(e.Graphics, alertsCount, alertsRect, alertsCounterBackBrush, alertsCounterForeBrush);
			}

			//Live stream
			if (IsLiveStreamVisible)
			{
				DrawButton(e.Graphics, liveStreamImage, liveStreamBackground, liveStreamForeground, liveStreamText, liveStreamRect);
			}

			// The separator is drawn 5 pixels past the left item, in the middle of the 10-pixel
			// gap, and only when both rows exist.
			if (separatorImage != null && leftRow != null && rightRow != null)
			{
				e.Graphics.DrawImage(separatorImage, leftItemRect.Right + 5, 0);
			}

			//Account Details
			if (isDragging)
			{
				DrawAccountItemBorders(e.Graphics, true);
				DrawAccountItemBorders(e.Graphics, false);
			}
			else
			{
				if (leftRow != null) DrawAccountItem(e.Graphics, leftRow, true);
				if (rightRow != null) DrawAccountItem(e.Graphics, rightRow, false);
			}

			//Info Icon
			if (imageVisible)
			{
				// infoHovered is set in OnMouseMove, so the icon switches to its hover image as
				// soon as the pointer enters it.
				var image = infoHovered ? infoHoverIcon : infoIcon;
				if (image != null)
				{
					e.Graphics.DrawImageUnscaledAndClipped(image, infoIconRect);
				}
			}
		}

		/// <summary>
		/// Marshals the call to the UI thread when it comes from another thread. The panel must
		/// already exist.
		/// </summary>
		public void RefreshDropdown()
		{
			if (InvokeRequired)
			{
				Invoke(new Action(() => accountPanel.ShowPopup()));
			}
			else
				accountPanel.ShowPopup();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			HoveredArea = HitArea.None;
			Invalidate();
		}

		/// <summary>
		/// Hit testing runs in order of priority: info icon, dropdown, live stream, alerts, trading
		/// ideas, then the left and right items. The icon lies inside the left item, so it has to
		/// be tested first. A tooltip is shown only when its text differs from the last one, so
		/// moving within one area does not show it again.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			infoHovered = infoIconRect.Contains(e.Location);

			string panelState;
			Rectangle panelStateRectangle;

			if (infoHovered)
			{
				HoveredArea = HitArea.Info;
				panelState = infoTooltip;
				panelStateRectangle = infoIconRect;
			}
			else if (dropdownRect.Contains(e.Location))
			{
				HoveredArea = HitArea.Dropdown;
				panelState = dropdownTooltip;
				panelStateRectangle = dropdownRect;
			}
			else if (IsLiveStreamVisible && liveStreamRect.Contains(e.Location))
			{
				HoveredArea = HitArea.LiveStreamButton;
				panelState = liveStreamTooltip;
				panelStateRectangle = liveStreamRect;
			}
			else if (alertsVisible && alertsRect.Contains(e.Location))
			{
				HoveredArea = HitArea.Alerts;
				panelState = alertsTooltip;
				panelStateRectangle = alertsRect;
			}
			else if (tradingIdeasVisible && tradingIdeasRect.Contains(e.Location))
			{
				HoveredArea = HitArea.TradingIdeas;
				panelState = tradingIdeasTooltip;
				panelStateRectangle = tradingIdeasRect;

				// Hovering the trading-ideas button acknowledges new ideas, which stops the blink
				// and leaves the counter shown.
				hasNewTradingIdeas = false;
				tradingIdeasCounterVisible = true;
			}
			else if (leftItemRect.Contains(e.Location))
			{
				HoveredArea = HitArea.ImageLeft;
				// leftItemRect only gets a size once leftRow is set, so leftRow is not null here;
				// the same holds for the right side.
				panelState = leftRow.Tooltip;
				panelStateRectangle = leftItemRect;
			}
			else if (rightItemRect.Contains(e.Location))
			{
				HoveredArea = HitArea.ImageRight;
				panelState = rightRow.Tooltip;
				panelStateRectangle = rightItemRect;
			}
			else
			{
				HoveredArea = HitArea.None;
				panelState = string.Empty;
				panelStateRectangle = Rectangle.Empty;
			}

			lastMouseLocation = e.Location;

			if (currentTooltip != panelState)
			{
				currentTooltip = panelState;
				AppSettings.ToolTipHelper.ToolTipService().ShowToolTip
				(
					this,
					currentTooltip,
					AppSettings.TooltipDirection2.Bottom,
					RectangleToScreen(panelStateRectangle),
					true,
					false
				);
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			UpdateButtonPositions();
		}

		/// <summary>
		/// A click while the panel is shown only hides it. Otherwise it opens the popup for the
		/// hovered area.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (accountPanel != null && accountPanel.Visible) accountPanel.Visible = false;
			else ShowAreaPopup(hoveredArea);
		}

		/// <summary>
		/// Each popup is anchored just below its button in screen coordinates. The account panel is
		/// aligned with the account area and set to 336 pixels wide before it is shown. Other
		/// states, such as the drag states and None, open nothing.
		/// </summary>
		internal void ShowAreaPopup(HitArea state)
		{
			switch (state)
			{
				case HitArea.ImageLeft:
				case HitArea.ImageRight:
				case HitArea.Info:
					var position = PointToScreen(new Point(accountItemsRect.X, Location.Y + Height));
					accountPanel.Location = position;
					accountPanel.Width = 336;
					accountPanel.ShowPopup();
					break;

				case HitArea.Dropdown:
					Toolbar.Show(this, new Point(dropdownRect.X, dropdownRect.Bottom));
					break;

				case HitArea.TradingIdeas:
					Panels.TradingIdeasPopup.ShowAt(PointToScreen(new Point(tradingIdeasRect.Left, tradingIdeasRect.Bottom)), FindForm());
					break;

				case HitArea.Alerts:
					AlertUi.AlertsPopup.ShowAt(PointToScreen(new Point(alertsRect.Left, alertsRect.Bottom)), FindForm());
					break;

				case HitArea.LiveStreamButton:
					LiveStreams.LiveStreamsScreen.ShowAt(
						PointToScreen(new Point(liveStreamRect.Left, liveStreamRect.Bottom)),
						FindForm());
					break;
			}
		}

		/// <summary>
		/// Hides the panel without calling the base handler.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			if (accountPanel != null) accountPanel.Visible = false;
		}

		/// <summary>
		/// Splits the item rectangle into halves, with the description on top and the formatted
		/// value below, coloured by sign. The left item is left-aligned and the right item
		/// right-aligned, and both trim with an ellipsis.
		/// </summary>
		private void DrawAccountItem(Graphics gr, WidgetRow item, bool isLeft)
		{
			if (accountPanel == null) return;

			var upparRect = isLeft
				? new Rectangle(leftItemRect.X, leftItemRect.Y, leftItemRect.Width, leftItemRect.Height / 2)
				: new Rectangle(rightItemRect.X, rightItemRect.Y, rightItemRect.Width, rightItemRect.Height / 2);

			gr.DrawString(item.Description, this.Font, textBrush, upparRect, isLeft ? leftFormat : rightFormat);

			var lowerRect = isLeft
				? new Rectangle(leftItemRect.X, leftItemRect.Y + leftItemRect.Height / 2, leftItemRect.Width, leftItemRect.Height / 2)
				: new Rectangle(rightItemRect.X, rightItemRect.Y + rightItemRect.Height / 2, rightItemRect.Width, rightItemRect.Height / 2);

			gr.DrawString(accountPanel.GetFormattedValue(item.ValueId, null, null), this.Font, GetValueBrush(item.ValueId), lowerRect, isLeft ? leftFormat : rightFormat);
		}

		/// <summary>
		/// The half under the drag pointer gets the active pen and the hover image. Sizes shrink by
		/// the pen width so that the frame stays inside its area, and the left frame reaches 5
		/// pixels into the gap.
		/// </summary>
		private void DrawAccountItemBorders(Graphics gr, bool isLeft)
		{
			var isHover = isLeft ? hoveredArea == HitArea.DragLeft : hoveredArea == HitArea.DragRight;
			var borderPenToUse = isHover ? activeBorderPen : borderPen;
			var image = isHover ? dragDropHoverImage : dragDropImage;

			//rectangle where paddingImage appears
			var gapRect = isLeft
				? new Rectangle(
					leftItemRect.X,
					0,
					leftItemRect.Width + 5 - (int)borderPenToUse.Width,
					ClientRectangle.Height - (int)borderPenToUse.Width)
				: new Rectangle(
				  leftItemRect.Right + 5 + 1, //add additional 1px for 3D border
				  0,
				  rightItemRect.Width - (int)borderPenToUse.Width,
				  ClientRectangle.Height - (int)borderPenToUse.Width);

			gr.DrawRectangle(borderPenToUse, gapRect);
			gr.DrawImage(image, AppContext2.ThemeManager.CenterInRectangle(gapRect, image.Size));
		}

		/// <summary>
		/// A value that parses as a non-zero number picks the up or down brush by its sign.
		/// Anything else, including zero, an empty id or an unparsable value, uses the plain text
		/// brush. Example: "-12.5" gives the down brush.
		/// </summary>
		private SolidBrush GetValueBrush(string valueId)
		{
			var brush = textBrush;

			if (!string.IsNullOrEmpty(valueId))
			{
				var value = accountPanel.GetRawValue(valueId);
				double amount;
				if (value != null && double.TryParse(value.ToString(), out amount) && amount != 0)
				{
					brush = amount > 0 ? upValueBrush : downValueBrush;
				}
			}

			return brush;
		}

		/// <summary>
		/// Text fills a 15-pixel band whose top is 24 pixels above the button's bottom. The image
		/// is centred horizontally and placed right above that band. Example: a 60-pixel-high
		/// button puts the text at y 36 to 51, so a 16-pixel image starts at y 20.
		/// </summary>
		private void DrawButton(Graphics gr, Image image, Brush background, Brush foreground, string text, Rectangle buttonRect)
		{
			var textRect = new Rectangle(buttonRect.X, buttonRect.Bottom - 24, buttonRect.Width, 15);

			//Draw background
			if (background != null)
			{
				gr.FillRectangle(background, buttonRect);
			}

			//Draw image
			if (image != null)
			{
				var imageRect = AppContext2.ThemeManager.CenterImageRectangle(buttonRect, image.Size);
				imageRect.Y = textRect.Y - image.Height;
				gr.DrawImageUnscaledAndClipped(image, imageRect);
			}

			//Draw text
			if (!string.IsNullOrEmpty(text))
			{
				gr.DrawString(text, this.Font, foreground, textRect, centerFormat);
			}
		}

		/// <summary>
		/// Draws a badge above and to the right of the button's centre, and nothing for counts of
		/// zero or below. Counts over 99 show "99+" in a 16-pixel ellipse and smaller counts use 12
		/// pixels. Single digits use the 9-pixel font and longer counts the 7-pixel font.
		/// </summary>
		private void DrawCounter(Graphics gr, int counter, Rectangle buttonRect, Brush backgroundBrush, Brush foregroundBrush)
		{
			if (counter > 0)
			{
				gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

				var ellipseWidth = counter < 10 ? 12 : (counter > 99) ? 16 : 12;
				var ellipseHeight = 12;

				var x = buttonRect.X + buttonRect.Width / 2 + 4;
				// The vertical offset uses ellipseWidth, so the wider badge sits 4 pixels higher.
				// Example: on a 60-pixel button at y 0, a count of 5 gives y = 30 - 4 - 12 = 14,
				// and a count of 150 gives 10.
				var y = buttonRect.Y + buttonRect.Height / 2 - 4 - ellipseWidth;

				var counterLength = counter.ToString().Length;
				// Counts are measured in digits of the number, not of the drawn text: one digit
				// moves the text 1 pixel right and 2 pixels higher than two digits, and three or
				// more digits, such as 150 or 1000, move the whole badge 1 pixel left and 3 pixels
				// down.
				var textPaddingX = counterLength < 2 ? 1 : 0;
				var textPaddingY = counterLength < 2 ? -1 : 1;
				var borderPaddingY = counterLength > 2 ? 1 : 0;

				var ellipseRect = new Rectangle(x - borderPaddingY, y + 3 * borderPaddingY, ellipseWidth, ellipseHeight);
				var textRect = new Rectangle(x + textPaddingX - borderPaddingY, y + textPaddingY + 3 * borderPaddingY, ellipseWidth, ellipseHeight);

				gr.FillEllipse(backgroundBrush, ellipseRect);

				var text = counter > 99 ? "99+" : counter.ToString();
				var counterfont = counter < 10 ? AppContext2.ThemeManager.Current2().ThemePalette.Font_9px_bold : AppContext2.ThemeManager.Current2().ThemePalette.Font_7px_bold;

				gr.DrawString(text, counterfont, foregroundBrush, textRect, centerFormat);
			}
		}

		/// <summary>
		/// Over the dropdown it marks Dropdown and stops; elsewhere only the x position picks the
		/// target half. Example: with the left item ending at x 150, any x of 155 or more gives
		/// DragRight.
		/// </summary>
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			var cursor = PointToClient(new Point(drgevent.X, drgevent.Y));

			if (dropdownRect.Contains(cursor))
			{
				HoveredArea = HitArea.Dropdown;
				return;
			}

			//Hover for dragging item for right side when cursor more than distance between left and right product is 5
			HoveredArea = cursor.X >= leftItemRect.Right + 5 ? HitArea.DragRight : HitArea.DragLeft;
		}

		/// <summary>
		/// Accepts the drag as a copy only when the data holds an object array that contains an
		/// AccountDetailsRow. Otherwise the effect None blocks the drop.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			var dragCandidate = GetDragItem(drgevent);
			drgevent.Effect = dragCandidate == null ? DragDropEffects.None : DragDropEffects.Copy;
		}

		protected override void OnDragLeave(EventArgs e) => HoveredArea = HitArea.None;

		/// <summary>
		/// Replaces the row under the pointer and records its description key, which SavedState
		/// writes and UpdateWidgetItems uses to look the row up. Only DragLeft and DragRight change
		/// a row; any other area just lays out and repaints. OnDragEnter has already refused data
		/// with no row.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			var dragItem = GetDragItem(drgevent);

			switch (hoveredArea)
			{
				case HitArea.DragLeft:
					leftRow = new WidgetRow(dragItem.DescriptionKey, dragItem.ValueId, dragItem.TooltipKey);
					leftRowKey = dragItem.DescriptionKey;
					break;

				case HitArea.DragRight:
					rightRow = new WidgetRow(dragItem.DescriptionKey, dragItem.ValueId, dragItem.TooltipKey);
					rightRowKey = dragItem.DescriptionKey;
					break;
			}

			UpdateButtonPositions();
			Invalidate();
		}

		/// <summary>
		/// Returns the first AccountDetailsRow in the dropped object array, or null when that
		/// format is absent or no element matches.
		/// </summary>
		private App.Assets.AccountDetailsRow GetDragItem(DragEventArgs drgevent)
		{
			object[] droppedItems = null;

			if (drgevent.Data.GetDataPresent(typeof(object[])))
			{
				droppedItems = (object[])drgevent.Data.GetData(typeof(object[]));
				if (droppedItems != null)
				{
					for (int i = 0; i < droppedItems.Count(); i++)
					{
						if (droppedItems[i] is App.Assets.AccountDetailsRow)
						{
							return droppedItems[i] as App.Assets.AccountDetailsRow;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// A drag from the table switches the widget to frame mode and shows a preview of the first
		/// selected row, 5 pixels below and right of the cursor. GiveFeedback keeps the preview
		/// with the cursor until DragEnded hides it.
		/// </summary>
		private void OnTableDragStarted(object sender, EventArgs e)
		{
			IsDragging = true;
			var widgetRow = accountPanel.Table.SelectedItems.OfType<App.Assets.AccountDetailsRow>().FirstOrDefault();
			if (widgetRow != null)
			{
				var mousePosition = Cursor.Position;
				dragPreview.Left = mousePosition.X + 5;
				dragPreview.Top = mousePosition.Y + 5;

				dragPreview.SetContent(
					Localization.Localizer.GetString(widgetRow.DescriptionKey),
					accountPanel.GetFormattedValue(widgetRow.ItemId, null, null),
					GetValueBrush(widgetRow.ValueId).Color);

				dragPreview.Show();
			}
		}

		private void OnTableDragEnded(object sender, EventArgs e)
		{
			IsDragging = false;
			dragPreview.Hide();
		}

		private void OnTableGiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			var mousePosition = Cursor.Position;
			dragPreview.Left = mousePosition.X + 5;
			dragPreview.Top = mousePosition.Y + 5;
		}

		public System.Xml.XmlElement SavedState
		{
			get
			{
				var element = Localization.XmlDocumentFactory.Document.CreateElement("AccoutDetailsWidget");
				// Writes the same description keys that a drop stores; a row not built yet writes
				// the key last restored for it. The account id is written only when the panel has
				// an account.
				element.SetAttribute("leftWidgetRowKey", leftRow != null ? leftRow.DescriptionKey : leftRowKey);
				element.SetAttribute("rightWidgetRowKey", rightRow != null ? rightRow.DescriptionKey : rightRowKey);
				if (Account != null)
					element.SetAttribute("account", Account.AccountId);
				return element;
			}
			// Restores only the keys; the rows are found from them on the next UpdateWidgetItems.
			// A missing key attribute throws inside the try and is ignored, so keys not yet read
			// keep their earlier values. The account attribute is optional and is passed to the
			// panel as its pending account.
			set
			{
				try
				{
					if (value == null) return;
					this.leftRowKey = value.Attributes.GetNamedItem("leftWidgetRowKey").Value;
					this.rightRowKey = value.Attributes.GetNamedItem("rightWidgetRowKey").Value;
					var account = value.Attributes.GetNamedItem("account")?.Value;
					if (!string.IsNullOrEmpty(account))
						Panels.AccountDetailsPanel.PendingAccountKey = account;
				}
				catch { }
			}
		}

		/// <summary>
		/// Reads every font, brush, pen and image from the current theme palette. The up and down
		/// brushes keep their instances and only change colour. The change is then passed on to the
		/// drag preview and the panel.
		/// </summary>
		public void ThemeChanged()
		{
			Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_bold;

			textBrush = AppContext2.ThemeManager.Current2().ThemePalette.TextBox_ForeGround_ColorBrush;
			ideasCounterForeBrush = AppContext2.ThemeManager.Current2().ThemePalette.TradingIdeas_ForeGround_CounterBrush;

			backgroundBrush = AppContext2.ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColorBrush;
			selectionBrush = AppContext2.ThemeManager.Current2().ThemePalette.TableSelectionBackColorBrush;
			activeBackgroundBrush = AppContext2.ThemeManager.Current2().ThemePalette.HeaderStatusPanel_BackgroundBrush;
			buttonTextBrush = AppContext2.ThemeManager.Current2().ThemePalette.ToolStripItemImageAndTextForeColorBrush;
			activeTextBrush = AppContext2.ThemeManager.Current2().ThemePalette.DropdownMenu_MainMenuActiveItemForeColorBrush;

			borderPen = AppContext2.ThemeManager.Current2().ThemePalette.Window_DarkBorderColorPen;
			activeBorderPen = AppContext2.ThemeManager.Current2().ThemePalette.Window_ActiveBorderColorPen;
			ideasCounterBackBrush = AppContext2.ThemeManager.Current2().ThemePalette.TradingIdeas_BackGround_CounterBrush;

			highlightBrush = AppContext2.ThemeManager.Current2().ThemePalette.QuickTable_BlueColumnResizeColorBrush;

			tableUpBrush = AppContext2.ThemeManager.Current2().ThemePalette.TableValueUpForeColorBrush;
			tableDownBrush = AppContext2.ThemeManager.Current2().ThemePalette.TableValueDownForeColorBrush;
			upValueBrush.Color = AppContext2.ThemeManager.Current2().ThemePalette.TableValueUpForeColor;
			downValueBrush.Color = AppContext2.ThemeManager.Current2().ThemePalette.TableValueDownForeColor;

			accountImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_account_default.png", false);
			accountHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_account_hover.png", false);

			separatorImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_separator.png", false);

			dragDropImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_drag_drop_default.png", false);
			dragDropHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_drag_drop_hover.png", false);

			tradingIdeasDefaultImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_trading_ideas_default.png", false);
			tradingIdeasHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_trading_ideas_hover.png", false);

			infoIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", AppContext2.IconSize.Default);
			infoHoverIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", AppContext2.IconSize.Default);

			alertsDefaultImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_alerts_default.png", false);
			alertsHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_alerts_hover.png", false);

			alertsCounterForeBrush = AppContext2.ThemeManager.Current2().ThemePalette.AccountDetailsWidget_AlertsForegroundCounterBrush;
			alertsCounterBackBrush = AppContext2.ThemeManager.Current2().ThemePalette.AccountDetailsWidget_AlertsBackgroundCounterBrush;

			liveStreamDefaultImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_liveStream_default.png", false);
			liveStreamActiveImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.account_details_widget_liveStream_active.png", false);

			dragPreview?.ThemeChanged();
			accountPanel?.ThemeChanged();
		}

		/// <summary>
		/// Reloads every string and then lays out again, because button widths come from measured
		/// text. The trading-ideas title also serves as its tooltip.
		/// </summary>
		public void Localize()
		{
			dropdownText = Localization.Localizer.GetString("accountDetailsWidget.DropdownButton");
			dropdownTooltip = Localization.Localizer.GetString("accountDetailsWidget.DropdownButton.Tooltip");

			tradingIdeasText = Localization.Localizer.GetString("panel.tradingIdeasV2");
			tradingIdeasTooltip = Localization.Localizer.GetString("panel.tradingIdeasV2");
			infoTooltip = Localization.Localizer.GetString("panel.AccountDetailsPanel.InfoTooltip");

			alertsText = Localization.Localizer.GetString("screen.Alerts");
			alertsTooltip = Localization.Localizer.GetString("screen.Alerts.AddAlert.Tooltip");

			liveStreamText = Localization.Localizer.GetString("accountDetailsWidget.LiveStream");
			liveStreamTooltip = Localization.Localizer.GetString("accountDetailsWidget.LiveStream.Tooltip");

			accountPanel?.Localize();
			leftRow?.Localize();
			rightRow?.Localize();

			UpdateButtonPositions();
			UpdateToolbarItems();

			Invalidate();
		}

		/// <summary>
		/// Detaches the same main-form, ideas and alert handlers the constructor attached, then
		/// disposes the components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				NetTrader.MainForm.Instance.RepopulateRequested -= OnDataRefreshed;
				NetTrader.MainForm.Instance.BackgroundTimer6Elapsed -= RecalculateTotals;
				NetTrader.MainForm.Instance.GuiTimerTick6Elapsed -= OnGuiTimerTick;
				AppContext2.AppContext.CurrentUser().Session.DCache.TradingIdeas.ActiveCountChanged -= OnTradingIdeasCountChanged;
				Configuration.ConfigurationHolder.Current2().RemoveAlertCreatedHandler(OnAlertAdded);
				Configuration.ConfigurationHolder.Current2().RemoveAlertRemovedHandler(OnAlertRemoved);
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		private void ShowPanel() => accountPanel.ShowPopup();

		private partial class WidgetRow : ILocalizable
		{
			/// <summary>
			/// Description, Tooltip and ValueId are set to empty first, so a null key leaves
			/// Description and Tooltip empty rather than null. ValueId is then overwritten with the
			/// argument, which may be null.
			/// </summary>
			public WidgetRow(string descriptionKey, string valueId, string tooltipKey)
			{
				Description = Tooltip = ValueId = string.Empty;
				DescriptionKey = descriptionKey;
				ValueId = valueId;
				TooltipKey = tooltipKey;
				Localize();
			}

			public void Localize()
			{
				if (!string.IsNullOrEmpty(DescriptionKey)) Description = Localization.Localizer.GetString(DescriptionKey);
				if (!string.IsNullOrEmpty(TooltipKey)) Tooltip = Localization.Localizer.GetString(TooltipKey);
			}
		}
	}
}
