using System;

namespace OrderTypes
{
    /// <summary>
    /// One notification message of the user (the server's message list): its id, whether it
    /// is unread and shown as a pop-up, and its title, text and time as the notifications list shows them.
    /// </summary>
    public class IpoEntry
    {
        public string MessageId;
        public bool IsUnread;
        public bool IsPopup;
        public string Title;
        public string Body;
        public DateTime Time;
        /// <summary>The product the message is about; null for a general message.</summary>
        public int? ProductId;
    }
}
