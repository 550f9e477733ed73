using Connections;

namespace NotificationsModule
{
    /// <summary>
    /// The requests the notification counter sends: the user's messages, and marking one read.
    /// </summary>
    public interface NotificationsDataProvider
    {
        TextMessage RequestUserMessages(string userID);

        void MarkMessageRead(string messageID);
    }
}
