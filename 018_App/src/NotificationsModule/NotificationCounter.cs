using App.Alerts;
using Connections;
using OrderTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NotificationsModule {
    public partial class NotificationCounter {
        private readonly NotificationsDataProvider notificationsDataProvider;
        public event Action<string> MessageMarkedRead;
        public event Action<int> UnreadCountChanged;
        public event Action<IpoEntry> MessageReceived;

        public event Action<IpoEntry> MessageInfoReceived
        {
            add { MessageReceived += value; }
            remove { MessageReceived -= value; }
        }

        public int UnreadCount {
            get { return unreadCount; }
        }
        
        public NotificationCounter(NotificationsDataProvider notificationsDataProvider) {
            this.notificationsDataProvider = notificationsDataProvider;
        }

        public void LoadUserNotifications(string userID) {
            TextMessage request = notificationsDataProvider.RequestUserMessages(userID);

            if (request.IsLast) {
                foreach (var cachedMessageInfo in ((IpoResponseMessage2)request.SourceMessage).IpoEntries) {
                    AddNotification(cachedMessageInfo, false);
                }
            }
        }

        public void MarkRead(string messageID, bool isPopupMessage) {
            notificationsDataProvider.MarkMessageRead(messageID);

            var shouldUpdateCounter = true;
            if (isPopupMessage) {
                var id = -1L;

                if (long.TryParse(messageID, out id) && popupMessageIds != null && popupMessageIds.Contains(id)) {
                    popupMessageIds.Remove(id);
                    shouldUpdateCounter = true;
                } else {
                    shouldUpdateCounter = false;
                }
            }

            if (shouldUpdateCounter) {
                Interlocked.Decrement(ref unreadCount);
            }

            this.MessageMarkedRead?.Invoke(messageID);

            if (shouldUpdateCounter) {
                this.UnreadCountChanged?.Invoke(UnreadCount);
            }
        }

        public void LoadPopupMessages(BmCounterMessage message) {
            popupMessageIds = message.Counters.ToList();

            Interlocked.Exchange(ref unreadCount, popupMessageIds.Count);
            this.UnreadCountChanged?.Invoke(UnreadCount);
        }

        public void AddNotification(IpoEntry messageInfo, bool isUpdateCounter) {
            if (isUpdateCounter && !messageInfo.IsPopup && CountsAsUnread(messageInfo)) {
                Interlocked.Increment(ref unreadCount);
                this.UnreadCountChanged?.Invoke(unreadCount);
            }

            this.MessageReceived?.Invoke(messageInfo);
        }

        private bool CountsAsUnread(IpoEntry messageInfo) {
            if (popupMessageIds != null && popupMessageIds.Contains(long.Parse(messageInfo.MessageId))) {
                return false;
            }

            return messageInfo.IsUnread;
        }

        private List<long> popupMessageIds;
        private int unreadCount;
    }
}
