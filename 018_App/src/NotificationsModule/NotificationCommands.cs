using TradeHistory;
using Connections;

namespace NotificationsModule {
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class NotificationCommands : NotificationsDataProvider {
        private readonly DataCache2 dataCache;
        public NotificationCommands(DataCache2 dataCache) {
            this.dataCache = dataCache;
        }

        public TextMessage RequestUserMessages(string userID) {
            var request = new TextMessage();
            request.Text = userID;

            dataCache.SendToVendor(request);

            return request;
        }

        public void MarkMessageRead(string messageID) {
            var request = new ChannelLogin();
            request.UserName = messageID;
            request.Session = MessageReadStatus.DeleteMessage;
            request.AccountId = TradeApplication.Instance.Session.SelectedAccount.AccountId;

            dataCache.SendToVendor(request);
        }
    }
}
