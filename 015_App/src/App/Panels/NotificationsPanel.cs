/*
 * Shows the user's notifications in a sliding panel. At most one panel is open at a time: the
 * static openPanel is set by CreatePanel and cleared in OnClosed. populate loads the active user's
 * notifications on a background task while isPopulating is set. Notifications arriving from the
 * session during that load are queued in pendingNotifications under its lock and flushed
 * afterwards; later ones go straight to the list on the UI thread. Read marks flow both ways:
 * reads in the list are written to the event cache, and reads reported by the session are applied
 * to the list.
 */
using Controls2;
using Core2;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using ExchangeControls;
using Instruments2;
using OrderEntry2;
using Resources;
using RssManagement;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrokerMessageInfo = OrderTypes.IpoEntry;
using Product = EntitlementSubscriptions.ProductEntitlement;

namespace App.Panels
{
    [ScreenName("NotificationsPanel")]
    partial class NotificationsPanel : SlidingPanel
    {
        public static bool IsNotificationsAllowed { get { return com.TalnoNor.Trading.cache.Rules.isAllowedRule("FUNCTION_NOTIFICATIONS", (User)null); } }
        /// <summary>
        /// Empty state and compact mode share one flag, so the panel stays compact while no
        /// notification is selected.
        /// </summary>
        public bool IsEmptyState { get { return isCompact; } set { isCompact = value; } }

        public override int CaptionWidth
        {
            get
            {
                // The wide caption fits an open notification; the narrow one is used while nothing
                // is selected.
                if (!isCompact) return 850;
                return 335;
            }
        }
        public NotificationsPanel(global::Charting.AppContext app) : base(app)
        {
            isCompact = true;
            pendingNotifications = new List<NotificationInfo>();
            notificationList = new NotificationsControl();
            notificationList.Dock = DockStyle.Fill;
            notificationList.NotificationRead += OnNotificationRead;
            notificationList.NotificationSelected += OnNotificationSelected;
            Controls.Add(notificationList);
            // The empty label is added alongside the list, and UpdateEmptyState shows exactly one
            // of the two.
            Controls.Add(emptyLabel);

            UpdateEmptyState();

            HelpTopic = "panel.Notifications.helpindex";
            // These session subscriptions are removed again in destroy, so the session stops
            // calling into a destroyed panel.
            global::Charting.UserSession.Current.SubscribeNotifications(OnNotificationReceived);
            global::Charting.UserSession.Current.SubscribeNotificationRead(OnNotificationMarkedRead);
            ThemeChanged();
            Localize();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // WS_EX_COMPOSITED makes Windows paint the window and its children double-buffered
                // in one pass, which reduces flicker while the panel slides and resizes.
                const int WS_EX_COMPOSITED = 0x02000000;
                var cp = base.CreateParams;
                cp.ExStyle |= WS_EX_COMPOSITED;
                return cp;
            }
        }

        public static void ShowPanel(Action closeCallback, StyledButtonBase button, Rectangle bounds, Form owner)
        {
            // A request made while a panel is open is ignored until OnClosed clears openPanel.
            if (openPanel != null) return;
            // Shrinks the bounds by 3 pixels at the top and bottom; for example, a 600-pixel-high
            // area gives a 594-pixel-high panel.
            bounds.Inflate(0, -3);
            CreatePanel(bounds);
            openPanel.Owner = owner;
            openPanel.ShowPanelAsync(closeCallback, button);
        }

        private static void CreatePanel(Rectangle workspaceFormBounds)
        {
            // Workspace layout is suspended while the panel is built and populated, and resumed
            // before UpdateItems.
            TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = true;
            NotificationsPanel panel = new NotificationsPanel(global::Charting.AppContext.Instance);
            panel.ShowInTaskbar = false;

            panel.IsInitializing = true;
            panel.SetPanelMode(null);
            panel.populate();
            if (!panel.HasSavedSettings)
            {
                // Defaults are stored only when the panel has no saved settings yet.
                panel.SaveDeafaultSettings(true);
            }
            panel.IsInitializing = false;
            panel.Location = new Point(workspaceFormBounds.X, workspaceFormBounds.Y);
            // The panel starts at zero width and full height; the 850 maximum matches the expanded
            // CaptionWidth.
            panel.SetDetachedSize(new Size(0, workspaceFormBounds.Height));
            panel.MinimumSize = new Size(0, workspaceFormBounds.Height);
            panel.MaximumSize = new Size(850, workspaceFormBounds.Height);
            panel.SetSizeLimited(0, workspaceFormBounds.Height);

            TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = false;
            panel.UpdateItems();

            // The size limit is applied again after the items are updated.
            panel.SetSizeLimited(0, workspaceFormBounds.Height);
            panel.Focus();
            // The panel is stored last, so ShowPanel's check sees it only once it is fully built.
            openPanel = panel;
        }

        public override string ToString() { return ("NAME_NOTIFICATIONS_PANEL"); }
        public override string PanelHeader { get { return global::Charting.Localization2.Translate("panel.Notifications"); } }

        public override async void populate()
        {
            try
            {
                // Setting the flag under the lock makes OnNotificationReceived queue new items
                // instead of touching a list that is about to be cleared and reloaded.
                lock (pendingNotifications)
                {
                    isPopulating = true;
                    pendingNotifications.Clear();
                }
               
                base.populate();
                
                notificationList.Clear2();

                TradeHistory.DataCache2 dataCache = global::Charting.UserSession.Current.DCache;
                string userID = dataCache.OpenOrdersCache.GetActiveUser().Id;
                await Task.Run(() => { dataCache.EventCache.LoadUserNotifications(userID); });
                while (isDataLoading) await Task.Delay(50);
                lock (pendingNotifications)
                {
                    // Queued items are applied and isPopulating is cleared inside one lock, so no
                    // notification can fall between the flush and the switch to direct updates.
                    foreach (NotificationInfo notificationInfo in pendingNotifications) notificationList.UpdateNotification(notificationInfo, false);
                    isPopulating = false;
                }
                notificationList.EnsureProductSelected();
                UpdateEmptyState();
            }
            finally { isPopulating = false; }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            Theme theme = AppContext2.Instance.ThemeColors;
            ThemeColors cs = theme.Colors;
            // The no-data picture uses the notification icon at 38% opacity.
            if (noDataPicture != null) noDataPicture.Image = Utils.SetImageOpacity(theme.GetBitmap("common_icons.notification.png"), 0.38F);
            BackColor = cs.AlertsManagerPanel_BackColor;
            SetBorderColor(cs.AppWindow_BackgroundColor);
            notificationList?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            notificationList?.Localize();
            if (noDataPicture != null) noDataPicture.Text = global::Charting.Localization2.Translate("panel.Notifications.NoData");
        }

        internal override void UpdatePadding()
        {
            base.UpdatePadding();
            // The top padding is one pixel less than the base value, with one pixel on the right
            // and bottom.
            SetPanelPadding(new Padding(0, Padding.Top - 1, 1, 1));
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Clearing the static reference lets ShowPanel open a new panel.
            openPanel = null;
        }

        public override void destroy()
        {
            if (IsDestroyed || IsDestroyed) return;
            notificationList.NotificationRead -= OnNotificationRead;
            notificationList.NotificationSelected -= OnNotificationSelected;
            global::Charting.UserSession.Current.UnsubscribeNotifications(OnNotificationReceived);
            global::Charting.UserSession.Current.UnsubscribeNotificationRead(OnNotificationMarkedRead);

            base.destroy();
        }

        private void OnNotificationReceived(BrokerMessageInfo messageInfo)
        {
            Product product = null;
            // The product is looked up only when the message carries a product id; otherwise
            // NotificationInfo gets null.
            if (messageInfo.ProductId != null) product = global::Charting.UserSession.Current.DCache.TradeRiskCache.GetProduct(messageInfo.ProductId.Value);
            NotificationInfo notificationInfo = new NotificationInfo(messageInfo, product);
            lock (pendingNotifications)
            {
                // While populating, the item is queued. Otherwise BeginInvoke posts the update to
                // the UI thread, passing true where flushed items pass false.
                if (isPopulating) pendingNotifications.Add(notificationInfo); else BeginInvoke((Action)(() => { notificationList.UpdateNotification(notificationInfo, true); }));
            }
            UpdateEmptyState();
        }

        private void UpdateEmptyState()
        {
            if(InvokeRequired)
            {
                    // Invoke is synchronous, so a caller on another thread waits until visibility
                    // has been updated.
                    Invoke((Action)UpdateEmptyState);
                    return;
            }

            // Visibility follows HasNoProducts on the list, not the number of queued
            // notifications.
            bool showNoData = notificationList.HasNoProducts;
            emptyLabel.Visible = showNoData;
            notificationList.Visible = !showNoData;
        }

        private void OnNotificationMarkedRead(string messageID)
        {
            if (InvokeRequired)
            {
                // Re-enters itself on the UI thread with the same id, without blocking the caller.
                BeginInvoke((Action<string>)OnNotificationMarkedRead, messageID);
                return;
            }
            
            notificationList.MarkAsRead(messageID);
        }

        private void OnNotificationRead(string messageID)
        {
            // The read mark is written to the event cache on a background task, so the UI thread
            // does not wait for it.
            Task.Run(() =>
            {
                global::Charting.UserSession.Current.DCache.EventCache.MarkRead(messageID, false);
            });
        }

        private void OnNotificationSelected(string messageID)
        {
            // A null or empty id means the selection was cleared; the panel then goes compact and
            // hides.
            IsEmptyState = string.IsNullOrEmpty(messageID);

            if (IsEmptyState)
            {
                HidePanelAsync(true);
                return;
            }

            ShowPanelAsync(panelCloseCallback, panelButton);
        }
    }
}
