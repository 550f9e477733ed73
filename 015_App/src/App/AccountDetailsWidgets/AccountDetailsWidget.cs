/*
 * Draws a header strip of owner-painted buttons and two account value slots, and hosts an account
 * details panel that opens beneath it. The panel is created on the first data refresh.
 * UpdateLayout places the areas from left to right (alerts, trading ideas, the two value slots,
 * menu, notifications, live streams) and sets the control width to their sum. OnPaint styles one
 * area from the hover state set in OnMouseMove, or from whichever popup is open, and OnClick opens
 * that area through ShowHitArea. Rows dragged from the panel's table can be dropped on either
 * slot. SavedState stores the slot keys, the account and the column widths, and CreatePanel
 * applies the widths once the panel exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using CommonLib.ExternalLinks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Timer = System.Windows.Forms.Timer;

namespace App.AccountDetailsWidgets {
    [PanelName("AccountDetailsWidget")]
    public partial class AccountDetailsWidget : UserControl, IThemeable, ILocalizable, Widgets.IWidget {
        private partial class AccountWidgetItem : ILocalizable {
            /// <summary>
            /// Holds one value slot: localization keys for its caption and tooltip, plus the id
            /// used to read and format its value through the panel. Any key may be null, because
            /// UpdateWidgetItems passes null-conditional values when the panel returns no row;
            /// Description and Tooltip then stay empty strings. Localize runs at once, so the texts
            /// are ready before the first paint.
            /// </summary>
            public AccountWidgetItem(string descriptionKey, string valueId, string tooltipKey) {
                Description = string.Empty;
                Tooltip = string.Empty;
                DescriptionKey = descriptionKey;
                ValueId = valueId;
                TooltipKey = tooltipKey;
                Localize();
            }
            /// <summary>
            /// Rereads both texts from the localization store. A null or empty key leaves the
            /// previous text in place, which is the empty string set by the constructor.
            /// </summary>
            public void Localize() {
                if (!string.IsNullOrEmpty(DescriptionKey)) {
                    Description = Core.Localization.GetString(DescriptionKey);
                }
                if (!string.IsNullOrEmpty(TooltipKey)) {
                    Tooltip = Core.Localization.GetString(TooltipKey);
                }
            }
        }

        /// <summary>
        /// Drop-down shown under the menu button. InitializeMenu builds it once during
        /// construction, and Dispose releases it.
        /// </summary>
        public Menus.DropDownMenu MenuToolStrip { get { return menuToolStrip; } private set { menuToolStrip = value; } }

        /// <summary>
        /// Assigned once from the widget GUID provider when the control is constructed; the setter
        /// is private.
        /// </summary>
        public string Guid { get { return guid; } private set { guid = value; } }

        /// <summary>
        /// The setter turns a null list into an empty one, prunes links whose expiration has
        /// passed, then hands the list to the live-stream popup. The getter returns the same list
        /// instance that RemoveExpiredLiveStreams prunes in place.
        /// </summary>
        public List<LiveStreamExternalLink> LiveStreamLinks {
            get { return liveStreamLinks; }
            set {
                liveStreamLinks = value ?? new List<LiveStreamExternalLink>();
                RemoveExpiredLiveStreams();
                LiveStreamCards.LiveStreamsPopup.SetLinks(liveStreamLinks);
            }
        }

        /// <summary>
        /// Null while no panel exists, which is the case until the first data refresh has run
        /// CreatePanel.
        /// </summary>
        public Account CurrentAccount { get { return panel?.GetAccount(); } }

        /// <summary>
        /// Repaints only on an actual change. While this is true, OnPaint draws the two drop
        /// targets in place of the slot texts.
        /// </summary>
        private bool IsDragging {
            set {
                if (isDragging != value) {
                    isDragging = value;
                    Invalidate();
                }
            }

            get { return isDragging; }
        }
        /// <summary>
        /// Area under the pointer or under a drag. Changing it repaints so OnPaint can apply the
        /// matching highlight, and OnPanelDeactivate hides the panel only while it is Normal.
        /// </summary>
        private WidgetHitArea HitArea {
            get { return hitArea; }
            set {
                if (hitArea != value) {
                    hitArea = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Text fields start as empty strings, so measuring and drawing have a value before
        /// Localize fills them. The link list starts empty, so the LiveStreamLinks getter and
        /// RemoveExpiredLiveStreams have a list to work on.
        /// </summary>
        public AccountDetailsWidget() {
            // These two brushes belong to this control: ThemeChanged only changes their Color, and
            // Dispose releases them. The other brushes and pens come from the shared GDI cache.
            valueUpBrush = new SolidBrush(Color.Empty);
            valueDownBrush = new SolidBrush(Color.Empty);
            dragPopup = new DragValuePopup();
            currentTooltip = string.Empty;
            menuTooltip = string.Empty;
            menuText = string.Empty;
            tradingIdeasTooltip = string.Empty;
            tradingIdeasText = string.Empty;
            alertsText = string.Empty;
            alertsTooltip = string.Empty;
            infoTooltip = string.Empty;
            liveStreamText = string.Empty;
            liveStreamTooltip = string.Empty;
            notificationsText = string.Empty;
            notificationsTooltip = string.Empty;
            liveStreamLinks = new List<LiveStreamExternalLink>();
            Guid = Widgets.GuidProvider.NewGuid();

            DoubleBuffered = true;
            AllowDrop = true;

            // Cloned, so the trimming change below and the Dispose calls affect only this
            // control's copies and not the shared formats.
            centerFormat = (StringFormat)Widgets.StringFormats.Centered.Clone();
            leftFormat = (StringFormat)Widgets.StringFormats.LeftAligned.Clone();
            rightFormat = (StringFormat)Widgets.StringFormats.RightAligned.Clone();

            // UpdateLayout caps each value slot at 168 px, so long captions or values end in an
            // ellipsis instead of running into the next area.
            rightFormat.Trimming = leftFormat.Trimming = StringTrimming.EllipsisCharacter;

            InitializeComponent();

            // InitializeMenu must come before Localize, because Localize calls UpdateMenuItems,
            // which acts only on an existing menu. The UpdateLayout call inside Localize does
            // nothing yet, because no panel exists.
            InitializeMenu();
            Localize();
            ThemeChanged();

            // DataRefreshed creates or repopulates the panel, the background timer recalculates
            // the panel's totals, and the GUI tick drives the notification blink.
            Trading.Shell.EventHub.MainForm.DataRefreshed += OnDataRefreshed;
            Trading.Shell.EventHub.MainForm.Timer1Backgr6Fired += OnBackgroundTimer;
            Trading.Shell.EventHub.MainForm.GuiTimerTick6Fired += OnGuiTimerTick;
            // All five subscriptions are removed in Dispose. The finalizer below also removes
            // the two connection handlers.
            Ui.AppContext.GetCurrent().Connection.AddTradingIdeasCountHandler(OnTradingIdeasCountChanged);
            Ui.AppContext.GetCurrent().Connection.AddNotificationsCountHandler(OnNotificationsCountChanged);
        }

        /// <summary>
        /// Toggles the blink flag on each GUI tick while unseen notifications exist. Only the
        /// notifications button is repainted, at once rather than at the next idle paint.
        /// </summary>
        private void OnGuiTimerTick() {
            var invalidate = false;
            if (hasNewNotifications) {
                // While nothing new is pending the flag is left as it is. OnMouseMove sets it back
                // to true when the notifications button is hovered, so the icon then stays
                // visible.
                notificationsBlink = !notificationsBlink;
                invalidate = true;
            }
            if (invalidate) {
                Invalidate(notificationsBounds);
                Update();
            }
        }

        /// <summary>
        /// The finalizer only detaches the connection count handlers. Dispose detaches them too.
        /// </summary>
        ~AccountDetailsWidget() {
            Ui.AppContext.GetCurrent().Connection.RemoveTradingIdeasCountHandler(OnTradingIdeasCountChanged);
            Ui.AppContext.GetCurrent().Connection.RemoveNotificationsCountHandler(OnNotificationsCountChanged);
        }

        /// <summary>
        /// Stores the count shown on the trading ideas badge and repaints the whole control.
        /// OnDataRefreshed also calls this directly, with a null sender and the number of cached
        /// ideas whose IsNew is true.
        /// </summary>
        private void OnTradingIdeasCountChanged(object sender,int count) {
            tradingIdeasCount = count;
            Invalidate();
        }
        /// <summary>
        /// Only a rise in the count starts the blink: going from 3 to 5 sets hasNewNotifications,
        /// while going from 5 to 2 just stores 2. Nothing is repainted here; the badge shows the
        /// new number on the next paint, for example from the blinking GUI tick or from
        /// PeriodicUpdate's Refresh.
        /// </summary>
        private void OnNotificationsCountChanged(int count) {
            if (count > notificationsCount)
                hasNewNotifications=true;
            notificationsCount= count;
        }

        /// <summary>
        /// The first refresh builds the panel; later refreshes reinitialize and repopulate the
        /// existing one.
        /// </summary>
        public void OnDataRefreshed(object sender, EventArgs e) {

            if (panel==null) {
                CreatePanel();
            }
            else {
                panel.ReInitialize();
                panel.populate();
            }
            // After every refresh the badge is recounted from the full cached list of trading
            // ideas, apart from any count event.
            OnTradingIdeasCountChanged(null,Ui.AppContext.GetCurrent().Connection.DCache.TradingIdeas.GetAll().Count(s => s.IsNew()));
        }

        /// <summary>
        /// Recomputes which optional buttons exist. The trading ideas button needs restricted mode
        /// off, the panel feature enabled and access not restricted. UpdateLayout gives a hidden
        /// button an empty size, which narrows the control.
        /// </summary>
        public void UpdateFeatureFlags() {
            panel?.ReInitialize();
            showTradingIdeas= !Utils.IsRestrictedMode && Features.FeatureSettings.GetPanelMode("TRADING_IDEAS_PANEL_V2", null) == Features.PanelMode.Enabled && !Panels.TradingIdeasAccess.IsRestricted;
            showAlerts = AlertsCore.AlertsManager.GetInstance().IsEnabled();
            showNotifications = Panels.NotificationsPanel.IsEnabled;
            UpdateMenuItems();
            UpdateLayout();
        }

        private void CreatePanel() {
            // The workspace manager stays flagged as restoring while the panel is built and
            // populated and its widget items are set up. The flag is cleared before the event
            // handlers are attached.
            Workspace.WorkspaceManager.Instance.IsRestoring = true;
            panel = new Panels.AccountDetailsPanel(Ui.AppContext.GetCurrent(), Ui.AppContext.GetCurrent().GetMainForm());
            // Registered in the main form's list of open panels; Dispose removes it again.
            Trading.Shell.MainFormBase.OpenPanels.Add(panel);
            panel.ShowInTaskbar = false;
            // IsInitializing brackets the populate and the default settings save. The save happens
            // only when the panel has no saved settings yet.
            panel.IsInitializing = true;
            panel.SetPanelMode(null);
            panel.populate();
            if (!panel.HasSavedSettings)
                panel.SaveDeafaultSettings(true);
            panel.IsInitializing = false;

            // Widths restored by SavedState before the panel existed are applied once and then
            // cleared. From then on SavedState reads the widths from the table itself.
            if (nameColumnWidth != null) {
                panel.Table.tableColumns[0].Width = nameColumnWidth.Value;
                nameColumnWidth = null;
            }
            if (valueColumnWidth != null) {
                panel.Table.tableColumns[1].Width = valueColumnWidth.Value;
                valueColumnWidth = null;
            }
            UpdateWidgetItems();
            Workspace.WorkspaceManager.Instance.IsRestoring = false;
            // Handlers are attached after the first UpdateWidgetItems call. ItemsChanged runs it
            // again, Deactivate can hide the panel, and the table's drag and paint events drive
            // the drop targets, the drag popup and the row coloring.
            panel.ItemsChanged += UpdateWidgetItems;
            panel.Deactivate += OnPanelDeactivate;
            panel.Table.DragStarted += OnDragStarted;
            panel.Table.DragEnded += OnDragEnded;
            panel.Table.CellPainting += OnCellPainting;
            panel.Table.GiveFeedback += OnPanelGiveFeedback;
        }

        /// <summary>
        /// Builds the drop-down from the shared action menu items. UpdateMenuItems later reads each
        /// non-separator item's Tag as an ActionMenu.MenuItem. VisibleChanged repaints, because
        /// OnPaint gives the menu button its active look while the drop-down is visible.
        /// </summary>
        private void InitializeMenu() {
            MenuToolStrip = new Menus.DropDownMenu();
            MenuToolStrip.Renderer = Ui.MenuRenderer.GetInstance();
            var toolbarItems = BuildMenuItems();
            MenuToolStrip.Items.AddRange(Trading.Shell.EventHub.ToMenuItems<ToolStripMenuItem>(toolbarItems, null).ToArray());
            MenuToolStrip.VisibleChanged += OnMenuVisibleChanged;
        }

        /// <summary>
        /// Returns a new list on each call, with items looked up by key in the shared
        /// ActionMenu.MenuItem.Items table. Two separators divide the account panels, the two
        /// password items and the close account item.
        /// </summary>
        internal static List<ActionMenu.MenuItem> BuildMenuItems() {
            return new List<ActionMenu.MenuItem>
            {
                ActionMenu.MenuItem.Items["PANELS_ASSET_BALANCES_PANEL"],
                ActionMenu.MenuItem.Items["PANELS_TRADEPERFORMANCEPANEL"],
                ActionMenu.MenuItem.Items["PANELS_NEW_TRADEPERFORMANCEPANEL"],
                ActionMenu.MenuItem.Items["PANELS_NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL"],
                ActionMenu.MenuItem.Items["ACCOUNT_WITHDRAWAL"],
                ActionMenu.MenuItem.Items["ACCOUNT_TRANSFER"],
                ActionMenu.MenuItem.Items["PANELS_NEWREPORTSPANEL"],
                ActionMenu.MenuItem.Items["PANELS_NAMEACCOUNTOPERATIONPANEL"],
                ActionMenu.MenuItem.Items["PANELS_NAME_PRODUCTS_PANEL"],
                ActionMenu.MenuItem.Items["PANELS_NAME_MANAGED_ACCOUNT_STATISTICS_PANEL"],
                new ActionMenu.SeparatorItem(),
                ActionMenu.MenuItem.Items["ENVIROMENT_TRADING_PASSWORD"],
                ActionMenu.MenuItem.Items["ENVIROMENT_PASSWORD"],
                new ActionMenu.SeparatorItem(),
                ActionMenu.MenuItem.Items["ACCOUNT_CLOSEACCOUNT"],
            };
        }

        /// <summary>
        /// Mirrors the right-to-left setting and relocalizes and refreshes every non-separator
        /// item. The loop leaves separator pointing at the last separator in the list, the one
        /// between the password items and the close account item. Only that separator's visibility
        /// is set.
        /// </summary>
        private void UpdateMenuItems() {
            if (MenuToolStrip != null) {
                MenuToolStrip.RightToLeft = Core.Localization.IsRightToLeft() ? RightToLeft.Yes : RightToLeft.No;
                bool visible = false;
                ToolStripItem separator = null;
                for (int i = 0; i < MenuToolStrip.Items.Count; i++) {
                    if (MenuToolStrip.Items[i] is ToolStripSeparator) {
                        separator = MenuToolStrip.Items[i];
                        continue;
                    }
                    ActionMenu.MenuToolStrip.LocalizeItem(MenuToolStrip.Items[i]);
                    ActionMenu.MenuToolStrip.UpdateItem(MenuToolStrip.Items[i]);
                    var notificationItem = MenuToolStrip.Items[i].Tag as ActionMenu.MenuItem;
                    // The check ORs over both password items, so one of them with localized text
                    // that is also available is enough to show the separator.
                    if (notificationItem.Key == "ENVIROMENT_TRADING_PASSWORD" || notificationItem.Key == "ENVIROMENT_PASSWORD") {
                        visible |= !Core.Localization.IsMissing(notificationItem.TextKey) && notificationItem.IsAvailable;
                    }

                }
                if (separator != null) {
                    separator.Visible = visible;
                }
            }
        }

        /// <summary>
        /// Asks the panel for the rows behind the two slot keys and rebuilds both slots, then
        /// redoes the layout and repaints. If the panel returns no row for a slot, that slot gets
        /// an item with null keys and empty texts. Any exception is logged and not rethrown.
        /// Nothing happens until the panel exists.
        /// </summary>
        private void UpdateWidgetItems() {
            if (panel != null) {
                try {
                    // Keys restored by SavedState or set by a drop take precedence; a slot without
                    // a key falls back to a fixed default key.
                    var leftKey = !string.IsNullOrEmpty(leftItemKey) ? leftItemKey : "2"; 
                    var rightKey = !string.IsNullOrEmpty(rightItemKey) ? rightItemKey : "5";
                    var (left, right) = panel.GetWidgetItems(leftKey, rightKey);

                    leftItem = new AccountWidgetItem(left?.NameKey, left?.ValueId, left?.TooltipKey);
                    rightItem = new AccountWidgetItem(right?.NameKey, right?.ValueId, right?.TooltipKey);
                    UpdateLayout();
                    Invalidate();
                } catch (Exception e) {
                    Utils.LogException(e, "AccountDetailsWidget::UpdateWidgetItems");
                }
            }
        }

        /// <summary>
        /// Skipped entirely while hidden or before the data cache is ready. Each call increments
        /// the counter. Once it passes 900, or right after an expired link was removed, the popup
        /// receives the link list again and the counter restarts at 0. The strip is then repainted
        /// at once, and the panel refreshes its items only while it is shown.
        /// </summary>
        public void PeriodicUpdate() {
            if (!Visible || !Ui.AppContext.GetCurrent().Connection.DCache.IsReady()) {
                return;
            }

            var removed=RemoveExpiredLiveStreams();
            if (updateCounter > 900 | removed) {
                updateCounter = 0;
                LiveStreamCards.LiveStreamsPopup.SetLinks(LiveStreamLinks);
            }
            updateCounter++;
            Refresh();

            if (panel != null && panel.Visible) {
                panel.UpdateItemsAsync();
            }
        }

        /// <summary>
        /// Removes, in place, every link whose expiration is earlier than the current UTC time, and
        /// reports whether any was removed. A link that expires exactly now stays.
        /// </summary>
        private bool RemoveExpiredLiveStreams() {
            return LiveStreamLinks.RemoveAll(liveStream => liveStream.ExpirationTimeUtc < Utils.GetUtcNow())>0;
        }

        /// <summary>
        /// Totals are recalculated only while the panel is shown.
        /// </summary>
        private void OnBackgroundTimer() {
            if (panel != null && panel.Visible) {
                panel.RecalculateTotal();
            }
        }

        /// <summary>
        /// Places every area from left to right, then resizes the control to their total. It does
        /// nothing until the panel exists, because the slot widths come from the panel's formatted
        /// values. A hidden button gets an empty size, so the next area starts at the same x.
        /// </summary>
        private void UpdateLayout() {
            if (panel!=null) {
                using (var gr = CreateGraphics()) {
                    var accountSize = 51;
                    // Button width is the caption width plus 10 px, with a minimum of 51: a 30 px
                    // caption gives 51, a 70 px caption gives 80.
                    var accountButtonSize = Math.Max(accountSize, gr.MeasureString(alertsText, Font).ToSize().Width + 10);
                    alertsBounds.Location = new Point(Padding.Left, 0);
                    alertsBounds.Size = showAlerts ? new Size(accountButtonSize, ClientRectangle.Height) : Size.Empty;

                    var tradingIdeasSize = Math.Max(accountSize, gr.MeasureString(tradingIdeasText, Font).ToSize().Width + 10);
                    tradingIdeasBounds.Location = new Point(alertsBounds.Right, 0);
                    tradingIdeasBounds.Size = showTradingIdeas ? new Size(tradingIdeasSize, ClientRectangle.Height) : Size.Empty;

                    float maximumLength = 0;
                    float firstLength = 0;
                    // The info icon has a fixed 17x17 spot, 8 px into the left slot and 3 px below
                    // the top padding.
                    infoBounds = new Rectangle(tradingIdeasBounds.Right + 8, Padding.Top + 3, 17, 17);
                    if (leftItem != null) {
                        // Left width is the wider of caption and value plus 10, plus the icon's 17
                        // px, capped at 168. For example, a caption of 80 and a value of 120 give
                        // 130 + 17 = 147; a value of 200 gives 227, which is capped to 168.
                        firstLength = Math.Max(gr.MeasureString(leftItem.Description, Font).Width + 10, gr.MeasureString(panel.FormatValue(leftItem.ValueId, null, null), Font).Width + 10) + infoBounds.Width;
                        leftItemBounds = new Rectangle(tradingIdeasBounds.Right, Padding.Top, Math.Min((int)firstLength, 168), Height - Padding.Top - Padding.Bottom);
                    }
                    if (rightItem != null) {
                        maximumLength = Math.Max(gr.MeasureString(rightItem.Description, Font).Width + 10, gr.MeasureString(panel.FormatValue(rightItem.ValueId, null, null), Font).Width + 10);
                        // The right slot starts 10 px after the left one. OnPaint draws the
                        // separator image in that gap, at the left slot's right edge plus 5.
                        rightItemBounds = new Rectangle(leftItemBounds.Right + 10, Padding.Top, Math.Min((int)maximumLength, 168), Height - Padding.Top - Padding.Bottom);
                    }
                    // This width includes the 10 px gap, so the hover fill covers the full right
                    // value area. The menu starts right after it.
                    itemsBounds = new Rectangle(tradingIdeasBounds.Right, 0, leftItemBounds.Width + rightItemBounds.Width + 10, ClientRectangle.Height);

                    // The menu button uses the same rule as the other buttons, but with a 75 px
                    // minimum.
                    var tradingSize = Math.Max(75, gr.MeasureString(menuText, Font).ToSize().Width + 10);
                    menuBounds.Location = new Point(itemsBounds.Right, 0);
                    menuBounds.Size = new Size(tradingSize, ClientRectangle.Height);

                    var alertsSize = Math.Max(accountSize, gr.MeasureString(notificationsText, Font).ToSize().Width + 10);
                    notificationsBounds.Location = new Point(menuBounds.Right, 0);
                    notificationsBounds.Size = showNotifications ? new Size(alertsSize, ClientRectangle.Height) : Size.Empty;

                    liveStreamBounds.Location = new Point(notificationsBounds.Right, 0);
                    // The live-stream button has a fixed width of 60 px when live streams are
                    // allowed.
                    liveStreamBounds.Size = LiveStreamExternalLink.AllowLiveStream ? new Size(60, ClientRectangle.Height) : Size.Empty;
                }
                // Setting Width raises OnSizeChanged, which runs UpdateLayout again. That second
                // pass gives the same rectangles, because they depend on the height and the texts,
                // not on the width, so the width does not change again.
                Width = leftItemBounds.Width + rightItemBounds.Width + 10 + menuBounds.Width + tradingIdeasBounds.Width + alertsBounds.Width + liveStreamBounds.Width + notificationsBounds.Width;
            }
        }

        /// <summary>
        /// The panel is hidden on losing focus only while the pointer is over no area of the strip.
        /// When the deactivation comes from clicking the strip, OnClick sees the panel still
        /// visible and hides it itself.
        /// </summary>
        private void OnPanelDeactivate(object sender,EventArgs e) {
            if (HitArea == WidgetHitArea.Normal) {
                panel.Visible = false;

                UpdateLayout();
                Invalidate();
            }
            
        }

        private void OnMenuVisibleChanged(object sender, EventArgs e) {
            Invalidate();
        }

        /// <summary>
        /// Custom-paints two kinds of cells in the panel's table and leaves every cell not marked
        /// Handled to the table. In column 0, only the rows whose id matches a slot's value id are
        /// drawn, with one brush for selected rows and another for the rest. In column 1,
        /// unselected rows with a numeric value other than zero are drawn in the up or down color.
        /// </summary>
        private void OnCellPainting(Graphics gr, Tables.CellPaintEventArgs ev) {
            switch (ev.ColumnIndex) {
                case 0:
                    var itemId = ev.Item?.ItemId;
                    if (string.IsNullOrEmpty(itemId) || (!itemId.Equals(leftItem?.ValueId) && !itemId.Equals(rightItem?.ValueId)))
                        return;

                    Brush brush = ev.Table.SelectedItems.Contains(ev.Item) ? selectedRowBrush : selectedDefaultRowBrush;
                    gr.DrawString(ev.Cell.Text, ev.Font, brush, ev.Bounds, ev.Format);
                    ev.Handled = true;
                    break;

                case 1:
                    var value = panel.GetValue(ev.Item.ItemId);

                    // For example, -12.5 parses and uses the down brush and 3 uses the up brush. A
                    // zero, a null, a value that doesn't parse, or a selected row falls through to
                    // default painting.
                    if (!ev.Table.SelectedItems.Contains(ev.Item) && value != null && double.TryParse(value.ToString(), out var doubleValue) && doubleValue != 0) {
                        gr.DrawString(ev.Cell.Text, ev.Font, doubleValue > 0 ? tableUpBrush : tableDownBrush, ev.Bounds, ev.Format);
                        ev.Handled = true;
                    }

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Starts every area with its default styling, picks one highlight state, restyles that
        /// state's area, then draws in a fixed order. The order is: items background, buttons with
        /// their counters, separator, values or drop targets, info icon, and last the border around
        /// the items and the menu.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            Brush itemsBackground = backgroundBrush;
            Pen itemsBorder = null;

            var menuButtonImage = menuImage;
            Brush menuBackground = null;
            Pen menuBorder = null;
            var menuForeground = buttonForegroundBrush;

            var tradingIdeasButtonImage = tradingIdeasImage;
            Brush tradingIdeasBackground = null;
            Pen tradingIdeasBorder = null;
            var tradingIdeasForeground = buttonForegroundBrush;

            var alertsButtonImage = alertsImage;
            Brush alertsBackground = null;
            Pen alertsBorder = null;
            var alertsForeground = buttonForegroundBrush;

            var notificationsButtonImage = notificationsImage;
            Brush notificationsBackground = null;
            Pen notificationsBorder = null;
            var notificationsForeground = buttonForegroundBrush;

            var liveStreamButtonImage = LiveStreamCards.LiveStreamsPopup.HasActiveStream() ? liveStreamActiveImage : liveStreamImage;
            Brush liveStreamBackground = null;
            Pen liveStreamBorder = null;
            var liveStreamForeground = buttonForegroundBrush;

            var showInfoIcon = true;

            // An open popup outranks the hover, with the menu first, then the alerts drop-down,
            // the totals panel and the live-stream popup. A shown panel highlights the value slots
            // only when none of these is open.
            var state = hitArea;
            if (panel != null && panel.Visible) {
                state = WidgetHitArea.LeftItem;
            }
            if (MenuToolStrip.Visible) {
                state = WidgetHitArea.Menu;
            }
            else if (AlertsUi.AlertsDropDown.IsOpen) {
                state = WidgetHitArea.Alerts;
            }
            else if (Panels.TotalsPanel.IsOpen) {
                state = WidgetHitArea.TradingIdeas;
            }
            else if (LiveStreamCards.LiveStreamsPopup.IsOpen) {
                state = WidgetHitArea.LiveStreams;
            }

            switch (state) {
                // Menu hover also fills the items area. Slot or info-icon hover also fills the
                // menu button and sets the border that is drawn last.
                case WidgetHitArea.Menu:
                    menuButtonImage = menuHoverImage;
                    itemsBackground = hoverBackBrush;
                    menuBackground = buttonHoverBackBrush;
                    menuForeground = buttonActiveForegroundBrush;
                    menuBorder = buttonHoverBorderPen;
                    break;
                case WidgetHitArea.LeftItem:
                case WidgetHitArea.RightItem:
                case WidgetHitArea.InfoIcon:
                    menuBackground = itemsBackground = hoverBackBrush;
                    itemsBorder = hoverBorderPen;
                    break;
                case WidgetHitArea.TradingIdeas:
                    tradingIdeasButtonImage = tradingIdeasHoverImage;
                    tradingIdeasBackground = buttonHoverBackBrush;
                    tradingIdeasForeground = buttonActiveForegroundBrush;
                    tradingIdeasBorder = buttonHoverBorderPen;
                    showInfoIcon = false;
                    break;
                case WidgetHitArea.Alerts:
                    alertsButtonImage = alertsHoverImage;
                    alertsBackground = buttonHoverBackBrush;
                    alertsForeground = buttonActiveForegroundBrush;
                    alertsBorder = buttonHoverBorderPen;
                    showInfoIcon = false;
                    break;
                case WidgetHitArea.LiveStreams:
                    liveStreamButtonImage = LiveStreamCards.LiveStreamsPopup.HasActiveStream() ? liveStreamActiveImage : liveStreamHoverImage;
                    liveStreamBackground = buttonHoverBackBrush;
                    liveStreamForeground = buttonActiveForegroundBrush;
                    liveStreamBorder = buttonHoverBorderPen;
                    showInfoIcon = false;
                    break;
                case WidgetHitArea.Notifications:
                    notificationsButtonImage = notificationsHoverImage;
                    notificationsBackground = buttonHoverBackBrush;
                    notificationsForeground = buttonActiveForegroundBrush;
                    notificationsBorder = buttonHoverBorderPen;
                    break;
                // The Normal, trading ideas, alerts and live-stream states hide the info icon; the
                // other states keep it.
                case WidgetHitArea.Normal:
                    showInfoIcon = false;
                    break;
                default:
                    break;
            }

            // While unseen notifications exist, the icon is hidden in the off phase of the blink.
            if (hasNewNotifications && !notificationsBlink)
                notificationsButtonImage = null;

            // itemsBackground starts as the window background, so the items area is filled even
            // when nothing is hovered.
            if (itemsBackground != null)
                e.Graphics.FillRectangle(itemsBackground, itemsBounds);

            DrawButton(e.Graphics, menuButtonImage, menuBackground, menuForeground, menuBorder, menuText, menuBounds);

            if (showTradingIdeas) {
                DrawButton(e.Graphics, tradingIdeasButtonImage, tradingIdeasBackground, tradingIdeasForeground, tradingIdeasBorder, tradingIdeasText, tradingIdeasBounds);
                if (!Data.TradingIdeasSettings.IsCounterHidden())
                    DrawAlertsCounter(e.Graphics, tradingIdeasCount, tradingIdeasBounds, counterBackgroundBrush, counterForegroundBrush);
            }

            if (showAlerts) {
                DrawButton(e.Graphics, alertsButtonImage, alertsBackground, alertsForeground, alertsBorder, alertsText, alertsBounds);
                // Alerts use their own badge colors and read the active count from the alerts
                // manager on each paint. The other badges use counts stored by the event handlers.
                DrawAlertsCounter(e.Graphics, AlertsCore.AlertsManager.GetInstance().GetActiveCount(), alertsBounds, alertsCounterBackgroundBrush, alertsCounterForegroundBrush);
            }

            if(LiveStreamExternalLink.AllowLiveStream)
                DrawButton(e.Graphics, liveStreamButtonImage, liveStreamBackground, liveStreamForeground, liveStreamBorder, liveStreamText, liveStreamBounds);

            if (showNotifications) {
                DrawButton(e.Graphics, notificationsButtonImage, notificationsBackground, notificationsForeground, notificationsBorder, notificationsText, notificationsBounds);
                DrawAlertsCounter(e.Graphics, notificationsCount, notificationsBounds, counterBackgroundBrush, counterForegroundBrush);
            }

            // The separator needs both slots and sits 5 px right of the left slot, inside the 10
            // px gap.
            if (separatorImage != null && leftItem != null && rightItem != null) {
                e.Graphics.DrawImage(separatorImage, leftItemBounds.Right + 5, 0);
            }

            // During a drag from the panel's table, the two drop targets replace the slot texts.
            if (isDragging) {
                DrawDropTarget(e.Graphics, true);
                DrawDropTarget(e.Graphics, false);
            }
            else {
                if (leftItem != null)
                    DrawAccountInfo(e.Graphics, leftItem, true);
                if (rightItem != null)
                    DrawAccountInfo(e.Graphics, rightItem, false);
            }

            if (showInfoIcon) {
                var image = isInfoHovered ? infoHoverImage : infoImage;
                if (image != null)
                    e.Graphics.DrawImageUnscaledAndClipped(image, infoBounds);
            }

            if (itemsBorder != null) {
                // The border runs from the items area's left edge to the menu's right edge, so it
                // encloses both.
                var borderBounds = new Rectangle(itemsBounds.Left, itemsBounds.Top, menuBounds.Right - itemsBounds.Left, menuBounds.Bottom - itemsBounds.Top);
                GraphicsHelper.DrawRectangle(e.Graphics, itemsBorder, borderBounds, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Marshals ShowPanel onto the UI thread when called from another thread; Invoke blocks
        /// until it has run. Needs the panel to exist, since it is not checked for null.
        /// </summary>
        public void RefreshPanel() {
            if (InvokeRequired) {
                Invoke(new Action(() => panel.ShowPanel()));
                return;
            }
            else {
                panel.ShowPanel();
            }
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);

            // Clearing the hover here also lets OnPanelDeactivate hide the panel again.
            HitArea = WidgetHitArea.Normal;
            Invalidate();
        }

        /// <summary>
        /// Hit-tests the areas in a fixed order. The info icon comes first because it lies inside
        /// the left slot. Then come the menu, live stream, alerts, trading ideas, the two slots and
        /// notifications. Hidden optional buttons are also excluded by their show flags.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);

            isInfoHovered = infoBounds.Contains(e.Location);

            string information;
            Rectangle bounds;
            if (isInfoHovered) {
                HitArea = WidgetHitArea.InfoIcon;
                information = infoTooltip;
                bounds = infoBounds;
            }
            else if (menuBounds.Contains(e.Location)) {
                HitArea = WidgetHitArea.Menu;
                information = menuTooltip;
                bounds = menuBounds;
            }
            else if (LiveStreamExternalLink.AllowLiveStream && liveStreamBounds.Contains(e.Location)) {
                HitArea = WidgetHitArea.LiveStreams;
                information = liveStreamTooltip;
                bounds = liveStreamBounds;
            }
            else if(showAlerts && alertsBounds.Contains(e.Location)) {
                HitArea = WidgetHitArea.Alerts;
                information = alertsTooltip;
                bounds = alertsBounds;
            }
            else if (showTradingIdeas && tradingIdeasBounds.Contains(e.Location)) {
                HitArea = WidgetHitArea.TradingIdeas;
                information = tradingIdeasTooltip;
                bounds = tradingIdeasBounds;
            }
            else if (leftItemBounds.Contains(e.Location)) {
                HitArea = WidgetHitArea.LeftItem;
                information = leftItem.Tooltip;
                bounds = leftItemBounds;
            }
            else if (rightItemBounds.Contains(e.Location)) {
                HitArea = WidgetHitArea.RightItem;
                information = rightItem.Tooltip;
                bounds = rightItemBounds;
            }
            else if (showNotifications && notificationsBounds.Contains(e.Location)) {
                HitArea = WidgetHitArea.Notifications;
                information = notificationsTooltip;
                bounds = notificationsBounds;
                // Hovering the notifications button counts as seeing them: the blink stops, with
                // the icon in its visible phase.
                hasNewNotifications = false;
                notificationsBlink = true;
            }         
            else {
                HitArea = WidgetHitArea.Normal;
                information = string.Empty;
                bounds = Rectangle.Empty;
            }

            // The tooltip is shown again only when its text changes, placed below the hovered area
            // in screen coordinates. Moving between two areas with the same text keeps the first
            // placement.
            if (currentTooltip != information) {
                currentTooltip = information;
                TooltipTypes.ToolTipR.GetInstance().Show(this, currentTooltip, Tooltips.TooltipPlacement.Bottom, RectangleToScreen(bounds),true,false);
            }
        }

        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
            // Height changes alter every area's height and the halves used for the slot texts, so
            // the layout is redone.
            UpdateLayout();
        }

        /// <summary>
        /// A click while the panel is shown only closes it. Otherwise the hovered area opens its
        /// popup.
        /// </summary>
        protected override void OnClick(EventArgs e) {
            base.OnClick(e);

            if (panel != null && panel.Visible) {
                panel.Visible = false;
                return;
            }
            ShowHitArea(HitArea);
        }

        /// <summary>
        /// Opens the popup for an area, placed at the bottom-left corner of that area in screen
        /// coordinates. The slot and info-icon cases share the panel, placed under the items area
        /// at a fixed 336 px width, and need the panel to exist. States without a case, such as
        /// Normal or the drop states, do nothing.
        /// </summary>
        internal void ShowHitArea(WidgetHitArea state) {
            switch (state) {
                case WidgetHitArea.Menu:
                    MenuToolStrip.Show(this, new Point(menuBounds.X, menuBounds.Bottom));
                    break;
                case WidgetHitArea.LeftItem:
                case WidgetHitArea.RightItem:
                case WidgetHitArea.InfoIcon:

                    var location = PointToScreen(new Point(itemsBounds.X, Height));
                    panel.Location = location;
                    panel.Width = 336;
                    panel.ShowPanel();

                    break;
                case WidgetHitArea.TradingIdeas:
                    Panels.TotalsPanel.Open(PointToScreen(new Point(tradingIdeasBounds.Left, tradingIdeasBounds.Bottom)), FindForm());

                    break;
                case WidgetHitArea.Alerts:
                    AlertsUi.AlertsDropDown.Open(PointToScreen(new Point(alertsBounds.Left, alertsBounds.Bottom)), FindForm());
                    break;
                case WidgetHitArea.LiveStreams:
                    var liveStreamLocation = PointToScreen(new Point(liveStreamBounds.Left, liveStreamBounds.Bottom));
                    // SetLinks returns a task whose continuation may run off the UI thread, so
                    // RefreshContent goes back through Invoke. The popup is shown at once with
                    // whatever content it already has.
                    LiveStreamCards.LiveStreamsPopup.SetLinks(LiveStreamLinks).ContinueWith(t => {
                        if (InvokeRequired) {
                            Invoke(new Action(() => LiveStreamCards.LiveStreamsPopup.Instance.RefreshContent()));
                            return;
                        }
                        LiveStreamCards.LiveStreamsPopup.Instance.RefreshContent();
                    });
                    
                    LiveStreamCards.LiveStreamsPopup.ShowAt(liveStreamLocation, FindForm());
                    break;
                case WidgetHitArea.Notifications:
                    Panels.NotificationsPanel.Open();

                    break;
            }
        }

        /// <summary>
        /// A double click only hides the panel; the base handler is not called.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e) {
            if (panel != null)
                panel.Visible = false;
        }

        /// <summary>
        /// Splits the slot rectangle into halves: the caption on top in the item foreground color,
        /// the formatted value below in its sign color. With a slot 40 px high, the caption gets
        /// rows 0 to 20 and the value rows 20 to 40. The left slot is left-aligned, the right slot
        /// right-aligned, and both end in an ellipsis.
        /// </summary>
        private void DrawAccountInfo(Graphics gr, AccountWidgetItem item, bool isLeft) {
             if (panel==null) {
                return;
            }
            var accountDesciriptionRectangle =isLeft ? new Rectangle(leftItemBounds.X, leftItemBounds.Y, leftItemBounds.Width, leftItemBounds.Height / 2) : new Rectangle(rightItemBounds.X, rightItemBounds.Y, rightItemBounds.Width, rightItemBounds.Height / 2);
            gr.DrawString(item.Description, Font, itemForegroundBrush, accountDesciriptionRectangle, isLeft ? leftFormat : rightFormat);

            var accountRectangle =isLeft ? new Rectangle(leftItemBounds.X, leftItemBounds.Y + leftItemBounds.Height / 2, leftItemBounds.Width, leftItemBounds.Height / 2) : new Rectangle(rightItemBounds.X, rightItemBounds.Y + rightItemBounds.Height / 2, rightItemBounds.Width, rightItemBounds.Height / 2);
            gr.DrawString(panel.FormatValue(item.ValueId, null, null), Font, GetValueBrush(item.ValueId), accountRectangle, isLeft ? leftFormat : rightFormat);
        }

        /// <summary>
        /// Outlines one half of the items area and centers the drop image in it; the half under the
        /// drag gets the active pen and the hover image. Each rectangle is shrunk by the pen width
        /// so the outline stays inside. The left one reaches 5 px into the gap and the right one
        /// starts one pixel after that, matching OnDragOver's split.
        /// </summary>
        private void DrawDropTarget(Graphics gr, bool isLeft) {
            bool isDragOver = (isLeft ? hitArea == WidgetHitArea.DropLeft : hitArea == WidgetHitArea.DropRight);
            var pen = isDragOver ? dropActiveBorderPen : dropBorderPen;
            var image = isDragOver ? dropHoverImage : dropImage;
            var rect = isLeft ? new Rectangle(leftItemBounds.X, 0, leftItemBounds.Width + 5 - (int)pen.Width, ClientRectangle.Height- (int)pen.Width) : new Rectangle(leftItemBounds.Right + 5 + 1, 0, rightItemBounds.Width - (int)pen.Width, ClientRectangle.Height - (int)pen.Width);
            gr.DrawRectangle(pen, rect);
            gr.DrawImage(image, Ui.ThemeHost.GetCenteredBounds(rect, image.Size));
        }

        /// <summary>
        /// Picks the up or down color from the sign of the panel value. Empty ids, null values,
        /// text that does not parse as a double in the current culture, and zero all keep the plain
        /// foreground brush. The returned brushes are shared instances held by this control or the
        /// cache.
        /// </summary>
        private SolidBrush GetValueBrush(string valueId) {
            var solidBrush = itemForegroundBrush;
            if (!string.IsNullOrEmpty(valueId)) {
                var value = panel.GetValue(valueId);
                if (value != null && double.TryParse(value.ToString(), out var doubleValue) && doubleValue != 0) {
                    solidBrush = doubleValue > 0 ? valueUpBrush : valueDownBrush;
                }
            }
            return solidBrush;
        }

        /// <summary>
        /// Lays out a button as an icon above a 15 px caption line whose top is 24 px above the
        /// button's bottom. The image's X comes from GetCenteredImageBounds, and its bottom edge
        /// touches the caption line. With a 50 px tall button at y 0, the caption spans 26 to 41
        /// and a 16 px icon starts at y 10. Each of background, border, image and text is skipped
        /// when null or empty.
        /// </summary>
        internal void DrawButton(Graphics gr,Image image, Brush background, Brush foreground, Pen border, string text, Rectangle buttonRect) {
            var textRectangle = new Rectangle(buttonRect.X, buttonRect.Bottom - 24, buttonRect.Width, 15);
            if (background != null) {
                gr.FillRectangle(background, buttonRect);
            }
            if (border != null) {
                GraphicsHelper.DrawRectangle(gr, border, buttonRect, 0, 0, 0, 0);
            }
            if (image != null) {
                var location = Ui.ThemeHost.GetCenteredImageBounds(buttonRect, image.Size);
                location.Y = textRectangle.Y - image.Height;
                gr.DrawImageUnscaledAndClipped(image, location);
            }

            if (!string.IsNullOrEmpty(text)) {
                gr.DrawString(text, Font, foreground, textRectangle, centerFormat);
            }
        }

        /// <summary>
        /// Draws a badge only for positive counts: a 12 px tall ellipse whose left edge is 4 px
        /// right of the button's center, raised above its middle by 4 px plus the ellipse width.
        /// Counts over 99 read 99+, in a 16 px wide ellipse. Counts of 10 and up use the small
        /// counter font.
        /// </summary>
        private void DrawAlertsCounter(Graphics gr, int counter, Rectangle buttonRect, Brush backgroundBrush, Brush foregroundBrush) {
            if (counter > 0) {
                gr.SmoothingMode = SmoothingMode.AntiAlias;
                var width = counter < 10 ? 12 : (counter > 99 ? 16 : 12);
                var height = 12;
                var x = buttonRect.X + buttonRect.Width / 2 + 4;
                var y = buttonRect.Y + buttonRect.Height / 2 - 4 - width;
                var strLength = counter.ToString().Length;
                // The text rectangle is nudged by digit count. For 7 it moves 1 px right and 1 px
                // up. For 150, shown as 99+, the ellipse and text move 1 px left and 3 px down,
                // and the text 1 px further down.
                var offset = strLength < 2 ? 1 : 0;
                var yOffset=strLength<2? -1: 1;
                var improveOffset=strLength>2? 1: 0;
                var bounds = new Rectangle(x - improveOffset,y+3*improveOffset, width, height);
                var foreground = new Rectangle(x + offset - improveOffset, y + yOffset + 3*improveOffset, width, height);
                gr.FillEllipse(backgroundBrush, bounds);
                var count = counter > 99 ? "99+" : counter.ToString();
                var font = counter < 10 ? Ui.ThemeHost.GetInstance().GetFonts().GetCounterFont() : Ui.ThemeHost.GetInstance().GetFonts().GetSmallCounterFont();

                gr.DrawString(count, font, foregroundBrush, foreground, centerFormat);
            }
        }

        protected override void OnDragOver(DragEventArgs drgevent) {
            var location = PointToClient(new Point(drgevent.X, drgevent.Y));
            if (menuBounds.Contains(location)) {
                HitArea = WidgetHitArea.Menu;
                return;
            }
            // The strip is split at the left slot's right edge plus 5, the middle of the gap. With
            // the left slot ending at x 200, x 204 targets the left slot and x 205 the right one.
            HitArea = location.X < leftItemBounds.Right + 5 ? WidgetHitArea.DropLeft : WidgetHitArea.DropRight;
        }

        protected override void OnDragEnter(DragEventArgs drgevent) {
            var accountInfo = GetDraggedItem(drgevent);
            // Only drags carrying an object array that contains an Accounts.AccountItem are
            // accepted, as a copy.
            drgevent.Effect = accountInfo != null ? DragDropEffects.Copy : DragDropEffects.None;
        }

        protected override void OnDragLeave(EventArgs e) {
            // Clears the drop highlight when the drag leaves the control.
            HitArea = WidgetHitArea.Normal;
        }

        /// <summary>
        /// Replaces the slot under the drop with the dragged row and keeps its name key, which
        /// SavedState and later UpdateWidgetItems calls use. A drop while the hit area is the menu
        /// or any other state changes no slot but still redoes the layout and repaints.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent) {
            var accountInfo = GetDraggedItem(drgevent);

            switch (hitArea) {
                case WidgetHitArea.DropLeft:
                    leftItem = new AccountWidgetItem(accountInfo.NameKey, accountInfo.ValueId, accountInfo.TooltipKey);
                    leftItemKey = accountInfo.NameKey;
                    break;
                case WidgetHitArea.DropRight:
                    rightItem = new AccountWidgetItem(accountInfo.NameKey, accountInfo.ValueId, accountInfo.TooltipKey);
                    rightItemKey = accountInfo.NameKey;
                    break;
            }

            UpdateLayout();
            Invalidate();
        }

        /// <summary>
        /// Returns the first Accounts.AccountItem in the dragged object array, or null when there
        /// is no such array or no such element.
        /// </summary>
        private Accounts.AccountItem GetDraggedItem(DragEventArgs drgevent) {
            object[] accountInfoSet = null;
            if (drgevent.Data.GetDataPresent(typeof(object[]))) {
                accountInfoSet = (object[])drgevent.Data.GetData(typeof(object[]));
            }
            if (accountInfoSet != null) {
                for (int i = 0; i < accountInfoSet.Count(); i++) {
                    if (accountInfoSet[i] is Accounts.AccountItem) {
                        return accountInfoSet[i] as Accounts.AccountItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Puts the strip into drop-target mode. It also shows a floating popup 5 px below and
        /// right of the cursor, with the first selected row's localized name, formatted value and
        /// sign color. With no AccountItem selected, only the drop targets appear.
        /// </summary>
        private void OnDragStarted(object sender, EventArgs e) {
            IsDragging = true;
            var info = panel.Table.SelectedItems.OfType<Accounts.AccountItem>().FirstOrDefault();
            if (info != null) {
                var position = Cursor.Position;
                dragPopup.Left = position.X + 5;
                dragPopup.Top = position.Y + 5;
                dragPopup.SetContent(Core.Localization.GetString(info.NameKey), panel.FormatValue(info.ItemId, null, null), GetValueBrush(info.ValueId).Color);
                dragPopup.Show();
            }
        }

        private void OnDragEnded(object sender, EventArgs e) {
            IsDragging = false;
            dragPopup.Hide();
        }

        private void OnPanelGiveFeedback(object sender, GiveFeedbackEventArgs e) {
            // Keeps the drag popup 5 px below and right of the cursor on each feedback event
            // during the drag.
            var position = Cursor.Position;
            dragPopup.Left = position.X + 5;
            dragPopup.Top = position.Y + 5;
        }

        /// <summary>
        /// The getter writes the slot keys, the current account id and the two column widths onto
        /// an element of the settings document. Widths come from the table when the panel exists;
        /// otherwise they come from restored values not yet applied. When neither is available, the
        /// width attributes are left out.
        /// </summary>
        public XmlElement SavedState {
            get {
                var root = Core.SettingsStore.Document.CreateElement("AccoutDetailsWidget");
                // Before the items exist, the keys restored earlier are saved instead.
                root.SetAttribute("leftWidgetRowKey", leftItem?.DescriptionKey ?? leftItemKey ?? string.Empty);
                root.SetAttribute("rightWidgetRowKey", rightItem?.DescriptionKey ?? rightItemKey ?? string.Empty);
                if (CurrentAccount!=null) {
                    root.SetAttribute("account", CurrentAccount.AccountId);
                }
                if (panel != null) {
                    root.SetAttribute("nameColumnWidth", panel.Table.tableColumns[0].Width.ToString());
                    root.SetAttribute("valueColumnWidth", panel.Table.tableColumns[1].Width.ToString());
                }
                else {
                    if (nameColumnWidth != null)
                        root.SetAttribute("nameColumnWidth", nameColumnWidth.Value.ToString());
                    if (valueColumnWidth != null)
                        root.SetAttribute("valueColumnWidth", valueColumnWidth.Value.ToString());
                }
                return root;
            }
            set {
                // Restoring only stores values: the slot keys for UpdateWidgetItems, the widths
                // for CreatePanel, and the account id in the panel type's static
                // SelectedAccountId. Both slot attributes are read without a check. If one is
                // absent, the resulting exception is swallowed by the empty catch and the later
                // attributes are not read.
                try {
                    if (value == null) {
                        return;
                    }
                    leftItemKey = value.Attributes.GetNamedItem("leftWidgetRowKey").Value;
                    rightItemKey = value.Attributes.GetNamedItem("rightWidgetRowKey").Value;
                    if (value.Attributes["account"] != null) {
                        var account = value.Attributes.GetNamedItem("account").Value;

                        if (!string.IsNullOrEmpty(account)) {
                            Panels.AccountDetailsPanel.SelectedAccountId = account;
                        }
                    }

                    if (value.Attributes["nameColumnWidth"] != null) {
                        // A width that does not parse as a double is ignored and leaves any
                        // earlier value in place.
                        if(double.TryParse(value.Attributes.GetNamedItem("nameColumnWidth").Value, out var width)) {
                            nameColumnWidth = width;
                        }
                    }
                    if (value.Attributes["valueColumnWidth"] != null) {
                        if (double.TryParse(value.Attributes.GetNamedItem("valueColumnWidth").Value, out var width)) {
                            valueColumnWidth = width;
                        }
                    }
                }
                catch {}
            }
        }

        /// <summary>
        /// Reloads every brush, pen and image for the current theme, then passes the change on to
        /// the drag popup and the panel. Cached brushes are replaced by reference, while the two
        /// owned value brushes keep their instances and only change color.
        /// </summary>
        public void ThemeChanged() {
            var theme = Ui.ThemeHost.GetInstance().CurrentTheme;
            var themeColors = theme.Colors;

            itemForegroundBrush = Core.GdiCache.GetBrush(themeColors.AccountDetailsWidget_ItemForegroundColor);
            counterForegroundBrush = Core.GdiCache.GetBrush(themeColors.TradingIdeas_ForeGround_CounterColor);
            backgroundBrush = Core.GdiCache.GetBrush(themeColors.AppWindow_BackgroundColor);
            hoverBackBrush = Core.GdiCache.GetBrush(themeColors.AccountDetailsWidget_HoverBackColor);
            buttonHoverBackBrush = Core.GdiCache.GetBrush(themeColors.AccountDetailsWidget_ButtonHoverBackColor);
            buttonHoverBorderPen = Core.GdiCache.GetPen(themeColors.AccountDetailsWidget_ButtonHoverBorderColor);
            hoverBorderPen = Core.GdiCache.GetPen(themeColors.AccountDetailsWidget_HoverBorderColor);
            buttonForegroundBrush = Core.GdiCache.GetBrush(themeColors.ToolStripItemImageAndTextForeColor);
            buttonActiveForegroundBrush = Core.GdiCache.GetBrush(themeColors.DropdownMenu_MainMenuActiveItemForeColor);
            dropBorderPen = Core.GdiCache.GetPen(themeColors.Window_DarkBorderColor);
            dropActiveBorderPen = Core.GdiCache.GetPen(themeColors.Window_ActiveBorderColor);
            counterBackgroundBrush = Core.GdiCache.GetBrush(themeColors.TradingIdeas_BackGround_CounterColor);
            selectedDefaultRowBrush = Core.GdiCache.GetBrush(themeColors.AccountDetailsWidget_SelectedItem_DefaultRow_ForegroundColor);
            selectedRowBrush = Core.GdiCache.GetBrush(themeColors.AccountDetailsWidget_SelectedItem_SelectedRow_ForegroundColor);
            tableUpBrush = Core.GdiCache.GetBrush(themeColors.TableValueUpForeColor);
            tableDownBrush = Core.GdiCache.GetBrush(themeColors.TableValueDownForeColor);
            valueUpBrush.Color = themeColors.TableValueUpForeColor;
            valueDownBrush.Color = themeColors.TableValueDownForeColor;
            alertsCounterForegroundBrush = Core.GdiCache.GetBrush(themeColors.AccountDetailsWidget_AlertsForegroundCounterColor);
            alertsCounterBackgroundBrush = Core.GdiCache.GetBrush(themeColors.AccountDetailsWidget_AlertsBackgroundCounterColor);

            liveStreamImage = Ui.ThemeHost.GetInstance().CurrentTheme.GetBitmap("a_header.account_details_widget_liveStream_default.png", false);
            liveStreamHoverImage = Ui.ThemeHost.GetInstance().CurrentTheme.GetBitmap("a_header.account_details_widget_liveStream_hover.png", false);
            liveStreamActiveImage = Ui.ThemeHost.GetInstance().CurrentTheme.GetBitmap("a_header.account_details_widget_liveStream_active.png", false);

            menuImage = theme.GetBitmap("a_header.account_details_widget_account_default.png", false);
            menuHoverImage = theme.GetBitmap("a_header.account_details_widget_account_hover.png", false);
            separatorImage = theme.GetBitmap("a_header.account_details_widget_separator.png", false);
            dropImage = theme.GetBitmap("a_header.account_details_widget_drag_drop_default.png", false);
            dropHoverImage = theme.GetBitmap("a_header.account_details_widget_drag_drop_hover.png", false);

            tradingIdeasImage = theme.GetBitmap("a_header.account_details_widget_trading_ideas_default.png", false);
            tradingIdeasHoverImage = theme.GetBitmap("a_header.account_details_widget_trading_ideas_hover.png", false);
            infoImage = theme.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", Ui.BitmapMode.Default);
            infoHoverImage = theme.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", Ui.BitmapMode.Default);

            alertsImage = theme.GetBitmap("a_header.account_details_widget_alerts_default.png", false);
            alertsHoverImage = theme.GetBitmap("a_header.account_details_widget_alerts_hover.png", false);

            notificationsImage = theme.GetBitmap("a_header.account_details_widget_notifications_default.png", Ui.BitmapMode.Default);
            notificationsHoverImage = theme.GetBitmap("a_header.account_details_widget_notifications_hover.png", Ui.BitmapMode.Default);

            if (dragPopup != null) {
                dragPopup.ThemeChanged();
            }

            if (panel != null) {
                panel.ThemeChanged();
            }
        }

        /// <summary>
        /// Reloads the default font and every button text and tooltip, and relocalizes the panel
        /// and both slots. It then redoes the layout and the menu and repaints. The layout has to
        /// follow, because button and slot widths come from the measured texts in the new font.
        /// </summary>
        public void Localize() {
            Font = Ui.ThemeHost.GetInstance().GetFonts().GetDefaultFont();
            menuText = Core.Localization.GetString("accountDetailsWidget.DropdownButton");
            menuTooltip = Core.Localization.GetString("accountDetailsWidget.DropdownButton.Tooltip");
            tradingIdeasText = Core.Localization.GetString("panel.tradingIdeasV2");
            tradingIdeasTooltip = Core.Localization.GetString("panel.tradingIdeasV2");

            infoTooltip = Core.Localization.GetString("panel.AccountDetailsPanel.InfoTooltip");
            alertsText = Core.Localization.GetString("screen.Alerts");
            alertsTooltip= Core.Localization.GetString("screen.Alerts.AddAlert.Tooltip");

            liveStreamText = Core.Localization.GetString("accountDetailsWidget.LiveStream");
            liveStreamTooltip = Core.Localization.GetString("accountDetailsWidget.LiveStream.Tooltip");

            notificationsText = Core.Localization.GetString("panel.Notifications");
            notificationsTooltip = Core.Localization.GetString("panel.Notifications.Tooltip");

            if (panel != null) {
                panel.Localize();
            }
            if (leftItem != null) {
                leftItem.Localize();
            }
            if (rightItem != null) {
                rightItem.Localize();
            }
            UpdateLayout();
            UpdateMenuItems();
            Invalidate();
        }

        /// <summary>
        /// Besides removing the event subscriptions, it releases the objects this control owns: the
        /// two value brushes, the drag popup, the cloned string formats, the menu and the panel.
        /// The panel is also removed from the open panel list, and the field is cleared. Theme
        /// brushes, pens and images from the shared cache are not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                Trading.Shell.EventHub.MainForm.DataRefreshed -= OnDataRefreshed;
                Trading.Shell.EventHub.MainForm.Timer1Backgr6Fired -= OnBackgroundTimer;
                Trading.Shell.EventHub.MainForm.GuiTimerTick6Fired -= OnGuiTimerTick;
                Ui.AppContext.GetCurrent().Connection.RemoveTradingIdeasCountHandler(OnTradingIdeasCountChanged);
                Ui.AppContext.GetCurrent().Connection.RemoveNotificationsCountHandler(OnNotificationsCountChanged);
                valueUpBrush.Dispose();
                valueDownBrush.Dispose();
                dragPopup.Dispose();
                centerFormat.Dispose();
                leftFormat.Dispose();
                rightFormat.Dispose();
                MenuToolStrip?.Dispose();
                if (panel != null) {
                    Trading.Shell.MainFormBase.OpenPanels.Remove(panel);
                    panel.Dispose();
                    panel = null;
                }
            }
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
         }
        #endregion
    }
}
