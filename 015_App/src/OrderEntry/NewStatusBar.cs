/*
 * Draws a right-aligned bar of status panels (clock, trade lock, event log, chat, update, deal
 * tickets and trading ideas) in a single control, and routes mouse, tooltip, theme and layout
 * events to them. The constructor creates the panels, only the clock in compact mode. It adds each
 * panel both to visiblePanels, which drives painting, hit testing and layout XML, and to
 * allPanels, which drives invalidation. OnPaint lays the panels out right to left and records each
 * one's Bounds, which hit testing, tooltips and invalidation depend on until the next paint.
 * Notification tooltips are queued for the deal-ticket and trading-idea panels, which received
 * those queues at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Grid;
using Localization;
using Theming;

namespace OrderEntry
{
    public class NewStatusBar : Control, ILocalizable, IContentControl
    {
        public string Guid { get => guid; private set => guid = value; }

        /// <summary>
        /// The brushes are static, so all status bars share them. ThemeChanged disposes and
        /// recreates them for every instance at once.
        /// </summary>
        private static SolidBrush defaultTextBrush = new(ThemeManager.Current2().ThemePalette.StatusBar_DefaultTextColor);

        private static SolidBrush defaultTextHoverBrush = new(ThemeManager.Current2().ThemePalette.StatusBar_DefaultTextHoverColor);

        private static SolidBrush backgroundBrush = ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColorBrush;

        private static SolidBrush dealTicketTitleBrush = new(ThemeManager.Current2().ThemePalette.StatusBar_DealTicket_NormalTitleColor);

        private static SolidBrush dealTicketTitleHoverBrush = new(ThemeManager.Current2().ThemePalette.StatusBar_DealTicket_NormalTitleHoverColor);

        private static SolidBrush rejectTitleBrush = new(ThemeManager.Current2().ThemePalette.StatusBar_DealTicket_RejectTitleColor);

        private static SolidBrush rejectTitleHoverBrush = new(ThemeManager.Current2().ThemePalette.StatusBar_DealTicket_RejectTitleHoverColor);

        private static SolidBrush ideaTitleBrush = new(ThemeManager.Current2().ThemePalette.StatusBar_Trading_Idea_DealTicket_NormalTitleColorBrush);

        private static SolidBrush ideaTitleHoverBrush = new(ThemeManager.Current2().ThemePalette.StatusBar_Trading_Idea_DealTicket_NormalTitleHoverColorBrush);

        /// <summary>
        /// Read once when the type initializes, so the height stays at 21 or 32 pixels even if
        /// compact mode changes later.
        /// </summary>
        private static int panelHeight = Utils.IsCompactMode ? 21 : 32;

        private static int panelSpacing = Utils.IsCompactMode ? 1 : 10;

        public List<NewStatusBarPanelBase> Panels => visiblePanels;

        private string guid;

        /// <summary>
        /// lastPaintBounds and lastTooltip hold the last tooltip shown, so OnMouseMove calls the
        /// tooltip service only when the text or the screen rectangle changes.
        /// </summary>
        private Rectangle lastPaintBounds = Rectangle.Empty;

        private string lastTooltip;

        /// <summary>
        /// Set by RequestRefresh and cleared by RefreshIfRequested, so several requests between
        /// checks lead to a single repaint.
        /// </summary>
        private bool refreshPending;

        private Rectangle topBounds;

        private Rectangle bottomBounds;

        /// <summary>
        /// Passed to each panel's DrawIcon. It stays true until a paint measures a width equal to
        /// the current Width.
        /// </summary>
        private bool needsResize = true;

        /// <summary>
        /// Painted from the right edge leftward in list order, so the first entry, the clock, ends
        /// up rightmost.
        /// </summary>
        private List<NewStatusBarPanelBase> visiblePanels = new();

        private List<NewStatusBarPanelBase> allPanels = new();

        private DateTimePanelForStatusBar clockPanelText;

        private LockTradingPanelForStatusBar lockPanel;

        private EventLogPanelForStatusBar eventLogPanel;

        private ChatMessagePanelForStatusBar chatPanel;

        private UpdatePanelForStatusBar updatePanel;

        private DealTicketsPanelForStatusBar dealTicketsPanel;

        private InstantRequote extraPanel;

        private TradingIdeasDealTicketsPanel tradingIdeasPanel;

        private string lastTooltipPlaceholder => lastTooltip;

        /// <summary>
        /// Updated on mouse move and mouse down and cleared on mouse leave. The context menu's
        /// Opening handler reads it.
        /// </summary>
        public NewStatusBarPanelBase hoveredPanel;

        /// <summary>
        /// The deal-tickets panel was given this same queue at construction. ideaTooltipQueue is
        /// shared in the same way with the trading-ideas panel.
        /// </summary>
        private Queue<ITooltip> tooltipQueue = new();

        private Queue<ITooltip> ideaTooltipQueue = new();

        /// <summary>
        /// Width measured on the previous paint, including separators and a 16-pixel margin. The
        /// next paint resizes the control to this width.
        /// </summary>
        private int totalWidth;

        public XmlElement LayoutXml
        {
            get
            {
                try
                {
                    // Each visible panel contributes its own child element. Panels that return
                    // null are left out.
                    XmlElement element = XmlDocumentFactory.Document.CreateElement("NewStatusBar");

                    for (int i = 0; i < visiblePanels.Count; i++)
                    {
                        XmlElement ele = visiblePanels[i].LayoutXml;
                        if (ele != null)
                        {
                            element.AppendChild(ele);
                        }

                    }
                    return element;
                }
                catch (Exception e)
                {
                    Utils.LogException(e);
                    // Failures are logged and reported to the caller as null rather than thrown.
                    return null;
                }
            }
            set
            {
                try
                {
                    if (value == null)
                    {
                        // A null layout leaves every panel's current settings unchanged.
                        return;
                    }
                    for (int i = 0; i < value.ChildNodes.Count; i++)
                    {
                        for (int j = 0; j < visiblePanels.Count; j++)
                        {
                            // A child element is matched to a panel by comparing the element name
                            // with the panel's ToString text. Elements that match no panel are
                            // ignored.
                            if (visiblePanels[j] != null
                               && value.ChildNodes[i].Name == visiblePanels[j].ToString())
                            {
                                visiblePanels[j].LayoutXml = (XmlElement)value.ChildNodes[i];
                            }
                        }
                        // Brings the menu check marks in line with any IsVisible values the
                        // restored layouts changed.
                        this.UpdateMenuChecks();
                    }
                }
                catch (Exception e) { Utils.LogException(e); }
            }
        }

        public NewStatusBar()
        {
            Guid = GuidProvider.NewGuid();
            // ResizeRedraw repaints on every size change. AllPaintingInWmPaint together with
            // DoubleBuffered skips a separate background erase, which reduces flicker.
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            DoubleBuffered = true;
            ContextMenuStrip = new AccountToolStrip();

            ContextMenuStrip.Renderer = ButtonImages.GetRenderer();

            // Lets the panel under the mouse veto the context menu; see cancel.
            ContextMenuStrip.Opening += cancel;
            Font = new System.Drawing.Font(ThemeManager.Current2().ThemePalette.Font_12px_regular.FontFamily, 12, GraphicsUnit.Pixel);

            visiblePanels.Clear();
            DateTimePanelForStatusBar dateTimePanelForStatusBar = new DateTimePanelForStatusBar(this);
            visiblePanels.Add(dateTimePanelForStatusBar);
            allPanels.Add(dateTimePanelForStatusBar);
            clockPanelText = dateTimePanelForStatusBar.TextPanel;

            // In compact mode these panels are never created, so their fields stay null and the
            // null-conditional calls elsewhere skip them.
            if (!Utils.IsCompactMode)
            {
                lockPanel = new LockTradingPanelForStatusBar(this);
                allPanels.Add(lockPanel);
                visiblePanels.Add(lockPanel);

                eventLogPanel = new EventLogPanelForStatusBar(this);
                allPanels.Add(eventLogPanel);
                visiblePanels.Add(eventLogPanel);

                // The chat panel is created only when localization does not hide its settings
                // entry.
                if (!Localizer.IsHidden("StatusBasSettingsScreen.Chat"))
                {
                    chatPanel = new ChatMessagePanelForStatusBar(this);
                    visiblePanels.Add(chatPanel);
                    allPanels.Add(chatPanel);
                }

                updatePanel = new UpdatePanelForStatusBar(this);
                allPanels.Add(updatePanel);
                visiblePanels.Add(updatePanel);

                dealTicketsPanel = new DealTicketsPanelForStatusBar(this, tooltipQueue);
                visiblePanels.Add(dealTicketsPanel);
                allPanels.Add(dealTicketsPanel);

                tradingIdeasPanel = new TradingIdeasDealTicketsPanel(this, ideaTooltipQueue);
                visiblePanels.Add(tradingIdeasPanel);
                allPanels.Add(tradingIdeasPanel);
            }

            // Subscribes to the theme's shared timer. Dispose unsubscribes, so the timer holds no
            // reference to a disposed control.
            ThemeManager.Current2().GetTimer().Tick += new EventHandler(OnTimer);
            RefreshLocalizedTexts();

            // Replaces the brushes built by the static initializers and loads panel images for the
            // current theme.
            ThemeChanged();
        }

        private void OnTimer(Object sender, EventArgs e)
        {
            Invalidate(topBounds);
            Invalidate(bottomBounds);
        }

        private void cancel(object sender, CancelEventArgs e)
        {
            if (hoveredPanel != null)
            {
                // Cancelling Opening keeps the strip from appearing while a panel that sets
                // SuppressContextMenu is under the mouse.
                if (hoveredPanel.SuppressContextMenu == true)
                {
                    e.Cancel = true;
                }
            }
        }

        private void UpdateMenuChecks()
        {
            foreach (ToolStripMenuItem obj in ContextMenuStrip.Items)
            {
                // Each menu item carries its panel in Tag, and the check mark mirrors that panel's
                // IsVisible.
                obj.Checked = ((NewStatusBarPanelBase)obj.Tag).IsVisible;
            }
        }

        private void OnContextMenuClick(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            NewStatusBarPanelBase statusBarPanel = (NewStatusBarPanelBase)menuItem.Tag;
            // Flips visibility and repaints the owner at once so the layout adds or drops the
            // panel. It then sets the check mark to the new state.
            bool sVisible = !statusBarPanel.IsVisible;
            statusBarPanel.IsVisible = sVisible;
            statusBarPanel.Owner.Refresh();
            menuItem.Checked = sVisible;
        }

        public void ThemeChanged()
        {
            defaultTextBrush?.Dispose();
            defaultTextBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.StatusBar_DefaultTextColor);
            defaultTextHoverBrush?.Dispose();
            defaultTextHoverBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.StatusBar_DefaultTextHoverColor);
            // Not disposed, because it is the palette's own brush and was not created here.
            backgroundBrush = ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColorBrush;
            dealTicketTitleBrush?.Dispose();
            dealTicketTitleBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.StatusBar_DealTicket_NormalTitleColor);
            dealTicketTitleHoverBrush?.Dispose();
            dealTicketTitleHoverBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.StatusBar_DealTicket_NormalTitleHoverColor);
            rejectTitleBrush?.Dispose();
            rejectTitleBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.StatusBar_DealTicket_RejectTitleColor);
            rejectTitleHoverBrush?.Dispose();
            rejectTitleHoverBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.StatusBar_DealTicket_RejectTitleHoverColor);
            ideaTitleBrush?.Dispose();
            ideaTitleBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.StatusBar_Trading_Idea_DealTicket_NormalTitleColorBrush);
            ideaTitleHoverBrush?.Dispose();
            ideaTitleHoverBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.StatusBar_Trading_Idea_DealTicket_NormalTitleHoverColorBrush);
            // Panels that were not created in compact mode are null and are skipped.
            chatPanel?.LoadImages();
            lockPanel?.LoadImages();
            eventLogPanel?.LoadImages();
            dealTicketsPanel?.ApplyTheme();
            extraPanel?.LoadImages();
            tradingIdeasPanel?.ApplyTheme();
            updatePanel?.LoadImages();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color backColor = backgroundBrush.Color;
            e.Graphics.Clear(backColor);

            // Applies the width measured on the previous paint. Changing Width causes another
            // repaint through ResizeRedraw.
            if (totalWidth > 0 && totalWidth != Width)
            {
                Width = totalWidth;
            }

            // Layout runs right to left, starting one pixel past the right edge.
            int x = Width + 1;
            totalWidth = 0;
            for (int i = 0; i < visiblePanels.Count; i++)
            {
                NewStatusBarPanelBase statusBarPanel = visiblePanels[i];
                if (statusBarPanel.IsVisible && statusBarPanel.IsAvailable)
                {
                    // Bounds are recorded here and reused by FindPanel, tooltips and
                    // InvalidatePanels until the next paint.
                    statusBarPanel.Bounds = new Rectangle(x - statusBarPanel.PanelWidth, 0, statusBarPanel.PanelWidth, panelHeight);
                    bool sHasNext = statusBarPanel.DrawIcon(e.Graphics, x, needsResize);
                    x -= statusBarPanel.PanelWidth;
                    totalWidth += statusBarPanel.PanelWidth;
                    // A separator is drawn at the panel's left edge. It moves x by one pixel but
                    // adds two to totalWidth.
                    if (sHasNext)
                    {
                        e.Graphics.DrawLine(ThemeManager.Current2().ThemePalette.AppWindow_DarkBorderColorPen, x, 0, x, panelHeight);
                        x--;
                        totalWidth += 2;
                    }
                }
            }
            // Example: panels 100 and 60 pixels wide with one separator give 100 + 2 + 60 + 16 =
            // 178. If Width was 200, needsResize stays true and the next paint sets Width to 178.
            totalWidth += 16;
            needsResize = false;
            if (Width != (totalWidth))
            {
                needsResize = true;
            }
        }

        public void RequestRefresh()
        {
            // Only marks the bar as needing a repaint. The repaint happens in RefreshIfRequested,
            // so bursts of requests collapse into one Refresh.
            refreshPending = true;
        }

        public void RefreshIfRequested()
        {
            if (refreshPending)
            {
                refreshPending = false;
                Refresh();
            }
        }

        public void InvalidatePanels()
        {
            // Uses allPanels, so hidden panels are updated too, using whatever Bounds the last
            // paint recorded for them.
            for (int i = 0; i < allPanels.Count; i++)
            {
                Invalidate(allPanels[i].Bounds);
                allPanels[i].UpdateState();
            }
        }

        public void RefreshLocalizedTexts()
        {
            foreach (NewStatusBarPanelBase o in visiblePanels)
            {
                o.RefreshTooltip();
            }

            foreach (ToolStripMenuItem o in ContextMenuStrip.Items)
            {
                // The resource key is built from each item's Name, so every item's Name must match
                // a key suffix.
                o.Text = Localizer.GetString("statusBar.contextMenuItems." + o.Name);
            }
        }

        public void ResetPanels()
        {
            for (int i = 0; i < visiblePanels.Count; i++)
            {
                visiblePanels[i].LoadSettings();
            }
        }

        public void Release()
        {
            // Clearing the cached text and bounds makes the next mouse move show a tooltip again,
            // even one identical to the last.
            ToolTipHelper.ToolTipService().Unregister(this);
            lastTooltip = null;
            lastPaintBounds = Rectangle.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ThemeManager.Current2().GetTimer().Tick -= OnTimer;
            }
            base.Dispose(disposing);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            NewStatusBarPanelBase panel = FindPanel(e.Location);
            hoveredPanel = panel;


            String name = (panel != null) ? panel.ToolTipText : null;
            // Off any panel the default cursor is used, and Cursor is assigned only when it
            // actually changes.
            Cursor sCursor = (panel != null) ? panel.GetCursor() : Cursors.Default;
            if (Cursor != sCursor)
            {
                Cursor = sCursor;
            }

            // The tooltip is anchored to the hovered panel in screen coordinates, or to the whole
            // bar with null text when no panel is under the mouse.
            Rectangle bounds = RectangleToScreen(hoveredPanel != null ? hoveredPanel.Bounds : DisplayRectangle);


            if (name != lastTooltip || bounds != lastPaintBounds)
            {
                ToolTipHelper.ToolTipService().Show(this, name, TooltipDirection2.AutoPosition, bounds, false, false);
                lastTooltip = name;
                lastPaintBounds = bounds;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();

            NewStatusBarPanelBase panel = FindPanel(e.Location);
            hoveredPanel = panel;
            if (panel == null)
            {
                return;
            }

            // Left and right buttons go to separate panel handlers. Any other button only updates
            // hoveredPanel.
            if (e.Button == MouseButtons.Left)
            {
                panel.OnLeftClick(e);
            }
            if (e.Button == MouseButtons.Right)
            {
                panel.OnRightClick(e);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hoveredPanel = null;
            // Repaints at once so hover styling is removed as soon as the mouse leaves.
            Refresh();
            base.OnMouseLeave(e);
        }

        private NewStatusBarPanelBase FindPanel(Point pt)
        {
            for (int i = 0; i < visiblePanels.Count; i++)
            {
                NewStatusBarPanelBase p = visiblePanels[i];
                // Hit testing uses the Bounds set on the last paint and skips panels the user has
                // hidden or that are unavailable. The first match in list order wins.
                if (p.IsVisible && p.IsAvailable && p.Bounds.Contains(pt))
                {
                    return p;
                }
            }

            return null;
        }

        public void EnqueueTableTooltip(List<ResourceMessage> headers, List<ResourceMessage> texts)
        {
            // The cascading tooltip goes into the deal-tickets queue. It is logged as a broker
            // error only when the user, data cache and event log all exist, and the rejected-order
            // sound plays either way.
            TooltipItem tickData = new TooltipItem(headers, texts, TooltipType.Cascading);
            tooltipQueue.Enqueue(tickData);

            if (AppContext2.AppContext.CurrentUser() != null && AppContext2.AppContext.CurrentUser().DataCache != null && AppContext2.AppContext.CurrentUser().DataCache.GetEventLog() != null)
            {
                AppContext2.AppContext.CurrentUser().DataCache.GetEventLog().Add(new EventRecord(Utils.GetCurrentTime(), tickData.GetHeader(), tickData.GetText(), EventCategory.Broker) { Severity = EventSeverity.Error });
            }

            WorkspaceSettings.SoundPlayer.Play("sound.orderRejected");
        }

        public void EnqueueSystemTooltip(string localizeKey)
        {
            // Uses the same queue as table tooltips, but plays no sound and logs under the System
            // category.
            tooltipQueue.Enqueue(new TooltipItem("panel.tooltiper.System", localizeKey, TooltipType.Others));
            if (AppContext2.AppContext.CurrentUser() != null && AppContext2.AppContext.CurrentUser().DataCache != null && AppContext2.AppContext.CurrentUser().DataCache.GetEventLog() != null)
            {
                AppContext2.AppContext.CurrentUser().DataCache.GetEventLog().Add(new EventRecord(Utils.GetCurrentTime(), "panel.tooltiper.System", localizeKey, EventCategory.System));
            }
        }

        public void EnqueueTooltip(ITooltip tooltip)
        {
            // Both trading-idea notification types go to the trading-ideas queue. Every other type
            // goes to the deal-tickets queue.
            if (tooltip.TooltipType == TooltipType.Sound_notification_trading_idea || tooltip.TooltipType == TooltipType.Pop_up_notification_trading_idea)
            {
                ideaTooltipQueue.Enqueue(tooltip);
            }
            else
            {
                tooltipQueue.Enqueue(tooltip);
            }
        }

        public void RefreshUpdatePanel()
        {
            // Does nothing in compact mode, where the update panel is never created.
            updatePanel?.RefreshState();
        }
    }
}
