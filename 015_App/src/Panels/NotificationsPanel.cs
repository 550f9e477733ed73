/*
 * A slide-out notifications panel that sits at the right edge of the active workspace and lists
 * the current user's messages. ShowPanel creates a single instance, which is tracked in a static
 * field until it closes, and animates it open in narrow mode; losing focus or closing animates it
 * shut. On populate, messages are loaded in the background while notifications pushed by the host
 * context are buffered, and the buffer is flushed into the list once any animation finishes. Later
 * notifications are inserted at the top, confirmed messages are removed, and activating an item
 * widens a narrow panel to full width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ui;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Panels
{
    /// <summary>
    /// Панель уведомлений
    /// </summary>
    [PanelName("NotificationsPanel")]
    internal class NotificationsPanel : PanelBase
    {
        /// <summary>
        /// Panel and list width in narrow mode; also the target width when the panel first slides
        /// open.
        /// </summary>
        private const int MINIMUM_LIST_WIDTH = 335;
        private const int MAXIMUM_LIST_WIDTH = 850;
        /// <summary>
        /// Total time budget, in milliseconds, for one show or hide animation.
        /// </summary>
        private const int ANIMATION_DURATION = 400;
        /// <summary>
        /// Polling interval, in milliseconds, that populate uses while waiting for an animation to
        /// finish.
        /// </summary>
        private const int UI_ANIMATION_TIMEOUT = 50;

        /// <summary>
        /// The single open instance; it is set at the end of CreatePanel and cleared in OnClosed,
        /// so ShowPanel does nothing while a panel is open.
        /// </summary>
        private static NotificationsPanel currentPanel;

        private bool isNarrow;
        /// <summary>
        /// While true, OnNewNotification buffers notifications in the list instead of adding them
        /// to the control; it is read and written under the list's lock.
        /// </summary>
        private bool isPopulating;
        private bool isAnimating;
        /// <summary>
        /// Buffer for notifications that arrive during populate; it is guarded by locking on
        /// itself.
        /// </summary>
        private readonly List<NotificationInfo> notifications;
        private readonly NotificationsControl notificationsControl;

        /// <summary>
        /// Является ли функционал панели уведомлений доступным для текущей конфигурации
        /// </summary>
        public static bool IsNotificationsEnabled => Rules.isAllowedRule("FUNCTION_NOTIFICATIONS", null);

        /// <summary>
        /// Является ли панель суженной (частичный режим)
        /// </summary>
        public bool IsNarrow
        {
            get
            {
                return isNarrow;
            }

            // Setting the value resizes only the inner list control; the panel's own width is
            // changed by AnimateWidth.
            set
            {
                isNarrow = value;
                notificationsControl.Width = isNarrow ? MINIMUM_LIST_WIDTH : MAXIMUM_LIST_WIDTH;
            }
        }

        public override int CaptionWidth
        {
            get
            {
                if (isNarrow)
                {
                    return MINIMUM_LIST_WIDTH;
                }
                return MAXIMUM_LIST_WIDTH;
            }
        }

        public NotificationsPanel(Ui.AppContext app) : base(app)
        {
            notifications = new List<NotificationInfo>();
            isOptionAdpq = false;

            notificationsControl = new NotificationsControl();
            notificationsControl.Dock = DockStyle.Left;
            notificationsControl.DeleteMessage += OnDeleteMessage;
            notificationsControl.AutoLogonAction += OnNotificationActivated;
            Controls.Add(notificationsControl);

            isOptionYim = false;
            isOptionAulp = true;
            isOptionAulw = true;
            isOptionYlv = false;
            isOptionAule = true;
            isOptionYlt = false;
            isOptionYil = false;
            isOptionYlw = false;
            isOptionYiu = false;
            isOptionYiv = false;
            isOptionYkd = false;
            isOptionAulq = false;
            isOptionYlu = false;

            HelpTopic = "panel.Notifications.helpindex";

            // Both handlers are removed again in destroy.
            Host.Context.AddNotificationHandler(OnNewNotification);
            Host.Context.AddMessageConfirmedHandler(OnMessageConfirmed);
        }

        /// <summary>
        /// Показывает панель уведомлений в рабочем пространстве
        /// </summary>
        public static void ShowPanel()
        {
            var workspaceForm = WorkspaceHost.Instance.ActiveWorkspace?.Form;
            if (workspaceForm is null)
            {
                return;
            }

            if (currentPanel is null)
            {
                // Inflate with -3 shrinks the height by 6 and moves Y down by 3, leaving a 3-pixel
                // gap at the top and bottom of the workspace.
                var workspaceFormBounds = workspaceForm.Bounds;
                workspaceFormBounds.Inflate(0, -3);

                // This sets currentPanel, which AnimateShow is then called on.
                CreatePanel(workspaceFormBounds);

                //Показать панель уведомлений в частичном режиме
                currentPanel.AnimateShow(true);
            }
        }

        /// <summary>
        /// Показывает панель уведомлений в рабочем пространстве
        /// </summary>
        /// <param name="workspaceFormBounds">Границы рабочего пространства</param>
        private static void CreatePanel(System.Drawing.Rectangle workspaceFormBounds)
        {
            // The host flag stays set while the panel is built and sized, and is cleared just
            // before DisplayPanel.
            WorkspaceHost.Instance.IsPanelCreating = true;

            NotificationsPanel notificationsPanel = new NotificationsPanel(Ui.AppContext.GetCurrent());
            notificationsPanel.ShowInTaskbar = false;
            notificationsPanel._isConstructorInProgress = true;
            notificationsPanel.SetPanelMode();
            notificationsPanel.populate();

            if (!notificationsPanel._isSettingsChanged)
            {
                notificationsPanel.SaveDeafaultSettings(true);
            }

            notificationsPanel._isConstructorInProgress = false;

            // The panel starts just outside the workspace's right edge with zero width;
            // AnimateWidth then moves it left while widening it.
            notificationsPanel.Location = new System.Drawing.Point(
                workspaceFormBounds.Right,
                workspaceFormBounds.Y);

            notificationsPanel._currentSize = new System.Drawing.Size(
                0,
                workspaceFormBounds.Height);
            // MinimumSize width 0 is the target width that AnimateCloseAsync shrinks to.
            notificationsPanel.MinimumSize = new System.Drawing.Size(0, workspaceFormBounds.Height);
            notificationsPanel.MaximumSize = new System.Drawing.Size(MAXIMUM_LIST_WIDTH, workspaceFormBounds.Height);

            notificationsPanel.SetPanelSize(0, workspaceFormBounds.Height);

            WorkspaceHost.Instance.IsPanelCreating = false;
            notificationsPanel.DisplayPanel();
            // The zero-width size is applied again after DisplayPanel, so the animation starts
            // from width 0 once the panel is displayed.
            notificationsPanel.SetPanelSize(0, workspaceFormBounds.Height);

            notificationsPanel.Focus();

            currentPanel = notificationsPanel;
        }

        /// <summary>
        /// Анимирует появление панели
        /// </summary>
        /// <param name="isPartial">True - для панели уведомлений устанавливается размер частичного режима;
        ///                         False - для панели уведомлений устанавливается размер полного режима</param>
        /// <returns>Задача появления панели</returns>
        private Task AnimateShow(bool isPartial)
        {
            IsNarrow = isPartial;

            // The animation runs on a pool thread; AnimateWidth marshals every bounds change back
            // to the UI thread through Invoke.
            return Task.Run(() =>
            {
                AnimateWidth(
                    true,
                    isPartial ? MINIMUM_LIST_WIDTH : MAXIMUM_LIST_WIDTH);
            });
        }

        /// <summary>
        /// Анимирует скрытие панели уведомлений и закрывает её
        /// </summary>
        /// <returns>Задача скрытия панели</returns>
        private async Task AnimateCloseAsync()
        {
            await Task.Run(() =>
            {
                AnimateWidth(
                    false,
                    this.MinimumSize.Width);
            });
            // Close runs only after the shrinking animation has finished, and OnClosed then clears
            // currentPanel.
            Close();
        }

        /// <summary>
        /// Анимирует изменение ширины панели уведомлений
        /// </summary>
        /// <param name="show">True - панель появляется; False - панель скрывается</param>
        /// <param name="targetWidth">Конечная ширина панели</param>
        private void AnimateWidth(bool show, int targetWidth)
        {
            // Populate polls this flag and defers filling the list until the animation ends.
            isAnimating = true;
            SuspendLayout();
            int addToWidth = 1;

            // Total pixels to travel; deltaDifference then counts down the pixels that are still
            // left.
            int difference = Math.Abs(this.Width - targetWidth);
            int deltaDifference = difference;

            DateTime timeStart = Utils.GetCurrentTime();

            // Showing moves the left edge left (-1) and grows the width (+1); hiding does the
            // opposite, so the right edge stays in place.
            int multiplyBy = show ? -1 : 1;
            int highlightSign = show ? 1 : -1;

            // Leftmost X the panel may reach when showing, so that the left edge does not move
            // past the starting X minus the total distance.
            int skipValue = Location.X - difference;
            while (this.Width != targetWidth)
            {
                DateTime previousImageTime = Utils.GetCurrentTime();

                Rectangle bounds = this.Bounds;
                bounds.X += multiplyBy * addToWidth;
                if (show && bounds.X < skipValue)
                {
                    bounds.X = skipValue;
                }
                bounds.Width += highlightSign * addToWidth;
                // Snaps to the target once a step would reach or overshoot it; a zero sign also
                // counts as a mismatch, so an exact hit is kept as well.
                if (Math.Sign(targetWidth - bounds.Width) != Math.Sign(highlightSign))
                {
                    bounds.Width = targetWidth;
                }

                // Invoke blocks this pool thread until the UI thread has applied and repainted the
                // bounds, so frames never pile up.
                this.Invoke(new Action(() =>
                {
                    this.Bounds = bounds;
                    this.Update();
                }));

                deltaDifference -= addToWidth;

                // The next step is the remaining pixels scaled by the time the last frame took
                // over the time left: with 300 px left, a 10 ms frame and 300 ms left, it is
                // 300*10/300 = 10 px. The loop busy-waits until the step is at least 1 px.
                do
                {
                    TimeSpan timeout = new TimeSpan(0, 0, 0, 0, ANIMATION_DURATION);
                    TimeSpan imageTimeDifference = Utils.GetCurrentTime() - previousImageTime;
                    TimeSpan expiredTimeDuration = Utils.GetCurrentTime() - timeStart;
                    int rest = (int)((timeout - expiredTimeDuration).TotalMilliseconds);
                    // Once the 400 ms budget is used up, the whole remainder is taken in one final
                    // step.
                    if (rest <= 0)
                    {
                        addToWidth = deltaDifference;
                        break;
                    }

                    addToWidth = deltaDifference * (int)imageTimeDifference.TotalMilliseconds /
                              rest;

                } while (addToWidth < 1);

            }
            ResumeLayout();
            isAnimating = false;
        }

        public override string ToString()
        {
            return "NAME_NOTIFICATIONS_PANEL";
        }

        public override string PanelHeader => Terminal.StringResources.GetString("panel.Notifications");

        public override async void populate()
        {
            try
            {
                // Clearing the buffer and raising the flag together, under the lock, makes the
                // notifications that arrive from here on collect in the buffer.
                lock (notifications)
                {
                    isPopulating = true;
                    notifications.Clear();
                }

                base.populate();

                notificationsControl.ClearNotifications();

                DataCache dataCache = Host.Context.DCache;
                string userID = dataCache
                    .GetUsers()
                    .GetCurrentUser()
                    .Pin;

                // Loading messages runs off the UI thread; the method then resumes on the UI
                // thread to fill the control.
                await Task.Run(() =>
                {
                    dataCache.GetMessages().LoadMessages(userID);
                });

                // The list is filled only after a running show animation ends, so it is not laid
                // out mid-animation.
                while (isAnimating)
                {
                    await Task.Delay(UI_ANIMATION_TIMEOUT);
                }

                // Buffered items are appended in arrival order, and the flag is cleared under the
                // same lock, so any notification that comes after the flush goes straight to the
                // top of the control.
                lock (notifications)
                {
                    foreach(var notificationInfo in notifications)
                    {
                        notificationsControl.AddNotification(notificationInfo, addTop: false);
                    }
                    isPopulating = false;
                }
                notificationsControl.EndPopulate();
                
            }
            finally
            {
                // Resets the flag if loading throws, so new notifications are not buffered
                // forever.
                isPopulating = false;
            }
        }
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            BackColor = ThemeHost.GetCurrent().Theme.Colors.NotificationPanel_BackgroundColor;
            ApplyBackColor(BackColor);

            notificationsControl?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            notificationsControl?.Localize();
        }

        internal override void UpdatePadding()
        {
            base.UpdatePadding();
            SetContentPadding(new Padding(1, Borders.Top + 1, 0, 0));
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            currentPanel = null;
        }

        /// <summary>
        /// Destroys panel.
        /// </summary>
        public override void destroy()
        {
            // While either base flag (_isShowing or _isHiding) is set, destroy returns at once and
            // the handlers stay attached.
            if (_isShowing || _isHiding)
            {
                return;
            }

            notificationsControl.DeleteMessage -= OnDeleteMessage;
            notificationsControl.AutoLogonAction -= OnNotificationActivated;
            Host.Context.RemoveNotificationHandler(OnNewNotification);
            Host.Context.RemoveMessageConfirmedHandler(OnMessageConfirmed);

            base.destroy();
        }

        /// <summary>
        /// Clicking outside the panel starts the closing animation.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);

            AnimateCloseAsync();
        }

        protected override void CloseAction()
        {
            AnimateCloseAsync();
        }

        /// <summary>
        /// Метод вызывается при поступлении нового уведомления
        /// </summary>
        /// <param name="messageInfo">Сообщение с описанием уведомления</param>
        private void OnNewNotification(MessageInfo messageInfo)
        {
            // Calls from other threads are re-posted to the UI thread with BeginInvoke before any
            // state is touched.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<MessageInfo>(OnNewNotification), messageInfo);
                return;
            }

            MessageProduct product = null;
            // A product is looked up only when the message carries a product ID; otherwise the
            // notification has no product.
            if (messageInfo.ProductId != null)
            {
                product = Host.Context.DCache.GetProducts().GetProduct(messageInfo.ProductId.Value);
            }

            var notificationInfo = new NotificationInfo(messageInfo, product);
            lock (notifications)
            {
                // During populate the item is only buffered; populate adds it later at the bottom,
                // in arrival order.
                if (isPopulating)
                {
                    notifications.Add(notificationInfo);
                    return;
                }
            }

            //Добавить новое уведомление
            this.BeginInvoke(new Action(() => notificationsControl.AddNotification(notificationInfo, addTop: true)));
        }

        /// <summary>
        /// Метод вызывается при удалении сообщения с уведомлением
        /// </summary>
        /// <param name="messageID">ID сообщения</param>
        private void OnMessageConfirmed(string messageID)
        {
            // Re-posts itself to the UI thread when called from another thread, because the
            // control is updated directly.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<string>(OnMessageConfirmed), messageID);
                return;
            }

            //Удалить уведомление
            notificationsControl.RemoveNotification(messageID);
        }

        /// <summary>
        /// The delete runs on a pool thread; the item is removed from the list only when the cache
        /// reports confirmation through OnMessageConfirmed.
        /// </summary>
        private void OnDeleteMessage(string messageID)
        {
            Task.Run(() => {
            Host.Context.DCache.GetMessages().DeleteMessage(messageID, false);
            });
        }

        /// <summary>
        /// Метод вызывается при нажатии на элемент авторизации
        /// </summary>
        /// <param name="messageID">ID сообщения</param>
        private void OnNotificationActivated(string messageID)
        {
            // Only a narrow panel is widened to full width; a panel that is already full width is
            // left as it is.
            if (IsNarrow)
            {
                AnimateShow(false);
            }
        }
    }
}
