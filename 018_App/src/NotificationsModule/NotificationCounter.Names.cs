namespace NotificationsModule
{
    /// <summary>The notifications panel's names: ask the server for the user's messages (they arrive through MessageReceived) and report one read.</summary>
    public partial class NotificationCounter
    {
        public void GetNotifications(string userPin) => LoadUserNotifications(userPin);

        public void MarkNotificationReading(string messageId, bool isPopupMessage) => MarkRead(messageId, isPopupMessage);
    }
}
